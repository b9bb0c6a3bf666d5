/*
 * Assigns each of 44 language element kinds a fixed component index from 0 to 43, and exposes the
 * same kinds as a sequence. The static _Types array is handed to the base constructor and also
 * drives GetRelevantNodeTypes. Its order matches the indices the switch returns, so position i in
 * _Types holds the kind that maps to index i.
 */
using System;
using System.Collections.Generic;
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication {
    /// <summary>
    /// Holds no instance state; every instance shares the same static _Types array.
    /// </summary>
    public class LanguageElementDuplicateCodeVectorData : BaseDuplicateCodeVectorData {

        /// <summary>
        /// Passing a static field to the base constructor works because static field initializers
        /// run before any instance is built; the base receives the array of boxed kinds.
        /// </summary>
        public LanguageElementDuplicateCodeVectorData() : base(_Types) { }

        /// <summary>
        /// Lazily yields the 44 kinds in index order on each enumeration; the foreach unboxes each
        /// object entry of _Types back to LanguageElementType.
        /// </summary>
        public IEnumerable<LanguageElementType> GetRelevantNodeTypes() {
            foreach(LanguageElementType elementType in _Types)
                yield return elementType;
        }

        /// <summary>
        /// Example: ForStatement returns 22, and _Types[22] is ForStatement; a kind not named in
        /// the switch returns -1.
        /// </summary>
        public override int GetComponentIndex(object componentKey) {
            // The cast unboxes componentKey, so a null key, or one boxed from an unrelated type
            // such as a string, throws instead of reaching the default case.
            switch((LanguageElementType)componentKey) {
                case LanguageElementType.AccessorBlock: return 0;
                case LanguageElementType.AccessorDeclaration: return 1;
                case LanguageElementType.AnonymousInlineMethodExpression: return 2;
                case LanguageElementType.ArgumentList: return 3;
                case LanguageElementType.Array: return 4;
                case LanguageElementType.ArraySlice: return 5;
                case LanguageElementType.AssociatedIf: return 6;
                case LanguageElementType.Attribute: return 7;
                case LanguageElementType.BinaryOperatorExpression: return 8;
                case LanguageElementType.Block: return 9;
                case LanguageElementType.BlockStatement: return 10;
                case LanguageElementType.BlockStatementBlock: return 11;
                case LanguageElementType.BooleanValue: return 12;
                case LanguageElementType.Character: return 13;
                case LanguageElementType.ConditionalOperatorExpression: return 14;
                case LanguageElementType.DateValue: return 15;
                case LanguageElementType.Declaration: return 16;
                case LanguageElementType.EventDeclaration: return 17;
                case LanguageElementType.EventStatementDeclaration: return 18;
                case LanguageElementType.ExceptionVariableDeclaration: return 19;
                case LanguageElementType.Exception_: return 20;
                case LanguageElementType.ExpressionStatement: return 21;
                case LanguageElementType.ForStatement: return 22;
                case LanguageElementType.ForeachStatement: return 23;
                case LanguageElementType.GenericReferenceExpression: return 24;
                case LanguageElementType.IndexedElementReference: return 25;
                case LanguageElementType.IndexerDeclaration: return 26;
                case LanguageElementType.IndexerStatementDeclaration: return 27;
                case LanguageElementType.InlineVariableDeclarationStatement: return 28;
                case LanguageElementType.MethodReferenceExpression: return 29;
                case LanguageElementType.NameValuePair: return 30;
                case LanguageElementType.Number: return 31;
                case LanguageElementType.Operator: return 32;
                case LanguageElementType.ParameterReferenceExpression: return 33;
                case LanguageElementType.ParenthesisExpression: return 34;
                case LanguageElementType.PreSelectionStatement: return 35;
                case LanguageElementType.PrimitiveExpression: return 36;
                case LanguageElementType.PrimitiveStatement: return 37;
                case LanguageElementType.PropertyDeclaration: return 38;
                case LanguageElementType.PropertyStatementDeclaration: return 39;
                case LanguageElementType.QualifiedNameExpression: return 40;
                case LanguageElementType.RangeExpression: return 41;
                case LanguageElementType.ReferenceExpression: return 42;
                case LanguageElementType.RoutedEventDeclaration: return 43;
                // Covers every kind not listed above, which are exactly the kinds absent from
                // _Types.
                default: return -1;
            }
        }

        /// <summary>
        /// Keep this order identical to the switch. Adding a kind means appending it here and
        /// returning the next index, 44, for it there; otherwise index and list position disagree.
        /// </summary>
        private static readonly object[] _Types = new object[] {
            LanguageElementType.AccessorBlock, LanguageElementType.AccessorDeclaration, LanguageElementType.AnonymousInlineMethodExpression,
            LanguageElementType.ArgumentList, LanguageElementType.Array, LanguageElementType.ArraySlice, LanguageElementType.AssociatedIf,
            LanguageElementType.Attribute, LanguageElementType.BinaryOperatorExpression, LanguageElementType.Block, LanguageElementType.BlockStatement,
            LanguageElementType.BlockStatementBlock, LanguageElementType.BooleanValue, LanguageElementType.Character, LanguageElementType.ConditionalOperatorExpression,
            LanguageElementType.DateValue, LanguageElementType.Declaration, LanguageElementType.EventDeclaration, LanguageElementType.EventStatementDeclaration,
            LanguageElementType.ExceptionVariableDeclaration, LanguageElementType.Exception_, LanguageElementType.ExpressionStatement,
            LanguageElementType.ForStatement, LanguageElementType.ForeachStatement, LanguageElementType.GenericReferenceExpression,
            LanguageElementType.IndexedElementReference, LanguageElementType.IndexerDeclaration,
            LanguageElementType.IndexerStatementDeclaration, LanguageElementType.InlineVariableDeclarationStatement, LanguageElementType.MethodReferenceExpression,
            LanguageElementType.NameValuePair, LanguageElementType.Number, LanguageElementType.Operator, LanguageElementType.ParameterReferenceExpression,
            LanguageElementType.ParenthesisExpression, LanguageElementType.PreSelectionStatement, LanguageElementType.PrimitiveExpression, LanguageElementType.PrimitiveStatement,
            LanguageElementType.PropertyDeclaration, LanguageElementType.PropertyStatementDeclaration, LanguageElementType.QualifiedNameExpression, LanguageElementType.RangeExpression,
            LanguageElementType.ReferenceExpression, LanguageElementType.RoutedEventDeclaration
        };
    }
}
