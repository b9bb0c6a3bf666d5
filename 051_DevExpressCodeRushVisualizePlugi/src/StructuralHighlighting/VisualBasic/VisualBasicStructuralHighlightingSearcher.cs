/*
 * Finds Visual Basic block constructs within the requested text spans and returns one
 * StructuralHighlightingInfo for each block. These cover namespaces, types, members, accessors,
 * loops, conditionals and other statement blocks. Each info carries a connection style, a span
 * from the block's start to the start of its closing statement, and a label. GetInfos gets the
 * syntax root, takes every descendant node of each span, and hands each one to a single Visitor
 * whose overrides build infos and whose Add filters them. The visitor's Span must be set before a
 * span's nodes are visited, and its collected list and seen-span set persist across all spans of
 * one call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;

namespace DevExpress.CodeRush.VisualizePlugins.StructuralHighlighting.VisualBasic {
    [Export(typeof(IStructuralHighlightingSearcher))]
    sealed class VisualBasicStructuralHighlightingSearcher : StructuralHighlightingSearcher {
        /// <summary>
        /// Blocks the calling thread on the asynchronous syntax root. A null document, a missing
        /// code analysis document or a null root each yields EmptyResult.
        /// </summary>
        public override IReadOnlyList<StructuralHighlightingInfo> GetInfos(ITextDocument textDocument, IReadOnlyList<TextSpan> spans) {
            var root = textDocument?.GetCodeAnalysisDocument()?.GetSyntaxRootAsync()?.ConfigureAwait(false).GetAwaiter().GetResult();
            if (root == null)
                return EmptyResult;

            // One visitor serves all spans, so its duplicate check also works across overlapping
            // spans.
            var visitor = new Visitor();
            foreach (var span in spans) {
                // The descendants are flattened here because the visitor handles only the node it
                // is given and does not descend into children. Nodes of kinds without an override
                // produce nothing.
                var descendants = root.DescendantNodes(span);
                // Span is updated before visiting so that Add tests each info against the span
                // currently being scanned.
                visitor.Span = span;
                foreach (var descendant in descendants)
                    visitor.Visit(descendant);
            }
            // Infos come out in visiting order: by span first, then by descendant order within
            // each span.
            return visitor.Infos.AsReadOnly();
        }
        public override string Language {
            get {
                return "Visual Basic";
            }
        }
        sealed class Visitor : VisualBasicSyntaxVisitor {
            /// <summary>
            /// Spans already reported. A second block with an identical span is dropped even if its
            /// label differs.
            /// </summary>
            readonly HashSet<TextSpan> allSpans;
            internal Visitor() {
                Infos = new List<StructuralHighlightingInfo>();
                allSpans = new HashSet<TextSpan>();
            }
            /// <summary>
            /// The test uses the info's span, not the node's. A node that reaches the scanned span
            /// is still skipped when its highlighted range, which ends at the start of the closing
            /// statement, does not intersect it.
            /// </summary>
            void Add(StructuralHighlightingInfo info) {
                TextSpan span = info.Span;
                if (span.IntersectsWith(Span) && allSpans.Add(span))
                    Infos.Add(info);
            }
            /// <summary>
            /// Runs from the Namespace statement to the start of End Namespace and is drawn with
            /// the Outside style.
            /// </summary>
            public override void VisitNamespaceBlock(NamespaceBlockSyntax node) => Add(new StructuralHighlightingInfo(ConnectionStyle.Outside, TextSpan.FromBounds(node.NamespaceStatement.Span.Start, node.EndNamespaceStatement.Span.Start), "Namespace"));
            public override void VisitClassBlock(ClassBlockSyntax node) => VisitTypeBlock(node, "Class");
            /// <summary>
            /// Initializers use the Inside style and cover everything from the opening brace up to,
            /// but not including, the closing brace.
            /// </summary>
            public override void VisitObjectMemberInitializer(ObjectMemberInitializerSyntax node) => Add(new StructuralHighlightingInfo(ConnectionStyle.Inside, TextSpan.FromBounds(node.OpenBraceToken.Span.Start, node.CloseBraceToken.Span.Start), "Object initializer"));
            public override void VisitCollectionInitializer(CollectionInitializerSyntax node) => Add(new StructuralHighlightingInfo(ConnectionStyle.Inside, TextSpan.FromBounds(node.OpenBraceToken.Span.Start, node.CloseBraceToken.Span.Start), "Array initializer"));
            public override void VisitMultiLineLambdaExpression(MultiLineLambdaExpressionSyntax node) => Add(new StructuralHighlightingInfo(ConnectionStyle.Outside, TextSpan.FromBounds(node.SubOrFunctionHeader.Span.Start, node.EndSubOrFunctionStatement.Span.Start), "Lambda expression"));
            public override void VisitStructureBlock(StructureBlockSyntax node) => VisitTypeBlock(node, "Struct");
            public override void VisitInterfaceBlock(InterfaceBlockSyntax node) => VisitTypeBlock(node, "Interface");
            /// <summary>
            /// Modules share the Class label.
            /// </summary>
            public override void VisitModuleBlock(ModuleBlockSyntax node) => VisitTypeBlock(node, "Class");
            /// <summary>
            /// Shared by class, structure, interface and module blocks, and it produces nothing
            /// when the End statement is missing. The span starts at the first modifier, or at the
            /// keyword if there are none, so attribute lists stay outside the span. For example,
            /// with Public at offset 10 and End Class at 60 the span is 10 to 60; without Public it
            /// starts at the Class keyword.
            /// </summary>
            void VisitTypeBlock(TypeBlockSyntax typeBlock, string name) {
                var endStatement = typeBlock.EndBlockStatement;
                if (typeBlock.EndBlockStatement.IsMissing)
                    return;
                var blockStatement = typeBlock.BlockStatement;
                int typeStart = 0;
                if (blockStatement.Modifiers.Count != 0)
                    typeStart = blockStatement.Modifiers.Span.Start;
                else
                    typeStart = blockStatement.DeclarationKeyword.SpanStart;
                var info = new StructuralHighlightingInfo(ConnectionStyle.Outside, TextSpan.FromBounds(typeStart, endStatement.Span.Start), name);
                Add(info);
            }
            /// <summary>
            /// Uses the same start rule as type blocks, falling back to the Enum keyword when there
            /// are no modifiers.
            /// </summary>
            public override void VisitEnumBlock(EnumBlockSyntax node) {
                var endStatement = node.EndEnumStatement;
                if (endStatement.IsMissing)
                    return;
                var enumStatement = node.EnumStatement;
                int enumStart = 0;
                if (enumStatement.Modifiers.Count != 0)
                    enumStart = enumStatement.Modifiers.Span.Start;
                else
                    enumStart = enumStatement.EnumKeyword.SpanStart;
                var info = new StructuralHighlightingInfo(ConnectionStyle.Outside, TextSpan.FromBounds(enumStart, endStatement.Span.Start), "Enum");
                Add(info);
            }
            /// <summary>
            /// The label comes from the accessor kind, and any other kind leaves it as the empty
            /// string. The span follows the same modifier-or-keyword start rule and ends at the
            /// start of the End accessor statement.
            /// </summary>
            public override void VisitAccessorBlock(AccessorBlockSyntax node) {
                SyntaxKind kind = node.Kind();
                string blockType = string.Empty;
                switch (kind) {
                case SyntaxKind.GetAccessorBlock:
                    blockType = "Property Getter";
                    break;
                case SyntaxKind.SetAccessorBlock:
                    blockType = "Property Setter";
                    break;
                case SyntaxKind.AddHandlerAccessorBlock:
                    blockType = "Event Add";
                    break;
                case SyntaxKind.RemoveHandlerAccessorBlock:
                    blockType = "Event Remove";
                    break;
                case SyntaxKind.RaiseEventAccessorBlock:
                    blockType = "Event Raise";
                    break;
                }

                var endStatement = node.EndAccessorStatement;
                if (endStatement.IsMissing)
                    return;
                var accessorStatement = node.AccessorStatement;
                int accessorStart = 0;
                if (accessorStatement.Modifiers.Count != 0)
                    accessorStart = accessorStatement.Modifiers.Span.Start;
                else
                    accessorStart = accessorStatement.AccessorKeyword.SpanStart;
                var info = new StructuralHighlightingInfo(ConnectionStyle.Outside, TextSpan.FromBounds(accessorStart, endStatement.Span.Start), blockType);
                Add(info);
            }
            /// <summary>
            /// Constructors are labelled Method. Without modifiers the span starts at the Sub
            /// keyword of Sub New.
            /// </summary>
            public override void VisitConstructorBlock(ConstructorBlockSyntax node) {
                if (node.EndBlockStatement.IsMissing)
                    return;
                var subNewStatement = node.SubNewStatement;
                int subNewStart = 0;
                if (subNewStatement.Modifiers.Count != 0)
                    subNewStart = subNewStatement.Modifiers.Span.Start;
                else
                    subNewStart = subNewStatement.SubKeyword.SpanStart;
                var info = new StructuralHighlightingInfo(ConnectionStyle.Outside, TextSpan.FromBounds(subNewStart, node.EndBlockStatement.Span.Start), "Method");
                Add(info);
            }
            /// <summary>
            /// Ends at the start of the Loop statement, which closes a Do block in place of an End
            /// statement.
            /// </summary>
            public override void VisitDoLoopBlock(DoLoopBlockSyntax node) => Add(new StructuralHighlightingInfo(ConnectionStyle.Outside, TextSpan.FromBounds(node.DoStatement.Span.Start, node.LoopStatement.Span.Start), "Do"));
            /// <summary>
            /// For a Custom Event without modifiers, the span starts at Custom rather than Event.
            /// Otherwise it uses the first modifier or the Event keyword.
            /// </summary>
            public override void VisitEventBlock(EventBlockSyntax node) {
                if (node.EndEventStatement.IsMissing)
                    return;
                var eventStatement = node.EventStatement;
                int eventStart = 0;
                if (eventStatement.Modifiers.Count != 0)
                    eventStart = eventStatement.Modifiers.Span.Start;
                else if (eventStatement.CustomKeyword.IsMissing)
                    eventStart = eventStatement.EventKeyword.SpanStart;
                else
                    eventStart = eventStatement.CustomKeyword.SpanStart;
                var info = new StructuralHighlightingInfo(ConnectionStyle.Outside, TextSpan.FromBounds(eventStart, node.EndEventStatement.Span.Start), "Event");
                Add(info);
            }
            /// <summary>
            /// A For or For Each block whose NextStatement is null produces no info. Otherwise the
            /// span ends at the start of Next.
            /// </summary>
            public override void VisitForBlock(ForBlockSyntax node) { if (node.NextStatement != null) Add(new StructuralHighlightingInfo(ConnectionStyle.Outside, TextSpan.FromBounds(node.ForStatement.Span.Start, node.NextStatement.Span.Start), "For")); }
            public override void VisitForEachBlock(ForEachBlockSyntax node) { if (node.NextStatement != null) Add(new StructuralHighlightingInfo(ConnectionStyle.Outside, TextSpan.FromBounds(node.ForEachStatement.Span.Start, node.NextStatement.Span.Start), "ForEach")); }
            /// <summary>
            /// Covers Sub and Function blocks. SpanStart of the end statement gives the same
            /// position that Span.Start gives elsewhere.
            /// </summary>
            public override void VisitMethodBlock(MethodBlockSyntax node) {
                var endStatement = node.EndBlockStatement;
                if (endStatement.IsMissing)
                    return;
                var blockStatement = node.BlockStatement;
                int methodStart = 0;
                if (blockStatement.Modifiers.Count != 0)
                    methodStart = blockStatement.Modifiers.Span.Start;
                else
                    methodStart = blockStatement.DeclarationKeyword.SpanStart;
                var info = new StructuralHighlightingInfo(ConnectionStyle.Outside, TextSpan.FromBounds(methodStart, endStatement.SpanStart), "Method");
                Add(info);
            }
            public override void VisitMultiLineIfBlock(MultiLineIfBlockSyntax node) => Add(new StructuralHighlightingInfo(ConnectionStyle.Outside, TextSpan.FromBounds(node.IfStatement.Span.Start, node.EndIfStatement.Span.Start), "If"));
            /// <summary>
            /// Operators are labelled Method, like constructors and ordinary methods.
            /// </summary>
            public override void VisitOperatorBlock(OperatorBlockSyntax node) {
                if (node.EndBlockStatement.IsMissing)
                    return;
                var blockStatement = node.BlockStatement;
                int methodStart = 0;
                if (blockStatement.Modifiers.Count != 0)
                    methodStart = blockStatement.Modifiers.Span.Start;
                else
                    methodStart = blockStatement.DeclarationKeyword.SpanStart;
                var info = new StructuralHighlightingInfo(ConnectionStyle.Outside, TextSpan.FromBounds(methodStart, node.EndBlockStatement.Span.Start), "Method");
                Add(info);
            }
            public override void VisitPropertyBlock(PropertyBlockSyntax node) {
                if (node.EndPropertyStatement.IsMissing)
                    return;
                var propertyStatement = node.PropertyStatement;
                int propertyStart = 0;
                if (propertyStatement.Modifiers.Count != 0)
                    propertyStart = propertyStatement.Modifiers.Span.Start;
                else
                    propertyStart = propertyStatement.DeclarationKeyword.SpanStart;
                var info = new StructuralHighlightingInfo(ConnectionStyle.Outside, TextSpan.FromBounds(propertyStart, node.EndPropertyStatement.Span.Start), "Property");
                Add(info);
            }
            /// <summary>
            /// Select blocks get the label Switch, and SyncLock blocks get Lock.
            /// </summary>
            public override void VisitSelectBlock(SelectBlockSyntax node) => Add(new StructuralHighlightingInfo(ConnectionStyle.Outside, TextSpan.FromBounds(node.SelectStatement.Span.Start, node.EndSelectStatement.Span.Start), "Switch"));
            public override void VisitSyncLockBlock(SyncLockBlockSyntax node) => Add(new StructuralHighlightingInfo(ConnectionStyle.Outside, TextSpan.FromBounds(node.SyncLockStatement.Span.Start, node.EndSyncLockStatement.Span.Start), "Lock"));
            /// <summary>
            /// The span runs from Try to the start of End Try, so any Catch and Finally parts fall
            /// inside it.
            /// </summary>
            public override void VisitTryBlock(TryBlockSyntax node) => Add(new StructuralHighlightingInfo(ConnectionStyle.Outside, TextSpan.FromBounds(node.TryStatement.Span.Start, node.EndTryStatement.Span.Start), "Try"));
            public override void VisitUsingBlock(UsingBlockSyntax node) => Add(new StructuralHighlightingInfo(ConnectionStyle.Outside, TextSpan.FromBounds(node.UsingStatement.Span.Start, node.EndUsingStatement.Span.Start), "Using"));
            public override void VisitWhileBlock(WhileBlockSyntax node) => Add(new StructuralHighlightingInfo(ConnectionStyle.Outside, TextSpan.FromBounds(node.WhileStatement.Span.Start, node.EndWhileStatement.Span.Start), "While"));
            public override void VisitWithBlock(WithBlockSyntax node) => Add(new StructuralHighlightingInfo(ConnectionStyle.Outside, TextSpan.FromBounds(node.WithStatement.Span.Start, node.EndWithStatement.Span.Start), "With"));

            /// <summary>
            /// Grows across every span of one GetInfos call and is returned as a read-only wrapper.
            /// </summary>
            internal List<StructuralHighlightingInfo> Infos { get; }
            /// <summary>
            /// Set by GetInfos before each span's nodes are visited.
            /// </summary>
            internal TextSpan Span { get; set; }
        }
    }
}
