// Stand-in for the update and notification server that UpdateManager (046) asks through
// VSNotificationsSoap. The server is not rebuilt: this one answers like a server that has nothing
// new, no update for the extension asked about and no notifications. A host hands it to
// UpdateManager.Service; no address is contacted.
using DevExpress.CodeRush.Update.ServiceReference1;

namespace DevExpress.CodeRush.Update.Stubs {
    public class NoUpdateService : VSNotificationsSoap {
        public CheckUpdateResponse CheckUpdate(CheckUpdateRequest request) {
            return new CheckUpdateResponse(new CheckUpdateResponseBody { CheckUpdateResult = UpdateCheckResultCode.NotFound });
        }
        public GetNotificationsResponse GetNotifications(GetNotificationsRequest request) {
            return new GetNotificationsResponse();
        }
        public DismissResponse Dismiss(DismissRequest request) {
            return new DismissResponse();
        }
    }
}
