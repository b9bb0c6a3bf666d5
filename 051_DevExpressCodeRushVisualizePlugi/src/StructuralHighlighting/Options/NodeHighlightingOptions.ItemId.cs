namespace DevExpress.CodeRush.VisualizePlugins.StructuralHighlighting.Options {
    public sealed partial class NodeHighlightingOptions {
        /// <summary>The entry's key in the list of node options (its node's name).</summary>
        public string ItemId { get; set; }
    }
}
