using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer
{
    /// <summary>
    /// Evaluates locals and parameters at each processing stage and collects their visual infos,
    /// keeping the active locals between calls.
    /// </summary>
    internal class LocalsProcessor : DebuggerContextProcessorBase
    {
        private IEnumerable<DebugLocalInfo> _CurrentActiveLocalInfos;
        private IEnumerable<DebugLocalInfo> _PreviousActiveLocalInfos;
        private IEnumerable<DebugLocalInfo> _CurrentLocalInfos;
        private IDebugScope _PreviousScope;
        private bool _PreviousScopeChanged;

        public override string Name
        {
            get { return "Locals"; }
        }

        public override DebugContextProcessorResult ProcessContext(ProcessingStage stage, IDebuggerContext context, bool contextChanged, bool scopeChanged)
        {
            DebugContextProcessorResult result = new DebugContextProcessorResult();
            ProcessLocalInfos(result, stage, context, contextChanged, scopeChanged);
            ProcessArgumentInfos(result, stage, context, contextChanged, scopeChanged);
            return result;
        }

        /// <summary>
        /// A local is evaluated again after leaving a statement only when its name lies outside the
        /// statement just run.
        /// </summary>
        private bool ShouldUpdateHistoricalLocalValue(IDebuggerContext context, DebugLocalInfo localInfo)
        {
            if (localInfo == null)
                return false;
            
            //Workaround for Query Variable issue. See Issue #53 in Jira
            if (localInfo.IsQueryIdent && localInfo.IsInExpressionQueryIdent)
                return false;

            return !context.StatementRange.Contains(localInfo.NameRange);
        }

        /// <summary>
        /// Parameters are refreshed on a scope change, when passed by out or ref, inside expression
        /// lambdas, or when the statement contains the block start of the statement lambda that
        /// owns them.
        /// </summary>
        private bool ShouldUpdateParamValue(IDebuggerContext context, bool scopeChanged, DebugLocalInfo paramInfo)
        {
            if (paramInfo == null)
                return false;
            if (!paramInfo.IsParam)
                return false;
            if (scopeChanged)
                return true;
            if (paramInfo.IsOutParam || paramInfo.IsReferenceParam)
                return true;
            if (paramInfo.IsExpressionLambdaParam)
                return true;
            if (paramInfo.IsStatementLambdaParam && context.StatementRange.Contains(paramInfo.BlockStartOfParamOwner))
                return true;
            return false;
        }

        private bool ShouldShowLocal(DebugLocalInfo localInfo)
        {
            return localInfo.IsForeachIterator || localInfo.IsQueryIdent;
        }

        private void ProcessLocalInfos(DebugContextProcessorResult result, ProcessingStage stage, IDebuggerContext context, bool contextChanged, bool scopeChanged)
        {
            // The same statement is being processed again, so the visuals of both the previous and
            // the current locals are only refreshed, with no new evaluation.
            if ((stage == ProcessingStage.CurrentStatement) && (!contextChanged) && (!scopeChanged))
            {
                if (_PreviousActiveLocalInfos != null)
                    InvalidateLocals(result, _PreviousActiveLocalInfos);
                if (_CurrentActiveLocalInfos != null)
                    InvalidateLocals(result, _CurrentActiveLocalInfos);
                return;
            }

            // Locals that were active on the statement just left are evaluated again, so values it
            // assigned are shown.
            if (stage == ProcessingStage.AfterStatement && (!scopeChanged))
            {
                // The current set becomes the previous set before the loop; the CurrentStatement
                // stage that follows replaces the current set.
                _PreviousActiveLocalInfos = _CurrentActiveLocalInfos;
                //this actually goes to the next statement
                if (_PreviousActiveLocalInfos != null)
                {
                    foreach (DebugLocalInfo localInfo in _PreviousActiveLocalInfos)
                    {
                        if (ShouldUpdateHistoricalLocalValue(context, localInfo))
                        {
                            localInfo.Evaluate(context.StackFrame, context.VSDebugger, context.GetDeclarationCache(), EvaluateExpressionReason.CurrentStatementLeave);
                            if (!localInfo.IsVisible)
                                localInfo.CreateVisualInfo();
                            ElementVisualInfo localInfoVisualInfo = localInfo.VisualInfo;
                            if (localInfoVisualInfo != null)
                                result.AddElementVisualInfo(localInfoVisualInfo);
                        }
                    }
                }
                return;
            }
            if (stage == ProcessingStage.CurrentStatement)
            {
                IEnumerable<DebugLocalInfo> activeLocals;
                // When the scope changed but kept the same name, active locals are picked from the
                // locals recorded last time instead of fresh ones.
                if (scopeChanged && _PreviousScope != null && _PreviousScope.Name == context.Scope.Name)
                    activeLocals =
                        context.GetActiveLocalsInfo(_CurrentLocalInfos).ToList();
                else
                    activeLocals = context.GetActiveLocalsInfo().ToList();
                foreach (DebugLocalInfo localInfo in activeLocals)
                {
                    localInfo.Evaluate(context.StackFrame, context.VSDebugger, context.GetDeclarationCache(), EvaluateExpressionReason.CurrentStatementEnter);
                    // On entering a statement, every active local is evaluated, but only foreach
                    // iterators and query identifiers get a visual.
                    if (ShouldShowLocal(localInfo))
                    {
                        if (!localInfo.IsVisible)
                            localInfo.CreateVisualInfo();
                        ElementVisualInfo localVisualInfo = localInfo.VisualInfo;
                        if (localVisualInfo != null)
                            result.AddElementVisualInfo(localVisualInfo);
                    }
                }
                _CurrentActiveLocalInfos = activeLocals;
                // The full locals list is kept for a later re-entry into a scope of the same name.
                _CurrentLocalInfos = context.GetLocalsInfo().ToList();
                _PreviousScope = context.Scope;
            }
        }

        private void ProcessArgumentInfos(DebugContextProcessorResult result, ProcessingStage stage, IDebuggerContext context, bool contextChanged, bool scopeChanged)
        {
            if (stage != ProcessingStage.CurrentStatement)
                return;
            IEnumerable<DebugLocalInfo> debugLocalInfo = context.GetArgumentsInfo();
            if (debugLocalInfo == null)
                return;

            if (!contextChanged && !scopeChanged)
            {
                foreach (DebugLocalInfo iterator in debugLocalInfo)
                {
                    // Uses the scope-change flag stored on the last changed context, because this
                    // branch only runs when nothing changed.
                    if (ShouldUpdateParamValue(context, _PreviousScopeChanged, iterator))
                    {
                        iterator.UpdateVisualInfo(true);
                        ElementVisualInfo resultVisualInfo = iterator.VisualInfo;
                        if (resultVisualInfo != null)
                            result.AddElementVisualInfo(resultVisualInfo);
                    }
                }
            }
            else
            {
                _PreviousScopeChanged = scopeChanged;
                foreach (DebugLocalInfo iterator in debugLocalInfo)
                {
                    if (ShouldUpdateParamValue(context, scopeChanged, iterator))
                    {
                        iterator.Evaluate(context.StackFrame, context.VSDebugger, context.GetDeclarationCache(),
                                          EvaluateExpressionReason.CurrentStatementEnter);
                        if (!iterator.IsVisible)
                            iterator.CreateVisualInfo();
                        ElementVisualInfo resultVisualInfo = iterator.VisualInfo;
                        if (resultVisualInfo != null)
                            result.AddElementVisualInfo(resultVisualInfo);
                    }
                }
            }
        }

        private void InvalidateLocals(DebugContextProcessorResult result, IEnumerable<DebugLocalInfo> locals)
        {
            foreach (DebugLocalInfo localInfo in locals)
            {
                localInfo.UpdateVisualInfo(true);
                ElementVisualInfo localInfoVisualInfo = localInfo.VisualInfo;
                if (localInfoVisualInfo != null)
                    result.AddElementVisualInfo(localInfoVisualInfo);
            }
        }

        /// <summary>
        /// Only the active-local sets are cleared; the stored locals, previous scope and parameter
        /// flag survive.
        /// </summary>
        public override void CleanUp()
        {
            _CurrentActiveLocalInfos = null;
            _PreviousActiveLocalInfos = null;
            base.CleanUp();
        }
    }
}
