using UnityEngine;

/// <summary>
/// Icons of the event modes, and the classic icon shown when there is no event.
/// </summary>
[CreateAssetMenu(menuName = "Config/Event Setting")]
public class EventSetting : ScriptableObject
{
    public Sprite ClassicEventIcon;
    public Sprite CrazyHoopsEventIcon;
    public Sprite ClearkillerEventIcon;
    public Sprite StarEaterEventIcon;
    public Sprite ComboEventIcon;

    /// <summary>
    /// The icon of an event type (a ModeType value); unknown types give the classic icon.
    /// </summary>
    public Sprite CurrentEventIcon(int eventType)
    {
        switch (eventType)
        {
            case (int)ModeType.CrazyHoops:
                return CrazyHoopsEventIcon;
            case (int)ModeType.Clearkiller:
                return ClearkillerEventIcon;
            case (int)ModeType.StarEater:
                return StarEaterEventIcon;
            case (int)ModeType.Combo:
                return ComboEventIcon;
            default:
                return ClassicEventIcon;
        }
    }
}
