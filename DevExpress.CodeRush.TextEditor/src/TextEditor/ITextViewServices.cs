using System;
using DevExpress.CodeRush.TextEditor.Events;

namespace DevExpress.CodeRush.TextEditor {
	/// <summary>The editor's views: each is registered when it opens, unregistered when it closes, and activated when it takes focus.</summary>
	public interface ITextViewServices {
		event EventHandler<TextViewEventArgs> TextViewRegistered;
		event EventHandler<TextViewEventArgs> TextViewUnregistered;
		event EventHandler<TextViewEventArgs> TextViewActivated;
	}
}
