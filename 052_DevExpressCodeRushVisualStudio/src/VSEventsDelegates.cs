/*
 * Single-argument handler types for Visual Studio and editor events. Unlike EventHandler, they
 * pass no sender, only the event arguments. IVSEvents uses them for build, editor mouse and
 * scroll, caret, text view, window and theme events.
 */
namespace DevExpress.CodeRush.VisualStudio
{
    public delegate void BuildEventHandler(BuildEventArgs ea);
    public delegate void BuildProjectBeginHandler(BuildProjectBeginEventArgs ea);
    public delegate void BuildProjectDoneHandler(BuildProjectDoneEventArgs ea);
    public delegate void CaretPositionChangedEventHandler(DevExpress.CodeRush.TextEditor.Events.CaretEventArgs ea);
    public delegate void CursorEventHandler(CursorEventArgs ea);
    public delegate void EditorMouseEventHandler(EditorMouseEventArgs ea);
    public delegate void EditorScrolledEventHandler(EditorScrolledEventArgs ea);
    public delegate void TextViewActivatedEventHandler(TextViewEventArgs ea);
    public delegate void TextViewDeactivatedEventHandler(TextViewEventArgs ea);
    public delegate void ThemeChangedEventHandler(ThemeChangedEventArgs ea);
    public delegate void VisualStudioMovedEventHandler(WindowMovedEventArgs ea);
    public delegate void VisualStudioSizeChangedEventHandler(WindowSizeChangedEventArgs ea);
}
