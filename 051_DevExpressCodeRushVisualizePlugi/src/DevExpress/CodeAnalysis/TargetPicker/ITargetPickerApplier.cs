using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.TargetPicker {
	/// <summary>Writes the picked change at the accepted location; returns the changed solution, or null for no change.</summary>
	public interface ITargetPickerApplier {
		Solution ApplyChanges(TargetPickerLocation location, Solution solution);
	}
}
