/*
 * Imports the IntelliRush "Enabled" flag from CodeRush Classic settings. The provider names the
 * file Editor\IntelliRush.xml under the settings root and reads one boolean from it. It then
 * writes that value into the language-neutral IntelliRushOptions.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.IntelliRush.Options;

namespace DevExpress.IntelliRush.Options
{
    [Export(typeof(ICRCSettingsImportProvider))]
    public class CRCIntelliRushImportProvider : CRCSettingsImportProvider
    {
        const string NAME = "IntelliRush";
        public override string DisplayName { get { return NAME; } }

        public override IEnumerable<string> CRCSettingsParts(string settingsRoot)
        {
            // The root argument is ignored. The same relative path is returned for any root.
            yield return "Editor\\IntelliRush.xml";
        }

        public override string Group { get { return "Visual Features"; } }

        #region Options Helpers
        /// <summary>
        /// The key is built from NAME, the neutral language, "General" and "Enabled". Import uses
        /// it to look up the value.
        /// </summary>
        internal static string EnabledOption { get { return NAME.Combine(CRCOptionLanguages.Neutral, "General", "Enabled"); } }
        #endregion

        public override void Import(ICRCSettings settings, IOptionsStorageService optionsService)
        {
            // Only Enabled is overwritten. The other options keep their stored values because the
            // current neutral options are loaded first and then saved back.
            IntelliRushOptions Options = optionsService.GetOptions<IntelliRushOptions>(CRCOptionLanguages.Neutral);
            Options.Enabled = settings.GetBoolean(EnabledOption);
            optionsService.SaveOptions(Options, CRCOptionLanguages.Neutral);
        }
    }
}
