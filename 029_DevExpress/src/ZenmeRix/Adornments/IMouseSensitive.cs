/*
 * Mouse handling for an adornment: six On methods take EditorMouseEventArgs for enter, leave,
 * move, down, up and double click, each matched by name with an event. The cursor comes from
 * Cursor plus the CursorSetter and CursorGetter events, and VisualRemoved reports removal of the
 * visual.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Adornments {
  public interface IMouseSensitive {
    event EventHandler VisualRemoved;

    Cursor Cursor { get; }

    event EditorMouseEventHandler MouseDown;
    void OnMouseEnter(EditorMouseEventArgs ea);
    event EditorMouseEventHandler MouseEnter;
    void OnMouseDown(EditorMouseEventArgs ea);

    void OnMouseLeave(EditorMouseEventArgs ea);
    event EditorMouseEventHandler MouseLeave;

    void OnMouseMove(EditorMouseEventArgs ea);
    event EditorMouseEventHandler MouseMove;

    void OnMouseUp(EditorMouseEventArgs ea);
    event EditorMouseEventHandler MouseUp;

    void OnDoubleClick(EditorMouseEventArgs ea);
    event EditorMouseEventHandler MouseDoubleClick;

    event CursorEventHandler CursorSetter;
    event CursorEventHandler CursorGetter;
  }
}
