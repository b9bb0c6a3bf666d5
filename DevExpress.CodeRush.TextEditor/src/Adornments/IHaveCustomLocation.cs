namespace DevExpress.CodeRush.Foundation.Adornments {
	/// <summary>A model whose visual places itself: the layer doesn't move or size it.</summary>
	public interface IHaveCustomLocation {
	}
}
