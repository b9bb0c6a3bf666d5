/*
 * Runs a throttled notification check. CheckForNotifications stops early when notifications are
 * disabled or a check happened within the last day. Otherwise it records the new check time, gets
 * the current client from the client-info provider, queries the web service asynchronously and
 * hands the converted result to the UI service. Every collaborator comes from the IServiceProvider
 * given to the constructor, and the storage service holds both the disable flag and the last check
 * time. When a check is skipped the callback never runs, so nothing is shown.
 */
namespace DevExpress.Notifications {
    using System;
    using System.Collections.Generic;

    public class ClientNotificationService {
        IServiceProvider serviceProvider;
        /// <summary>
        /// Minimum gap between web-service calls; a check goes out only when strictly more than
        /// this has passed.
        /// </summary>
        TimeSpan cacheInterval = TimeSpan.FromDays(1);
        const string StrLastNotificationCheckTime = "LastNotificationCheckTime";
        const string StrDisableNotificaitons = "DisableNotifications";
        public ClientNotificationService(IServiceProvider serviceProvider) {
            this.serviceProvider = serviceProvider;
        }
        /// <summary>
        /// With no provider this gives null; an object of another type registered under TService
        /// makes the cast throw InvalidCastException.
        /// </summary>
        TService GetService<TService>() where TService : class {
            if(serviceProvider == null)
                return null;
            return (TService)serviceProvider.GetService(typeof(TService));
        }
        static ClientNotifications FromWebNotifications(IClientNotification[] webNotifications) {
            return ClientNotifications.Load(webNotifications);
        }
        bool NeedToCallWebService(DateTime checkTime) {
            DateTime lastCheckTime = GetLastCheckTime();
            // MinValue marks that no check time is stored, so the first check always goes out.
            if(lastCheckTime == DateTime.MinValue)
                return true;

            // ToUniversalTime treats an Unspecified kind as local. Example: last check at 10:00
            // UTC and a new one at 10:00 UTC a day later differ by exactly one day, which is not
            // greater, so there is no call; at 10:01 the call goes out.
            DateTime utcCheckTime = checkTime.ToUniversalTime();
            TimeSpan timeDiff = utcCheckTime - lastCheckTime;
            return timeDiff > cacheInterval;
        }
        void SetLastCheckTime(DateTime timestamp) {
            IClientNotificationStorage storage = GetService<IClientNotificationStorage>();
            ClientNotificationStorageHelper helper = new ClientNotificationStorageHelper(storage);
            helper.SetDateTimeValueUtc(StrLastNotificationCheckTime, timestamp);
        }
        void GetNotificationsFromWebServiceAsync(ClientInfo client, Action<ClientNotifications> callback) {
            IClientNotificationWebService service = GetService<IClientNotificationWebService>();
            // The service's callback gets the raw array, which is turned into ClientNotifications
            // before the caller's callback runs on whatever thread the service uses.
            service.CheckForNotificationsAsync(client, (result) => {
                callback(FromWebNotifications(result));
            });
        }
        void CheckForNotificationsAsync(DateTime timestamp, Action<ClientNotifications> callback) {
            if(NotificationsAreDisabled())
                return;
            if(!NeedToCallWebService(timestamp))
                return;
            // The time is stored before the web call, so a call that fails or never answers still
            // suppresses checks for the next day.
            SetLastCheckTime(timestamp);
            IClientInfoProvider clientInfoProvider = GetService<IClientInfoProvider>();
            ClientInfo client = clientInfoProvider.GetCurrentClient();
            GetNotificationsFromWebServiceAsync(client, callback);
        }
        bool NotificationsAreDisabled() {
            IClientNotificationStorage storage = GetService<IClientNotificationStorage>();
            return CheckNotificationsAreDisabled(storage);
        }
        /// <summary>
        /// Skips the disabled and interval checks and leaves the stored check time untouched.
        /// </summary>
        internal void GetNotifications(ClientInfo client, Action<ClientNotifications> callback) {
            GetNotificationsFromWebServiceAsync(client, callback);
        }
        public static bool CheckNotificationsAreDisabled(IClientNotificationStorage storage) {
            // Without a storage, notifications count as disabled.
            if(storage == null)
                return true;
            ClientNotificationStorageHelper helper = new ClientNotificationStorageHelper(storage);
            return helper.GetBoolValue(StrDisableNotificaitons);
        }
        public static void EnableNotifications(IClientNotificationStorage storage) {
            if(storage == null)
                return;
            ClientNotificationStorageHelper helper = new ClientNotificationStorageHelper(storage);
            helper.SetBoolValue(StrDisableNotificaitons, false);
        }
        public static void DisableNotifications(IClientNotificationStorage storage) {
            if(storage == null)
                return;
            ClientNotificationStorageHelper helper = new ClientNotificationStorageHelper(storage);
            helper.SetBoolValue(StrDisableNotificaitons, true);
        }
        public DateTime GetLastCheckTime() {
            IClientNotificationStorage storage = GetService<IClientNotificationStorage>();
            ClientNotificationStorageHelper helper = new ClientNotificationStorageHelper(storage);
            return helper.GetDateTimeValueUtc(StrLastNotificationCheckTime);
        }
        /// <summary>
        /// Passes local time; NeedToCallWebService converts it to UTC before comparing.
        /// </summary>
        public void CheckForNotifications() {
            CheckForNotifications(DateTime.Now);
        }
        public void CheckForNotifications(DateTime timestamp) {
            CheckForNotificationsAsync(timestamp, (notifications) => {
                IClientNotificationUIService ui = GetService<IClientNotificationUIService>();
                List<IClientNotification> list = new List<IClientNotification>();
                // Each ClientNotification is widened to IClientNotification for the UI service's
                // list.
                foreach(ClientNotification item in notifications)
                    list.Add(item);
                ui.ShowNotifications(list);
            });
        }
    }
}
