/*
 * Imports the structural highlighting Enabled flag from stored CRC settings into the
 * language-neutral StructuralHighlightingOptions. It is exported through MEF as a settings import
 * provider, and it names one settings part and one group for the host.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Options;

namespace DevExpress.CodeRush.VisualizePlugins.StructuralHighlighting.Options {
    [Export(typeof(ICRCSettingsImportProvider))]
    public class CRCStructuralHighlightingImportProvider : CRCSettingsImportProvider {
        const string STR_Highlighting = "Structural Highlighting";
        public override string DisplayName { get { return STR_Highlighting; } }
        /// <summary>
        /// The settingsRoot argument is not used, so the same single relative part path is yielded
        /// for any root.
        /// </summary>
        public override IEnumerable<string> CRCSettingsParts(string settingsRoot) {
            yield return "Editor\\Painting\\Structural Highlighting.xml";
        }
        public override string Group { get { return "Visual Features"; } }
        static internal string EnabledOption { get { return CRCSettingsExt.Combine(STR_Highlighting, CRCOptionLanguages.Neutral, "Globals", "Enabled"); } }
        /// <summary>
        /// The current options are loaded first so that every other stored value survives. Only
        /// Enabled is overwritten before saving under the same neutral language.
        /// </summary>
        public override void Import(ICRCSettings settings, IOptionsStorageService optionsService) {
            StructuralHighlightingOptions options = optionsService.GetOptions<StructuralHighlightingOptions>(CRCOptionLanguages.Neutral);
            options.Enabled = settings.GetBoolean(EnabledOption);
            optionsService.SaveOptions(options, CRCOptionLanguages.Neutral);
        }
    }
}
