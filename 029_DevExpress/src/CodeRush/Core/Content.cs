/*
 * Defines the event-argument types passed to content handlers for checking availability,
 * preparing, showing and hiding previews, cancelling, set-up and tear-down, each derived from its
 * refactoring counterpart. Most types only add internal constructors and keep an optional
 * SmartTagContext in the inherited _Context field. PrepareContentPreviewEventArgs carries the
 * working logic: handlers call its Add methods while a menu item is hovered, each call builds a
 * preview item or code window and stores it in a private PreviewPainter, and internal code reads
 * that painter through the PreviewPainter property to show the collected previews and later hide
 * them.
 */
using System;
using System.ComponentModel;
using DevExpress.ZenmeRix;
using System.Drawing;
using DevExpress.Refactor;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Constants;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.StructuralParser;
using Color = System.Drawing.Color;

namespace DevExpress.CodeRush.Core
{
	/// <summary>
	/// Raised whenever CodeRush needs to know whether content isn't available.
	/// </summary>
	public class CheckContentAvailabilityEventArgs : CheckAvailabilityEventArgs
	{
		/// <summary>
		/// Set by a handler to explain why the content is unavailable; it is typed as object, so
		/// any value, including null, can be stored, and this class never reads it.
		/// </summary>
		private object _UnavailableReason;

		internal CheckContentAvailabilityEventArgs()
		{
		}

		/// <summary>
		/// Chains with a null smart-tag context.
		/// </summary>
		internal CheckContentAvailabilityEventArgs(string menuCaption, string hintCaption, string hintText)
			: this(menuCaption, hintCaption, hintText, null)
		{
		}

		internal CheckContentAvailabilityEventArgs(string menuCaption, string hintCaption, string hintText, SmartTagContext context)
			: base(menuCaption, hintCaption, hintText)
		{
			_Context = context;
		}

		/// <summary>
		/// Still public, but hidden from IntelliSense by the EditorBrowsable attribute.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public object UnavailableReason
		{
			get { return _UnavailableReason; }
			set { _UnavailableReason = value; }
		}
	}

	public class ContentCancelledEventArgs : RefactoringCancelledEventArgs
	{
		internal ContentCancelledEventArgs()
		{
		}
	}

	public class ContentPreviewEventArgs : RefactoringPreviewEventArgs
	{
		/// <summary>
		/// Chains with a null smart-tag context, so the preview runs without one.
		/// </summary>
		internal ContentPreviewEventArgs(Rectangle menuRect)
			: this(menuRect, null)
		{
		}

		internal ContentPreviewEventArgs(Rectangle menuRect, SmartTagContext context)
			: base(menuRect)
		{
			_Context = context;
		}
	}

	public class GetContentAvailabilityContextStringEventArgs : GetAvailabilityContextStringEventArgs
	{
		internal GetContentAvailabilityContextStringEventArgs()
		{
		}
	}

	/// <summary>
	/// Raised when CodeRush needs to hide or remove any preview which was shown.
	/// </summary>
	public class HideContentPreviewEventArgs : HideRefactoringPreviewEventArgs
	{
		internal HideContentPreviewEventArgs(Rectangle menuRect)
			: this(menuRect, null)
		{
		}

		internal HideContentPreviewEventArgs(Rectangle menuRect, SmartTagContext context)
			: base(menuRect)
		{
			_Context = context;
		}
	}

	/// <summary>
	/// Raised when CodeRush needs to know preview hints on hovering over possible menu items.
	/// </summary>
	public class PrepareContentPreviewEventArgs : PrepareRefactoringPreviewEventArgs
	{
		internal PrepareContentPreviewEventArgs(Rectangle menuRect, SubMenuItem selectedSubMenuItem)
			: this(menuRect, selectedSubMenuItem, null)
		{
		}

		/// <summary>
		/// Each args instance owns its own painter, so previews added in one preparation pass are
		/// kept apart from those of another.
		/// </summary>
		private PreviewPainter _PreviewPainter = new PreviewPainter();

		internal PrepareContentPreviewEventArgs(Rectangle menuRect, SubMenuItem selectedSubMenuItem, SmartTagContext context)
			: base(menuRect, selectedSubMenuItem)
		{
			_Context = context;
		}

		/// <summary>
		/// The painter drops a null window without raising an error.
		/// </summary>
		public void AddPreviewWindow(ICodePreviewWindow window)
		{
			_PreviewPainter.Add(window);
		}

		public void AddCodePreview(SourcePoint location, string code)
		{
			AddCodePreview(location, code, false);
		}

		/// <summary>
		/// Passes the args' TextView; the painter falls back to the active view when that is null,
		/// and the window is shown at once rather than waiting for ShowPreview.
		/// </summary>
		public void AddCodePreview(SourcePoint location, string code, bool moveByHalfLineUp)
		{
			_PreviewPainter.AddCodePreview(TextView, location, code, moveByHalfLineUp);
		}

		/// <summary>
		/// Marks a range as replaced: an insert symbol at its start, then a strikethrough over the
		/// whole range.
		/// </summary>
		public void AddPreviewRange(SourceRange range)
		{
			AddInsertSymbol(range.Start);
			AddStrikethrough(range);
		}

		/// <summary>
		/// Overloads without a color leave the color choice to the preview item's own constructor.
		/// </summary>
		public void AddStrikethrough(SourceRange range)
		{
			_PreviewPainter.Add(new StrikethroughPreviewItem(range));
		}

		public void AddStrikethrough(SourceRange range, Color color)
		{
			_PreviewPainter.Add(new StrikethroughPreviewItem(range, color));
		}

		public void AddInsertSymbol(SourcePoint point)
		{
			_PreviewPainter.Add(new InsertSymbolPreviewItem(point));
		}

