using System.Drawing;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// A placeholder an expansion leaves in the code for the user to fill in: the text between two
	/// edit points, which follow the edits made around them. The start point is pushed by text
	/// typed at it only if it is pushable; the field grows at its end once EndIsPushable is set.
	/// </summary>
	public partial class TextField {
		readonly EditPoint _StartPoint;
		readonly EditPoint _EndPoint;
		readonly string _Description;
		readonly TextFieldType _FieldType;
		readonly bool _ClearOnFirstActivation;
		readonly string _IntellisenseProviderName;
		bool _WasActivated;
		bool _IsReleased;
		TextDocumentAdornment _Adornment;

		public TextField(EditPoint start, EditPoint end)
			: this(start, end, string.Empty, TextFieldType.Normal, false, null) {
		}
		public TextField(EditPoint start, EditPoint end, string description, TextFieldType fieldType, bool clearOnFirstActivation, string intellisenseProviderName) {
			_StartPoint = start;
			_EndPoint = end;
			_Description = description;
			_FieldType = fieldType;
			_ClearOnFirstActivation = clearOnFirstActivation;
			_IntellisenseProviderName = intellisenseProviderName;
		}
		/// <summary>Deletes the field's text; the field stays, empty, at its start.</summary>
		public void Clear() {
			TextDocument document = Document;
			if (document == null || Range.IsEmpty || Range.IsPoint)
				return;
			document.DeleteText(Range);
		}
		/// <summary>Frees the field's edit points; the field is not used after this.</summary>
		public void Release() {
			_IsReleased = true;
			RemoveAdornment();
			_StartPoint.Dispose();
			_EndPoint.Dispose();
		}
		public bool Contains(SourcePoint point) {
			return Start <= point && point <= End;
		}
		/// <summary>Enters the field: its text is selected (an empty field takes the caret), and the caret's move makes it the document's active field.</summary>
		public void Activate() {
			if (Range.IsPoint)
				CodeRush.Caret.MoveTo(Start);
			else
				CodeRush.Selection.SelectRange(Start, End);
		}
		/// <summary>Repaints the field's range, widened by the border drawn around it, in a GDI view.</summary>
		public void GdiInvalidate(TextView view, int border) {
			GdiInvalidate(view, Range, border);
		}
		/// <summary>Repaints the field, with its border, in every GDI view of its document.</summary>
		public void GdiInvalidate(int border) {
			GdiInvalidateViews(Range, border);
		}
		/// <summary>Repaints where the field stood before the latest edit, with its border, in every GDI view of its document.</summary>
		public void GdiInvalidateRecentRange(int border) {
			GdiInvalidateViews(new SourceRange(RecentStart, RecentEnd), border);
		}
		void GdiInvalidateViews(SourceRange range, int border) {
			TextDocument document = Document;
			if (document == null)
				return;
			foreach (TextView view in document.GetTextViews())
				GdiInvalidate(view, range, border);
		}
		static void GdiInvalidate(TextView view, SourceRange range, int border) {
			IGdiTextView gdiView = view as IGdiTextView;
			if (gdiView == null)
				return;
			Rectangle bounds = gdiView.GetRectangleFromRange(range);
			bounds.Inflate(border, border);
			gdiView.Invalidate(bounds);
		}
		/// <summary>Draws the field again through the text field engine's adornment, active or not (views that don't paint with GDI).</summary>
		internal void UpdateAdornment() {
			RemoveAdornment();
			TextDocument document = Document;
			ITextFieldEngine engine = TextFieldServices.Engine;
			if (document == null || engine == null || _IsReleased)
				return;
			_Adornment = engine.GetDocumentFieldAdornment(_StartPoint, _EndPoint, document.LastActiveField == this);
			document.AddAdornment(_Adornment);
		}
		internal void RemoveAdornment() {
			if (_Adornment == null)
				return;
			TextDocument document = Document;
			if (document != null)
				document.RemoveAdornment(_Adornment);
			_Adornment = null;
		}
		public bool IsReleased { get { return _IsReleased; } }
		public EditPoint StartPoint { get { return _StartPoint; } }
		public EditPoint EndPoint { get { return _EndPoint; } }
		public TextDocument Document { get { return _StartPoint.TextDocument; } }
		public SourcePoint Start { get { return _StartPoint.ToSourcePoint(); } }
		public SourcePoint End { get { return _EndPoint.ToSourcePoint(); } }
		public SourceRange Range { get { return new SourceRange(Start, End); } }
		/// <summary>Where the start stood before the latest edit moved it.</summary>
		public SourcePoint RecentStart { get { return new SourcePoint(_StartPoint.RecentLine, _StartPoint.RecentOffset); } }
		public SourcePoint RecentEnd { get { return new SourcePoint(_EndPoint.RecentLine, _EndPoint.RecentOffset); } }
		public string Description { get { return _Description; } }
		public TextFieldType FieldType { get { return _FieldType; } }
		public bool ClearOnFirstActivation { get { return _ClearOnFirstActivation; } }
		public bool WasActivated {
			get { return _WasActivated; }
			set { _WasActivated = value; }
		}
		public string IntellisenseProviderName { get { return _IntellisenseProviderName; } }
		/// <summary>A field that names an Intellisense provider opens its completions when entered.</summary>
		public bool ShowIntellisenseOnActivation { get { return !string.IsNullOrEmpty(_IntellisenseProviderName); } }
		public bool EndIsPushable {
			get { return _EndPoint.IsPushable; }
			set { _EndPoint.IsPushable = value; }
		}
	}
}
