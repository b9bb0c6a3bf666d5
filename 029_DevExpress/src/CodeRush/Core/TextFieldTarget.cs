using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Where the caret goes once the fields of an expansion are accepted, with a template to
	/// expand there. Its points follow the edits made before it.
	/// </summary>
	public class TextFieldTarget {
		/// <summary>A document has no target until an expansion sets one.</summary>
		public static readonly TextFieldTarget Default = null;

		readonly EditPoint _StartPoint;
		readonly EditPoint _EndPoint;
		readonly string _Template;
		SourcePoint _Start;

		public TextFieldTarget(EditPoint start, EditPoint end)
			: this(start, end, null) {
		}
		public TextFieldTarget(EditPoint start, EditPoint end, string template) {
			_StartPoint = start;
			_EndPoint = end;
			_Template = template;
			RefreshStartPosition();
		}
		/// <summary>Reads again where the start point now stands.</summary>
		public void RefreshStartPosition() {
			_Start = _StartPoint.ToSourcePoint();
		}
		public void MakePushable() {
			_StartPoint.IsPushable = true;
			_EndPoint.IsPushable = true;
		}
		/// <summary>Moves the caret to the target and expands its template there, if it has one.</summary>
		public void Activate() {
			RefreshStartPosition();
			CodeRush.Caret.MoveTo(_Start);
			if (!string.IsNullOrEmpty(_Template))
				CodeRush.Templates.ExpandTemplate(_Template);
		}
		public SourcePoint Start { get { return _Start; } }
		public string Template { get { return _Template; } }
	}
}
