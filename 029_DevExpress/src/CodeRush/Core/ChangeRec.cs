/*
 * Base record for one line-level difference. It holds the change kind, the line in the modified
 * and source text, the code on each side, and Koef, which ChangeRecComparer uses to order records
 * of the same kind on the same line. Only subclasses can build one, and Koef starts at zero.
 * Modified line, source line and modified code can be changed afterwards; kind and source code
 * cannot.
 */
using System.ComponentModel;

using DevExpress.CodeRush.StructuralParser;
using System.Collections.Specialized;
namespace DevExpress.CodeRush.Core {
	public class ChangeRec {
		int _Koef;
		CodeChangeKind _ChangeKind;
		int _ModifiedLine;
		int _SourceLine;
		string _ModifiedCode;
		string _SourceCode;
		protected ChangeRec(CodeChangeKind changeKind, int modifiedLine, int sourceLine, string modifiedCode, string sourceCode) {
			_Koef = 0;
			_ChangeKind = changeKind;
			_ModifiedLine = modifiedLine;
			_SourceLine = sourceLine;
			_ModifiedCode = modifiedCode;
			_SourceCode = sourceCode;
		}////////////////////////////////////////////////////////////////////////
		string[] ToStringAr(StringCollection col) {
			if (col == null || col.Count == 0)
				return new string[0];
			string[] ar = new string[col.Count];
			for (int i = 0; i < col.Count; i++)
				ar[i] = col[i];
			return ar;
		}
		public TextViewLineMarker ToTextViewLineMarker(TextView view, SourcePoint restorePoint) {
			if (view == null)
				return null;
			if (_ModifiedLine == 0)
				return new TextViewLineMarker(view, restorePoint, _ChangeKind, _ModifiedCode);
			return new TextViewLineMarker(view, restorePoint.Line + _ModifiedLine, _ChangeKind, _ModifiedCode);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int Koef {
			get { return _Koef; }
			set { _Koef = value; }
		}
		public CodeChangeKind ChangeKind { get { return _ChangeKind; } }
		public int ModifiedLine {
			get { return _ModifiedLine; }
			set {
				if (_ModifiedLine == value)
					return;
				_ModifiedLine = value;
			}
		}
		public int SourceLine {
			get { return _SourceLine; }
			set {
				if (_SourceLine == value)
					return;
				_SourceLine = value;
			}
		}
		public string ModifiedCode {
			get { return _ModifiedCode; }
			set {
				if (_ModifiedCode == value)
					return;
				_ModifiedCode = value;
			}
		}
		public string SourceCode { get { return _SourceCode; } }
	}
}
