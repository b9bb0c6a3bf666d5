// Stand-in for the control suite's spell checker (not served by any registry): only the members the parts call.
namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker.Parser {
	/// <summary>A place in the checked text.</summary>
	public abstract class Position {
	}
}
