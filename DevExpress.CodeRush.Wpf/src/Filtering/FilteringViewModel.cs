using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using DevExpress.CodeRush.Wpf.Progress;
using DevExpress.Mvvm;

namespace DevExpress.CodeRush.Wpf.Filtering {
	/// <summary>What a filter run searches for.</summary>
	public interface IFilterCommandArgs {
		string Pattern { get; }
	}

	/// <summary>The background run of a filter: its arguments and the view model it fills.</summary>
	public interface IFilteringAsyncOperation<T> {
		IFilterCommandArgs Args { get; set; }
		IFilteringViewModel<T> Owner { get; set; }
	}

	/// <summary>A list of symbols filtered by a pattern in the background, with its progress.</summary>
	public interface IFilteringViewModel<T> : INotifyPropertyChanged {
		string Pattern { get; set; }
		IEnumerable<T> Symbols { get; }
		ICommand<IFilterCommandArgs> Filter { get; }
		AsyncCancellableOperationStatus Status { get; }
		AsyncProgressInfo ProgressInfo { get; set; }
		IProgressViewModel ProgressViewModel { get; }
		void WaitForFilteringFinished(int timeout = -1);
	}

	/// <summary>
	/// Filters symbols by a pattern: a change of the pattern runs the filter again (a run cancels the one before it), and
	/// the run's result becomes Symbols. By default a run calls UpdateFilteringResult on a background task.
	/// </summary>
	public abstract class FilteringViewModel<T> : ViewModelBase, IFilteringViewModel<T> {
		IFilteringAsyncOperation<T> operation;
		ICommand<IFilterCommandArgs> filter;
		IProgressViewModel progressViewModel;
		IEnumerable<T> symbols = new T[0];
		AsyncProgressInfo progressInfo;

		protected FilteringViewModel() {
			PropertyChanged += (s, e) => {
				if (e.PropertyName == nameof(Pattern))
					UpdateFilteringResult();
			};
		}
		protected abstract IStringMatcher CreateMatcher();
		protected virtual IFilteringAsyncOperation<T> CreateOperation() => new FilteringAsyncOperation { Owner = this };
		protected virtual IFilterCommandArgs CreateFilterCommandArgs() => new FilterCommandArgs { Pattern = Pattern };
		/// <summary>The single-task run: the symbols that match the run's arguments.</summary>
		protected abstract IEnumerable<T> UpdateFilteringResult(IFilteringAsyncOperation<T> operation, CancellationToken token);
		protected virtual IList<T> CreateEmptyFilteredList() => new List<T>();

		protected IFilteringAsyncOperation<T> Operation => operation ?? (operation = CreateOperation());
		protected virtual bool CanFilter(IFilterCommandArgs args) => args != null;
		protected virtual void DoFilter(IFilterCommandArgs args) {
			Operation.Args = args;
			(Operation as FilteringAsyncOperation)?.Execute();
		}
		/// <summary>Runs the filter again with the current settings (when it can run).</summary>
		public void UpdateFilteringResult() {
			Filter.TryExecute(CreateFilterCommandArgs());
		}

		public string Pattern {
			get { return GetProperty(() => Pattern); }
			set { SetProperty(() => Pattern, value); }
		}
		public IEnumerable<T> Symbols {
			get { return symbols; }
			set {
				symbols = value ?? new T[0];
				RaisePropertyChanged(nameof(Symbols));
			}
		}
		public ICommand<IFilterCommandArgs> Filter => filter ?? (filter = RelayCommandExt.Command<IFilterCommandArgs>(DoFilter, CanFilter, false));
		IAsyncCancellableOperation AsyncOperation => Operation as IAsyncCancellableOperation;
		public AsyncCancellableOperationStatus Status => AsyncOperation?.Status ?? AsyncCancellableOperationStatus.None;
		public AsyncProgressInfo ProgressInfo {
			get { return progressInfo; }
			set {
				progressInfo = value;
				RaisePropertyChanged(nameof(ProgressInfo));
			}
		}
		public IProgressViewModel ProgressViewModel => progressViewModel ?? (progressViewModel = new ProgressViewModel("Searching...", AsyncOperation));
		public void WaitForFilteringFinished(int timeout = -1) {
			AsyncOperation?.WaitForFinished(timeout);
		}

		public class FilterCommandArgs : IFilterCommandArgs {
			public string Pattern { get; set; }
		}
		class FilteringAsyncOperation : AsyncCancellableOperation<IEnumerable<T>>, IFilteringAsyncOperation<T> {
			public IFilterCommandArgs Args { get; set; }
			public IFilteringViewModel<T> Owner { get; set; }
			FilteringViewModel<T> Model => (FilteringViewModel<T>)Owner;
			protected override IEnumerable<T> Action(AsyncSession session) => Model.UpdateFilteringResult(this, session.Token);
			protected override void ProcessResult(IEnumerable<T> result) => Model.Symbols = result;
		}
	}
}
