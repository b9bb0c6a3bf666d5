// Stand-in for the control suite's spell checker (not served by any registry): only the members the parts call.
namespace DevExpress.ZenmeRix.Controls.XtraSpellChecker.Parser {
	/// <summary>A place in the checked text given as the index of its character.</summary>
	public class IntPosition : Position {
		public IntPosition(int position) { ActualIntPosition = position; }
		public int ActualIntPosition { get; private set; }
	}
}
