namespace DevExpress.ZenmeRix.Platform.Drawing {
	/// <summary>
	/// Converts one platform type (a GDI or WPF color, point, rectangle, cursor or image) to its
	/// platform-neutral value (Convert) and back (ConvertBack).
	/// </summary>
	public interface IPropertyConverter {
		object Convert(object src);
		object ConvertBack(object dst);
	}
}
