// The hub's manager interface and service id, declared beside the part's own copies of the hub's
// other interop interfaces (DevExpressNotifications.cs), whose types it takes and returns; the layout
// and ids are those of the IDE SDK's interop assembly (Microsoft.VisualStudio.Interop package).
using System;
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.UserNotifications.Interop {
    [ComImport, TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("730A0F1D-66C9-4FFB-A762-EA05BAA715EB")]
    public interface IVsUserNotificationsManager {
        [return: MarshalAs(UnmanagedType.Interface)]
        IVsUserNotification AddUserNotification([In] Guid Provider, [In, MarshalAs(UnmanagedType.LPWStr)] string Identifier,
            [In, MarshalAs(UnmanagedType.LPWStr)] string Title, [In, MarshalAs(UnmanagedType.LPWStr)] string Description,
            [In] uint Severity, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Context,
            [In, Optional] DateTime Expiration, [In, Optional] bool isTransient);

        bool RemoveUserNotification([In, MarshalAs(UnmanagedType.Interface)] IVsUserNotification notification);

        void PromoteUserNotification([In, MarshalAs(UnmanagedType.Interface)] IVsUserNotification notification, [In] uint Severity);

        [return: MarshalAs(UnmanagedType.Interface)]
        IVsEnumUserNotifications GetUserNotifications([In] Guid Provider, [In, Optional] uint filter,
            [In, Optional, MarshalAs(UnmanagedType.LPWStr)] string Identifier);
    }

    [ComImport, TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("A68E8E35-CDE2-46DD-B613-4C2844E6DB13")]
    public interface SVsUserNotificationsService {
    }
}
