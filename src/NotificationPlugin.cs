/*
 * Abstract base for notification plugins. It holds the events the manager subscribes to and the
 * component the manager supplies for coroutines, and declares abstract setup, push-registration
 * and local-scheduling operations.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class NotificationPlugin
{
	public delegate void OnNotificationRecieved( Dictionary<string, string> notificationData );
	
	/// <summary>
	/// These default to empty delegates, so raising them needs no null check.
	/// </summary>
	public NotificationManager.PushNotificationsRegistered onPushNotificationsRegistered = delegate {};
	public NotificationManager.PushNotificationsRegisterationFailed onPushNotificationsRegisterationFailed = delegate {};
	public OnNotificationRecieved onNotificationRecieved = delegate {};
	
	public MonoBehaviour coroutineContext;
	
	public abstract void Init();
	public abstract void RegisterForPushNotifications();
	public abstract void UnregisterForPushNotifications();
	public abstract void ScheduleLocalNotification( LocalNotification notification, long time );
}
