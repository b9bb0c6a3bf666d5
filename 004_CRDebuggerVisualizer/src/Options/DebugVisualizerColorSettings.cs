/*
 * Defines the color settings group for the debugger visualizer painting options page. The
 * constructor names the group after that page and fills it with ColorSettingWithXmlDefaults items,
 * one per painted element, each with a literal default color. Under any theme other than "Light",
 * Initialize then has every item collect its defaults from the page's storage. GetPreviewProvider
 * supplies the page that previews a color, and OnCollectDefaultSettings gathers defaults from a
 * newly opened storage that is disposed once every item is done.
 */
using System.Drawing;
using DevExpress.CodeRush.Core;
using Storage = DevExpress.CodeRush.Core.DecoupledStorage;

namespace CR_DebuggerVisualizer.Options
{
    /// <summary>
    /// Every item of this group is created in Initialize; the base ColorSettingGroup provides the
    /// Items list and the enumeration used in OnCollectDefaultSettings.
    /// </summary>
    internal class DebugVisualizerColorSettings : ColorSettingGroup
    {
        /// <summary>
        /// The page name from OptDebuggerVisualizerPainting is used as the group name, which ties
        /// these settings to that options page; ExceptionWindowOptions looks up its own color group
        /// by page name through CodeRush.Color.GetColorSettingGroup in the same way.
        /// </summary>
        public DebugVisualizerColorSettings() : base(OptDebuggerVisualizerPainting.GetPageName())
        {
            Initialize();
        }

