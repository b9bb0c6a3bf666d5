using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.UserControls;
using ElmeLix;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	public class LinkedIdentifiersTests {
		static T Control<T>(Control page, string name) where T : Control {
			return (T)page.Controls.Find(name, true)[0];
		}

		[Fact]
		public void EngineAnswersTheCoresLinkedIdentifierCalls_UntilItIsFinalized() {
			Core.Start();
			// The designer's EndInit initializes the plug-in, which registers it as the core's engine.
			LinkedIdentifiersPlugIn engine = new LinkedIdentifiersPlugIn();
			try {
				CodeRush.LinkedIdentifiers.LockDelete();
				CodeRush.LinkedIdentifiers.LockDelete();
				CodeRush.LinkedIdentifiers.UnlockDelete();
				Assert.True(engine.DeleteLocked);
				Assert.True(CodeRush.LinkedIdentifiers.DeleteLocked);
				CodeRush.LinkedIdentifiers.UnlockDelete();
				Assert.False(CodeRush.LinkedIdentifiers.DeleteLocked);
			}
			finally {
				engine.FinalizePlugIn();
			}
			engine.LockDelete();
			Assert.False(CodeRush.LinkedIdentifiers.DeleteLocked);
		}

		[Fact]
		public void OptionPageStoresTheLinkColours_AndTheEngineSettingsReadThemBack() {
			Core.Start();
			if (!CodeRush.Options.IsRegistered(typeof(OptLinkedIdentifiers)))
				CodeRush.Options.Register(typeof(OptLinkedIdentifiers));
			using (DecoupledStorage storage = OptLinkedIdentifiers.Storage)
				storage.Clear();
			using (OptLinkedIdentifiers page = new OptLinkedIdentifiers()) {
				page.OnPreparePage(string.Empty);
				Assert.Equal(LinkedIdentifierSettings.DEFAULT_BorderColor.ToArgb(), Control<ColorSwatch>(page, "clrLineColor").Color.ToArgb());
				Control<ColorSwatch>(page, "clrLineColor").Color = Color.FromArgb(10, 20, 30);
				Control<ColorSwatch>(page, "clrFillColor").Color = Color.FromArgb(40, 50, 60);
				bool close = true;
				page.OnCommitChanges(ref close);
			}
			LinkedIdentifierSettings settings = new LinkedIdentifierSettings();
			using (DecoupledStorage storage = OptLinkedIdentifiers.Storage)
				settings.Load(storage);
			Assert.Equal(Color.FromArgb(10, 20, 30).ToArgb(), settings.BorderColor.ToArgb());
			// The links are filled with the stored back colour, nearly transparent.
			Assert.Equal(Color.FromArgb(37, 40, 50, 60), settings.FillColor);
		}

		[Fact]
		public void DeferredPropagationIsOnUntilTheLinkedIdentifierPageStoresItOff() {
			Core.Start();
			using (DecoupledStorage storage = OptLinkedIdentifiers.Storage)
				storage.Clear();
			Assert.True(LinkedIdentifierOptions.Load().UseDeferredPropogation);
			LinkedIdentifierOptions options = new LinkedIdentifierOptions();
			options.UseDeferredPropogation = false;
			options.Save();
			Assert.False(LinkedIdentifierOptions.Load().UseDeferredPropogation);
		}

		[Fact]
		public void EachClosedFileLinkGetsTheTypedTextThroughItsOwnAffixOnly() {
			Assembly elmeLix = typeof(LinkedIdentifiersPlugIn).Assembly;
			Type collection = elmeLix.GetType("ElmeLix.ClosedFileLidCollection");
			object links = Activator.CreateInstance(collection, true);
			MethodInfo add = collection.GetMethod("Add", new[] { elmeLix.GetType("ElmeLix.MultiDocumentLidFile"), typeof(SourceRange),
				typeof(LinkType), typeof(Propagation), typeof(string), typeof(LinkedIdentifierAffix) });
			foreach (string prefix in new[] { "Get", "Set" }) {
				LinkedIdentifierAffix affix = new LinkedIdentifierAffix(null, null);
				affix.LinkInTextFunc = text => prefix + text;
				add.Invoke(links, new object[] { null, new SourceRange(1, 1, 1, 5), default(LinkType), Propagation.Always, null, affix });
			}
			FileChangeCollection changes = (FileChangeCollection)collection.GetMethod("GetChanges").Invoke(links, new object[] { "Person.cs", "Name", null, false });
			Assert.Equal(new[] { "GetName", "SetName" }, changes.Cast<FileChange>().Select(change => change.Text));
		}
	}
}
