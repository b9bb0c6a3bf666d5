/*
 * Pairs a keyboard command handler method with an event that carries the same
 * KeyboardCommandEventArgs, so one object can both handle and raise commands.
 */
using DevExpress.CodeRush.Foundation.Intellisense;
using System;

namespace DevExpress.CodeRush.Intellisense {
    public interface IExecuteCommandHandler {
        void OnExecuteCommand(object sender, KeyboardCommandEventArgs args);
        event EventHandler<KeyboardCommandEventArgs> ExecuteCommand;
    }
}
