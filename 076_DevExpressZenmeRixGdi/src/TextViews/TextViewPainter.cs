/*
 * Paints a GDI text view by merging queued invalid regions into one clip region, then raising
 * paint events and rendering named layers back to front: background, editor and language elements,
 * outlining, foreground, then margins. A separate clip-region validation pass lets event handlers
 * and layers adjust the region before painting. Counters for painting and validation reject nested
 * requests, and a lock count defers the repaint until the outermost Unlock. The Graphics and
 * device context are created lazily from the window handle and released by InvalidateData, which
 * both Dispose and Unlock call.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Win32;
using RECT = DevExpress.CodeRush.Win32.Structs.RECT;

namespace DevExpress.ZenmeRix.Gdi.TextViews {
	using DevExpress.CodeRush.Core;

	using CodeRush = DevExpress.CodeRush.Core.CodeRush;
	using Log = DevExpress.CodeRush.Diagnostics.TextViews.Log;
	using EditorPaintEventArgs = DevExpress.CodeRush.Core.EditorPaintEventArgs;
	using EditorValidateClipRegionEventArgs = DevExpress.CodeRush.Core.EditorValidateClipRegionEventArgs;
	using EventNexus = DevExpress.CodeRush.Core.EventNexus;
	using NodeIterationEventArgs = DevExpress.CodeRush.Core.NodeIterationEventArgs;
	using EditorPaintLanguageElementEventArgs = DevExpress.CodeRush.Core.EditorPaintLanguageElementEventArgs;
	using EditorValidateLanguageElementClipRegionEventArgs = DevExpress.CodeRush.Core.EditorValidateLanguageElementClipRegionEventArgs;

	internal class TextViewPainter : TextViewObject {
		/// <summary>
		/// Nesting depth of Lock calls; Unlock only invalidates and repaints once this is back at
		/// zero.
		/// </summary>
		int _LockCount;
		/// <summary>
		/// Window device context taken lazily by the HDC property and released in InvalidateData;
		/// empty while none is held.
		/// </summary>
		HDC _HDC;
		/// <summary>
		/// This and the count below are reentrancy counters; nonzero means a paint or validation
		/// pass is running, and DoPaint and DoValidateClipRegion bail out.
		/// </summary>
		int _PaintCount;
		int _ValidateClipRegionCount;
		Graphics _Graphics;
		/// <summary>
		/// Regions queued by DoPaint; they pile up across calls skipped by its guards and are
		/// merged and disposed on the next pass that runs.
		/// </summary>
		ArrayList _PaintingRgns;
		/// <summary>
		/// GDI compatibility switches that gate the paint and validation events; reloaded when that
		/// options page changes.
		/// </summary>
		PaintingEventsSettings _PaintingSettings;
		GdiLayerManager _LayerManager;
		internal TextViewPainter(TextView view)
			: base(view) {
			InitPreDefinedLayers(view);
			_PaintingSettings = new PaintingEventsSettings();
			_PaintingSettings.LoadSettings();
			// The event is static, so the handler is removed in Dispose; otherwise the event would
			// keep this painter reachable.
			EventNexus.OptionsChanged += ehOptionsChanged;
		}
		void UpdatePaintingSettings() {
			_PaintingSettings.LoadSettings();
		}
		private void ehOptionsChanged(OptionsChangedEventArgs ea) {
			if (ea == null)
				return;
			// Only a change on the GDI compatibility page reloads the settings; other pages are
			// ignored.
			if (ea.OptionsPages.Contains("Editor\\Painting\\GDI Compatibility"))
				UpdatePaintingSettings();
		}

		/// <summary>
		/// Built-in layers that the Paint methods render by the names passed to PaintAdornments;
		/// margin layers are added later through the margins engine.
		/// </summary>
		void InitPreDefinedLayers(TextView view) {
			_LayerManager = new GdiLayerManager();
			_LayerManager.RegisterLayer(new GdiBackgroundLayer(view));
			_LayerManager.RegisterLayer(new GdiEditorLayer(view));
			_LayerManager.RegisterLayer(new GdiEditorOutlining(view));
			_LayerManager.RegisterLayer(new GdiForegroundLayer(view));
			_LayerManager.RegisterLayer(new GdiRightBottomCornerLayer(view));
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				InvalidateData();
				if (_LayerManager != null)
					_LayerManager.Close();
				_LayerManager = null;
				_PaintingSettings = null;
				EventNexus.OptionsChanged -= ehOptionsChanged;
			}
			base.Dispose(disposing);
		}
		protected GdiTextView GdiTextView { get { return TextView as GdiTextView; } }
		/// <summary>
		/// Receives the EditorPaintLanguageElementEventArgs passed to IterateNodesInView; if the
		/// paint args are null, the whole iteration stops after logging.
		/// </summary>
		private void ehPaintNode(NodeIterationEventArgs e) {
			EditorPaintLanguageElementEventArgs pe = (EditorPaintLanguageElementEventArgs)e;
			LanguageElement element = pe.LanguageElement;
			EditorPaintEventArgs ee = pe.PaintArgs;
			if (ee == null) {
				Log.SendStackTrace(ImageTypeClass.Error, "EditorPaintEventArgs became null while iterating all nodes in view.");
				e.StopIteration = true;
				return;
			}
			if (!ee.ElementIsVisible(element))
				return;

			// Comments and XML doc elements get their own events and return early, so they never
			// also raise the general language element event.
			switch (element.ElementType) {
				case LanguageElementType.Comment:
					EventNexus.OnEditorPaintComment(pe);
					return;
				case LanguageElementType.XmlDocComment:
				case LanguageElementType.XmlDocSummary:
				case LanguageElementType.XmlDocFile:
				case LanguageElementType.XmlDocMethodGroup:
					EventNexus.OnEditorPaintXmlDocComment(pe);
					return;
			}
			EventNexus.OnEditorPaintLanguageElement(pe);
		}
		/// <summary>
		/// Mirrors ehPaintNode for the validation pass: null args stop the iteration, and invisible
		/// elements are skipped.
		/// </summary>
		private void ehValidateNode(NodeIterationEventArgs e) {
			EditorValidateLanguageElementClipRegionEventArgs ve = (EditorValidateLanguageElementClipRegionEventArgs)e;
			LanguageElement element = ve.LanguageElement;
			EditorValidateClipRegionEventArgs vee = ve.ValidateClipRegionArgs;
			if (vee == null) {
				Log.SendStackTrace(ImageTypeClass.Error, "EditorValidateClipRegionEventArgs became null while iterating all nodes in view.");
				e.StopIteration = true;
				return;
			}
			if (!vee.ElementIsVisible(element))
				return;
			EventNexus.OnEditorValidateLanguageElementClipRegion(ve);
		}

		/// <summary>
		/// Gives the managed Graphics and the raw DC the same clip so GDI+ and native drawing
		/// agree; SelectClipRgn keeps a copy, so the region handle can be deleted at once.
		/// </summary>
		private void SetClipRect(RECT rect) {
			if (_Graphics != null)
				_Graphics.SetClip((Rectangle)rect);
			if (!_HDC.IsEmpty) {
				HRGN rgn = NativeMethods.CreateRectRgn(rect);
				try {
					NativeMethods.SelectClipRgn(_HDC, rgn);
				} finally {
					NativeMethods.DeleteObject(rgn);
				}
			}
		}

		/// <summary>
		/// Leaves _Graphics null when there is no window handle or no DC, so the Graphics property
		/// can return null. The first clip is the client rectangle grown by the gutter width,
		/// unlike SetFullClipRegion, which uses the bare client rectangle.
		/// </summary>
		private void CalcGraphics() {
			if (_Graphics != null)
				return;
			if (GdiTextView.Handle == IntPtr.Zero)
				return;
			if (HDC.IsEmpty)
				return;
			_Graphics = Graphics.FromHwnd(GdiTextView.Handle);

			RECT r = NativeMethods.GetClientRect(GdiTextView);
			r.Inflate(GdiTextView.GutterRect.Width, 0, 0, 0);
			SetClipRect(r);
		}

		/// <summary>
		/// Interlocked keeps the counters consistent if begin and end calls come from different
		/// threads.
		/// </summary>
		void BeginValidateClipRegion() {
			System.Threading.Interlocked.Increment(ref _ValidateClipRegionCount);
		}

		void EndValidateClipRegion() {
			System.Threading.Interlocked.Decrement(ref _ValidateClipRegionCount);
		}

		void BeginPaint() {
			System.Threading.Interlocked.Increment(ref _PaintCount);
		}

		void EndPaint() {
			System.Threading.Interlocked.Decrement(ref _PaintCount);
		}

		internal void SetFullClipRegion() {
			RECT r = NativeMethods.GetClientRect(GdiTextView);
			SetClipRect(r);
		}

		/// <summary>
		/// A nested call during validation returns at once. Event handlers run first, then layers
		/// adjust the args, and ValidateAllAreas runs last.
		/// </summary>
		internal void DoValidateClipRegion(HRGN rgn) {
			if (IsValidatingClipRegion)
				return;
			Rectangle gutterRect = ((IGdiTextView)(TextView)).GutterRect;
			BeginValidateClipRegion();
			try {
				EditorValidateClipRegionEventArgs ea = new EditorValidateClipRegionEventArgs(TextView, rgn);
				OnEditorValidateClipRegion(ea);
				_LayerManager.ValidateClipRegion(ea);
				ea.ValidateAllAreas();
			} finally {
				EndValidateClipRegion();
			}
		}
		internal void DoPaint(HRGN rgn) {
			if (TextDocument == null)
				return;
			// The region is queued before the guards, so an invalidation that arrives during a
			// paint, a validation, a text expansion, an undo or a line map change is kept and
			// painted on the next pass.
			PaintingRgns.Add(Region.FromHrgn(rgn));
			if (IsPainting || IsValidatingClipRegion)
				return;
			if (CodeRush.TextExpansions.IsExpanding || CodeRush.UndoStack.IsUndoing)
				return;
			if (TextView.Lines.LineMapChanging)
				return;

			BeginPaint();
			try {
				RectangleF updateRect = RectangleF.Empty;
				// Merges every queued region into one and disposes each, then clears the queue so
				// none is painted twice.
				using (Region rgn2 = new Region()) {
					rgn2.MakeEmpty();
					foreach (Region region in PaintingRgns) {
						rgn2.Union(region);
						region.Dispose();
					}
					PaintingRgns.Clear();
					RectangleF unpaintedRect = RectangleF.Empty;
					int scrollDelta = GdiTextView.LastVertPixelsScrolled;
					// Example: with Height 600, LineHeight 16 and scrollDelta 16, the band from
					// y=16 to y=584 is excluded from the repaint.
					if (scrollDelta > 0 && CodeRush.TextViews.ExecutingEditLineDown && CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.AppIDe9x)) {
						// When moving lines up or down, these values are 1 line offset in one direction.
						unpaintedRect = new Rectangle(0, TextView.LineHeight, TextView.Width, TextView.Height - scrollDelta - TextView.LineHeight);
					}

					rgn2.Exclude(unpaintedRect);
					rgn2.Exclude(GdiTextView.GutterRect);
					updateRect = rgn2.GetBounds(Graphics);
					// Same example: the update rectangle is forced to Y=568 and Height=32, and the
					// flag is reset so this adjustment applies only once.
					if (scrollDelta > 0 && CodeRush.TextViews.ExecutingEditLineDown && CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.AppIDe9x)) {
						// Fixup for painted rectangle when moving line down.
						int rectHeight = scrollDelta + TextView.LineHeight;
						updateRect.Y = TextView.Height - rectHeight;
						updateRect.Height = rectHeight;

						CodeRush.TextViews.ExecutingEditLineDown = false;
					}
					// The region handle from GetHrgn belongs to the caller, so it is deleted right
					// after being selected into the DC.
					Graphics.SetClip(rgn2, CombineMode.Replace);
					HRGN newRgn = (HRGN)rgn2.GetHrgn(Graphics);
					try {
						NativeMethods.SelectClipRgn(HDC, newRgn);
					} finally {
						NativeMethods.DeleteObject(newRgn);
					}
				}
				// Turns the pixel bounds into a source range so handlers can limit work to the
				// affected lines.
				SourceRange updateRange = GdiTextView.GetRangeFromRectangle(updateRect);
				GdiTextView._TileCollection.Clear();

				// The caret is hidden while handlers draw and is restored in finally even if one
				// throws.
				NativeMethods.HideCaret(GdiTextView);
				try {
					OnEditorPaint(new EditorPaintEventArgs(TextView, updateRange, updateRect));
				} finally {
					NativeMethods.ShowCaret(GdiTextView);
				}
			} catch (Exception ex) {
				Log.SendException("There was a problem painting this view.", ex);
			} finally {
				EndPaint();
			}
		}

		/// <summary>
		/// Drops the cached Graphics and DC so the next access rebuilds them; a second call finds
		/// both empty and does nothing.
		/// </summary>
		internal void InvalidateData() {
			if (_Graphics != null) {
				_Graphics.Dispose();
				_Graphics = null;
			}
			if (!_HDC.IsEmpty) {
				NativeMethods.ReleaseDC((HWND)GdiTextView.Handle, _HDC);
				_HDC = (HDC)IntPtr.Zero;
			}
		}

		/// <summary>
		/// A layer that throws is logged and skipped, so the remaining layers and steps still
		/// paint.
		/// </summary>
		void PaintAdornments(string mainLayer, EditorPaintEventArgs e) {
			try {
				_LayerManager.Render(mainLayer, e);
			} catch (Exception ex) {
				Log.SendException(ex);
			}
		}

		/// <summary>
		/// The call order sets the z-order: each step draws over the previous ones, so margins end
		/// up on top.
		/// </summary>
		void OnEditorPaint(EditorPaintEventArgs e) {
			PaintBackground(e);
			PaintEditor(e);
			PaintForeground(e);
			PaintMargins(e);
		}

		void PaintMargins(EditorPaintEventArgs e) {
			PaintAdornments("CR_TopMargin", e);
			PaintAdornments("CR_BottomMargin", e);
			PaintAdornments("CR_LeftMargin", e);
			PaintAdornments("CR_RightMargin", e);
			PaintAdornments("CR_RightBottomCorner", e);
		}
		private void PaintForeground(EditorPaintEventArgs e) {
			if (_PaintingSettings.EnableEditorPaintForeground)
				EventNexus.OnEditorPaintForeground(e);
			PaintAdornments("CR_EditorForeground", e);
		}
		void PaintEditor(EditorPaintEventArgs e) {
			EventNexus.OnEditorPaint(e);

			// The language element and string events depend on the setting, but the CR_Editor and
			// CR_Outlining layers always render.
			if (_PaintingSettings.EnableEditorPaintLanguageElement) {
				OnEditorPaintLanguageElement(e);
				OnEditorPaintString(e);
			}
			PaintAdornments("CR_Editor", e);
			PaintAdornments("CR_Outlining", e);
		}
		void PaintBackground(EditorPaintEventArgs e) {
			if (_PaintingSettings.EnableEditorPaintBackground)
				EventNexus.OnEditorPaintBackground(e);
			PaintAdornments("CR_EditorBackground", e);
		}

		private void OnEditorPaintLanguageElement(EditorPaintEventArgs e) {
			CodeRush.Source.IterateNodesInView(e, new NodeIterationEventHandler(ehPaintNode), new EditorPaintLanguageElementEventArgs(e));
		}
		private void OnEditorPaintString(EditorPaintEventArgs e) {
			if (!(e.FileNode is ITextStrings))
				return;
			TextStringCollection textStrings = ((ITextStrings)e.FileNode).TextStrings;
			EditorPaintLanguageElementEventArgs ea = new EditorPaintLanguageElementEventArgs(e);
			for (int i = 0; i < textStrings.Count; i++) {
				TextString ts = (TextString)textStrings[i];
				SourceRange tsRange = ts.Range;
				if (e.LineIsVisible(tsRange.Start.Line) || tsRange.Start.Line != tsRange.End.Line && e.LineIsVisible(tsRange.End.Line)) {
					ea.SetLanguageElement(ts);
					EventNexus.OnEditorPaintString(ea);
				}
			}
		}
		private void OnEditorValidateLanguageElementClipRegion(EditorValidateClipRegionEventArgs e) {
			CodeRush.Source.IterateNodesInView(e, new NodeIterationEventHandler(ehValidateNode), new EditorValidateLanguageElementClipRegionEventArgs(e));
		}
		/// <summary>
		/// Each phase has its own try/catch, so a failing general handler does not stop the
		/// per-element pass. That pass walks the nodes only when the setting is enabled and a
		/// handler is attached.
		/// </summary>
		private void OnEditorValidateClipRegion(EditorValidateClipRegionEventArgs e) {
			try {
				EventNexus.OnEditorValidateClipRegion(e);
			} catch (Exception ex) {
				Log.SendException("Exception in call to EventNexus.OnEditorValidateClipRegion(e) from TextViewPainter.OnEditorValidateClipRegion", ex);
			}

			if (_PaintingSettings.EnableEditorPaintLanguageElement && EventNexus.EditorValidateLanguageElementClipRegionHasHandler) {
				try {
					OnEditorValidateLanguageElementClipRegion(e);
				} catch (Exception ex) {
					Log.SendException("Exception in call to OnEditorValidateLanguageElementClipRegion(e) from TextViewPainter.OnEditorValidateClipRegion", ex);
				}
			}
		}

		/// <summary>
		/// Created on first access, so DoPaint can queue regions at any time.
		/// </summary>
		internal ArrayList PaintingRgns {
			get {
				if (_PaintingRgns == null)
					_PaintingRgns = new ArrayList();
				return _PaintingRgns;
			}
		}
		public void Lock() {
			_LockCount++;
		}
		/// <summary>
		/// The non-short-circuit &amp; evaluates both sides; Unlock(false) that reaches zero leaves
		/// the cached data and the window untouched.
		/// </summary>
		public void Unlock(bool invalidate) {
			_LockCount--;
			if (_LockCount == 0 & invalidate) {
				InvalidateData();
				Repaint();
			}
		}
		/// <summary>
		/// Passes only the Invalidate flag, which marks the window for a later paint instead of
		/// drawing now; does nothing without a handle.
		/// </summary>
		public void Repaint() {
			if (GdiTextView.Handle == IntPtr.Zero)
				return;
			RedrawWindowFlags flags = RedrawWindowFlags.Invalidate;
			NativeMethods.RedrawWindow(GdiTextView, flags);
		}
		public Graphics Graphics {
			get {
				if (_Graphics == null)
					CalcGraphics();
				return _Graphics;
			}
		}
		/// <summary>
		/// GetDC needs a matching ReleaseDC, which InvalidateData performs before clearing the
		/// cached handle.
		/// </summary>
		public HDC HDC {
			get {
				if (_HDC == IntPtr.Zero && GdiTextView.Handle != IntPtr.Zero)
					_HDC = NativeMethods.GetDC((HWND)GdiTextView.Handle);
				return _HDC;
			}
		}
		public bool IsPainting { get { return _PaintCount > 0; } }
		public bool IsValidatingClipRegion { get { return _ValidateClipRegionCount > 0; } }
		public bool Locked { get { return _LockCount > 0; } }
		internal GdiLayerManager LayerManager { get { return _LayerManager; } }
	}
}
