using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using BelvaVo;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Extensions;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	public class IntellassistTests {
		[Fact]
		public void EngineRegistersWithTheCore_AndSuspensionsNest() {
			Core.Start();
			// The designer's EndInit initializes the plug-in, which registers it as the core's engine.
			IntellassistEnginePlugIn engine = new IntellassistEnginePlugIn();
			try {
				CodeRush.Intellassist.Suspend();
				CodeRush.Intellassist.Suspend();
				CodeRush.Intellassist.Resume();
				Assert.True(CodeRush.Intellassist.Suspended);
				CodeRush.Intellassist.Resume();
				Assert.False(CodeRush.Intellassist.Suspended);
				Assert.False(CodeRush.Intellassist.Active);
			}
			finally {
				engine.FinalizePlugIn();
			}
		}

		static T Control<T>(Control page, string name) where T : Control {
			return (T)page.Controls.Find(name, true)[0];
		}

		[Fact]
		public void SetupPageReadsTheOlderFlags_AndStoresTheChoicesInTheGroupedSections() {
			Core.Start();
			// The loader registers the page types of a plug-in assembly it loads.
			if (!CodeRush.Options.IsRegistered(typeof(OptIntellassistSetup)))
				CodeRush.Options.Register(typeof(OptIntellassistSetup));
			using (DecoupledStorage storage = OptIntellassistSetup.Storage) {
				storage.LanguageID = string.Empty;
				storage.Clear();
				storage.WriteBoolean("Preferences", "SortAlpha", true);
				storage.WriteBoolean("Preferences", "Enabled", false);
			}
			using (OptIntellassistSetup page = new OptIntellassistSetup()) {
				page.OnPreparePage(string.Empty);
				Assert.True(Control<CheckEdit>(page, "chkSortOrderAlpha").Checked);
				Assert.False(Control<CheckEdit>(page, "cbEnabled").Checked);
				Control<CheckEdit>(page, "chkSortOrderLength").Checked = true;
				Control<CheckEdit>(page, "cbEnabled").Checked = true;
				bool close = true;
				page.OnCommitChanges(ref close);
			}
			IntellassistSettings settings = new IntellassistSettings();
			settings.Load();
			Assert.Equal(IntellassistOrder.Length, settings.SortOrder);
			Assert.True(settings.Enabled);
			using (DecoupledStorage storage = OptIntellassistSetup.Storage)
				Assert.False(storage.ValueExists("Preferences", "SortAlpha"));
		}
	}
}
