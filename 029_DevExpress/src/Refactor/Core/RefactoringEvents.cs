/*
 * Declares eight delegate types that refactoring handlers attach to for the stages of a content
 * operation: availability check, availability context string, setup, preview preparation and
 * hiding, apply, cancel and teardown. Each one takes the sender and a matching CodeRush content
 * event argument.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.Refactor.Core {
	public delegate void ApplyRefactoringEventHandler(object sender, ApplyContentEventArgs ea);
	public delegate void CheckAvailabilityEventHandler(object sender, CheckContentAvailabilityEventArgs ea);
	public delegate void GetAvailabilityContextStringEventHandler(object sender, GetContentAvailabilityContextStringEventArgs ea);
	public delegate void HideRefactoringPreviewEventHandler(object sender, HideContentPreviewEventArgs ea);
	public delegate void PrepareRefactoringPreviewEventHandler(object sender, PrepareContentPreviewEventArgs ea);
	public delegate void RefactoringCancelledEventHandler(object sender, ContentCancelledEventArgs ea);
	public delegate void SetUpRefactoringEventHandler(object sender, SetUpContentEventArgs ea);
	public delegate void TearDownRefactoringEventHandler(object sender, TearDownContentEventArgs ea);
}
