using System;
using System.Collections.Generic;
using UnityEngine;

namespace BSKCore
{
    /// <summary>
    /// The one notification bus. Listeners are called in the order they were added; a send works on
    /// a copy of the list, so a listener may add or remove listeners (itself too) while it runs.
    /// </summary>
    public class NotificationController : Singleton<NotificationController>
    {
        /// <summary>
        /// Ids written as plain constants on the controller (same id space as the enums).
        /// </summary>
        public static class NotificationType
        {
            public const uint UserManagerSigninNotification = 24;
            public const uint GameControllerReconnectEvent = 36;
        }

        private readonly Dictionary<uint, List<Action<Notification>>> listeners = new Dictionary<uint, List<Action<Notification>>>();

        public void AddNotificationListener(uint id, Action<Notification> listener)
        {
            List<Action<Notification>> list;
            if (!listeners.TryGetValue(id, out list))
            {
                list = new List<Action<Notification>>();
                listeners[id] = list;
            }
            list.Add(listener);
        }

        public void RemoveEventListener(uint id, Action<Notification> listener)
        {
            List<Action<Notification>> list;
            if (listeners.TryGetValue(id, out list))
            {
                list.Remove(listener);
            }
        }

        /// <summary>
        /// Removes every listener of that id.
        /// </summary>
        public void RemoveEventListener(uint id)
        {
            listeners.Remove(id);
        }

        public void SendNotification(uint id, params object[] param)
        {
            SendNotification(id, (GameObject)null, param);
        }

        public void SendNotification(uint id, GameObject sender, params object[] param)
        {
            List<Action<Notification>> list;
            if (!listeners.TryGetValue(id, out list) || list.Count == 0)
            {
                return;
            }
            Notification notification = new Notification(sender, param);
            foreach (Action<Notification> listener in list.ToArray())
            {
                listener(notification);
            }
        }
    }
}
