using RenveVel;

namespace Controller
{
    /// <summary>
    /// The player's side of a PvP match. Unlike the solo round it does not switch to play on start:
    /// the match starts when the warm-up sends Message.PlayStart (GameController).
    /// </summary>
    public class PvPShootController : BaseShootController
    {
        protected override void WithGoal(Notification notific)
        {
        }

        protected override void RefreshRecord()
        {
            base.RefreshRecord();
            Singleton<CommonDataManager>.Instance.PvPPlayCount++;
            Singleton<CommonDataManager>.Instance.DailyPvPPlayCount++;
        }
    }
}
