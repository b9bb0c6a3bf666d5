using DevExpress.CodeRush.Foundation.Actions;

namespace DevExpress.CodeRush.Foundation.About {
	/// <summary>
	/// Shows what is installed: the product and its version. It stays at hand when the licence keeps
	/// the engine's features from loading (the package's emergency commands run it).
	/// </summary>
	[ExportAction]
	public class ShowAboutDialogAction : ActionBase {
		public const string Name = "ShowAboutDialog";

		public override string ActionName {
			get { return Name; }
		}
		public override string ButtonText {
			get { return "About CodeRush"; }
		}

		/// <summary>The product and the version of the installed engine.</summary>
		public static string GetAboutText() {
			return string.Format("CodeRush {0}", new DefaultCodeRushVersionService().GetRealVersion());
		}

		protected override void ExecuteAction(ActionExecuteInfo info) {
			System.Windows.MessageBox.Show(GetAboutText(), ButtonText);
			info.Handled = true;
		}
	}
}
