// Stand-in for WPF's font stretch (WPF can't run here): its OpenType stretch, with named values in FontStretches.
namespace System.Windows
{
	public struct FontStretch
	{
		readonly int stretch;
		internal FontStretch(int stretch) { this.stretch = stretch; }
		public int ToOpenTypeStretch() => stretch;
		public override bool Equals(object obj) => obj is FontStretch other && other.stretch == stretch;
		public override int GetHashCode() => stretch;
		public static bool operator ==(FontStretch left, FontStretch right) => left.stretch == right.stretch;
		public static bool operator !=(FontStretch left, FontStretch right) => left.stretch != right.stretch;
	}

	public static class FontStretches
	{
		public static FontStretch Normal => new FontStretch(5);
	}
}
