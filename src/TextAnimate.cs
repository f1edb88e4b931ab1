/*
 * Animates a floating text label. When enabled, the label starts at a pivot's screen position or
 * at its original position, rises each frame and, if rotate is set, swings upright from nearly
 * upside down. After a short delay it fades out and then deactivates itself. OnDisable restores
 * full opacity and resets the timer, so enabling it again replays the effect.
 */
using UnityEngine;
using UnityEngine.UI;


public class TextAnimate : MonoBehaviour
{
    public Transform pivot;
    public bool rotate;
    public float speed;
    public float fadeSpeed;

    Color color;
    float fadeDelay = 0.4f;

    Vector3 startPos;

    float timer;

    void Awake()
    {
        startPos = transform.position;
    }


    void OnEnable()
    {
        // Snapshots the current text colour. Only alpha is changed afterwards.
        color = GetComponent<Text>().color;

        if (pivot != null)
        {
            // The pivot's world position is projected through the main camera, so the label
            // follows it on screen.
            transform.position = Camera.main.WorldToScreenPoint(pivot.position);
        }
        else
        {
            transform.position = startPos;
        }

        if (rotate)
        {
            // Starts near upside down. Update eases the rotation back toward zero.
            transform.eulerAngles = new Vector3(0, 0, -179);
        }

    }

    void OnDisable()
    {
        // if reactive , revert opacity
        color.a = 1;
        GetComponent<Text>().color = color;
        timer = 0;
    }

    // Update is called once per frame
    void Update()
    {

        timer += Time.deltaTime;

        if (timer > fadeDelay)
        {   // if animation delay over, fade
            if (color.a > 0.01f)
            {
                // Alpha drops by 0.01 × fadeSpeed each frame, not scaled by time. A fadeSpeed of 2
                // empties full opacity in about 50 frames.
                color.a -= 0.01f * fadeSpeed;
                GetComponent<Text>().color = color;
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        // Rises 100 × speed units per second.
        transform.position += new Vector3(0, Time.deltaTime * 100 * speed, 0);

        if (rotate)
        {
            transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0, 0, 0), Time.deltaTime * 10);
        }
    }
}
