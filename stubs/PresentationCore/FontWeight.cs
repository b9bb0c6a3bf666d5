// Stand-in for WPF's font weight (WPF can't run here): its OpenType weight, with named values in FontWeights.
namespace System.Windows
{
	public struct FontWeight
	{
		readonly int weight;
		internal FontWeight(int weight) { this.weight = weight; }
		public int ToOpenTypeWeight() => weight;
		public override bool Equals(object obj) => obj is FontWeight other && other.weight == weight;
		public override int GetHashCode() => weight;
		public static bool operator ==(FontWeight left, FontWeight right) => left.weight == right.weight;
		public static bool operator !=(FontWeight left, FontWeight right) => left.weight != right.weight;
	}

	public static class FontWeights
	{
		public static FontWeight Normal => new FontWeight(400);
		public static FontWeight Bold => new FontWeight(700);
	}
}
