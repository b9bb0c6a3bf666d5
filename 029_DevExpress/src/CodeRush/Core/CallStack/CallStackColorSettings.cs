/*
 * Defines the colour settings of the group named "Call Stack". The constructor passes that group
 * name to the base and fills Items with sixteen ColorSettingWithXmlDefaults entries, each with a
 * display name, a dotted key, a default colour, a second name string and a flag. When the options
 * UI asks for a sample, GetPreviewProvider returns the prepared options page for this group, if
 * there is one. When defaults are collected, every entry reads from one storage opened for
 * "Editor\Painting" and "Call Stack", the same location the options page path names.
 */
using System.Drawing;
namespace DevExpress.CodeRush.Core.CallStack
{
    public class CallStackColorSettings : ColorSettingGroup
    {
        /// <summary>
        /// Initialize must run here so the group already holds its entries before anyone enumerates
        /// it or collects defaults; without it the group would be empty.
        /// </summary>
        public CallStackColorSettings()
            : base("Call Stack")
        {
            Initialize();
        }

        /// <summary>
        /// Every entry added here is a ColorSettingWithXmlDefaults. OnCollectDefaultSettings casts
        /// each item to that type, so adding any other ColorSetting kind would make that loop throw
        /// an InvalidCastException.
        /// </summary>
        void Initialize()
        {
            // The second argument of each entry joins a prefix to the display name. The first five
            // entries use Main, the next six use Call Stack and the last five use Delimiters, so
            // "Dot" becomes "Delimiters.Dot". The final argument is true only for Background,
            // Keyword and Operator.
            Items.AddRange(new ColorSetting[] {
                new ColorSettingWithXmlDefaults("Background", 
                                                 "Main.Background",
                                                 Color.White,
                                                 "Background",
                                                 true),
                new ColorSettingWithXmlDefaults("Group line", 
                                                 "Main.Group line",
                                                 Color.FromArgb(210, 220, 250),
                                                 "Plain Text",
                                                 false),
                new ColorSettingWithXmlDefaults("Group counter", 
                                                 "Main.Group counter",
                                                 Color.Gray,
                                                 "Plain Text",
                                                 false),
                new ColorSettingWithXmlDefaults("Line outline", 
                                                 "Main.Line outline",
                                                 Color.Red,
                                                 "Plain Text",
                                                 false), 
                new ColorSettingWithXmlDefaults("Keyword", 
                                                 "Main.Keyword",
                                                 Color.Blue,
                                                 "Keyword",
                                                 true),
                new ColorSettingWithXmlDefaults("Namespace", 
                                                 "Call Stack.Namespace",
                                                 Color.FromArgb(78, 118, 238),
                                                 "Identifier",
                                                 false),
                new ColorSettingWithXmlDefaults("Type", 
                                                 "Call Stack.Type",
                                                 Color.FromArgb(41, 145, 41),
                                                 "User Types",
                                                 false),
                new ColorSettingWithXmlDefaults("Member name", 
                                                 "Call Stack.Member name",
                                                 Color.FromArgb(0, 61, 240),
                                                 "Identifier",
                                                 false),
                new ColorSettingWithXmlDefaults("Parameter name", 
                                                 "Call Stack.Parameter name",
                                                 Color.FromArgb(139,159,218),
                                                 "Plain Text",
                                                 false),
                new ColorSettingWithXmlDefaults("File name", 
                                                 "Call Stack.File name",
                                                 Color.FromArgb(87,35,173),
                                                 "urlformat",
                                                 false),
                new ColorSettingWithXmlDefaults("External code", 
                                                 "Call Stack.External code",
                                                 Color.Gray,
                                                 "Plain Text",
                                                 false), 
                new ColorSettingWithXmlDefaults("Dot", 
                                                 "Delimiters.Dot",
                                                 Color.Gray,
                                                 "Operator",
                                                 false), 
                new ColorSettingWithXmlDefaults("Comma", 
                                                 "Delimiters.Comma",
                                                 Color.Gray,
                                                 "Operator",
                                                 false),
                 new ColorSettingWithXmlDefaults("'in' word", 
                                                 "Delimiters.'in' word",
                                                 Color.FromArgb(139, 112, 186),
                                                 "Plain Text",
                                                 false),
                new ColorSettingWithXmlDefaults("Parens", 
                                                 "Delimiters.Parens",
                                                 Color.Gray,
                                                 "Plain Text",
                                                 false), 
                new ColorSettingWithXmlDefaults("Operator", 
                                                 "Delimiters.Operator",
                                                 Color.Gray,
                                                 "Operator",
                                                 true), 
            } );
        }

        /// <summary>
        /// Returns null while CodeRush is not yet initialized or has no integrated options dialog;
        /// the || short-circuits, so Options is read only once Initialized is true. Otherwise it
        /// asks the dialog for the prepared "Editor\Painting\Call Stack" page, and the as cast
        /// yields null if that page does not implement IColorSamplePreviewProvider.
        /// </summary>
        protected internal override IColorSamplePreviewProvider GetPreviewProvider(ColorSetting setting)
        {
            if(!CodeRush.Initialized || CodeRush.Options.IntegratedOptionsDialog == null)
                return null;
            return CodeRush.Options.IntegratedOptionsDialog.GetPreparedPage("Editor\\Painting\\Call Stack") as IColorSamplePreviewProvider;
        }

        protected override void OnCollectDefaultSettings(CollectDefaultColorSettingsEventArgs ea)
        {
            // One storage object serves all entries, and the using disposes it once the loop ends,
            // even if a CollectDefaults call throws. Each entry receives the same storage and the
            // same event args. The explicit type in the foreach casts every item, so the group
            // must contain only ColorSettingWithXmlDefaults.
            using(var storage = new DecoupledStorage("Editor\\Painting","Call Stack"))
                foreach(ColorSettingWithXmlDefaults setting in this)
                    setting.CollectDefaults(storage,ea);
        }
    }
}
