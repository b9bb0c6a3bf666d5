/*
 * Reads an enhanced metafile header from a GDI handle, rejects it unless its signature matches,
 * and keeps its bounds, frame, byte size and record count. The handle path marshals the header
 * through an unmanaged buffer into ENHMETAHEADER and hands it to the struct overload, which
 * validates and stores it. GetSize and the DPI properties then derive sizes from the frame and
 * from the reference device's pixel and millimetre extents.
 */
#region Using Directives
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.IO;
using DevExpress.XamlTools.Common;
using static DevExpress.XamlTools.Common.GdiWrapper;
using DevExpress.XamlTools.Common.ReaderWmf;
#endregion // Using Directives

namespace DevExpress.XamlTools.Metafile
{
	#region EnhancedMetafileHeader
	/// <summary>
	/// Represents information of an EMF header.
	/// </summary>
	internal class EnhancedMetafileHeader
	{
		const uint EnhMetaSignature = 0x464D4520;

		public EnhancedMetafileHeader(IntPtr hemf)
			: this(hemf, false)
		{
		}

		/// <summary>
		/// When the flag is set, the frame is taken as ten times its real size, and GetSize divides
		/// it by 10.
		/// </summary>
		public EnhancedMetafileHeader(IntPtr hemf, bool isWmfResizedForBetterResoulution)
		{
			_isWmfResizedForBetterResoulution = isWmfResizedForBetterResoulution;
			CreateHeader(hemf);
		}

		public void CreateHeader(IntPtr hemf)
		{
			int headerSize = Marshal.SizeOf(typeof(ENHMETAHEADER));
			// Unmanaged buffer sized to the marshalled struct; it is freed even when marshalling or
			// validation throws.
			IntPtr pHeader = Marshal.AllocHGlobal(headerSize);
			try
			{
				GdiWrapper.GetEnhMetaFileHeader(hemf, Convert.ToUInt32(headerSize), pHeader);
				var header = (ENHMETAHEADER)Marshal.PtrToStructure(pHeader, typeof(ENHMETAHEADER));
				CreateHeader(header);
			}
			finally
			{
				Marshal.FreeHGlobal(pHeader);
			}
		}

		public void CreateHeader(ENHMETAHEADER header)
		{
			if (header.dSignature != EnhMetaSignature)
				throw new FileFormatException("Unknown file format! DevExpress.XamlTools.ReaderWmf can read only valid metafiles.");

			RECTL bounds = header.rclBounds;
			RECTL frame = header.rclFrame;

			_header = header;
			// An inverted rectangle gets zero extent instead of a negative one, because a WPF Rect
			// throws on a negative size. For example, left 10 and right 5 give width 0.
			double temp = bounds.right - bounds.left;
			if (temp < 0)
				temp = 0;
			double temp2 = bounds.bottom - bounds.top;
			if (temp2 < 0)
				temp2 = 0;
			_bounds = new Rect(bounds.left, bounds.top, temp,temp2);

			double tempFrame = frame.right - frame.left;
			if (tempFrame < 0)
				tempFrame = 0;
			double temp2Frame = frame.bottom - frame.top;
			if (temp2Frame < 0)
				temp2Frame = 0;

			_frame = new Rect(frame.left, frame.top, tempFrame, temp2Frame);
			_size = Convert.ToInt32(header.nSize);
			_records = Convert.ToInt32(header.nRecords);
		}

		public Size GetSize(MetafileUnits units)
		{
			if (_header == null)
				return new Size();

			double width = _frame.Width;
			double height = _frame.Height;

			if (_isWmfResizedForBetterResoulution)
			{
				width /= 10;
				height /= 10;
			}

			double newWidth;
			double newHeight;
			// Example: a frame width of 2540 (hundredths of a millimetre, so 25.4 mm) on a device
			// of 1920 px over 320 mm gives 2540 × 1920 / 32000 = 152.4, plus 1, which rounds to
			// 153 pixels.
			if (units == MetafileUnits.Device)
			{
				newWidth = Math.Round((width * _header.szlDevice.cx / (_header.szlMillimeters.cx * 100)) + 1);
				newHeight = Math.Round((height * _header.szlDevice.cy / (_header.szlMillimeters.cy * 100)) + 1);
			}
			else
			{
				// Other units start from millimetres: the frame plus one device pixel in
				// hundredths of a millimetre, divided by 100. With the numbers above, (2540 +
				// 16.67) / 100 = 25.57 mm, which becomes about 1.007 inches or 2556.67 for
				// GdiCompatible.
				newWidth = (width + (_header.szlMillimeters.cx * 100d / _header.szlDevice.cx)) / 100;
				newHeight = (height + (_header.szlMillimeters.cy * 100d / _header.szlDevice.cy)) / 100;

				if (units == MetafileUnits.Inch)
				{
					newWidth = newWidth / 25.4;
					newHeight = newHeight / 25.4;
				}
				else if (units == MetafileUnits.GdiCompatible)
				{
					newWidth = newWidth * 100;
					newHeight = newHeight * 100;				
				}
			}
			return new Size(newWidth, newHeight);
		}

		public double GetSizeDifferenceFactor(MetafileUnits units1, MetafileUnits units2)
		{
			Size size1 = GetSize(units1);
			Size size2 = GetSize(units2);
			// Only the widths are compared. Device over Inch for the example above gives 153 /
			// 1.007.
			return size1.Width / size2.Width;
		}

		public Rect Bounds
		{
			get { return _bounds; }
		}

		public double DpiX
		{
			get 
			{ 
				// Zero means not yet computed. Pixels per millimetre are scaled by 25.4, so 1920
				// px over 320 mm gives 152.4.
				if(_dpiX == 0)
					_dpiX = _header.szlDevice.cx * 25.4 / _header.szlMillimeters.cx;
				return _dpiX; 
			}
		}

		public double DpiY
		{
			get 
			{ 
				if(_dpiY == 0)
					_dpiY = _header.szlDevice.cy * 25.4 / _header.szlMillimeters.cy;
				return _dpiY; 
			}
		}

		public ENHMETAHEADER EmfHeader { get { return _header; } }

		public Rect Frame
		{
			get { return _frame; }
		}
		
		public int Records
		{
			get { return _records; }
		}

		public int Size
		{
			get { return _size; }
		}

		
		Rect _bounds;
		Rect _frame;
		int _size;
		int _records;
		ENHMETAHEADER _header;
		readonly bool _isWmfResizedForBetterResoulution = false;


		double _dpiX;
		double _dpiY;
	}
	#endregion
}
