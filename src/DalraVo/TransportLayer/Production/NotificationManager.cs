/*
 * Starts the OneSignal SDK once and turns its received and opened notification callbacks into the
 * project's own CGOS types, which it passes on through OnNotificationReceived and
 * OnNotificationOpened. Initialize must run first, because it registers the two handlers with the
 * SDK, and until then no notification event fires. The consent, location and in-focus methods pass
 * straight through to the SDK. GetPermissionSubscriptionState reads a fresh SDK snapshot on every
 * call and copies it field by field into CGOS objects. The initialized flag is static, so all
 * instances share one SDK setup.
 */
using UnityEngine;
using System;

namespace DalraVo.TransportLayer.Production
{
    public class NotificationManager: INotificationManager
    {
        #region Class Internal Variables
        /// <summary>
        /// Raised once for each notification the SDK reports as received, carrying a converted copy
        /// of it; when nobody is subscribed, the notification is simply dropped here.
        /// </summary>
        public event Action<CGOSNotification>                   OnNotificationReceived;
        public event Action<CGOSNotificationOpenedResult>        OnNotificationOpened;
        /// <summary>
        /// Raised synchronously only at the end of the first successful Initialize call; a
        /// subscriber added after that call never sees it.
        /// </summary>
        public event Action                                      OnInitialized;

        private static string					extraMessage;
        /// <summary>
        /// Static, so it guards the SDK across every NotificationManager instance; when a second
        /// instance calls Initialize, it only logs a warning and never fires its own OnInitialized.
        /// </summary>
        private static bool						isInitialized;
        #endregion


        #region Initialize Functions
        public void Initialize(NotificationManagerConfig notificationManagerConfig)
        {
            if (!isInitialized)
            {
                extraMessage = null;

                // The builder chain registers both handlers before EndInit, so they are in place
                // as soon as setup finishes. InFocusDisplaying None stops the SDK from showing
                // notifications itself while the app is in the foreground, until
                // InFocusDisplayType changes that.
                OneSignal
                    .StartInit(notificationManagerConfig.appId, notificationManagerConfig.projectNumber)
                    .HandleNotificationReceived(HandleNotificationReceived)
                    .HandleNotificationOpened(HandleNotificationOpened)
                    .InFocusDisplaying(OneSignal.OSInFocusDisplayOption.None)
                    .EndInit();

                // Set only after EndInit returns, so if the SDK setup throws, the flag stays false
                // and a later call can try again.
                isInitialized = true;
                if(OnInitialized != null)
                {
		                OnInitialized();
	            }
		    }
        	else
        	{
		            Debug.LogWarning("SDK already initialized.");
	        }
        }

        public bool IsInitialized()
        {
		        return isInitialized;
	      }
        #endregion Initialize Functions

        #region External Functions
        /// <summary>
        /// Forwarded to the SDK unchanged; nothing here checks whether Initialize has already run.
        /// </summary>
        public void SetRequiresUserPrivacyConsent(bool requiresUserPrivacyConsent)
        {
		        OneSignal.SetRequiresUserPrivacyConsent(requiresUserPrivacyConsent);
	      }

        public void UserDidProvideConsent(bool consentProvided)
        {
		        OneSignal.UserDidProvideConsent (consentProvided);
	      }

        public bool UserProvidedConsent()
        {
		        return OneSignal.UserProvidedConsent();
	       }

        /// <summary>
        /// The cast converts by underlying numeric value, so CGOSInFocusDisplayOption members must
        /// keep the same numbers as the SDK's OSInFocusDisplayOption; a mismatch silently selects a
        /// different mode.
        /// </summary>
        public void InFocusDisplayType(CGOSInFocusDisplayOption displayOption)
        {
            OneSignal.inFocusDisplayType = (OneSignal.OSInFocusDisplayOption)displayOption;
	      }

