/*
 * Declares what consolidation needs from its options source: name-to-flag maps of recently used
 * classes and of projects, the engine's ConsolidationOptions, and splitting a combined
 * project-and-class string into path and full class name.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using P = DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StaticAnalysisTools;
using DevExpress.CodeRush.StaticAnalysisTools.DuplicateCode;
using EnvDTE;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;

namespace Refactor_Consolidation
{
    public interface IConsolidateCodeProviderOptions
    {
        Dictionary<string, bool> GetMRUClasses();
        Dictionary<string, bool> GetProjects();
        void GetProjectPathAndClassName(string projectAndClassName, out String projectPath, out String classFullName);
        DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.ConsolidationOptions EngineOptions { get; }
    }
}
