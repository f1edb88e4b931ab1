// Not an SDK: the unscaled-time delay the SDK stand-ins share. SDKs run on the device's clock, so their
// callbacks must not slow down or stop with Time.timeScale (the game shows videos during its slow motion).
using System;
using UnityEngine;

namespace SdkStandIns
{
    internal static class SdkClock
    {
        /// <summary>Runs action on the main thread once `seconds` of unscaled time have passed.</summary>
        internal static void After(float seconds, Action action)
        {
            float due = Time.realtimeSinceStartup + seconds;
            Engine.Post(() => RunWhenDue(due, action));
        }

        private static void RunWhenDue(float due, Action action)
        {
            if (Time.realtimeSinceStartup >= due)
            {
                action();
            }
            else
            {
                Engine.Post(() => RunWhenDue(due, action));
            }
        }
    }
}
