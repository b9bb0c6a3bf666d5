/*
 * Exposes the editor caret of the active text view to the rest of the add-in: reading its position
 * and nearby text, moving it, inserting and deleting at it, and classifying where it sits in
 * parsed code. Nearly every member looks up the active text view on each call and forwards to its
 * caret. When no view is open, a member returns -1, '\0', an empty string or Point.Empty, or does
 * nothing. Answers about the declaration, method or property under the caret are cached in
 * value/valid field pairs, which the caret-moved event subscribed in InitializeService clears. The
 * snippet-field and current-statement checks go straight to the Visual Studio text manager and
 * walk its line markers.
 */
namespace DevExpress.CodeRush.Core {
	using System;
	using Property = DevExpress.CodeRush.StructuralParser.Property;

	using EnvDTE;
	using System.Drawing;
	using DevExpress.CodeRush.StructuralParser;
	using Microsoft.VisualStudio.TextManager.Interop;
	using DevExpress.ZenmeRix.Interop;
	using System.ComponentModel;

	using DevExpress.ZenmeRix.Win32;

	/// <summary>
	/// Sealed service whose only instance state is the caret cache below; everything else is read
	/// live from the active view on each call.
	/// </summary>
	public sealed class CaretServices : Service
	{

		#region Fields

		/// <summary>
		/// Caret position captured by the SourcePoint getter; it is meaningful only while
		/// _CaretSourcePointValid is true.
		/// </summary>
		SourcePoint _CaretSourcePoint;
		bool _CaretSourcePointValid;

		/// <summary>
		/// Each On... flag below is paired with a ...Valid flag: the getter computes the value
		/// once, sets Valid, and returns the stored value until CaretMoved clears every Valid flag.
		/// A new pair needs a matching reset line in CaretMoved, or it will keep answering for an
		/// old caret position.
		/// </summary>
		bool _OnDeclaration;
		bool _OnDeclarationValid;

		bool _OnDeclarationName;
		bool _OnDeclarationNameValid;

		bool _OnDeclarationType;
		bool _OnDeclarationTypeValid;

		bool _OnDeclarationVisibility;
		bool _OnDeclarationVisibilityValid;

		bool _OnDeclarationStartToken;
		bool _OnDeclarationStartTokenValid;

		bool _OnMethod;
		bool _OnMethodValid;

		bool _OnMethodName;
		bool _OnMethodNameValid;

		bool _OnMethodType;
		bool _OnMethodTypeValid;

		bool _OnMethodVisibility;
		bool _OnMethodVisibilityValid;

		bool _OnProperty;
		bool _OnPropertyValid;

		bool _OnPropertyName;
		bool _OnPropertyNameValid;

		bool _OnPropertyType;
		bool _OnPropertyTypeValid;

		bool _OnPropertyVisibility;
		bool _OnPropertyVisibilityValid;

		#endregion
		#region Constructor
		/// <summary>
		/// Internal, so only code in this assembly creates the service; event wiring waits for
		/// InitializeService.
		/// </summary>
		internal CaretServices() : base()
		{
		}

		#endregion

		protected internal override void InitializeService(InitializeCause cause)	{	
			base.InitializeService(cause);
			// This subscription is what makes the caches follow the caret; without it every cached
			// On... answer would stay fixed after its first read.
			EventNexus.CaretMoved += new CaretMovedEventHandler(EventNexus_CaretMoved);
		} //InitializeService

		protected internal override void FinalizeService(FinalizeCause cause) {
			// Removing with a new delegate instance works because delegate equality compares
			// target and method, not the instance. Detaching before base finalization stops
			// callbacks into a service that is shutting down.
			EventNexus.CaretMoved -= new CaretMovedEventHandler(EventNexus_CaretMoved);
			base.FinalizeService(cause);
		} //FinalizeService

