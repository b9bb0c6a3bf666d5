/*
 * Lets the user choose a package folder for a folder-location provider inside a dialog. When the
 * parent view model is set, the initial folder is derived from the provider's package path and the
 * dialog's Apply and DialogClosing events are subscribed. Whichever of the two fires first
 * unsubscribes both. On Apply the chosen folder is saved through the provider only if it is
 * non-empty and exists on disk.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.Mvvm;
using System;
using System.Windows.Input;

namespace DevExpress.CodeRush.VisualStudio.PackageInstallerUI
{
	public class SetFolderLocationPresenterViewModel : ViewModelBase
	{
		public SetFolderLocationPresenterViewModel()
		{
			InitCommands();
		}

		ICommand browseCommand;
		string folderPath;

		IDialogContext DialogContext => ServiceContainer.GetService<IDialogContext>(ServiceSearchMode.PreferLocal);

		void BrowseCommandHandler()
		{
			try
			{
				Provider?.Browse(DialogContext?.PackageId);
			}
			catch (Exception ex)
			{
				Log.SendException(ex);
			}
		}

		void ehApply(object sender, ApplyEventArgs e)
		{
			// Unhooking before saving means a repeated Apply from the same dialog does nothing
			// further.
			UnHookContext();
			OnApply(e);
		}

		void ehDialogClosing(object sender, EventArgs e)
		{
			UnHookContext();
		}

		void HookContext()
		{
			var context = DialogContext;
			if (context != null)
			{
				context.Apply += ehApply;
				context.DialogClosing += ehDialogClosing;
			}
		}

		void InitCommands()
		{
			BrowseCommand = new DelegateCommand(BrowseCommandHandler);
		}

		void OnApply(ApplyEventArgs ea)
		{
			try
			{
				// A path typed but not yet created on disk is silently not saved.
				if (!string.IsNullOrEmpty(folderPath) && FileSystem.DirectoryExists(folderPath))
					Provider?.SavePackageFolder(DialogContext?.PackageId, folderPath);
			}
			catch (Exception ex)
			{
				Log.SendException(ex);
			}
		}

		void UnHookContext()
		{
			var context = DialogContext;
			if (context != null)
			{
				context.Apply -= ehApply;
				context.DialogClosing -= ehDialogClosing;
			}
		}

		void UpdateFolderPath()
		{
			try
			{
				string path = Provider?.GetPathToPackage(DialogContext?.PackageId, null, null);
				// Walks up parent directories until one exists: C:\a\b\c where only C:\a exists
				// becomes C:\a. If no ancestor exists, GetDirectoryName eventually returns null or
				// the same path, and FolderPath ends up null.
				while (!FileSystem.DirectoryExists(path) && !string.IsNullOrEmpty(path))
				{
					var newPath = System.IO.Path.GetDirectoryName(path);
					if (newPath == path)
					{
						path = null;
						break;
					}
					path = newPath;
				}
				FolderPath = path;
			}
			catch (Exception ex)
			{
				Log.SendException(ex);
			}
		}

		public ICommand BrowseCommand
		{
			get { return browseCommand; }
			set
			{
				browseCommand = value;
				RaisePropertiesChanged(nameof(BrowseCommand));
			}
		}

		public bool CanOpenInBrowser => Provider?.CanBrowsePackage(DialogContext?.PackageId) ?? false;
		public string FolderPath
		{
			get { return folderPath; }
			set
			{
				folderPath = value;
				RaisePropertyChanged(nameof(FolderPath));
			}
		}
		public string Message => "Specify the directory with package";
		public IFolderLocationProvider Provider { get; set; }
		public string ToolTipUrl => Provider?.GetUrl(DialogContext?.PackageId);
		/// <summary>
		/// The folder is recomputed and the dialog events hooked on each parent change, since the
		/// dialog context is only reachable once a parent is set.
		/// </summary>
		protected override void OnParentViewModelChanged(object parentViewModel)
		{
			base.OnParentViewModelChanged(parentViewModel);
			UpdateFolderPath();
			RaisePropertiesChanged(nameof(Message), nameof(ToolTipUrl), nameof(CanOpenInBrowser));
			HookContext();
		}

		internal void RegisterService(object service)
		{
			ServiceContainer.RegisterService(service);
		}
	}
}
