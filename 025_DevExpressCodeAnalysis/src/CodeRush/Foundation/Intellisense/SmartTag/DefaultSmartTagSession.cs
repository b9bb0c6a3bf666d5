using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.CodeRush.Platform.Diagnostics;

namespace DevExpress.CodeRush.Foundation.Intellisense.SmartTag {
	/// <summary>
	/// A session over a provider: started, it asks the provider for its actions in a context of its own, lists them as
	/// they come and raises Recalculated once the provider is done; its presenter is made on first use.
	/// </summary>
	public class DefaultSmartTagSession : ISmartTagSession {
		readonly ISmartTagPresenterProvider presenterProvider;
		CancellationTokenSource cancellationTokenSource;
		ISmartTagPresenter presenter;
		DefaultSmartTagSessionContext context;
		volatile bool collectingItems;

		public DefaultSmartTagSession(ISuggestedActionsProvider suggestedActionsProvider, ISmartTagPresenterProvider presenterProvider, ISessionProperties sessionProperties) {
			SuggestedActionsProvider = suggestedActionsProvider;
			this.presenterProvider = presenterProvider;
			Properties = sessionProperties ?? new DefaultSessionProperties();
		}
		public bool CollectingItems => collectingItems;
		public ISmartTagSessionContext Context => context;
		public bool Dismissing { get; private set; }
		public bool IsDismissed { get; private set; }
		public ISmartTagPresenter Presenter {
			get {
				if(presenter == null && presenterProvider != null && !IsDismissed)
					presenter = presenterProvider.GetSmartTagPresenter(this);
				return presenter;
			}
		}
		public ISessionProperties Properties { get; }
		public IEnumerable<ISuggestedAction> SuggestedActions => context?.SuggestedActions ?? Enumerable.Empty<ISuggestedAction>();
		public ISuggestedActionsProvider SuggestedActionsProvider { get; }
		public event EventHandler Dismissed;
		public event EventHandler Recalculated;
		public event EventHandler<FilterChangedEventArgs> FilterChanged;

		public void Start() {
			if(IsDismissed || SuggestedActionsProvider == null)
				return;
			cancellationTokenSource = new CancellationTokenSource();
			context = new DefaultSmartTagSessionContext(cancellationTokenSource.Token, this);
			collectingItems = true;
			Task task;
			try {
				task = SuggestedActionsProvider.GetActions(context);
			} catch(Exception ex) {
				Log.SendException(ex);
				task = null;
			}
			if(task == null) {
				CollectingFinished();
				return;
			}
			task.ContinueWith(t => {
				if(t.Exception != null)
					Log.SendException(t.Exception);
				CollectingFinished();
			}, TaskContinuationOptions.ExecuteSynchronously);
		}
		void CollectingFinished() {
			collectingItems = false;
			if(!IsDismissed)
				SignalRecalculated();
		}
		public void Dismiss() {
			if(IsDismissed || Dismissing)
				return;
			Dismissing = true;
			try {
				cancellationTokenSource?.Cancel();
				collectingItems = false;
				IsDismissed = true;
			} finally {
				Dismissing = false;
			}
			Dismissed?.Invoke(this, EventArgs.Empty);
		}
		public void SignalFilterChanged(FilterChangedEventArgs ea) {
			FilterChanged?.Invoke(this, ea);
		}
		public void SignalRecalculated() {
			Recalculated?.Invoke(this, EventArgs.Empty);
		}
		/// <summary>The provider's default action, whatever the filter.</summary>
		public ISuggestedAction GetDefaultAction(string filterText) {
			return SuggestedActionsProvider?.GetDefaultAction();
		}
	}
}
