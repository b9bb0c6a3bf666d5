namespace DevExpress.CodeRush.Intellisense.SmartTag {
    /// <summary>
    /// UpdatePositionCause records whether a size change or loading triggered repositioning.
    /// </summary>
    public enum PlacementMode { None, Center, Relative }
    public enum UpdatePositionCause { SizeChanged, Loaded }
}
