using System.Collections.Generic;
using System.Windows.Media;

namespace CR_XamlPaste
{
    /// <summary>
    /// The gradient brushes of one conversion, each under a key ("gradient0", "gradient1", ...): a brush equal to one
    /// already held (same kind, points and stops) gets that brush's key, so equal gradients share one definition.
    /// Shared by the converters; the paste entry points clear it before each conversion.
    /// </summary>
    public static class BrushCache
    {
        static readonly List<string> keys = new List<string>();
        static readonly Dictionary<string, GradientBrush> brushes = new Dictionary<string, GradientBrush>();

        public static int Count { get { return keys.Count; } }
        public static IEnumerable<string> AllKeys { get { return keys.ToArray(); } }

        public static void Clear()
        {
            keys.Clear();
            brushes.Clear();
        }

        public static Brush Get(string key)
        {
            GradientBrush brush;
            return brushes.TryGetValue(key, out brush) ? brush : null;
        }

        public static string GetBrushReference(GradientBrush brush)
        {
            foreach (string key in keys)
                if (Match(brush, brushes[key]))
                    return key;
            string newKey = "gradient" + keys.Count;
            keys.Add(newKey);
            brushes.Add(newKey, brush);
            return newKey;
        }

        static bool Match(GradientBrush brush1, GradientBrush brush2)
        {
            if (brush1.GetType() != brush2.GetType() || brush1.MappingMode != brush2.MappingMode || !StopsMatch(brush1.GradientStops, brush2.GradientStops))
                return false;
            LinearGradientBrush linear1 = brush1 as LinearGradientBrush;
            if (linear1 != null)
            {
                LinearGradientBrush linear2 = (LinearGradientBrush)brush2;
                return linear1.StartPoint == linear2.StartPoint && linear1.EndPoint == linear2.EndPoint;
            }
            RadialGradientBrush radial1 = brush1 as RadialGradientBrush;
            RadialGradientBrush radial2 = brush2 as RadialGradientBrush;
            if (radial1 == null || radial2 == null)
                return false;
            return radial1.Center == radial2.Center && radial1.GradientOrigin == radial2.GradientOrigin &&
                radial1.RadiusX == radial2.RadiusX && radial1.RadiusY == radial2.RadiusY;
        }

        static bool StopsMatch(GradientStopCollection stops1, GradientStopCollection stops2)
        {
            if (stops1.Count != stops2.Count)
                return false;
            for (int i = 0; i < stops1.Count; i++)
                if (stops1[i].Color != stops2[i].Color || stops1[i].Offset != stops2[i].Offset)
                    return false;
            return true;
        }
    }
}
