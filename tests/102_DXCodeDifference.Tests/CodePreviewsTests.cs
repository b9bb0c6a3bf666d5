using System;
using System.IO;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DX_CodeDifference;
using Microsoft.Win32;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	public class CodePreviewsTests {
		[Fact]
		public void ChosenContrastEmphasisIsCommittedAndACancelGoesBack() {
			// The page is made before the core starts: its code view takes the editor's font from the
			// IDE's font and colour service once the core runs, and that service isn't here.
			using (OptCodePreviews page = new OptCodePreviews()) {
				// The IDE's settings are read under its registry root, in a machine registry of the
				// test's own (Mono's registry folder); it knows no language service.
				Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Core.SettingsHome, "registry"));
				const string root = @"Software\Microsoft\VisualStudio\14.0";
				Registry.LocalMachine.CreateSubKey(root + @"\Languages\Language Services").Close();
				Core.Host.Answers["get_RegistryRoot"] = root;
				Core.Start();
				// The loader registers the option pages of the plug-in assemblies it loads.
				CodeRush.Options.Register(typeof(OptCodePreviews));
				CodeEmphasisSettings.Instance.RestoreDefaults();
				page.OnPreparePage(string.Empty);
				CheckEdit contrast = (CheckEdit)page.Controls.Find("rbnAdjustContrast", true)[0];
				TrackBarControl contrastBar = (TrackBarControl)page.Controls.Find("trkContrast", true)[0];
				Assert.False(contrastBar.Enabled);
				contrast.Checked = true;
				Assert.Equal(EmphasisStyle.UseContrast, CodeEmphasisSettings.Instance.Style);
				Assert.True(contrastBar.Enabled);
				Assert.False(((CheckEdit)page.Controls.Find("rbnHighlight", true)[0]).Checked);
				bool close = true;
				page.OnCommitChanges(ref close);

				page.OnPreparePage(string.Empty);
				((CheckEdit)page.Controls.Find("rbnHighlight", true)[0]).Checked = true;
				Assert.Equal(EmphasisStyle.Highlight, CodeEmphasisSettings.Instance.Style);
				page.OnCancelChanges();
			}
			Assert.Equal(EmphasisStyle.UseContrast, CodeEmphasisSettings.Instance.Style);
			using (DecoupledStorage storage = new DecoupledStorage(@"Editor\Painting\Code Previews"))
				Assert.True(storage.ReadBoolean("Emphasis", "AdjustContrast", false));
		}
	}
}
