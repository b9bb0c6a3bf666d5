namespace DevExpress.CodeRush.Update.ServiceReference1 {
    using System.Runtime.Serialization;
    using System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="UpdateCheckResultCode", Namespace="http://www.updates.example/Security/")]
    public enum UpdateCheckResultCode : int {
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Ok = 0,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Disabled = 1,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotFound = 2,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NoLicenses = 3,
        [System.Runtime.Serialization.EnumMemberAttribute()]
        GeneralError = 4,
    }
}
namespace DevExpress.CodeRush.Update.ServiceReference1 {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.updates.example/Security/", ConfigurationName="ServiceReference1.VSNotificationsSoap")]
    public interface VSNotificationsSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.updates.example/Security/GetNotifications", ReplyAction="*")]
        GetNotificationsResponse GetNotifications(GetNotificationsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.updates.example/Security/Dismiss", ReplyAction="*")]
        DismissResponse Dismiss(DismissRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.updates.example/Security/CheckUpdate", ReplyAction="*")]
        CheckUpdateResponse CheckUpdate(CheckUpdateRequest request);
    }
}
