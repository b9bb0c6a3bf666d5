using System;
using DevExpress.CodeRush.Core;

namespace CR_SelectionInversion
{
	/// <summary>
	/// The selection inversion options page: the place where the inversion rules (the
	/// SelectionInversionCollection, per language) are stored. The page has no editor
	/// for the rules, so it shows none.
	/// </summary>
	public class OptSelectionInversion : DevExpress.CodeRush.Core.OptionsPage
	{
		public static string GetCategory()
		{
			return "Editor\\Selections";
		}

		public static string GetPageName()
		{
			return "Selection Inversion";
		}

		public static DecoupledStorage Storage
		{
			get
			{
				return CodeRush.Options.GetStorage(GetCategory(), GetPageName());
			}
		}

		public override string Category
		{
			get
			{
				return GetCategory();
			}
		}

		public override string PageName
		{
			get
			{
				return GetPageName();
			}
		}
	}
}
