/*
 * Queues workspace changes as pending tasks and runs them later in one Execute call, letting
 * broader tasks absorb narrower ones. A pending solution task blocks new project and document
 * tasks, and a pending project task blocks that project's document tasks. Execute runs the
 * solution task, then the project tasks, then the document tasks, taking each set out of the queue
 * before running it.
 */
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Platform.IO;
using DevExpress.CodeRush.TestRunner.Core;
using DevExpress.CodeRush.VisualStudio;
using Microsoft.CodeAnalysis;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DevExpress.CodeRush.VSTestRunner
{
	class WorkspaceChangedProcessor
	{
		Dictionary<ProjectId, List<DocumentTaskBase>> documentTasks = new Dictionary<ProjectId, List<DocumentTaskBase>>();
		Dictionary<ProjectId, ProjectTaskBase> projectTasks = new Dictionary<ProjectId, ProjectTaskBase>();
		WorkspaceChangedTask solutionTask;
		/// <summary>
		/// When a project reaches this many queued document tasks, they are discarded in favor of a
		/// single ProjectUpdatedTask.
		/// </summary>
		const int INT_MaxDocsPerProject = 10;

		void DocumentChangedInternal(Document document, bool removed, bool added)
		{
			if (document == null || document.Project == null)
				return;
			if (FileUtilities.IsWPFGeneratedFile(document.FilePath))
				return;
			if (HasSolutionOrProjectTask(document.Project.Id))
				return;
			lock (documentTasks)
			{
				List<DocumentTaskBase> list = GetDocumentList(document.Project.Id);
				// At most one task per document is kept. A repeated change or add is ignored, and
				// so is a repeated remove. Otherwise the old task is replaced, so a remove
				// overrides a pending change, and a change after a pending remove becomes a change
				// task.
				DocumentTaskBase current = list.FirstOrDefault(x => x.Id == document.Id);
				if (current != null)
				{
					if (!removed)
					{
						if (current is DocumentChangedTask || current is DocumentAddedTask)
							return;
					}
					if (removed && current is DocumentRemovedTask)
						return;
					list.Remove(current);
				}
				if (removed)
					list.Add(new DocumentRemovedTask(document));
				else if(added)
					list.Add(new DocumentAddedTask(document));
				else
					list.Add(new DocumentChangedTask(document));
				// With nine tasks queued for a project, a tenth makes Count 10, so the list is
				// dropped and ProjectChanged queues an update for the whole project.
				if (list.Count >= INT_MaxDocsPerProject)
				{
					documentTasks.Remove(document.Project.Id);
					ProjectChanged(document.Project, false);
				}
			}
		}

		List<DocumentTaskBase> GetDocumentList(ProjectId id)
		{
			lock (documentTasks)
			{
				List<DocumentTaskBase> result;
				if (documentTasks.TryGetValue(id, out result))
					return result;
				result = new List<DocumentTaskBase>();
				documentTasks[id] = result;
				return result;
			}
		}

		bool HasSolutionOrProjectTask(ProjectId id)
		{
			if (solutionTask != null)
				return true;
			lock (projectTasks)
				return projectTasks.ContainsKey(id);
		}

		public void DocumentAdded(Document document)
		{
			DocumentChangedInternal(document, false, true);
		}

		public void DocumentChanged(Document document)
		{
			DocumentChangedInternal(document, false, false);
		}

		public void DocumentRemoved(Document document)
		{
			DocumentChangedInternal(document, true, false);
		}

		public async void Execute(ITestRunnerService service, Workspace workspace)
		{
			// Interlocked.Exchange takes the solution task and clears the field in one step. A
			// concurrent SolutionUpdated is therefore either run now or left for the next Execute.
			WorkspaceChangedTask pendingSolutionTask = Interlocked.Exchange(ref solutionTask, null);
			if (pendingSolutionTask != null)
			{
				await pendingSolutionTask.Execute(service, workspace).ConfigureAwait(false);
			}
			ProjectTaskBase[] projectTasksArray = null;
			lock (projectTasks)
			{
				projectTasksArray = projectTasks.Values.ToArray();
				projectTasks.Clear();
			}
			foreach (ProjectTaskBase task in projectTasksArray)
				await task.Execute(service, workspace).ConfigureAwait(false);
			List<DocumentTaskBase>[] docTasksArray = null;
			lock (documentTasks)
			{
				// Each table is copied and cleared under its lock, so changes that arrive while
				// the tasks run start a fresh queue.
				docTasksArray = documentTasks.Values.Select(x => x.ToList()).ToArray();
				documentTasks.Clear();
			}
			foreach (List<DocumentTaskBase> list in docTasksArray)
				foreach (DocumentTaskBase task in list)
					await task.Execute(service, workspace).ConfigureAwait(false);
		}

		/// <summary>
		/// Replaces any pending task for the project, so the later of a removal and an update wins.
		/// While a solution task is pending, this does nothing. The project's queued document tasks
		/// are left in place.
		/// </summary>
		public void ProjectChanged(Project project, bool removed)
		{
			if (solutionTask != null)
				return;
			lock (projectTasks)
			{
				if (removed)
					projectTasks[project.Id] = new ProjectRemovedTask(project.Id, project.AssemblyName);
				else
					projectTasks[project.Id] = new ProjectUpdatedTask(project.Id);
			}
		}

		public void SolutionUpdated(bool cleared)
		{
			lock (documentTasks)
			{
				lock (projectTasks)
				{
					projectTasks.Clear();
					documentTasks.Clear();
				}
			}
			// Assigned after both tables are cleared. The nested locks take documentTasks before
			// projectTasks.
			solutionTask = cleared ? (WorkspaceChangedTask)new SolutionRemovedTask():(WorkspaceChangedTask)new SolutionUpdatedTask();
		}
	}
}
