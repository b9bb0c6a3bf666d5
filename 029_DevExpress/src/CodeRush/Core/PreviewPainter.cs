/*
 * Collects preview items and code preview windows and shows or hides them together in a text view.
 * Items are drawn two ways: ShowPreview turns each into an adornment added to one group attached
 * to the view, and while any items exist a handler on EventNexus.EditorPaintForeground also paints
 * each item's GDI painter. Change previews are built from a range and replacement text as a code
 * window, an insert symbol and a strikethrough. Items and windows are hidden separately:
 * HidePreviewItems clears adornments and items, while HidePreviewWindows, also called by Dispose,
 * hides the windows and removes the paint handler.
 */
using System;
using DevExpress.ZenmeRix;
using System.Drawing;
using System.Collections.Generic;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Constants;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using System.Collections.Specialized;
using DevExpress.Refactor.Core;


namespace DevExpress.CodeRush.Core
{
	public class PreviewPainter : IDisposable
	{
		public PreviewPainter()
		{
			_PreviewAdornments = new SimpleViewAdornmentGroup();
			_PreviewItems = new List<PreviewItem>();
			_PreviewWindows = new List<ICodePreviewWindow>();
		}

		/// <summary>
		/// Calls the default constructor first so the lists exist before the given items and
		/// windows are copied in.
		/// </summary>
		public PreviewPainter(IEnumerable<PreviewItem> previewItems, IEnumerable<ICodePreviewWindow> previewWindows)
			: this()
		{
			_PreviewItems.AddRange(previewItems);
			_PreviewWindows.AddRange(previewWindows);
		}

		private SimpleViewAdornmentGroup _PreviewAdornments;
		private List<PreviewItem> _PreviewItems;
		private List<ICodePreviewWindow> _PreviewWindows;
		/// <summary>
		/// True while EditorPaintForeground is subscribed; guards against subscribing twice and
		/// lets unhooking happen only once.
		/// </summary>
		private bool _HandlingEditorForegroundPaint;

		private void ShowPreviewAdornments(TextView view)
		{
			if (_PreviewAdornments == null)
				return;
			_PreviewAdornments.Add(view);
		}

		private void ClearPreviewAdornments()
		{
			if (_PreviewAdornments == null)
				return;
			_PreviewAdornments.Clear();
		}

		/// <summary>
		/// Asks the view to repaint the area of every item so added or removed drawings appear at
		/// once. Each rectangle grows by two space widths on the left and right and one line height
		/// above and below; with SpaceWidth 7 and LineHeight 16 a rectangle becomes 28 pixels wider
		/// and 32 taller, covering arrows drawn past the range. Views that are not IGdiTextView are
		/// skipped.
		/// </summary>
		private void GdiInvalidatePreviews(TextView textView)
		{
			if (_PreviewItems == null || _PreviewItems.Count == 0 || textView == null)
				return;
			IGdiTextView gdiTextView = textView as IGdiTextView;
			if (gdiTextView == null)
				return;
			int inflateX = textView.SpaceWidth * 2;
			int inflateY = textView.LineHeight;
			foreach (PreviewItem item in _PreviewItems)
			{
				SourceRange range = item.Range;
				Rectangle rect = gdiTextView.GetRectangleFromRange(range);
				rect.Inflate(inflateX, inflateY);
				gdiTextView.Invalidate(rect);
			}
		}

		/// <summary>
		/// Subscribes only when there are items to paint; the flag keeps repeated ShowPreview or
		/// ShowPreviewWindows calls from adding the handler more than once.
		/// </summary>
		private void HookEditorPaintForegroundIfNeeded()
		{
			if (!_HandlingEditorForegroundPaint && _PreviewItems.Count > 0)
			{
				_HandlingEditorForegroundPaint = true;
				EventNexus.EditorPaintForeground += EventNexus_EditorPaintForeground;
			}
		}

		private void AddPreviewAdornment(ITextViewAdornment preview)
		{
			if (_PreviewAdornments == null)
				return;
			_PreviewAdornments.AddPreview(preview);
		}

		/// <summary>
		/// Adds one new adornment per item to the group on each call; items returning null are
		/// skipped.
		/// </summary>
		private void CreatePreviewAdornments()
		{
			if (_PreviewItems == null || _PreviewItems.Count == 0)
				return;
			foreach (PreviewItem item in _PreviewItems)
			{
				ITextViewAdornment preview = item.CreatePreviewAdornment();
				if (preview != null)
					AddPreviewAdornment(preview);
			}
		}

		/// <summary>
		/// Gives every window the ranges of items visible in the view so it can move clear of them.
		/// </summary>
		private void CorrectPreviewWindowPositions(TextView view)
		{
			IEnumerable<SourceRange> ranges = GetPreviewRanges(view);
			foreach (ICodePreviewWindow previewWindow in _PreviewWindows)
				if (previewWindow != null)
					previewWindow.CorrectLocation(ranges);
		}

