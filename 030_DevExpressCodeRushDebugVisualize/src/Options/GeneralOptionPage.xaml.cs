/*
 * Code-behind of the options page registered under Editor / Debug Visualizer for all languages.
 * The constructor sets the page description and help address, then builds the XAML content, and
 * LoadOptions binds the page to the GeneralOptions container. Two properties return label texts
 * for the expression-preview display choices, and each one formats the CTRL+F1 shortcut into its
 * text.
 */
using System.ComponentModel;
using System.Windows;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Foundation.Options;
using DevExpress.CodeRush.DebugVisualizer.Options;
using DevExpress.CodeRush.Platform.Options;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Wpf;
using DevExpress.CodeRush.Platform.Debugger;
using DevExpress.CodeRush.Platform.Diagnostics;

namespace DevExpress.CodeRush.DebugVisualizer.Options {
	[LanguageSupport("All Languages")]
	[RegisterOptionsPage("Editor", "Debug Visualizer")]
	public partial class GeneralOptionPage : OptionsPage {
		public GeneralOptionPage() {
			Description = "The Debug Visualizer simplifies code debugging. It supplements your code with visual elements that helps you understand the current execution state better. You can configure various Debug Visualizer options on this page.";
			Uri = new System.Uri("https://docs.example/#CodeRushForRoslyn/CustomDocument115769");
			InitializeComponent();
		}
		protected override OptionsContainer LoadOptions() {
			// Ties the page to the GeneralOptions container, so its controls read and edit those
			// settings.
			return base.LoadOptions<GeneralOptions>();
		}
		public string OnlyWhenRoomIsAvailable {
			get { return string.Format("Only when room is available ({0} to reveal expression previews)", "CTRL+F1"); }
		}
		public string OnlyOnDemand {
			get { return string.Format("Only on demand ({0} to reveal expression previews)", "CTRL+F1"); }
		}
	}
}
