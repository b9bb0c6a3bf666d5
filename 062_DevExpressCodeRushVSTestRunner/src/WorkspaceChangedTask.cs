/*
 * Base for workspace change tasks: Execute runs the subclass's ExecuteAsync on the thread pool and
 * logs any exception, so failures in ExecuteAsync don't fault the returned task.
 */
using System;
using System.Threading.Tasks;
using DevExpress.CodeRush.TestRunner.Core;
using Microsoft.CodeAnalysis;
using DevExpress.CodeRush.Platform.Diagnostics;

namespace DevExpress.CodeRush.VSTestRunner
{
	abstract class WorkspaceChangedTask
	{
		public Task Execute(ITestRunnerService service, Workspace workspace)
		{
			return Task.Run(async () => {
				try
				{
					await ExecuteAsync(service, workspace).ConfigureAwait(false);

				}
				catch (Exception exception)
				{
					Log.SendException(exception);
				}
			});
		}

		protected abstract Task ExecuteAsync(ITestRunnerService service, Workspace workspace);
	}
}
