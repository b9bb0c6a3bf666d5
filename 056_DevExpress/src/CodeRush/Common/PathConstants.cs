using System.Collections.Generic;

namespace DevExpress.CodeRush.Common {
	/// <summary>
	/// Names the product's installs go by.
	/// </summary>
	public static class PathConstants {
		public const string STR_RegistryRootBase = @"Software\Developer Express\CodeRush for VS";
		public const string STR_InstallFolder = "InstallFolder";
		static List<string> _ProductsNames;

		/// <summary>
		/// The names an extension of this product is installed under; every call returns the same list.
		/// </summary>
		public static List<string> ProductsNames {
			get {
				if (_ProductsNames == null)
					_ProductsNames = new List<string> { "ZenmeRix", "CodeRush", "Refactor", "CodeRushXpress", "RefactorAsp", "RefactorCpp" };
				return _ProductsNames;
			}
		}
	}
}
