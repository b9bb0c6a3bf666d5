using System;

namespace DevExpress.CodeAnalysis.TargetPicker {
	/// <summary>The target picker: an arrow in the editor that the user moves through the places a change may go, then accepts or cancels.</summary>
	public interface ITargetPickerService {
		/// <summary>Shows the arrow at the provider's current location; <paramref name="applier"/> writes the change where it is accepted.</summary>
		void Start(ITargetPickerLocationProvider locationProvider, ITargetPickerApplier applier);
		void MoveUp(int positions = 1);
		void MoveDown(int positions = 1);
		void MoveHome();
		void MoveEnd();
		void Accept();
		void Cancel();
		bool IsActive { get; }
		event EventHandler Accepted;
		event EventHandler Cancelled;
		event EventHandler<TargetPickerLocation> LocationChanged;
	}
}
