/*
 * Defines a spin-editor repository item that draws a caption as the text of a left-aligned glyph
 * button beside an integer value from 0 to 999. It registers itself once with the editor
 * registrator, so that its type name maps to its editor, view info and painter classes.
 */
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraEditors.Registrator;
using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraEditors.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;

namespace DorbeVia.Formatting
{
    public class RepositoryItemSpinEditWithCaption : RepositoryItemSpinEdit
    {
        /// <summary>
        /// The key used both in the registration entry and by EditorTypeName; the two must stay
        /// equal for the registrator to resolve this item's editor classes.
        /// </summary>
        internal const string EditorName = "MySpinEdit";
        static RepositoryItemSpinEditWithCaption()
        {
            Register();
        }
        public RepositoryItemSpinEditWithCaption() : this(string.Empty) { }
        public RepositoryItemSpinEditWithCaption(string caption)
        {
            Register();
            EditorButton button = new EditorButton(ButtonPredefines.Glyph);
            button.Caption = caption;
            button.Appearance.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Near;
            button.Appearance.Options.UseTextOptions = true;
            button.IsDefaultButton = false; // this was set to false because if it is true leads to a crash when using with ribbon
            button.Width = 400;
            this.Buttons.Add(button);
            //Ensure the editor shows integers
            IsFloatValue = false;
            MaxValue = 999;
            MinValue = 0;
        }
        /// <summary>
        /// Makes Register add the entry only once, even though the static constructor and every
        /// instance constructor call it.
        /// </summary>
        private static bool _Registered;
        public static void Register()
        {
            if (_Registered)
                return;
            _Registered = true;
            DevExpress.ZenmeRix.Controls.XtraEditors.Registrator.EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(EditorName, typeof(SpinEditWithCaption), typeof(RepositoryItemSpinEditWithCaption), typeof(SpinEditWithCaptionViewInfo), new PainterWithCaption(), false, null));
        }

        public override string EditorTypeName
        {
            get { return EditorName; }
        }
    }

}