        /// <summary>
        /// The whole item list is built before the theme check, so CollectDefaultValues sees every
        /// entry.
        /// </summary>
        private void Initialize()
        {
            // Each entry gives a display name, a dotted key of element group plus that name, a
            // default color, a category string and a flag. Names such as "Background" repeat
            // across groups, so only the dotted key tells entries apart. Color.FromArgb takes
            // alpha first: FromArgb(180, 36, 0, 141) is a purple at 180 of 255 opacity, about 70
            // percent. The flag is true only for "Node Map.Background" and "Node Map.Hidden Node
            // Border", the two entries defaulting to the editor's plain-text background;
            // "Expression Value.Changed Value" alone has an extra "ChangedText" argument.
            Items.AddRange(new ColorSetting[] {
                                     new ColorSettingWithXmlDefaults("Loop Counter", "Debug Visualizer.Loop Counter", Color.FromArgb(255, 141, 25, 71), "Plain Text", false), 
                                     new ColorSettingWithXmlDefaults("Background", "Exception Thrown.Background", Color.FromArgb(255, 236, 0, 2), "Error", false), 
                                     new ColorSettingWithXmlDefaults("Line", "Exception Thrown.Line", Color.FromArgb(255, 236, 0, 2), "Error", false), 
                                     new ColorSettingWithXmlDefaults("Glyph", "Exception Thrown.Glyph", Color.FromArgb(255, 255, 255, 255), "Plain Text", false), 
                                     new ColorSettingWithXmlDefaults("Active Background", "Expression Value.Active Background", Color.FromArgb(255, 255, 255, 255), "Background", false), 
                                     new ColorSettingWithXmlDefaults("Active Border", "Expression Value.Active Border", Color.FromArgb(180, 36, 0, 141), "Plain Text", false), 
                                     new ColorSettingWithXmlDefaults("Active Expression Line", "Expression Value.Active Expression Line", Color.FromArgb(220, 112, 57, 255), "Plain Text", false), 
                                     new ColorSettingWithXmlDefaults("Background", "Expression Value.Background", Color.FromArgb(255, 241, 245, 255), "Background", false), 
                                     new ColorSettingWithXmlDefaults("Border", "Expression Value.Border", Color.FromArgb(255, 207, 207, 207), "Plain Text", false), 
                                     new ColorSettingWithXmlDefaults("Changed Value", "Expression Value.Changed Value", Color.FromArgb(255, 166, 0, 1), "Autos", "ChangedText", false), 
                                     new ColorSettingWithXmlDefaults("Code Background", "Expression Value.Code Background", Color.FromArgb(255, 255, 255, 255), "Background", false), 
                                     new ColorSettingWithXmlDefaults("Code Border", "Expression Value.Code Border", Color.FromArgb(214, 87, 21, 255), "Plain Text", false), 
                                     new ColorSettingWithXmlDefaults("Conclusive Value", "Expression Value.Conclusive Value", Color.FromArgb(255, 0, 172, 105), "Plain Text", false), 
                                     new ColorSettingWithXmlDefaults("Expression Line", "Expression Value.Expression Line", Color.FromArgb(95, 75, 95, 214), "Plain Text", false), 
                                     new ColorSettingWithXmlDefaults("Parent Background", "Expression Value.Parent Background", Color.FromArgb(255, 246, 243, 252), "Background", false), 
                                     new ColorSettingWithXmlDefaults("Parent Border", "Expression Value.Parent Border", Color.FromArgb(255, 207, 192, 240), "Plain Text", false), 
                                     new ColorSettingWithXmlDefaults("Parent Expression Line", "Expression Value.Parent Expression Line", Color.FromArgb(255, 171, 139, 236), "Plain Text", false), 
                                     new ColorSettingWithXmlDefaults("Value", "Expression Value.Value", Color.FromArgb(255, 52, 52, 52), "Plain Text", false), 
                                     new ColorSettingWithXmlDefaults("Code", "Expression Visualizer.Code", Color.FromArgb(255, 0, 0, 0), "Plain Text", false), 
                                     new ColorSettingWithXmlDefaults("Code Background", "Expression Visualizer.Code Background", Color.FromArgb(255, 255, 249, 201), "Background", false), 
                                     new ColorSettingWithXmlDefaults("Repeated Code", "Expression Visualizer.Repeated Code", Color.FromArgb(102, 0, 0, 0), "Plain Text", false), 
                                     new ColorSettingWithXmlDefaults("Active Conclusive Node Background", "Node Map.Active Conclusive Node Background", Color.FromArgb(255, 217, 207, 255), "Background", false), 
                                     new ColorSettingWithXmlDefaults("Active Conclusive Node Border", "Node Map.Active Conclusive Node Border", Color.FromArgb(255, 27, 0, 98), "Plain Text", false), 
                                     new ColorSettingWithXmlDefaults("Active Node Background", "Node Map.Active Node Background", Color.FromArgb(255, 217, 207, 255), "Background", false), 
                                     new ColorSettingWithXmlDefaults("Active Node Border", "Node Map.Active Node Border", Color.FromArgb(255, 27, 0, 98), "Plain Text", false), 
                                     new ColorSettingWithXmlDefaults("Background", "Node Map.Background", CodeRush.VSSettings.PlainText.BackgroundColor, "Background", true), 
                                     new ColorSettingWithXmlDefaults("Border", "Node Map.Border", Color.FromArgb(128, 192, 192, 192), "Plain Text", false), 
                                     new ColorSettingWithXmlDefaults("Conclusive Node Background", "Node Map.Conclusive Node Background", Color.FromArgb(255, 213, 233, 255), "Background", false), 
                                     new ColorSettingWithXmlDefaults("Conclusive Node Border", "Node Map.Conclusive Node Border", Color.FromArgb(255, 121, 183, 247), "Plain Text", false), 
                                     new ColorSettingWithXmlDefaults("Hidden Node Background", "Node Map.Hidden Node Background", Color.FromArgb(255, 226, 223, 234), "Background", false), 
                                     new ColorSettingWithXmlDefaults("Hidden Node Border", "Node Map.Hidden Node Border", CodeRush.VSSettings.PlainText.BackgroundColor, "Background", true), 
                                     new ColorSettingWithXmlDefaults("Line", "Node Map.Line", Color.FromArgb(255, 215, 215, 215), "Plain Text", false), 
                                     new ColorSettingWithXmlDefaults("Node Background", "Node Map.Node Background", Color.FromArgb(255, 213, 233, 255), "Background", false), 
                                     new ColorSettingWithXmlDefaults("Node Border", "Node Map.Node Border", Color.FromArgb(255, 121, 183, 247), "Plain Text", false), 
                                     new ColorSettingWithXmlDefaults("Parent Conclusive Node Background", "Node Map.Parent Conclusive Node Background", Color.FromArgb(255, 225, 217, 255), "Background", false), 
                                     new ColorSettingWithXmlDefaults("Parent Conclusive Node Border", "Node Map.Parent Conclusive Node Border", Color.FromArgb(255, 160, 123, 255), "Plain Text", false), 
                                     new ColorSettingWithXmlDefaults("Parent Line", "Node Map.Parent Line", Color.FromArgb(190, 157, 93, 254), "Plain Text", false), 
                                     new ColorSettingWithXmlDefaults("Parent Node Background", "Node Map.Parent Node Background", Color.FromArgb(255, 225, 217, 255), "Background", false), 
                                     new ColorSettingWithXmlDefaults("Parent Node Border", "Node Map.Parent Node Border", Color.FromArgb(255, 160, 123, 255), "Plain Text", false), 
                                     new ColorSettingWithXmlDefaults("Active Background", "Refresh Button.Active Background", Color.FromArgb(255, 228, 228, 228), "Background", false), 
                                     new ColorSettingWithXmlDefaults("Active Border", "Refresh Button.Active Border", Color.FromArgb(255, 140, 1, 0), "Plain Text", false), 
                                     new ColorSettingWithXmlDefaults("Active Expression Line", "Refresh Button.Active Expression Line", Color.FromArgb(176, 143, 74, 74), "Plain Text", false), 
                                     new ColorSettingWithXmlDefaults("Arrow", "Refresh Button.Arrow", Color.FromArgb(255, 10, 10, 10), "Plain Text", false), 
                                     new ColorSettingWithXmlDefaults("Background", "Refresh Button.Background", Color.FromArgb(255, 228, 228, 228), "Background", false), 
                                     new ColorSettingWithXmlDefaults("Border", "Refresh Button.Border", Color.FromArgb(255, 193, 193, 193), "Plain Text", false), 
                                     new ColorSettingWithXmlDefaults("Code Background", "Refresh Button.Code Background", Color.FromArgb(255, 255, 255, 255), "Background", false), 
                                     new ColorSettingWithXmlDefaults("Code Border", "Refresh Button.Code Border", Color.FromArgb(170, 147, 50, 0), "Plain Text", false), 
                                     new ColorSettingWithXmlDefaults("Side Effect Line", "Refresh Button.Side Effect Line", Color.FromArgb(255, 255, 70, 2), "Plain Text", false), 
                                     new ColorSettingWithXmlDefaults("Expression Line", "Refresh Button.Expression Line", Color.FromArgb(255, 193, 193, 193), "Plain Text", false), 
                                     new ColorSettingWithXmlDefaults("Parent Background", "Refresh Button.Parent Background", Color.FromArgb(255, 228, 228, 228), "Background", false), 
                                     new ColorSettingWithXmlDefaults("Parent Border", "Refresh Button.Parent Border", Color.FromArgb(111, 163, 55, 54), "Plain Text", false), 
                                     new ColorSettingWithXmlDefaults("Parent Expression Line", "Refresh Button.Parent Expression Line", Color.FromArgb(255, 193, 193, 193), "Plain Text", false), 
                                 });
            // The comparison is exact and case-sensitive; under "Light" this step is skipped, and
            // under any other theme name each item collects its defaults from the page storage
            // right after construction.
            if (CodeRush.Color.ActiveThemeName != "Light")
                CollectDefaultValues();
        }

