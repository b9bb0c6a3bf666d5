using DevExpress.CodeAnalysis.TargetPicker;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.VisualBasic {
	/// <summary>Writes the Visual Basic code a target picker inserts.</summary>
	public class VisualBasicChangeCreator : TargetPickerChangeCreator {
		protected override string Language => LanguageNames.VisualBasic;
	}
}
