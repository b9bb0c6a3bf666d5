/*
 * Converts between managed Stream objects and COM IStream pointers. Outgoing streams go into a new
 * ManagedIStream exposed as IStream, incoming pointers are put in a ComStream, and null maps to a
 * zero pointer both ways.
 */
namespace DevExpress.CodeRush.Interop{
	using System.IO;
	using System;
	using System.Runtime.InteropServices;
	using System.Runtime.InteropServices.ComTypes;
	public class StreamMarshaler:ICustomMarshaler{
		private static ICustomMarshaler _Marshaler;
		#region Marshaling methods
		public object MarshalNativeToManaged(IntPtr pNativeData) {
			if(pNativeData == IntPtr.Zero) {
				return null;
			}
			object o = Marshal.GetObjectForIUnknown(pNativeData);
			if(!(o is IStream)) 
				throw new ArgumentNullException("The object must implement IStream.");
			return new ComStream((IStream)o);

		}

		public IntPtr MarshalManagedToNative(object ManagedObj) {
			if(ManagedObj == null) {
				return IntPtr.Zero;
			}
			if(!(ManagedObj is Stream)) {
				throw new MarshalDirectiveException("This custom marshaler must be used on Stream or a derived type.");
			}
			ManagedIStream ms = new ManagedIStream((Stream)ManagedObj);
			// The returned pointer holds a reference that CleanUpNativeData releases.
			return Marshal.GetComInterfaceForObject(ms,typeof(IStream));
		}

		public void CleanUpManagedData(object ManagedObj) {
		}

		public int GetNativeDataSize() {
			// -1 tells the runtime that the marshaled type is not a value type.
			return -1;
		}

		public void CleanUpNativeData(IntPtr pNativeData) {
			if(pNativeData != IntPtr.Zero)
				Marshal.Release(pNativeData);
		}
		#endregion
		/// <summary>
		/// The runtime calls this to get the marshaler. The cookie is ignored, and every call after
		/// the first returns the same instance.
		/// </summary>
		public static ICustomMarshaler GetInstance(string cookie) {
			if(_Marshaler == null) {
				_Marshaler = new StreamMarshaler();
			}
			return _Marshaler;
		}
	}
}
