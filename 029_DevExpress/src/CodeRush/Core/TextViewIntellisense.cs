/*
 * Lets a text view dismiss its completion list by clearing its completion status.
 */
using Microsoft.VisualStudio.TextManager.Interop;

namespace DevExpress.CodeRush.Core
{
	public class TextViewIntellisense : TextViewObject
	{
		public TextViewIntellisense(TextView view) : base(view) { }

		public void Close()
		{
			int result = VsTextView.UpdateCompletionStatus(null, 0);
		}
	}
}
