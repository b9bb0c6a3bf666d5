using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using ValbeTix;
using Xunit;
using Assert = Xunit.Assert;

namespace CoreTests {
	/// <summary>
	/// A page of a plug-in, as the loader registers it. It has no category: under Mono a category joins
	/// its page name with '/', while the dialog names pages with '\\' as on Windows.
	/// </summary>
	public class SamplePage : OptionsPage {
		public static string GetCategory() { return string.Empty; }
		public static string GetPageName() { return "Sample Page"; }
		public override string Category { get { return GetCategory(); } }
		public override string PageName { get { return GetPageName(); } }
	}

	public class OptionsDialogTests {
		[Fact]
		public void OptionsActionOpensTheDialogOnTheRequestedPage() {
			Core.Start();
			if (!CodeRush.Options.IsRegistered(typeof(SamplePage)))
				CodeRush.Options.Register(typeof(SamplePage));
			string fullName = CodeRush.Options.GetFullName(typeof(SamplePage));
			// The dialog's own page sets whether it opens modal; here it doesn't, so the test goes on.
			OptOptionsSettings settings = new OptOptionsSettings();
			settings.IsModal = false;
			settings.Write(OptOptionsDialog.Storage);
			OptionsPlugIn plugIn = new OptionsPlugIn();
			try {
				plugIn.DisplayIntegratedOptions(fullName);
				Assert.True(plugIn.OptionsFormIsShown);
				IntegratedOptionsForm form = (IntegratedOptionsForm)CodeRush.Options.IntegratedOptionsDialog;
				Assert.Equal(fullName, form.FullName);
				Assert.IsType<SamplePage>(form.GetPreparedPage(typeof(SamplePage)));
				form.Close();
				Application.DoEvents();
				Assert.False(plugIn.OptionsFormIsShown);
				Assert.Null(CodeRush.Options.IntegratedOptionsDialog);
			}
			finally {
				plugIn.FinalizePlugIn();
			}
		}

		[Fact]
		public void HistoryListGoesBackAndForward_AndAddingAfterGoingBackDropsTheForwardItems() {
			ValbeTix.HistoryList history = new ValbeTix.HistoryList();
			object selected = null;
			history.ItemSelected += (sender, e) => selected = e.Item;
			history.Add("A");
			history.Add("B");
			history.Add("C");
			Assert.Equal("B", history.GoBack());
			Assert.Equal("A", history.GoBack());
			Assert.False(history.CanGoBack);
			history.Add("D");
			Assert.Equal("D", selected);
			Assert.False(history.CanGoForward);
			Assert.Equal("A", history.GoBack());
			Assert.Equal("D", history.GoForward());
		}
	}
}
