using Microsoft.CodeAnalysis;
using System;

namespace DevExpress.CodeRush.Decompiler.Optimize {
    /// <summary>
    /// Wraps a stack item as a call argument, adding its ref kind, parameter name and params-array
    /// flag. Node, type and declaration are read from the wrapped item, and UpdateNode writes
    /// through to it, so rewrites are seen through both objects.
    /// </summary>
    class ArgumentStackItem : IArgumentStackItem {
        IStackItem item;
        public ArgumentStackItem(IStackItem item, RefKind refKind, string parameterName, bool isParamArray) {
            this.item = item;
            RefKind = refKind;
            ParameterName = parameterName;
            IsParamArray = isParamArray;
        }
        public RefKind RefKind { get; }
        public string ParameterName { get; }
        public SyntaxNode Node { get { return item.Node; } }
        public StackItemType Type { get { return item.Type; } }
        public object Declaration { get { return item.Declaration; } }
        public bool IsParamArray { get; }
        public void UpdateNode(SyntaxNode node) { item.UpdateNode(node); }
    }
}
