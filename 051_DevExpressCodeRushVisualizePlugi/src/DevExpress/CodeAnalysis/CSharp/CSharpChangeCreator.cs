using DevExpress.CodeAnalysis.TargetPicker;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.CSharp {
	/// <summary>Writes the C# code a target picker inserts.</summary>
	public class CSharpChangeCreator : TargetPickerChangeCreator {
		protected override string Language => LanguageNames.CSharp;
	}
}
