/*
 * Turns a structured try region and its handlers into a single try/catch/finally statement. The
 * try body is built first, then each handler in order through the shared context. Catch and filter
 * handlers become catch clauses, a finally handler becomes the finally statements, and any other
 * kind throws. GetCatchClause works out the catch variable from the handler's first instruction,
 * takes the catch type from the filter's pattern when there is a filter, and annotates the
 * variable token with its local address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Metadata;
using System.Text;
using DevExpress.CodeRush.Metadata.MethodBody;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.Decompiler.Optimize.Instructions {
    struct ExceptionBlock : IBlock {
        /// <summary>
        /// One handler clause. Filter is null for handlers that have no filter code, which is what
        /// GetCatchClause checks.
        /// </summary>
        public class Handler {
            public Handler(ExceptionRegionKind kind, Handle catchType, BlockList blocks, BlockList filter) {
                this.Kind = kind;
                this.CatchType = catchType;
                this.Blocks = blocks;
                this.Filter = filter;
            }

            public Handle CatchType { get; }
            public ExceptionRegionKind Kind { get;  }
            public BlockList Blocks { get;  }
            public BlockList Filter { get;  }
        }
        public int End { get; private set; }
        public int Start { get; private set; }

        private BlockList tryBlocks;
        private IEnumerable<Handler> handlers;

        public ExceptionBlock(int start, int end, BlockList tryBlocks, IEnumerable<Handler> handlers) {
            this.Start = start;
            this.End = end;
            this.tryBlocks = tryBlocks;
            this.handlers = handlers;
        }
        
        /// <summary>
        /// Matches every stloc form, whether the index is implicit, short or long.
        /// </summary>
        private bool IsStroreLocalInstruction(Instruction instruction) {
            InstructionTypeCode tc = instruction.TypeCode;
            return tc == InstructionTypeCode.Stloc      || tc == InstructionTypeCode.Stloc_0       || 
                   tc == InstructionTypeCode.Stloc_1    || tc == InstructionTypeCode.Stloc_2       ||
                   tc == InstructionTypeCode.Stloc_3    || tc == InstructionTypeCode.Stloc_S;
        }
        
        /// <summary>
        /// Only TypeReference handles are checked, so a catch of System.Object is recognized only
        /// when it is referenced from another assembly.
        /// </summary>
        private bool IsObjectType(Handle handle, OptimizeContext context) {
            if(handle.Kind == HandleKind.TypeReference) {
                var typeRef = context.Reader.GetTypeReference((TypeReferenceHandle)handle);
                return context.Reader.GetString(typeRef.Name) == "Object" && context.Reader.GetString(typeRef.Namespace) == "System";
            }
            return false;
        }

        /// <summary>
        /// Pops the filter's result from the stack. A result that is not a conditional is returned
        /// unchanged, with no type. A conditional is accepted only when the filter produced exactly
        /// one statement, an assignment of a try-cast. In that case the cast's type becomes the
        /// catch type, and the conditional's middle operand becomes the filter, with the temporary
        /// replaced by the cast operand. Example: `t = e as IOException; t != null ? t.HResult == 5
        /// : false` gives type IOException and filter `e.HResult == 5`.
        /// </summary>
        private SyntaxNode GetFilterExpression(OptimizeContext context, List<SyntaxNode> filterNodes, out SyntaxNode type) {
            StackItemType itemType;
            SyntaxNode filterExpression = context.Pop(out itemType);
            type = null;
            SyntaxNode left, middle, right;
            if(!context.ExpressionBuilder.IsConditionalExpression(filterExpression, out left, out middle, out right)) {
                return filterExpression;
            }
            type = null;
            // Any other shape gives no filter expression and a null type.
            if(filterNodes.Count() != 1) return null;
            SyntaxNode identifier, initializer;
            if(!context.ExpressionBuilder.IsAssignment(filterNodes.First(), out identifier, out initializer)) {
                return null;
            }
            SyntaxNode expression = null;
            if(!context.ExpressionBuilder.IsTryCastExpression(context.ExpressionBuilder.RemoveParenthesizedExpressions(initializer), out expression, out type)) {
                return filterExpression;
            }
            expression = context.ExpressionBuilder.RemoveParenthesizedExpressions(expression);
            type = context.ExpressionBuilder.RemoveParenthesizedExpressions(type);
            return context.ReplaceIdentifiers(middle, identifier, expression);
        }

        private SyntaxNode GetCatchClause(OptimizeContext context, Handle catchTypeHandle, BlockList blocks, BlockList filterBlocks) {
            bool isObject = IsObjectType(catchTypeHandle, context);
            // A nil handle or System.Object leaves the type out, giving a catch-all clause.
            SyntaxNode catchType = catchTypeHandle.IsNil || isObject ? null : context.BuildType(catchTypeHandle);
            // -1 stays as the annotated address whenever the variable was not taken from a stloc.
            int varAddress = -1;
            string identifierName = string.Empty;
            if(blocks.Count > 0) {
                ILinearBlock block = blocks.First() as ILinearBlock;
                if(block != null && block.Instructions.Count > 0) {
                    Instruction instruction = block.Instructions.First();
                    // The runtime pushes the exception object on entry to a handler. When the
                    // handler first stores it into a local, that local becomes the catch variable,
                    // and a null placeholder stands in for the pushed object so the stloc has
                    // something to consume.
                    if(IsStroreLocalInstruction(instruction)) {
                        identifierName = context.RemoveLocalVariable(instruction, out varAddress);
                        context.Push((SyntaxNode)null);
                    }
                }
            }

            // With no stored local and a typed catch, a fresh local is made. Its name is pushed as
            // the exception value, so the body refers to it. A catch of System.Object with no
            // store gets no variable and pushes nothing.
            if(string.IsNullOrEmpty(identifierName) && !isObject) {
                identifierName = context.AddLocalVariable();
                SyntaxNode identifierExpression = context.CodeGenerator.IdentifierName(identifierName);
                context.Push(identifierExpression);
            }

            SyntaxNode filter = null;
            // The filter is built before the handler body, matching the order in which they run.
            // Its result replaces catchType, possibly with null, because filter regions take their
            // type from the filter code.
            if(filterBlocks != null) {
                List<SyntaxNode> filterNodes = filterBlocks.BuildSyntaxNodes(context);
                filter = GetFilterExpression(context, filterNodes, out catchType);
            }

            List<SyntaxNode> catchNodes = blocks.BuildSyntaxNodes(context);
            return CatchClause(context, catchType, identifierName, varAddress, catchNodes, filter);
        }

        private SyntaxNode CatchClause(OptimizeContext context, SyntaxNode catchType, string identifierName, int varAddress, IEnumerable<SyntaxNode> catchStatements, SyntaxNode filter)
        {
            SyntaxNode catchClause = context.CodeGenerator.CatchClause(catchType, identifierName, catchStatements, filter);
            // In a catch clause, the declared identifier comes before any statement, so the first
            // token with that text is the declaration.
            SyntaxToken identifierToken = catchClause.DescendantNodesAndTokens().Where(n => n.IsToken && n.AsToken().Text == identifierName).FirstOrDefault().AsToken();
            return catchClause.ReplaceToken(identifierToken, identifierToken.WithAdditionalAnnotations(Syntax.Annotations.LocalVariableAddressAnnotation(varAddress)));
        }

        /// <summary>
        /// The try body is built first, and every handler then shares the same context state,
        /// including locals and the stack.
        /// </summary>
        public IEnumerable<SyntaxNode> BuildSyntaxNodes(OptimizeContext context) {
            var tryBlocksSyntaxNodes = tryBlocks.BuildSyntaxNodes(context);
            List<SyntaxNode> catchClases = new List<SyntaxNode>();            
            IEnumerable<SyntaxNode> finallyStatements = null;
            foreach(var handler in handlers) {                
                switch(handler.Kind) {
                    case ExceptionRegionKind.Catch:
                    case ExceptionRegionKind.Filter:
                        var catchClase = GetCatchClause(context, handler.CatchType, handler.Blocks, handler.Filter);
                        catchClases.Add(catchClase);
                        break;
                    case ExceptionRegionKind.Finally:
                        finallyStatements = handler.Blocks.BuildSyntaxNodes(context);
                        break;
                    default:
                        // C# has no fault clause, so fault handlers and any unknown kind throw.
                        throw new Exception();
                }
            }
            return new List<SyntaxNode> { context.CodeGenerator.TryCatchStatement(tryBlocksSyntaxNodes, catchClases, finallyStatements) };
        }
        
    }
}
