using System.Threading.Tasks;
using DevExpress.CodeRush.Foundation.Debugger;

namespace DevExpress.CodeRush.DebugVisualizer {
	/// <summary>
	/// Builds a runtime value's display text. The service runs the available providers in ascending Order, each on
	/// the text the one before gave (the first gets the debugger's value text, one part over all of it).
	/// </summary>
	public interface IRuntimeValueDisplayTextProvider {
		int Order { get; }
		bool IsAvailable(RuntimeContext context);
		Task<DisplayText> GetDisplayText(RuntimeContext context, DisplayText displayText);
	}
}
