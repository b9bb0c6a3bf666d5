/*
 * Reads the frame mode, screen rectangle and properties of a Visual Studio IVsWindowFrame through
 * its COM methods. Each method checks the HRESULT, logs a failure with a stack trace and returns a
 * neutral value (Unknown, an Empty struct or the given default) instead of throwing. A null frame
 * throws ArgumentNullException everywhere except in GetProperty, which returns the default.
 */
#region Using Directives

using System;
using System.Drawing;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Win32;
using DevExpress.ZenmeRix.Utils;
using Microsoft.VisualStudio.Shell.Interop;

#endregion

namespace DevExpress.CodeRush.VisualStudio.Utils
{
	public static class WindowFrameUtils
	{

		public static FrameMode GetFrameMode(IVsWindowFrame frame)
		{
			if (frame == null)
				throw new ArgumentNullException("frame");

			object value;
			int hr = frame.GetProperty((int)__VSFPROPID.VSFPROPID_FrameMode, out value);
			if (HResult.Failed(hr))
			{
				Log.SendErrorWithStackTrace("Error (0x{0:x8}) returned from IVsWindowFrame.GetProperty().", hr);
				return FrameMode.Unknown;
			}

			// A value that VSFRAMEMODE defines but that is not one of the four cases below falls
			// through to Unknown. VSFRAMEMODE2 is consulted only when VSFRAMEMODE does not define
			// the value, and only its AutoHide member maps to a mode.
			if (EnumEx<VSFRAMEMODE>.IsDefined(value))
			{
				switch ((VSFRAMEMODE)value)
				{
					case VSFRAMEMODE.VSFM_Dock:
						return FrameMode.Dock;

					case VSFRAMEMODE.VSFM_Float:
						return FrameMode.Float;

					case VSFRAMEMODE.VSFM_FloatOnly:
						return FrameMode.FloatOnly;

					case VSFRAMEMODE.VSFM_MdiChild:
						return FrameMode.MdiChild;
				}
			}
			else if (EnumEx<VSFRAMEMODE2>.IsDefined(value) && (VSFRAMEMODE2)value == VSFRAMEMODE2.VSFM_AutoHide)
				return FrameMode.AutoHide;

			return FrameMode.Unknown;
		}

		public static Rectangle GetBounds(IVsWindowFrame frame)
		{
			if (frame == null)
				throw new ArgumentNullException("frame");

			// GetFramePos fills this one-element array with the position flags; neither the flags
			// nor the returned GUID are used, only the four coordinates.
			VSSETFRAMEPOS[] posFlags = new VSSETFRAMEPOS[1];
			Guid guid;
			int x, y, w, h;
			int hr = frame.GetFramePos(posFlags, out guid, out x, out y, out w, out h);
			if (HResult.Failed(hr))
			{
				Log.SendErrorWithStackTrace("Error (0x{0:x8}) returned from IVsWindowFrame.GetFramePos().", hr);
				return Rectangle.Empty;
			}
			return new Rectangle(x, y, w, h);
		}

		/// <summary>
		/// Makes its own GetFramePos call, separate from GetBounds and GetSize, and keeps only x
		/// and y.
		/// </summary>
		public static Point GetLocation(IVsWindowFrame frame)
		{
			if (frame == null)
				throw new ArgumentNullException("frame");

			VSSETFRAMEPOS[] posFlags = new VSSETFRAMEPOS[1];
			Guid guid;
			int x, y, w, h;
			int hr = frame.GetFramePos(posFlags, out guid, out x, out y, out w, out h);
			if (HResult.Failed(hr))
			{
				Log.SendErrorWithStackTrace("Error (0x{0:x8}) returned from IVsWindowFrame.GetFramePos().", hr);
				return Point.Empty;
			}
			return new Point(x, y);
		}

		public static Size GetSize(IVsWindowFrame frame)
		{
			if (frame == null)
				throw new ArgumentNullException("frame");

			VSSETFRAMEPOS[] posFlags = new VSSETFRAMEPOS[1];
			Guid guid;
			int x, y, w, h;
			int hr = frame.GetFramePos(posFlags, out guid, out x, out y, out w, out h);
			if (HResult.Failed(hr))
			{
				Log.SendErrorWithStackTrace("Error (0x{0:x8}) returned from IVsWindowFrame.GetFramePos().", hr);
				return Size.Empty;
			}
			return new Size(w, h);
		}

		/// <summary>
		/// Unlike the other methods, a null frame yields defaultValue here. On success the boxed
		/// property value is cast straight to T, so T must be the property's actual type or object,
		/// or the cast throws InvalidCastException.
		/// </summary>
		public static T GetProperty<T>(IVsWindowFrame frame, __VSFPROPID propId, T defaultValue)
		{
			if (frame == null)
				return defaultValue;

			object value;
			int hr = frame.GetProperty((int)propId, out value);
			if (HResult.Failed(hr))
			{
				Log.SendErrorWithStackTrace("Error ({0:hr}) returned from IVsWindowFrame.GetProperty().", hr);
				return defaultValue;
			}
			return (T)value;
		}

		/// <summary>
		/// Same lookup with default(T) as the fallback, for example null for reference types or 0
		/// for int.
		/// </summary>
		public static T GetProperty<T>(IVsWindowFrame frame, __VSFPROPID propId)
		{
			return GetProperty<T>(frame, propId, default(T));
		}
	}
}
