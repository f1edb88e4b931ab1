/*
 * Every frame, copies the current skin sprite from BallSkinManager onto the assigned Image,
 * skipping when either is missing.
 */
using UnityEngine;
using BSKUtil;
using UnityEngine.UI;

public class BallSkin : MonoBehaviour
{
    [SerializeField]
    private Image _BallSkin;

    void Start()
    {

    }

    void Update()
    {
        if (this._BallSkin && Singleton<RenveVel.BallSkinManager>.Instance.CurrentBallSkin != null)
        {
            this._BallSkin.sprite = Singleton<RenveVel.BallSkinManager>.Instance.CurrentBallSkin;
        }
    }
}
