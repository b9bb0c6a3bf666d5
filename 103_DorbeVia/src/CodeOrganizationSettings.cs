/*
 * Holds two code-organization options in memory: whether member sections are used, and where
 * namespace references are placed. It moves them to and from a DecoupledStorage under the
 * "General" section. A new instance starts at the defaults, and Load overwrites both fields from
 * storage, falling back to the same defaults for any missing key. Whenever a property setter sees
 * a real change, it immediately writes both values to the Organization page's static Storage. That
 * happens even if the object was loaded from some other storage.
 */
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;

namespace DorbeVia
{
  class CodeOrganizationSettings
  {
    const string STR_GeneralSection = "General";
    const string STR_UseMemberSections = "UseMemberSections";
    const string STR_NamespaceReferencesLocation = "NamespaceReferencesLocation";

    const bool DEFAULT_UseMemberSections = true;
    /// <summary>
    /// Serves both as the constructor's starting value and as the fallback when storage lacks the
    /// key, so a fresh instance and one loaded from empty storage agree.
    /// </summary>
    const NamespaceReferencesLocation DEFAULT_NamespaceReferencesLocation = DevExpress.CodeRush.StructuralParser.NamespaceReferencesLocation.FileTop;

    bool _UseMemberSections;
    NamespaceReferencesLocation _NamespaceReferencesLocation;

    public CodeOrganizationSettings()
    {
      _UseMemberSections = DEFAULT_UseMemberSections;
      _NamespaceReferencesLocation = DEFAULT_NamespaceReferencesLocation;
    }

    public bool UseMemberSections
    {
      get
      {
        return _UseMemberSections;
      }
      set
      {
        // Returning early on an unchanged value skips the storage write; any real change saves
        // both options at once, not just this one.
        if (_UseMemberSections == value) return;
        _UseMemberSections = value;
        Save(OptCodeStyleOrganization.Storage);        
      }

    }
    public NamespaceReferencesLocation NamespaceReferencesLocation
    {
      get
      {
        return _NamespaceReferencesLocation;
      }
      set
      {
        if (_NamespaceReferencesLocation == value) return;
        _NamespaceReferencesLocation = value;
        Save(OptCodeStyleOrganization.Storage);        
      }
    }

    static internal CodeOrganizationSettings LoadFrom(DecoupledStorage storage)
    {
      CodeOrganizationSettings obj = new CodeOrganizationSettings();
      obj.Load(storage);
      return obj;
    }
    
    /// <summary>
    /// Assigns the backing fields rather than the properties, so loading never triggers the
    /// setters' save back to storage.
    /// </summary>
    internal void Load(DecoupledStorage storage)
    {
      this._UseMemberSections = storage.ReadBoolean(STR_GeneralSection, STR_UseMemberSections, DEFAULT_UseMemberSections);
      // The enum is kept as its integer value, matching the WriteInt32 call in Save.
      this._NamespaceReferencesLocation = (NamespaceReferencesLocation)storage.ReadInt32(STR_GeneralSection, STR_NamespaceReferencesLocation, (int)DEFAULT_NamespaceReferencesLocation);
    }

    internal void Save(DecoupledStorage storage)
    {
      storage.WriteBoolean(STR_GeneralSection, STR_UseMemberSections, this.UseMemberSections);
      storage.WriteInt32(STR_GeneralSection, STR_NamespaceReferencesLocation, (int)this.NamespaceReferencesLocation);
    }
        
    /// <summary>
    /// Same result as the constructor: member sections on, references at file top, and nothing read
    /// from storage.
    /// </summary>
    static internal CodeOrganizationSettings GetDefault()
    {
      return new CodeOrganizationSettings();
    }

  }
}
