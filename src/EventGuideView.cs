using BSKCore;
using RenveVel;

/// <summary>
/// The guide shown with the first event. Closing it marks the guide as seen and tells the start
/// screen to show the event entry.
/// </summary>
public class EventGuideView : BaseDialog
{
    protected override void OnClickExit()
    {
        CommonDataManager.Instance.FirstShowEvent = false;
        NotificationController.Instance.SendNotification((uint)NotificationType.EVENT_TUTORIAL_COMPLETE);
        base.OnClickExit();
    }
}
