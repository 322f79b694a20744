/*
 * Clears pending device notifications on init and then marks itself ready. After that, losing app
 * focus schedules three one-off reminders at 12, 24 and 72 hours stating the offline gem amount,
 * and regaining focus clears and cancels them. Reminders therefore exist only while the app is out
 * of focus. Focus changes before init finishes are ignored.
 */
using System;
using UnityEngine;
using VoxelBusters.NativePlugins;

public class VELTEREL_LocalNotificationsManager : VELTEREL_WB_Singleton<VELTEREL_LocalNotificationsManager> , IInitCallBack
{
	/// <summary>
	/// This is set only after the init callback has run.
	/// </summary>
	private bool isInitComplete;

	public void Init(Action callBack)
	{
		CancelAllNotifications ();

		UISplashScreen.UnRegisterSingleton (this.gameObject);

		callBack ();
		isInitComplete = true;
	}

	/// <summary>
	/// Unity calls this when the app gains or loses focus.
	/// </summary>
	void OnApplicationFocus(bool hasFoucs)
	{
		if (isInitComplete) {
			if (!hasFoucs) {
				CreateAllNotifications ();
			} else {
				CancelAllNotifications ();
			}
		}
	}

	void AskForLocalNotificationPermission()
	{
		NPBinding.NotificationService.RegisterNotificationTypes (NotificationType.Alert | NotificationType.Badge | NotificationType.Sound);
	}

	public void CancelAllNotifications()
	{
		NPBinding.NotificationService.ClearNotifications();
		NPBinding.NotificationService.CancelAllLocalNotification ();
	}


	void CreateAllNotifications()
	{
		GameUpgradesData upg = VELTEREL_WB_Singleton<GameDataManager>.Instance.GetGameUpgradesData ();
		// A negative level is raised to zero and saved back before the amount is computed.
		if (upg.GemsPerHourLevel < 0) {
			upg.GemsPerHourLevel=0;
			VELTEREL_WB_Singleton<GameDataManager>.Instance.SetGameUpgradesData (upg);
		}

		if (upg.GemsPerHourLevel >= 0) {

			// This is twelve hours of the offline rate, truncated by the int cast; a rate of 2.45
			// gives 29.4, shown as 29 gems.
			float gph = 12.0f*VELTEREL_WB_Singleton<GameManager> .Instance.GetCurrentOfflineGemsPerHour();


			int numGems = (int)gph;

			// For example, 12*60*60 = 43200 seconds.
			int secsIn12Hrs = 12 * 60 * 60;
			int secsIn24Hrs = 24 * 60 * 60;
			int secsIn72Hrs = 72 * 60 * 60;

			// All three reminders carry the same amount even though they fire at different times.
			string msg = "You have " + numGems + " FREE Gems ready to be collected!";

			CrossPlatformNotification cn1 = CreateNotification ("Make Path", msg, secsIn12Hrs, eNotificationRepeatInterval.NONE);
			CrossPlatformNotification cn2 = CreateNotification ("Make Path", msg, secsIn24Hrs, eNotificationRepeatInterval.NONE);
			CrossPlatformNotification cn3 = CreateNotification ("Make Path", msg, secsIn72Hrs, eNotificationRepeatInterval.NONE);

			NPBinding.NotificationService.ScheduleLocalNotification (cn1);
			NPBinding.NotificationService.ScheduleLocalNotification (cn2);
			NPBinding.NotificationService.ScheduleLocalNotification (cn3);

		}

	}

	private CrossPlatformNotification CreateNotification(string title, string msg, long _fireAfterSec, eNotificationRepeatInterval _repeatInterval)
	{

		// Setting iOS specific settings
		CrossPlatformNotification.iOSSpecificProperties _iosProperties 	= new CrossPlatformNotification.iOSSpecificProperties();
		_iosProperties.HasAction = false;
		// Each notification sets the badge count to 1.
		_iosProperties.BadgeCount = 1;

		// Setting Android specific settings
		CrossPlatformNotification.AndroidSpecificProperties _androidProperties		= new CrossPlatformNotification.AndroidSpecificProperties();
		_androidProperties.ContentTitle 			= title;
		_androidProperties.TickerText				= string.Empty;


		CrossPlatformNotification _notification  	= new CrossPlatformNotification();
		_notification.AlertBody						= msg;
		// The fire time is taken from the local clock when the notification is built, as an offset
		// in seconds.
		_notification.FireDate						= System.DateTime.Now.AddSeconds(_fireAfterSec);
		_notification.RepeatInterval				= _repeatInterval;
		_notification.AndroidProperties				= _androidProperties;
		_notification.iOSProperties 				= _iosProperties;

		return _notification;
	}

}