		/// <summary>
		/// Compares the document text in the range with the new text; replacing "foo" with "foo"
		/// returns true and no preview is added. Without a view or document nothing can be
		/// compared, so the change counts as real.
		/// </summary>
		private bool ChangeMakesNothing(TextView view, SourceRange range, string newExpansion)
		{
			if (view == null || view.TextDocument == null)
				return false;
			if (range.IsEmpty && string.IsNullOrEmpty(newExpansion))
				return false;
			if (range.IsEmpty)
				return true;
			string oldExpansion = view.TextDocument.GetText(range);
			return oldExpansion == newExpansion;
		}

		internal void Add(ICodePreviewWindow window)
		{
			if (window != null)
				_PreviewWindows.Add(window);
		}

		internal void Add(PreviewItem previewItem)
		{
			if (previewItem != null)
				_PreviewItems.Add(previewItem);
		}

		/// <summary>
		/// Builds two parallel lists in which index i of the ranges matches index i of the
		/// expansions; changes whose range is empty are left out of both. A null or empty input
		/// returns null ranges and null expansions.
		/// </summary>
		protected virtual SourceRangeCollection GetPreviewRanges(FileChangeCollection changes, out StringCollection expansions)
		{
			expansions = null;
			if (changes == null || changes.Count == 0)
				return null;
			expansions = new StringCollection();
			SourceRangeCollection result = new SourceRangeCollection((TextDocument)null);
			for (int i = 0; i < changes.Count; ++i)
			{
				string newExpansion;
				var range = GetPreviewRange(changes[i], out newExpansion);
				if (!range.IsEmpty)
				{
					result.Add(range);
					expansions.Add(newExpansion);
				}
			}
			return result;
		}

		/// <summary>
		/// Trims spaces, commas, CR and LF from both ends, so "\r\n  x = 1,\r\n" becomes "x = 1". A
		/// null change gives an empty range and empty text.
		/// </summary>
		protected virtual SourceRange GetPreviewRange(FileChange change, out string expansion)
		{
			expansion = string.Empty;
			if (change == null)
				return SourceRange.Empty;
			expansion = change.Text;
			expansion = expansion.TrimStart(' ', ',', '\r', '\n');
			expansion = expansion.TrimEnd(' ', ',', '\r', '\n');

			return change.Range;
		}

		protected void UnHookEditorForegroundPaint()
		{
			if (_HandlingEditorForegroundPaint)
			{
				_HandlingEditorForegroundPaint = false;
				EventNexus.EditorPaintForeground -= EventNexus_EditorPaintForeground;
			}
		}

		protected virtual void HidePreviewWindowsInternal(bool clear)
		{
			foreach (ICodePreviewWindow previewWindow in _PreviewWindows)
				if (previewWindow != null)
					previewWindow.HidePreview();
		}

		/// <summary>
		/// Disposing hides and clears the windows and unhooks painting; item adornments stay until
		/// HidePreviewItems.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
				HidePreviewWindows();
		}

		protected IEnumerable<ICodePreviewWindow> PreviewWindows
		{
			get
			{
				if (_PreviewWindows != null && _PreviewWindows.Count > 0)
					foreach (ICodePreviewWindow previewWindow in _PreviewWindows)
						yield return previewWindow;
			}
		}

		/// <summary>
		/// Order matters: windows are positioned against the current items before adornments are
		/// built and attached, and invalidation comes last so the next repaint shows everything.
		/// </summary>
		public void ShowPreview(TextView textView)
		{
			if (textView == null)
				return;
			HookEditorPaintForegroundIfNeeded();
			CorrectPreviewWindowPositions(textView);
			CreatePreviewAdornments();
			ShowPreviewAdornments(textView);
			GdiInvalidatePreviews(textView);
		}

