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
    /// The icon of an event type (a ModeType value); unknown types and missing icons give the
    /// classic icon.
    /// </summary>
    public Sprite CurrentEventIcon(int eventType)
    {
        Sprite icon = null;
        switch (eventType)
        {
            case (int)ModeType.CrazyHoops:
                icon = CrazyHoopsEventIcon;
                break;
            case (int)ModeType.Clearkiller:
                icon = ClearkillerEventIcon;
                break;
            case (int)ModeType.StarEater:
                icon = StarEaterEventIcon;
                break;
            case (int)ModeType.Combo:
                icon = ComboEventIcon;
                break;
        }
        return icon != null ? icon : ClassicEventIcon;
    }
}
