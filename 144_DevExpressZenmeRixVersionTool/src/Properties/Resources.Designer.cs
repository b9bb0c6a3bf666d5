namespace DevExpress.ZenmeRix.VersionTool.Properties {
    
    
    /// <summary>
    /// The tool's resources (Resources.resx): the picture at the top of the main window.
    /// </summary>
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("DevExpress.ZenmeRix.VersionTool.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Drawing.Bitmap ZenmeRixImage {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("ZenmeRixImage")));
            }
        }
    }
}
