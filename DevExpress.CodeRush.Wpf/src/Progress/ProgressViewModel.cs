using System.ComponentModel;

namespace DevExpress.CodeRush.Wpf.Progress {
	/// <summary>A progress bar's view model: its caption, whether it shows, and how far the operation has come.</summary>
	public interface IProgressViewModel : INotifyPropertyChanged {
		string Caption { get; }
		bool IsActive { get; }
		int Position { get; }
		int End { get; }
	}

	/// <summary>Shows the progress of an operation while it runs.</summary>
	public class ProgressViewModel : IProgressViewModel {
		readonly IAsyncCancellableOperation operation;

		public ProgressViewModel(string caption, IAsyncCancellableOperation operation) {
			Caption = caption;
			this.operation = operation;
			if (operation != null)
				operation.PropertyChanged += (s, e) => {
					PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Position)));
					PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(End)));
					PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsActive)));
				};
		}
		public event PropertyChangedEventHandler PropertyChanged;
		public string Caption { get; }
		public bool IsActive => operation != null && operation.Status == AsyncCancellableOperationStatus.Running;
		public int Position => operation?.ProgressInfo.Position ?? 0;
		public int End => operation?.ProgressInfo.End ?? 0;
	}
}
