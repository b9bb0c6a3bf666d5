/*
 * Static hub of events through which key presses, filter changes, completion collection changes
 * and keyboard commands are broadcast. Any code can raise them through the On methods, and any
 * code can subscribe. Because the events are static, handlers stay attached for the life of the
 * process until removed, and they receive whatever sender was passed to the On method.
 */
using System;
using System.Windows;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Text.Editor;
using System.Windows.Input;

namespace DevExpress.IntelliRush.Core
{
    public static class EventService
    {
        public static event KeyEventHandler KeyDown;
        public static event KeyEventHandler KeyUp;
        public static event EventHandler<CompletionFilterChangedEventArgs> CompletionFilterChanged;
        public static event EventHandler<EventArgs> CompletionCollectionChanged;

        public static event EventHandler<KeyboardCommandEventArgs> ExecuteCommand;

        /// <summary>
        /// The handler list is copied into a local before the null check, so an unsubscribe on
        /// another thread cannot empty it between the check and the call; every raiser below uses
        /// the same pattern.
        /// </summary>
        public static void OnCompletionFilterChanged(object sender, CompletionFilterChangedEventArgs e)
        {
            var del = CompletionFilterChanged;
            if(del != null)
            {
                del(sender, e);       
            }
        }

        public static void OnCompletionCollectionChanged(object sender)
        {
            var del = CompletionCollectionChanged;
            if (del != null)
            {
                del(sender, EventArgs.Empty);
            }
        }

        public static void OnExecuteCommand(object sender, KeyboardCommandEventArgs args)
        {
            var del = ExecuteCommand;
            if(del != null)
            {
                del(sender, args);
            }
        }

        public static void OnKeyDown(object sender, KeyEventArgs e)
        {
            var del = KeyDown;
            if (del != null)
            {
                del(sender, e);
            }
        }

        public static void OnKeyUp(object sender, KeyEventArgs e)
        {
            var del = KeyUp;
            if (del != null)
            {
                del(sender, e);
            }
        }

    }
}
