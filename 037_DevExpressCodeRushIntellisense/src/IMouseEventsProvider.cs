/*
 * Exposes one event that is raised so that mouse wheel input can be preprocessed with
 * IRMouseWheelEventArgs.
 */
using System;
using DevExpress.CodeRush.Intellisense.IntelliRush;

namespace DevExpress.CodeRush.Intellisense {
    public interface IMouseEventsProvider {
        event EventHandler<IRMouseWheelEventArgs> PreprocessMouseWheel;
    }
}
