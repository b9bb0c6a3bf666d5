/*
 * Marker records a position in a text document, optionally with an anchor that makes it a
 * selection, and can bring the editor back to it. While the document is open, the position is held
 * in edit points that move with edits. TextDocumentClosing copies their line and offset into plain
 * fields and releases them, and TextDocumentOpening recreates the edit points from those fields,
 * so each position property reads the edit point when present and the fields otherwise. A stored
 * ViewPosition, when there is one, is used to reopen the exact view. The marker also builds the
 * adornment drawn for it and tracks a lifespan countdown for temporal markers.
 */
using System;
using System.Drawing;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DX_MarkerEngine
{
	#region Marker_1

	internal class Marker : IMarker, ISelectionMarker, IMarkerHelper
	{
		/// <summary>
		/// Null when built from a file name and range until TextDocumentOpening, and null again
		/// after CleanUp.
		/// </summary>
		private EditPoint _Caret;
		private int _Line;
		private int _Offset;
		/// <summary>
		/// Virtual spaces reported when the caret edit point was created; they are added to the
		/// offset so a position past the line end can be returned to.
		/// </summary>
		private int _CaretVirtualSpaces;

		private EditPoint _Anchor;
		private int _AnchorLine;
		private int _AnchorOffset;
		private int _AnchorVirtualSpaces;
		/// <summary>
		/// When false, every anchor property falls back to the caret's position.
		/// </summary>
		private bool _HasAnchor;

		private ViewPosition _ViewPosition;
		private bool _InHtmlView;
		private TextDocument _TextDocument;

		private MarkerStyle _Style;
		/// <summary>
		/// Total lifetime in seconds; 0 means not temporal, and -1 is replaced by the first value
		/// assigned to SecondsRemaining.
		/// </summary>
		private int _LifeSpan;
		private int _SecondsRemaining;
		private bool _Hidden;
		private bool _Temporal;
		private string _FileName;

		/// <summary>
		/// Caret column captured at construction; Column returns it instead of the live value on a
		/// blank Basic line with PrettyListing on.
		/// </summary>
		private int   _StartColumn;

		private DevExpress.ZenmeRix.Adornments.TextDocumentAdornment _MarkerDescriptor;

		/// <summary>
		/// Leaves the caret, anchor and document null, so positions come from the range fields
		/// until TextDocumentOpening; hasAnchor is taken as given rather than derived from the
		/// range.
		/// </summary>
		public Marker(string fileName, SourceRange range, bool hasAnchor)
		{
			_FileName = fileName;

			_Line = range.Start.Line;
			_Offset = range.Start.Offset;

			_TextDocument = null;
			_ViewPosition = null;
			_HasAnchor = hasAnchor;

			_Style = MarkerStyle.Sticky;

			_AnchorLine = range.End.Line;
			_AnchorOffset = range.End.Offset;

			_LifeSpan = 0;
		}

		public Marker(TextDocument document, int line, int column, MarkerStyle style, int lifeSpan, bool hidden)
			: this(document, line, column, style, lifeSpan, hidden, null)
		{
		}

		public Marker(TextDocument document, int line, int column, int anchorLine, int anchorColumn, MarkerStyle style, int lifeSpan, bool hidden)
			: this(document, line, column, anchorLine, anchorColumn, style, lifeSpan, hidden, null)
		{
		}

		public Marker(TextDocument document, int line, int column, MarkerStyle style, int lifeSpan, bool hidden, ViewPosition viewPosition)
			: this(document, line, column, line, column, style, lifeSpan, hidden, viewPosition)
		{
		}

		public Marker(TextDocument document, int line, int column, int anchorLine, int anchorColumn, MarkerStyle style, int lifeSpan, bool hidden, ViewPosition viewPosition)
		{
			if (document == null)
				throw new ArgumentNullException("document");

			if (document.DocumentObject == null)
				throw new ArgumentNullException("document.DocumentObject");

			_TextDocument = document;

			SourceFile sourceFile = document.FileNode as SourceFile;
			if (sourceFile != null)
				_FileName = sourceFile.FilePath;

			_InHtmlView = CodeRush.Windows.IsHTMLWindow(document.DocumentObject.ActiveWindow);

			_Caret = document.CreateEditPoint(line, column, "Marker", out _CaretVirtualSpaces);
			_Caret.IsAnchorable = true;

			// The anchor is derived from the coordinates: (10,4) to (10,4) creates no anchor edit
			// point, while (10,4) to (12,0) does.
			_HasAnchor = line != anchorLine || column != anchorColumn;
			if (_HasAnchor)
			{
				_Anchor = document.CreateEditPoint(anchorLine, anchorColumn, "Marker", out _AnchorVirtualSpaces);
				_Anchor.IsAnchorable = true;
			}

			if (viewPosition != null)
			{
				_ViewPosition = viewPosition;
			}
			else
			{
				// Without a passed position, the document's last active view is captured; if the
				// document has no view, _ViewPosition stays null and RestorePosition later
				// activates the file by name.
				TextView textView = document.LastActiveView;
				if (textView != null)
					_ViewPosition = textView.GetPosition();
			}

			_Style = style;
			_LifeSpan = lifeSpan;
			_Hidden = hidden;

			// Only a positive lifespan starts the countdown and marks the marker Temporal.
			if (_LifeSpan > 0)
			{
				_SecondsRemaining = _LifeSpan;
				_Temporal = true;
			}

			_StartColumn = _Caret.Column;
		}

		/// <summary>
		/// True only for a Basic-language document whose caret line is blank and whose VB
		/// PrettyListing option is on.
		/// </summary>
		private bool PrettyListingOnEmptyLine()
		{
			if (_Caret == null)
				return false;

			int line = _Caret.Line;
			if ((_TextDocument == null) || (line <= 0))
				return false;

			if (!CodeRush.Language.IsBasicLanguage(_TextDocument.Language))
				return false;

			string lineText = _TextDocument.GetLine(line);
			if (lineText == null)
				return false;

			lineText = lineText.Trim();
			if (lineText != string.Empty)
				return false;

			EnvDTE.Property prettyListing = CodeRush.VSSettings.GetVBProperty("PrettyListing");
			if ((prettyListing == null) || (!((bool)prettyListing.Value)))
				return false;

			return true;
		}

		/// <summary>
		/// If the stored view no longer exists, the file is reopened by its full name. Otherwise
		/// that view's frame is shown, unless the setting is on and the document has more than one
		/// view; then the document's active view is returned and Restore is skipped.
		/// </summary>
		private TextView ShowTextViewForStoredViewPosition()
		{
			TextView textView = _ViewPosition.GetTextView();
			if(textView==null)
				ActivateFileByFullName();
			else
			{
				// When the option is enabled and the document has several views, use its active view
				// instead of showing the window frame of the stored view
				if (MarkerEnginePlugIn.Settings.UseActiveViewForMarkerCollect)
				{
					TextDocument doc = textView.TextDocument;
					if(doc!=null && doc.GetTextViews().Length>1 && doc.ActiveView!=null)
						return doc.ActiveView;
				}
				
				textView.ShowWindowFrame();
			}

			return _ViewPosition.Restore();
		}

		private void ActivateFileByFullName()
		{
			if (InHtmlView)
				CodeRush.File.ActivateHtmlView(_ViewPosition.FullDocName);
			else CodeRush.File.Activate(_ViewPosition.FullDocName);
		}

        public virtual DevExpress.ZenmeRix.Adornments.TextDocumentAdornment GetMarkerDescriptor()
		{
			if (Style == MarkerStyle.Document || Hidden)
				return null;
		
			// A marker whose anchor differs from its caret gets a DocumentSelectionMarker spanning
			// caret to anchor; any other visible marker gets a point DocumentMarker.
			ISelectionMarker selectionMarker = this as ISelectionMarker;
			if (selectionMarker != null && selectionMarker.HasSelection)
				return new DocumentSelectionMarker("Markers", StartPoint, EndPoint, GetMarkerColor());

			return new DocumentMarker("Markers", StartPoint, EndPoint, GetMarkerColor());
		}
		
		public virtual void AddAdornment()
		{
			TextDocument textDocument = TextDocument;
			if (textDocument == null)
				return;

			DevExpress.ZenmeRix.Adornments.DocumentAdornmentsHost adornmentsHost = textDocument.GetAdornmentsHost();
			if (adornmentsHost == null)
				return;

            DevExpress.ZenmeRix.Adornments.TextDocumentAdornment markerDescriptor = GetMarkerDescriptor();
			adornmentsHost.AddAdornment(markerDescriptor);
			// The descriptor is kept even when null, so RemoveAdornment and OnSettingsChanged act
			// on whatever was last added.
			MarkerDescriptor = markerDescriptor;
		}

		public virtual void RemoveAdornment()
		{
			TextDocument textDocument = TextDocument;
			if (textDocument == null)
				return;

			DevExpress.ZenmeRix.Adornments.DocumentAdornmentsHost adornmentsHost = textDocument.GetAdornmentsHost();
			if (adornmentsHost == null)
				return;

			if (MarkerDescriptor != null)
				adornmentsHost.RemoveAdornment(MarkerDescriptor);
		}

		public virtual void OnSettingsChanged(Settings settings)
		{
			if (settings == null || MarkerDescriptor == null)
				return;

			DocumentMarker documentMarker = MarkerDescriptor as DocumentMarker;
			if (documentMarker == null)
				return;

			documentMarker.FillColor = GetMarkerColor();
		}

		protected virtual DocPoint StartPoint
		{
			get
			{
				ISelectionMarker selectionMarker = this as ISelectionMarker;
				// For a point marker the start and end are the same DocPoint, both built with the
				// 0.7 value.
				if(selectionMarker != null && selectionMarker.HasSelection)
				return new DocPoint(selectionMarker.Line, 0f, selectionMarker.Column, 0f);
				else return new DocPoint(Line, 0.7f, Column, 0f);
			}
		}

		protected virtual DocPoint EndPoint
		{
			get
			{
				ISelectionMarker selectionMarker = this as ISelectionMarker;
				if(selectionMarker != null && selectionMarker.HasSelection)
				return new DocPoint(selectionMarker.AnchorLine, 0f, selectionMarker.AnchorColumn, 0f);
				else return new DocPoint(Line, 0.7f, Column, 0f);
			}
		}

		public int RecentLine
		{
			get
			{
				if (_Caret != null)
					return _Caret.RecentLine;

				return _Line;
			}
		}

		public int RecentAnchorLine
		{
			get
			{
				if (_HasAnchor)
				{
					if (_Anchor != null)
						return _Anchor.RecentLine;

					return _AnchorLine;
				}

				return RecentLine;
			}
		}

		public void ResetVirtualSpaces()
		{
			_CaretVirtualSpaces = 0;
		}

		/// <summary>
		/// Repaints a region two line heights wide and tall at the marker, using 30 as the height
		/// when there is no active view.
		/// </summary>
		public void Invalidate(TextDocument document)
		{
			if (document == null)
				return;

			TextView textView = CodeRush.TextViews.Active;

			int lineHeigh;

			if (textView != null)
			{
			   lineHeigh = textView.LineHeight;
			}
			else
			{
			   lineHeigh = 30;
			}
			
			document.GdiInvalidateViews(Line, Column, 2 * lineHeigh, 2 * lineHeigh);
		}

		public void Invalidate()
		{
			Invalidate(CodeRush.Documents.ActiveTextDocument);
		}

		/// <summary>
		/// Prefers the stored view; otherwise it activates the file by name and uses its last
		/// active view. Returns null if no view can be had.
		/// </summary>
		public TextView RestorePosition()
		{
			TextView textView = null;

			if (_ViewPosition != null)
			{
				textView = ShowTextViewForStoredViewPosition();
				if (textView == null)
					return null;
			}
			else
			{
				_TextDocument = CodeRush.File.Activate(_FileName) as TextDocument;
				if (_TextDocument != null)
					textView = _TextDocument.LastActiveView;
			}

			if (textView == null)
				return null;

			int line;
			int offset;

			if (_Caret != null)
			{
				line = _Caret.Line;
				// Virtual spaces are added so the caret lands past the line end where the marker
				// was created.
				offset = _Caret.Offset + _CaretVirtualSpaces;
			}
			else
			{
				line = _Line;
				offset = _Offset;
			}

			if (_HasAnchor)
			{
				int anchorLine;
				int anchorOffset;

				if (_Anchor != null)
				{
					anchorLine = _Anchor.Line;
					anchorOffset = _Anchor.Offset + _AnchorVirtualSpaces;
				}
				else
				{
					anchorLine = _AnchorLine;
					anchorOffset = _AnchorOffset;
				}

				// The selection runs from anchor to caret, so the caret ends on the marker's own
				// position.
				textView.Selection.Set(anchorLine, anchorOffset, line, offset);
			}
			else
			{
				textView.Caret.MoveTo(line, offset);
				// Only Sticky markers scroll their line to the center.
				if (Style == MarkerStyle.Sticky)
					textView.CenterLine(line);
			}

			textView.Caret.MakeVisible();

			// The view position is captured on the first successful restore by file name, so later
			// restores use the view path.
			if (_ViewPosition == null && textView != null)
				_ViewPosition = textView.GetPosition();

			return textView;
		}

		/// <summary>
		/// AnchorColumn includes virtual spaces and AnchorOffset does not; without an anchor, both
		/// fall back to the caret's Column and Offset.
		/// </summary>
		public int AnchorColumn
		{
			get
			{
				if (_HasAnchor)
				{
					if (_Anchor != null)
						return _Anchor.Offset + _AnchorVirtualSpaces;

					return _AnchorOffset;
				}

				return Column;
			}
		}

		public int AnchorOffset
		{
			get
			{
				if (_HasAnchor)
				{
					if (_Anchor != null)
						return _Anchor.Offset;

					return _AnchorOffset;
				}

				return Offset;
			}
		}

		public int AnchorLine
		{
			get
			{
				if (_HasAnchor)
				{
					if (_Anchor != null)
						return _Anchor.Line;

					return _AnchorLine;
				}

				return Line;
			}
		}

		public DevExpress.ZenmeRix.Platform.Drawing.Color GetMarkerColor()
		{
			System.Drawing.Color gdiColor = MarkerEnginePlugIn.GetGdiMarkerColor(this);
			return DevExpress.ZenmeRix.Platform.Drawing.Color.ConvertFrom(gdiColor);
		}

		public int Column
		{
			get
			{
				// The captured start column takes priority over the live edit point while
				// PrettyListingOnEmptyLine holds.
				if (PrettyListingOnEmptyLine())
					return _StartColumn + _CaretVirtualSpaces;

				if (_Caret != null)
					return _Caret.Offset + _CaretVirtualSpaces;

				return _Offset;
			}
		}

		public string FileName
		{
			get
			{
				// The stored view's document name, when present, takes precedence over the file
				// name recorded at construction.
				if (_ViewPosition == null)
					return _FileName;

				return _ViewPosition.FullDocName;
			}
		}

		public bool Hidden
		{
			get { return _Hidden; }
			set
			{
				if (_Hidden == value)
					return;

				_Hidden = value;
			}
		}

		public bool InHtmlView
		{
			get { return _InHtmlView; }
		}

		public int LifeRemaining
		{
			get
			{
				int remaining = 0;
				// Percentage of life left: a lifespan of 20 with 5 seconds remaining gives 25. The
				// result is clamped to 0..100, and it is 0 when the marker is not temporal.
				if (_LifeSpan > 0)
					remaining = Convert.ToInt32(Math.Round(100d * _SecondsRemaining / _LifeSpan));

				if (remaining < 0)
					remaining = 0;

				if (remaining > 100)
					remaining = 100;

				return remaining;
			}
		}

		public int Line
		{
			get
			{
				if (_Caret != null)
					return _Caret.Line;

				return _Line;
			}
		}

		public int Offset
		{
			get
			{
				if (_Caret != null)
					return _Caret.Offset;

				return _Offset;
			}
		}

		public int SecondsRemaining
		{
			get { return _SecondsRemaining; }
			set
			{
				if (_SecondsRemaining == value)
					return;

				// The raw value, even a negative one, is assigned to a -1 lifespan before the
				// clamp to 0 runs; for example, setting 30 with a lifespan of -1 makes both 30.
				_SecondsRemaining = value;

				if (_LifeSpan == -1)
					_LifeSpan = _SecondsRemaining;

				if (_SecondsRemaining < 0)
					_SecondsRemaining = 0;
			}
		}

		public MarkerStyle Style
		{
			get { return _Style; }
		}

		public bool Temporal
		{
			get { return _Temporal; }
		}

		public TextDocument TextDocument
		{
			get { return _TextDocument; }
		}

		public int VirtualSpaces
		{
			get { return _CaretVirtualSpaces; }
		}

		public void CleanUp()
		{
			// The adornment is removed before the document reference is cleared, because
			// RemoveAdornment needs TextDocument to reach the adornments host.
			RemoveAdornment();

			_TextDocument = null;

			if (_Caret != null)
			{
				_Caret.Dispose();
				_Caret = null;
			}

			if (_Anchor != null)
			{
				_Anchor.Dispose();
				_Anchor = null;
			}

			if (_ViewPosition != null)
			{
				_ViewPosition.Dispose();
				_ViewPosition = null;
			}
		}

		public void CleanUpViewPosition()
		{
			// Detaches only the view position's event subscriptions; it stays in place for later
			// restores and for FileName.
			if (_ViewPosition != null)
				_ViewPosition.UnsubscribeEvents();
		}

		public virtual void TextDocumentClosing()
		{
			if (_Caret != null)
			{
				// The snapshot folds virtual spaces into the stored offsets before CleanUp
				// disposes the edit points.
				_Line = _Caret.Line;
				_Offset = _Caret.Offset + _CaretVirtualSpaces;

				if (_HasAnchor)
				{
					_AnchorLine = _Anchor.Line;
					_AnchorOffset = _Anchor.Offset + _AnchorVirtualSpaces;
				}
			}

			CleanUp();
		}

		public virtual void TextDocumentOpening(TextDocument document)
		{
			// The document is set first because the new edit points are created on it from the
			// saved line and offset fields.
			_TextDocument = document;

			_Caret = CodeRush.EditPoints.New(_TextDocument, _Line, _Offset, true);

			if (_HasAnchor)
				_Anchor = CodeRush.EditPoints.New(_TextDocument, _AnchorLine, _AnchorOffset, true);
		}

		public bool HasAnchor
		{
			get { return _HasAnchor; }
		}

		public bool HasSelection
		{
			// A selection needs an anchor that differs from the caret in line, offset or virtual
			// spaces.
			get { return _HasAnchor && (Line != AnchorLine || Offset != AnchorOffset || _CaretVirtualSpaces != _AnchorVirtualSpaces); }
		}

		public DevExpress.ZenmeRix.Adornments.TextDocumentAdornment MarkerDescriptor
		{
			get { return _MarkerDescriptor; }
			set { _MarkerDescriptor = value; }
		}
	}

	#endregion Marker_1
}
