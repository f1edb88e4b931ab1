/*
 * Lifts an object above others by sorting order and later puts it back. EnterOverlay saves the
 * current order into originOrder and applies order; CancelOverlay restores originOrder and hides
 * the object. UI objects use a Canvas with overrideSorting, and other objects use their Renderer.
 */
using DG.Tweening;
using UnityEngine;

using BSKCore;

public class SortingOrderCtrl : MonoBehaviour {


    public int order = 0;
    public int originOrder;

    public bool isUI = true;

    // Use this for initialization
    void Start () {
        EnterOverlay();
    }

    // Update is called once per frame
    void Update () {
   
	}

    public void EnterOverlay() {
        if (isUI) {
            Canvas tempCanvas = this.GetComponent<Canvas>();
            if (tempCanvas == null) {
                tempCanvas = gameObject.AddComponent<Canvas>();
            }
            tempCanvas.enabled = true;
            // Calling EnterOverlay twice would save the already raised order, so each EnterOverlay
            // needs a CancelOverlay after it to restore the true value.
            originOrder = tempCanvas.sortingOrder;
            // overrideSorting makes a nested Canvas use its own sortingOrder instead of its
            // parent's.
            tempCanvas.overrideSorting = true;
            tempCanvas.sortingOrder = order;
        } else {
            // Renderer is abstract and cannot be added: an object without one has no order to raise.
            Renderer render = this.GetComponent<Renderer>();
            if (render != null) {
                originOrder = render.sortingOrder;
                render.sortingOrder = order;
            }
            if (gameObject.GetComponent<ParticleSystem>() != null) {
                gameObject.SetActive(true);
            }
        }
        // An object named "Toast" keeps its current active state here, unless the particle branch
        // above has already activated it.
        if (gameObject.name == "Toast") {
            return;
        }
        gameObject.SetActive(true);
    }

    public void CancelOverlay() {
        if (isUI) {
            Canvas tempCanvas = this.GetComponent<Canvas>();
            if (tempCanvas == null) {
                tempCanvas = gameObject.AddComponent<Canvas>(); ;
            }
            tempCanvas.overrideSorting = true;
            tempCanvas.sortingOrder = originOrder;
            // Disabling the Canvas after restoring the order hides this UI until EnterOverlay
            // enables it again.
            GetComponent<Canvas>().enabled = false; ;
        } else {
            if (gameObject.GetComponent<ParticleSystem>() != null) {
                gameObject.SetActive(false);
            }
            Renderer render = this.GetComponent<Renderer>();
            if (render != null) {
                render.sortingOrder = originOrder;
            }
        }
        gameObject.SetActive(false);
    }
}
