/*
 * Compares two parse results of a file on a background thread and, when the change looks like a
 * plain user edit, passes the differences to the advising rules. The constructor raises the
 * before-advise event, registers the task with the manager and starts the worker. The worker exits
 * early if the last undo item is a feature, if either parse result is null, if a feature may have
 * run, or if a parsing error lies inside a changed element. The finally block always raises
 * Finished, unbinds the context source points and raises the after-advise event.
 */
#region Using Directives

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.Wizards;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.VSCore;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Threading;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System;
using System.Threading;

#endregion
namespace FeatureAdvisor {
	public class FeatureAdvisorComparingTask {
		internal class FeatureAdvisorThreadArgs {
			public AfterParseResult OldResult { get; set; }
			public AfterParseResult NewResult { get; set; }
			public List<SourcePoint> SourcePoints { get; set; }
		}

		/// <summary>
		/// Runs on the caller's thread, so the before-advise event and registration with the
		/// manager happen before the worker starts, even when the worker returns at once.
		/// </summary>
		public FeatureAdvisorComparingTask(AfterParseResult oldResult, AfterParseResult newResult, List<SourcePoint> sourcePoints) {
			Log.SendMsg("Feature Advisor : Task created {0}...", this.GetHashCode());

			EventNexus.OnBeforeFeatureAdvise();

			FeatureAdvisorComparingTaskManager.Instance.AddTask(this);
			Thread thread = new Thread(Compare);
			thread.Priority = ThreadPriority.BelowNormal;
			thread.Name = "FeatureAdvisor";

			// Thread.Start passes a single object, so the results and source points travel
			// together in one args object.
			FeatureAdvisorThreadArgs args = new FeatureAdvisorThreadArgs() {
				OldResult = oldResult,
				NewResult = newResult,
				SourcePoints = sourcePoints
			};
			thread.Start(args);
		}

		ImprovedSourceTreeComparer _Comparer;
		/// <summary>
		/// Set by the field initializer, which runs before the constructor body, so TimeStamp is
		/// the moment the task was created.
		/// </summary>
		DateTime _TimeStamp = DateTime.Now;

		public DateTime TimeStamp {
			get { return _TimeStamp; }
		}

		/// <summary>
		/// Returns true at the first old error inside a difference's old element range, or the
		/// first new error inside its new element range; null collections count as having no
		/// errors.
		/// </summary>
		private bool HasParsingErrors(CodeDifferenceCollection differences, ErrorList oldErrors, ErrorList newErrors) {
			if(differences == null)
				return false;

			foreach(CodeDifference diff in differences) {
				if(diff != null) {
					if(oldErrors != null) {
						foreach(Error error in oldErrors) {
							if(diff.Element != null) {
								if(diff.Element.FirstRange.Contains(error.Line, error.Col)) {
									return true;
								}
							}
						}
					}
					if(newErrors != null) {
						foreach(Error error in newErrors) {
							if(diff.NewElement != null) {
								if(diff.NewElement.FirstRange.Contains(error.Line, error.Col)) {
									return true;
								}
							}
						}
					}
				}
			}
			return false;
		}

		private void UnbindContexts(IEnumerable<ComparingContext> contexts) {
			if(contexts == null)
				return;
			foreach(ComparingContext context in contexts) {
				AdviceCodeBinder.Instance.UnbindSourcePoint(context._ActualStart);
				AdviceCodeBinder.Instance.UnbindSourcePoint(context._ActualEnd);
			}
		}

		private void Compare(object param) {
			IEnumerable<ComparingContext> contexts = null;
			Log.SendMsg("Feature Advisor : Task Started {0}...", this.GetHashCode());
			try {
				if(AdvisingHelper.LastUndoItemIsFeature())
					return;

				FeatureAdvisorThreadArgs args = (FeatureAdvisorThreadArgs)param;

				AfterParseResult oldResult = args.OldResult;
				AfterParseResult newResult = args.NewResult;

				if(oldResult == null || newResult == null)
					return;

				_Comparer = new ImprovedSourceTreeComparer(oldResult.ParsingErrors, newResult.ParsingErrors, false);
				// Assigning contexts here lets the finally block unbind them; an exit before this
				// line leaves it null, and UnbindContexts then does nothing.
				CodeDifferenceCollection differences = _Comparer.FindCodeDifferences(oldResult.FileNode, newResult.FileNode, args.SourcePoints, out contexts);


				if(AdvisingHelper.PossiblyFeatureHasExecuted(differences))
					return;

				if(HasParsingErrors(differences, oldResult.ParsingErrors, newResult.ParsingErrors))
					return;

				FeatureAdvisor.Instance.ApplyAdvisingRules(differences, contexts);
			} catch(Exception ex) {
				Log.SendErrorWithStackTrace(ex.ToString());
			} finally {
				// Finished is raised before the source points are unbound, and on the worker
				// thread.
				if(Finished != null)
					Finished(this);
				UnbindContexts(contexts);
				// The after-advise event is marshalled through CodeRush.Synchronization when
				// needed, so it runs on that thread however the worker ends.
				if(CodeRush.Synchronization.InvokeRequired)
					CodeRush.Synchronization.Invoke(new SynchronizedInvoker(() => EventNexus.OnAfterFeatureAdvise()), new object[] { });
				else
					EventNexus.OnAfterFeatureAdvise();
			}
		}
		/// <summary>
		/// _Comparer is created on the worker thread, so a call that arrives before the worker
		/// reaches that line does nothing.
		/// </summary>
		public void Stop() {
			if(_Comparer != null)
				_Comparer.Stop();
		}

		public event FeatureAdvisorComparingTaskFinishedEventHandler Finished;
	}
}
