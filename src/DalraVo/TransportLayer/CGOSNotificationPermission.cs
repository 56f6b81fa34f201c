/*
 * Permission states with the same names and order as OSNotificationPermission.
 */
namespace DalraVo.TransportLayer
{
    public enum CGOSNotificationPermission
    {
        NotDetermined, Denied, Authorized
    }
}
