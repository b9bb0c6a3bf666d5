using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.TargetPicker {
	/// <summary>The places, top to bottom, a target picker may stop at, and the one it stands on.</summary>
	public interface ITargetPickerLocationProvider {
		TargetPickerLocation GetCurrentLocation();
		TargetPickerLocation GetNextLocation(int positions = 1);
		TargetPickerLocation GetPrevLocation(int positions = 1);
		TargetPickerLocation GetFirstLocation();
		TargetPickerLocation GetLastLocation();
		Document Document { get; }
		int LocationsCount { get; }
	}
}
