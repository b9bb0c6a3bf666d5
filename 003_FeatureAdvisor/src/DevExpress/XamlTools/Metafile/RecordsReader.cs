/*
 * Converts enhanced-metafile (EMF) records, one at a time, into WPF drawing calls on
 * XamlConverter, while tracking device-context state in Context objects. The caller invokes
 * ProcessEMR once per record, passing the marshaled record header and a pointer to the record's
 * memory. ProcessEMR switches on the record type, marshals the full structure, and then either
 * updates currentContext or passes geometry, text and images with currentContext to XamlConverter.
 * Context changes cover extents, origins, transforms, colours, modes and the object table. Save
 * and restore records push and pop cloned contexts on a stack whose bottom entry is never removed.
 * Bitmaps are rebuilt through screen-compatible GDI bitmaps, unless image bytes from EMF+ comments
 * are waiting, in which case those are decoded first.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DevExpress.XamlTools.Common;
using static DevExpress.XamlTools.Common.GdiWrapper;
using DevExpress.XamlTools.Common.ReaderWmf;
using Point = System.Windows.Point;
using Color = System.Windows.Media.Color;
using Size = System.Drawing.Size;
#endregion

namespace DevExpress.XamlTools.Metafile {
	/// <summary>
	/// Image numbering, the context stack and the EMF+ detection flags build up across ProcessEMR
	/// calls for the life of the instance. XamlConverter must be assigned before any drawing, path,
	/// clip or image record reaches ProcessEMR, because those cases call it directly.
	/// </summary>
	internal class RecordsReader {
		/// <summary>
		/// Always the top entry of contexts. The constructor, SaveDc and RestoreDC keep the two in
		/// step, so every record updates the most recently saved state.
		/// </summary>
		Context currentContext;
		readonly Stack<Context> contexts;
		/// <summary>
		/// Screen size in millimetres and pixels, copied from the EMF header the first time a
		/// map-mode record needs them. The mMPerPel values are in hundredths of a millimetre per
		/// pixel.
		/// </summary>
		bool isDeviceSizeInitialized;
		int screenWidthMM, screenHeightMM, screenWidthPix, screenHeightPix;
		float mMPerPelX;
		float mMPerPelY;
		/// <summary>
		/// Becomes true after the first GDI comment seen while ReadEmfPlusRecords is on. Only that
		/// first comment is tested for an EMF+ header; later comments are fed to the EMF+ reader.
		/// </summary>
		bool isFirstCommentFound;
		readonly bool autoSize;
		readonly MetafileUnits metafileUnits;
		readonly bool isWmfResizedForBetterResoulution;
		readonly IntPtr hemf;
		readonly EnhancedMetafileHeader enhMetafileHeader;
		/// <summary>
		/// Suffix for generated image names, starting at Image_1. It advances only when an image is
		/// actually emitted, so the names stay contiguous.
		/// </summary>
		int imageIndex;
		/// <summary>
		/// Parses EMF+ comment payloads. Its LastImageData is consumed and cleared by the next blit
		/// or alpha-blend record.
		/// </summary>
		readonly EmfPlusRecordsReader emfPlusRecordsReader;
		readonly bool convertTransparentColorsToSolids;

		/// <summary>
		/// When true, 1-bit uncompressed DIB pattern brushes are not stored as bitmap brushes.
		/// Instead they set currentContext.PatternDensity, which a later BitBlt uses to tint the
		/// last drawn shape.
		/// </summary>
		public bool ConvertPatternBrushesToColor { get; set; }
		public Context CurrentContext { get { return currentContext; } }
		/// <summary>
		/// When non-null, receives every decoded GDI+ bitmap and every consumed EMF+ image. When it
		/// is null, the pattern-brush path disposes its bitmap instead.
		/// </summary>
		public List<EmbeddedImageData> EmbeddedImageDataList { get; set; }
		public bool IsEmfDualMetafile { get; private set; }
		public bool IsEmfPlusMetafile { get; private set; }
		/// <summary>
		/// When set, EMR_POLYLINE16 points are read from this reader at MetafileBinaryReaderOffset
		/// instead of from the record memory.
		/// </summary>
		public BinaryReader MetafileBinaryReader { get; set; }
		public long MetafileBinaryReaderOffset { get; set; }
		/// <summary>
		/// When non-null, collects each BitmapSource that was emitted as an image or stored in a
		/// pattern brush.
		/// </summary>
		public List<BitmapSource> MetafileBitmaps { get; set; }
		/// <summary>
		/// When false, GDI comments are skipped entirely. IsEmfPlusMetafile then stays false, and
		/// EMF+ image bytes are never preferred over GDI bitmap bits.
		/// </summary>
		public bool ReadEmfPlusRecords { get; set; }
		/// <summary>
		/// When false, EMR_CREATEDIBPATTERNBRUSHPT records are ignored, so the brush slot they name
		/// stays empty.
		/// </summary>
		public bool ReadPatternBrush { get; set; }
		public bool RemoveEmptyTextBlocks { get; set; }
		/// <summary>
		/// Called only for alpha-blend images, with the record's dwRop. It may return a replacement
		/// bitmap; a null result drops the image.
		/// </summary>
		public Func<System.Drawing.Bitmap, UInt32, System.Drawing.Bitmap> ResolveBitmapOperation { get; set; }
		/// <summary>
		/// Called for BitBlt raster operations that the reader does not handle itself. It receives
		/// the code and the destination rectangle; a returned brush fills that rectangle, and null
		/// drops the record.
		/// </summary>
		public ReaderWmf.ResolveRasterOperationHandler ResolveRasterOperation { get; set; }
		public WpfShapesConverter XamlConverter { get; set; }
		/// <summary>
		/// Created on first use by EnsureCache, and used only for glyph-index text.
		/// </summary>
		GlyphCache glyphCache;

		/// <summary>
		/// The initial context is both current and the bottom of the stack, so RestoreDC always has
		/// a state to fall back to.
		/// </summary>
		public RecordsReader(IntPtr hemf, EnhancedMetafileHeader enhMetafileHeader, bool autoSize, MetafileUnits metafileUnits, bool isWmfResizedForBetterResoulution, bool convertTransparentColorsToSolids) {
			this.convertTransparentColorsToSolids = convertTransparentColorsToSolids;
			this.autoSize = autoSize;
			this.metafileUnits = metafileUnits;
			this.isWmfResizedForBetterResoulution = isWmfResizedForBetterResoulution;
			this.hemf = hemf;
			this.enhMetafileHeader = enhMetafileHeader;
			isDeviceSizeInitialized = false;
			imageIndex = 1;
			this.emfPlusRecordsReader = new EmfPlusRecordsReader();
			currentContext = new Context();
			contexts = new Stack<Context>();
			contexts.Push(currentContext);
		}

		public void ProcessEMR(EMR emr, IntPtr lpEMFR) {
			uint iType = emr.iType;
			switch(iType) {
				// Window and viewport extent records share a layout, so the viewport struct is
				// used here. While no viewport extent has been set, the viewport copies the window
				// extent, keeping the scale at 1:1 until one arrives.
				case (uint)RecordType.EMR_SETWINDOWEXTEX:
				EMRSETVIEWPORTEXTEX winEx = (EMRSETVIEWPORTEXTEX)Marshal.PtrToStructure(lpEMFR, typeof(EMRSETVIEWPORTEXTEX));
				currentContext.WindowExtentX = winEx.szlExtent.cx;
				currentContext.WindowExtentY = winEx.szlExtent.cy;
				currentContext.IsWindowExtentSet = true;
				if (!currentContext.IsViewPortExtentSet) {
					currentContext.ViewPortExtentX = currentContext.WindowExtentX;
					currentContext.ViewPortExtentY = currentContext.WindowExtentY;
				}
				currentContext.ComputeScaleFactors();
				break;

				// Setting an origin changes only the translation, but the scale factors are
				// recomputed so the context's mapping stays consistent.
				case (uint)RecordType.EMR_SETWINDOWORGEX:
				EMRSETVIEWPORTORGEX winOrg = (EMRSETVIEWPORTORGEX)Marshal.PtrToStructure(lpEMFR, typeof(EMRSETVIEWPORTORGEX));
				currentContext.WindowOrigin = new Point(winOrg.ptlOrigin.x, winOrg.ptlOrigin.y);
				currentContext.ComputeScaleFactors();
				break;

				// Mirrors the window-extent case: an extent that has not been set copies this one,
				// so a lone viewport extent gives a scale of 1.
				case (uint)RecordType.EMR_SETVIEWPORTEXTEX:
				EMRSETVIEWPORTEXTEX viewPortEx = (EMRSETVIEWPORTEXTEX)Marshal.PtrToStructure(lpEMFR, typeof(EMRSETVIEWPORTEXTEX));
				currentContext.ViewPortExtentX = viewPortEx.szlExtent.cx;
				currentContext.ViewPortExtentY = viewPortEx.szlExtent.cy;
				currentContext.IsViewPortExtentSet = true;
				if (!currentContext.IsWindowExtentSet) {
					currentContext.WindowExtentX = currentContext.ViewPortExtentX;
					currentContext.WindowExtentY = currentContext.ViewPortExtentY;
				}
				// Isotropic mode forces equal x and y scaling by shrinking the viewport axis with
				// the larger ratio and keeping its sign. Example: window 100x100 and viewport
				// 50x100 give left 2 and top 1, so top < left and viewport Y becomes 100/2 = 50,
				// producing a 50x50 viewport.
				if (currentContext.MapMode == (int)MapModes.MM_ISOTROPIC) {
					double left = Math.Abs(currentContext.WindowExtentX / currentContext.ViewPortExtentX);
					double top = Math.Abs(currentContext.WindowExtentY / currentContext.ViewPortExtentY);
					if (left < top) {
						bool neg = currentContext.ViewPortExtentX < 0 ? true : false;
						currentContext.ViewPortExtentX = Convert.ToInt32(currentContext.WindowExtentX / top);
						if (neg)
							currentContext.ViewPortExtentX = -currentContext.ViewPortExtentX;
					}
					else if (top < left) {
						bool neg = currentContext.ViewPortExtentY < 0 ? true : false; ;
						currentContext.ViewPortExtentY = Convert.ToInt32(currentContext.WindowExtentY / left);
						if (neg)
							currentContext.ViewPortExtentY = -currentContext.ViewPortExtentY;
					}
					currentContext.ComputeScaleFactors();
				}
				else {
					currentContext.ComputeScaleFactors();
				}
				break;

				case (uint)RecordType.EMR_SETVIEWPORTORGEX:
				EMRSETVIEWPORTORGEX viewPortOrg = (EMRSETVIEWPORTORGEX)Marshal.PtrToStructure(lpEMFR, typeof(EMRSETVIEWPORTORGEX));
				currentContext.ViewPortOrigin = new Point(viewPortOrg.ptlOrigin.x, viewPortOrg.ptlOrigin.y);
				currentContext.ComputeScaleFactors();
				break;

				// The combine mode decides how the record's matrix merges with the current world
				// transform; see ModifyWorldTransform.
				case (uint)RecordType.EMR_MODIFYWORLDTRANSFORM:
				ModifyWorldTransform((EMRMODIFYWORLDTRANSFORM)Marshal.PtrToStructure(lpEMFR, typeof(EMRMODIFYWORLDTRANSFORM)), lpEMFR);
				break;

				// Only the xform field is read, so the modify-transform layout serves this record
				// too.
				case (uint)RecordType.EMR_SETWORLDTRANSFORM:
				CreateWorldTransform((EMRMODIFYWORLDTRANSFORM)Marshal.PtrToStructure(lpEMFR, typeof(EMRMODIFYWORLDTRANSFORM)), lpEMFR);
				break;

				case (uint)RecordType.EMR_SETICMMODE: {
						EMRSETICMMODE enableICM = (EMRSETICMMODE)Marshal.PtrToStructure(lpEMFR, typeof(EMRSETICMMODE));
					}
					break;

				// Stored on the context for later drawing calls; colours are converted from Win32
				// COLORREF to WPF colours.
				case (uint)RecordType.EMR_SETBKMODE:
				EMRSETBKMODE bkModeRecord = (EMRSETBKMODE)Marshal.PtrToStructure(lpEMFR, typeof(EMRSETBKMODE));
				currentContext.BackgroundMixMode = bkModeRecord.iBkMode;
				break;

				case (uint)RecordType.EMR_SETBKCOLOR:
				EMRSETBKCOLOR bkColorRecord = (EMRSETBKCOLOR)Marshal.PtrToStructure(lpEMFR, typeof(EMRSETBKCOLOR));
				currentContext.BackColor = WpfShapesConverter.FromWin32Color(bkColorRecord.crColor);
				break;

				case (uint)RecordType.EMR_SETROP2:
				EMRSETROP2 ropRecord = (EMRSETROP2)Marshal.PtrToStructure(lpEMFR, typeof(EMRSETROP2));
				SetRop2(ropRecord);
				break;

				// Resets both extents to the values the mode implies; see SetMapMode.
				case (uint)RecordType.EMR_SETMAPMODE:
				EMRSETMAPMODE mapModeRecord = (EMRSETMAPMODE)Marshal.PtrToStructure(lpEMFR, typeof(EMRSETMAPMODE));
				SetMapMode(mapModeRecord);
				break;

				// Save and restore work on the context stack, so any state set after a save is
				// discarded by the matching restore.
				case (uint)RecordType.EMR_SAVEDC:
				SaveDc();
				break;

				case (uint)RecordType.EMR_RESTOREDC:
				RestoreDC((EMRRESTOREDC)Marshal.PtrToStructure(lpEMFR, typeof(EMRRESTOREDC)));
				break;

				// Selecting an object makes it the context's current brush, pen or font. Deleting
				// an object removes it from the context's object table by index.
				case (uint)RecordType.EMR_SELECTOBJECT:
				SelectObject((EMRSELECTOBJECT)Marshal.PtrToStructure(lpEMFR, typeof(EMRSELECTOBJECT)));
				break;

				case (uint)RecordType.EMR_DELETEOBJECT:
				DeleteObject((EMRSELECTOBJECT)Marshal.PtrToStructure(lpEMFR, typeof(EMRSELECTOBJECT)));
				break;

				// Both pen record forms build a Pen and store it at the record's table index for
				// later selection.
				case (uint)RecordType.EMR_EXTCREATEPEN:
				CreatePen((EMREXTCREATEPEN)Marshal.PtrToStructure(lpEMFR, typeof(EMREXTCREATEPEN)));
				break;

				case (uint)RecordType.EMR_CREATEPEN:
				EMRCREATEPEN createPenRecord = (EMRCREATEPEN)Marshal.PtrToStructure(lpEMFR, typeof(EMRCREATEPEN));
				CreatePen(createPenRecord);
				break;

				case (uint)RecordType.EMR_CREATEBRUSHINDIRECT:
				CreateBrushIndirect((EMRCREATEBRUSHINDIRECT)Marshal.PtrToStructure(lpEMFR, typeof(EMRCREATEBRUSHINDIRECT)));
				break;

				case (uint)RecordType.EMR_CREATEMONOBRUSH:
				CreateMonoBrush(lpEMFR, (EMRCREATEMONOBRUSH)Marshal.PtrToStructure(lpEMFR, typeof(EMRCREATEMONOBRUSH)));
				break;

				// The byte at offset 8 is the first byte of the mode field after the 8-byte type
				// and size header. Any value other than Alternate is treated as Winding.
				case (uint)RecordType.EMR_SETPOLYFILLMODE:
				byte[] fillMode = new byte[emr.nSize];
				Marshal.Copy(lpEMFR, fillMode, 0, fillMode.Length);
				if (fillMode[8] == Convert.ToInt32(PolyFillMode.Alternate))
					currentContext.PolyFillMode = PolyFillMode.Alternate;
				else
					currentContext.PolyFillMode = PolyFillMode.Winding;
				break;

				case (uint)RecordType.EMR_SETMITERLIMIT:
				EMRSETMITERLIMIT miterLimit = (EMRSETMITERLIMIT)Marshal.PtrToStructure(lpEMFR, typeof(EMRSETMITERLIMIT));
				currentContext.StrokeMiterLimit = Convert.ToDouble(miterLimit.eMiterLimit);
				break;

				// The 16-bit point records have variable-length point arrays, so
				// EMRRecordMarshaler reads them instead of a fixed PtrToStructure.
				case (uint)RecordType.EMR_POLYGON16:
				EMRPOLYLINE16 polygon16 = EMRRecordMarshaler.GetEMRPOLYLINE16(lpEMFR);
				CreatePolygon16(polygon16);
				break;

				case (uint)RecordType.EMR_POLYPOLYGON16:
				EMRPOLYPOLYLINE16 polypolygon16 = EMRRecordMarshaler.GetEMRPOLYPOLYLINE16(lpEMFR);
				CreatePolyPolygon16(polypolygon16);
				break;

				case (uint)RecordType.EMR_POLYBEZIER16:
				EMRPOLYLINE16 polybezier16 = EMRRecordMarshaler.GetEMRPOLYBEZIER16(lpEMFR);
				CreateBezier16(polybezier16);
				break;

				case (uint)RecordType.EMR_POLYBEZIERTO16:
				EMRPOLYLINE16 polybeziertoTo16 = EMRRecordMarshaler.GetEMRPOLYBEZIER16(lpEMFR);
				CreateBezierTo16(polybeziertoTo16);
				break;


				// MoveTo goes through XamlConverter, which receives the context. LineTo also
				// advances the context's current position itself; see LineTo.
				case (uint)RecordType.EMR_MOVETOEX:
				EMRMOVETOEX eMRMOVETOEX = (EMRMOVETOEX)Marshal.PtrToStructure(lpEMFR, typeof(EMRMOVETOEX));
				XamlConverter.MoveTo(eMRMOVETOEX.ptl.x, eMRMOVETOEX.ptl.y, currentContext);
				break;

				case (uint)RecordType.EMR_LINETO:
				LineTo((EMRMOVETOEX)Marshal.PtrToStructure(lpEMFR, typeof(EMRMOVETOEX)));
				break;

				// Arc and ArcTo share CreateArc; the flag makes ArcTo move the current position to
				// the arc's end point.
				case (uint)RecordType.EMR_ARC:
				CreateArc((EMRARC)Marshal.PtrToStructure(lpEMFR, typeof(EMRARC)), false);
				break;

				case (uint)RecordType.EMR_ARCTO:
				CreateArc((EMRARC)Marshal.PtrToStructure(lpEMFR, typeof(EMRARC)), true);
				break;

				case (uint)RecordType.EMR_ELLIPSE:
				CreateEllipse((EMRELLIPSE)Marshal.PtrToStructure(lpEMFR, typeof(EMRELLIPSE)));
				break;

				// Pie and chord share CreatePieOrCord; the flag chooses the chord shape.
				case (uint)RecordType.EMR_PIE:
				CreatePieOrCord((EMRARC)Marshal.PtrToStructure(lpEMFR, typeof(EMRARC)), false);
				break;

				case (uint)RecordType.EMR_CHORD:
				CreatePieOrCord((EMRARC)Marshal.PtrToStructure(lpEMFR, typeof(EMRARC)), true);
				break;

				// PolyDraw is sent to a static converter method with only the context.
				case (uint)RecordType.EMR_POLYDRAW16:
				EMRPOLYDRAW16 polyDraw16 = EMRRecordMarshaler.GetEMRPOLYDRAW16(lpEMFR);
				CreatePolyDraw(polyDraw16);
				break;

				// If a binary reader is supplied, points come from the stream at the given offset.
				// Otherwise they come from the record pointer.
				case (uint)RecordType.EMR_POLYLINE16:
				EMRPOLYLINE16 polyline16 = (MetafileBinaryReader != null)
					? EMRRecordMarshaler.GetEMRPOLYLINE16(MetafileBinaryReader, MetafileBinaryReaderOffset)
					: EMRRecordMarshaler.GetEMRPOLYLINE16(lpEMFR);
				CreatePolyLine(polyline16);
				break;

				case (uint)RecordType.EMR_POLYLINETO16:
				EMRPOLYLINE16 polyLineTo16 = EMRRecordMarshaler.GetEMRPOLYLINE16(lpEMFR);
				CreatePolyLineTo(polyLineTo16);
				break;

				case (uint)RecordType.EMR_POLYPOLYLINE16:
				EMRPOLYPOLYLINE16 polypolyline16 = EMRRecordMarshaler.GetEMRPOLYPOLYLINE16(lpEMFR);
				CreatePolyPolyLine(polypolyline16);
				break;

				case (uint)RecordType.EMR_RECTANGLE:
				CreateRectangle((EMRELLIPSE)Marshal.PtrToStructure(lpEMFR, typeof(EMRELLIPSE)));
				break;

				case (uint)RecordType.EMR_ROUNDRECT:
				CreateRoundRectangle((EMRROUNDRECT)Marshal.PtrToStructure(lpEMFR, typeof(EMRROUNDRECT)));
				break;

				case (uint)RecordType.EMR_SETPIXELV:
				CreatePixel((EMRSETPIXELV)Marshal.PtrToStructure(lpEMFR, typeof(EMRSETPIXELV)));
				break;

				// The ANSI record is drawn only when nChars one-byte characters, and any spacing
				// array, lie inside the record.
				case (uint)RecordType.EMR_EXTTEXTOUTA:
				EMREXTTEXTOUTA textOutA = (EMREXTTEXTOUTA)Marshal.PtrToStructure(lpEMFR, typeof(EMREXTTEXTOUTA));
				if (IsTextInRecord(textOutA, emr.nSize, 1))
					CreateText(textOutA, lpEMFR, true);
				break;

				// The wide-text record shares the ANSI record's layout. Only the character size
				// used for the bounds check and decoding differs: the system default size, which
				// is 2 bytes on Windows.
				case (uint)RecordType.EMR_EXTTEXTOUTW:
				var drawText = (EMREXTTEXTOUTA) Marshal.PtrToStructure(lpEMFR, typeof (EMREXTTEXTOUTA));
				if (IsTextInRecord(drawText, emr.nSize))
					CreateText(drawText, lpEMFR);
				break;

				// Stores a Font built from the record at its table index; a later select record
				// makes it current.
				case (uint)RecordType.EMR_EXTCREATEFONTINDIRECTW:
				CreateTextFont((EMREXTCREATEFONTINDIRECTW)Marshal.PtrToStructure(lpEMFR, typeof(EMREXTCREATEFONTINDIRECTW)));
				break;

				case (uint)RecordType.EMR_SETTEXTALIGN:
				EMRSETTEXTALIGN textAlignData = (EMRSETTEXTALIGN)Marshal.PtrToStructure(lpEMFR, typeof(EMRSETTEXTALIGN));
				currentContext.TextAlign = textAlignData.fMode;
				break;

				case (uint)RecordType.EMR_SETTEXTCOLOR:
				EMRSETBKCOLOR textColorRecord = (EMRSETBKCOLOR)Marshal.PtrToStructure(lpEMFR, typeof(EMRSETBKCOLOR));
				currentContext.TextColor = WpfShapesConverter.FromWin32Color(textColorRecord.crColor);
				break;

				// Path records switch the context into and out of path mode. Geometry drawn
				// meanwhile is collected into the current path instead of being emitted.
				case (uint)RecordType.EMR_BEGINPATH:
				currentContext.BeginPath();
				break;

				case (uint)RecordType.EMR_ENDPATH:
				currentContext.EndPath();
				break;

				case (uint)RecordType.EMR_ABORTPATH:
				currentContext.AbortPath();
				break;

				// After the collected path is filled, stroked or both, EndPath leaves path mode so
				// later shapes are drawn directly again.
				case (uint)RecordType.EMR_FILLPATH:
				XamlConverter.DrawCurrentPath(true, false, currentContext);
				currentContext.EndPath();
				break;

				case (uint)RecordType.EMR_STROKEPATH:
				XamlConverter.DrawCurrentPath(false, true, currentContext);
				currentContext.EndPath();
				break;

				case (uint)RecordType.EMR_STROKEANDFILLPATH:
				XamlConverter.DrawCurrentPath(true, true, currentContext);
				currentContext.EndPath();
				break;

				// Ignored outside path mode or before any figure exists, since there is nothing to
				// close.
				case (uint)RecordType.EMR_CLOSEFIGURE:
				if (currentContext.IsInPathMode && currentContext.CurrentPathFigure != null)
					currentContext.CurrentPathFigure.IsClosed = true;
				break;

				// The collected path becomes the clip for subsequent elements.
				case (uint)RecordType.EMR_SELECTCLIPPATH:
				EMRSELECTCLIPPATH selectClipPath = (EMRSELECTCLIPPATH)Marshal.PtrToStructure(lpEMFR, typeof(EMRSELECTCLIPPATH));
				SelectClipPath();
				break;

				// Passes true because the rectangle is in logical units and must go through the
				// context's mapping.
				case (uint)RecordType.EMR_INTERSECTCLIPRECT:
				EMREXCLUDECLIPRECT intersectClipRect = (EMREXCLUDECLIPRECT)Marshal.PtrToStructure(lpEMFR, typeof(EMREXCLUDECLIPRECT));
				StartClipRect(intersectClipRect, true);
				break;

				case (uint)RecordType.EMR_EXCLUDECLIPRECT:
				EMREXCLUDECLIPRECT excludeClipRect = (EMREXCLUDECLIPRECT)Marshal.PtrToStructure(lpEMFR, typeof(EMREXCLUDECLIPRECT));
				break;

				// Any active clip is ended first, whatever the mode. Only RGN_COPY with region
				// data starts a new clip: the region's bounding rectangle, converted to device
				// units and passed as non-logical. Region combinations are reduced to that
				// rectangle. A failure while reading the region leaves clipping off.
				case (uint)RecordType.EMR_EXTSELECTCLIPRGN:
				EMREXTSELECTCLIPRGN selectClipRegion = (EMREXTSELECTCLIPRGN)Marshal.PtrToStructure(lpEMFR, typeof(EMREXTSELECTCLIPRGN));
				if (XamlConverter.IsInClipping)
					XamlConverter.EndClipping();
				if (selectClipRegion.iMode != (uint)RegionCombineModes.RGN_COPY)
					break;
				if (selectClipRegion.cbRgnData > 0)
					try {
						Rect newRect = GdiHelper.GetRectSafe(selectClipRegion.RgnData.rdh.rcBound);
						currentContext.AdjustDeviceUnits(ref newRect);
						StartClipRect(newRect, false);
					}
					catch { }
				break;

				// StretchDIBits is converted into the StretchBlt form, so both record types share
				// one image path.
				case (uint)RecordType.EMR_STRETCHBLT:
				EMRSTRETCHBLT stretchBltRecord = (EMRSTRETCHBLT)Marshal.PtrToStructure(lpEMFR, typeof(EMRSTRETCHBLT));
				ProcessStretchBlt(lpEMFR, stretchBltRecord);
				break;

				case (uint)RecordType.EMR_STRETCHDIBITS:
				EMRSTRETCHDIBITS stretchDIBitsRecord = (EMRSTRETCHDIBITS)Marshal.PtrToStructure(lpEMFR, typeof(EMRSTRETCHDIBITS));
				EMRSTRETCHBLT stretchBits = GdiWrapper.CreateStretchBlt(stretchDIBitsRecord);
				ProcessStretchBlt(lpEMFR, stretchBits);
				break;

				// ProcessBitBlt returns the record unchanged.
				case (uint)RecordType.EMR_BITBLT:
				EMRBITBLT bitBltRecord = (EMRBITBLT)Marshal.PtrToStructure(lpEMFR, typeof(EMRBITBLT));
				bitBltRecord = ProcessBitBlt(lpEMFR, bitBltRecord);
				break;

				case (uint)RecordType.EMR_SETSTRETCHBLTMODE:
				EMRSETSTRETCHBLTMODE setStretchBltModeRecord = (EMRSETSTRETCHBLTMODE)Marshal.PtrToStructure(lpEMFR, typeof(EMRSETSTRETCHBLTMODE));
				break;

				// Alpha-blend images take the same EMF+-first, GDI-bitmap-fallback path, plus the
				// optional ResolveBitmapOperation step.
				case (uint)RecordType.EMR_ALPHABLEND:
				EMRALPHABLEND alphaBlendRecord = (EMRALPHABLEND)Marshal.PtrToStructure(lpEMFR, typeof(EMRALPHABLEND));
				ProcessAlphaBlend(lpEMFR, alphaBlendRecord);
				break;

				// Processing stops early unless pattern brushes are enabled and a full
				// BITMAPINFOHEADER fits inside the record at offBmi.
				case (uint)RecordType.EMR_CREATEDIBPATTERNBRUSHPT:
				if (!ReadPatternBrush) break;
				EMRCREATEDIBPATTERNBRUSHPT createDIBPatternBrushRecord = (EMRCREATEDIBPATTERNBRUSHPT)Marshal.PtrToStructure(lpEMFR, typeof(EMRCREATEDIBPATTERNBRUSHPT));
				if (!IsInRecord(emr.nSize, (long)createDIBPatternBrushRecord.offBmi, Marshal.SizeOf(typeof(BITMAPINFOHEADER)))) break;
				Bitmap bmp = null;
				BITMAPINFOHEADER bi = null;
				IntPtr hbmInternal = IntPtr.Zero;
				IntPtr hdc = IntPtr.Zero;
				double density = -1;
				try {
					// offBmi and offBits are byte offsets from the start of the record.
					IntPtr hBmiSrc = Utils.Offset(lpEMFR, (long)createDIBPatternBrushRecord.offBmi);
					IntPtr hBitsSrc = Utils.Offset(lpEMFR, (long)createDIBPatternBrushRecord.offBits);
					bi = (BITMAPINFOHEADER)Marshal.PtrToStructure(hBmiSrc, typeof(BITMAPINFOHEADER));
					hdc = User32Wrapper.GetDC(IntPtr.Zero);
					// A negative DIB height only marks a top-down bitmap, so the absolute sizes
					// are used for the device bitmap.
					int height = bi.biHeight;
					if (height < 0) height = -height;
					int width = bi.biWidth;
					if (width < 0) width = -width;
					hbmInternal = GdiWrapper.CreateCompatibleBitmap(hdc, width, height);
					GdiWrapper.SetDIBits(hdc, hbmInternal, Convert.ToUInt32(0), Convert.ToUInt32(height), hBitsSrc, hBmiSrc, (DibColorTableType)createDIBPatternBrushRecord.iUsage);
					
					// Conversion to a colour applies only to 1-bit uncompressed patterns whose two
					// colour-table entries and pixel data lie inside the record. No brush object
					// is stored in that case; only PatternDensity changes.
					if (ConvertPatternBrushesToColor && bi.biBitCount == 1 && bi.biCompression == 0) {
						int dataSize = bi.biSizeImage;
						if (IsInRecord(emr.nSize, (long)createDIBPatternBrushRecord.offBmi + bi.biSize, 8) &&
							IsInRecord(emr.nSize, (long)createDIBPatternBrushRecord.offBits, dataSize)) {
							Byte[] values = new byte[8];
							Marshal.Copy(Utils.Offset(hBmiSrc, bi.biSize), values, 0, 8);
							// The first three bytes of each 4-byte colour-table entry are combined
							// into a 24-bit number and scaled to 0..1. Example: FF FF FF gives
							// 1.0, and 00 00 00 gives 0.0.
							double bkColor = ((values[0] << 16) + (values[1] << 8) + values[2]) / 16777215.0;
							double frColor = ((values[4] << 16) + (values[5] << 8) + values[6]) / 16777215.0;
							byte[] data = new byte[dataSize];
							Marshal.Copy(hBitsSrc, data, 0, dataSize);
							int positiveBit = 0;
							// Counts set bits in every fourth byte, which is one byte per 4-byte
							// row. Example: 32 bytes of data sample 8 bytes, at most 64 bits,
							// against a divisor of 2*32 = 64, so density is 0..1. Density 0.25
							// with bkColor 1.0 and frColor 0.0 gives PatternDensity 0.75.
							for(int i = 0; i < dataSize; i += 4)
								positiveBit += Utils.CountOnBits(data[i]);
							density = positiveBit / (2.0 * dataSize);
							currentContext.PatternDensity = (1.0 - density) * bkColor + density * frColor;
						}
						bmp = null;
					} else
						bmp = Image.FromHbitmap(hbmInternal);
				} catch (Exception) {
					if (bmp != null) {
						bmp.Dispose();
						bmp = null;
					}
				}
				finally {
					if (hdc != IntPtr.Zero)
						User32Wrapper.ReleaseDC(IntPtr.Zero, hdc);
					if (hbmInternal != IntPtr.Zero)
						GdiWrapper.DeleteObject(hbmInternal);
				}

				// A bitmap that was built becomes a brush at ihBrush. Its GDI+ bitmap is handed to
				// EmbeddedImageDataList, or disposed when there is no list.
				if (bmp != null) {
					BitmapSource source = GdiHelper.ConvertToBitmapSource(bmp);
					if (EmbeddedImageDataList != null) EmbeddedImageDataList.Add(new EmbeddedImageData(bmp));
					else bmp.Dispose();
					bmp = null;
					Brush br;
					if (density >= 0) br = new Brush(source, density, currentContext.CurrentBrush.BrushColor);
					else br = new Brush(source);
					if (MetafileBitmaps != null) MetafileBitmaps.Add(source);
					currentContext.AddObject(Convert.ToInt32(createDIBPatternBrushRecord.ihBrush), br);
				}
				break;



				// The comment data begins at offset 12, after the 8-byte header and the 4-byte
				// cbData. Its first 4 bytes are compared with a fixed identifier before anything
				// is treated as EMF+.
				case (uint)RecordType.EMR_GDICOMMENT: {
						EMRGDICOMMENT emrGdiComment = (EMRGDICOMMENT)Marshal.PtrToStructure(lpEMFR, typeof(EMRGDICOMMENT));
						if (ReadEmfPlusRecords) {
							if (IsInRecord(emr.nSize, 12, 4) && Marshal.ReadInt32(Utils.Offset(lpEMFR, 12)) == 0x2B464D45) {
								if (!isFirstCommentFound) {
									try {
										// The EMF+ header is read from offset 16, just past the
										// identifier. It marks the metafile as EMF+ only when both
										// its type and masked version match, and as dual when
										// Flags is 1. Errors leave both flags false.
										EmfPlusHeader header = (EmfPlusHeader)Marshal.PtrToStructure(Utils.Offset(lpEMFR, 16), typeof(EmfPlusHeader));
										if (header.Type == EmfPlusParser.EmfPlusRecordType.EmfPlusHeader && (header.Version & 0xfffff000) == 0xDBC01000) {
											IsEmfPlusMetafile = true;
											IsEmfDualMetafile = header.Flags == 1;
										}
									}
									catch (Exception) { }
								}
								else if (emrGdiComment.cbData >= 4 && IsInRecord(emr.nSize, 12, (long)emrGdiComment.cbData)) {
									byte[] data = new byte[emrGdiComment.cbData - 4];
									try {
										Marshal.Copy(Utils.Offset(lpEMFR, 16), data, 0, Convert.ToInt32(emrGdiComment.cbData - 4));
										emfPlusRecordsReader.ProcessEmfPlusComment(data);
									}
									catch (Exception) {
										// A failed comment clears any pending image bytes, so the
										// next blit falls back to the record's own bitmap.
										emfPlusRecordsReader.LastImageData = null;
									}
								}
							}
							// Set even when the first comment is not EMF+, so a header appearing
							// in a later comment is not recognised.
							isFirstCommentFound = true;
						}
					}
					break;
			}
		}

		/// <summary>
		/// True when the byte range [offset, offset + length) lies within the record. Example: a
		/// record of 100 bytes with offset 80 and length 24 reaches 104, so the result is false.
		/// Negative offsets or lengths are rejected.
		/// </summary>
		static bool IsInRecord(long recordSize, long offset, long length) {
			return offset >= 0 && length >= 0 && offset + length <= recordSize;
		}

		static bool IsTextInRecord(EMREXTTEXTOUTA record, long recordSize) {
			return IsTextInRecord(record, recordSize, Marshal.SystemDefaultCharSize);
		}

		/// <summary>
		/// The string must fit in nChars * charSize bytes. The spacing array of nChars 4-byte
		/// integers is checked only when offDx is non-zero, because zero means the record has none.
		/// </summary>
		static bool IsTextInRecord(EMREXTTEXTOUTA record, long recordSize, int charSize) {
			long count = (long)record.emrtext.nChars;
			if (!IsInRecord(recordSize, (long)record.emrtext.offString, count * charSize))
				return false;
			return record.emrtext.offDx == 0 || IsInRecord(recordSize, (long)record.emrtext.offDx, count * sizeof(int));
		}

		/// <summary>
		/// Runs once per reader. Map-mode records are its only callers, so the header's device size
		/// is read only when a map mode is actually set.
		/// </summary>
		void EnsureDeviceSize() {
			if (!isDeviceSizeInitialized) {
				screenWidthMM = enhMetafileHeader.EmfHeader.szlMillimeters.cx;
				screenHeightMM = enhMetafileHeader.EmfHeader.szlMillimeters.cy;
				screenWidthPix = enhMetafileHeader.EmfHeader.szlDevice.cx;
				screenHeightPix = enhMetafileHeader.EmfHeader.szlDevice.cy;
				mMPerPelX = screenWidthMM * 100 / screenWidthPix;
				mMPerPelY = screenHeightMM * 100 / screenHeightPix;
				isDeviceSizeInitialized = true;
			}
		}

		/// <summary>
		/// Only SRCCOPY and SRCAND produce an image; stretch blits with other raster operations are
		/// ignored.
		/// </summary>
		void ProcessStretchBlt(IntPtr lpEMFR, EMRSTRETCHBLT stretchBits) {
			BitmapSource source = null;
			if (stretchBits.dwRop == (uint)RasterOperationCode.SRCCOPY || stretchBits.dwRop == (uint)RasterOperationCode.SRCAND) {
				// In an EMF+ metafile, pending EMF+ image bytes are preferred. They are decoded
				// fully while the stream is open, thanks to OnLoad, and cleared once used. If
				// decoding throws FileFormatException, the bytes stay pending and the record's own
				// bitmap is tried.
				if (IsEmfPlusMetafile) {
					if (emfPlusRecordsReader.LastImageData != null && emfPlusRecordsReader.LastImageData.Data != null) {
						BitmapImage image = new BitmapImage();
						image = new BitmapImage();
						using (MemoryStream dataStream = new MemoryStream(emfPlusRecordsReader.LastImageData.Data))
							try {
								image.BeginInit();
								image.CacheOption = BitmapCacheOption.OnLoad;
								image.StreamSource = dataStream;
								image.EndInit();
							}
							catch (FileFormatException) {
								image = null;
							}
						if (image != null) {
							if (EmbeddedImageDataList != null)
								EmbeddedImageDataList.Add(emfPlusRecordsReader.LastImageData);
							emfPlusRecordsReader.LastImageData = null;
							source = image;
						}
						else source = null;
					}
				}
				// Any exception while rebuilding the bitmap just skips the image.
				if (source == null) {
					Bitmap bmp;
					try {
						bmp = GetBitmap(stretchBits, lpEMFR);
					}
					catch (Exception) {
						bmp = null;
					}
					if (bmp != null) {
						source = GdiHelper.ConvertToBitmapSource(bmp);
						if (EmbeddedImageDataList != null) EmbeddedImageDataList.Add(new EmbeddedImageData(bmp));
					}
					else source = null;
				}
				// The image is placed at the record's destination rectangle in logical
				// coordinates, using the current context.
				if (source != null) {
					String imageName = "Image_" + imageIndex.ToString();
					XamlConverter.Image(imageName, source, stretchBits.xDest, stretchBits.yDest, stretchBits.cxDest, stretchBits.cyDest, currentContext);
					if (MetafileBitmaps != null) MetafileBitmaps.Add(source);
					imageIndex++;
				}
			}
		}

		void EnsureCache() {
			if(glyphCache == null)
				glyphCache = new GlyphCache();
		}

		void CreateText(EMREXTTEXTOUTA record, IntPtr lpEMFR) {
			CreateText(record, lpEMFR, false);
		}

		/// <summary>
		/// The ANSI record is decoded as ANSI. The wide record uses PtrToStringAuto, which reads
		/// UTF-16 on Windows.
		/// </summary>
		void CreateText(EMREXTTEXTOUTA record, IntPtr lpEMFR, bool isAnsi) {
			IntPtr textPtr = Utils.Offset(lpEMFR, (long)record.emrtext.offString);
			string text = isAnsi
				? Marshal.PtrToStringAnsi(textPtr, Convert.ToInt32(record.emrtext.nChars))
				: Marshal.PtrToStringAuto(textPtr, Convert.ToInt32(record.emrtext.nChars));
			int[] charsIntervals;
			// When a spacing array is present, one integer advance per character is copied and
			// passed on to the converter.
			if (record.emrtext.offDx != 0) {
				charsIntervals = new int[record.emrtext.nChars];
				Marshal.Copy(Utils.Offset(lpEMFR, (long)record.emrtext.offDx), charsIntervals, 0, (int)record.emrtext.nChars);
			}
			else charsIntervals = null;
			Rect rclBounds;
			// The bounds rectangle is built through GetSafeRect from the record's bounding box.
			double width = record.rclBounds.right - record.rclBounds.left;
			double height = record.rclBounds.bottom - record.rclBounds.top;
		    rclBounds = DevExpress.XamlTools.Common.Utils.GetSafeRect(record.rclBounds.left, record.rclBounds.top, width, height);
            // With ETO_GLYPH_INDEX, the string holds glyph indices rather than characters. Each is
            // mapped back to a character through the current font's glyph data, and unmapped
            // glyphs become '?'. Any error keeps the raw indices as text.
            if ((record.emrtext.fOptions & (uint)TextOptions.ETO_GLYPH_INDEX) != 0) {
				try {
					EnsureCache();
					string textGlyph = String.Empty;
					GlyphCache.FontGlyphData cmapData = glyphCache.GetFontGlyphData(currentContext.CurrentFont.FontFamily);
					for(int index = 0; index < text.Length; index++) {
						char glyph = cmapData.GetChar(text[index]);
						if(glyph == 0)
							glyph = '?';
						textGlyph += glyph;
					}
					text = textGlyph;
				}
				catch(Exception) {
				}
			}
			// Text is emitted when it is non-empty, or when the record still has a usable bounding
			// box.
			if(!String.IsNullOrEmpty(text) || 
				(!rclBounds.IsEmpty && SizeHelper.IsValidSize(rclBounds.Size)))
				XamlConverter.Text(record, currentContext, text, rclBounds, RemoveEmptyTextBlocks, charsIntervals);
		}

		void CreateTextFont(EMREXTCREATEFONTINDIRECTW fontRecord) {
			int index = Convert.ToInt32(fontRecord.ihFont);
			Font font = new Font(fontRecord);
			currentContext.AddObject(index, font);
		}

		/// <summary>
		/// A plain rectangle is drawn as a rounded rectangle with zero corner radii, converted from
		/// logical coordinates through the context.
		/// </summary>
		void CreateRectangle(EMRELLIPSE rectangle) {
			XamlConverter.Rectangle(GdiHelper.GetRect(rectangle.rclBox, currentContext), 0, 0, currentContext);
		}

		/// <summary>
		/// Follows the same EMF+-first order as ProcessStretchBlt, but applies for any raster code,
		/// and the fallback bitmap can be replaced or dropped by ResolveBitmapOperation.
		/// </summary>
		void ProcessAlphaBlend(IntPtr lpEMFR, EMRALPHABLEND alphaBlendRecord) {
			String imageName;
			BitmapSource source = null;
			if(IsEmfPlusMetafile) {
				if(emfPlusRecordsReader.LastImageData != null && emfPlusRecordsReader.LastImageData.Data != null) {
					BitmapImage image = new BitmapImage();
					image = new BitmapImage();
					using(MemoryStream dataStream = new MemoryStream(emfPlusRecordsReader.LastImageData.Data))
						try {
							image.BeginInit();
							image.CacheOption = BitmapCacheOption.OnLoad;
							image.StreamSource = dataStream;
							image.EndInit();
						}
						catch(FileFormatException) {
							image = null;
						}
					if(image != null) {
						if (EmbeddedImageDataList != null)
							EmbeddedImageDataList.Add(emfPlusRecordsReader.LastImageData);
						emfPlusRecordsReader.LastImageData = null;
						source = image;
					}
					else source = null;
				}
			}
			if(source == null) {
				Bitmap bmp;
				try {
					bmp = GetBitmap(alphaBlendRecord, lpEMFR);
				}
				catch(Exception) {
					bmp = null;
				}
				if(bmp != null) {
					if(ResolveBitmapOperation != null)
						bmp = ResolveBitmapOperation(bmp, alphaBlendRecord.dwRop);
					if(bmp != null) {
						source = GdiHelper.ConvertToBitmapSource(bmp);
						if (EmbeddedImageDataList != null)
							EmbeddedImageDataList.Add(new EmbeddedImageData(bmp));
					}
				}
				else source = null;
			}
			if(source != null) {
				imageName = "Image_" + imageIndex.ToString();
				XamlConverter.Image(imageName, source, alphaBlendRecord.xDest, alphaBlendRecord.yDest, alphaBlendRecord.cxDest, alphaBlendRecord.cyDest, currentContext);
				if(MetafileBitmaps != null)
					MetafileBitmaps.Add(source);
				imageIndex++;
			}
		}

		void CreatePixel(EMRSETPIXELV pixelData) {
			XamlConverter.Pixel(pixelData, currentContext);
		}

		void CreateBezier16(EMRPOLYLINE16 bezier) {
			XamlConverter.PolyBezier16(bezier, currentContext);
		}

		void CreateBezierTo16(EMRPOLYLINE16 bezier) {
			XamlConverter.PolyBezierTo16(bezier, currentContext);

		}

		/// <summary>
		/// PolyPolyline and PolyPolygon share PolyPolygon16; the flag selects closed polygons.
		/// </summary>
		void CreatePolyPolyLine(EMRPOLYPOLYLINE16 polypolyline) {
			XamlConverter.PolyPolygon16(polypolyline, false, currentContext);
		}

		/// <summary>
		/// Polygon, polyline and polyline-to all use PolyLine16; only the three flags passed to it
		/// differ.
		/// </summary>
		void CreatePolygon16(EMRPOLYLINE16 polygon) {
			XamlConverter.PolyLine16(polygon, currentContext, true, true, true);
		}

		void CreatePolyLine(EMRPOLYLINE16 polygon) {
			XamlConverter.PolyLine16(polygon, currentContext, false, false, true);
		}

		void CreatePolyLineTo(EMRPOLYLINE16 polygon) {
			XamlConverter.PolyLine16(polygon, currentContext, false, false, false);
		}

		void CreatePolyPolygon16(EMRPOLYPOLYLINE16 polypolygon) {
			XamlConverter.PolyPolygon16(polypolygon, true, currentContext);
		}

		void CreatePolyDraw(EMRPOLYDRAW16 polydraw) {
			WpfShapesConverter.PolyDraw16(polydraw, currentContext);
		}

		void SelectClipPath() {
			XamlConverter.StartClipping(currentContext);
		}

		/// <summary>
		/// Handles with the high bit set refer to stock objects, so deleting them is skipped.
		/// </summary>
		void DeleteObject(EMRSELECTOBJECT record) {
			if (record.ihObject <= Int32.MaxValue) {
				int objectIndex = Convert.ToInt32(record.ihObject);
				currentContext.DeleteObject(objectIndex);
			}
		}

		/// <summary>
		/// An unknown or empty table slot leaves the current objects unchanged. The object's
		/// runtime type decides whether it becomes the brush, pen or font.
		/// </summary>
		void SelectObject(EMRSELECTOBJECT record) {
			if (record.ihObject <= Int32.MaxValue) {
				int objectIndex = Convert.ToInt32(record.ihObject);
				object obj = currentContext.GetObject(objectIndex);
				if (obj == null) return;
				if (obj is Brush) currentContext.CurrentBrush = obj as Brush;
				else if (obj is Pen) currentContext.CurrentPen = obj as Pen;
				else if (obj is Font) currentContext.CurrentFont = obj as Font;
			}
			else {
				// With the high bit cleared, the handle is a stock-object index. Each known stock
				// object is rebuilt as a fresh object, and unlisted stock indices are ignored.
				int stockObject = Convert.ToInt32(record.ihObject & Int32.MaxValue);
				switch (stockObject) {
					default:
						return;


					case (int)StockObject.WHITE_BRUSH:
					case (int)StockObject.DC_BRUSH:
						currentContext.CurrentBrush = new Brush();
						currentContext.CurrentBrush.BrushColor = Colors.White;
						return;

					case (int)StockObject.LTGRAY_BRUSH:
						currentContext.CurrentBrush = new Brush();
						currentContext.CurrentBrush.BrushColor = Colors.LightGray;
						return;

					case (int)StockObject.GRAY_BRUSH:
						currentContext.CurrentBrush = new Brush();
						currentContext.CurrentBrush.BrushColor = Colors.Gray;
						return;

					case (int)StockObject.BLACK_BRUSH:
						currentContext.CurrentBrush = new Brush();
						currentContext.CurrentBrush.BrushColor = Colors.Black;
						return;


					case (int)StockObject.NULL_BRUSH:
						currentContext.CurrentBrush = new Brush();
						currentContext.CurrentBrush.IsNull = true;
						return;

					case (int)StockObject.WHITE_PEN:
						currentContext.CurrentPen = new Pen();
						currentContext.CurrentPen.IsDeviceWidth = true;
						currentContext.CurrentPen.PenColor = Colors.White;
						currentContext.CurrentPen.Width = 1.0;
						return;


					case (int)StockObject.BLACK_PEN:
					case (int)StockObject.DC_PEN:
						currentContext.CurrentPen = new Pen();
						currentContext.CurrentPen.IsDeviceWidth = true;
						currentContext.CurrentPen.PenColor = Colors.Black;
						currentContext.CurrentPen.Width = 1.0;
						return;

					case (int)StockObject.NULL_PEN:
						currentContext.CurrentPen = new Pen { Style = (uint)PenStyle.PS_NULL };
						return;

					case (int)StockObject.OEM_FIXED_FONT:
					case (int)StockObject.ANSI_FIXED_FONT:
					case (int)StockObject.SYSTEM_FIXED_FONT:
						var fixedFont = new Font { FontFamily = "Courier New" };
						currentContext.CurrentFont = fixedFont;
						return;

					case (int)StockObject.ANSI_VAR_FONT:
					case (int)StockObject.SYSTEM_FONT:
						var varFont = new Font { FontFamily = "Arial" };
						currentContext.CurrentFont = varFont;
						return;
				}
			}
		}

		/// <summary>
		/// Raster operations other than SRCCOPY, PATCOPY, BLACKNESS and WHITENESS first try a
		/// recorded pattern density, then ResolveRasterOperation. If both fail, the record is
		/// dropped.
		/// </summary>
		EMRBITBLT ProcessBitBlt(IntPtr lpEMFR, EMRBITBLT bitBltRecord) {
			String imageName;
			BitmapSource source = null;
			System.Windows.Media.Brush brush = null;
			Rect rect = DevExpress.XamlTools.Common.Utils.GetSafeRect
                (bitBltRecord.xDest, bitBltRecord.yDest, bitBltRecord.cxDest, bitBltRecord.cyDest);
			if (bitBltRecord.dwRop != (uint)RasterOperationCode.SRCCOPY &&
				bitBltRecord.dwRop != (uint)RasterOperationCode.PATCOPY &&
				bitBltRecord.dwRop != (uint)RasterOperationCode.BLACKNESS &&
				bitBltRecord.dwRop != (uint)RasterOperationCode.WHITENESS) {
				// A non-negative PatternDensity comes from a converted pattern brush. PATINVERT
				// uses its complement, and one other raster code uses it directly. The density is
				// applied to the element drawn just before, instead of drawing anything new.
				if (currentContext.PatternDensity >= 0) {
					bool succeeded = false;
					double density = -1;
					if (bitBltRecord.dwRop == (uint)RasterOperationCode.PATINVERT) density = 1 - currentContext.PatternDensity;
					else if (bitBltRecord.dwRop == 0x00A000C9u) density = currentContext.PatternDensity;
					if (density >= 0) {
						UIElement element = XamlConverter.GetLastAddedElement();
						if (element != null) {
							System.Windows.Shapes.Shape shape = element as System.Windows.Shapes.Shape;
							if (shape != null && shape.Fill is SolidColorBrush) {
								var color = (shape.Fill as SolidColorBrush).Color;
								Color newColor;
								// The colour is blended toward white, keeping the current brush's
								// alpha. Example: density 0.5 and R 100 give a white share of 127,
								// so red becomes 50 + 127 = 177.
								if (convertTransparentColorsToSolids) {
									byte whiteColor = (byte)(255 * (1 - density));
									int red = (int)(density * color.R + whiteColor);
									int green = (int)(density * color.G + whiteColor);
									int blue = (int)(density * color.B + whiteColor);
									if (red > 255) red = 255;
									if (green > 255) green = 255;
									if (blue > 255) blue = 255;
									newColor = Color.FromArgb(currentContext.CurrentBrush.BrushColor.A, (byte)red, (byte)green, (byte)blue);
								}
								else
									newColor = Color.FromArgb((byte)(255 * density), color.R, color.G, color.B);
								shape.Fill = new SolidColorBrush(newColor);
							}
							else element.Opacity = density;
							succeeded = true;
						}
					}
					if (succeeded) return bitBltRecord;
				}
				if (ResolveRasterOperation != null)
					brush = ResolveRasterOperation(bitBltRecord.dwRop, rect);
				if (brush == null) 
					return bitBltRecord;
			}

			// A resolved brush, a record with no source bits, or BLACKNESS, PATCOPY or WHITENESS
			// all fill the destination with a rectangle. PATCOPY and bit-less records use the
			// current brush.
			if (brush != null || bitBltRecord.cbBitsSrc == 0 || bitBltRecord.dwRop == (uint)RasterOperationCode.BLACKNESS ||
				bitBltRecord.dwRop == (uint)RasterOperationCode.PATCOPY || bitBltRecord.dwRop == (uint)RasterOperationCode.WHITENESS) {

				// The current pen and brush are saved here and restored after the fill, so the
				// fill changes no state seen by later records.
				Pen currentPen = currentContext.CurrentPen;
				Brush currentBrush = currentContext.CurrentBrush;
				currentContext.CurrentPen = null;
				if (brush != null)
					currentContext.CurrentBrush = new Brush(brush);
				else if (bitBltRecord.dwRop == (uint)RasterOperationCode.BLACKNESS) {
					Brush newBrush = new Brush();
					newBrush.BrushColor = Colors.Black;
					currentContext.CurrentBrush = newBrush;
				}
				else if (bitBltRecord.dwRop == (uint)RasterOperationCode.WHITENESS) {
					Brush newBrush = new Brush();
					newBrush.BrushColor = Colors.White;
					currentContext.CurrentBrush = newBrush;
				}

				// A null-style pen stops the filled rectangle from getting an outline.
				bool isPenAdded;
				uint previousPenStyle;
				if (currentContext.CurrentPen == null) {
					currentContext.CurrentPen = new Pen();
					previousPenStyle = 0;
					isPenAdded = true;
				}
				else {
					previousPenStyle = currentContext.CurrentPen.Style;
					isPenAdded = false;
				}
				currentContext.CurrentPen.Style = (uint)PenStyle.PS_NULL;
				XamlConverter.Rectangle(rect, 0, 0, currentContext);
				if (isPenAdded)
					currentContext.CurrentPen = null;
				else
					currentContext.CurrentPen.Style = previousPenStyle;
				currentContext.CurrentPen = currentPen;
				currentContext.CurrentBrush = currentBrush;
			}
			else {
				// The image path mirrors ProcessStretchBlt: pending EMF+ bytes first, then the
				// record's own DIB, which needs SRCCOPY or SRCAND.
				if (IsEmfPlusMetafile) {
					if (emfPlusRecordsReader.LastImageData != null && emfPlusRecordsReader.LastImageData.Data != null) {
						BitmapImage image = new BitmapImage();
						using (MemoryStream dataStream = new MemoryStream(emfPlusRecordsReader.LastImageData.Data))
							try {
								image.BeginInit();
								image.CacheOption = BitmapCacheOption.OnLoad;
								image.StreamSource = dataStream;
								image.EndInit();
							}
							catch (FileFormatException) {
								image = null;
							}
						if (image != null) {
							if (EmbeddedImageDataList != null)
								EmbeddedImageDataList.Add(emfPlusRecordsReader.LastImageData);
							emfPlusRecordsReader.LastImageData = null;
							source = image;
						}
						else source = null;
					}
				}
				if (source == null) {
					Bitmap bmp;
					try {
						bmp = GetBitmap(bitBltRecord, lpEMFR);
					}
					catch (Exception) {
						bmp = null;
					}
					if (bmp != null) {
						source = GdiHelper.ConvertToBitmapSource(bmp);
						if (EmbeddedImageDataList != null) EmbeddedImageDataList.Add(new EmbeddedImageData(bmp));
					}
					else source = null;
				}
				if (source != null) {
					imageName = "Image_" + imageIndex.ToString();
					XamlConverter.Image(imageName, source, bitBltRecord.xDest, bitBltRecord.yDest, bitBltRecord.cxDest, bitBltRecord.cyDest, currentContext);
					imageIndex++;
					if (MetafileBitmaps != null) MetafileBitmaps.Add(source);
				}
			}
			return bitBltRecord;
		}

		/// <summary>
		/// Matching start and end points draw a full ellipse, as GDI does for arcs. ArcTo then
		/// moves the current position to the end point.
		/// </summary>
		void CreateArc(EMRARC arcRecord, bool updateCurrentPosition) {
			if (arcRecord.ptlStart.x == arcRecord.ptlEnd.x && arcRecord.ptlStart.y == arcRecord.ptlEnd.y)
				XamlConverter.Ellipse(GdiHelper.GetRect(arcRecord.rclBox, currentContext), currentContext);
			else
				XamlConverter.ArcOrPieOrChord(GdiHelper.GetRect(arcRecord.rclBox, currentContext), arcRecord.ptlStart, arcRecord.ptlEnd, false, false, currentContext);
			if (updateCurrentPosition)
				currentContext.MoveTo(arcRecord.ptlEnd.x, arcRecord.ptlEnd.y);
		}


		void CreatePen(EMRCREATEPEN record) {

			int index = Convert.ToInt32(record.ihPen);
			Pen pen = new Pen(record);
			currentContext.AddObject(index, pen);
		}
		void CreatePen(EMREXTCREATEPEN record) {
			int index = Convert.ToInt32(record.ihPen);
			Pen pen = new Pen(record);
			currentContext.AddObject(index, pen);
		}

		/// <summary>
		/// Solid and hatched logical brushes are built from the record's LOGBRUSH and stored at its
		/// index.
		/// </summary>
		void CreateBrushIndirect(EMRCREATEBRUSHINDIRECT record) {
			int index = Convert.ToInt32(record.ihBrush);
			Brush brush = new Brush(record.lb);
			currentContext.AddObject(index, brush);
		}

		void CreateEllipse(EMRELLIPSE ellipseRecord) {
			XamlConverter.Ellipse(GdiHelper.GetRect(ellipseRecord.rclBox, currentContext), currentContext);
		}

		/// <summary>
		/// Pie and chord are mutually exclusive flags for ArcOrPieOrChord. Coinciding radials draw
		/// a full ellipse.
		/// </summary>
		void CreatePieOrCord(EMRARC arcRecord, bool isCord) {
			if (arcRecord.ptlStart.x == arcRecord.ptlEnd.x && arcRecord.ptlStart.y == arcRecord.ptlEnd.y)
				XamlConverter.Ellipse(GdiHelper.GetRect(arcRecord.rclBox, currentContext), currentContext);
			else
				XamlConverter.ArcOrPieOrChord(GdiHelper.GetRect(arcRecord.rclBox, currentContext), arcRecord.ptlStart, arcRecord.ptlEnd, !isCord, isCord, currentContext);
		}

		/// <summary>
		/// If the bitmap cannot be built, the brush slot stays empty, so a later select of that
		/// index changes nothing.
		/// </summary>
		void CreateMonoBrush(IntPtr lpEMFR, EMRCREATEMONOBRUSH record) {
			int brushIndex = Convert.ToInt32(record.ihBrush);
			Bitmap bmp;
			try {
				bmp = GetBitmap(record, lpEMFR);
			}
			catch (Exception) {
				bmp = null;
			}

			if (bmp != null) {

				BitmapSource bitmap = GdiHelper.ConvertToBitmapSource(bmp);
				if (null != EmbeddedImageDataList) EmbeddedImageDataList.Add(new EmbeddedImageData(bmp));
				Brush brush = new Brush(bitmap);
				currentContext.AddObject(brushIndex, brush);
			}
		}

		/// <summary>
		/// Mono brushes are always read with DIB_PAL_COLORS. When no compatible bitmap can be
		/// created, the result is null. FromHbitmap copies the pixels, so the HBITMAP can be
		/// deleted in finally.
		/// </summary>
		Bitmap GetBitmap(EMRCREATEMONOBRUSH record, IntPtr lpEMFR) {
			BITMAPINFOHEADER bi = (BITMAPINFOHEADER)Marshal.PtrToStructure(Utils.Offset(lpEMFR, (long)record.offBmi), typeof(BITMAPINFOHEADER));
			int height = bi.biHeight;
			if (height < 0) height = -height;
			int width = bi.biWidth;
			if (width < 0) width = -width;
			IntPtr hbmInternal = IntPtr.Zero;
			IntPtr hdc = IntPtr.Zero;
			try {
				hdc = User32Wrapper.GetDC(IntPtr.Zero);
				hbmInternal = GdiWrapper.CreateCompatibleBitmap(hdc, width, height);
				if (hbmInternal != IntPtr.Zero) {
					GdiWrapper.SetDIBits(hdc, hbmInternal, Convert.ToUInt32(0), Convert.ToUInt32(height), Utils.Offset(lpEMFR, (long)record.offBits), Utils.Offset(lpEMFR, (long)record.offBmi), DibColorTableType.DIB_PAL_COLORS);
					return Image.FromHbitmap(hbmInternal);
				}
				return null;
			}
			finally {
				if (hdc != IntPtr.Zero)
					User32Wrapper.ReleaseDC(IntPtr.Zero, hdc);
				if (hbmInternal != IntPtr.Zero)
					GdiWrapper.DeleteObject(hbmInternal);
			}
		}

		/// <summary>
		/// Builds the source DIB with the record's own colour-usage flag. The DC and HBITMAP are
		/// released even when conversion throws.
		/// </summary>
		Bitmap GetBitmap(EMRALPHABLEND alphaBlendRecord, IntPtr lpEMFR) {
			BITMAPINFOHEADER bi = (BITMAPINFOHEADER)Marshal.PtrToStructure(Utils.Offset(lpEMFR, (long)alphaBlendRecord.offBmiSrc), typeof(BITMAPINFOHEADER));
			int height = bi.biHeight;
			if (height < 0) height = -height;
			int width = bi.biWidth;
			if (width < 0) width = -width;
			IntPtr hbmInternal = IntPtr.Zero;
			IntPtr hdc = IntPtr.Zero;
			try {
				hdc = User32Wrapper.GetDC(IntPtr.Zero);
				hbmInternal = GdiWrapper.CreateCompatibleBitmap(hdc, width, height);
				GdiWrapper.SetDIBits(hdc, hbmInternal, Convert.ToUInt32(0), Convert.ToUInt32(height), Utils.Offset(lpEMFR, (long)alphaBlendRecord.offBitsSrc), Utils.Offset(lpEMFR, (long)alphaBlendRecord.offBmiSrc), (DibColorTableType)alphaBlendRecord.iUsageSrc);
				return Image.FromHbitmap(hbmInternal);
			}
			finally {
				if (hdc != IntPtr.Zero)
					User32Wrapper.ReleaseDC(IntPtr.Zero, hdc);
				if (hbmInternal != IntPtr.Zero)
					GdiWrapper.DeleteObject(hbmInternal);
			}
		}

		/// <summary>
		/// Returns null unless the raster code is SRCCOPY or SRCAND and both the header and the
		/// bits fit in the record. The header range uses whichever is larger, cbBmiSrc or the
		/// header size.
		/// </summary>
		Bitmap GetBitmap(EMRSTRETCHBLT stretchBltRecord, IntPtr lpEMFR) {
			if (stretchBltRecord.dwRop != (uint)RasterOperationCode.SRCCOPY && stretchBltRecord.dwRop != (uint)RasterOperationCode.SRCAND) return null;
			long recordSize = ((EMR)Marshal.PtrToStructure(lpEMFR, typeof(EMR))).nSize;
			if (!IsInRecord(recordSize, (long)stretchBltRecord.offBmiSrc, Math.Max((long)stretchBltRecord.cbBmiSrc, (long)Marshal.SizeOf(typeof(BITMAPINFOHEADER)))) ||
				!IsInRecord(recordSize, (long)stretchBltRecord.offBitsSrc, (long)stretchBltRecord.cbBitsSrc)) return null;
			BITMAPINFOHEADER bi = (BITMAPINFOHEADER)Marshal.PtrToStructure(Utils.Offset(lpEMFR, (long)stretchBltRecord.offBmiSrc), typeof(BITMAPINFOHEADER));
			int height = bi.biHeight;
			if (height < 0) height = -height;
			int width = bi.biWidth;
			if (width < 0) width = -width;
			IntPtr hbmInternal = IntPtr.Zero;
			IntPtr hdc = IntPtr.Zero;
			Bitmap bmp;
			try {
				hdc = User32Wrapper.GetDC(IntPtr.Zero);
				hbmInternal = GdiWrapper.CreateCompatibleBitmap(hdc, width, height);
				GdiWrapper.SetDIBits(hdc, hbmInternal, Convert.ToUInt32(0), Convert.ToUInt32(height), Utils.Offset(lpEMFR, (long)stretchBltRecord.offBitsSrc), Utils.Offset(lpEMFR, (long)stretchBltRecord.offBmiSrc), (DibColorTableType)stretchBltRecord.iUsageSrc);
				bmp = Image.FromHbitmap(hbmInternal);
			}
			finally {
				if (hdc != IntPtr.Zero)
					User32Wrapper.ReleaseDC(IntPtr.Zero, hdc);
				if (hbmInternal != IntPtr.Zero)
					GdiWrapper.DeleteObject(hbmInternal);
			}
			if (bmp != null) {
				// If the source rectangle differs from the destination, the bitmap is cropped to
				// the source rectangle. Example: xSrc 10, ySrc 0, cxSrc 50, cySrc 40 keeps columns
				// 10 to 59 and rows 0 to 39. The full bitmap is disposed after the crop.
				if (stretchBltRecord.xSrc != stretchBltRecord.xDest || stretchBltRecord.ySrc != stretchBltRecord.yDest || stretchBltRecord.cxSrc != stretchBltRecord.cxDest || stretchBltRecord.cySrc != stretchBltRecord.cyDest) {
					Bitmap newBmp = bmp.Clone(new Rectangle(stretchBltRecord.xSrc, stretchBltRecord.ySrc, stretchBltRecord.cxSrc,
						stretchBltRecord.cySrc), bmp.PixelFormat);
					bmp.Dispose();
					bmp = newBmp;
				}
			}
			return bmp;
		}

		Bitmap GetBitmap(EMRBITBLT bitBltRecord, IntPtr lpEMFR) {
			// A record with no bitmap header, or with a raster code other than SRCCOPY or SRCAND,
			// yields no bitmap.
			if (bitBltRecord.cbBmiSrc == 0 || (bitBltRecord.dwRop != (uint)RasterOperationCode.SRCCOPY && bitBltRecord.dwRop != (uint)RasterOperationCode.SRCAND)) return null;
			BITMAPINFOHEADER bi = (BITMAPINFOHEADER)Marshal.PtrToStructure(Utils.Offset(lpEMFR, (long)bitBltRecord.offBmiSrc), typeof(BITMAPINFOHEADER));
			int height = bi.biHeight;
			if (height < 0) height = -height;
			int width = bi.biWidth;
			if (width < 0) width = -width;
			IntPtr hbmInternal = IntPtr.Zero;
			IntPtr hdc = IntPtr.Zero;
			Bitmap bmp;
			try {
				hdc = User32Wrapper.GetDC(IntPtr.Zero);
				hbmInternal = GdiWrapper.CreateCompatibleBitmap(hdc, width, height);
				GdiWrapper.SetDIBits(hdc, hbmInternal, Convert.ToUInt32(0), Convert.ToUInt32(height), Utils.Offset(lpEMFR, (long)bitBltRecord.offBitsSrc), Utils.Offset(lpEMFR, (long)bitBltRecord.offBmiSrc), (DibColorTableType)bitBltRecord.iUsageSrc);
				bmp = Image.FromHbitmap(hbmInternal);
			}
			finally {
				if (hdc != IntPtr.Zero)
					User32Wrapper.ReleaseDC(IntPtr.Zero, hdc);
				if (hbmInternal != IntPtr.Zero)
					GdiWrapper.DeleteObject(hbmInternal);
			}
			return bmp;
		}

		/// <summary>
		/// The corner size is passed as the rectangle's corner radii in logical units, while the
		/// box is converted through the context.
		/// </summary>
		void CreateRoundRectangle(EMRROUNDRECT roundRectangle) {
			XamlConverter.Rectangle(GdiHelper.GetRect(roundRectangle.rclBox, currentContext), roundRectangle.szlCorner.cx, roundRectangle.szlCorner.cy, currentContext);
		}

		/// <summary>
		/// A negative iRelative pops that many saved states, but never the bottom context. Example:
		/// four contexts and iRelative -2 leave two. Zero or positive values pop nothing. Any
		/// active clip ends first, because clipping belongs to the discarded state.
		/// </summary>
		void RestoreDC(EMRRESTOREDC restoreDC) {
			int count = -restoreDC.iRelative;
			if (XamlConverter.IsInClipping)
				XamlConverter.EndClipping();
			for (int i = 0; i < count && contexts.Count > 1; i++)
				contexts.Pop();
			currentContext = contexts.Peek();
		}

		/// <summary>
		/// The clone becomes current, so later changes affect only the saved copy and RestoreDC
		/// returns to the earlier state.
		/// </summary>
		void SaveDc() {
			Context newContext = (Context)currentContext.Clone();
			contexts.Push(newContext);
			currentContext = newContext;
		}

		/// <summary>
		/// Each fixed mode sets the window to the screen size in that mode's units and the viewport
		/// to the pixel size. The negative viewport height makes y grow upward.
		/// </summary>
		void SetMapMode(EMRSETMAPMODE mapModeRecord) {
			Size window = new Size(), viewPort = new Size();
			EnsureDeviceSize();
			switch (mapModeRecord.iMapMode) {
				case (int)MapModes.MM_TEXT: {
						window.Width = 1;
						window.Height = 1;
						viewPort.Width = 1;
						viewPort.Height = 1;
					}
					break;

				// LOMETRIC units are 0.1 mm. Example: a 320 mm wide screen with 1920 pixels gives
				// a window of 3200 over a viewport of 1920.
				case (int)MapModes.MM_LOMETRIC: {
						window.Width = screenWidthMM * 10;
						window.Height = screenHeightMM * 10;
						viewPort.Width = screenWidthPix;
						viewPort.Height = -screenHeightPix;
					}
					break;

				case (int)MapModes.MM_HIMETRIC: {
						window.Width = screenWidthMM * 100;
						window.Height = screenHeightMM * 100;
						viewPort.Width = screenWidthPix;
						viewPort.Height = -screenHeightPix;
					}
					break;

				// The English modes convert millimetres to inch fractions. Example: 254 mm is 1000
				// LOENGLISH units, 10000 HIENGLISH units or 14400 twips.
				case (int)MapModes.MM_LOENGLISH: {
						window.Width = 1000 * screenWidthMM / 254;
						window.Height = 1000 * screenHeightMM / 254;
						viewPort.Width = screenWidthPix;
						viewPort.Height = -screenHeightPix;
					}
					break;

				case (int)MapModes.MM_HIENGLISH: {
						window.Width = 10000 * screenWidthMM / 254;
						window.Height = 10000 * screenHeightMM / 254;
						viewPort.Width = screenWidthPix;
						viewPort.Height = -screenHeightPix;
					}
					break;

				case (int)MapModes.MM_TWIPS: {
						window.Width = 14400 * screenWidthMM / 254;
						window.Height = 14400 * screenHeightMM / 254;
						viewPort.Width = screenWidthPix;
						viewPort.Height = -screenHeightPix;
					}
					break;

				// Scalable modes start at 1:1 and rely on later extent records. Isotropic mode
				// equalises the scales when the viewport extent arrives.
				case (int)MapModes.MM_ISOTROPIC:
				case (int)MapModes.MM_ANISOTROPIC:
					{
						window.Width = 1;
						window.Height = 1;
						viewPort.Width = 1;
						viewPort.Height = 1;
					}
					break;
			}
			// The extents are written before MapMode changes, and ComputeScaleFactors runs last,
			// so the new mode's scaling applies immediately.
			currentContext.WindowExtentX = window.Width;
			currentContext.WindowExtentY = window.Height;
			currentContext.ViewPortExtentX = viewPort.Width;
			currentContext.ViewPortExtentY = viewPort.Height;
			currentContext.MapMode = mapModeRecord.iMapMode;
			currentContext.ComputeScaleFactors();
		}

		void SetRop2(EMRSETROP2 setrop2) {
		}

		/// <summary>
		/// The clip rectangle is converted from logical coordinates through the context before it
		/// is started.
		/// </summary>
		void StartClipRect(EMREXCLUDECLIPRECT clipRect, bool isInLogicalUnit) {
			Rect newClipRect = GdiHelper.GetRect(clipRect.rclClip, currentContext);
			StartClipRect(newClipRect, isInLogicalUnit);
		}

		void StartClipRect(Rect newClipRect, bool isInLogicalUnit) {
			XamlConverter.StartClippingRect(currentContext, newClipRect, isInLogicalUnit);
		}

		/// <summary>
		/// The converter draws from the old current position. Only then is the position moved to
		/// the line's end, so consecutive LineTo records chain.
		/// </summary>
		void LineTo(EMRMOVETOEX eMRMOVETOEX) {
			XamlConverter.LineTo(new POINT(eMRMOVETOEX.ptl), currentContext);
			currentContext.MoveTo(eMRMOVETOEX.ptl.x, eMRMOVETOEX.ptl.y);
		}

		void CreateWorldTransform(EMRMODIFYWORLDTRANSFORM record, IntPtr lpEMFR) {
			currentContext.WorldTransform = record.xform;
		}

		/// <summary>
		/// SETXFORM replaces the transform and IDENTITY resets it. With WPF matrices applied to row
		/// vectors, LEFTMULTIPLY applies the record's matrix before the current one and
		/// RIGHTMULTIPLY applies it after. Other modes leave the transform unchanged.
		/// </summary>
		void ModifyWorldTransform(EMRMODIFYWORLDTRANSFORM record, IntPtr lpEMFR) {
			if ((int)record.iMode == (int)WorldTransformModes.MWT_SETXFORM) {
				currentContext.WorldTransform = record.xform;
				return;
			}
			if ((int)record.iMode == (int)WorldTransformModes.MWT_IDENTITY) {
				currentContext.WorldTransform = GdiHelper.ConvertFromWpfMatrix(System.Windows.Media.Matrix.Identity);
				return;
			}
			System.Windows.Media.Matrix matrix1 = GdiHelper.ConvertToWpfMatrix(currentContext.WorldTransform);
			System.Windows.Media.Matrix matrix2 = GdiHelper.ConvertToWpfMatrix(record.xform);
			if ((int)record.iMode == (int)WorldTransformModes.MWT_LEFTMULTIPLY)
				currentContext.WorldTransform = GdiHelper.ConvertFromWpfMatrix(matrix2 * matrix1);
			else if ((int)record.iMode == (int)WorldTransformModes.MWT_RIGHTMULTIPLY)
				currentContext.WorldTransform = GdiHelper.ConvertFromWpfMatrix(matrix1 * matrix2);

		}
	}
}
