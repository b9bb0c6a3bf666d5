/*
 * Event data for an IntelliRush keyboard command: the command and typed text are fixed at
 * construction, while Handled can be set so a handler marks the command as processed.
 */
using System;
using Microsoft.VisualStudio.Language.Intellisense;
using DevExpress.CodeRush.StructuralParser;
using System.Windows;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Text;
using Microsoft.VisualStudio.Text.Operations;

namespace DevExpress.IntelliRush.Core {
  public class KeyboardCommandEventArgs : EventArgs {
    public KeyboardCommandEventArgs(IntelliRushKeyboardCommand command, string typedString) {
      Command = command;
      TypedString = typedString;
    }
    public IntelliRushKeyboardCommand Command { get; private set; }
    public string TypedString { get; private set; }
    public bool Handled { get; set; }
  }
}
