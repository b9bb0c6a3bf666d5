/*
 * Pairs a type name with a default value and persists the pair in a storage section under the keys
 * "TypeName" and "DefaultValue". FromStorage creates a record and then loads it from the given
 * section. A per-language store creates a DefaultNameRecordCollection for each item and returns it
 * through a string-keyed indexer.
 */
using System.Windows.Forms;
using DevExpress.CodeRush.Core;

namespace DorbeVia
{
	public class DefaultNameRecord
	{
		string _TypeName;
		string _DefaultValue;

		/// <summary>
		/// These placeholder values last only until LoadFromStorage runs.
		/// </summary>
		public DefaultNameRecord()
		{
			_TypeName = "TypeName";
			_DefaultValue = "Value";
		}
		public void LoadFromStorage(DecoupledStorage aDecoupledStorage, string aSection)
		{
			// A missing key falls back to an empty string, not to the current value, so loading a
			// section without "DefaultValue" leaves that field empty instead of "Value".
			_TypeName = aDecoupledStorage.ReadString(aSection, "TypeName", "");
			_DefaultValue = aDecoupledStorage.ReadString(aSection, "DefaultValue", "");
		}

		public void SaveToStorage(DecoupledStorage aDecoupledStorage, string aSection)
		{
			aDecoupledStorage.WriteString(aSection, "TypeName", _TypeName);
			aDecoupledStorage.WriteString(aSection, "DefaultValue", _DefaultValue);
		}

		/// <summary>
		/// Any display that relies on ToString shows only the type name.
		/// </summary>
		public override string ToString()
		{
			return _TypeName;
		}
		public static DefaultNameRecord FromStorage(DecoupledStorage aStorage, string aSection)
		{
			DefaultNameRecord ReturnObject = new DefaultNameRecord();
			ReturnObject.LoadFromStorage(aStorage, aSection);
			return ReturnObject;
		}
		public string TypeName
		{
			get
			{
				return _TypeName;
			}
			set
			{
				if (_TypeName == value) { return; }
				_TypeName = value;
			}
		}
		public string DefaultValue
		{
			get
			{
				return _DefaultValue;
			}
			set
			{
				if (_DefaultValue == value) { return; }
				_DefaultValue = value;
			}
		}
	}
	public class DefaultNameLanguages : LanguageStorage
	{
		public DefaultNameLanguages(OptionsPage optionsPage) : base(optionsPage.Category, optionsPage.PageName) { }
		public DefaultNameLanguages() : base(OptCodeStyleDefaultNames.GetCategory(), OptCodeStyleDefaultNames.GetPageName()) { }
		public DefaultNameLanguages(OptionsPage optionsPage, DecoupledStorage storage) : base(optionsPage.Category, optionsPage.PageName, storage) { }
		protected override object NewItem()
		{
			return new DefaultNameRecordCollection();
		}
		public DefaultNameRecordCollection this[string languageID]
		{
			get
			{
				// The cast throws InvalidCastException if the stored object is not a
				// DefaultNameRecordCollection.
				return (DefaultNameRecordCollection)GetValue(languageID);
			}
		}
    }
}
