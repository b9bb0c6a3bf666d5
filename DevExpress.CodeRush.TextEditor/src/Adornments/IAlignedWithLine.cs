namespace DevExpress.CodeRush.Foundation.Adornments {
	/// <summary>A model whose visual covers the part of its line that Geometry names.</summary>
	public interface IAlignedWithLine {
		TextLineGeometryKind Geometry { get; }
	}
}