		public void AddInsertSymbol(SourcePoint point, Color color)
		{
			_PreviewPainter.Add(new InsertSymbolPreviewItem(point, color));
		}

		public void AddBrushStrokeHighlighter(SourceRange range)
		{
			_PreviewPainter.Add(new BrushStrokeHighlighterPreviewItem(range));
		}

		public void AddBrushStrokeHighlighter(SourceRange range, Color color)
		{
			_PreviewPainter.Add(new BrushStrokeHighlighterPreviewItem(range, color));
		}

		public void AddUnderline(SourceRange range)
		{
			_PreviewPainter.Add(new UnderlinePreviewItem(range));
		}

		public void AddUnderline(SourceRange range, Color color)
		{
			_PreviewPainter.Add(new UnderlinePreviewItem(range, color));
		}

		/// <summary>
		/// Each arrow, brush-stroke, underline and reverse-arrows overload builds a new item and
		/// appends it to the painter; adding the same point twice gives two separate items.
		/// </summary>
		public void AddArrow90(SourcePoint point)
		{
			_PreviewPainter.Add(new Arrow90PreviewItem(point));
		}

		public void AddArrow90(SourcePoint point, Color color)
		{
			_PreviewPainter.Add(new Arrow90PreviewItem(point, color));
		}

		public void AddArrow90(SourcePoint point, Color color, Color outlineColor)
		{
			_PreviewPainter.Add(new Arrow90PreviewItem(point, color, outlineColor));
		}

		/// <summary>
		/// Uses PreviewColors.ArrowFill and ArrowOutline.
		/// </summary>
		public void AddArrow180(SourcePoint point)
		{
			_PreviewPainter.Add(new Arrow180PreviewItem(point));
		}

		public void AddArrow180(SourcePoint point, Color color)
		{
			_PreviewPainter.Add(new Arrow180PreviewItem(point, color));
		}

		public void AddArrow180(SourcePoint point, Color color, Color outlineColor)
		{
			_PreviewPainter.Add(new Arrow180PreviewItem(point, color, outlineColor));
		}

		/// <summary>
		/// Same as the overload below with mirror set to false.
		/// </summary>
		public void AddCurvedCodeArrow(SourceRange range, CurvedCodeArrowDirection direction)
		{
			_PreviewPainter.Add(new CurvedCodeArrowPreviewItem(range, direction, false));
		}


		public void AddCurvedCodeArrow(SourceRange range, CurvedCodeArrowDirection direction, bool mirror)
		{
			_PreviewPainter.Add(new CurvedCodeArrowPreviewItem(range, direction, mirror));
		}

		public void AddCurvedCodeArrow(SourceRange range, CurvedCodeArrowDirection direction, bool mirror, Color color)
		{
			_PreviewPainter.Add(new CurvedCodeArrowPreviewItem(range, direction, mirror, color));
		}

		public void AddCurvedCodeArrow(SourceRange range, CurvedCodeArrowDirection direction, bool mirror, Color color, Color outlineColor)
		{
			_PreviewPainter.Add(new CurvedCodeArrowPreviewItem(range, direction, mirror, color, outlineColor));
		}

		public void AddReverseArrows(SourcePoint point)
		{
			_PreviewPainter.Add(new ReverseArrowsPreviewItem(point));
		}

		public void AddReverseArrows(SourcePoint point, Color color)
		{
			_PreviewPainter.Add(new ReverseArrowsPreviewItem(point, color));
		}

		public void AddReverseArrows(SourcePoint point, Color color, Color outlineColor)
		{
			_PreviewPainter.Add(new ReverseArrowsPreviewItem(point, color, outlineColor));
		}

		/// <summary>
		/// Nothing is added when the range is empty or the document text in it already equals
		/// newExpansion; otherwise a code window and insert symbol show non-empty text, and a
		/// strikethrough covers the old range.
		/// </summary>
		public void AddPreviewForChange(SourceRange range, string newExpansion)
		{
			_PreviewPainter.AddPreviewForChange(TextView, range, newExpansion);
		}

		/// <summary>
		/// Use AddPreviewForChange instead.
		/// </summary>
		[Obsolete("Use AddPreviewForChange instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void AddPreviewForChagne(FileChange change)
		{
			AddPreviewForChange(change);
		}

		/// <summary>
		/// The painter trims spaces, commas and line breaks from both ends of the change text
		/// before previewing it.
		/// </summary>
		public void AddPreviewForChange(FileChange change)
		{
			_PreviewPainter.AddPreviewForChange(TextView, change);
		}

		/// <summary>
		/// Use AddPreviewForChanges instead.
		/// </summary>
		[Obsolete("Use AddPreviewForChanges instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void AddPreviewForChagnes(FileChangeCollection changes)
		{
			AddPreviewForChanges(changes);
		}

		/// <summary>
		/// Each change in the collection goes through the same single-change logic; changes with
		/// empty ranges are skipped.
		/// </summary>
		public void AddPreviewForChanges(FileChangeCollection changes)
		{
			_PreviewPainter.AddPreviewForChanges(TextView, changes);
		}

		/// <summary>
		/// Lets internal code show and hide the collected previews; handlers only add to it.
		/// </summary>
		internal PreviewPainter PreviewPainter
		{
			get { return _PreviewPainter; }
		}
	}

	/// <summary>
	/// Performs initialization actions for the Content App.
	/// </summary>
	public class SetUpContentEventArgs : SetUpRefactoringEventArgs
	{
		internal SetUpContentEventArgs()
		{
		}
	}

	/// <summary>
	/// Performs cleanup for the Content App
	/// </summary>
	public class TearDownContentEventArgs : TearDownRefactoringEventArgs
	{
		internal TearDownContentEventArgs()
		{
		}
	}
}
