using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using DevExpress.Mvvm;
using Microsoft.VisualStudio.Language.Intellisense;

namespace DevExpress.IntelliRush.Core {
	/// <summary>
	/// One completion list (tab) of the session. Its entries follow the list's selection status;
	/// keys move that selection, commit it or dismiss the session. Only the active list has a View.
	/// </summary>
	public class CompletionSetViewModel : ViewModelBase {
		const int PageSize = 10;
		bool isActive;
		bool canCommit;
		ICollectionView view;
		Dictionary<Completion, CompletionModel> completions;
		public CompletionSetViewModel(object parentViewModel, CompletionSet completionSet) {
			ParentViewModel = parentViewModel;
			CompletionSet = completionSet;
			completions = new Dictionary<Completion, CompletionModel>();
			foreach(Completion completion in completionSet.Completions)
				if(!completions.ContainsKey(completion))
					completions.Add(completion, new CompletionModel(this, completion, Context == null ? null : Context.Language));
			completionSet.SelectionStatusChanged += (s, e) => RaisePropertyChanged(() => SelectedItem);
		}
		public IIntelliRushSessionContext Context { get { return ServiceContainer.GetService<IIntelliRushSessionContext>(); } }
		public CompletionSet CompletionSet { get; private set; }
		public string DisplayName { get { return CompletionSet.DisplayName; } }
		public Dictionary<Completion, CompletionModel> Completions {
			get { return completions; }
			set {
				completions = value;
				view = null;
				RaisePropertyChanged(() => CompletionModels);
				RaisePropertyChanged(() => View);
			}
		}
		/// <summary>
		/// The entries in the list's own order.
		/// </summary>
		public IEnumerable<CompletionModel> CompletionModels {
			get {
				CompletionModel model;
				foreach(Completion completion in CompletionSet.Completions)
					if(completions.TryGetValue(completion, out model))
						yield return model;
			}
		}
		public bool IsActive {
			get { return isActive; }
			set {
				if(isActive == value)
					return;
				isActive = value;
				if(!isActive)
					view = null;
				RaisePropertyChanged(() => IsActive);
				RaisePropertyChanged(() => View);
			}
		}
		/// <summary>
		/// The entries of the chosen filter kind; null while the list is not active.
		/// </summary>
		public ICollectionView View {
			get {
				if(!IsActive)
					return null;
				if(view == null) {
					view = CollectionViewSource.GetDefaultView(CompletionModels.ToList());
					view.Filter = item => PassesFilter((CompletionModel)item);
				}
				return view;
			}
		}
		bool PassesFilter(CompletionModel model) {
			if(Context == null || Context.Filter == null || !Context.Filter.IsActive || Context.Filter.Value == CompletionType.All)
				return true;
			return model.CompletionType == Context.Filter.Value;
		}
		public CompletionModel SelectedItem {
			get {
				CompletionSelectionStatus status = CompletionSet.SelectionStatus;
				CompletionModel model;
				if(status == null || status.Completion == null || !completions.TryGetValue(status.Completion, out model))
					return null;
				return model;
			}
		}
		public bool CanCommit {
			get { return canCommit; }
			set { SetProperty(ref canCommit, value, () => CanCommit); }
		}
		bool IsSelectionFull { get { return CompletionSet.SelectionStatus != null && CompletionSet.SelectionStatus.IsSelected; } }
		void Select(CompletionModel model) {
			if(model == null)
				return;
			CompletionSet.SelectionStatus = new CompletionSelectionStatus(model.OriginalCompletion, true, true);
		}
		List<CompletionModel> VisibleModels {
			get {
				ICollectionView current = View;
				if(current == null)
					return CompletionModels.ToList();
				return current.Cast<CompletionModel>().ToList();
			}
		}
		/// <summary>
		/// Up and Down first only mark a highlighted entry as selected; the page keys always move,
		/// by ten entries, stopping at the ends. Home and End are taken only when the context
		/// handles them.
		/// </summary>
		public bool ExecuteNavigationCommand(IntelliRushKeyboardCommand command) {
			List<CompletionModel> items = VisibleModels;
			if(items.Count == 0)
				return false;
			CompletionModel selected = SelectedItem;
			int index = selected == null ? -1 : items.IndexOf(selected);
			switch(command) {
				case IntelliRushKeyboardCommand.Up:
				case IntelliRushKeyboardCommand.Down:
					if(selected != null && !IsSelectionFull) {
						Select(selected);
						return true;
					}
					int step = command == IntelliRushKeyboardCommand.Up ? -1 : 1;
					Select(items[Clamp(index < 0 ? 0 : index + step, items.Count)]);
					return true;
				case IntelliRushKeyboardCommand.PageUp:
					Select(items[Clamp(index - PageSize, items.Count)]);
					return true;
				case IntelliRushKeyboardCommand.PageDown:
					Select(items[Clamp(index + PageSize, items.Count)]);
					return true;
				case IntelliRushKeyboardCommand.Home:
					if(Context == null || !Context.HandleHomeEnd)
						return false;
					Select(items[0]);
					return true;
				case IntelliRushKeyboardCommand.End:
					if(Context == null || !Context.HandleHomeEnd)
						return false;
					Select(items[items.Count - 1]);
					return true;
			}
			return false;
		}
		static int Clamp(int index, int count) {
			if(index < 0)
				return 0;
			return index >= count ? count - 1 : index;
		}
		/// <summary>
		/// Escape dismisses the session. Commit commits the selected entry; it reports the key as
		/// handled unless the typed character must still reach the editor.
		/// </summary>
		public bool ExecuteKeyboardCommand(IntelliRushKeyboardCommand command, string typedString) {
			switch(command) {
				case IntelliRushKeyboardCommand.Escape:
				case IntelliRushKeyboardCommand.Cancel:
					if(Context.Intellisense.Session != null && !Context.Intellisense.Session.IsDismissed)
						Context.Intellisense.Session.Dismiss();
					return true;
				case IntelliRushKeyboardCommand.Commit:
					CompletionModel selected = SelectedItem;
					if(selected == null)
						return false;
					return Context.Intellisense.CommitCompletion(selected, typedString);
			}
			return ExecuteNavigationCommand(command);
		}
	}
}
