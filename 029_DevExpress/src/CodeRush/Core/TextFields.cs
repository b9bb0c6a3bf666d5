using System.Collections;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// The text fields of one document, in the order they were added.
	/// </summary>
	public partial class TextFields : IEnumerable {
		readonly ArrayList _Fields = new ArrayList();

		public void Add(TextField field) {
			if (field != null)
				_Fields.Add(field);
		}
		public void Remove(TextField field) {
			_Fields.Remove(field);
			if (field != null)
				field.RemoveAdornment();
		}
		public void Clear() {
			foreach (TextField field in _Fields)
				field.RemoveAdornment();
			_Fields.Clear();
		}
		/// <summary>Draws every field again, the active one as active.</summary>
		public void UpdateFieldAdornments() {
			foreach (TextField field in _Fields)
				field.UpdateAdornment();
		}
		/// <summary>The field holding the point; the last added wins where fields nest.</summary>
		public TextField GetFieldAt(SourcePoint point) {
			for (int i = _Fields.Count - 1; i >= 0; i--) {
				TextField field = this[i];
				if (field.Contains(point))
					return field;
			}
			return null;
		}
		/// <summary>The field whose range before the latest edit held the point.</summary>
		public TextField GetRecentFieldAt(SourcePoint point) {
			for (int i = _Fields.Count - 1; i >= 0; i--) {
				TextField field = this[i];
				if (field.RecentStart <= point && point <= field.RecentEnd)
					return field;
			}
			return null;
		}
		/// <summary>The nearest field starting after the point; with none, the first field of the document.</summary>
		public TextField FindFieldAfter(SourcePoint point) {
			TextField nearest = null;
			TextField first = null;
			foreach (TextField field in _Fields) {
				SourcePoint start = field.Start;
				if (first == null || start < first.Start)
					first = field;
				if (start > point && (nearest == null || start < nearest.Start))
					nearest = field;
			}
			return nearest ?? first;
		}
		public TextField FindFieldAfter(int line, int offset) {
			return FindFieldAfter(new SourcePoint(line, offset));
		}
		/// <summary>The nearest field ending before the point; with none, the last field of the document.</summary>
		public TextField FindFieldBefore(SourcePoint point) {
			TextField nearest = null;
			TextField last = null;
			foreach (TextField field in _Fields) {
				SourcePoint start = field.Start;
				if (last == null || start > last.Start)
					last = field;
				if (field.End < point && (nearest == null || start > nearest.Start))
					nearest = field;
			}
			return nearest ?? last;
		}
		/// <summary>
		/// Lets the end of every field grow with text typed at it; set once an expansion is done,
		/// so the text it still inserts does not stretch fields made earlier.
		/// </summary>
		public void MakeEndPointsPushable() {
			foreach (TextField field in _Fields)
				field.EndIsPushable = true;
		}
		public int Count { get { return _Fields.Count; } }
		public TextField this[int index] { get { return (TextField)_Fields[index]; } }
		public IEnumerator GetEnumerator() {
			return _Fields.GetEnumerator();
		}
	}
}
