using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	#region EditorMouseHoverEventHandler Event Arguments
	/// <summary>
	/// Has no sender; handlers receive only the hover arguments.
	/// </summary>
	public delegate void EditorMouseHoverEventHandler(EditorMouseHoverEventArgs ea);
	#endregion

	/// <summary>
	/// Tells where in the view the mouse rests. A view reuses one instance: SetValues fills it
	/// before the event and ClearValues empties it after.
	/// </summary>
	public class EditorMouseHoverEventArgs : EditorEventArgs {
		private SourcePoint _Position;

		public EditorMouseHoverEventArgs() {
		}
		protected internal override void ClearValues() {
			base.ClearValues();
			_Position = SourcePoint.Empty;
		}
		protected internal void SetValues(TextView view, SourcePoint position) {
			SetValues(view);
			_Position = position;
		}
		public SourcePoint Position {
			get { return _Position; }
		}
	}
}
