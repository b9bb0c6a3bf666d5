/*
 * Defines what a completion list's UI gets from its host. It can commit a selected completion
 * model, with an optional committed character, or commit a sub-completion. It also has read-only
 * access to the session, options, presenter style, helper services, the visual element it is shown
 * for, a synchronization context and the maximum width of the call hint.
 */
using System.Threading;
using System.Windows.Media;
using DevExpress.CodeAnalysis;
using DevExpress.CodeRush.Foundation.CodeCompletion;
using DevExpress.CodeRush.Intellisense.IntelliRush;
using DevExpress.IntelliRush.Options;
namespace DevExpress.CodeRush.Intellisense {
    public interface IIntelliRushService {
        CommitCompletionResult CommitCompletion(UI.CompletionModel model, string commitedCharacter = null);
        void CommitSubCompletion(CommitExpansionArgs args);
        ITextPartsService TextPartsService { get; }
        IUIMeasurements UIMeasurements { get; }
        IOverloadSearcher OverloadSearcher { get; }
        IVSVersionOptionsService VSOptionsService { get; }
        IntelliRushOptions Options { get; }
        ICompletionSession Session { get; }
        ICompletionPresenterStyle CompletionPresenterStyle { get; }
        Visual VisualElement { get; }
        SynchronizationContext SynchronizationContext { get; }
        double CallHintMaxWidth { get; }
    }
}
