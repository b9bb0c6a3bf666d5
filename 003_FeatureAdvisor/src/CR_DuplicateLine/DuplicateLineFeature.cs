/*
 * Describes one duplicate-line feature to the feature advisor: a name prefixed with a localized
 * "Duplicate Line: ", a fixed localized scope, a description and the options page to open.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Localization;

namespace CR_DuplicateLine
{
	/// <summary>
	/// This must fit to option page
	/// </summary>
	public class DuplicateLineFeature : IFeatureWithScope, IFeature
	{
		#region Properties
		private string _Name;
		private string _OptionPage;
		private string _Description;

		#region Construction
		public DuplicateLineFeature(string name, 
									string optionPage, 
									string description)
		{
			_Name = Loc.GetString(417, "Duplicate Line: ") + name;
			_OptionPage = optionPage;
			_Description = description;
		}
		#endregion

		#region IFeatureWithScope Members
		public string Scope
		{
			get { return Loc.GetString(416, "Duplicate Line"); }
		}
		#endregion

		#region IFeature Members
		/// <summary>
		/// No action controls are offered; the getter returns null and assignments are discarded.
		/// </summary>
		public IActionControls Controls
		{
			get
			{
				return null;
			}
			set
			{
			}
		}
		public string Description
		{
			get
			{
				return _Description;
			}
		}
		public FeatureProduct FeatureProduct
		{
			get
			{
				return FeatureProduct.CodeRush;
			}
		}
		public string Name
		{
			get
			{
				return _Name;
			}
		}
		public string OptionsPage
		{
			get
			{
				return _OptionPage;
			}
		}
		#endregion
		#endregion
	}
}
