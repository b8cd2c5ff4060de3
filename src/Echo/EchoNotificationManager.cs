/*
 * Sets the notification sound, then adds two game-specific local notifications before the parent
 * class schedules its own. One fires when lives refill and one when the next daily gift is due;
 * the timings come from GameInfo and the text from the localization manager.
 */
using UnityEngine;
using System.Collections;
using VelvaLia;

namespace Echo
{
	/// <summary>
	/// Echo notification manager.
	/// </summary>
	public class EchoNotificationManager : TaldevanNotificationManager
	{
		protected override IEnumerator Start()
		{
			yield return StartCoroutine(base.Start());
		}

		protected override void Initialize()
		{
			if(Debug.isDebugBuild)
			{
				Debug.Log("EchoNotificationManager Initialize");
			}

			// This is set before base.Initialize so the parent's setup runs with this sound name.
			m_soundName = "Push notification.caf";

			// Setup parent class
			base.Initialize();
		}

		/// <summary>
        /// Schedules all local notifications.
		/// </summary>
        protected override void ScheduleLocalNotifications()
		{
			ScheduleLocalNotificationForRefueled();
			ScheduleLocalNotificationForDailyGift();

            base.ScheduleLocalNotifications();
        }

		public void ScheduleLocalNotificationForRefueled()
		{
            int numLives = EchoServiceLocator.singleton.GameInfo.GetNumLives();
            if(numLives < GameInfo.MAX_LIVES) {
                int maxNumLives = GameInfo.MAX_LIVES;
                GameInfo gi = EchoServiceLocator.singleton.GameInfo;
                System.TimeSpan timeToNextLife = gi.GetTimeToNextLife();
                // The result is the seconds until lives are full: the lives still missing after
                // the next one, times the per-life time, plus the wait for the next one. For
                // example, 2 lives with MAX_LIVES 5 and 60 s left gives 2 × LIVES_EARNED_TIME +
                // 60.
                long newTime = (maxNumLives - numLives - 1) * GameInfo.LIVES_EARNED_TIME + (long) timeToNextLife.TotalSeconds;
                string mString = EchoServiceLocator.singleton.LocMgr.GetLocalizedString("loc_Refueled_Notification_1");
                ScheduleLocalNotification(newTime, mString);
            }
		}

		public void ScheduleLocalNotificationForDailyGift()
		{
            long newTime = EchoServiceLocator.singleton.GameInfo.GetTimeToNextDailyGift();
            if(newTime > 0) { // time remaining till gift reawarded
                string mString = EchoServiceLocator.singleton.LocMgr.GetLocalizedString("loc_Daily_Gift_Notification_1");
                ScheduleLocalNotification(newTime, mString);
            }
		}
	}
}
