/*
 * Base for code issue UIs: subclasses implement showing, hiding and refreshing, while this class
 * keeps the options given to Start and uses them in CanShow. CanShow needs a document and defers
 * to CodeIssueWorkerEnvironment.CanCheck; until Start has run, Options is still null.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StaticAnalysisTools;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
	public abstract class BaseCodeIssueUI : ICodeIssueUI
	{
		ICodeIssueUIOptions		_Options;

		#region API
		public abstract void Stop();
		public abstract void Add(TextView view);
		public abstract void Remove(TextView view);
		public abstract void Clear();
		public abstract void Invalidate();
		public abstract void InvalidateSolution();
		#endregion

		#region virtual API
		public virtual void Start(ICodeIssueUIOptions options)
		{
			this._Options = options;
		}
		public bool CanShow(SolutionElement solution, TextDocument document)
		{
			if (document == null)
				return false;

			return CodeIssueWorkerEnvironment.CanCheck(Options, solution, document);
		}
		#endregion

		public ICodeIssueUIOptions Options
		{
			get { return this._Options; }
		}
	}
}
