namespace DevExpress.Notifications.Client.NS {
    using System.ServiceModel;

    [MessageContract(IsWrapped = false)]
    public class GetNotificationsRequest {
    }

    [MessageContract(IsWrapped = false)]
    public class GetNotificationsResponse {
    }

    [MessageContract(IsWrapped = false)]
    public class DismissRequest {
    }

    [MessageContract(IsWrapped = false)]
    public class DismissResponse {
    }
}
