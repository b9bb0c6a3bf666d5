using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.Core {
	#region IFeature Interface
	/// <summary>
	/// The base interface for all feature-rendering classes.
	/// </summary>
	public interface IFeature {
		string Name { get; }
		string Description { get; }
		string OptionsPage { get; }
		FeatureProduct FeatureProduct { get; }
		IActionControls Controls { get; set; }
	}
	#endregion

}
