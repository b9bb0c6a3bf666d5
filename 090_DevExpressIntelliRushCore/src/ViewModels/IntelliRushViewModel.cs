using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DevExpress.Mvvm;
using Microsoft.VisualStudio.Language.Intellisense;

namespace DevExpress.IntelliRush.Core {
	/// <summary>
	/// The root of the completion popup: one list view model per completion set of the session,
	/// the selected (active) one, the filter bar and the text typed so far. It is made on the UI
	/// thread, whose context it keeps for the entries' background lookups to report back on.
	/// </summary>
	public partial class IntelliRushViewModel : ViewModelBase, ISynchronizationContextProvider {
		ICompletionSession session;
		List<CompletionSetViewModel> completionSets = new List<CompletionSetViewModel>();
		CompletionSetViewModel selectedCompletionSet;
		FilterViewModel filterModel;
		string currentText;
		readonly SynchronizationContext synchronizationContext;
		public IntelliRushViewModel() {
			synchronizationContext = SynchronizationContext.Current ?? new SynchronizationContext();
			ServiceContainer.RegisterService(this);
		}
		SynchronizationContext ISynchronizationContextProvider.SynchronizationContext { get { return synchronizationContext; } }
		public IIntelliRushSessionContext Context { get { return ServiceContainer.GetService<IIntelliRushSessionContext>(); } }
		public void RegisterService(object service) {
			ServiceContainer.RegisterService(service);
		}
		/// <summary>
		/// Setting the session builds a list view model for each of its sets and selects the one
		/// the session has selected (else the first).
		/// </summary>
		public ICompletionSession Session {
			get { return session; }
			set {
				session = value;
				completionSets = new List<CompletionSetViewModel>();
				selectedCompletionSet = null;
				if(session != null) {
					foreach(CompletionSet set in session.CompletionSets)
						completionSets.Add(new CompletionSetViewModel(this, set));
					SelectedCompletionSet = completionSets.FirstOrDefault(x => x.CompletionSet == session.SelectedCompletionSet) ?? completionSets.FirstOrDefault();
				}
				FilterModel.UpdateAvailability();
				RaisePropertyChanged(() => Session);
				RaisePropertyChanged(() => CompletionSets);
			}
		}
		public IEnumerable<CompletionSetViewModel> CompletionSets { get { return completionSets; } }
		/// <summary>
		/// The selected list is the only active one; the session's selected set follows it.
		/// </summary>
		public CompletionSetViewModel SelectedCompletionSet {
			get { return selectedCompletionSet; }
			set {
				if(selectedCompletionSet == value)
					return;
				if(selectedCompletionSet != null)
					selectedCompletionSet.IsActive = false;
				selectedCompletionSet = value;
				if(selectedCompletionSet != null) {
					selectedCompletionSet.IsActive = true;
					if(session != null && session.SelectedCompletionSet != selectedCompletionSet.CompletionSet)
						session.SelectedCompletionSet = selectedCompletionSet.CompletionSet;
				}
				RaisePropertyChanged(() => SelectedCompletionSet);
			}
		}
		public FilterViewModel FilterModel {
			get {
				if(filterModel == null)
					filterModel = new FilterViewModel(this);
				return filterModel;
			}
		}
		public string CurrentText {
			get { return currentText; }
			private set { SetProperty(ref currentText, value, () => CurrentText); }
		}
		/// <summary>
		/// Copies the text typed in the editor for the session's applicable span.
		/// </summary>
		public void UpdateCurrentText() {
			if(Context != null && Context.Editor != null)
				CurrentText = Context.Editor.CurrentText;
		}
	}
}
