namespace DevExpress.CodeRush.VisualStudio.Menus.Impl10
{
    public partial class MenuButton10
    {
        /// <summary>
        /// Listens to the IDE button's clicks once a handler is attached: through the DTE's
        /// command bar events where the button has them, else through the button itself.
        /// </summary>
        void HookClickIfNeeded()
        {
            if (_ClickHooked || _Click == null)
                return;
            if (_Events != null)
                _Events.Click += _Events_Click;
            else
                Button.Click += ehClick;
            _ClickHooked = true;
        }

        void UnhookClickIfNeeded()
        {
            if (!_ClickHooked)
                return;
            if (_Events != null)
                _Events.Click -= _Events_Click;
            else
                Button.Click -= ehClick;
            _ClickHooked = false;
        }
    }
}
