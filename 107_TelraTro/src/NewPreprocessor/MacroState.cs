/*
 * Mutable state passed into macro expansion: source file, macro start and end offsets, and a
 * dummy-range flag.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace TelraTro.NewPreprocessor {
	public class MacroState {
		public SourceFile SourceFile;
		public int StartMacroOffset;
		public int EndMacroOffset;
		public bool SetDummyRange = true; 
		public MacroState() {
			SourceFile = null;
		}
	}
}
