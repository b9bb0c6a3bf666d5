/*
 * Holds prefix and suffix settings for split variables, one record per language, in a storage
 * keyed by an options category and page. Setting ActiveLanguage is what loads a record. It turns
 * null into an empty string, looks the record up in the collection, and gives the record the
 * prefix "split" when both its prefix and suffix are empty. Every constructor ends by setting
 * ActiveLanguage, so a new instance always has a record looked up. Save hands the work to the
 * collection, and each record reads and writes its two values itself.
 */
using System.Resources;

using DevExpress.CodeRush.Core;

namespace Refactor_Temps.SplitTemporaryVariable
{
  public class SplitVariableOptions
  {
    VariableLanguages _Collection;

    string _ActiveLanguage;

    VariableRecord _ActiveRecord;

    public SplitVariableOptions()
    {
      _Collection = new VariableLanguages();
      // _ActiveLanguage starts null, so assigning an empty string passes the equality check and
      // loads the record for the empty language ID.
      ActiveLanguage = string.Empty;
    }

    public SplitVariableOptions(OptionsPage page)
    {
      if (page == null)
      {
        _Collection = new VariableLanguages();
      }
      else
      {
        _Collection = new VariableLanguages(page);
      }

      ActiveLanguage = string.Empty;
    }

    public SplitVariableOptions(OptionsPage page, string languageID)
    {
      if (page == null)
      {
        _Collection = new VariableLanguages();
      }
      else
      {
        _Collection = new VariableLanguages(page);
      }

      ActiveLanguage = languageID;
    }

    private void SetActiveRecord(string languageID)
    {
      if (_Collection == null)
      {
        _ActiveRecord = null;
        return;
      }

      _ActiveRecord = _Collection[languageID];
    }

    private void CorrectActiveRecord(string languageID)
    {
      // A record loaded with both values empty comes back with Prefix "split" and Suffix empty; a
      // record with only a suffix, say "2", is left unchanged.
      if (ActiveRecord.Prefix.Length == 0
        && ActiveRecord.Suffix.Length == 0)
      {
        ActiveRecord.Prefix = "split";
      }
    }

    public static SplitVariableOptions Default
    {
      get
      {
        return new SplitVariableOptions();
      }
    }

    public static SplitVariableOptions LoadFrom(string LanguageID)
    {
      SplitVariableOptions info = new SplitVariableOptions();
      // The default constructor has already loaded the empty-language record; this assignment
      // replaces it with the record for LanguageID.
      info.ActiveLanguage = LanguageID;

      return info;
    }

    public void Save(DevExpress.CodeRush.Core.DecoupledStorage storage)
    {
      // The storage argument only gates the call: null skips saving, and any other value lets the
      // collection store itself.
      if (storage == null)
      {
        return;
      }

      _Collection.Store();
    }
 
    public VariableRecord ActiveRecord
    {
      get
      {
        return _ActiveRecord;
      }
    }

    public string ActiveLanguage
    {
      get
      {
        return _ActiveLanguage;
      }
      set
      {
        if (_ActiveLanguage == value)
        {
          return;
        }

        _ActiveLanguage = value;

        // Null is stored as an empty string, so the lookup never receives null; with the current
        // value empty, assigning null still passes the equality check and reloads the
        // empty-language record.
        if (_ActiveLanguage == null)
        {
          _ActiveLanguage = string.Empty;
        }

        SetActiveRecord(_ActiveLanguage);
        CorrectActiveRecord(_ActiveLanguage);
      }
    }
  }

  public class VariableRecord : IStorable
  {
    private string _Prefix;
    private string _Suffix;

    public VariableRecord()
    {
      _Prefix = string.Empty;
      _Suffix = string.Empty;
    }

    public VariableRecord(string prefix, string suffix)
    {
      _Prefix = prefix;
      _Suffix = suffix;
    }

    #region IStorable Members

    public void Load(DevExpress.CodeRush.Core.DecoupledStorage aDecoupledStorage)
    {
      if (aDecoupledStorage == null)
      {
        return;
      }
      // Both values live under the Options section, and missing keys read back as empty strings.
      _Prefix = aDecoupledStorage.ReadString("Options", "Prefix", string.Empty);
      _Suffix = aDecoupledStorage.ReadString("Options", "Suffix", string.Empty);
    }

    public void Save(DevExpress.CodeRush.Core.DecoupledStorage aDecoupledStorage)
    {
      if (aDecoupledStorage == null)
      {
        return;
      }

      aDecoupledStorage.WriteString("Options", "Prefix", _Prefix);
      aDecoupledStorage.WriteString("Options", "Suffix", _Suffix);
    }
    #endregion

    public string Prefix
    {
      get
      {
        return _Prefix;
      }
      set
      {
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
        _Suffix = value;
      }
    }
  }

  public class VariableLanguages : LanguageStorage
  {
    /// <summary>
    /// Both constructors only choose the storage category and page name, either from the given
    /// options page or from OptSplitVariable.
    /// </summary>
    public VariableLanguages(OptionsPage optionsPage)
      : base(optionsPage.Category, optionsPage.PageName)
    { }

    public VariableLanguages()
      : base(OptSplitVariable.GetCategory(), OptSplitVariable.GetPageName())
    { }

    protected override object NewItem()
    {
      return new VariableRecord();
    }

    public VariableRecord this[string languageID]
    {
      get
      {
        // Casts whatever the base storage holds for languageID to VariableRecord.
        return (VariableRecord)this.GetValue(languageID);
      }
    }

  }
}
