// Stand-in for the OneSignal Unity SDK: StartInit's builder registers the handlers; state queries answer from what was set;
// the host delivers notification openings with OneSignal.Open.
using System.Collections.Generic;

public static class OneSignal
{
    public enum OSInFocusDisplayOption { None, InAppAlert }
    public delegate void NotificationReceived(OSNotification notification);
    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public class UnityBuilder
    {
        public string appID, googleProjectNumber;
        public NotificationReceived notificationReceivedDelegate;
        public NotificationOpened notificationOpenedDelegate;
        public OSInFocusDisplayOption displayOption = OSInFocusDisplayOption.InAppAlert;

        public UnityBuilder HandleNotificationReceived(NotificationReceived inNotificationReceivedDelegate) { notificationReceivedDelegate = inNotificationReceivedDelegate; return this; }
        public UnityBuilder HandleNotificationOpened(NotificationOpened inNotificationOpenedDelegate) { notificationOpenedDelegate = inNotificationOpenedDelegate; return this; }
        public UnityBuilder InFocusDisplaying(OSInFocusDisplayOption display) { displayOption = display; return this; }
        public void EndInit() { OneSignal.EndInit(this); }
    }

    static UnityBuilder builder;
    static bool requiresConsent, consentGiven, locationShared = true;

    public static OSInFocusDisplayOption inFocusDisplayType { get; set; } = OSInFocusDisplayOption.InAppAlert;
    // Host side: what GetPermissionSubscriptionState answers (set fields here to change the device's answer).
    public static readonly OSPermissionSubscriptionState State = new OSPermissionSubscriptionState();

    public static UnityBuilder StartInit(string appID, string googleProjectNumber = null)
    {
        return new UnityBuilder { appID = appID, googleProjectNumber = googleProjectNumber };
    }

    static void EndInit(UnityBuilder b)
    {
        builder = b;
        inFocusDisplayType = b.displayOption;
        // The user id is made from the app id at once; the real SDK gets a player id from its
        // servers after registering.
        State.subscriptionStatus.userId = "local-" + b.appID;
        // Initialization goes ahead even when consent is required and not yet given, while the
        // real SDK waits for consent.
        UnityEngine.Debug.Log("[OneSignal] initialized app " + b.appID + " (in focus: " + b.displayOption + ")");
    }

    public static void SetRequiresUserPrivacyConsent(bool required) { requiresConsent = required; Log("requires consent " + required); }
    public static void UserDidProvideConsent(bool consent) { consentGiven = consent; Log("consent " + consent); }
    public static bool UserProvidedConsent() => consentGiven || !requiresConsent;
    public static OSPermissionSubscriptionState GetPermissionSubscriptionState() => State;
    /// <summary>
    /// Only logs; no permission prompt is shown, unlike the real SDK.
    /// </summary>
    public static void PromptLocation() { Log("prompt location"); }
    public static void SetLocationShared(bool shared) { locationShared = shared; Log("location shared " + shared); }

    public static void Open(OSNotificationOpenedResult result)
    {
        Log("opened " + result?.notification?.payload?.title);
        // Only openings reach a handler here: nothing calls the received delegate, which the real
        // SDK invokes when a notification arrives.
        builder?.notificationOpenedDelegate?.Invoke(result);
    }

    static void Log(string line) { UnityEngine.Debug.Log("[OneSignal] " + line); }
}

public class OSNotificationPayload
{
    public string notificationID, sound, title, body, subtitle, launchURL;
    public Dictionary<string, object> additionalData, actionButtons;
    public bool contentAvailable;
    public int badge;
    public string smallIcon, largeIcon, bigPicture, smallIconAccentColor, ledColor;
    public int lockScreenVisibility = 1;
    public string groupKey, groupMessage, fromProjectNumber;
}

public class OSNotification
{
    public enum DisplayType { Notification, InAppAlert }
    public bool isAppInFocus, shown, silentNotification;
    public int androidNotificationId;
    public DisplayType displayType;
    public OSNotificationPayload payload = new OSNotificationPayload();
}

public class OSNotificationAction
{
    public enum ActionType { Opened, ActionTaken }
    public string actionID;
    public ActionType type;
}

public class OSNotificationOpenedResult
{
    public OSNotificationAction action = new OSNotificationAction();
    public OSNotification notification = new OSNotification();
}

public class OSPermissionState
{
    public bool hasPrompted;
    public OSNotificationPermission status;
}

public class OSSubscriptionState
{
    public bool userSubscriptionSetting = true;
    public string userId, pushToken;
    public bool subscribed;
}

public class OSEmailSubscriptionState
{
    public string emailUserId, emailAddress;
    public bool subscribed;
}

public class OSPermissionSubscriptionState
{
    public OSPermissionState permissionStatus = new OSPermissionState();
    public OSSubscriptionState subscriptionStatus = new OSSubscriptionState();
    public OSEmailSubscriptionState emailSubscriptionStatus = new OSEmailSubscriptionState();
}
