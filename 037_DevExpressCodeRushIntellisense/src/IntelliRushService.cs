/*
 * Declares small contracts for a language check, symbol lookup through a semantic gateway, a
 * completion repository, and the result of committing a completion. It then implements
 * IIntelliRushService as a holder of what one completion list needs. The constructor stores every
 * argument once, and all the properties are read-only afterwards. CommitCompletion commits the
 * session and maps the model's completion type to a result. CommitSubCompletion forwards its
 * arguments to the expansion service.
 */
using DevExpress.CodeRush.Foundation.CodeCompletion;
using System.Collections.Generic;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.Intellisense {
    public interface ILanguageHandler {
        bool ShouldNotUseArgumentList(SyntaxNode node, ISemanticGateway semantic);
    }

    public interface ISemanticGatewayFactory {
        ISemanticGateway Create();
    }
    public interface ISemanticGateway {
        ISymbol GetSymbol(SyntaxNode node);

    }
    public interface ICompletionRepository {
        IEnumerable<ISymbol> Completions { get; }
        void Clear();
    }

    /// <summary>
    /// CommitCompletion returns None when it commits nothing (no model, no session, or a dismissed
    /// session). The other three values tell the caller what kind of entry was committed.
    /// </summary>
    public enum CommitCompletionResult {
        None,
        Committed,
        MethodCommitted,
        OverrideCommitted,
    }
}

namespace DevExpress.CodeRush.Intellisense {
    /// <summary>
    /// The IntelliRush list's service over one completion session (made by 061's presenter provider): commits an entry by
    /// committing the session (its entry was selected in the list first), an overload through the expansion service, and
    /// holds the session's style, options, helpers and the visual the list is shown for.
    /// </summary>
    public class IntelliRushService : IIntelliRushService {
        /// <summary>
        /// This may be null, in which case CommitSubCompletion does nothing.
        /// </summary>
        readonly IExpansionService expansionService;

        public IntelliRushService(ICompletionSession session, System.Windows.Media.Visual visualElement, DevExpress.IntelliRush.Options.IntelliRushOptions options,
                                  ICompletionPresenterStyle style, ITextPartsService textPartsService, IntelliRush.IUIMeasurements uiMeasurements,
                                  IOverloadSearcher overloadSearcher, IExpansionService expansionService, DevExpress.CodeAnalysis.IVSVersionOptionsService vsOptionsService) {
            Session = session;
            VisualElement = visualElement;
            Options = options;
            CompletionPresenterStyle = style;
            TextPartsService = textPartsService;
            UIMeasurements = uiMeasurements;
            OverloadSearcher = overloadSearcher;
            VSOptionsService = vsOptionsService;
            this.expansionService = expansionService;
            // Captures the constructing thread's context. If that thread has none, a plain
            // SynchronizationContext is used instead, whose Post queues work to the thread pool,
            // so the property is never null.
            SynchronizationContext = System.Threading.SynchronizationContext.Current ?? new System.Threading.SynchronizationContext();
        }

        public CommitCompletionResult CommitCompletion(UI.CompletionModel model, string commitedCharacter = null) {
            // A dismissed session is never committed; the call returns None instead.
            if (model == null || Session == null || Session.IsDismissed)
                return CommitCompletionResult.None;
            // The session is committed before the type is checked, and Override is tested before
            // Method. For example, a model of type Method yields MethodCommitted, and any type
            // other than Override or Method yields Committed.
            Session.Commit();
            if (model.Type == CompletionType.Override)
                return CommitCompletionResult.OverrideCommitted;
            if (model.Type == CompletionType.Method)
                return CommitCompletionResult.MethodCommitted;
            return CommitCompletionResult.Committed;
        }
        public void CommitSubCompletion(CommitExpansionArgs args) {
            expansionService?.CommitExpansion(args);
        }

        public ITextPartsService TextPartsService { get; }
        public IntelliRush.IUIMeasurements UIMeasurements { get; }
        public IOverloadSearcher OverloadSearcher { get; }
        public DevExpress.CodeAnalysis.IVSVersionOptionsService VSOptionsService { get; }
        public DevExpress.IntelliRush.Options.IntelliRushOptions Options { get; }
        public ICompletionSession Session { get; }
        public ICompletionPresenterStyle CompletionPresenterStyle { get; }
        public System.Windows.Media.Visual VisualElement { get; }
        public System.Threading.SynchronizationContext SynchronizationContext { get; }
        /// <summary>The call hint is at most the width of the screen that holds the list.</summary>
        public double CallHintMaxWidth {
            // Without a UIUMeasurements object the limit is PositiveInfinity, so width checks
            // against it never trim. The value is measured again on every read, not cached.
            get { return UIMeasurements == null ? double.PositiveInfinity : UIMeasurements.GetElementMaxWidthFromScreen(VisualElement); }
        }
    }
}
