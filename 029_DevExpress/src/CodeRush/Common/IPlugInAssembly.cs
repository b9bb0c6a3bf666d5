using System.Reflection;

namespace DevExpress.CodeRush.Common
{
    /// <summary>
    /// A plug-in assembly as the loader keeps it: its file, its assembly once loaded and the
    /// assembly's own attributes.
    /// </summary>
    public interface IPlugInAssembly
    {
        string FileName { get; }
        Assembly Assembly { get; }
        bool Loaded { get; }
        double LoadTime { get; }
        ZenmeRixAssemblyType AssemblyType { get; }
        string AssemblyName { get; }
        string AssemblyTitle { get; }
        string AssemblyDescription { get; }
        string AssemblyVersion { get; }
        LoadAbilityType LoadAbility { get; set; }
        LoadAbilityType LoadAbilityAfterRestart { get; set; }
        PlugInLoadType LoadType { get; set; }
        PlugInState State { get; }
        EvaluationStatus EvaluationStatus { get; }
        string Name { get; }
        IDemandableItemTable DemandableItems { get; }
        PlugInLoadResult Load();
    }
}
