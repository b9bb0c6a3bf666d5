using DevExpress.CodeRush.Decompiler.Options;
using DevExpress.CodeRush.Decompiler.ViewModel;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.Wpf.ViewModel;
using System.Collections.Generic;

namespace DevExpress.CodeRush.Decompiler.Options {
    /// <summary>
    /// The CategoryName and PageName constants below supply this attribute's category and page
    /// arguments.
    /// </summary>
    [OptionsContainer(CategoryName, PageName, ContainerType.Page)]
    public class DecompilerOptions : OptionsContainer, IDecompilerOptions, IViewOptions {
        const string CategoryName = "Editor";
        const string PageName = "Decompiler";
        /// <summary>
        /// Bool properties with no initializer start at the CLR default false, which matches their
        /// attribute default.
        /// </summary>
        [Option(Description = "DontBlockAssemblies")]
        [OptionDefaultValue(false, "Neutral")]
        public bool DontBlockAssemblies { get; set; }
        [Option(Description = "ShowCompilerGeneratedCode")]
        [OptionDefaultValue(false, "Neutral")]
        public bool ShowCompilerGeneratedCode { get; set; }
        /// <summary>
        /// Null means no list has been recorded, so readers must check it before enumerating.
        /// </summary>
        [Option(Description = "LastLoaded")]
        [OptionDefaultValue(null, "Neutral")]
        public IEnumerable<string> LastLoaded { get; set; } = null;
        [Option(Description = "LastViewedAssembly")]
        [OptionDefaultValue(null, "Neutral")]
        public string LastViewedAssembly { get; set; } = null;
        [Option(Description = "LastViewedAssemblyFolder")]
        [OptionDefaultValue(null, "Neutral")]
        public string LastViewedAssemblyFolder { get; set; } = null;
        [Option(Description = "LastViewedMetadata")]
        [OptionDefaultValue(null, "Neutral")]
        public string LastViewedMetadata { get; set; } = null;
        [Option(Description = "ShowDecompiledByCodeRush")]
        [OptionDefaultValue(false, "Neutral")]
        public bool ShowDecompiledByCodeRush { get; set; }
        [Option(Description = "ShowMemberFullName")]
        [OptionDefaultValue(false, "Neutral")]
        public bool ShowMemberFullName { get; set; }

        /// <summary>
        /// All three last-viewed values come from one history item so they describe the same view;
        /// a null currentView throws on the first assignment, before any value changes.
        /// </summary>
        public void UpdateLastViewedInfo(PageHistoryItem currentView) {
            LastViewedAssembly = currentView.TargetAssemblyFullName;
            LastViewedMetadata = currentView.MetadataPath;
            LastViewedAssemblyFolder = currentView.InitialDirectory;
        }

        /// <summary>
        /// These defaults are true, so both the attribute and the initializer must be kept in step
        /// when changing them.
        /// </summary>
        [Option(Description = "FilterOutExportedProjectReferences")]
        [OptionDefaultValue(true, "Neutral")]
        public bool FilterOutExportedProjectReferences { get; set; } = true;
        [Option(Description = "ShowMembersWithBodyForType")]
        [OptionDefaultValue(true, "Neutral")]
        public bool ShowMembersWithBodyForType { get; set; } = true;
        [Option(Description = "WrapToParent")]
        [OptionDefaultValue(true, "Neutral")]
        public bool WrapToParent { get; set; } = true;
        [Option(Description = "ErrorMessaging")]
        [OptionDefaultValue(ErrorMessaging.NotSupported, "Neutral")]
        public ErrorMessaging ErrorMessaging { get; set; } = ErrorMessaging.NotSupported;
        [Option(Description = "ShowAssemblyInfo")]
        [OptionDefaultValue(true, "Neutral")]
        public bool ShowAssemblyInfo { get; set; } = true;
        /// <summary>
        /// This default is a language name string, unlike the flag and path options above.
        /// </summary>
        [Option]
        [OptionDefaultValue("C#", "Neutral")]
        public string CurrentLanguageBuilder { get; set; } = "C#";
    }
}
