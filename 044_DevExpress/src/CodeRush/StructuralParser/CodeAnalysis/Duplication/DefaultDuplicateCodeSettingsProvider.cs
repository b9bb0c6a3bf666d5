/*
 * Builds duplicate-search settings from a code block size and a cluster distance. The public entry
 * point uses a size of 40 and a distance of 0.1. The protected overloads let subclasses supply
 * other values.
 */
using System;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication {
    public class DefaultDuplicateCodeSettingsProvider : IDuplicateCodeSettingsProvider {
        /// <summary>
        /// Turns the settings' current MergeWindowLength w into a range around the significant node
        /// count c: the minimum is c-w, raised to at least 2, and the maximum is c+w. For example,
        /// c=20 and w=5 give 15..25, and c=20 and w=19 give 2..39.
        /// </summary>
        protected void SetMergeWindowLength(ElementTypeDuplicateCodeSettings settings, int significantNodeCount) {
            int c = significantNodeCount;
            int w = settings.MergeWindowLength;
            int m = c - w;
            int v = c + w;
            if (m < 2)
                m = 2;
            settings.MergeWindowLength = m;
            settings.MaxMergeWindowLength = v;
        }
        /// <summary>
        /// The significant node count is half the block size, rounded up. A size of 40 gives 20,
        /// and 41 gives 21, while FirstGroupCodeSize keeps the unrounded 20.5.
        /// </summary>
        protected IDuplicateCodeSettings GetDuplicateCodeSettings(int codeBlockSize, double clusterDistance) {
            double size = (double)codeBlockSize;
            double k = size / 2;
            int significantNodeCount = (int)Math.Ceiling(k);
            double firstGroupCodeSize = k;
            ElementTypeDuplicateCodeSettings settings = new ElementTypeDuplicateCodeSettings();
            settings.SkipIntersectingVectors = false;
            settings.SignificantNodeCount = significantNodeCount;
            settings.ClusterDistance = clusterDistance;
            settings.FirstGroupCodeSize = firstGroupCodeSize;
            settings.RelevantNodeTypes = new DefaultRelevantNodeTypes();
            settings.SkipVectorMerging = false;
            // Overrides the false set a few lines earlier, so the settings returned skip
            // intersecting vectors.
            settings.SkipIntersectingVectors = true;
            // Must come after SignificantNodeCount is known, because the merge window is derived
            // from it.
            SetMergeWindowLength(settings, significantNodeCount);
            return settings;
        }

        #region IDuplicateCodeSettingsProvider Members

        public virtual IDuplicateCodeSettings GetDuplicateCodeSettings() {
            return GetDuplicateCodeSettings(40, 0.1);
        }

        #endregion
    }
}
