/*
 * Declares the COM metadata dispenser as an IUnknown-based interop interface whose coclass is
 * CoMetaDataDispenserClass, and PdbHelper calls OpenScope on it to get a raw import interface
 * pointer. PreserveSig keeps each method's HRESULT as the uint return value rather than turning
 * failures into exceptions.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace DevExpress.ZenmeRix.Decompiler.Pdb {
  [
      ComImport,
      Guid("809c652e-7396-11d2-9771-00a0c9b4d50c"),
      InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
      CoClass(typeof(CoMetaDataDispenserClass))
  ]
  interface IMetaDataDispenser {
    [PreserveSig, MethodImplAttribute(MethodImplOptions.PreserveSig)]
    uint DefineScope(
      [In, MarshalAs(UnmanagedType.Struct)] ref Guid rclsid,
      [In, MarshalAs(UnmanagedType.U4)] int dwCreateFlags,
      [In, MarshalAs(UnmanagedType.Struct)] ref Guid riid,
      out IntPtr ppIUnk);
    [PreserveSig, MethodImplAttribute(MethodImplOptions.PreserveSig)]
    uint OpenScope(
        [In, MarshalAs(UnmanagedType.LPWStr)] string file,
        [In, MarshalAs(UnmanagedType.U4)] int dwOpenFlags,
        [In, MarshalAs(UnmanagedType.Struct)] ref Guid riid,
        out IntPtr ppIUnk);
  }
}
