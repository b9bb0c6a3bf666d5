/*
 * Exports a settings import provider that lists one settings part path under the "Visual Features"
 * group. On import, it copies the visualizer's enabled flag from the imported settings into the
 * neutral-language GeneralOptions and saves them.
 */
using DevExpress.CodeRush.Platform.Options;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;

namespace DevExpress.CodeRush.DebugVisualizer.Options {
    [Export(typeof(ICRCSettingsImportProvider))]
    public class CRCDebugVisualizerImportProvider : CRCSettingsImportProvider {
        public override string DisplayName { get { return "Debugger Visualizer"; } }
        public override IEnumerable<string> CRCSettingsParts(string settingsRoot) {
            yield return Path.Combine("Editor", "Debug", "Visualizer.xml");
        }
        public override string Group { get { return "Visual Features"; } }
        internal static string EnabledOption { get { return CRCSettingsExt.Combine("Visualizer", CRCOptionLanguages.Neutral, "General", "Enabled"); } }
        public override void Import(ICRCSettings settings, IOptionsStorageService optionsService) {
            // The options are loaded first and only Enabled is overwritten, so the other stored
            // GeneralOptions values survive the save.
            GeneralOptions generalOptions = optionsService.GetOptions<GeneralOptions>("Neutral");
            generalOptions.Enabled = settings.GetBoolean(EnabledOption);
            optionsService.SaveOptions(generalOptions, "Neutral");
        }
    }
}
