using Microsoft.CodeAnalysis;
using System;

namespace DevExpress.CodeRush.Decompiler.Optimize {
    /// <summary>
    /// Stands for a value that comes from one of two branches, such as a conditional expression.
    /// Node, Type and Declaration take the true branch's value and fall back to the false branch
    /// only when that is null. TrueNode and FalseNode expose each side, and UpdateNode leaves both
    /// branch items as they are.
    /// </summary>
    class ConditionStackItem : IStackItem {
        public ConditionStackItem(IStackItem trueItem, IStackItem falseItem) {
            TrueItem = trueItem;
            FalseItem = falseItem;
        }
        IStackItem TrueItem { get; set; }
        IStackItem FalseItem { get; set; }
        public SyntaxNode TrueNode { get { return TrueItem.Node; } }
        public SyntaxNode FalseNode { get { return FalseItem.Node; } }
        public SyntaxNode Node { get { return TrueItem.Node ?? FalseItem.Node; } }
        public StackItemType Type { get { return TrueItem.Type ?? FalseItem.Type; } }
        public object Declaration { get { return TrueItem.Declaration ?? FalseItem.Declaration; } }
        public void UpdateNode(SyntaxNode node) { }
    }
}
