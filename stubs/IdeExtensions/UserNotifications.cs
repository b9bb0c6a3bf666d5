// Stand-in for the IDE's internal notification hub (Microsoft.Internal.VisualStudio.UserNotifications),
// which no registry serves: the interfaces the notification client (094) calls, and a small hub
// that keeps the notifications of each provider in memory, for a host that serves
// SVsUserNotificationService.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Microsoft.Internal.VisualStudio.UserNotifications {
    public enum UserNotificationState {
        Active = 1,
        Dismissed = 2,
        Expired = 4,
        Clicked = 8,
        Read = 16
    }

    public enum UserNotificationContextType {
        String
    }

    public interface IVsUserNotificationContext {
        UserNotificationContextType Type { get; }
        object Data { get; }
    }

    public interface IVsUserNotification {
        Guid Identifier { get; }
        string Title { get; set; }
        string Description { get; set; }
        object Context { get; }
        DateTime Creation { get; }
        UserNotificationState State { get; }
    }

    public interface IVsUserNotificationProvider {
        Guid ID { get; }
        Task<bool> OnClickAsync(IVsUserNotification notification);
        Task<bool> OnDismissAsync(IVsUserNotification notification);
        Task<bool> OnExpireAsync(IVsUserNotification notification);
        Task RefreshAsync(uint lcid);
    }

    public interface IVsUserNotificationManager {
        void AddNotification(Guid provider, Guid identifier, string title, string description, object context, bool isTransient);
        void RemoveNotification(IVsUserNotification notification);
        /// <summary>
        /// The provider's notifications; an empty identifier gives all of them.
        /// </summary>
        IEnumerable<IVsUserNotification> GetNotifications(Guid provider, Guid identifier);
    }

    public interface IVsUserNotificationService {
        Task<IVsUserNotificationManager> GetNotificationManagerAsync();
    }

    /// <summary>
    /// Service id of the hub.
    /// </summary>
    public interface SVsUserNotificationService {
    }

    public class UserNotificationService : IVsUserNotificationService {
        readonly UserNotificationManager manager = new UserNotificationManager();
        public Task<IVsUserNotificationManager> GetNotificationManagerAsync() {
            return Task.FromResult<IVsUserNotificationManager>(manager);
        }
    }

    /// <summary>
    /// Keeps the notifications in memory, each under the provider that added it.
    /// </summary>
    public class UserNotificationManager : IVsUserNotificationManager {
        readonly Dictionary<Guid, IVsUserNotificationProvider> _notificationProviders = new Dictionary<Guid, IVsUserNotificationProvider>();
        readonly List<UserNotification> notifications = new List<UserNotification>();

        public void AddNotification(Guid provider, Guid identifier, string title, string description, object context, bool isTransient) {
            notifications.Add(new UserNotification(provider, identifier, title, description, context));
        }
        public void RemoveNotification(IVsUserNotification notification) {
            notifications.Remove(notification as UserNotification);
        }
        public IEnumerable<IVsUserNotification> GetNotifications(Guid provider, Guid identifier) {
            return notifications.FindAll(n => n.Provider == provider && (identifier == Guid.Empty || n.Identifier == identifier));
        }

        class UserNotification : IVsUserNotification {
            public UserNotification(Guid provider, Guid identifier, string title, string description, object context) {
                Provider = provider;
                Identifier = identifier;
                Title = title;
                Description = description;
                Context = context;
                Creation = DateTime.Now;
                State = UserNotificationState.Active;
            }
            public Guid Provider { get; private set; }
            public Guid Identifier { get; private set; }
            public string Title { get; set; }
            public string Description { get; set; }
            public object Context { get; private set; }
            public DateTime Creation { get; private set; }
            public UserNotificationState State { get; private set; }
        }
    }
}
