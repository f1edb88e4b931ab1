/*
 * Numeric notification ids for NotificationController, spread over enums and constant classes; an
 * enum member needs a cast to uint for the controller's uint parameters, while the constants pass
 * as they are.
 */
namespace BSKCore
{
    // Notification ids. All families share one uint id space on NotificationController; two names
    // with the same number are one notification.
    public enum NOTIFICATION_ENUM : uint
    {
        /// <summary>
        /// ESCAPE, Message.PressEscape and NotificationName.SKIN_DIALOG_SHOW all equal 1, so a send
        /// of any one reaches the listeners of all three.
        /// </summary>
        ESCAPE = 1,
        /// <summary>
        /// Shares 14 with NotificationName.BALL_SKIN_HAS_CHANGED.
        /// </summary>
        BALLSKIN_UNLOCK = 14,
        /// <summary>
        /// Shares 15 with REFRESH_SKIN and SELECTED_BALL_SKIN.
        /// </summary>
        BALLSKIN_CHANGED = 15,
        /// <summary>
        /// Shares 16 with UNLOCK_NEXT_DIALOG.
        /// </summary>
        BALLSKIN_UNLOCKED = 16,
        /// <summary>
        /// Shares 17 with SHOW_IAP_STATUS.
        /// </summary>
        RELOAD_DATA = 17,
        COLLECT_STAR = 18,
        CARDS_READY = 19,
        STOP_CREATING_STAR = 20
    }

    public enum NotificationTypes : uint
    {
        /// <summary>
        /// Shares 2 with Message.Count_Goal.
        /// </summary>
        GAME_SCORE = 2,
        BALL_CHECK_NOSPEED = 3,
        HIDE_FINGER = 4,
        AICONTROLLER_RESET = 5,
        AI_RESET = 6,
        GAME_LINE_SHOW = 7
    }

    public enum NotificationType : uint
    {
        REFRESH_SKIN = 15,
        UNLOCK_NEXT_DIALOG = 16,
        SHOW_IAP_STATUS = 17,
        CHANGE_EXTRAPOINT_TO_NORMAL = 21,
        HIDE_LEFTRING_BOARD_TEXT = 22,
        SHOW_HAPPY_ANIM_WHIT_SCENE = 23,
        /// <summary>
        /// Same value as NotificationController.NotificationType.UserManagerSigninNotification.
        /// </summary>
        LOGIN_SUCCESS = 24,
        OVERLAY_CTRL = 25,
        EVENT_TUTORIAL_COMPLETE = 26
    }

    public static class Message
    {
        public const uint PressEscape = 1;
        public const uint Count_Goal = 2;
        public const uint PlayStart = 8;
    }

    public enum NCMSG : uint
    {
        CoinChanged = 30,
        RewardBoxFreeFinished = 40
    }

    public enum NotificationMsg : uint
    {
        ShowScore = 31,
        BeginTimeTurning = 32
    }

    public static class NotificationName
    {
        public const uint SKIN_DIALOG_SHOW = 1;
        public const uint BALL_SKIN_HAS_CHANGED = 14;
        public const uint SELECTED_BALL_SKIN = 15;
        public const uint GAME_OVER = 33;
        public const uint REVIVE = 34;
        public const uint REVIVEFAIL = 35;
        public const uint IAP_ANIM_DONE = 44;
        public const uint GET_CLOSE_TIMEOUT_BUY_COINS_VIEW_TIME = 45;
    }
}
