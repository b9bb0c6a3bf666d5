namespace DevExpress.CodeRush.Platform {
	/// <summary>
	/// The platform layer's name for the disposable base of DevExpress.CodeRush.Common.
	/// </summary>
	public abstract class DisposableObject : DevExpress.CodeRush.Common.DisposableObject {
	}
}
