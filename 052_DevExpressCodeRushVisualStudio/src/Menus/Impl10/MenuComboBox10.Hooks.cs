namespace DevExpress.CodeRush.VisualStudio.Menus.Impl10
{
    using Microsoft.VisualStudio.CommandBars;

    public partial class MenuComboBox10
    {
        /// <summary>Listens to the IDE combo box's changes while a handler is attached.</summary>
        void HookChangeIfNeeded()
        {
            if (_ChangeHooked || _Change == null)
                return;
            ((CommandBarComboBox)Control).Change += ehChange;
            _ChangeHooked = true;
        }

        void UnhookChangeIfNeeded()
        {
            if (!_ChangeHooked)
                return;
            ((CommandBarComboBox)Control).Change -= ehChange;
            _ChangeHooked = false;
        }
    }
}
