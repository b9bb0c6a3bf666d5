namespace DevExpress.Notifications.Client.NS {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.notifications-service.example/Security/", ConfigurationName="NS.VSNotificationsSoap")]
    public interface VSNotificationsSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.notifications-service.example/Security/GetNotifications", ReplyAction="*")]
        GetNotificationsResponse GetNotifications(GetNotificationsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.notifications-service.example/Security/GetNotifications", ReplyAction="*")]
        System.IAsyncResult BeginGetNotifications(GetNotificationsRequest request, System.AsyncCallback callback, object asyncState);
        
        GetNotificationsResponse EndGetNotifications(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.notifications-service.example/Security/Dismiss", ReplyAction="*")]
        DismissResponse Dismiss(DismissRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.notifications-service.example/Security/Dismiss", ReplyAction="*")]
        System.IAsyncResult BeginDismiss(DismissRequest request, System.AsyncCallback callback, object asyncState);
        
        DismissResponse EndDismiss(System.IAsyncResult result);
    }
}
