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
    /// None means nothing was committed; the other values name the kind of item committed.
    /// </summary>
    public enum CommitCompletionResult {
        None,
        Committed,
        MethodCommitted,
        OverrideCommitted,
    }
}
