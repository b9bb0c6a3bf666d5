using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using TelraTia;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	public class HintOptionsTests {
		[Fact]
		public void ActionHintsPageSetsAndStoresAHintsDisplayLimit() {
			Core.Start();
			// The loader registers the option pages of the plug-in assemblies it loads.
			CodeRush.Options.Register(typeof(OptActionHints));
			FeatureGroup navigation = new FeatureGroup("Navigation");
			navigation.Add(new HintStats("Jump to Symbol"));
			CodeRush.ActionHint.InitializeHintManager();
			CodeRush.ActionHint.HintManager.Add(navigation);
			CodeRush.ActionHint.SaveHintManagerSettings();

			using (OptActionHints page = new OptActionHints()) {
				page.OnPreparePage(string.Empty);
				HintsTreeList hints = (HintsTreeList)page.Controls.Find("lstActionHints", true)[0];
				HintsDisplaySettings settings = (HintsDisplaySettings)page.Controls.Find("hsSettings", true)[0];
				Assert.Equal("Navigation", hints.TreeList.Nodes[0].GetDisplayText(0));
				hints.TreeList.FocusedNode = hints.TreeList.Nodes[0].Nodes[0];
				Assert.True(settings.Enabled);
				((SpinEdit)page.Controls.Find("edtDisplayLimit", true)[0]).Value = 3;
				((CheckEdit)page.Controls.Find("chkPerSession", true)[0]).Checked = true;
				bool close = true;
				page.OnCommitChanges(ref close);
			}
			CodeRush.ActionHint.InitializeHintManager();
			HintStats stats = CodeRush.ActionHint.HintManager.Find("Navigation").Find("Jump to Symbol");
			Assert.Equal(3, stats.DisplayLimit);
			Assert.True(stats.PerSessionDisplayLimits);
			Assert.True(stats.Enabled);
		}

		[Fact]
		public void ActionHintsPageStoredAsOffGreysOutTheSettingsAndTheHints() {
			Core.Start();
			CodeRush.Options.Register(typeof(OptActionHints));
			FeatureGroup navigation = new FeatureGroup("Navigation");
			navigation.Add(new HintStats("Jump to Symbol"));
			CodeRush.ActionHint.InitializeHintManager();
			CodeRush.ActionHint.HintManager.Add(navigation);
			CodeRush.ActionHint.SaveHintManagerSettings();
			using (DecoupledStorage storage = OptActionHints.Storage)
				storage.WriteBoolean("Preferences", "Enabled", false);
			try {
				using (OptActionHints page = new OptActionHints()) {
					page.OnPreparePage(string.Empty);
					foreach (string name in new[] { "grpOptions", "lstActionHints", "hsSettings" })
						Assert.False(page.Controls.Find(name, true)[0].Enabled, name);
				}
			} finally {
				using (DecoupledStorage storage = OptActionHints.Storage)
					storage.WriteBoolean("Preferences", "Enabled", true);
			}
		}

		[Fact]
		public void BigHintsPageCancelledLeavesTheLiveFadesAsTheyWere() {
			Core.Start();
			CodeRush.Options.Register(typeof(OptBigHints));
			CodeRush.BigHint.FadeIn = true;
			CodeRush.BigHint.FadeOut = true;
			using (OptBigHints page = new OptBigHints()) {
				page.OnPreparePage(string.Empty);
				page.OnCancelChanges();
			}
			Assert.True(CodeRush.BigHint.FadeIn);
			Assert.True(CodeRush.BigHint.FadeOut);
		}

		[Fact]
		public void HintingEngineGivesTheHintsTheShortcutPagesStoredSettings() {
			Core.Start();
			using (DecoupledStorage storage = OptShortcutHints.Storage) {
				storage.WriteBoolean("Settings", "Enabled", false);
				storage.WriteInt32("Settings", "Animation", (int)AnimationSpeed.Fast);
			}
			// The loader creates the plug-in (an internal class); the designer's EndInit initializes it.
			StandardPlugIn engine = (StandardPlugIn)System.Activator.CreateInstance(typeof(OptShortcutHints).Assembly.GetType("TelraTia.HintingEngine"));
			try {
				Assert.False(CodeRush.Hints.Settings.ShortcutsHintsEnabled);
				Assert.Equal(AnimationSpeed.Fast, CodeRush.Hints.Settings.ShortcustHintAnimationSpeed);
			} finally {
				engine.FinalizePlugIn();
			}
		}
	}
}
