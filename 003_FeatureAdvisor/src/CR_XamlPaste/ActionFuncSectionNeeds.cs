namespace CR_XamlPaste
{
    /// <summary>
    /// Which local functions the generated GDI+ Draw method declares before its paths are built: the shapes and path
    /// segments met while converting set these, and only the functions they name are written.
    /// </summary>
    public class ActionFuncSectionNeeds
    {
        public bool AddNewPen { get; set; }
        public bool AddNewPt { get; set; }
        public bool AddLine { get; set; }
        public bool AddBezier { get; set; }
        public bool AddStart { get; set; }
        public bool AddClose { get; set; }

        /// <summary>The pt (scaled, moved and rotated point) function: asked for, or called by line and bezier.</summary>
        public bool NeedsNewPt
        {
            get { return AddNewPt || AddLine || AddBezier; }
        }
    }
}
