// Stand-in for the control suite's about-box types (no registry serves the suite): the licence
// state an about box shows for a product.
namespace DevExpress.ZenmeRix.Controls.Utils.About {
	public enum ProductInfoStage {
		/// <summary>No licence state is known: none is shown.</summary>
		Custom,
		Trial,
		Registered
	}
}
