/*
 * Extends ITypeInfo with a rank and two int arrays, Sizes and LoBounds.
 */
namespace DevExpress.ZenmeRix.MetaData {
	public interface IArrayTypeInfo : ITypeInfo {
		int Rank { get; }
		int[] Sizes { get; }
		int[] LoBounds { get; }
	}
}
