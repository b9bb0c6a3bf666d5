namespace DevExpress.CodeRush.Platform.Composition {
	/// <summary>A part whose imports the package satisfies once more from the catalogs it adds after the start.</summary>
	public interface IRecomposablePart {
	}
}
