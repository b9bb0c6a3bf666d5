/*
 * An added line: its modified position and code, with source line -1.
 */
namespace DevExpress.CodeRush.Core {
	public class AddRec : ChangeRec {
		public AddRec(int addedLine, string addedCode)
			: base(CodeChangeKind.Add, addedLine, -1, addedCode, string.Empty) {
		}
	}
}
