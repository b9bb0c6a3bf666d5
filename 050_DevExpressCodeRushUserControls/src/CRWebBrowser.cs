using System;
using System.Windows.Forms;

namespace DevExpress.CodeRush.UserControls {
	/// <summary>
	/// A bordered panel that shows HTML pages through the Windows Forms web browser: given text
	/// (HTML), a file or an address (Navigate), reloaded on demand. A click on an element of the
	/// page is raised as WebBrowserElementEvent before the browser acts on it.
	/// </summary>
	public class CRWebBrowser : UserControl {
		readonly WebBrowser _Browser = new WebBrowser();

		public CRWebBrowser() {
			_Browser.Dock = DockStyle.Fill;
			_Browser.DocumentCompleted += Browser_DocumentCompleted;
			Controls.Add(_Browser);
		}
		void Browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e) {
			if (_Browser.Document == null)
				return;
			_Browser.Document.Click -= Document_Click;
			_Browser.Document.Click += Document_Click;
		}
		void Document_Click(object sender, HtmlElementEventArgs e) {
			WebBrowserElementEventHandler handler = WebBrowserElementEvent;
			if (handler == null)
				return;
			WebBrowserElementEventArgs ea = new WebBrowserElementEventArgs("click", _Browser.Document.GetElementFromPoint(e.ClientMousePosition));
			handler(this, ea);
			e.ReturnValue = ea.ReturnValue;
		}

		/// <summary>The page shown, as HTML text.</summary>
		public string HTML {
			get { return _Browser.DocumentText; }
			set { _Browser.DocumentText = value; }
		}
		/// <summary>Shows the page at the path or address, here or in a new browser window.</summary>
		public void Navigate(string url, bool newWindow) {
			_Browser.Navigate(url, newWindow);
		}
		/// <summary>Reads the page shown again (its file may have been rewritten).</summary>
		public void Reload() {
			_Browser.Refresh(WebBrowserRefreshOption.Completely);
		}

		public event WebBrowserElementEventHandler WebBrowserElementEvent;
	}
}
