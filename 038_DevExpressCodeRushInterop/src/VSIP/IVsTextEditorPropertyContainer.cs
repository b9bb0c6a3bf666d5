/*
 * Declares a COM property bag keyed by vsEditPropId. Values travel as object, which interop
 * marshals as a VARIANT, and can be read, set or removed.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace DevExpress.CodeRush.Interop.VSIP {
	[Guid("7669CC95-4640-461C-8158-16F65265D77C"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), ComVisible(true)]
	public interface IVsTextEditorPropertyContainer {
		[PreserveSig]
		int GetProperty(vsEditPropId propId, out object value);
		[PreserveSig]
		int SetProperty(vsEditPropId propId, object value);
		[PreserveSig]
		int RemoveProperty(vsEditPropId propId);
	}
}
