using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using DevExpress.CodeRush.Foundation.References;
using DevExpress.CodeRush.Foundation.References.ViewModels;
using DevExpress.Mvvm;

namespace DevExpress.CodeRush.References.UI.ViewModels {
	/// <summary>
	/// The sessions of the references window, one per search or per list of places handed to it; the active one is
	/// what the toolbar and the stepping act on. A search runs through the document manager and fills its session
	/// when the result comes (on the thread that made the view model, when it has a synchronization context).
	/// </summary>
	public class SessionsViewModel : ViewModelBase, ISessionsViewModel {
		readonly ObservableCollection<SessionViewModel> sessions = new ObservableCollection<SessionViewModel>();
		readonly SynchronizationContext context = SynchronizationContext.Current;
		SessionViewModel activeSession;
		SessionsOptions options;
		CancellationTokenSource search;
		int searchNumber;

		public SessionsViewModel(IDocumentManager manager) {
			Manager = manager;
		}
		public IDocumentManager Manager { get; }
		public IEnumerable<SessionViewModel> Sessions => sessions;
		public SessionsOptions Options {
			get { return options; }
			set { SetProperty(ref options, value, nameof(Options)); }
		}
		public SessionViewModel ActiveSession {
			get { return activeSession; }
			set {
				if (activeSession == value)
					return;
				activeSession = value;
				RaisePropertyChanged(nameof(ActiveSession));
				ActiveSessionChanged?.Invoke(this, EventArgs.Empty);
			}
		}
		public event EventHandler<SessionEventArgs> SessionStarted;
		public event EventHandler<SessionEventArgs> SessionReady;
		public event EventHandler<SessionEventArgs> SessionCancelled;
		public event EventHandler ActiveSessionChanged;
		public event EventHandler<LocationEventArgs> LocationNavigationRequested;

		void Post(Action action) {
			if (context == null)
				action();
			else
				context.Post(_ => action(), null);
		}
		SessionViewModel CreateSession(string name, ScopeFilter scopeFilter) {
			var session = new SessionViewModel(this, name, scopeFilter);
			session.Populated += (s, e) => SessionReady?.Invoke(this, new SessionEventArgs(session));
			session.Canceled += (s, e) => SessionCancelled?.Invoke(this, new SessionEventArgs(session));
			sessions.Add(session);
			ActiveSession = session;
			return session;
		}
		/// <summary>A new session, filled with the references of the symbol at the caret, named after it.</summary>
		public void StartNewReferencesSession() {
			Search(CreateSession("References " + (++searchNumber), null));
		}
		/// <summary>Searches again into the active session (a new one when there is none).</summary>
		public void RefreshActiveSession() {
			if (ActiveSession == null)
				StartNewReferencesSession();
			else
				Search(ActiveSession);
		}
		void Search(SessionViewModel session) {
			search?.Cancel();
			var source = search = new CancellationTokenSource();
			SessionStarted?.Invoke(this, new SessionEventArgs(session));
			if (Manager == null) {
				session.Start(Enumerable.Empty<ILocationInfo>());
				return;
			}
			Manager.SearchReferences(source.Token, result => Post(() => {
				if (source.IsCancellationRequested || !sessions.Contains(session))
					return;
				// The search is over: cancelling later leaves its session as it is.
				if (search == source)
					search = null;
				string identifier = result.Identifier.ValueText;
				if (!string.IsNullOrEmpty(identifier))
					session.Name = identifier;
				session.Start(result.Locations);
			}));
		}
		public void CancelActiveSession() {
			if (search == null)
				return;
			search.Cancel();
			search = null;
			ActiveSession?.Cancel();
		}
		/// <summary>A session of places another feature found.</summary>
		public void AddSession(string sessionName, IEnumerable<ILocationInfo> locations, ScopeFilter scopeFilter) {
			CreateSession(sessionName, scopeFilter).Start(locations);
		}
		public void RemoveSession(SessionViewModel session) {
			int index = sessions.IndexOf(session);
			if (index < 0)
				return;
			sessions.RemoveAt(index);
			if (ActiveSession == session)
				ActiveSession = sessions.Count == 0 ? null : sessions[Math.Min(index, sessions.Count - 1)];
		}
		public void Clear() {
			CancelActiveSession();
			sessions.Clear();
			ActiveSession = null;
		}
		public void NavigateToLocation(ILocationViewModel location) {
			LocationNavigationRequested?.Invoke(this, new LocationEventArgs(location));
		}
		public object SelectNextLocation() => ActiveSession?.SelectNextLocation();
		public object SelectPrevLocation() => ActiveSession?.SelectPrevLocation();
		public bool CanSelectNextLocation() => ActiveSession != null && ActiveSession.CanSelectNextLocation();
		public bool CanSelectPrevLocation() => ActiveSession != null && ActiveSession.CanSelectPrevLocation();
	}
}
