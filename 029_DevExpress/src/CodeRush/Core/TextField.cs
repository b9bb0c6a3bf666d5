using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// A placeholder an expansion leaves in the code for the user to fill in: the text between two
	/// edit points, which follow the edits made around them. The start point is pushed by text
	/// typed at it only if it is pushable; the field grows at its end once EndIsPushable is set.
	/// </summary>
	public class TextField {
		readonly EditPoint _StartPoint;
		readonly EditPoint _EndPoint;
		readonly string _Description;
		readonly TextFieldType _FieldType;
		readonly bool _ClearOnFirstActivation;
		readonly string _IntellisenseProviderName;
		bool _WasActivated;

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
			_StartPoint.Dispose();
			_EndPoint.Dispose();
		}
		public bool Contains(SourcePoint point) {
			return Start <= point && point <= End;
		}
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
