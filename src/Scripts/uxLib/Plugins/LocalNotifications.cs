using System;
using UnityEngine;

namespace uxLib
{
	/**
	 * Represents local notification information for out.
	 */
	public class	LocalNotification
	{
		private	string				_id;
		private string				_title = uxAssembly.Instance.ProductName;

		/**
		 * Constructs notification info with specified ID.
		 */
		public	LocalNotification(string id)
		{
			_id = id;
			BadgeNumber = -1;
		}

		/**
		 * Constructs notification info with specified ID and message text.
		 */
		public	LocalNotification(string id, string text)
		{
			_id = id;
			Text = text;
			BadgeNumber = -1;
		}

		/**
		 * Constructs notification info with specified ID, message and badge number (iOS specific).
		 */
		public	LocalNotification(string id, string text, int badgeNumber)
		{
			_id = id;
			Text = text;
			BadgeNumber = badgeNumber;
		}

		/**
		 * ID of notification. The value should be unique to identify the notification.
		 */
		public	string				Id							{ get { return _id; } }

		/**
		 * Title of notification. For now used on Android only.
		 */
		public	string				Title						{ get { return _title; } set { _title = value; } }

		/**
		 * Message text of notification.
		 */
		public	string				Text						{ get; set; }

		/**
		 * Badge number of notification or -1 if not set (iOS specific).
		 */
		public	int					BadgeNumber					{ get; set; }
	}

	/**
	 * Represents local notification system abstraction.
	 */
	public abstract class	LocalNotifications
	{
		private static LocalNotifications	_instance;

		/**
		 * Initializes notification system. Should be called when we will have acceptable notifications priority (e.g. at startup).
		 */
		public abstract void			Init();

		/**
		 * Returns <c>true</c> if notification system was successfully initialized.
		 */
		public abstract bool			IsInited					{ get; }

		/**
		 * Returns <c>true</c> if the platform supports local notifications.
		 */
		public abstract bool			IsSupported					{ get; }

		/**
		 * Returns current LocalNotifications instance.
		 */
		public static LocalNotifications		Instance			{
			get
			{
				if (_instance == null)
				{
#if UNITY_ANDROID && !UNITY_EDITOR
					_instance = new LocalNotifications_Android();
#else
					_instance = new LocalNotifications_NA();
#endif
				}
				return _instance;
			}
		}

		/**
		 * For iOS only. Used to get or set current application badge number. Setting number to 0 clears badge and removes scheduled notifications.
		 */
		public	virtual int				ApplicationIconBadgeNumber { get { return 0; } set {} }

		/**
		 * Schedules notification with specified ID to be shown at specified time.
		 */
		public abstract void			ScheduleNotification(LocalNotification notification, DateTime date);

		/**
		 * Schedules notification with specified info to be shown at specified time.
		 */
		public void				ScheduleNotification(string id, string text, int badgeNumber, DateTime date)
		{
			ScheduleNotification(new LocalNotification(id, text, badgeNumber), date);
		}

		/**
		 * Unschedules notification with specified ID. If there is no notification with such ID, it has no effect.
		 */
		public abstract void			UnscheduleNotification(string id);

		/**
		 * Unschedules all available notifications.
		 */
		public abstract void			UnscheduleAllNotifications();

		/**
		 * Returns current number of scheduled notifications.
		 */
		public abstract int				ScheduledNotificatonsCount	{ get; }

		/**
		 * Stops showing all notifications remove all scheduled notifications and set application icon badge number to 0.
		 */
		public void						Clear()
		{
			UnscheduleAllNotifications();
			ApplicationIconBadgeNumber = 0;
		}
	}
}
