// Part of the stand-in for the product's licence dialogs (see UserDialogManager).
namespace DevExpress.CodeRush.Platform.Setup {
	/// <summary>The licence dialogs: the one that offers to unlock the product.</summary>
	public enum DialogKind {
		Unlock
	}
}
