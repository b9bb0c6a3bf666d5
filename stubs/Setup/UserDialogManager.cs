// Stand-in for the product's licence dialogs, which lead to the maker's licence server to unlock
// the product; it can't be had here. The dialog unlocks nothing: it tells the log that the
// product stays locked.
using DevExpress.CodeRush.Platform.Diagnostics;

namespace DevExpress.CodeRush.Platform.Setup {
	public class UserDialogManager {
		static readonly UserDialogManager instance = new UserDialogManager();

		public static UserDialogManager Instance {
			get { return instance; }
		}

		public void ShowDialog(DialogKind kind, bool modal) {
			Log.SendWarning("{0}: CodeRush stays locked; no licence can be had here.", kind);
		}
	}
}
