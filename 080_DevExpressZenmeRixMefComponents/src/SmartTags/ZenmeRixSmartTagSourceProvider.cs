/*
 * Creates a fresh smart tag source for every text buffer, ignoring the buffer itself. It is
 * exported through MEF for text content, ordered before the default provider.
 */
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Utilities;

using DevExpress.CodeRush.Core;
namespace DevExpress.ZenmeRix.MefComponents.SmartTags {
	[Export(typeof(ISmartTagSourceProvider))]
	[Name("ZenmeRixSmartTagSourceProvider")]
	[Order(Before = "default")]
	[ContentType("text")]
	class ZenmeRixSmartTagSourceProvider : ISmartTagSourceProvider {
		#region ISmartTagSourceProvider Members

		public ISmartTagSource TryCreateSmartTagSource(ITextBuffer textBuffer) {
			return new ZenmeRixSmartTagSource();
		}
		#endregion
	}
}
