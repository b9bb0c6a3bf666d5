/*
 * Acts as a keyboard event hub. Code holding it as IRaiseKeyboardEvents calls the Raise methods,
 * and each forwards its argument object to the subscribers of the matching IKeyboardEvents event.
 */
namespace DevExpress.CodeRush.VisualStudio.Services
{
    using System.ComponentModel.Composition;
    using DevExpress.CodeRush.Win32;

    [Export(typeof(IGlobalKeyboardEventsService))]
    [Export(typeof(IKeyboardEvents))]
    class VSGlobalKeyboardEventsService : IGlobalKeyboardEventsService, IRaiseKeyboardEvents, IKeyboardEvents
    {
        #region IKeyboardEvents
        public event KeyDownEventHandler KeyDown;
        public event KeyPressedEventHandler KeyPressed;
        public event KeyUpEventHandler KeyUp;
        #endregion

        public void RaiseKeyDown(KeyDownEventArgs args)
        {
            // Raising an event that has no subscribers does nothing.
            KeyDown?.Invoke(args);
        }

        public void RaiseKeyPressed(KeyPressedEventArgs args)
        {
            KeyPressed?.Invoke(args);
        }

        public void RaiseKeyUp(KeyUpEventArgs args)
        {
            KeyUp?.Invoke(args);
        }
    }
}
