// Stand-in for the control suite's about-box types (no registry serves the suite): the product an
// about box is shown for.
using System;

namespace DevExpress.ZenmeRix.Controls.Utils.About {
	/// <summary>
	/// A product's name, family and licence state; its version is the version of the assembly that
	/// holds the product's type.
	/// </summary>
	public class ProductInfo {
		public ProductInfo(string name, Type productType, ProductKind kind, ProductInfoStage stage) {
			Name = name;
			Kind = kind;
			Stage = stage;
			Version = productType == null ? null : productType.Assembly.GetName().Version;
		}
		public string Name { get; private set; }
		public ProductKind Kind { get; private set; }
		public ProductInfoStage Stage { get; private set; }
		public Version Version { get; private set; }
	}
}
