/*
 * Saves and restores the browsing session: which assemblies were loaded and which metadata item
 * was last viewed. Saving writes the loaded file paths and the current history page into the
 * shared options and persists them through OptionsViewModel. Restoring reloads those paths and
 * navigates back to the last viewed item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace DevExpress.CodeRush.Decompiler.ViewModel {
	using DevExpress.Mvvm;
	using DevExpress.CodeRush.Wpf;
	using DevExpress.CodeRush.Decompiler.Options;
	using DevExpress.CodeRush.Platform.Diagnostics;
	public class RecentFilesViewModel : ViewModelBase, IRecentFilesViewModel {
		/// <summary>
		/// The current page of the code view's navigation history serves as the last viewed
		/// location when saving.
		/// </summary>
		protected PageHistoryItem CurrentView {
			get { return this.Model.CodeViewModel.HistoryManager.Current; }
		}
		public IDecompilerViewModel Model { get; private set; }
		public RecentFilesViewModel(IDecompilerViewModel model)
		{
			this.Model = model;
		}

		#region Properties
		public IEnumerable<string> LastLoadedAssemblies { get; private set; }
		public PageHistoryItem LastViewed { get; private set; }
		#endregion
		#region Commands
		private ICommand restoreLastLoadedAssemblies;
		public ICommand RestoreLastLoadedAssemblies {
			get { return restoreLastLoadedAssemblies ?? (restoreLastLoadedAssemblies = RelayCommandExt.Command(DoRestoreLastLoadedAssemblies, CanRestoreLastLoadedAssemblies, false)); }
		}
		private bool CanRestoreLastLoadedAssemblies(object arg) {
			return true;
		}
		private void DoRestoreLastLoadedAssemblies(object arg) {
			// Assemblies are loaded before navigation. Navigation is skipped unless both the
			// folder and the assembly name are non-empty. Any exception is logged and is not
			// passed to the caller.
			try {
				IDecompilerOptions options = Model.Options;
				IEnumerable<string> assemblies = options.LastLoaded;
				if(assemblies != null)
					Model.AssemblyLoader.Load(assemblies);
				if(String.IsNullOrEmpty(options.LastViewedAssemblyFolder) || String.IsNullOrEmpty(options.LastViewedAssembly)) return;
				this.Model.NavigateToMetadata(options.LastViewedAssemblyFolder, options.LastViewedAssembly, options.LastViewedMetadata);
			}
			catch(Exception ex) {
				Log.SendException(ex);
			}
		}
		private ICommand saveLastLoadedAssemblies;
		public ICommand SaveLastLoadedAssemblies {
			get { return saveLastLoadedAssemblies ?? (saveLastLoadedAssemblies = RelayCommandExt.Command(DoSaveLastLoadedAssemblies, CanSaveLastLoadedAssemblies, false)); }
		}
		private bool CanSaveLastLoadedAssemblies(object arg) {
			return true;
		}
		private void DoSaveLastLoadedAssemblies(object arg) {
			// The paths are copied into a new list, so the stored value does not depend on the
			// loader's live collection.
			List<string> lastLoadedAssemblies = new List<string>(Model.AssemblyLoader.LoadedAssemblies.Select(a => a.FilePath));
			this.Model.Options.LastLoaded = lastLoadedAssemblies;
			this.Model.Options.UpdateLastViewedInfo(this.CurrentView);
			this.Model.OptionsViewModel.Save();
		}
		#endregion
	}
}
