/*
 * Stack items hold a Roslyn syntax node that UpdateNode can replace; argument items add ref kind,
 * parameter name and a params-array flag.
 */
using Microsoft.CodeAnalysis;
using DevExpress.CodeRush.Metadata.MethodBody;

namespace DevExpress.CodeRush.Decompiler.Optimize {
    internal interface IArgumentStackItem : IStackItem  {
        RefKind RefKind { get; }
        string ParameterName { get; }
        bool IsParamArray { get; }
    }

    internal interface IStackItem {
        SyntaxNode Node { get; }
        StackItemType Type { get; }
        object Declaration { get; }
        void UpdateNode(SyntaxNode node);
    }
}
