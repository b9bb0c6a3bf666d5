namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// A feature named by its plug-in, asked about through CodeRush.Feature.CanExecuteFeature
	/// before the plug-in runs it.
	/// </summary>
	public class StandardFeature : IFeature {
		readonly string _Name;
		readonly string _Description;
		readonly string _OptionsPage;
		readonly FeatureProduct _FeatureProduct;
		IActionControls _Controls;

		public StandardFeature(string name, string description, string optionsPage)
			: this(name, description, optionsPage, FeatureProduct.CodeRush) {
		}
		public StandardFeature(string name, string description, string optionsPage, FeatureProduct product) {
			_Name = name;
			_Description = description;
			_OptionsPage = optionsPage;
			_FeatureProduct = product;
		}

		public string Name { get { return _Name; } }
		public string Description { get { return _Description; } }
		public string OptionsPage { get { return _OptionsPage; } }
		public FeatureProduct FeatureProduct { get { return _FeatureProduct; } }
		public IActionControls Controls {
			get { return _Controls; }
			set { _Controls = value; }
		}
	}
}
