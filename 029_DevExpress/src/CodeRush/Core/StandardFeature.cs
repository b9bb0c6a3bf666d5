using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// A feature that asks the feature engine whether it may run: its name, what it does and the
	/// options page that sets it up. Controls, when set, replace the engine's own hint controls.
	/// </summary>
	public class StandardFeature : IFeature {
		public StandardFeature(string name, string description, string optionsPage) {
			Name = name;
			Description = description;
			OptionsPage = optionsPage;
			FeatureProduct = FeatureProduct.Unknown;
		}
		public string Name { get; private set; }
		public string Description { get; private set; }
		public string OptionsPage { get; private set; }
		public FeatureProduct FeatureProduct { get; private set; }
		public IActionControls Controls { get; set; }
	}
}
