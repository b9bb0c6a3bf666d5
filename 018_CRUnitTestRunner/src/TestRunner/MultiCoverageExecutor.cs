using System.Collections.Generic;
using DevExpress.CodeRush.Core.Testing;

namespace CR_UnitTestRunner
{
	/// <summary>
	/// Collects the coverage of the tests of several projects: one coverage run per project, one after another, the
	/// first starting the profiler's session; it is active while projects wait for their run.
	/// </summary>
	public class MultiCoverageExecutor
	{
		readonly Queue<TestFiltersByProject> _Pending = new Queue<TestFiltersByProject>();
		bool _First;

		public bool Active { get; private set; }

		/// <summary>Splits the filters into one run per project.</summary>
		public void Setup(TestFiltersByProject filters)
		{
			CleanUp();
			if (filters == null)
				return;
			foreach (string project in filters.Projects)
			{
				var projectFilters = new TestFiltersByProject();
				projectFilters.Add(project, filters[project]);
				_Pending.Enqueue(projectFilters);
			}
		}
		/// <summary>Starts the next project's run; when none is left (or none can start) it is no longer active.</summary>
		public void Start(bool first)
		{
			_First = first;
			while (_Pending.Count > 0)
			{
				TestFiltersByProject next = _Pending.Dequeue();
				UnitTestService service = UnitTestService.Instance;
				if (service != null && service.RunCoverage(next, _First))
				{
					_First = false;
					Active = true;
					return;
				}
			}
			Active = false;
		}
		/// <summary>A project's run ended: the next one starts, unless the run was aborted.</summary>
		public void Finished(bool aborted)
		{
			if (!Active)
				return;
			if (aborted)
			{
				CleanUp();
				return;
			}
			Start(false);
		}
		public void CleanUp()
		{
			_Pending.Clear();
			Active = false;
		}
	}
}
