/*
 * Declares further IUnknown-based COM interfaces of the Visual Studio shell, each bound to its IID
 * with members in native vtable order and HRESULTs returned as int. IVsButtonBar,
 * IVsButtonBarClient and IVsButtonBarManager refer to one another. A client object is passed to
 * Attach or AddButtonBar, and the client interface has SetButtonBar to take a bar. The bar returns
 * its client through GetClient.
 */
namespace DevExpress.CodeRush.Interop.VSIP
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("15D2C32A-0770-4872-BB5F-EC21B0FA2436"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsAction
    {
        /// <summary>
        /// Both methods take another IVsAction and return an int HRESULT, so the outcome is read
        /// from that code rather than from an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int CanMerge([MarshalAs(UnmanagedType.Interface)] IVsAction action);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Merge([MarshalAs(UnmanagedType.Interface)] IVsAction action);
    }

    [ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("FC5EF273-DCE3-4DBB-AEE3-F54F91F00286")]
    public interface IVsBroadcastMessageEvents
    {
        /// <summary>
        /// WPARAM and LPARAM are pointer-sized, so IntPtr makes them 4 bytes in a 32-bit process
        /// and 8 in a 64-bit one. msg stays a 32-bit message number.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int OnBroadcastMessage([In] uint msg, [In, ComAliasName("WPARAM")] IntPtr wParam, [In, ComAliasName("LPARAM")] IntPtr lParam);
    }

    [Guid("4C4095EC-0AF1-48B2-A900-DB496765EE9E"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsButtonBar
    {
        /// <summary>
        /// buttons is an int count and imageList a native handle passed as IntPtr. The client
        /// parameter is the same interface AddButtonBar takes.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Attach(IntPtr parentWindow, int buttons, IntPtr imageList, [MarshalAs(UnmanagedType.Interface)] IVsButtonBarClient client);
        /// <summary>
        /// Detach returns void, so no HRESULT reaches the caller and failures cannot be observed
        /// here.
        /// </summary>
        [PreserveSig]
        void Detach();
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int SetHeight(int height);
        /// <summary>
        /// Both sizes come back through out parameters, height before width, alongside the HRESULT.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetSize(out int height, out int width);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int SetCurrentSelection(int currentButton);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetCurrentSelection(out int currentButton);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetClient([Out, MarshalAs(UnmanagedType.Interface)] out IVsButtonBarClient client);
    }

    [ComVisible(true), Guid("B59AF843-E075-496E-A00D-E8EEB3C748EB"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsButtonBarClient
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int SetButtonBar([MarshalAs(UnmanagedType.Interface)] IVsButtonBar buttonBar);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetButtonTipText(int button, out string text);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int OnButtonPressed(int button);
    }

    [Guid("B4D5B0A3-1945-4F5F-B5E1-4ADD352E78C1"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
    public interface IVsButtonBarManager
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int AddButtonBar(int buttonCount, IntPtr imageList, [MarshalAs(UnmanagedType.Interface)] IVsButtonBarClient client);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetButtonBar([Out, MarshalAs(UnmanagedType.Interface)] out IVsButtonBar buttonBar);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int RemoveButtonBar();
    }

    [ComVisible(true), Guid("B8F932A5-5037-48C9-AB3A-A4ABBA79358B"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsCfg
    {
        /// <summary>
        /// The get_ prefix keeps these as ordinary methods in vtable order rather than C#
        /// properties. UnmanagedType.Bool marshals a 4-byte BOOL, where any nonzero value reads as
        /// true.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int get_DisplayName([MarshalAs(UnmanagedType.BStr)] out string pbstrDisplayName);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int get_IsDebugOnly([MarshalAs(UnmanagedType.Bool)] out bool pfIsDebugOnly);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int get_IsReleaseOnly([MarshalAs(UnmanagedType.Bool)] out bool pfIsReleaseOnly);
    }

    [ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("E55C4E80-A01C-47E8-9E94-D664B94DF6CF")]
    public interface IVsChangeClusterEvents
    {
        /// <summary>
        /// Both callbacks return void, so an implementation cannot report failure through an
        /// HRESULT.
        /// </summary>
        [PreserveSig, MethodImpl(MethodImplOptions.PreserveSig)]
        void OnChangeClusterOpening(vsChangeClusterFlags flags);
        [MethodImpl(MethodImplOptions.PreserveSig)]
        void OnChangeClusterClosing(vsChangeClusterFlags flags);
    }
}
