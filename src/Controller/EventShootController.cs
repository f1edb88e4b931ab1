/*
 * Starts an event round by switching the game to play, reading the current event's config and
 * attaching extra behaviour for its mode before handing control to the base start. The int
 * eventType picks the mode setup. A goal only sends three notifications. Logging adds an
 * event-mode record on top of the base logging when the current pattern is Event.
 */
using BSKCore;
using RenveVel;
using BSKUtil;
using UnityEngine;

namespace Controller
{
    public class EventShootController : BaseShootController
    {
        protected override void StartGame()
        {
            // The play state is entered before the config check, so a null config leaves the game
            // in play state and skips both the mode setup and base.StartGame.
            MonoSingleton<GameController>.Instance.ChangeStateToPlay();
            EventConfigModel data = Singleton<EventManager>.Instance.CurrentEvent.config;
            if (data == null) return;
            // eventType is an int compared against ModeType cast to int. A value matching none of
            // the four branches adds no mode setup but still reaches base.StartGame.
            if(data.eventType == (int)ModeType.CrazyHoops) {
                LoadCrazyHoopMode();
            } else if(data.eventType == (int)ModeType.Clearkiller) {
                LoadClassicMode();
            } else if(data.eventType == (int)ModeType.StarEater) {
                LoadStarEaterMode();
            } else if(data.eventType == (int)ModeType.Combo) {
                LoadComboMode();
            }
            base.StartGame();
        }

        /// <summary>
        /// The base is not called, so on a goal only these three notifications are sent, each with
        /// an empty argument array.
        /// </summary>
        protected override void WithGoal(Notification notific)
        {
            Singleton<NotificationController>.Instance.SendNotification((uint)NotificationType.CHANGE_EXTRAPOINT_TO_NORMAL, new object[] { });
            Singleton<NotificationController>.Instance.SendNotification((uint)NotificationType.HIDE_LEFTRING_BOARD_TEXT, new object[] { });
            Singleton<NotificationController>.Instance.SendNotification((uint)NotificationType.SHOW_HAPPY_ANIM_WHIT_SCENE, new object[] { });
        }

        protected override void LogEvent()
        {
            // Base logging runs first. The extra record goes to two loggers only when the current
            // pattern is Event.
            base.LogEvent();
            if(Singleton<UserDataManager>.Instance.CurrentPattern == BSKGameModel.Event) {
                Singleton<EventLogger>.Instance.LogEvent("play_game_mode", "action", "event");
                AppsFlyerLogger.trackEvent("play_game_mode", "action", "event");
            }
        }

        private void LoadCrazyHoopMode()
        {
            // Each view and ring is null-checked on its own, so a missing one is skipped while the
            // others still get crazy mode.
            if(leftRingboardView!=null) {
                leftRingboardView.EnableCrazyMode();
            }
            if(rightRingboardView!=null) {
                rightRingboardView.EnableCrazyMode();
            }
            if(ringL!=null) {
                ringL.gameObject.AddComponent<RingCtrl>();
            }
            if(ringR!=null) {
                ringR.gameObject.AddComponent<RingCtrl>();
            }
        }

        private void LoadClassicMode()
        {
            
        }

        private void LoadStarEaterMode()
        {
            // Star-eater behaviour comes from a StarController added to this controller's own
            // GameObject.
            this.gameObject.AddComponent<StarController>();
        }

        private void LoadComboMode()
        {

        }

    }
}
