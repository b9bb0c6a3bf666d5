/*
 * Binds a color swatch to the ColorSetting named by BindingGroup and BindingSetting and keeps the
 * two in step in both directions. The setting is looked up from CodeRush.Color on first use and
 * cached, and its Changed event updates the swatch, while the swatch's ColorChange writes back to
 * the setting. EndInit hooks the swatch event and attaches to the nearest OptionsPage, whose
 * prepare, commit, cancel and restore-defaults events load, save, revert or reset the setting.
 * _Updating stops a write to the setting from echoing back into the swatch.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.UserControls
{
    public class ColorSettingSwatch : ColorSwatch, ISupportInitialize
    {
        string _BindingGroup;
        string _BindingSetting;
        ColorSetting _Binding;
        bool _Updating;
        OptionsPage _OptionsPage;

        void HandleEvents(OptionsPage optionsPage)
        {
            if (optionsPage == null)
                return;
            optionsPage.CommitChanges += ehCommitChanges;
            optionsPage.PreparePage += ehPreparePage;
            optionsPage.RestoreDefaults += ehRestoreDefaults;
            optionsPage.CancelChanges += ehCancelChanges;
        }

        void UnHandleEvents(OptionsPage optionsPage)
        {
            if (optionsPage == null)
                return;
            optionsPage.CommitChanges -= ehCommitChanges;
            optionsPage.PreparePage -= ehPreparePage;
            optionsPage.RestoreDefaults -= ehRestoreDefaults;
            optionsPage.CancelChanges -= ehCancelChanges;
        }

        OptionsPage GetParentOptionsPage(Control parent)
        {
            while (parent != null)
            {
                if (parent is OptionsPage)
                    return (OptionsPage) parent;
                parent = parent.Parent;
            }
            return null;
        }

        /// <summary>
        /// The first non-null lookup is cached and subscribed to, so later changes to BindingGroup
        /// or BindingSetting have no effect on it. A null result is not cached, so the lookup is
        /// tried again on each access.
        /// </summary>
        ColorSetting Binding
        {
            get
            {
                if (_Binding != null)
                    return _Binding;

                if (string.IsNullOrEmpty(_BindingGroup) || string.IsNullOrEmpty(_BindingSetting))
                    return null;
                if (DevExpress.CodeRush.Core.CodeRush.Color != null)
                {
                    _Binding = DevExpress.CodeRush.Core.CodeRush.Color.GetColorSetting(_BindingGroup, _BindingSetting);
                    if (_Binding != null)
                        _Binding.Changed += ehBinding_Changed;
                }
                return _Binding;
            }
        }

        /// <summary>
        /// Detaches from the page and from the bound setting whether or not disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            UnHandleEvents(_OptionsPage);
            _OptionsPage = null;
            if (_Binding != null)
            {
                _Binding.Changed -= ehBinding_Changed;
                _Binding = null;
            }
            base.Dispose(disposing);
        }

        public string BindingGroup
        {
            get { return _BindingGroup; }
            set { _BindingGroup = value; }
        }

        public string BindingSetting
        {
            get { return _BindingSetting; }
            set { _BindingSetting = value; }
        }


        #region ISupportInitialize Members

        public void BeginInit()
        {

        }

        /// <summary>
        /// ColorChange is hooked only here, so color changes made before EndInit are not written to
        /// the setting. An OptionsPage assigned earlier is kept; otherwise the nearest parent page
        /// is used.
        /// </summary>
        public void EndInit()
        {
            this.ColorChange += ehColorChange;
            if (_OptionsPage != null)
                return;
            _OptionsPage = GetParentOptionsPage(this.Parent);
            if (_OptionsPage != null)
                HandleEvents(_OptionsPage);
        }

        #endregion

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public OptionsPage OptionsPage
        {
            get { return _OptionsPage; }
            set
            {
                if (_OptionsPage == value)
                    return;
                UnHandleEvents(_OptionsPage);
                _OptionsPage = value;
                HandleEvents(_OptionsPage);
            }
        }

        void ehRestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            if (Binding == null)
                return;
            // Resets the setting to its default and sets the swatch to the same value directly.
            Binding.Color = Binding.DefaultColor;
            this.Color = Binding.DefaultColor;
        }

        void ehPreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            if (Binding == null)
                return;
            Binding.OnPrepareOptionsPage();
            this.Color = Binding.Color;
        }

        void ehCommitChanges(object sender, CommitChangesEventArgs ea)
        {
            // Nothing is saved when there is no binding or when the color service is unavailable;
            // otherwise the setting's cache is cleared before saving.
            if ((Binding == null) || (DevExpress.CodeRush.Core.CodeRush.Color == null))
                return;
            Binding.ClearCache();
            DevExpress.CodeRush.Core.CodeRush.Color.Save(Binding);
        }

        void ehCancelChanges(object sender, OptionsPageStorageEventArgs ea)
        {
            if (Binding == null)
                return;
            Binding.CancelChanges();
        }

        /// <summary>
        /// Returns when the change came from this swatch (_Updating set) or when the color already
        /// matches, so the swatch is not reassigned needlessly.
        /// </summary>
        void ehBinding_Changed(object sender, EventArgs e)
        {
            if ((Binding == null) || _Updating)
                return;
            if (this.Color == Binding.Color)
                return;
            this.Color = Binding.Color;
        }

        void ehColorChange(object sender, EventArgs e)
        {
            if (_Updating || Binding == null)
                return;
            try
            {
                // Holding _Updating during the write makes ehBinding_Changed ignore the setting's
                // resulting Changed event.
                _Updating = true;
                Binding.Color = this.Color;
            }
            finally
            {
                _Updating = false;
            }
        }
    }
}
