/*
 * Android notifications pass through to a Java object held in a bridge, which Init creates. Until
 * Init has run, every schedule or unschedule call returns early and the count is 0. The fallback
 * variant does nothing, never reports itself initialised and reports notifications as unsupported.
 */
using UnityEngine;
using System;

namespace uxLib
{
	internal class LocalNotifications_Android : LocalNotifications
	{
		private uxUnityBridge _bridge = new uxUnityBridge();

		public override void	Init()
		{
			// Repeated calls keep the existing Java object.
			if (!_bridge.IsNull)
				return;

			_bridge.Ptr	= new AndroidJavaObject("com.uxlib.base.localnotifications.LocalNotifications");
		}

		public override bool	IsInited					{ get { return !_bridge.IsNull; } }

		public override bool	IsSupported					{ get { return true; } }

		public override void	ScheduleNotification(LocalNotification notification, DateTime date)
		{
			if (!IsInited)
				return;
			// Only Id, Title and Text are sent, with the date as whole Unix seconds. BadgeNumber
			// is not forwarded.
			_bridge.Ptr.CallStatic("schedule", notification.Id, notification.Title, notification.Text, date.ToUnixTimestamp());
		}

		public override void	UnscheduleNotification(string id)
		{
			if (!IsInited)
				return;
			_bridge.Ptr.CallStatic("unschedule", id);
		}

		public override void	UnscheduleAllNotifications()
		{
			if (!IsInited)
				return;
			_bridge.Ptr.CallStatic("unscheduleAll");
		}

		public override int	ScheduledNotificatonsCount	{ get { return IsInited ? _bridge.Ptr.CallStatic<int>("count") : 0; } }
	}

	internal class LocalNotifications_NA : LocalNotifications
	{
		public override void	Init()
		{
		}

		public override bool	IsInited					{ get { return false; } }

		public override bool	IsSupported					{ get { return false; } }

		public override void	ScheduleNotification(LocalNotification notification, DateTime date)
		{
		}

		public override void	UnscheduleNotification(string id)
		{
		}

		public override void	UnscheduleAllNotifications()
		{
		}

		public override int	ScheduledNotificatonsCount	{ get { return 0; } }
	}
}
