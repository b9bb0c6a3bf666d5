namespace DevExpress.CodeRush.Intellisense.SmartTag {
    /// <summary>
    /// UpdatePositionCause records whether a size change or loading triggered repositioning.
    /// </summary>
    /// <remarks>ScreenCenter and TargetRect are the names 061's placer gives Center and Relative.</remarks>
    public enum PlacementMode { None, Center, Relative, ScreenCenter = Center, TargetRect = Relative }
    public enum UpdatePositionCause { SizeChanged, Loaded }
}
