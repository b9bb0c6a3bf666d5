using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace CR_XamlPaste
{
    /// <summary>
    /// The vector paste options page: whether Ctrl+V and Shift+Insert paste a vector image on the clipboard as XAML,
    /// SVG or GDI+ code (stored as "AutoPaste" in "FunctionalOptions", off by default), as the plug-in reads it.
    /// </summary>
    public class OptVectorPaste : OptionsPage
    {
        const string SECTION = "FunctionalOptions";
        const string KEY_AutoPaste = "AutoPaste";
        private CheckEdit chkAutoPaste;

        public OptVectorPaste()
        {
            chkAutoPaste = new CheckEdit();
            chkAutoPaste.Text = "Paste vector images as XAML, SVG or GDI+ code with Ctrl+V and Shift+Insert";
            chkAutoPaste.Dock = System.Windows.Forms.DockStyle.Top;
            Controls.Add(chkAutoPaste);
            Name = "OptVectorPaste";
            Title = "Vector Paste";
            PreparePage += delegate (object sender, OptionsPageStorageEventArgs ea) { chkAutoPaste.Checked = ea.Storage.ReadBoolean(SECTION, KEY_AutoPaste, false); };
            CommitChanges += delegate (object sender, CommitChangesEventArgs ea) { ea.Storage.WriteBoolean(SECTION, KEY_AutoPaste, chkAutoPaste.Checked); };
            RestoreDefaults += delegate (object sender, OptionsPageEventArgs ea) { chkAutoPaste.Checked = false; };
        }

        public static string GetCategory()
        {
            return "Editor\\Clipboard";
        }

        public static string GetPageName()
        {
            return "Vector Paste";
        }

        public override string Category { get { return GetCategory(); } }
        public override string PageName { get { return GetPageName(); } }
    }
}
