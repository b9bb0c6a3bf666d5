/*
 * Shows and edits the shortcut hint settings on an options page. Reload fills the list with every
 * key stored under Suppress, all checked, and reads the enabled flag and animation speed from
 * Settings. Commit writes those two settings back, then deletes every Suppress key and rewrites
 * only the items still checked. Restoring defaults changes the controls only; storage changes on
 * the next commit.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace TelraTia
{
    [UserLevel(UserLevel.NewUser)]
    public partial class OptShortcutHints: OptionsPage
    {
        /// <summary>
        /// Key names in storage: Settings holds Enabled and Animation, and Suppress holds one key
        /// per suppressed hint name.
        /// </summary>
        const string REG_Enabled = "Enabled";
        const string REG_Settings = "Settings";
        const string REG_Animation = "Animation";
        const string REG_Suppress = "Suppress";

        public OptShortcutHints()
        {
                InitializeComponent();
        }

        protected override void Initialize()
        {
                base.Initialize();
        }

        public static string GetCategory()
        {
            return "Hinting"; 
        }

        public static string GetPageName()
        {
            return "Shortcut Hints";
        }

        public static UserLevel GetLevel()
        {
            return CodeRush.Options.GetLevel(typeof(OptShortcutHints)); 
        }

        /// <summary>
        /// Builds the storage location from category and page name, so renaming either one reads
        /// and writes a different store.
        /// </summary>
        public static DecoupledStorage Storage
        {
            get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName());  }
        }

        public override string Category
        {
                get { return GetCategory();  }
        }

        public override string PageName
        {
                get { return GetPageName();  }
        }

        protected override void Dispose( bool disposing )
        {
                if( disposing )
                {
                        if( components != null )
                                components.Dispose();
                }
                base.Dispose( disposing );
        }

	private void Reload(DecoupledStorage storage)
	{
            // Clearing first keeps repeated reloads from PreparePage and HandleOptionsChanged from
            // adding duplicate items.
            lstShortcutHints.Items.Clear();
            string[] keys = storage.GetKeys(REG_Suppress);
            foreach (string hintName in keys)
                lstShortcutHints.Items.Add(hintName, CheckState.Checked);
            // When no value is stored, hints count as enabled.
            chkEnabled.Checked = storage.ReadBoolean(REG_Settings, REG_Enabled, true);
            // The stored integer is cast straight to AnimationSpeed. A value outside Normal, None
            // and Fast matches no case below, so the radio buttons keep whatever they already
            // showed.
            AnimationSpeed animationSpeed = (AnimationSpeed)storage.ReadInt32(REG_Settings, REG_Animation, (int)HintSettings.DEFAULT_ShortcutsHintAnimationSpeed);
            SetAnimationSpeedToControls(animationSpeed);
            // Called directly because setting Checked to its current value may not raise
            // CheckedChanged, which would leave the controls' enabled state stale.
            EnableShortcuts(chkEnabled.Checked);   
	}

        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
        {
            Reload(ea.Storage);
        }

        /// <summary>
        /// Only disables the dependent controls; chkEnabled stays usable so the user can turn hints
        /// back on.
        /// </summary>
        public void EnableShortcuts(bool shouldEnable)
        {
		lblInstructions.Enabled = shouldEnable;
		lstShortcutHints.Enabled = shouldEnable;
		grpAnimationSettings.Enabled = shouldEnable;
		rbnAnimationFast.Enabled = shouldEnable;
		rbnAnimationNone.Enabled = shouldEnable;
		rbnAnimationSmooth.Enabled = shouldEnable;
        }

        private void chkEnabled_CheckedChanged(object sender, EventArgs e)
        {
            EnableShortcuts(chkEnabled.Checked);
        }

        private void OptShortcutHints_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            Reload(ea.Storage);
        }

        /// <summary>
        /// The captions and the enum names differ: Smooth maps to Normal.
        /// </summary>
        private void SetAnimationSpeedToControls(AnimationSpeed animationSpeed)
        {
            switch (animationSpeed)
            {
                case AnimationSpeed.Normal:
                    this.rbnAnimationSmooth.Checked = true;
                    break;
                case AnimationSpeed.None:
                    this.rbnAnimationNone.Checked = true;
                    break;
                case AnimationSpeed.Fast:
                    this.rbnAnimationFast.Checked = true;
                    break;
            }
        }

        /// <summary>
        /// Smooth is the fallback, so if no radio button is checked, Normal is what gets saved.
        /// </summary>
        private AnimationSpeed GetAnimationSpeedFromControls()
	{
            if (this.rbnAnimationNone.Checked)
		return AnimationSpeed.None;
            if (this.rbnAnimationFast.Checked)
		return AnimationSpeed.Fast;
            return AnimationSpeed.Normal;
        }

        private void OptShortcutHints_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
        {
		ea.Storage.WriteBoolean(REG_Settings, REG_Enabled, chkEnabled.Checked);
		// Stored as the enum's integer value, which Reload casts straight back.
		ea.Storage.WriteInt32(REG_Settings, REG_Animation, (int)GetAnimationSpeedFromControls());

		// Clear all current values
		String[] keyNames = ea.Storage.GetKeys(REG_Suppress);
		// Deleting every key before writing is what drops hints the user unchecked, so the next
		// Reload no longer lists them and the hint appears again.
		foreach (String keyName in keyNames)
		       ea.Storage.DeleteKey(REG_Suppress, keyName);

		// Write suppression settings
		foreach (Object item in lstShortcutHints.CheckedItems)
	            ea.Storage.WriteBoolean(REG_Suppress, item.ToString(), true);
        }

        /// <summary>
        /// Items stay in the list but become unchecked, so a commit after this deletes every
        /// suppression key.
        /// </summary>
        private void OptShortcutHints_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            chkEnabled.Checked = true;
            SetAnimationSpeedToControls(HintSettings.DEFAULT_ShortcutsHintAnimationSpeed);
            for (int i = 0; i < lstShortcutHints.Items.Count; i++)
                lstShortcutHints.SetItemCheckState(i, CheckState.Unchecked);
        }
    }

    public enum CheckOption
    {
        Cleared = 166,
        Selected = 165,
        Mixed = 168
    }

    /// <summary>
    /// Enabled, Settings and Animation hold the same strings as the page's private constants, so
    /// either can address the same keys.
    /// </summary>
    public class REG
    {
	    internal static string Enabled = "Enabled";
	    internal static string Italic = "Italic";
	    internal static string Bold = "Bold";
	    internal static string FontName = "FontName";
	    internal static string Angle = "Angle";
	    internal static string Opacity = "Opacity";
	    internal static string MaxHeight = "MaxHeight";
	    internal static string MaxWidth = "MaxWidth";
	    internal static string Duration = "Duration";
	    internal static string Border = "Border";
	    internal static string Fill = "Fill";
	    internal static string Settings = "Settings";
	    internal static string Animation = "Animation";
    }
}
