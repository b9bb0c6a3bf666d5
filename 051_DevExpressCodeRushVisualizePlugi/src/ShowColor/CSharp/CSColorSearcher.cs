namespace DevExpress.CodeRush.VisualizePlugins.ShowColor.CSharp {
    /// <summary>The colour searcher of C# documents: the colour providers of that language.</summary>
    public sealed class CSColorSearcher : ColorSearcher {
        /// <summary>
        /// Static cache shared by all instances; filled on first call.
        /// </summary>
        private static ColorProvider[] providers;

        internal override ColorProvider[] GetProviders() {
            if (providers == null)
                providers = ColorServices.Instance.GetProviders("C#");
            return providers;
        }
    }
}