        /// <summary>
        /// Builds a new object graph on every call, so a caller may keep or change the result
        /// without affecting what later calls return.
        /// </summary>
        public CGOSPermissionSubscriptionState GetPermissionSubscriptionState()
        {
            CGOSPermissionSubscriptionState permissionSubscriptionState = new CGOSPermissionSubscriptionState();

            CGOSPermissionState permissionState = new CGOSPermissionState();
            CGOSSubscriptionState subscriptionState = new CGOSSubscriptionState();
            CGOSEmailSubscriptionState emailSubscriptionState = new CGOSEmailSubscriptionState();

            // One SDK call supplies all three status blocks that are copied below.
            OSPermissionSubscriptionState state = OneSignal.GetPermissionSubscriptionState();

            permissionState.hasPrompted = state.permissionStatus.hasPrompted;
            // Numeric enum cast: CGOSNotificationPermission values must line up with the SDK's
            // permission status values.
            permissionState.status = (CGOSNotificationPermission)state.permissionStatus.status;
            subscriptionState.userSubscriptionSetting = state.subscriptionStatus.userSubscriptionSetting;
            subscriptionState.userId = state.subscriptionStatus.userId;
            subscriptionState.pushToken = state.subscriptionStatus.pushToken;
            subscriptionState.subscribed = state.subscriptionStatus.subscribed;
            emailSubscriptionState.emailUserId = state.emailSubscriptionStatus.emailUserId;
            emailSubscriptionState.emailAddress = state.emailSubscriptionStatus.emailAddress;
            emailSubscriptionState.subscribed = state.emailSubscriptionStatus.subscribed;
            permissionSubscriptionState.permissionStatus = permissionState;
            permissionSubscriptionState.subscriptionStatus = subscriptionState;
            permissionSubscriptionState.emailSubscriptionStatus = emailSubscriptionState;

            return permissionSubscriptionState;
        }

        public void PromptLocation()
        {
            OneSignal.PromptLocation();
        }

        public void SetLocationShared(bool shared)
        {
            OneSignal.SetLocationShared (shared);
        }
        #endregion


        #region Handle Functions
        /// <summary>
        /// Registered with the SDK in Initialize. It converts the SDK notification into a
        /// CGOSNotification before raising OnNotificationReceived, so subscribers only ever see
        /// CGOS types. The payload mapping is repeated in HandleNotificationOpened, so a field
        /// added to CGOSNotificationPayload must be copied in both places.
        /// </summary>
        private void HandleNotificationReceived(OSNotification notification)
        {
		        OSNotificationPayload payload         = notification.payload;

            CGOSNotification cgosNotification              = new CGOSNotification();
            CGOSNotificationPayload cgosNotificationPayload   = new CGOSNotificationPayload();

            cgosNotificationPayload.notificationID            = payload.notificationID;
            cgosNotificationPayload.sound                     = payload.sound;
            cgosNotificationPayload.title                     = payload.title;
            cgosNotificationPayload.body                      = payload.body;  
            cgosNotificationPayload.subtitle                  = payload.subtitle;
            cgosNotificationPayload.launchURL                 = payload.launchURL;
            cgosNotificationPayload.additionalData            = payload.additionalData; 
            cgosNotificationPayload.actionButtons             = payload.actionButtons;
            cgosNotificationPayload.contentAvailable          = payload.contentAvailable;
            cgosNotificationPayload.badge                     = payload.badge;
            cgosNotificationPayload.smallIcon                 = payload.smallIcon;
            cgosNotificationPayload.largeIcon                 = payload.largeIcon;
            cgosNotificationPayload.bigPicture                = payload.bigPicture;
            cgosNotificationPayload.smallIconAccentColor      = payload.smallIconAccentColor;
            cgosNotificationPayload.ledColor                  = payload.ledColor;
            cgosNotificationPayload.lockScreenVisibility      = payload.lockScreenVisibility;
            cgosNotificationPayload.groupKey                  = payload.groupKey;
            cgosNotificationPayload.groupMessage              = payload.groupMessage;
            cgosNotificationPayload.fromProjectNumber         = payload.fromProjectNumber;

            cgosNotification.isAppInFocus                       = notification.isAppInFocus; 
            cgosNotification.shown                              = notification.shown;
            cgosNotification.silentNotification                 = notification.silentNotification;
            cgosNotification.androidNotificationId              = notification.androidNotificationId;
            // Cast by numeric value; CGOSNotification.DisplayType must mirror the SDK's display
            // type numbering.
            cgosNotification.displayType                        = (CGOSNotification.DisplayType)notification.displayType;
            cgosNotification.payload                            = cgosNotificationPayload;

            if(OnNotificationReceived != null)
            {
                OnNotificationReceived(cgosNotification);
            }
        }

