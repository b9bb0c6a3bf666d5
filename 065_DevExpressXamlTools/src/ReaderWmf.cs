/*
 * Converts an enhanced metafile, taken from a GDI handle or the clipboard, into a WPF Viewbox, and
 * optionally into an Image of geometry. GetFromHemf resets per-read state with Initialize and
 * reads the header. DumpMetafile then configures the RecordsReader context (bounds, extents, unit
 * scale, minimum stroke), creates a WpfShapesConverter and lets GDI enumerate every record into
 * EnumerateMetaFileData, which hands each record to the RecordsReader. Afterwards the root canvas
 * is sized, the Viewbox is taken from the converter, and adjacent duplicate paths are merged. The
 * reader owns the metafile handle and deletes it right after enumeration or on disposal, and
 * progress is raised through ProgressChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.XamlTools.Common;
using DevExpress.XamlTools.Metafile;
using DevExpress.XamlTools.ShapesConverter;

namespace DevExpress.XamlTools {
    public class ReaderWmf : IDisposable {
        private enum MetafileType {
            Unknown = 0,
            EnhancedMetafile,
            OldMetafile,
            PlacableMetafile
        }

        /// <summary>
        /// Supplied by callers and handed to the RecordsReader; it receives a raster-operation code
        /// and its destination rectangle and returns the brush to draw there.
        /// </summary>
        public delegate System.Windows.Media.Brush ResolveRasterOperationHandler(uint dwRop, Rect destRect);
        
        string _fileName;
        Stream _metafileStream;
        /// <summary>
        /// Owned metafile handle; DisposeHemf deletes it and resets it to zero, so deletion happens
        /// at most once, whether it is triggered by the end of enumeration, Initialize, Dispose or
        /// the finalizer.
        /// </summary>
        IntPtr _hemf = IntPtr.Zero;
        EnhancedMetafileHeader _enhMetafileHeader;
        RecordsReader _recordsReader;
        private ShapesConverter.ShapeToGeometryConverter _lastShapeToGeometryConverter;
        WpfShapesConverter _xamlConverter;
        int _currentRecordIndex;
        /// <summary>
        /// Last percentage raised during geometry conversion, kept so that equal consecutive values
        /// are not reported twice.
        /// </summary>
        int _lastReportedProgress = 0;
        long _currentRecordAddress;
        /// <summary>
        /// Set to -1 before enumeration, then to the address of the first record once it arrives.
        /// </summary>
        long _startRecordAddress;
        long _metafileSize;
        /// <summary>
        /// Reset to false by Initialize; when true, AutoSize bounds and the automatic minimum line
        /// width factor are divided by 10.
        /// </summary>
        bool _isWmfResizedForBetterResoulution = false;
        Size _rootCanvasSize;
        BinaryReader _metafileReader = null;

        public bool AutoSize { get; set; }
        public bool CombineGradientPolygons { get; set; }
        public bool ConvertPatternBrushesToColor { get; set; }
        public double CustomContentHeight { get; set; }
        public double CustomContentWidth { get; set; }
        public bool ConvertTransparentColorsToSolids { get; set; }
        /// <summary>
        /// Null when nothing has been read since the last Initialize, because Initialize clears the
        /// RecordsReader.
        /// </summary>
        public List<Image> CreatedImages {
            get {
                if (_recordsReader == null || _recordsReader.XamlConverter == null)
                    return null;
                return _recordsReader.XamlConverter.CreatedImages;
            }
        }
        public bool DisableTextScaling { get; set; }
        public double Height { get; set; }
        public Image LastReadImage { get; private set; }
        public Viewbox LastReadViewbox { get; private set; }
        public double LimitToScaleCustomTextWidth { get; set; }
        public Common.ReaderWmf.MetafileUnits MetafileUnits { get; set; }
        public float MinLineWidthFactor { get; set; }
        public bool ProcessCharacterSpacing { get; set; }
        public bool ReadEmfPlusRecords { get; set; }
        public bool ReadPatternBrushes { get; set; }
        public bool RemoveEmptyTextBlocks { get; set; }
        public Func<System.Drawing.Bitmap, UInt32, System.Drawing.Bitmap> ResolveBitmapOperation { get; set; }

        public ResolveRasterOperationHandler ResolveRasterOperation { get; set; }
        public float UsedMinLineWidthFactor { get; private set; }
        public double Width { get; set; }

        /// <summary>
        /// Returns null when the clipboard holds no metafile. The clipboard's handle is duplicated
        /// with CopyEnhMetaFile because the clipboard keeps ownership of its data, while
        /// GetFromHemf deletes the handle it receives. The clipboard is closed in finally even if
        /// conversion throws.
        /// </summary>
        public Viewbox GetFromClipboard() {
            IntPtr hemf;
            Viewbox resViewbox = null;
            bool clipboardOpened = GetClipboardHemf(out hemf);
            if (!clipboardOpened || hemf == IntPtr.Zero)
                return null;
            try {
                resViewbox = GetFromHemf(GdiWrapper.CopyEnhMetaFile(hemf, null));
            }
            finally {
                if (clipboardOpened)
                    User32Wrapper.CloseClipboard();
                }
            return resViewbox;
            }
        /// <summary>
        /// Takes ownership of hemf. Initialize must run first because it deletes any previous
        /// handle and clears the reader, converter and results. The header is read before
        /// DumpMetafile, which depends on its bounds, frame and size.
        /// </summary>
        public Viewbox GetFromHemf(IntPtr hemf) {
            if (hemf == IntPtr.Zero)
                return null;
            Initialize();
            _hemf = hemf;
            _enhMetafileHeader = new EnhancedMetafileHeader(_hemf);
            DumpMetafile();
            CreateWpfObjectsFromXaml();
            // Clears an Image left by an earlier ReadGeometry, so only the new Viewbox is current.
            LastReadImage = null;
            WpfCleaner.CleanUpDuplication(LastReadViewbox);
            return LastReadViewbox;
            }
        /// <summary>
        /// Either clipboard format counts as available; any exception from the check yields false
        /// instead of propagating.
        /// </summary>
        public static bool IsClipboardMetafileAvailable() {
            try {
                return User32Wrapper.IsClipboardFormatAvailable((uint)Common.User32Wrapper.StandardClipboardFormats.CF_ENHMETAFILE) != 0 ||
                    User32Wrapper.IsClipboardFormatAvailable((uint)Common.User32Wrapper.StandardClipboardFormats.CF_METAFILEPICT) != 0;
                }

            catch {
                return false;
                }
            }
        /// <summary>
        /// Runs ProcessGeometry after Initialize has released any previous handle. The stream is
        /// kept in _metafileStream and disposed by Dispose.
        /// </summary>
        public Image ReadGeometry(Stream stream) {
            Initialize();
            _metafileStream = stream;
            ProcessGeometry(Common.ReaderWmf.GeometrySettings.NoOptimization);
            return this.LastReadImage;
            }

        public Image ReadGeometry(Stream stream, Common.ReaderWmf.GeometrySettings settings) {
            Initialize();
            _metafileStream = stream;

            ProcessGeometry(settings);
            return this.LastReadImage;
        }
        /// <summary>
        /// Initialize runs first so the handle and results start empty. The defaults enable EMF+
        /// records, pattern brushes, character spacing, gradient polygon merging and AutoSize, with
        /// a text width scaling limit of 3/100 = 0.03.
        /// </summary>
        public ReaderWmf() {
            Initialize();
            MinLineWidthFactor = 0;
            RemoveEmptyTextBlocks = false;
            CombineGradientPolygons = true;
            ReadEmfPlusRecords = true;
            ProcessCharacterSpacing = true;
            LimitToScaleCustomTextWidth = 3d / 100d;
            ReadPatternBrushes = true;
            ConvertPatternBrushesToColor = true;
            AutoSize = true;
        }

        /// <summary>
        /// Resets per-read state only; option properties such as Width, Height and MetafileUnits
        /// keep their values between reads. Dispose(true) here deletes any handle left from a
        /// previous read.
        /// </summary>
        void Initialize() {
            Dispose(true);
            _fileName = string.Empty;
            _metafileStream = null;
            _hemf = IntPtr.Zero;
            _enhMetafileHeader = null;
            _recordsReader = null;
            _xamlConverter = null;
            _isWmfResizedForBetterResoulution = false;
            LastReadViewbox = null;
            LastReadImage = null;
            _metafileReader = null;
        }
        #region IDisposable implementation
        /// <summary>
        /// Deletes the metafile handle, stops the finalizer from running, then disposes the stream
        /// and the in-memory record reader.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
            if (_metafileStream != null) {
                _metafileStream.Dispose();
                _metafileStream = null;
            }
            if (_metafileReader != null) {
                _metafileReader.Dispose();
                _metafileReader = null;
            }
        }

        /// <summary>
        /// The finalizer and explicit disposal both release only the GDI handle; the stream and
        /// binary reader are released solely in the public Dispose.
        /// </summary>
        void Dispose(bool disposing) {
            DisposeHemf();
        }

        void DisposeHemf() {
            if (_hemf != IntPtr.Zero) {
                Common.GdiWrapper.DeleteEnhMetaFile(_hemf);
                _hemf = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Deletes the handle if the reader is dropped without a call to Dispose.
        /// </summary>
        ~ReaderWmf() {
            Dispose(false);
        }
        #endregion

        /// <summary>
        /// Returns false without opening the clipboard when no metafile format is present. Returns
        /// true when the clipboard is open and hemf holds the enhanced metafile handle, and the
        /// caller must then close the clipboard. Any failure after opening closes the clipboard and
        /// is rethrown wrapped in an ExternalException, so a failed call never leaves the clipboard
        /// open.
        /// </summary>
        private static bool GetClipboardHemf(out IntPtr hemf) {
            int error;
            bool clipboardOpened = false;
            hemf = IntPtr.Zero;
            try {
                if (!IsClipboardMetafileAvailable())
                    return false;
                clipboardOpened = User32Wrapper.OpenClipboard(IntPtr.Zero);
                if (!clipboardOpened)
                    throw new ExternalException("Cannot open clipboard!");

                hemf = (IntPtr)User32Wrapper.GetClipboardData((uint)Common.User32Wrapper.StandardClipboardFormats.CF_ENHMETAFILE);
                if (hemf == IntPtr.Zero) {
                    // GetLastError is read straight after the failing call so the reported code
                    // belongs to it.
                    error = Kernel32Wrapper.GetLastError();
                    throw new ExternalException(string.Format("Cannot get clipboard data! Error code: 0x{0:X}", error));
                }
            }
            catch (Exception ex) {
                if (clipboardOpened)
                    User32Wrapper.CloseClipboard();
                throw new ExternalException("Error getting metafile from clipboard!", ex);
            }
            return clipboardOpened;
        }

        /// <summary>
        /// Does nothing when no converter was built, which is the case when the handle was zero. A
        /// Width or Height of 0 keeps the size set by the root canvas, and any failure is replaced
        /// by a generic exception.
        /// </summary>
        private void CreateWpfObjectsFromXaml() {
            if (_xamlConverter == null)
                return;
            try {
                LastReadViewbox = _xamlConverter.RootViewbox;
                if (Width != 0)
                    LastReadViewbox.Width = Width;
                if (Height != 0)
                    LastReadViewbox.Height = Height;
            }
            catch {
                throw new Exception("Cannot create Viewbox object!");
            }
        }

        /// <summary>
        /// Builds the RecordsReader, enumerates the records, then sizes the root canvas. Everything
        /// the context needs (unit scale, bounds, extents, custom size, minimum stroke) is set
        /// before ComputeScaleFactors and before enumeration, because records are converted as they
        /// arrive.
        /// </summary>
        private void DumpMetafile() {
            if (_hemf == IntPtr.Zero)
                return;

            double sizeDifferenceFactor = 1.0;
            // Passed by reference to EnumEnhMetaFile as user data; the callback does not read it.
            byte[] buffer = new byte[4];
            _recordsReader = new RecordsReader(_hemf, _enhMetafileHeader, AutoSize, MetafileUnits, _isWmfResizedForBetterResoulution, ConvertTransparentColorsToSolids) {
                ReadEmfPlusRecords = ReadEmfPlusRecords,
                RemoveEmptyTextBlocks = RemoveEmptyTextBlocks,
                ReadPatternBrush = ReadPatternBrushes,
                ConvertPatternBrushesToColor = ConvertPatternBrushesToColor,
                ResolveRasterOperation = ResolveRasterOperation,
                ResolveBitmapOperation = ResolveBitmapOperation
            };
            // A valid custom width or height alone is enough to select custom sizing; in that case
            // the unit scale stays 1 and the custom size governs the scaling.
            bool isCustomSize = SizeHelper.IsValidWidthHeight(CustomContentWidth) || SizeHelper.IsValidWidthHeight(CustomContentHeight);
            if(!SizeHelper.IsValidWidthHeight(CustomContentWidth) && !SizeHelper.IsValidWidthHeight(CustomContentHeight)) {
                if(MetafileUnits == Common.ReaderWmf.MetafileUnits.Default) {
                    sizeDifferenceFactor = 1;
                }
                else {
                    sizeDifferenceFactor = _enhMetafileHeader.GetSizeDifferenceFactor(MetafileUnits, Common.ReaderWmf.MetafileUnits.Pixel);
                }
            }
            else {
                sizeDifferenceFactor = 1;
            }
            
            _recordsReader.CurrentContext.IsWmfResizedForBetterResolution = _isWmfResizedForBetterResoulution;
            _recordsReader.CurrentContext.UnitsConvertionScaleFactor = sizeDifferenceFactor;

            Size screenSizeInHimetric;
            Size screenSizeInPixel;
            GdiHelper.GetCurrentScreenSizes(out screenSizeInHimetric, out screenSizeInPixel);
            Size metafileSizeInPixel = _enhMetafileHeader.GetSize(Common.ReaderWmf.MetafileUnits.Pixel);
            //Rect calculation for non-normal origin wmf
            double scaleX = (double)_enhMetafileHeader.Frame.Width / metafileSizeInPixel.Width;
            double scaleY = (double)_enhMetafileHeader.Frame.Height / metafileSizeInPixel.Height;
            if(AutoSize) {
                double x, width;
                // When the bounds start left of zero but the frame does not, the part left of zero
                // is cut off: Bounds X -10 with width 110 gives x 0 and width 100. If that leaves
                // no width, meaning everything lies left of zero, the full bounds are kept.
                if(_enhMetafileHeader.Bounds.X < 0d && _enhMetafileHeader.Frame.X >= 0d) {
                    x = 0;
                    width = _enhMetafileHeader.Bounds.Width + _enhMetafileHeader.Bounds.X;
                    if (width <= 0) {
                        x = _enhMetafileHeader.Bounds.X;
                        width = _enhMetafileHeader.Bounds.Width;
                        }
                    }
                else {
                    x = _enhMetafileHeader.Bounds.X;
                    width = _enhMetafileHeader.Bounds.Width;
                    }

                double y, height;
                // The same rule applies on the vertical axis.
                if (_enhMetafileHeader.Bounds.Y < 0d && _enhMetafileHeader.Frame.Y >= 0d) {
                    y = 0;
                    height = _enhMetafileHeader.Bounds.Height + _enhMetafileHeader.Bounds.Y;
                    if (height <= 0) {
                        y = _enhMetafileHeader.Bounds.Y;
                        height = _enhMetafileHeader.Bounds.Height;
                        }
                    }
                else {
                    y = _enhMetafileHeader.Bounds.Y;
                    height = _enhMetafileHeader.Bounds.Height;
                    }
                Rect metafileBounds;
                // In the resized case every bound is divided by 10.
                if (_isWmfResizedForBetterResoulution)
                    metafileBounds = new Rect(x / 10, y / 10, width / 10, height / 10);
                else
                    metafileBounds = new Rect(x, y, width, height);
                _recordsReader.CurrentContext.MetafileBounds = metafileBounds;
            }
            else {
                // Without AutoSize, the frame converted to pixels with the per-axis scale defines
                // the bounds instead of the drawn bounds.
                scaleX = (double)_enhMetafileHeader.Frame.Width / metafileSizeInPixel.Width;
                scaleY = (double)_enhMetafileHeader.Frame.Height / metafileSizeInPixel.Height;
                _recordsReader.CurrentContext.MetafileBounds = new Rect(_enhMetafileHeader.Frame.X / scaleX,
                    _enhMetafileHeader.Frame.Y / scaleY,
                    _enhMetafileHeader.Frame.Width / scaleX,
                    _enhMetafileHeader.Frame.Height / scaleY);
            }
            // Window and viewport extents both start as the frame size, which gives a 1:1 initial
            // mapping until records change them.
            _recordsReader.CurrentContext.ViewPortExtentX = _enhMetafileHeader.Frame.Width;
            _recordsReader.CurrentContext.ViewPortExtentY = _enhMetafileHeader.Frame.Height;

            _recordsReader.CurrentContext.WindowExtentX = _recordsReader.CurrentContext.ViewPortExtentX;
            _recordsReader.CurrentContext.WindowExtentY = _recordsReader.CurrentContext.ViewPortExtentY;

            _recordsReader.CurrentContext.CustomMetafileSize = SizeHelper.GetNewSize(_recordsReader.CurrentContext.MetafileBounds.Size, CustomContentWidth, CustomContentHeight, true);
            
            float currentMinLineWidthFactor;
            // Very large metafiles get a thicker minimum stroke. A metafile 6000 pixels wide on a
            // 1500-pixel screen is more than twice as wide, so the factor is 4 / 3 ≈ 1.33; at
            // twice the screen width or less it is 1.
            if (metafileSizeInPixel.Width > screenSizeInPixel.Width * 2)
                currentMinLineWidthFactor = Convert.ToSingle(metafileSizeInPixel.Width / screenSizeInPixel.Width) / 3;
            else
                currentMinLineWidthFactor = 1;
            if (_isWmfResizedForBetterResoulution)
                currentMinLineWidthFactor /= 10;
            // An explicit MinLineWidthFactor that is neither 0 nor NaN overrides the computed
            // value, and UsedMinLineWidthFactor exposes the result.
            if (!float.IsNaN(MinLineWidthFactor) && MinLineWidthFactor != 0)
                UsedMinLineWidthFactor = MinLineWidthFactor;
            else
                UsedMinLineWidthFactor = currentMinLineWidthFactor;
            // For a custom size, the factor shrinks by the ratio of pixel width to custom width:
            // factor 1, metafile 1000 wide and custom 250 give 1 / 4 = 0.25. Otherwise,
            // non-default units multiply it by the same unit scale as the content.
            if (isCustomSize)
                UsedMinLineWidthFactor = UsedMinLineWidthFactor / Convert.ToSingle(metafileSizeInPixel.Width / _recordsReader.CurrentContext.CustomMetafileSize.Width);
            else if (MetafileUnits != Common.ReaderWmf.MetafileUnits.Default) {
                float scaleFactor = Convert.ToSingle(_enhMetafileHeader.GetSizeDifferenceFactor(MetafileUnits, Common.ReaderWmf.MetafileUnits.Pixel));
                UsedMinLineWidthFactor *= scaleFactor;
            }
            _recordsReader.CurrentContext.MinStrokeThickness = UsedMinLineWidthFactor;
            _recordsReader.CurrentContext.ComputeScaleFactors();
            // The converter and its root Viewbox must exist before enumeration so that each record
            // has a target; text options are copied onto it.
            _xamlConverter = new WpfShapesConverter() { CombineGradientPolygons = CombineGradientPolygons };
            _xamlConverter.CreateRootViewbox();
            _recordsReader.XamlConverter = _xamlConverter; 
            _recordsReader.XamlConverter.ProcessCharacterSpacing = ProcessCharacterSpacing;
            _recordsReader.XamlConverter.LimitToScaleCustomTextWidth = LimitToScaleCustomTextWidth;
            _recordsReader.XamlConverter.DisableTextScaling = DisableTextScaling;

            // Progress counters and the total size are set from the header before enumeration, and
            // ReportStart raises 0%.
            _currentRecordIndex = 0;
            _lastReportedProgress = 0;
            _metafileSize = _enhMetafileHeader.EmfHeader.nBytes;
            _startRecordAddress = -1;
            ReportStart();
            Common.GdiWrapper.RECT lpBounds = new Common.GdiWrapper.RECT();
            // GDI calls EnumerateMetaFileData once per record, and with a zero device context
            // nothing is drawn. The callback always returns 1, so a zero result here comes from
            // GDI itself.
            if (Common.GdiWrapper.EnumEnhMetaFile(IntPtr.Zero, _hemf, this.EnumerateMetaFileData, ref buffer, ref lpBounds) == 0)
                throw new Exception("Error processing Metafile");

            // Every record has been handled by this point, so the handle is deleted here rather
            // than waiting for Dispose.
            DisposeHemf();
            // Closes converter state left open by the last records: the pending polygon and any
            // open clipping group.
            _xamlConverter.ResetLastPolygon();

            if (_xamlConverter.IsInClipping)
                _xamlConverter.EndClipping();

            // Without a custom size, the root canvas size is the drawn bounds under AutoSize and
            // the pixel size otherwise. Non-default units scale either one by the unit factor; the
            // non-AutoSize branch reuses the factor computed earlier. GetNewSize then applies
            // Width and Height. With a custom size, the custom size is used instead.
            if (!isCustomSize) {
                Size metafileDocumentSize;
                if (AutoSize) {
                    metafileDocumentSize = _recordsReader.CurrentContext.MetafileBounds.Size;
                    if (MetafileUnits != Common.ReaderWmf.MetafileUnits.Default) {
                        sizeDifferenceFactor = _enhMetafileHeader.GetSizeDifferenceFactor(MetafileUnits, Common.ReaderWmf.MetafileUnits.Pixel);

                        metafileDocumentSize.Width *= sizeDifferenceFactor;
                        metafileDocumentSize.Height *= sizeDifferenceFactor;
                    }
                }
                else if (MetafileUnits == Common.ReaderWmf.MetafileUnits.Default)
                    metafileDocumentSize = metafileSizeInPixel;
                else
                    metafileDocumentSize = new Size(metafileSizeInPixel.Width * sizeDifferenceFactor, metafileSizeInPixel.Height * sizeDifferenceFactor);
                _rootCanvasSize = SizeHelper.GetNewSize(metafileDocumentSize, Width, Height, false);
            }
            else {
                _rootCanvasSize = _recordsReader.CurrentContext.CustomMetafileSize;
            }
            _xamlConverter.SetRootCanvasSize(_rootCanvasSize);
        }
        /// <summary>
        /// GDI calls this for each record in order. On the first call, nBytes bytes are copied from
        /// the first record's address into a memory stream, so the RecordsReader can read record
        /// bodies through a BinaryReader.
        /// </summary>
        private Int32 EnumerateMetaFileData(IntPtr hDC, IntPtr lpHTable, IntPtr lpEMFR, Int32 nObj, IntPtr lpData) {
            Common.GdiWrapper.EMR emfRecord = (Common.GdiWrapper.EMR)Marshal.PtrToStructure(lpEMFR, typeof(Common.GdiWrapper.EMR));
            if (_metafileReader == null) {
                byte[] tStrReadWrite = new byte[_enhMetafileHeader.EmfHeader.nBytes];
                Marshal.Copy(lpEMFR, tStrReadWrite, 0, tStrReadWrite.Length);

                _metafileReader = new BinaryReader(new MemoryStream(tStrReadWrite));
                _recordsReader.MetafileBinaryReader = _metafileReader;

                _recordsReader.MetafileBinaryReaderOffset = 0;

            }
            _recordsReader.ProcessEMR(emfRecord, lpEMFR);

            // The first record's address is kept as the start address, and each call stores the
            // address where the next record begins.
            if (_currentRecordIndex == 0)
                _startRecordAddress = Utils.ConvertToLong(lpEMFR);

            _currentRecordAddress = Utils.ConvertToLong(Utils.Offset(lpEMFR, (long)emfRecord.nSize));
            // The offset tracks where the next record starts in the copy; for example, after a
            // 108-byte header it becomes 108 for the second record.
            _recordsReader.MetafileBinaryReaderOffset += emfRecord.nSize;
            _currentRecordIndex++;

            // A nonzero return tells GDI to continue with the next record.
            return 1;
        }

        public event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Geometry conversion fills the 70–100 range: 50% from the converter becomes 70 + 15 = 85.
        /// Equal consecutive values are raised only once.
        /// </summary>
        private void LastShapeToGeometryConverter_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            if (this.ProgressChanged == null)
                return;

            int newProgress = 70 + Convert.ToInt32(e.ProgressPercentage * 0.3);
            if (newProgress == _lastReportedProgress)
                return;
            this.OnProgressChanged(newProgress);
            _lastReportedProgress = newProgress;
        }

        private void OnProgressChanged(int newPercentage) {
            if (this.ProgressChanged != null)
                this.ProgressChanged(this, new ProgressChangedEventArgs(newPercentage, null));
        }

        private Viewbox ProcessEmf() {
            return LastReadViewbox;
        }

        /// <summary>
        /// Progress handlers are attached only if some exist when conversion starts. After
        /// conversion, 100% is raised, explicit Width and Height override the Image size, and
        /// LastReadViewbox is cleared so the Image is the only result left.
        /// </summary>
        private void ProcessGeometry(Common.ReaderWmf.GeometrySettings settings) {
            this.ProcessEmf();

            _lastShapeToGeometryConverter = new ShapeToGeometryConverter(settings);
            if (this.ProgressChanged != null)
                _lastShapeToGeometryConverter.ProgressChanged += new ProgressChangedEventHandler(LastShapeToGeometryConverter_ProgressChanged);

            LastReadImage = _lastShapeToGeometryConverter.Convert(LastReadViewbox, false);
            this.ReportCompleted();
            if (Width != 0)
                LastReadImage.Width = Width;
            if (Height != 0)
                LastReadImage.Height = Height;

            LastReadViewbox = null;
        }

        private void ReportCompleted() {
            this.OnProgressChanged(100);
        }

        private void ReportStart() {
            this.OnProgressChanged(0);
        }
    }
}
