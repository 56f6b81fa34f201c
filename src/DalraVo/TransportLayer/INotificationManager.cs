/*
 * Push notification contract: Initialize with a config, then listen for the received, opened and
 * initialized events. It also handles privacy consent (required or not, and granted or not), the
 * in-focus display mode, reading the permission and subscription state, and location prompting and
 * sharing.
 */
using System;

namespace DalraVo.TransportLayer
{
    public interface INotificationManager
    {
        event Action<CGOSNotification> OnNotificationReceived;
        event Action<CGOSNotificationOpenedResult> OnNotificationOpened;
        event Action OnInitialized;
        void Initialize(NotificationManagerConfig notificationManagerConfig);

        bool IsInitialized();
        
        void SetRequiresUserPrivacyConsent(bool requiresUserPrivacyConsent);

        void UserDidProvideConsent(bool consentProvided);
        bool UserProvidedConsent();
        void InFocusDisplayType(CGOSInFocusDisplayOption displayOption);

        CGOSPermissionSubscriptionState GetPermissionSubscriptionState();
        void PromptLocation();
        void SetLocationShared(bool shared);
    }
}