        /// <summary>
        /// Registered with the SDK in Initialize, and also public, so it can be called directly
        /// with an SDK result. It repeats the notification conversion of
        /// HandleNotificationReceived, adds the action from the result, and then raises
        /// OnNotificationOpened once.
        /// </summary>
        public void HandleNotificationOpened(OSNotificationOpenedResult result)
        {
            CGOSNotificationOpenedResult cgosResult      = new CGOSNotificationOpenedResult();
            CGOSNotificationAction       cgosAction      = new CGOSNotificationAction();
            CGOSNotification             cgosNotification = new CGOSNotification();

            CGOSNotificationPayload      cgosNotificationPayload   = new CGOSNotificationPayload();

            CGOSNotification.DisplayType cgosDisplayType = (CGOSNotification.DisplayType) result.notification.displayType;

            OSNotificationPayload payload = result.notification.payload;

            cgosNotificationPayload.notificationID            = payload.notificationID;
            cgosNotificationPayload.sound                     = payload.sound;
            cgosNotificationPayload.title                     = payload.title;
            cgosNotificationPayload.body                      = payload.body;  
            cgosNotificationPayload.subtitle                  = payload.subtitle;
            cgosNotificationPayload.launchURL                 = payload.launchURL;
            cgosNotificationPayload.additionalData            = payload.additionalData; 
            cgosNotificationPayload.actionButtons             = payload.actionButtons;      
            cgosNotificationPayload.contentAvailable          = payload.contentAvailable;
            cgosNotificationPayload.badge                     = payload.badge;
            cgosNotificationPayload.smallIcon                 = payload.smallIcon;
            cgosNotificationPayload.largeIcon                 = payload.largeIcon;
            cgosNotificationPayload.bigPicture                = payload.bigPicture;
            cgosNotificationPayload.smallIconAccentColor      = payload.smallIconAccentColor;
            cgosNotificationPayload.ledColor                  = payload.ledColor;
            cgosNotificationPayload.lockScreenVisibility      = payload.lockScreenVisibility;
            cgosNotificationPayload.groupKey                  = payload.groupKey;
            cgosNotificationPayload.groupMessage              = payload.groupMessage;
            cgosNotificationPayload.fromProjectNumber         = payload.fromProjectNumber;

            cgosNotification.isAppInFocus                       = result.notification.isAppInFocus; 
            cgosNotification.shown                              = result.notification.shown;
            cgosNotification.silentNotification                 = result.notification.silentNotification;
            cgosNotification.androidNotificationId              = result.notification.androidNotificationId;
            cgosNotification.displayType                        = cgosDisplayType;
            cgosNotification.payload                            = cgosNotificationPayload;
                
            // The type cast relies on CGOSNotificationAction.ActionType matching the SDK's action
            // type numbering.
            cgosAction.actionID                               = result.action.actionID;
            cgosAction.type                                   = (CGOSNotificationAction.ActionType)result.action.type;
               
            cgosResult.action                                 = cgosAction;
            cgosResult.notification                           = cgosNotification;

            // The opened result goes out only through this event; when nobody is subscribed, it is
            // ignored here.
            if(OnNotificationOpened != null)
            {
                OnNotificationOpened(cgosResult);
            }
        }
        #endregion Handle Functions
    }
}
