/*
 * Declares a delegate for content-resized notifications, and the display text and completion type
 * of one completion entry.
 */
using System.Windows;
using DevExpress.CodeRush.Foundation.CodeCompletion;

namespace DevExpress.CodeRush.Intellisense.UI {
    public delegate void ContentResizedEventHandler(object sender, RoutedEventArgs e);

    public interface ICompletionModel {
        string DisplayText { get; }
        CompletionType Type { get; }
    }
}
