/*
 * Shows a color-settings page for exception and stack trace display, with a live HTML preview. A
 * fixed sample exception text is parsed into ExceptionInfo, rendered by ExceptionHtmlReportBuilder
 * into the HtmlReport's output file, and the page's browser navigates to that file. Each color
 * change in the list reruns this path. GetPreview runs it too, then returns a new browser pointed
 * at the same file. Options and Report are created on first access and reused afterwards.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;

namespace CR_DebuggerVisualizer.Options {
	[UserLevel(UserLevel.NewUser)]
	public partial class OptExceptionWindow : OptionsPage, IColorSamplePreviewProvider {
		/// <summary>
		/// Parsed again on every preview rebuild; the Foo1/Foo2/Foo3 frames repeat in a cycle, so
		/// the sample has recurring stack lines for the forced compaction setting to act on.
		/// </summary>
		private const string SampleExceptionString = "System.IndexOutOfRangeException was unhandled\r\n  HResult=-2146233080\r\n  Message=Index was outside the bounds of the array.\r\n  Source=mscorlib\r\n  StackTrace:\r\n       at System.String.get_Chars(Int32 index)\r\n       at My.Namespace.MyClass.Foo3(Int32 foo) in c:\\my\\path\\MyClass.cs:line 49\r\n       at My.Namespace.MyClass.get_Foo2() in c:\\my\\path\\MyClass.cs:line 41\r\n       at My.Namespace.MyClass.Foo1(Int32 y) in c:\\my\\path\\MyClass.cs:line 34\r\n       at My.Namespace.MyClass.Foo3(Int32 y) in c:\\my\\path\\MyClass.cs:line 50\r\n       at My.Namespace.MyClass.get_Foo2() in c:\\my\\path\\MyClass.cs:line 41\r\n       at My.Namespace.MyClass.Foo1(Int32 y) in c:\\my\\path\\MyClass.cs:line 34\r\n       at My.Namespace.MyClass.Foo3(Int32 y) in c:\\my\\path\\MyClass.cs:line 50\r\n       at My.Namespace.MyClass.get_Foo2() in c:\\my\\path\\MyClass.cs:line 41\r\n       at My.Namespace.MyClass.Foo1(Int32 y) in c:\\my\\path\\MyClass.cs:line 34\r\n       at My.Namespace.Program.Main(String[] args) in c:\\my\\path\\Program.cs:line 40\r\n  InnerException: System.IndexOutOfRangeException was unhandled\r\n    HResult=-2146233080\r\n    Message=Index was outside the bounds of the array.\r\n    Source=mscorlib\r\n    StackTrace:\r\n         at System.String.get_Chars(Int32 index)\r\n    InnerException:";

		// Universal
		private ExceptionWindowOptions _Options;
		private HtmlReport _Report;
		private bool _Updating;
		
		public OptExceptionWindow() {
			InitializeComponent();
		}

		protected override void Initialize() {
			base.Initialize();
		}
		public static string GetCategory() {
			return "Tool Windows";
		}
		public static string GetPageName() {
			return "Exceptions and Stack Traces";
		}
		protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea) {
		}

		/// <summary>
		/// Load is called only on first access, so later reads return this same instance with any
		/// flags UpdateReport has set on it.
		/// </summary>
		private ExceptionWindowOptions Options {
			get {
				if (_Options == null) {
					_Options = new ExceptionWindowOptions();
					_Options.Load();
				}
				return _Options;
			}
		}
		private HtmlReport Report {
			get {
				if (_Report == null)
					_Report = new HtmlReport("Options - Exception");
				return _Report;
			}
		}


		/// <summary>
		/// The shared report file is rebuilt first, so the returned browser shows the current
		/// colors.
		/// </summary>
		public Control GetPreview(ColorSetting setting) {
			UpdateBrowser();
			WebBrowser result = new WebBrowser {
				AllowNavigation = false,
				AllowWebBrowserDrop = false,
				Dock = DockStyle.Fill,
				IsWebBrowserContextMenuEnabled = false,
				MinimumSize = new System.Drawing.Size(20, 20),
				Name = "wbSamplePreview",
				ScriptErrorsSuppressed = true,
				Size = new System.Drawing.Size(522, 154),
				TabStop = false,
				WebBrowserShortcutsEnabled = false
			};
			result.Navigate(Report.HtmlResultFile);
			return result;
		}
		private void UpdateReport() {
			// Clearing first makes each rebuild start from an empty report.
			Report.ClearHtml();
			// The five flags below are forced on the same Options instance given to the builder,
			// so the sample keeps fixed display settings.
			ExceptionHtmlReportBuilder builder = new ExceptionHtmlReportBuilder(ExceptionInfo.FromString(SampleExceptionString), this.Options);
			this.Options.AutomaticallyPasteFromClipboard = false;
			this.Options.CompactRecurrentStackLines = true;
			this.Options.OutlineLines = true;
			this.Options.DisplayHResult = true;
			this.Options.ShowStackInTreeView = false;

			Report.AddCssStyles(builder);
			Report.AddBody(builder);
			Report.BuildHtml();
		}
		private void UpdateBrowser() {
			// When the page's own browser is disposed, nothing is rebuilt, so GetPreview then
			// shows the file as last built.
			if (wbSamplePreview.IsDisposed) return;

			UpdateReport();
			// Refresh follows Navigate so that going back to the same file path reloads the
			// rewritten content.
			wbSamplePreview.Navigate(Report.HtmlResultFile);
			wbSamplePreview.Refresh();
		}
		/// <summary>
		/// Wired in InitializeComponent to the color list's ColorChanged event.
		/// </summary>
		private void lbColors_ColorChanged(object sender, EventArgs e) {
			UpdateBrowser();
		}
	}
}
