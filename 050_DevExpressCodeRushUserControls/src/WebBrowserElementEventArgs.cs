using System;
using System.Windows.Forms;

namespace DevExpress.CodeRush.UserControls {
	/// <summary>
	/// An event on an element of the page a <see cref="CRWebBrowser"/> shows: its kind ("click") and
	/// the element. Setting ReturnValue to false cancels what the browser would do next (following a link).
	/// </summary>
	public class WebBrowserElementEventArgs : EventArgs {
		public WebBrowserElementEventArgs(string eventType, HtmlElement srcElement) {
			EventType = eventType;
			SrcElement = srcElement;
			ReturnValue = true;
		}
		public string EventType { get; private set; }
		public HtmlElement SrcElement { get; private set; }
		public bool ReturnValue { get; set; }
	}
	public delegate void WebBrowserElementEventHandler(object sender, WebBrowserElementEventArgs ea);
}
