/*
 * Declares how completions and methods become WPF inline runs for descriptions, display text and
 * tooltip headers. It also supplies the filter highlight and shortcut letter colors and a call
 * hint descriptor for each method.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using Microsoft.VisualStudio.Language.Intellisense;
using System.Windows.Documents;
using System.Windows.Media;

namespace DevExpress.IntelliRush.Core {
	public interface ITextPartsService {
		IEnumerable<Inline> GetDescriptionItems(Completion completion);
		IEnumerable<Inline> DisplayTextItems(IMethod methodElement);
		IEnumerable<Inline> GetTooltipHeaderItems(IMethod methodElement);
		Color FilterHighlightColor { get; }
		Color FilterShortcutLetterColor { get; }
		CallHintDescriptor GetCallHintDescriptor(IMethod methodElement);
	}
}
