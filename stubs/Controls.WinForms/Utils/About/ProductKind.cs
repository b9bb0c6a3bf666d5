// Stand-in for the control suite's about-box types (no registry serves the suite): the product
// families an about box names.
namespace DevExpress.ZenmeRix.Controls.Utils.About {
	public enum ProductKind {
		DevExpress
	}
}
