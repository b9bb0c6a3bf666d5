/*
 * Drives a single install/cancel button for one package provider: the same command starts an
 * installation on a background task or, while progress is shown, cancels it. The running task is
 * tracked in a field guarded by a lock on the view model. Cancelling only clears that field and
 * hides progress, so an install already running keeps going but its result is discarded. The
 * dialog context and dispatcher are looked up from the service container on each access, and the
 * dialog-closing hook is attached when the parent view model changes.
 */
using System;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Services;
using DevExpress.Mvvm;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DevExpress.CodeRush.VisualStudio.PackageInstallerUI
{
	public class PackageManagerViewModel : ViewModelBase
	{
		public PackageManagerViewModel()
		{
			ShowProgress = false;
			InitCommands();
		}

		ICommand activeCommand;
		Task installPackageTask;
		IPackageInstallerProvider provider;
		bool showProgress;

		internal IDialogContext DialogContext => ServiceContainer.GetService<IDialogContext>(ServiceSearchMode.PreferLocal);
		IDispatcherService DispatcherService => ServiceContainer.GetService<IDispatcherService>(ServiceSearchMode.PreferLocal);

		/// <summary>
		/// With a dispatcher the action is queued unwrapped; without one it runs at once inside a
		/// wrapper that logs any exception.
		/// </summary>
		void BeginInvoke(Action action)
		{
			Action safeAction = delegate ()
			{
				try
				{
					action();
				}
				catch (Exception ex)
				{
					Log.SendException(ex);
				}
			};

			if (DispatcherService == null)
				safeAction();
			else
				DispatcherService.BeginInvoke(action);
		}

		void CancelCommandHandler()
		{
			try
			{
				lock (this)
				{
					installPackageTask = null;
					ShowProgress = false;
				}
			}
			catch (Exception ex)
			{
				Log.SendException(ex);
			}
		}

		/// <summary>
		/// Unsubscribes itself first so a closing dialog triggers the cancel only once.
		/// </summary>
		void ehDialogClosing(object sender, EventArgs e)
		{
			var context = DialogContext;
			if (context != null)
				context.DialogClosing -= ehDialogClosing;
			CancelCommandHandler();
		}

		void HookContext()
		{
			if (DialogContext == null)
				return;
			DialogContext.DialogClosing += ehDialogClosing;
		}

		void InitCommands()
		{
			ActiveCommand = new DelegateCommand(InstallCommandHandler);
		}

		void InstallCommandHandler()
		{
			try
			{
				// showProgress turns true when the task's first dispatched update runs and stays
				// so until hidden, so a click in that window acts as Cancel.
				if (showProgress)
				{
					CancelCommandHandler();
					return;
				}
				StartInstallTaskIfNeeded();
			}
			catch (Exception ex)
			{
				Log.SendException(ex);
			}
		}

		void StartInstallTaskIfNeeded()
		{
			lock (this)
			{
				// A click before the previous task has cleared the field starts nothing.
				if (installPackageTask != null)
					return;
				Task task = null;
				// The outer lock is held until the task is stored in both the field and the local,
				// and the delegate's own checks take the same lock, so they always see that
				// assignment before comparing.
				installPackageTask = task = Task.Run(delegate ()
				{
					try
					{
						BeginInvoke(delegate ()
						{
							ShowProgress = true;
						});
						var result = Provider?.InstallPackage(DialogContext?.PackageId, DialogContext?.ProjectFilePath, (OutputLogger)null);
						// The field no longer refers to this task when the user cancelled during
						// the install, so a cancelled result is dropped.
						bool isCurrent;
						lock (this)
							isCurrent = installPackageTask == task;
						if (isCurrent)
							DialogContext?.SetResult(result, Provider);
					}
					catch (Exception ex)
					{
						Log.SendException(ex);
					}
					finally
					{
						// Only the task still referenced by the field clears it and hides
						// progress; after a cancel followed by a new install, the old task's
						// finish leaves the new task's state alone.
						bool wasCurrent;
						lock (this)
						{
							wasCurrent = installPackageTask == task;
							if (wasCurrent)
								installPackageTask = null;
						}
						if (wasCurrent)
							BeginInvoke(delegate ()
							{
								ShowProgress = false;
							});
					}
				});
			}
		}

		internal bool IsInstallTaskAlive => installPackageTask != null;

		public ICommand ActiveCommand
		{
			get { return activeCommand; }
			set
			{
				activeCommand = value;
				RaisePropertiesChanged(nameof(ActiveCommand));
			}
		}

		public string CommandMessage => ShowProgress ? "Cancel" : "Install";
		public string Description
		{
			get
			{
				var description = Provider?.Description;
				if (string.IsNullOrEmpty(description))
					return null;
				// A description of "x" is shown as " (x)"; an empty one yields null so nothing is
				// appended.
				return @" (" + description + @")";
			}
		}
		public string Header => Provider?.Name + ":";
		public IPackageInstallerProvider Provider
		{
			get { return provider; }
			set
			{
				provider = value;
				// Header, CommandMessage and Description all read from the provider, so they are
				// refreshed together with it.
				RaisePropertiesChanged(nameof(Provider), nameof(Header), nameof(CommandMessage), nameof(Description));
			}
		}
		public bool ShowProgress
		{
			get { return showProgress; }
			set
			{
				// Skipping equal values avoids redundant notifications when cancel and task
				// completion both set false.
				if (showProgress == value)
					return;
				showProgress = value;
				RaisePropertiesChanged(nameof(ShowProgress), nameof(CommandMessage));
			}
		}

		protected override void OnParentViewModelChanged(object parentViewModel)
		{
			base.OnParentViewModelChanged(parentViewModel);
			RaisePropertiesChanged(nameof(CommandMessage), nameof(Header), nameof(Description));
			HookContext();
		}

		internal void RegisterService(object service)
		{
			ServiceContainer.RegisterService(service);
		}
	}
}
