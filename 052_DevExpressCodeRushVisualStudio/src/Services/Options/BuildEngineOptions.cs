/*
 * Declares the options container for the IDE category's BuildEngine page, with five Boolean
 * options, and exports a provider that registers BuildEngineOptionsPage as a page type. Four
 * options store their values through GetProperty and SetProperty with expression selectors, while
 * HighlightOutput keeps its value in a field and passes its name explicitly. OptionNames lists all
 * five names for change tracking.
 */
using System.Linq.Expressions;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.Foundation.Options;
using System.ComponentModel.Composition;

namespace DevExpress.CodeRush.VisualStudio.Services.Options {
    [OptionsContainer(CategoryName, PageName, ContainerType.Universal)]
    public class BuildEngineOptions : OptionsContainer, IAllowOptionChangeTracking {
        public const string CategoryName = "IDE";
        public const string PageName = "BuildEngine";

        /// <summary>
        /// The constructor assigns Enabled, ShowBuildCanceledMessageInOutput and
        /// ActivateOutputAfterBuildCanceled through the property setters. IgnoreDependentProjects
        /// and HighlightOutput are not assigned here.
        /// </summary>
        public BuildEngineOptions() : base() {
            Enabled = false;
            ShowBuildCanceledMessageInOutput = true;
            ActivateOutputAfterBuildCanceled = true;
        }
        [Option]
        [OptionDefaultValue(false, "Neutral")]
        public bool Enabled {
            // The lambda identifies the property for the container's storage, so the getter and
            // setter must name the same property.
            get { return GetProperty(() => Enabled); }
            set { SetProperty(() => Enabled, value); }
        }

        [Option]
        [OptionDefaultValue(true, "Neutral")]
        public bool IgnoreDependentProjects {
            get { return GetProperty(() => IgnoreDependentProjects); }
            set { SetProperty(() => IgnoreDependentProjects, value); }
        }
        [Option]
        [OptionDefaultValue(true, "Neutral")]
        public bool ShowBuildCanceledMessageInOutput {
            get { return GetProperty(() => ShowBuildCanceledMessageInOutput); }
            set { SetProperty(() => ShowBuildCanceledMessageInOutput, value); }
        }
        [Option]
        [OptionDefaultValue(true, "Neutral")]
        public bool ActivateOutputAfterBuildCanceled {
            get { return GetProperty(() => ActivateOutputAfterBuildCanceled); }
            set { SetProperty(() => ActivateOutputAfterBuildCanceled, value); }
        }

        bool highlightOutput;
        [Option]
        [OptionDefaultValue(true, "Neutral")]
        public bool HighlightOutput {
            get { return highlightOutput; }
            // The ref overload writes the field directly and uses the given name to identify the
            // changed option.
            set { SetProperty(ref highlightOutput, value, nameof(HighlightOutput)); }
        }
        /// <summary>
        /// A new array is built on each read, and it must list every option that should be tracked,
        /// including any added later.
        /// </summary>
        public string[] OptionNames => new[] { nameof(Enabled), nameof(IgnoreDependentProjects), nameof(ShowBuildCanceledMessageInOutput), nameof(ActivateOutputAfterBuildCanceled), nameof(HighlightOutput) };
    }
    [Export(typeof(IOptionsPageTypeProvider))]
    public class BuildEngineOptionsPageTypeProvider : IOptionsPageTypeProvider {
        public OptionsPageType[] GetOptionPageTypes() {
            // Only BuildEngineOptionsPage is reported.
            return OptionsPageType.FromTypes(new[] { typeof(BuildEngineOptionsPage) });
        }
    }
}
