namespace DevExpress.CodeAnalysis.TargetPicker {
	/// <summary>Makes a target picker's parts for a language ("C#" or "Visual Basic"; null for any other).</summary>
	public interface ITargetPickerFactory {
		ITargetPickerLanguageHelper CreateLanguageHelper(string language);
		ITargetPickerLocationProvider CreateLocationProvider(TargetPickerInfo info, ITargetPickerLanguageHelper languageHelper, bool canMoveBelow);
		ITargetPickerSolutionChangeManager CreateChangeManager(string language);
	}
}