        /// <summary>
        /// Returns null before CodeRush is initialized or while no integrated options dialog
        /// exists; otherwise returns the prepared OptDebuggerVisualizerPainting page, and the
        /// as-cast yields null if that page does not implement IColorSamplePreviewProvider. The
        /// setting argument is not used, so every setting in the group gets the same provider.
        /// </summary>
        protected override IColorSamplePreviewProvider GetPreviewProvider(ColorSetting setting)
        {
            if (!CodeRush.Initialized 
            ||   CodeRush.Options.IntegratedOptionsDialog == null)
                return null;

            return CodeRush.Options.IntegratedOptionsDialog.GetPreparedPage(typeof(OptDebuggerVisualizerPainting)) as IColorSamplePreviewProvider;
        }

        /// <summary>
        /// Opens a new storage for OptDebuggerVisualizerPainting and disposes it after the loop.
        /// Enumerating with the explicit ColorSettingWithXmlDefaults type casts each item, so an
        /// item of any other ColorSetting type would throw InvalidCastException; each item receives
        /// the event arguments along with the storage.
        /// </summary>
        protected override void OnCollectDefaultSettings(CollectDefaultColorSettingsEventArgs ea)
        {
            using (var storage = new Storage(typeof(OptDebuggerVisualizerPainting)))
                foreach (ColorSettingWithXmlDefaults setting in this)
                    setting.CollectDefaults(storage, ea);
        }

        /// <summary>
        /// Uses the storage exposed by OptDebuggerVisualizerPainting.Storage instead of opening and
        /// disposing one, and calls the CollectDefaults overload that takes no event arguments. The
        /// same cast applies to each entry in Items as in OnCollectDefaultSettings.
        /// </summary>
        public void CollectDefaultValues()
        {
            Storage storage = OptDebuggerVisualizerPainting.Storage;
            foreach(ColorSettingWithXmlDefaults item in Items)
                item.CollectDefaults(storage);
        }
    }
}
