/*
 * A MonoBehaviour that persists across scenes, forwards notification calls to a NotificationPlugin
 * and relays that plugin's events. Awake stores the instance in the static Main and creates the
 * editor plugin. OnEnable and OnDisable attach and detach handlers, so registration success and
 * failure reach this object's public delegates and received notifications reach
 * OnNotificationRecieved, which ignores them. Init gives the plugin this component as its
 * coroutine context before calling the plugin's Init.
 */
using System.Collections.Generic;
using UnityEngine;

public class NotificationManager : MonoBehaviour
{	
	public delegate void PushNotificationsRegisterationFailed( string errorMessage );
	public delegate void PushNotificationsRegistered();
	
	/// <summary>
	/// Empty delegates let the relays below invoke these without a null check, even when nothing
	/// subscribes.
	/// </summary>
	public PushNotificationsRegistered onPushNotificationsRegistered = delegate {};
	public PushNotificationsRegisterationFailed onPushNotificationsRegisterationFailed = delegate {};

	public static NotificationManager Main;
	
	private NotificationPlugin mPlugin;
	
	private void Awake()
	{
		// Any later instance's Awake overwrites Main.
		Main = this;
		DontDestroyOnLoad( gameObject );
		// Unity runs Awake before OnEnable, so the plugin exists when OnEnable subscribes to it.
		mPlugin = new NotificationPluginEditor();
	}
	
	private void OnEnable()
	{
		mPlugin.onPushNotificationsRegistered += OnPushNotificationsRegistered;
		mPlugin.onPushNotificationsRegisterationFailed += OnPushNotificationsRegistrationFailed;
		
		mPlugin.onNotificationRecieved += OnNotificationRecieved;
	}
	
	private void OnDisable()
	{
		mPlugin.onPushNotificationsRegistered -= OnPushNotificationsRegistered;
		mPlugin.onPushNotificationsRegisterationFailed -= OnPushNotificationsRegistrationFailed;
		
		mPlugin.onNotificationRecieved -= OnNotificationRecieved;
	}
	
	public void Init()
	{
		mPlugin.coroutineContext = this;
		mPlugin.Init();
	}
	
	public void RegisterForPushNotifications()
	{
		mPlugin.RegisterForPushNotifications();
	}
	
	public void UnregisterForPushNotifications()
	{
		mPlugin.UnregisterForPushNotifications();
	}
	
	public void ScheduleLocalNotification( LocalNotification notification, long time )
	{
		mPlugin.ScheduleLocalNotification( notification, time );
	}
	
	public void OnNotificationRecieved( Dictionary<string, string> notificationData )
	{

	}
	
	private void OnPushNotificationsRegistered()
	{
		onPushNotificationsRegistered();
	}
	
	private void OnPushNotificationsRegistrationFailed( string errorMessage )
	{
		onPushNotificationsRegisterationFailed( errorMessage );	
	}
	
}
