using DevExpress.Notifications.Client.VisualStudio;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel.Composition;
using System.ServiceModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.UserNotifications.Interop;

namespace DevExpress.Notifications.Client.VisualStudio {
    public interface INotificationProvider {
        Guid GetProviderGuid();
        bool OnNotificationClicked(VsUserNotification notification);
        void OnNotificationDismissed(VsUserNotification notification);
        void OnNotificationExpired(VsUserNotification notification);
    }
    
	public enum NotificationState : int {
		Active = 1,
		Dismissed = 2,
        Expired = 4,
        Clicked = 8,
        Read = 16,
        Transient = 64
    }
	public enum NotificationFilter : int {
		Active = 1,
		Dismissed = 2,
		Expired = 4,
		Clicked = 8,
		Read = 16,
		Unread = 32,
		Persisted = 128,
        Transient = 64,
        All = 0x7FFFFFFF,
		Identifier = unchecked((int)0x80000000),
	}
	public enum NotificationSeverity : int {
		Informative = 0,
		Important = 1,
		Critical = 2,
    }
}

namespace DevExpress.Notifications.Client.NS {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://services.example/NotificationSecurity/", ConfigurationName="NS.VSNotificationsSoap")]
    public interface VSNotificationsSoap {
        [System.ServiceModel.OperationContractAttribute(Action="http://services.example/NotificationSecurity/GetNotifications", ReplyAction="*")]
        DevExpress.Notifications.Client.NS.GetNotificationsResponse GetNotifications(DevExpress.Notifications.Client.NS.GetNotificationsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://services.example/NotificationSecurity/GetNotifications", ReplyAction="*")]
        System.IAsyncResult BeginGetNotifications(DevExpress.Notifications.Client.NS.GetNotificationsRequest request, System.AsyncCallback callback, object asyncState);
        
        DevExpress.Notifications.Client.NS.GetNotificationsResponse EndGetNotifications(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://services.example/NotificationSecurity/Dismiss", ReplyAction="*")]
        DevExpress.Notifications.Client.NS.DismissResponse Dismiss(DevExpress.Notifications.Client.NS.DismissRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://services.example/NotificationSecurity/Dismiss", ReplyAction="*")]
        System.IAsyncResult BeginDismiss(DevExpress.Notifications.Client.NS.DismissRequest request, System.AsyncCallback callback, object asyncState);
        
        DevExpress.Notifications.Client.NS.DismissResponse EndDismiss(System.IAsyncResult result);
    }
}
namespace Microsoft.VisualStudio.UserNotifications.Interop {    
    [ComImport, TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("BB699853-3885-49C2-A17F-D9E18B76782F")]
    public interface IVsUserNotificationsService {
        [return: MarshalAs(UnmanagedType.Interface)]
        IVsTask GetUserNotificationsManagerAsync();
    }

    [ComImport, TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("791A7AEF-BFFD-45E8-B164-FC8CDD423D69")]
    public interface IVsUserNotification {
        Guid Provider { get; }

        string Identifier {
            [return: MarshalAsAttribute(UnmanagedType.BStr)]
            get;
        }

        string Title {
            [return: MarshalAsAttribute(UnmanagedType.BStr)]
            get;
            [param: In]
            [param: MarshalAsAttribute(UnmanagedType.BStr)]
            set;
        }

        string Description {
            [return: MarshalAsAttribute(UnmanagedType.BStr)]
            get;
            [param: In]
            [param: MarshalAsAttribute(UnmanagedType.BStr)]
            set;
        }

        uint Severity { get; }

        object Context {
            [return: MarshalAsAttribute(UnmanagedType.Struct)]
            get;
            [param: In]
            [param: MarshalAsAttribute(UnmanagedType.Struct)]
            set;
        }

        DateTime Creation { get; }

        DateTime Expiration { get; }

        uint State { get; }
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("2E1641C7-2959-4962-949C-6388375D6B29"), TypeIdentifier]
    public interface IVsEnumUserNotifications {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Next([In] uint celt, [Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.Interface, SizeParamIndex = 0)] IVsUserNotification[] rgelt, out uint pceltFetched);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Skip([In] uint celt);

        void Reset();

        void Clone([MarshalAs(UnmanagedType.Interface)] out IVsEnumUserNotifications ppEnum);
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), TypeIdentifier, Guid("1A60AACF-11E6-4591-BF1C-66B0BD42D48F")]
    public interface IVsUserNotificationsProvider {
        Guid ID { get; }

        bool OnClick([In, MarshalAs(UnmanagedType.Interface)] IVsUserNotification notification);

        void OnDismiss([In, MarshalAs(UnmanagedType.Interface)] IVsUserNotification notification);

        void OnExpire([In, MarshalAs(UnmanagedType.Interface)] IVsUserNotification notification);

        void Refresh([In] uint LCID);
    }
}
