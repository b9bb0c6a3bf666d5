/*
 * Describes a source of symbols by name, description, an enabled flag and a system flag. Create
 * and GetDefaults attach fixed descriptions to the four built-in names, and CreateCustom builds
 * the custom entry. StorageItemName combines the name with a hash of the description, and equality
 * compares all four fields.
 */
using System.Collections.Generic;

namespace CR_ImportNamespace
{
  public class SymbolsLocation
  {
    public const string STR_TargetFrameworkAssemblies = "Target Framework Assemblies";
    public const string STR_ProjectsFromActiveSolution = "Projects from Active Solution";
    public const string STR_ProjectReferences = "Active Project References";
    public const string STR_GAC = "Global Assembly Cache";
    public const string STR_CustomLocation = "Custom Location";

    private const string STR_DescriptionTargetFwAssemblies = "Reference Assemblies (for the active project’s target framework)";
    private const string STR_DescriptionProjects = "Project symbols contained in the active solution";
    public const string STR_DescriptionProjectReferences = "Assemblies referenced by the active project";
    public const string STR_DescriptionGAC = "Assemblies from GAC";

    public bool Enabled;
    public bool System;
    public string Name;
    public string Description;

    /// <summary>
    /// Protected, so outside code gets instances only through Create or CreateCustom.
    /// </summary>
    protected SymbolsLocation(string name, string description, bool enabled, bool system)
    {
      Name = name;
      Description = description;
      Enabled = enabled;
      System = system;
    }

    /// <summary>
    /// Name followed by the description's hash in uppercase hex, e.g. Name "Custom Location" with a
    /// hash of 255 gives "Custom LocationFF". A negative hash prints its two's-complement bits, so
    /// -1 becomes "FFFFFFFF".
    /// </summary>
    public string StorageItemName
    {
      get
      {
        var v = Description.GetHashCode();
        return string.Format("{0}{1}", Name, v.ToString("X"));
      }
    }

    public static SymbolsLocation Create(string name, string description, bool enabled)
    {
      // The system flag comes from the name alone, even when the name falls to the default case.
      bool system = IsSystemName(name);

      // For the four built-in names the description argument is ignored and replaced by fixed
      // text; any other name keeps the caller's description.
      switch (name)
      {
        case STR_TargetFrameworkAssemblies:
          return new SymbolsLocation(name, STR_DescriptionTargetFwAssemblies, enabled, system);
        case STR_ProjectsFromActiveSolution:
          return new SymbolsLocation(name, STR_DescriptionProjects, enabled, system);
        case STR_ProjectReferences:
          return new SymbolsLocation(name, STR_DescriptionProjectReferences, enabled, system);
        case STR_GAC:
          return new SymbolsLocation(name, STR_DescriptionGAC, enabled, system);
        default:
          return new SymbolsLocation(name, description, enabled, system);
      }
    }

    public static SymbolsLocation CreateCustom()
    {
      // Enabled, not system, with an empty description.
      return new SymbolsLocation(STR_CustomLocation, string.Empty, true, false);
    }

    public static IEnumerable<SymbolsLocation> GetDefaults()
    {
      // Lazy: each enumeration builds four new enabled instances in this order.
      yield return Create(STR_TargetFrameworkAssemblies, string.Empty, true);
      yield return Create(STR_ProjectsFromActiveSolution, string.Empty, true);
      yield return Create(STR_ProjectReferences, string.Empty, true);
      yield return Create(STR_GAC, string.Empty, true);
    }

    public override bool Equals(object obj)
    {
      SymbolsLocation other = (SymbolsLocation)obj;
      // Enabled is compared too, so a location that differs only in being switched off is not
      // equal.
      return Enabled == other.Enabled && System == other.System && Name == other.Name && Description == other.Description;
    }

    public override int GetHashCode()
    {
      // Unchecked lets the multiply-add wrap on overflow instead of throwing; a null name or
      // description adds 0.
      unchecked
      {
        int hash = Enabled.GetHashCode();
        hash = hash * 31 + System.GetHashCode();
        hash = hash * 31 + (Name != null ? Name.GetHashCode() : 0);
        hash = hash * 31 + (Description != null ? Description.GetHashCode() : 0);
        return hash;
      }
    }

    public static bool IsSystemName(string name)
    {
      // Exact, case-sensitive match, so "Custom Location" or "gac" returns false.
      if (name == STR_TargetFrameworkAssemblies || name == STR_ProjectsFromActiveSolution || name == STR_ProjectReferences || name == STR_GAC)
        return true;

      return false;
    }
  }
}
