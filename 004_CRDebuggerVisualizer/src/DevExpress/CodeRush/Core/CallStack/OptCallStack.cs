/*
 * Displays a call stack coloring options page whose preview is an HTML rendering of a fixed sample
 * stack trace. UpdateReport parses that trace, passes it to CallStackHtmlReportBuilder with the
 * page's options, and writes the HTML to the report's result file. GetPreview returns a new
 * browser that shows that file. A ColorChanged event from the color list rebuilds the report and
 * reloads the embedded browser. The category and page name together locate this page's storage and
 * the path Show opens.
 */
using System;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.UserControls;

namespace DevExpress.CodeRush.Core.CallStack {
	[UserLevel(UserLevel.NewUser)]
	public partial class OptCallStack : OptionsPage, IColorSamplePreviewProvider {
		private CallStackOptions _Options = null;
		private HtmlReport _Report = null;
		private bool _Updating = false;


		protected override void Initialize() {
			base.Initialize();
		}

		public static string GetCategory() {
			return "Editor\\Painting";
		}

		public static string GetPageName() {
			return "Call Stack";
		}

		protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea) {
		}

		/// <summary>
		/// Created on first use and kept for the life of the page, so every rebuild of the sample
		/// uses the same settings object.
		/// </summary>
		private CallStackOptions Options {
			get {
				if (_Options == null) {
					_Options = new CallStackOptions();
				}
				return _Options;
			}
		}

		/// <summary>
		/// Created once, and UpdateReport clears its HTML before each rebuild, so the same result
		/// file is rewritten rather than a new report being made per change.
		/// </summary>
		private HtmlReport Report {
			get {
				if (_Report == null) {
					_Report = new HtmlReport("Options - Call Stack");
				}
				return _Report;
			}
		}

		/// <summary>
		/// Rebuilds the sample first, then returns a new browser that fills its host and points at
		/// the same result file as the embedded preview.
		/// </summary>
		public Control GetPreview(ColorSetting setting) {
			UpdateReport();
			WebBrowser browser = new WebBrowser() { AllowNavigation = false, AllowWebBrowserDrop = false, Dock = DockStyle.Fill, IsWebBrowserContextMenuEnabled = false, MinimumSize = new System.Drawing.Size(20, 20), Name = "wbSamplePreview", ScriptErrorsSuppressed = true, Size = new System.Drawing.Size(522, 154), TabStop = false, WebBrowserShortcutsEnabled = false };
			browser.Navigate( Report.HtmlResultFile );
			return browser;
		}

		private void UpdateReport() {
			Report.ClearHtml();
			// The trace repeats the Foo3, get_Foo2, Foo1 sequence three times, so the sample has
			// recurrent lines for compaction to act on.
			CallStackInfo callStackInfo = CallStackInfo.FromString(
@"       at System.String.get_Chars(Int32 index)
       at My.Namespace.MyClass.Foo3(Int32 foo) in c:\my\path\MyClass.cs:line 49
       at My.Namespace.MyClass.get_Foo2() in c:\my\path\MyClass.cs:line 41
       at My.Namespace.MyClass.Foo1(Int32 y) in c:\my\path\MyClass.cs:line 34
       at My.Namespace.MyClass.Foo3(Int32 y) in c:\my\path\MyClass.cs:line 50
       at My.Namespace.MyClass.get_Foo2() in c:\my\path\MyClass.cs:line 41
       at My.Namespace.MyClass.Foo1(Int32 y) in c:\my\path\MyClass.cs:line 34
       at My.Namespace.MyClass.Foo3(Int32 y) in c:\my\path\MyClass.cs:line 50
       at My.Namespace.MyClass.get_Foo2() in c:\my\path\MyClass.cs:line 41
       at My.Namespace.MyClass.Foo1(Int32 y) in c:\my\path\MyClass.cs:line 34
       at My.Namespace.Program.Main(String[] args) in c:\my\path\Program.cs:line 40");
			CallStackHtmlReportBuilder callStackHtmlReport = new CallStackHtmlReportBuilder(Options, callStackInfo);
			// These flags are set on the same Options instance the builder holds, before the CSS
			// and body are added.
			Options.CompactRecurrentStackLines = true;
			Options.OutlineLines = true;
			Options.ShowStackLineOnlyIfFileExists = false;
			Options.ShowStackInTreeView = false;
			Report.AddCssStyles(callStackHtmlReport);
			Report.AddBody(callStackHtmlReport);
			Report.BuildHtml();
		}

		/// <summary>
		/// Returns early once the embedded browser is disposed, so a ColorChanged event that
		/// arrives late does not touch it.
		/// </summary>
		private void UpdateBrowser() {
			if (wbSamplePreview.IsDisposed)
				return;
			UpdateReport();
			wbSamplePreview.Navigate(Report.HtmlResultFile);
			wbSamplePreview.Refresh();
		}

		private void lbColors_ColorChanged(object sender, EventArgs e) {
			UpdateBrowser();
		}

		#region Initialization

		public OptCallStack() {
			InitializeComponent();
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		public static DecoupledStorage Storage {
			get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
		}
		#endregion
		#region TopSize
		public override string Category {
			get {
				return GetCategory();
			}
		}
		public override string PageName {
			get {
				return GetPageName();
			}
		}
		/// <summary>
		/// Yields "Editor\Painting\Call Stack", which Show passes to the Options command to open
		/// this page.
		/// </summary>
		public static string FullPath {
			get { return GetCategory() + "\\" + GetPageName(); }
		}
		public static void Show() {
			CodeRush.Command.Execute("Options", FullPath);
		}
		#endregion
	}
}
