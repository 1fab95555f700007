using U3DXT.iOS.Notifications;

namespace Assets.Script.Controller
{
    public class IOSNotifications
    {
        /// <summary>
        /// iOS 8 shows local notifications only after the player allows them.
        /// </summary>
        public static void EnableLocalNotificationIOS8()
        {
            NotificationXT.RegisterForNotifications(UIUserNotificationType.Alert | UIUserNotificationType.Badge | UIUserNotificationType.Sound);
        }
    }
}
