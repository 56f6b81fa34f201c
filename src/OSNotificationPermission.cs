/// <summary>
/// Notification permission states: not yet asked, denied or granted; NotDetermined is 0.
/// </summary>
public enum OSNotificationPermission
{
    NotDetermined, Denied, Authorized
}
