/*
 * Lets a tree node build its detail language element for a chosen parser language.
 */
using System.Windows.Forms;

using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Decompiler;
using DevExpress.ZenmeRix.MetaData;

namespace CR_DecompilerUI {
	interface IDetailTreeNode {
		LanguageElement GetDetailElement(ParserLanguageID languageID, InstructionProcessor processor, ref ElementsCache cache);
	}
}
