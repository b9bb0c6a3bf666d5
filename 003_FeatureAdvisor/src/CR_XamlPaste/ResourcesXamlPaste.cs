namespace CR_CreateCode_All.CR_XamlPaste
{
    /// <summary>The texts of the XML comments the GDI+ conversion writes on the generated class's drawing methods.</summary>
    internal static class ResourcesXamlPaste
    {
        public static string DrawMethodDescription { get { return "Draws the shape at the specified scale, translation and rotation."; } }
        public static string DrawToHeightDescription { get { return "Draws the shape scaled to the specified height."; } }
        public static string DrawToWidthDescription { get { return "Draws the shape scaled to the specified width."; } }
        public static string ReturnsBoundingRectangle { get { return "The bounding rectangle of the drawn shape."; } }
    }
}
