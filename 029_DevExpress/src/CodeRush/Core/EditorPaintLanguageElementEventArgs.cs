/*
 * Hands an EditorPaintEventArgs to handlers that run during node iteration, so each language
 * element is painted with the same paint state. A handler can't stop the iteration, because
 * SetStopIteration always passes false to the base.
 */
using System;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	public class EditorPaintLanguageElementEventArgs : NodeIterationEventArgs {
		#region Variables
		private EditorPaintEventArgs _PaintArgs;
		#endregion
		#region Constructor(s)
		internal EditorPaintLanguageElementEventArgs() { }
		internal EditorPaintLanguageElementEventArgs(EditorPaintEventArgs paintArgs) {
			SetValues(paintArgs);
		}
		protected internal override void ClearValues() {
			base.ClearValues();
			_PaintArgs = null;
		}
		#endregion
		#region Internal Methods
		/// <summary>
		/// Passes null to the base SetValues and keeps only the paint args.
		/// </summary>
		protected internal void SetValues(EditorPaintEventArgs paintArgs) {
			base.SetValues(null);
			_PaintArgs = paintArgs;
		}
		protected internal override void SetStopIteration(bool value) {
			// Override this setter to disable it!
			base.SetStopIteration(false);
		}
		#endregion
		#region Public Methods
		/// <summary>
		/// Formats the element's range and name, so an element named Foo spanning 3,4 to 3,10 gives
		/// "[3,4,3,10], Foo".
		/// </summary>
		public override string ToString() {
			if (LanguageElement == null)
				return base.ToString();
			SourceRange sourceRange = LanguageElement.Range;
			return string.Format("[{0},{1},{2},{3}], {4}", sourceRange.Start.Line, sourceRange.Start.Offset, sourceRange.End.Line, sourceRange.End.Offset, LanguageElement.Name);
		}
		#endregion
		#region Public Properties
		public EditorPaintEventArgs PaintArgs { get { return _PaintArgs; } }
		#endregion
	}
}
