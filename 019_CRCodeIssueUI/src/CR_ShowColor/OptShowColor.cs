using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace CR_ShowColor
{
    /// <summary>
    /// The Show Color options page: whether colour references get their
    /// swatch ("Enabled" in "General", as ShowColorSettings keeps it), in the storage the plug-in loads its settings from.
    /// </summary>
    [UserLevel(UserLevel.NewUser)]
    public class OptShowColor : OptionsPage
    {
        const string STR_General = "General";
        const string STR_Enabled = "Enabled";
        readonly CheckEdit chkEnabled;

        public OptShowColor()
        {
            chkEnabled = new CheckEdit();
            chkEnabled.Text = "Show a colour swatch under colour references";
            chkEnabled.Dock = System.Windows.Forms.DockStyle.Top;
            Controls.Add(chkEnabled);
            Name = "OptShowColor";
            Title = GetPageName();
            PreparePage += delegate (object sender, OptionsPageStorageEventArgs ea) { chkEnabled.Checked = ea.Storage.ReadBoolean(STR_General, STR_Enabled, true); };
            CommitChanges += delegate (object sender, CommitChangesEventArgs ea) { ea.Storage.WriteBoolean(STR_General, STR_Enabled, chkEnabled.Checked); };
            RestoreDefaults += delegate (object sender, OptionsPageEventArgs ea) { chkEnabled.Checked = true; };
        }

        public static string GetCategory()
        {
            return "Editor\\Painting";
        }

        public static string GetPageName()
        {
            return "Show Color";
        }

        public static DecoupledStorage Storage
        {
            get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
        }

        public override string Category { get { return GetCategory(); } }
        public override string PageName { get { return GetPageName(); } }
    }
}
