namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Specifies that an object uses image and makes it accessible.
	/// </summary>
	public interface IHasImage {
		TransparentBitmap Image { get; set; }
	}
}
