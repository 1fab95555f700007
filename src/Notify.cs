public class Notify
{
    public int delaySeconds;

    public int repeatCount;

    /// <summary>
    /// The strings key of the notification text.
    /// </summary>
    public string alertMessage;

    public Notifications.Type type;

    public string notifId;
}
