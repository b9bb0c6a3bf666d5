/*
 * Holds a set of shortcut hint rows; SetValues and the virtual ClearValues let an instance be
 * refilled or reset.
 */
namespace DevExpress.CodeRush.Core
{
	public class GetAvailableShortcutsEventArgs
	{
		private ShortcutsHintRows _AvailableShortcuts;

		public GetAvailableShortcutsEventArgs()
		{
			ClearValues();
		}
		public GetAvailableShortcutsEventArgs(ShortcutsHintRows availableShortcuts)
		{
			SetValues(availableShortcuts);
		}
		protected internal void SetValues(ShortcutsHintRows availableShortcuts)
		{
			_AvailableShortcuts = availableShortcuts;
		}
		protected internal virtual void ClearValues()
		{
			_AvailableShortcuts = null;
		}
		/// <summary>
		/// With no rows the null prints as nothing, giving "{AvailableShortcuts = }".
		/// </summary>
		public override string ToString()
		{
			return "{"+string.Format("AvailableShortcuts = {0}", _AvailableShortcuts)+"}";
		}
		public ShortcutsHintRows AvailableShortcuts { get { return _AvailableShortcuts; } }
	}
}
