/*
 * Makes the code block size follow the Level setting and tags the settings with that level.
 */
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication {
    public class DuplicateCodeSettingsProvider : DefaultDuplicateCodeSettingsProvider {
        private DuplicateCodeAnalysisBlockLevel _Level;

        public override IDuplicateCodeSettings GetDuplicateCodeSettings() {
            // The level's underlying integer is used directly as the block size. A level with
            // value N gives a significant node count of N/2, rounded up.
            int codeBlockSize = (int)this.Level;
            double clusterDistance = 0.1;
            IDuplicateCodeSettings settings = GetDuplicateCodeSettings(codeBlockSize, clusterDistance);
            // The same integer is stored as SettingsTypeID, so settings built for different levels
            // can be told apart.
            settings.SettingsTypeID = (int)this.Level;
            return settings;
        }

        public DuplicateCodeAnalysisBlockLevel Level {
            get { return _Level; }
            set { _Level = value; }
        }
    }
}
