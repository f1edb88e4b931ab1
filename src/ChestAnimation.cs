using BSKUtil;
using UnityEngine;

/// <summary>
/// Relays chest animation events to the parent, where BigwinComponent handles them.
/// </summary>
public class ChestAnimation : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void chestZoomStart() {
        // SendMessage requires a receiver on the parent, otherwise Unity logs an error.
        transform.parent.SendMessage("chestZoomStart");
    }
    
    public void chestZoomEnd() {
        transform.parent.SendMessage("chestZoomEnd");
    }
    
    public void chestOutEnd() {
        transform.parent.SendMessage("chestOutEnd");
    }
}
