using UnityEngine;

/// <summary>
/// Hides its object a while after it was shown (the event star when nobody collects it). Shown
/// again, it counts from the start; paused game time does not count.
/// </summary>
public class SelfHide : MonoBehaviour
{
    public float delay = 10f;

    private float shownTime;

    void OnEnable()
    {
        shownTime = 0f;
    }

    void Update()
    {
        shownTime += Time.deltaTime;
        if (shownTime >= delay)
        {
            gameObject.SetActive(false);
        }
    }
}
