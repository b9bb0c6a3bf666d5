/*
 * Runs a fixed pipeline of debugger context processors over a debugger context and merges their
 * results into one DebuggerContextProcessedEventArgs raised through ContextProcessed. Processors
 * run in enqueue order: first for the previous statement, when the context allows it and the call
 * is not a reprocess, then for the current statement, unless only the previous frame was
 * requested. The last context is remembered so processors learn whether it changed. A processor's
 * NeedRefresh reruns the current-statement pass on that remembered context.
 */
using System;
using System.Collections.Generic;

using DevExpress.CodeRush.Core;
using D = DevExpress.CodeRush.Diagnostics.DebugMode.Log;

namespace CR_DebuggerVisualizer
{
	internal class DefaultDebuggerContextProcessorsProvider : IDebuggerContextProcessorsProvider
	{
		/// <summary>
		/// Used only as an ordered collection; the order matters because the first processor that
		/// supplies NextStatementInfo wins.
		/// </summary>
		private Queue<IDebuggerContextProcessor> _Processors;
		private IDebuggerContext _PreviousContext;

		public DefaultDebuggerContextProcessorsProvider()
		{
			_Processors = new Queue<IDebuggerContextProcessor>();
			_Processors.Enqueue(new LocalsProcessor());
			_Processors.Enqueue(new ExpressionValueProcessor());
			_Processors.Enqueue(new FlowBreaksProcessor());
			_Processors.Enqueue(new IfStatementsProcessor());
			_Processors.Enqueue(new SwitchStatementProcessor());
			_Processors.Enqueue(new CaseStatementProcessor());
			_Processors.Enqueue(new CatchStatementProcessor());
			_Processors.Enqueue(new XamlBindingProcessor());
			_Processors.Enqueue(new RecurrentCallProcessor());
			_Processors.Enqueue(new VBMethodProcessor());
			_Processors.Enqueue(new ReadOnlyCodeProcessor());
			foreach (var processor in _Processors)
			{
				processor.NeedRefresh += ProcessContext;
			}
		}

		public event EventHandler<DebuggerContextProcessedEventArgs> ContextProcessed;

		public void ExecuteProcessors(IDebuggerContext context, bool scopeChanged, ContextProcessingReason reason)
		{
			// Reference comparison. Storing before the null check means a null context clears the
			// remembered one, so a later NeedRefresh then does nothing.
			bool contextChanged = context != _PreviousContext;
			_PreviousContext = context;
			if (context == null)
				return;

			var d = new DebuggerContextProcessedEventArgs();
			// A reprocess skips the previous-statement stage entirely.
			if (reason != ContextProcessingReason.ReprocessContext && context.CanProcessPreviousFrame)
			{
				foreach (var processor in Processors)
				{
					ExecuteAndProfileProcessor(processor, ProcessingStage.PreviousStatement, context, contextChanged, scopeChanged, d);
				}
			}

			if (reason != ContextProcessingReason.ProcessPreviousFrame)
			{
				foreach (var processor in Processors)
				{
					ExecuteAndProfileProcessor(processor, ProcessingStage.CurrentStatement, context, contextChanged, scopeChanged, d);
				}
			}

			// Context details are attached after every processor has run, just before the event is
			// raised.
			d.Evaluator = context.StackFrame;
		    d.VSDebugger = context.VSDebugger;
			d.DeclarationCache = context.GetDeclarationCache();

			d.Reason = reason;
			d.Scope = context.Scope;
			d.StatementRange = context.StatementRange;
			d.TextDocument = context.TextDocument;

			OnContextProcessed(d);
		}

		/// <summary>
		/// A processor's exception is logged and swallowed so the remaining processors still run.
		/// When profiling is enabled, its task is ended in finally either way.
		/// </summary>
		private static void ExecuteAndProfileProcessor(IDebuggerContextProcessor processor, ProcessingStage stage, IDebuggerContext context, bool contextChanged,
													   bool scopeChanged, DebuggerContextProcessedEventArgs args)
		{
            var profiling = DevExpress.CodeRush.Core.CodeRush.Profiling != null && DevExpress.CodeRush.Core.CodeRush.Profiling.NeedProfileDebugVisualizer ? DevExpress.CodeRush.Core.CodeRush.Profiling.Task(string.Format("Profiling {0} processor in {1} stage", processor.Name, stage)) : null;
			try
			{
				DebugContextProcessorResult res = processor.ProcessContext(stage, context, contextChanged, scopeChanged);
				if (res != null)
				{
					// Keeps only the first non-null NextStatementInfo, while visual infos and
					// expression trees from every processor accumulate.
					if ( !args.HasNextStatementInfo && res.NextStatementInfo != null )
						args.NextStatementInfo = res.NextStatementInfo;
					foreach (var info in res.ElementVisualInfos)
					{
						args.AddElementVisualInfo(info);
					}
					foreach (var tree in res.ExpressionTrees)
					{
						args.AddExpressionTree(tree);
					}
				}
			}
			catch (Exception ex)
			{
				D.SendException(string.Format("Failed to run {0} processor.", processor.Name), ex);
			}
			finally
			{
				if (profiling != null)
                    DevExpress.CodeRush.Core.CodeRush.Profiling.EndTask(profiling);
			}
		}

		public void CleanUpProcessors()
		{
			// Forgetting the context makes the next non-null ExecuteProcessors report
			// contextChanged as true.
			_PreviousContext = null;
			foreach (var processor in Processors)
				processor.CleanUp();
		}

		public IEnumerable<IDebuggerContextProcessor> Processors
		{
			get
			{
				return _Processors;
			}
		}

		protected virtual void OnContextProcessed(DebuggerContextProcessedEventArgs e)
		{
			var handler = ContextProcessed;
			if (handler != null)
				handler(this, e);
		}

		private void ProcessContext(object sender, EventArgs e)
		{
			// Reprocesses with scopeChanged false, so only the current-statement stage runs.
			ExecuteProcessors(_PreviousContext, false, ContextProcessingReason.ReprocessContext);
		}
	}
}
