/*
 * Carries both the inputs and the accumulated output of one pass over the debugger's current
 * context. The settable properties give a handler the evaluator, debugger engine, declaration
 * cache, scope, statement range, document and reason. The Add methods and NextStatementInfo feed a
 * single result object that is created on first access. ExpressionTrees, ElementVisualInfos and
 * the Has properties report only what was added before they are read.
 */
namespace CR_DebuggerVisualizer {
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.CodeRush.Core;
    class DebuggerContextProcessedEventArgs: EventArgs {
        /// <summary>
        /// Backing store for ContextProcessorResult; it stays null until first read, so an args
        /// object that nobody touches allocates no result.
        /// </summary>
        DebugContextProcessorResult _Info;
        protected internal void AddElementVisualInfo(ElementVisualInfo elementInfo) {
            // Null entries are dropped silently and never reach the result, so callers may pass
            // the outcome of a lookup that found nothing.
            if (elementInfo == null)
                return;

            ContextProcessorResult.AddElementVisualInfo(elementInfo);
        }
        protected internal void AddExpressionTree(ExpressionTree tree) {
            // Same null filter as AddElementVisualInfo, applied to expression trees.
            if (tree == null)
                return;

            ContextProcessorResult.AddExpressionTree(tree);
        }
        public IExpressionEvaluator Evaluator { get; set; }
        public IVSDebuggerEngine VSDebugger { get; set; }
        public IDeclarationCache DeclarationCache { get; set; }
        public IDebugScope Scope { get; set; }
        public SourceRange StatementRange { get; set; }
        public TextDocument TextDocument { get; set; }
        public ContextProcessingReason Reason { get; set; }
        /// <summary>
        /// Forwarded to the result object, so reading or writing it also creates that object if
        /// needed.
        /// </summary>
        public ElementVisualInfo NextStatementInfo {
            get { return ContextProcessorResult.NextStatementInfo; }
            set { ContextProcessorResult.NextStatementInfo = value; }
        }
        public DebugContextProcessorResult ContextProcessorResult {
            get {
                // Because of this lazy creation, every member that goes through this property gets
                // a non-null result.
                if(_Info == null)
                    _Info = new DebugContextProcessorResult();
                return _Info;
            }
        }
        public IEnumerable<ExpressionTree> ExpressionTrees {
            get { return ContextProcessorResult.ExpressionTrees; }
        }
        public IEnumerable<ElementVisualInfo> ElementVisualInfos {
            get { return ContextProcessorResult.ElementVisualInfos; }
        }
        public bool HasNextStatementInfo {
            // True once a non-null next-statement info has been assigned; reading it creates the
            // result object as a side effect.
            get { return NextStatementInfo != null; }
        }
        public bool HasElementVisualInfos {
            get {
                if(ContextProcessorResult == null)
                    return false;
                // The result's collection is checked for null before Any(), so an unset collection
                // counts as empty instead of throwing.
                if(ContextProcessorResult.ElementVisualInfos == null)
                    return false;
                return ContextProcessorResult.ElementVisualInfos.Any();
            }
        }
    }
}
