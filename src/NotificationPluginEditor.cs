/*
 * Notification plugin that only logs. Init sets a flag. Registering for push calls the base's
 * failure callback before Init and its success callback after it, contacting no service.
 * Unregistering and scheduling local notifications only write a log line.
 */
using UnityEngine;

public class NotificationPluginEditor : NotificationPlugin {
  private bool initialized;

  public NotificationPluginEditor () {}

  public override void Init () {
    this.initialized = true;
  }

  public override void RegisterForPushNotifications () {
    if (!this.initialized) {
      this.onPushNotificationsRegisterationFailed ("Notifications are not initialized");
      return;
    }

    Logger.Log ("Register For Push Notifications");
    this.onPushNotificationsRegistered ();
  }

  public override void UnregisterForPushNotifications () {
    Logger.Log ("Unregister For Push Notifications");
  }

  public override void ScheduleLocalNotification (LocalNotification notification, long time) {
    Debug.Log ("SCHEDULE LOCAL NOTIFICATION: " + time);
  }
}
