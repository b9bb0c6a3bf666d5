// Stand-in for WPF's font style (WPF can't run here), with its named values in FontStyles.
namespace System.Windows
{
	public struct FontStyle
	{
		readonly int style;
		internal FontStyle(int style) { this.style = style; }
		public override bool Equals(object obj) => obj is FontStyle other && other.style == style;
		public override int GetHashCode() => style;
		public static bool operator ==(FontStyle left, FontStyle right) => left.style == right.style;
		public static bool operator !=(FontStyle left, FontStyle right) => left.style != right.style;
	}

	public static class FontStyles
	{
		public static FontStyle Normal => new FontStyle(0);
		public static FontStyle Oblique => new FontStyle(1);
		public static FontStyle Italic => new FontStyle(2);
	}
}
