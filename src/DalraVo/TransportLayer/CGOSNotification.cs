/*
 * The project's own copies of the push notification types, filled field by field from the SDK's
 * by NotificationManager. The enums keep the SDK's order, because they are converted by number.
 */
using System.Collections.Generic;

namespace DalraVo.TransportLayer
{
    /// <summary>
    /// Plain data holders with no behaviour of their own. A notification carries its focus, display
    /// and silence flags plus one payload; an opened result pairs the action with the notification
    /// it came from. A permission-subscription state gathers the permission, push subscription and
    /// email subscription states into one object.
    /// </summary>
    public class CGOSNotification
    {
        /// <summary>
        /// Adding or reordering members here or in ActionType changes which member each converted
        /// number lands on.
        /// </summary>
        public enum DisplayType
        {
            Notification,
            InAppAlert,
            None
        }

        public bool isAppInFocus;
        public bool shown;
        public bool silentNotification;
        public int androidNotificationId;
        public DisplayType displayType;
        public CGOSNotificationPayload payload;
    }

    public class CGOSNotificationPayload
    {
        public string notificationID;
        public string sound;
        public string title;
        public string body;
        public string subtitle;
        public string launchURL;
        /// <summary>
        /// Entries are typed as object, so whoever reads additionalData or actionButtons must cast
        /// each value to the type it expects.
        /// </summary>
        public Dictionary<string, object> additionalData;
        public Dictionary<string, object> actionButtons;
        public bool contentAvailable;
        public int badge;
        public string smallIcon;
        public string largeIcon;
        public string bigPicture;
        public string smallIconAccentColor;
        public string ledColor;
        public int lockScreenVisibility;
        public string groupKey;
        public string groupMessage;
        public string fromProjectNumber;
    }

    public class CGOSNotificationAction
    {
        public enum ActionType
        {
            Opened,
            ActionTaken
        }

        public string actionID;
        public ActionType type;
    }

    /// <summary>
    /// Both parts are needed together: the action alone does not say which notification it belongs
    /// to.
    /// </summary>
    public class CGOSNotificationOpenedResult
    {
        public CGOSNotificationAction action;
        public CGOSNotification notification;
    }

    public class CGOSPermissionState
    {
        public bool hasPrompted;
        public CGOSNotificationPermission status;
    }

    public class CGOSSubscriptionState
    {
        public bool userSubscriptionSetting;
        public string userId;
        public string pushToken;
        public bool subscribed;
    }

    public class CGOSEmailSubscriptionState
    {
        public string emailUserId;
        public string emailAddress;
        public bool subscribed;
    }

    /// <summary>
    /// Each part is a separate object, so any of them can be read without the others.
    /// </summary>
    public class CGOSPermissionSubscriptionState
    {
        public CGOSPermissionState permissionStatus;
        public CGOSSubscriptionState subscriptionStatus;
        public CGOSEmailSubscriptionState emailSubscriptionStatus;
    }
}
