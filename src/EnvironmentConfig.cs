/*
 * Its values are set in the editor on an asset made from the Config menu. GameController
 * serializes one and hands it out through its EnvironmentConfig property.
 */
using UnityEngine;

/// <summary>
/// Scoring rules and the normal/on-fire look of the court.
/// </summary>
[CreateAssetMenu(menuName = "Config/Environment Config")]
public class EnvironmentConfig : ScriptableObject
{
    [Header("Goal rules")]
    public int MaxCollideCount;
    public float HeightLimit;
    public int ComboLimit;

    [Header("Goal scores")]
    public int NormalScore;
    public int ClearScore;
    public int LongScore;
    public int ComboScore;
    public int BuzzerScore;
    public int EffectScore;

    [Header("Goal texts")]
    public string NormalString;
    public string ClearString;
    public string LongString;
    public string ComboString;
    public string BuzzerString;

    [Header("Court look")]
    public Color BgNormalColor;
    public Sprite boardNormalSprite;
    public Sprite boardSpeacialSprite;
    public Color PoleNormalColor;
    public Color PoleSpeacialColor;
    public Color netNormalColor;
    public Color netSpeacialColor;
    public Color ringNormalColor;
    public Color ringSpeacialColor;
}
