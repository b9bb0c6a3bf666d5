using System;
using System.Threading.Tasks;
using DevExpress.CodeRush.Foundation.Debugger;
using FormattableString = DevExpress.CodeRush.Foundation.Debugger.FormattableString;

namespace DevExpress.CodeRush.DebugVisualizer {
	/// <summary>
	/// Sets fonts, colours, opacity and icons on a value's display text. The service runs the available formatters in
	/// ascending Order on the same text, with the format parts of the providers' display text.
	/// </summary>
	public interface IRuntimeValueDisplayTextFormatter {
		int Order { get; }
		bool IsAvailable(RuntimeContext context, DisplayText displayText);
		Task FormatDisplayValue(RuntimeContext context, FormattableString displayText, Tuple<int, int>[] formatParts);
	}
}
