/*
 * Describes how one kind of identifier is named, using a style plus a prefix and suffix, and
 * persists that rule in a storage section with its enums written as integers. FromStorage starts
 * from the constructor's defaults and loads over them, so a key missing from the section keeps its
 * default. A per-language store creates an IdentifierRecordCollection for each item and returns it
 * through a string-keyed indexer.
 */
using System.Windows.Forms;
using DevExpress.CodeRush.Core;

namespace DorbeVia
{
	public class IdentifierRecord
	{
		IdentifierName _Name;
		IdentiferStyle _Style;
		string _Prefix;
		string _Suffix;

		public IdentifierRecord()
		{
			_Name = IdentifierName.Fields;
			_Style = IdentiferStyle.CamelCase;
			_Prefix = "";
			_Suffix = "";
		}
		public void SaveToStorage(DecoupledStorage aDecoupledStorage, string aSection)
		{
			// Enums are saved as their integer values, so renumbering or reordering the members of
			// IdentifierName or IdentiferStyle changes what existing saved settings mean.
			aDecoupledStorage.WriteInt32(aSection, "STR_Name", (int)Name);
			aDecoupledStorage.WriteInt32(aSection, "STR_Style", (int)Style);
			aDecoupledStorage.WriteString(aSection, "STR_Prefix", Prefix);
			aDecoupledStorage.WriteString(aSection, "STR_Suffix", Suffix);
		}

		public void LoadFromStorage(DecoupledStorage aDecoupledStorage, string aSection)
		{
			// Each read passes the current value as its fallback and assigns through the property
			// setter. The integer is cast without a range check, so a stored number with no
			// matching member becomes an unnamed enum value.
			Name = (IdentifierName)aDecoupledStorage.ReadInt32(aSection, "STR_Name", (int)Name);
			Style = (IdentiferStyle)aDecoupledStorage.ReadInt32(aSection, "STR_Style", (int)Style);
			Prefix = aDecoupledStorage.ReadString(aSection, "STR_Prefix", Prefix);
			Suffix = aDecoupledStorage.ReadString(aSection, "STR_Suffix", Suffix);
		}
		public static IdentifierRecord FromStorage(DecoupledStorage aDecoupledStorage, string aSection)
		{
			IdentifierRecord ReturnObject = new IdentifierRecord();
			ReturnObject.LoadFromStorage(aDecoupledStorage, aSection);
			return ReturnObject;
		}
		public IdentifierName Name
		{
			get
			{
				return _Name;
			}
			set
			{
				if (_Name == value) { return; }
				_Name = value;
			}
		}
		public IdentiferStyle Style
		{
			get
			{
				return _Style;
			}
			set
			{
				if (_Style == value) { return; }
				_Style = value;
			}
		}
		public string Prefix
		{
			get
			{
				return _Prefix;
			}
			set
			{
				if (_Prefix == value) { return; }
				_Prefix = value;
			}
		}
		public string Suffix
		{
			get
			{
				return _Suffix;
			}
			set
			{
				if (_Suffix == value) { return; }
				_Suffix = value;
			}
		}
	}
	public class IdentifierLanguages : LanguageStorage
	{
		public IdentifierLanguages(OptionsPage optionsPage) : base(optionsPage.Category, optionsPage.PageName) { }
		public IdentifierLanguages() : base(OptCodeStyleIdentifiers.GetCategory(), OptCodeStyleIdentifiers.GetPageName()) { }
		public IdentifierLanguages(OptionsPage optionsPage, DecoupledStorage storage) : base(optionsPage.Category, optionsPage.PageName, storage) { }
		protected override object NewItem()
		{
			return new IdentifierRecordCollection();
		}
		public IdentifierRecordCollection this[string languageID]
		{
			get
			{
				// The cast throws InvalidCastException when the stored object is of another type.
				return (IdentifierRecordCollection)GetValue(languageID);
			}
		}
    }
}
