/*
 * Removes redundant gradient stops. A middle stop is dropped when its color is within a small
 * tolerance of the color blended between its two neighbours at its offset. Simplify walks
 * consecutive triples of stops and keeps the first stop of each triple. It skips the middle stop
 * when IsSecondStopSimilar shows the neighbours already reproduce it, and copies the remaining
 * tail stops unchanged. The pass runs again recursively while it still shrinks the collection and
 * more than three stops remain.
 */
using System;
using System.Linq;
using System.Windows.Media;
using DevExpress.XamlTools.Utilities;

namespace DevExpress.XamlTools.Simplify
{
    internal class SimplifyGradientStopsInternal
    {
        /// <summary>
        /// Default tolerance for the summed absolute ARGB channel difference, which must be
        /// strictly below it, so totals of 0, 1 or 2 count as similar.
        /// </summary>
        private const int INT_AllowedColorDifferences = 3;

        public static GradientStopCollection Simplify(GradientStopCollection originalGradientStops)
        {
            return Simplify(originalGradientStops, INT_AllowedColorDifferences);
        }

        public static GradientStopCollection Simplify(GradientStopCollection originalGradientStops, int allowedColorDifference)
        {
            // With fewer than three stops there is no middle stop to drop, so the input, null
            // included, comes back as the same instance.
            if (originalGradientStops == null || originalGradientStops.Count < 3)
                return originalGradientStops;

            GradientStopCollection simplifiedStops = new GradientStopCollection();
            GradientStop gradientStop1 = originalGradientStops[0];
            GradientStop gradientStop2 = originalGradientStops[1];
            GradientStop gradientStop3 = originalGradientStops[2];

            int i = 0;
            while (i + 2 < originalGradientStops.Count)
            {
                gradientStop1 = originalGradientStops[i];
                gradientStop2 = originalGradientStops[i + 1];
                gradientStop3 = originalGradientStops[i + 2];

                simplifiedStops.Add(gradientStop1);
                // A redundant middle stop makes i jump by 2, so the third stop becomes the next
                // triple's first and the middle one is never added. Example: offsets 0, 0.5, 1
                // with black, the exact blend and white keep only the first stop here and the last
                // via the tail copy.
                if (IsSecondStopSimilar(gradientStop1, gradientStop2, gradientStop3, allowedColorDifference))
                    i += 2;
                else
                    i += 1;
            }

            // The loop stops with i at Count-2 or Count-1, so this copies the one or two stops
            // never used as a triple's first, and the last stop is always kept.
            for (int j = i; j < originalGradientStops.Count; j++)
                simplifiedStops.Add(originalGradientStops[j]);

            // Runs another pass only when this pass removed something and more than three stops
            // are left.
            if (simplifiedStops.Count > 3 && originalGradientStops.Count > simplifiedStops.Count)
                simplifiedStops = Simplify(simplifiedStops, allowedColorDifference);

            return simplifiedStops;
        }

        private static bool IsSecondStopSimilar(GradientStop gradientStop1, GradientStop gradientStop2, GradientStop gradientStop3, int allowedColorDifference)
        {
            Color middlecolor;
            // When the outer stops share an offset, the span is zero and the expected middle color
            // is simply the first stop's color.
            double distance = gradientStop3.Offset - gradientStop1.Offset;
            if (distance == 0)
                middlecolor = gradientStop1.Color;
            else
            {
                // Normalizes the middle offset into the span, e.g. offsets 0.2, 0.4 and 1.0 give a
                // blend factor of 0.2 / 0.8 = 0.25.
                double middleOffset = (gradientStop2.Offset - gradientStop1.Offset) / distance;
                middlecolor = ColorUtils.Blend(gradientStop1.Color, gradientStop3.Color, middleOffset);
            }

            return ColorUtils.AreColorsSimilar(gradientStop2.Color, middlecolor, allowedColorDifference);
        }
    }
}
