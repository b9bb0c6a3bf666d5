namespace DevExpress.Notifications.Client.NS {
    using System.Runtime.Serialization;
    using System.ServiceModel;

    /// <summary>
    /// Who asks for notifications.
    /// </summary>
    [DataContract(Namespace = "http://services.example/NotificationSecurity/")]
    public class UserInfo {
    }

    /// <summary>
    /// Which notification the user dismissed.
    /// </summary>
    [DataContract(Namespace = "http://services.example/NotificationSecurity/")]
    public class DismissInfo {
    }

    [DataContract(Namespace = "http://services.example/NotificationSecurity/")]
    public class VSNotification {
    }

    [MessageContract(IsWrapped = false)]
    public class GetNotificationsRequest {
        [MessageBodyMember(Name = "GetNotifications", Namespace = "http://services.example/NotificationSecurity/", Order = 0)]
        public GetNotificationsRequestBody Body;
    }

    [DataContract(Namespace = "http://services.example/NotificationSecurity/")]
    public class GetNotificationsRequestBody {
        [DataMember(Order = 0)]
        public UserInfo userInfo;
    }

    [MessageContract(IsWrapped = false)]
    public class GetNotificationsResponse {
        [MessageBodyMember(Name = "GetNotificationsResponse", Namespace = "http://services.example/NotificationSecurity/", Order = 0)]
        public GetNotificationsResponseBody Body;
    }

    [DataContract(Namespace = "http://services.example/NotificationSecurity/")]
    public class GetNotificationsResponseBody {
        [DataMember(Order = 0)]
        public VSNotification[] GetNotificationsResult;
    }

    [MessageContract(IsWrapped = false)]
    public class DismissRequest {
        [MessageBodyMember(Name = "Dismiss", Namespace = "http://services.example/NotificationSecurity/", Order = 0)]
        public DismissRequestBody Body;
    }

    [DataContract(Namespace = "http://services.example/NotificationSecurity/")]
    public class DismissRequestBody {
        [DataMember(Order = 0)]
        public DismissInfo info;
    }

    [MessageContract(IsWrapped = false)]
    public class DismissResponse {
    }

    public class GetNotificationsCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        object[] results;
        public GetNotificationsCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState) {
            this.results = results;
        }
        public VSNotification[] Result {
            get {
                RaiseExceptionIfNecessary();
                return (VSNotification[])results[0];
            }
        }
    }
}
