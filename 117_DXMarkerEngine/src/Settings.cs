/*
 * Derives from the CodeRush marker settings type without adding members.
 */
using DevExpress.CodeRush.Core.Markers;

namespace DX_MarkerEngine {
	public class Settings : DevExpress.CodeRush.Core.Markers.Settings
	{

		public Settings ()
		{

		}
	}
}
