/*
 * Makes a sub-item link build its own sub-menu bar control and host it in a borderless sub-menu
 * form. CreateSubBarControl has to run before OnCreateForm. Until it does, SubControl is null and
 * OnCreateForm returns without building a form.
 */
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraBars.Controls;

namespace JalmeVo
{
    public class PopupMenuSubItemLink : BarSubItemLink
    {
        public PopupMenuSubItemLink(BarItemLinkReadOnlyCollection links, BarItem item, object linkedObject)
            : base(links, item, linkedObject)
        {
        }
        
        /// <summary>
        /// Set only by CreateSubBarControl and exposed read-only through SubControl.
        /// </summary>
        private CustomPopupBarControl _Control;
        
        protected override CustomPopupBarControl CreateSubBarControl()
        {
            _Control = new PopupMenuSubMenuBarControl(Manager, this);
            return _Control;
        }

        protected override void OnCreateForm()
        {
            if (SubControl == null)
                return;
            PopupMenuSubMenuControlForm PopupMenuSubMenuControlForm = new PopupMenuSubMenuControlForm(Manager, SubControl);
            SubControl.Form = PopupMenuSubMenuControlForm;
        }

        public CustomPopupBarControl SubControl
        {
            get
            {
                return _Control;
            }
        }

    }
}
