namespace DevExpress.CodeRush.Core {
	public partial class ShortcutsHintRow {
		/// <summary>A row of the action's key with its behavior and icon, named and styled (create method stub's designer code).</summary>
		public ShortcutsHintRow(string actionName, string behavior, BehaviorIcon icon, string rowName, RowStyle rowStyle) : this(actionName, behavior, icon) {
			_RowName = rowName;
			_RowStyle = rowStyle;
		}
	}
}