		#region Service implementation
		protected internal override string Name {
			get { return "Caret"; }
		}
		#endregion
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal EditPoint CreateCaretEditPoint()
		{
			// Builds the edit point from the automation model rather than from the add-in's text
			// view. It reads the selection's active point, the end that holds the caret, and
			// passes its line and character offset on. Returns null when there is no active text
			// document or no selection.
			TextDocument textDocument = CodeRush.Documents.ActiveTextDocument;
			if (textDocument == null)	
				return null;
			EnvDTE.TextSelection textSelection = textDocument.TextDocumentObject.Selection;
			if (textSelection == null)
				return null;
			EnvDTE.VirtualPoint active = textSelection.ActivePoint;
			return CodeRush.EditPoints.New(textDocument, active.Line, active.LineCharOffset);
		}
		public void DeleteLeft(int count)
		{
			// Like the other caret wrappers, this does nothing when no text view is active, and
			// the caller gets no sign of it.
			TextView textView = CodeRush.TextViews.Active;
			if (textView == null) return;
			textView.Caret.DeleteLeft(count);
		}
		public void DeleteRight(int count)
		{
			TextView textView = CodeRush.TextViews.Active;
			if (textView == null) return;
			textView.Caret.DeleteRight(count);
		}
		public int DeleteLeftWhiteSpace()
		{
			TextView textView = CodeRush.TextViews.Active;
			// Returns 0 without an active view; otherwise it returns whatever the caret's own
			// whitespace deletion returns.
			return (textView == null ? 0 : textView.Caret.DeleteLeftWhiteSpace());
		}
		public int DeleteRightWhiteSpace()
		{
			TextView textView = CodeRush.TextViews.Active;
			return (textView == null ? 0 : textView.Caret.DeleteRightWhiteSpace());
		}
		public void GetSurroundingCharacters(out char leftChar, out char rightChar)
		{
			TextView textView = CodeRush.TextViews.Active;
			if (textView == null)
			{
				// Out parameters must be assigned on every path, so the no-view case reports '\0'
				// on both sides; callers that test these characters see the placeholders instead
				// of real text.
				leftChar = '\0';
				rightChar = '\0';
				return;
			}
			textView.Caret.GetSurroundingChars(out leftChar, out rightChar);
		}
		public void GetSurroundingText(out string leftText, out string rightText)
		{
			TextView textView = CodeRush.TextViews.Active;
			if (textView == null)
			{
				// The no-view case yields empty strings for both halves, so string tests on them
				// simply find nothing.
				leftText = String.Empty;
				rightText = String.Empty;
				return;
			}
			textView.Caret.GetSurroundingText(out leftText, out rightText);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void GetSurroundingText(SourcePoint startPoint, SourcePoint endPoint, out string leftText, out string rightText)
		{
			TextView textView = CodeRush.TextViews.Active;
			if (textView == null)
			{
				leftText = String.Empty;
				rightText = String.Empty;
				return;
			}
			textView.Caret.GetSurroundingText(startPoint, endPoint, out leftText, out rightText);
		}
		/// <summary>
		/// Overloads that take moveCaret pass the caller's choice through; the shorter overloads
		/// leave that choice to the caret's own default.
		/// </summary>
		public void Insert(char ch, bool moveCaret)
		{
			TextView textView = CodeRush.TextViews.Active;
			if (textView == null) return;
			textView.Caret.Insert(ch, moveCaret);
		}
		public void Insert(char ch)
		{
			TextView textView = CodeRush.TextViews.Active;
			if (textView == null) return;
			textView.Caret.Insert(ch);
		}
		public void Insert(string text, bool moveCaret)
		{
			TextView textView = CodeRush.TextViews.Active;
			if (textView == null) return;
			textView.Caret.Insert(text, moveCaret);
		}
		public void Insert(string text)
		{
			TextView textView = CodeRush.TextViews.Active;
			if (textView == null) return;
			textView.Caret.Insert(text);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool InsideParensInBlock(SourcePoint startPoint, SourcePoint endPoint)
		{
			string leftText, rightText;
			// Splits the block text at the caret and asks the string utility whether the two
			// halves sit inside an open parenthesis pair; with no active view both halves are
			// empty.
			GetSurroundingText(startPoint, endPoint, out leftText, out rightText);
			return CodeRush.StrUtil.InsideParens(leftText, rightText);
		}
		public void MoveTo(SourcePoint point, bool extend)
		{
			TextView textView = CodeRush.TextViews.Active;
			if (textView == null) return;
			textView.Caret.MoveTo(point, extend);
		}
		public void MoveTo(SourcePoint point)
		{
			// The short MoveTo overloads fix extend to false, so they move the caret without
			// growing a selection.
			MoveTo(point, false);
		}
		public void MoveTo(int line, int column, bool extend)
		{
			TextView textView = CodeRush.TextViews.Active;
			if (textView == null) return;
			// Line and column are passed through unchanged to the caret's own MoveTo.
			textView.Caret.MoveTo(line, column, extend);
		}
		public void MoveTo(int line, int column)
		{
			MoveTo(line, column, false);
		}
		public void MoveTo(int position, bool extend)
		{
			TextView textView = CodeRush.TextViews.Active;
			if (textView == null) return;
			// Moves by a single position value rather than by line and column; the caret's MoveTo
			// interprets it.
			textView.Caret.MoveTo(position, extend);
		}
		public void MoveTo(int position)
		{
			MoveTo(position, false);
		}
		public void MoveLeft(int numChars)
		{
			TextView textView = CodeRush.TextViews.Active;
			if (textView == null) return;
			textView.Caret.MoveLeft(numChars);
		}
		public void MoveRight(int numChars)
		{
			TextView textView = CodeRush.TextViews.Active;
			if (textView == null) return;
			textView.Caret.MoveRight(numChars);
		}
		public void MoveToEndOfLine()
		{
			TextView textView = CodeRush.TextViews.Active;
			if (textView == null) return;
			textView.Caret.MoveToEndOfLine();
		}
		public void MoveToStartOfLine()
		{
			TextView textView = CodeRush.TextViews.Active;
			if (textView == null) return;
			textView.Caret.MoveToStartOfLine();
		}
		public void MoveOutOfVirtualSpace()
		{
			TextView textView = CodeRush.TextViews.Active;
			if (textView == null) return;
			textView.Caret.MoveOutOfVirtualSpace();
		}
		/// <summary>
		/// Hide and Show call straight into native code and skip the active-view check that the
		/// other members make.
		/// </summary>
		public void Hide() { Win32.NativeMethods.HideCaret(); }
		public void Show() { Win32.NativeMethods.ShowCaret(); }

		/// <summary>
		/// Tests whether a line/index point lies inside a span, with both ends inclusive. A span
		/// stored backwards is first swapped into order. For example, a span from (3,5) to (3,2)
		/// becomes (3,2)..(3,5), so (3,2) and (3,5) are inside, while (3,6) and (2,9) are not.
		/// </summary>
		bool TextSpanContains(TextSpan span, int line, int index)
		{
			int startLine = span.iStartLine;
			int startIndex = span.iStartIndex;
			int endLine = span.iEndLine;
			int endIndex = span.iEndIndex;
			if (endLine < startLine || (endLine == startLine && endIndex < startIndex))
			{
				int swapLine = startLine;
				int swapIndex = startIndex;
				startLine = endLine;
				startIndex = endIndex;
				endLine = swapLine;
				endIndex = swapIndex;
			}
			// A line outside the span rules the point out; on the span's first or last line, the
			// index decides.
			if (startLine > line)
				return false;
			if (endLine < line)
				return false;
			if (startLine == line && startIndex > index)
				return false;
			if (endLine == line && endIndex < index)
				return false;
			return true;
		}
		bool CheckMarkerType(MARKERTYPE type, int line, int column, IVsTextLines buffer)
		{
			// Casts the enum to its integer id, so built-in marker types and ids registered at run
			// time share one search.
			return CheckMarkerType((int)type, line, column, buffer);
		}
		bool CheckMarkerType(int markerType, int line, int column, IVsTextLines buffer)
		{
			// Throws rather than returning false, so callers must supply a buffer; both public
			// marker queries check it before calling.
			if (buffer == null)
				throw new ArgumentNullException("buffer");
			IVsEnumLineMarkers enumLineMarkers;
			// Asks the buffer for its markers of this one type; a failed call or a missing
			// enumerator counts as not found.
			int result = buffer.EnumMarkers(0, 0, 0, 0, markerType, 1, out enumLineMarkers);
			if (HResult.Failed(result) || enumLineMarkers == null)
				return false;
			int count;
			result = enumLineMarkers.GetCount(out count);
			if (HResult.Failed(result) || count <= 0)
				return false;
			// Walks at most count markers. A failed Next skips that slot instead of ending the
			// search, and the first span that holds the point ends it with true.
			for (int i = 0; i < count; i++)
			{
				IVsTextLineMarker lineMarker;
				result = enumLineMarkers.Next(out lineMarker);
				if (HResult.Failed(result))
					continue;
				// GetCurrentSpan fills a caller-supplied array, so a one-element array receives
				// the marker's span as it stands after edits.
				TextSpan[] textSpans = new TextSpan[1];
				lineMarker.GetCurrentSpan(textSpans);
				if (TextSpanContains(textSpans[0], line, column))
					return true;
			}
			return false;
		}
		public bool InCodeSnippetField()
		{
			VisualStudioVersion vsVersion = CodeRush.VSSettings.VisualStudioVersion;
			// Returns false outright on Visual Studio versions older than 2005, before touching
			// any native interface.
			if (!CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005))
				return false;
			IVsTextView view;
			// Takes the view and the caret position from the text manager itself, so line and
			// column are in the same coordinate system as the marker spans they are compared with.
			int result = VisualStudioServices.VsTextManager.GetActiveView(Unmanaged.TrueAsInt32, null, out view);
			if (HResult.Failed(result) || view == null)
				return false;
			IVsTextLines buffer;
			result = view.GetBuffer(out buffer);
			if (HResult.Failed(result) || buffer == null)
				return false;
			int line;
			int column;
			result = view.GetCaretPos(out line, out column);
			if (HResult.Failed(result))
				return false;
			// Tries four marker types in a fixed order and stops at the first whose span holds the
			// caret; the result is true if any of them matches.
			if (CheckMarkerType((MARKERTYPE)16, line, column, buffer))
				return true;
			if (CheckMarkerType((MARKERTYPE)32, line, column, buffer))
				return true;
			if (CheckMarkerType((MARKERTYPE)15, line, column, buffer))
				return true;
			if (CheckMarkerType((MARKERTYPE)26, line, column, buffer))
				return true;
			return false;
		}
		public bool InCurrentStatementMarker()
		{
			VisualStudioVersion vsVersion = CodeRush.VSSettings.VisualStudioVersion;
			if (!CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005))
				return false;
			IVsTextView view;
			int result = VisualStudioServices.VsTextManager.GetActiveView(Unmanaged.TrueAsInt32, null, out view);
			if (HResult.Failed(result) || view == null)
				return false;
			IVsTextLines buffer;
			result = view.GetBuffer(out buffer);
			if (HResult.Failed(result) || buffer == null)
				return false;
			int line;
			int column;
			result = view.GetCaretPos(out line, out column);
			if (HResult.Failed(result))
				return false;
			int markerType;
			// This marker type is not a built-in enum value but one registered under this GUID, so
			// its numeric id is looked up at run time; if the lookup fails, the answer is false.
			Guid markerGuid = new Guid("{6D799B25-7F32-4173-A4EB-521827D4AE4F}");
			result = VisualStudioServices.VsTextManager.GetRegisteredMarkerTypeID(ref markerGuid, out markerType);
			if (HResult.Failed(result))
				return false;
			return CheckMarkerType(markerType, line, column, buffer);
		}
		[Obsolete("Do not use -- deprecated"),
EditorBrowsable(EditorBrowsableState.Never)]
		public EditPoint Active { get { return CreateCaretEditPoint(); } }
		public int Line
		{
			get
			{
				TextView textView = CodeRush.TextViews.Active;
				// Line, Offset and ViewColumn return -1 when no view is active; they are read live
				// and never cached.
				return textView == null ? -1 : textView.Caret.Line;
			}
		}
		public int Offset
		{
			get
			{
				TextView textView = CodeRush.TextViews.Active;
				return textView == null ? -1 : textView.Caret.Offset;
			}
		}
		public SourcePoint SourcePoint
		{
			get
			{
				// Read once per caret position. The first access after a move captures the caret
				// point, or SourcePoint.Empty when no view is active, and later reads return that
				// stored point. The name, type and visibility checks below all call this getter,
				// so they share one capture.
				if (!_CaretSourcePointValid)
				{
					TextView textView = CodeRush.TextViews.Active;
					if (textView == null)
						_CaretSourcePoint = SourcePoint.Empty;
					else
						_CaretSourcePoint = textView.Caret.SourcePoint;
					_CaretSourcePointValid = true;
				}
				return _CaretSourcePoint;
			}
		}
		public int ViewColumn
		{
			get
			{
				TextView textView = CodeRush.TextViews.Active;
				return textView == null ? -1 : textView.Caret.ViewColumn;
			}
		}
		public bool AtEndOfWord 
		{
			get 
			{
				char leftChar, rightChar;
				GetSurroundingCharacters(out leftChar, out rightChar);
				// True when the character before the caret can end an identifier and the one after
				// cannot. With the caret in "count|)" this is true; in "co|unt" it is false.
				return CodeRush.Language.IsTrailingIdentifierChar(leftChar) && !CodeRush.Language.IsTrailingIdentifierChar(rightChar);
			}	
		}
		public bool AtStartOfWord 
		{
			get 
			{
				char leftChar, rightChar;
				GetSurroundingCharacters(out leftChar, out rightChar);
				// The mirror test: with the caret in "(|count" it is true, and in "co|unt" it is
				// false.
				return !CodeRush.Language.IsTrailingIdentifierChar(leftChar) && CodeRush.Language.IsTrailingIdentifierChar(rightChar);
			}	
		}
		public bool AtCompilerDirective
		{
			get
			{
				CompilerDirectiveCollection directives = CodeRush.Source.CompilerDirectives;
				if (directives == null || directives.Count == 0)
					return false;
				int caretLine = Line;
				foreach (CompilerDirective directive in directives)
					if (directive.StartLine == caretLine || directive.EndLine == caretLine)
						return true;
				return false;
			}
		}
		public Point ScreenPosition
		{
			get
			{
				TextView activeTextView = CodeRush.TextViews.Active;
				// Uses the caret's own source point rather than the cached SourcePoint.
				if (activeTextView != null && activeTextView.Caret != null)
					return activeTextView.GetScreenPoint(activeTextView.Caret.SourcePoint);
				return Point.Empty;
			}
		}
		/// <summary>
		/// These location tests ask the language service for the caret location on every read; none
		/// of them is cached.
		/// </summary>
		public bool InsideCode { get { return CodeRush.Language.IsCode(Location); } }
		public bool InsideComment { get { return CodeRush.Language.IsComment(Location); } }
		/// <summary>
		/// Compares against the doc-comment location alone.
		/// </summary>
		public bool InsideXmlDocComment { get { return Location == CaretLocation.InDocComment; } }
		public bool InsideParens
		{
			get
			{
				string textLeft, textRight;
				GetSurroundingText(out textLeft, out textRight);
				// Uses the full text to the left and right of the caret, unlike
				// InsideParensInBlock, which limits it to a block.
				return CodeRush.StrUtil.InsideParens(textLeft, textRight);
			}
		}
		public bool InsideString { get { return CodeRush.Language.IsString(Location); } }
		public bool InsideVirtualSpace
		{
			get
			{
				TextView textView = CodeRush.TextViews.Active;
				return textView == null ? false : textView.Caret.InsideVirtualSpace;
			}
		}
		public CaretLocation Location { get { return CodeRush.Language.GetCaretLocation(); } }
		public bool OnEmptyLine
		{
			get
			{
				TextView textView = CodeRush.TextViews.Active;
				return textView == null ? false : textView.Caret.OnEmptyLine;
			}
		}
		public bool OnDeclaration
		{
			get
			{
				if (!_OnDeclarationValid)
				{
					BaseVariable declaration = CodeRush.Source.ActiveDeclaration;
					// Any active declaration counts here, whatever part of it holds the caret.
					_OnDeclaration = declaration != null;
					_OnDeclarationValid = true;
				}
				return _OnDeclaration;
			}
		}
		public bool OnDeclarationName
		{
			get
			{
				if (!_OnDeclarationNameValid)
				{
					BaseVariable declaration = CodeRush.Source.ActiveDeclaration;
					// The name, type and visibility checks test whether the cached caret point
					// lies in that part's source range; with no active declaration the result is
					// false.
					_OnDeclarationName = declaration != null && declaration.NameRange.Contains(SourcePoint);
					_OnDeclarationNameValid = true;
				}
				return _OnDeclarationName;
			}
		}
		public bool OnDeclarationType
		{
			get
			{
				if (!_OnDeclarationTypeValid)
				{
					BaseVariable declaration = CodeRush.Source.ActiveDeclaration;
					_OnDeclarationType = declaration != null && declaration.TypeRange.Contains(SourcePoint);
					_OnDeclarationTypeValid = true;
				}
				return _OnDeclarationType;
			}
		}
		public bool OnDeclarationVisibility
		{
			get
			{
				if (!_OnDeclarationVisibilityValid)
				{
					BaseVariable declaration = CodeRush.Source.ActiveDeclaration;
					_OnDeclarationVisibility = declaration != null && declaration.VisibilityRange.Contains(SourcePoint);
					_OnDeclarationVisibilityValid = true;
				}
				return _OnDeclarationVisibility;
			}
		}
		public bool OnDeclarationStartToken
		{
			get
			{
				if (!_OnDeclarationStartTokenValid)
				{
					BaseVariable declaration = CodeRush.Source.ActiveDeclaration;
					// Compares the caret with the range of the declaration's first word, as the
					// source service reports it.
					SourceRange wordRange = CodeRush.Source.GetStartWordRange(declaration);
					_OnDeclarationStartToken = declaration != null && wordRange.Contains(SourcePoint);
					_OnDeclarationStartTokenValid = true;
				}
				return _OnDeclarationStartToken;
			}
		}
		public bool OnMethod
		{
			get
			{
				if (!_OnMethodValid)
				{
					// Method and property checks follow the same cached pattern as the declaration
					// checks, each against the active member of its own kind.
					_OnMethod = CodeRush.Source.ActiveMethod != null;
					_OnMethodValid = true;
				}
				return _OnMethod;
			}
		}
		public bool OnMethodName
		{
			get
			{
				if (!_OnMethodNameValid)
				{
					Method method = CodeRush.Source.ActiveMethod;
					_OnMethodName = method != null && method.NameRange.Contains(SourcePoint);
					_OnMethodNameValid = true;
				}
				return _OnMethodName;
			}
		}
		public bool OnMethodType
		{
			get
			{
				if (!_OnMethodTypeValid)
				{
					Method method = CodeRush.Source.ActiveMethod;
					_OnMethodType = method != null && method.TypeRange.Contains(SourcePoint);
					_OnMethodTypeValid = true;
				}
				return _OnMethodType;
			}
		}
		public bool OnMethodVisibility
		{
			get
			{
				if (!_OnMethodVisibilityValid)
				{
					Method method = CodeRush.Source.ActiveMethod;
					_OnMethodVisibility = method != null && method.VisibilityRange.Contains(SourcePoint);
					_OnMethodVisibilityValid = true;
				}
				return _OnMethodVisibility;
			}
		}
		public bool OnProperty
		{
			get
			{
				if (!_OnPropertyValid)
				{
					_OnProperty = CodeRush.Source.ActiveProperty != null;
					_OnPropertyValid = true;
				}
				return _OnProperty;
			}
		}
		public bool OnPropertyName
		{
			get
			{
				if (!_OnPropertyNameValid)
				{
					Property prop = CodeRush.Source.ActiveProperty;
					_OnPropertyName = prop != null && prop.NameRange.Contains(SourcePoint);
					_OnPropertyNameValid = true;
				}
				return _OnPropertyName;
			}
		}
		public bool OnPropertyType
		{
			get
			{
				if (!_OnPropertyTypeValid)
				{
					Property prop = CodeRush.Source.ActiveProperty;
					_OnPropertyType = prop != null && prop.TypeRange.Contains(SourcePoint);
					_OnPropertyTypeValid = true;
				}
				return _OnPropertyType;
			}
		}
		public bool OnPropertyVisibility
		{
			get
			{
				if (!_OnPropertyVisibilityValid)
				{
					Property prop = CodeRush.Source.ActiveProperty;
					_OnPropertyVisibility = prop != null && prop.VisibilityRange.Contains(SourcePoint);
					_OnPropertyVisibilityValid = true;
				}
				return _OnPropertyVisibility;
			}
		}
		public char LeftChar
		{
			get
			{
				TextView textView = CodeRush.TextViews.Active;
				// Read live, like Line; '\0' or an empty string stands for no active view.
				return textView == null ? '\0' : textView.Caret.LeftChar;
			}
		}
		public string LeftText
		{
			get
			{
				TextView textView = CodeRush.TextViews.Active;
				return textView == null ? String.Empty : textView.Caret.LeftText;
			}
		}
		public char RightChar
		{
			get
			{
				TextView textView = CodeRush.TextViews.Active;
				return textView == null ? '\0' : textView.Caret.RightChar;
			}
		}
		public string RightText
		{
			get
			{
				TextView textView = CodeRush.TextViews.Active;
				return textView == null ? String.Empty : textView.Caret.RightText;
			}
		}
		/// <summary>
		/// Clears every Valid flag so that the next read of each cached property recomputes it. The
		/// old values stay in place and are ignored until then, so each cached property needs its
		/// flag listed here.
		/// </summary>
		void CaretMoved()
		{
			_CaretSourcePointValid = false;
			_OnDeclarationValid = false;
			_OnDeclarationNameValid = false;
			_OnDeclarationTypeValid = false;
			_OnDeclarationVisibilityValid = false;
			_OnDeclarationStartTokenValid = false;
			_OnMethodValid = false;
			_OnMethodNameValid = false;
			_OnMethodTypeValid = false;
			_OnMethodVisibilityValid = false;
			_OnPropertyValid = false;
			_OnPropertyNameValid = false;
			_OnPropertyTypeValid = false;
			_OnPropertyVisibilityValid = false;
		}
		void EventNexus_CaretMoved(CaretMovedEventArgs ea)
		{
			// The event arguments are ignored; any caret move invalidates all the cached answers
			// at once.
			CaretMoved();
		}
		#region Deprecated
		[Obsolete("Use CodeRush.Caret.ViewColumn"),
EditorBrowsable(EditorBrowsableState.Never)]
		public int Column { get { return ViewColumn; } }
		[Obsolete("Use CodeRush.Caret.DeleteLeft"),
EditorBrowsable(EditorBrowsableState.Never)]
		public void DeleteCharsLeft(int numChars)
		{
			DeleteLeft(numChars);
		}
		[Obsolete("Use CodeRush.Caret.DeleteRight"),
EditorBrowsable(EditorBrowsableState.Never)]
		public void DeleteCharsRight(int numChars)
		{
			DeleteRight(numChars);
		}
		[Obsolete("Use CodeRush.Caret.DeleteLeftWhiteSpace"),
EditorBrowsable(EditorBrowsableState.Never)]
		public int DeleteWhiteSpaceLeft()
		{
			return DeleteLeftWhiteSpace();
		}
		[Obsolete("Use CodeRush.Caret.DeleteRightWhiteSpace"),
EditorBrowsable(EditorBrowsableState.Never)]
		public int DeleteWhiteSpaceRight()
		{
			return DeleteRightWhiteSpace();
		}
		[Obsolete("Use CodeRush.Caret.SourcePoint"),
EditorBrowsable(EditorBrowsableState.Never)]
		public SourcePoint GetSourcePoint()
		{
			return SourcePoint;
		}
		[Obsolete("Use TextDocument.GetSurroundingText"),
EditorBrowsable(EditorBrowsableState.Never)]
		public void GetSurroundingText(TextDocument document, int lineNumber, int characterOffset, out string leftText, out string rightText)
		{
			// Unlike the active-document overload below, a null document throws instead of
			// yielding empty text.
			if (document == null)
				throw new ArgumentNullException("document");
			document.GetSurroundingText(lineNumber, characterOffset, out leftText, out rightText);
		}
		[Obsolete("Use TextDocument.GetSurroundingText"),
EditorBrowsable(EditorBrowsableState.Never)]
		public void GetSurroundingText(int lineNumber, int characterOffset, out string leftText, out string rightText)
		{
			TextDocument activeDocument = CodeRush.Documents.ActiveTextDocument;
			if (activeDocument == null)
			{
				// With no active document, both halves are empty instead of an exception being
				// thrown.
				leftText = string.Empty;
				rightText = string.Empty;
				return;
			}
			else
				activeDocument.GetSurroundingText(lineNumber, characterOffset, out leftText, out rightText);
		}
		[Obsolete("Use CodeRush.Language.IsComment"),
EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsComment(CaretLocation aCaretLocation)
		{
			// Counts five locations as comments, region declarations among them.
			return aCaretLocation == CaretLocation.InDocComment || aCaretLocation == CaretLocation.InSingleLineComment ||
				aCaretLocation == CaretLocation.InEmbeddedComment1 || aCaretLocation == CaretLocation.InEmbeddedComment2 || aCaretLocation == CaretLocation.InRegionDeclaration;
		}
		[Obsolete("Use CodeRush.Language.IsString"),
EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsString(CaretLocation aCaretLocation)
		{
			// Character quotes and string quotes both count as strings.
			return (aCaretLocation == CaretLocation.InCharQuotes || aCaretLocation == CaretLocation.InStringQuotes);
		}
		[Obsolete("Use CodeRush.Language.IsCode"),
EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsCode(CaretLocation aCaretLocation)
		{
			// Only class and method bodies count as code.
			return aCaretLocation == CaretLocation.InClass || aCaretLocation == CaretLocation.InMethod;
		}
		[Obsolete("Use CodeRush.Caret.LeftChar"),
EditorBrowsable(EditorBrowsableState.Never)]
		public char CharLeft { get { return LeftChar; } }
		[Obsolete("Use CodeRush.Caret.RightChar"),
EditorBrowsable(EditorBrowsableState.Never)]
		public char CharRight { get { return RightChar; } }
		[Obsolete("Use CodeRush.Caret.Column"),
EditorBrowsable(EditorBrowsableState.Never)]
		public int DisplayColumn { get { return Column; } }
		[Obsolete("Use CodeRush.Caret.Line"),
EditorBrowsable(EditorBrowsableState.Never)]
		public int LineNumber { get { return Line; } }
		[Obsolete("Use CodeRush.Caret.MoveTo"),
EditorBrowsable(EditorBrowsableState.Never)]
		public void Move(SourcePoint point, bool extend)
		{
			MoveTo(point, extend);
		}
		[Obsolete("Use CodeRush.Caret.MoveTo"),
EditorBrowsable(EditorBrowsableState.Never)]
		public void Move(SourcePoint point)
		{
			MoveTo(point);
		}
		[Obsolete("Use CodeRush.Caret.MoveTo"),
EditorBrowsable(EditorBrowsableState.Never)]
		public void Move(int line, int column, bool extend)
		{
			MoveTo(line, column, extend);
		}
		[Obsolete("Use CodeRush.Caret.MoveTo"),
EditorBrowsable(EditorBrowsableState.Never)]
		public void Move(int line, int column)
		{
			MoveTo(line, column); 
		}
		[Obsolete("Use CodeRush.Caret.MoveTo"),
EditorBrowsable(EditorBrowsableState.Never)]
		public void Move(int position, bool extend)
		{
			MoveTo(position, extend);
		}
		[Obsolete("Use CodeRush.Caret.MoveTo"),
EditorBrowsable(EditorBrowsableState.Never)]
		public void Move(int position)
		{
			MoveTo(position);
		}
		[Obsolete("Use CodeRush.Caret.MoveTo"),
EditorBrowsable(EditorBrowsableState.Never)]
		public void MoveToAbsoluteOffset(int offset)
		{
			MoveTo(offset);
		}
		[Obsolete("Use CodeRush.Caret.MoveTo"),
EditorBrowsable(EditorBrowsableState.Never)]
		public void MoveToAbsoluteOffset(int offset, bool extend)
		{
			MoveTo(offset, extend);
		}
		[Obsolete("Use CodeRush.Caret.MoveTo"),
EditorBrowsable(EditorBrowsableState.Never)]
		public void MoveToDisplayColumn(int line, int column)
		{
			MoveTo(line, column);
		}
		[Obsolete("Use CodeRush.Caret.MoveTo"),
EditorBrowsable(EditorBrowsableState.Never)]
		public void MoveToDisplayColumn(int line, int column, bool extend)
		{
			MoveTo(line, column, extend);
		}
		[Obsolete("Use CodeRush.Caret.MoveTo"),
EditorBrowsable(EditorBrowsableState.Never)]
		public void MoveToLineAndOffset(int line, int offset)
		{
			MoveTo(line, offset);
		}
		[Obsolete("Use CodeRush.Caret.MoveTo"),
EditorBrowsable(EditorBrowsableState.Never)]
		public void MoveToLineAndOffset(int line, int offset, bool extend)
		{
			MoveTo(line, offset, extend);
		}
		[Obsolete("Use CodeRush.Caret.MoveTo"),
EditorBrowsable(EditorBrowsableState.Never)]
		public void MoveToSourcePoint(SourcePoint point)
		{
			MoveTo(point);
		}
		[Obsolete("Use CodeRush.Caret.MoveTo"),
EditorBrowsable(EditorBrowsableState.Never)]
		public void MoveToSourcePoint(SourcePoint point, bool extend)
		{
			MoveTo(point, extend);
		}
		[Obsolete("Use CodeRush.Caret.DisplayColumn"),
EditorBrowsable(EditorBrowsableState.Never)]
		public int VirtualDisplayColumn
		{
			get
			{
				TextView textView = CodeRush.TextViews.Active;
				// Reads the caret's Column property, not ViewColumn as the deprecated Column above
				// does.
				return textView == null ? -1 : textView.Caret.Column;
			}
		}
		[Obsolete("Use CodeRush.Caret.LeftText"),
EditorBrowsable(EditorBrowsableState.Never)]
		public string TextLeft { get { return LeftText; } }
		[Obsolete("Use CodeRush.Caret.RightText"),
EditorBrowsable(EditorBrowsableState.Never)]
		public string TextRight { get { return RightText; } }
		[Obsolete("Use TextView.GetScreenPoint"),
EditorBrowsable(EditorBrowsableState.Never)]
		public Point ToScreenPos(SourcePoint point)
		{
			TextView textView = CodeRush.TextViews.Active;
			// Returns Point.Empty when no view is active; otherwise the view maps the source point
			// to the screen.
			return textView == null ? Point.Empty : textView.GetScreenPoint(point);
		}
		[Obsolete("Use TextView.GetScreenPoint"),
EditorBrowsable(EditorBrowsableState.Never)]
		public Point ToScreenPos(int line, int offset)
		{
			TextView textView = CodeRush.TextViews.Active;
			// Same mapping, but from a line and offset pair instead of a source point.
			return textView == null ? Point.Empty : textView.GetScreenPoint(line, offset);
		} 
		#endregion
	}
}
