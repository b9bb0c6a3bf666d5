/*
 * Reads the header of an enhanced metafile handle into managed form and derives sizes and
 * resolution from it. The handle overload copies the raw header through GdiWrapper via a temporary
 * unmanaged buffer. The struct overload then checks the signature and stores bounds, frame, byte
 * size and record count. GetSize converts the frame, which is kept in hundredths of a millimetre
 * as in the EMF header, to pixels or a physical unit. The DPI properties are computed lazily from
 * the same device fields.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using DevExpress.XamlTools.Common.GdiWrapper;
using DevExpress.XamlTools.Common.ReaderWmf;

namespace DevExpress.XamlTools.Metafile {
    internal class EnhancedMetafileHeader {
        Rect _bounds;
        Rect _frame;
        int _size;
        int _records;
        ENHMETAHEADER _header;
        double _dpiX;
        double _dpiY;

        /// <summary>
        /// Equivalent to passing false, so GetSize uses the stored frame without dividing it by the
        /// scale factor.
        /// </summary>
        public EnhancedMetafileHeader(IntPtr hemf) : this(hemf, false) {
            
        }

        public EnhancedMetafileHeader(IntPtr hemf, bool isWmfResizedForBetterResoulution) {
            _isWmfResizedForBetterResoulution = isWmfResizedForBetterResoulution;
            CreateHeader(hemf);
        }

        public void CreateHeader(IntPtr hemf) {
            // The buffer is sized from the managed layout of ENHMETAHEADER, and the same byte
            // count is passed to GetEnhMetaFileHeader.
            int size = Marshal.SizeOf(typeof(ENHMETAHEADER));
            IntPtr pHeader = Marshal.AllocHGlobal(size);
            try {
                GdiWrapper.GetEnhMetaFileHeader(hemf, Convert.ToUInt32(size), pHeader);
                // The structure is copied out of unmanaged memory before the buffer is freed. If
                // CreateHeader(ehdr) throws, the buffer is still released.
                ENHMETAHEADER ehdr = (ENHMETAHEADER) Marshal.PtrToStructure(pHeader, typeof(ENHMETAHEADER));
                CreateHeader(ehdr);
            } finally {
                Marshal.FreeHGlobal(pHeader);
            }
        }

        public void CreateHeader(ENHMETAHEADER header) {
            // A header whose signature field differs from this constant is rejected before any
            // field is stored, so the earlier values stay in place.
            if (header.dSignature != 0x464D4520)
                throw new FileFormatException("Unknown file format! DevExpress.XamlTools.ReaderWmf can read only valid metafiles.");
            RECTL rect = header.rclBounds;
            RECTL frame = header.rclFrame;
            _header = header;
            // Inverted rectangles are clamped to zero width and height because WPF's Rect
            // constructor throws on negative sizes; for example, left 100 and right 50 give width
            // 0 with X still 100.
            double width = rect.right - rect.left;
            if (width < 0) width = 0;

            double h = rect.bottom - rect.top;
            if (h < 0) h = 0;

            _bounds = new Rect(rect.left, rect.top, width, h);

            double fr_width = frame.right - frame.left;
            if (fr_width < 0) fr_width = 0;

            double fr_h = frame.bottom - frame.top;
            if (fr_h < 0) fr_h = 0;

            _frame = new Rect(frame.left, frame.top, fr_width, fr_h);
            // Convert.ToInt32 throws OverflowException if the unsigned count exceeds int.MaxValue.
            _size = Convert.ToInt32(header.nSize);
            _records = Convert.ToInt32(header.nRecords);
        }

        public Size GetSize(MetafileUnits units) {
            if (_header == null)
                return new Size();

            double frX = _frame.Width;
            double frY = _frame.Height;

            // For a metafile that was enlarged before conversion, the frame is divided by 10 to
            // recover the original extent, so 210000 becomes 21000.
            if(_isWmfResizedForBetterResoulution) {
                frX /= metaFileScaleFactor;
                frY /= metaFileScaleFactor;
            }

            double x, y;
            switch (units) {
                case MetafileUnits.Pixel:
                // Hundredths of a millimetre are scaled by device pixels per millimetre, then one
                // is added and the result rounded: a 21000-wide frame on a 1920-pixel, 320 mm
                // device gives 21000*1920/32000 = 1260, then 1261.
                x = Math.Round((frX * _header.szlDevice.cx) / (_header.szlMillimeters.cx * 100) + 1);
                    y = Math.Round((frY * _header.szlDevice.cy) / (_header.szlMillimeters.cy * 100) + 1);
                    break;
                default:
                    // One device pixel's width in hundredths of a millimetre is added, and the sum
                    // is divided by 100 to give millimetres: (21000 + 32000/1920) / 100 ≈ 210.17.
                    // Inch divides this by 25.4 (≈ 8.27), GdiCompatable multiplies it back by 100,
                    // and any other unit keeps it unchanged.
                    x = (frX + (_header.szlMillimeters.cx * 100.0) / _header.szlDevice.cx) / 100;
                    y = (frY + (_header.szlMillimeters.cy * 100.0) / _header.szlDevice.cy) / 100;
                    switch (units) {
                        case MetafileUnits.Inch:
                            x /= 25.4;
                            y /= 25.4;
                            break;
                        case MetafileUnits.GdiCompatable:
                            x *= 100;
                            y *= 100;
                            break;
                    }
                    break;
            }
            return new Size(x, y);
        }

        /// <summary>
        /// Only the widths are compared and the height ratio is ignored; with the example above,
        /// Pixel against Inch gives 1261 / 8.27 ≈ 152.4.
        /// </summary>
        public double GetSizeDifferenceFactor(MetafileUnits units1, MetafileUnits units2) {
            Size s1 = GetSize(units1);
            Size s2 = GetSize(units2);
            return s1.Width / s2.Width;
        }

        public Rect Bounds {
            get { return _bounds; }
        }
        readonly bool _isWmfResizedForBetterResoulution;
        const double metaFileScaleFactor = 10.0;

        public double DpiX {
            get {
                // Zero marks the value as not yet computed, so a result of zero is recalculated on
                // every read. The value is pixels per millimetre times 25.4: 1920 * 25.4 / 320 =
                // 152.4.
                if(_dpiX == 0d)
                    _dpiX = (_header.szlDevice.cx * 25.4) / _header.szlMillimeters.cx;
                return _dpiX;
            }
        }

        public double DpiY {
            get {
                if(_dpiY == 0d)
                    _dpiY = (_header.szlDevice.cy * 25.4) / _header.szlMillimeters.cy;
                return _dpiY;
            }
        }

        public ENHMETAHEADER EmfHeader {
            get { return _header; }
        }

        public Rect Frame {
            get { return _frame; }
        }

        public int Records {
            get { return _records; }
        }

        public int Size {
            get { return _size; }
        }
    }
}
