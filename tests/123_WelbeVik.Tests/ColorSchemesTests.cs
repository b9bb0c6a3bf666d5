using System.ComponentModel;
using System.Drawing;
using DevExpress.CodeRush.Core;
using WelbeVik;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	public class ColorSchemesTests {
		[Fact]
		public void ASavedColorIsKeptInTheActiveScheme_AndAppliedBackToItsGroup() {
			Core.Start();
			// A plug-in's colour group registers with the core at the end of its designer's initialization.
			ColorSettingGroup group = new ColorSettingGroup("Test Colors");
			ColorSetting back = new ColorSetting("Back", "Background", Color.White);
			((ISupportInitialize)group).BeginInit();
			group.Items.Add(back);
			((ISupportInitialize)group).EndInit();
			// The designer's EndInit initializes the plug-in, which registers it as the core's engine.
			ColorSchemesEngine engine = new ColorSchemesEngine();
			try {
				back.Color = Color.Blue;
				CodeRush.Color.Save(back);
				back.Color = Color.Green;

				// Reloading the schemes (the options' "reload all") applies the active one to the groups.
				CodeRush.Options.ReloadAll();

				Assert.Equal(Color.Blue.ToArgb(), back.Color.ToArgb());
			}
			finally {
				engine.FinalizePlugIn();
			}
		}

		[Fact]
		public void ANewSchemeIsCopiedFromTheActiveOne_WhenThatIsNotLoadedYet() {
			Core.Start();
			ColorSchemes themes = new ColorSchemes();
			themes.AddNew("My Scheme");
			Assert.Equal("My Scheme", themes.ActiveTheme.Name);
		}
	}
}
