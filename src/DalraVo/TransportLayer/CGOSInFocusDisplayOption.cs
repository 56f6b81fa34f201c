/*
 * How a notification is shown while the app is in focus.
 */
namespace DalraVo.TransportLayer
{
    public enum CGOSInFocusDisplayOption
    {
        None = 0,
        InAppAlert = 1,
        Notification = 2
    }
}
