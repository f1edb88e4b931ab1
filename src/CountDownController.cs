using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the seconds left in lastSecond as "hh:mm:ss" in the Text on its object, counting down
/// once per real second until zero.
/// </summary>
public class CountDownController : MonoBehaviour
{
    public long lastSecond;

    private Text countDownText;
    private float elapsed;

    void Awake()
    {
        countDownText = GetComponent<Text>();
    }

    void Update()
    {
        elapsed += Time.unscaledDeltaTime;
        while (elapsed >= 1f)
        {
            elapsed -= 1f;
            if (lastSecond > 0)
            {
                lastSecond--;
            }
        }
        countDownText.text = FormatTime(lastSecond);
    }

    private static string FormatTime(long seconds)
    {
        if (seconds < 0)
        {
            seconds = 0;
        }
        return string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60);
    }
}
