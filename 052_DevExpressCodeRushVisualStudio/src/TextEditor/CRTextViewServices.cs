using System;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using Microsoft.VisualStudio.TextManager.Interop;
using CRTextViewEventArgs = DevExpress.CodeRush.TextEditor.Events.TextViewEventArgs;

namespace DevExpress.CodeRush.VisualStudio.TextEditor {
	/// <summary>
	/// The editor's views as the engine's parts see them: a view is registered when the IDE integration attaches it,
	/// unregistered when it detaches it, and activated when it takes focus.
	/// </summary>
	[Export(typeof(DevExpress.CodeRush.TextEditor.ITextViewServices))]
	[Export(typeof(IStartable))]
	class CRTextViewServices : DevExpress.CodeRush.TextEditor.ITextViewServices, IStartable {
		[Import]
		internal ITextViewServices TextViewServices { get; set; }
		[Import]
		internal IVSEvents VSEvents { get; set; }

		public int Order => 26;

		public void Start() {
			if (TextViewServices != null) {
				TextViewServices.ViewAttached += ehViewAttached;
				TextViewServices.ViewDetached += ehViewDetached;
			}
			if (VSEvents != null)
				VSEvents.TextViewActivated += ehTextViewActivated;
		}
		public void Stop() {
			if (TextViewServices != null) {
				TextViewServices.ViewAttached -= ehViewAttached;
				TextViewServices.ViewDetached -= ehViewDetached;
			}
			if (VSEvents != null)
				VSEvents.TextViewActivated -= ehTextViewActivated;
		}

		void Raise(EventHandler<CRTextViewEventArgs> handler, IVsTextView view) {
			try {
				DevExpress.CodeRush.TextEditor.ITextView textView = TextViewServices?.GetTextViewObjects(view)?.TextView;
				if (textView != null)
					handler?.Invoke(this, new CRTextViewEventArgs(textView));
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}
		void ehViewAttached(object sender, DevExpress.CodeRush.VisualStudio.TextViewEventArgs e) {
			Raise(TextViewRegistered, e.View);
		}
		void ehViewDetached(object sender, DevExpress.CodeRush.VisualStudio.TextViewEventArgs e) {
			Raise(TextViewUnregistered, e.View);
		}
		void ehTextViewActivated(DevExpress.CodeRush.VisualStudio.TextViewEventArgs e) {
			Raise(TextViewActivated, e.View);
		}

		public event EventHandler<CRTextViewEventArgs> TextViewRegistered;
		public event EventHandler<CRTextViewEventArgs> TextViewUnregistered;
		public event EventHandler<CRTextViewEventArgs> TextViewActivated;
	}
}