		/// <summary>
		/// Invalidation must run before the list is cleared, because it reads the item ranges;
		/// clearing first would leave the old drawings on screen. The paint handler stays
		/// subscribed here.
		/// </summary>
		public void HidePreviewItems(TextView textView)
		{
			ClearPreviewAdornments();
			if (_PreviewItems != null)
			{
				GdiInvalidatePreviews(textView);
				_PreviewItems.Clear();
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}

		public void HidePreviewWindows()
		{
			HidePreviewWindows(true);
		}

		/// <summary>
		/// With clear false the windows are hidden but kept, so ShowPreviewWindows can show them
		/// again.
		/// </summary>
		public void HidePreviewWindows(bool clear)
		{
			if (_PreviewWindows == null)
				return;
			HidePreviewWindowsInternal(clear);
			if (clear)
				_PreviewWindows.Clear();
			UnHookEditorForegroundPaint();
		}

		public void ShowPreviewWindows()
		{
			if (_PreviewWindows == null)
				return;
			foreach (ICodePreviewWindow previewWindow in _PreviewWindows)
				if (previewWindow != null)
					previewWindow.ShowPreview();
			HookEditorPaintForegroundIfNeeded();
		}

		public void AddPreviewForChange(FileChange change)
		{
			AddPreviewForChange(null, change);
		}

		public void AddPreviewForChange(TextView view, FileChange change)
		{
			if (change == null)
				return;
			string expansion;
			SourceRange range = GetPreviewRange(change, out expansion);
			AddPreviewForChange(view, range, expansion);
		}

		public void AddPreviewForChanges(FileChangeCollection changes)
		{
			AddPreviewForChanges(null, changes);
		}

		/// <summary>
		/// Min guards against an override returning lists of different lengths; each pair is
		/// previewed at its logical range.
		/// </summary>
		public void AddPreviewForChanges(TextView view, FileChangeCollection changes)
		{
			if (changes == null || changes.Count == 0)
				return;
			StringCollection newExpansions;
			SourceRangeCollection ranges = GetPreviewRanges(changes, out newExpansions);
			if (ranges == null || ranges.Count == 0 || newExpansions == null || newExpansions.Count == 0)
				return;
			int count = Math.Min(ranges.Count, newExpansions.Count);
			for (int i = 0; i < count; ++i)
			{
				string expansion = newExpansions[i];
				SourceRange range = ranges[i].LogicalRange;
				AddPreviewForChange(view, range, expansion);
			}
		}

		public void AddPreviewForChange(SourceRange range, string newExpansion)
		{
			AddPreviewForChange(null, range, newExpansion);
		}

		/// <summary>
		/// Empty text means a deletion, so only the strikethrough is added; otherwise the code
		/// window and insert symbol sit at the start of the logical range.
		/// </summary>
		public void AddPreviewForChange(TextView view, SourceRange range, string newExpansion)
		{
			if (range.IsEmpty || ChangeMakesNothing(view, range, newExpansion))
				return;
			if (!String.IsNullOrEmpty(newExpansion))
			{
				SourcePoint location = range.LogicalRange.Start;
				AddCodePreview(view, location, newExpansion);
				Add(new InsertSymbolPreviewItem(location));
			}
			Add(new StrikethroughPreviewItem(range.LogicalRange));
		}

		/// <summary>
		/// With no view every range counts as visible; otherwise both ends must be visible, and an
		/// empty range never is.
		/// </summary>
		private bool IsInView(TextView view, SourceRange range)
		{
			if (view == null)
				return true;
			if (range.IsEmpty)
				return false;
			return view.LineOffsetIsVisible(range.Start)
				&& view.LineOffsetIsVisible(range.End);
		}

		public void AddCodePreview(SourcePoint location, string code)
		{
			AddCodePreview(location, code, false);
		}

		public void AddCodePreview(TextView view, SourcePoint location, string code)
		{
			AddCodePreview(view, location, code, false);
		}

		public void AddCodePreview(SourcePoint location, string code, bool moveByHalfLineUp)
		{
			AddCodePreview(null, location, code, moveByHalfLineUp);
		}

		/// <summary>
		/// Falls back to the active view when none is given. If the returned instance is not an
		/// ICodePreviewWindow, nothing is added; otherwise the window is filled, shown at once, and
		/// registered so HidePreviewWindows can hide it.
		/// </summary>
		public void AddCodePreview(TextView view, SourcePoint location, string code, bool moveByHalfLineUp)
		{
			if (view == null)
				view = CodeRush.TextViews.Active;
			ICodePreviewWindow window = CodeRush.Content.GetCodePreviewWindowInstance(view, location, moveByHalfLineUp, false) as ICodePreviewWindow;
			if (window != null)
			{
				window.AddCode(code);
				window.ShowPreview();
				Add(window);
			}
		}

		public IEnumerable<SourceRange> GetPreviewRanges()
		{
			return GetPreviewRanges(null);
		}

		public IEnumerable<SourceRange> GetPreviewRanges(TextView view)
		{
			if (_PreviewItems != null)
				foreach (PreviewItem item in _PreviewItems)
					if (item != null && IsInView(view, item.Range))
						yield return item.Range;
		}

		/// <summary>
		/// Draws each item through its GDI painter on the view's Graphics; items with a null
		/// painter, or views that are not IGdiTextView, draw nothing here.
		/// </summary>
		private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea)
		{
			if (_PreviewItems == null || _PreviewItems.Count == 0)
				return;
			foreach (PreviewItem item in _PreviewItems)
			{
				var gdiTextView = ea.TextView as IGdiTextView;
				var painter = item.CreateGdiPainter(ea.TextView);
				if (painter != null && gdiTextView != null)
					painter.Paint(gdiTextView.Graphics);
			}
		}
	}
}
