using UnityEngine;

/// <summary>
/// A row of CSVTable/BallSkinResource: a skin and the tone of its effects (R, G, B in 0..255).
/// </summary>
public class TBallSkinResModel
{
    public int ID;
    public string BallSkinName;
    public string JPGName;
    public int R;
    public int G;
    public int B;

    public Color Tone
    {
        get
        {
            return new Color(R / 255f, G / 255f, B / 255f);
        }
    }
}
