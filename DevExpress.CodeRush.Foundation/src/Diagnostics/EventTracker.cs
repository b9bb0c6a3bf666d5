using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.Platform.Diagnostics {
	/// <summary>Sends the engine's usage events (a package start, an action run) somewhere.</summary>
	public interface IEventTracker {
		string Name { get; }
		void Send(string eventAction);
	}

	public interface IEventTrackerProvider {
		IEventTracker CreateEventTracker();
	}

	/// <summary>A tracker that sends each non-empty event; a send that fails is logged.</summary>
	public abstract class BaseEventTracker : IEventTracker {
		public abstract string Name { get; }
		protected abstract void SendEvent(string eventAction);

		public void Send(string eventAction) {
			if (String.IsNullOrEmpty(eventAction))
				return;
			try {
				SendEvent(eventAction);
			}
			catch (Exception ex) {
				Log.SendException(String.Format("Event tracker {0} failed to send {1}.", Name, eventAction), ex);
			}
		}
	}

	/// <summary>Sends each event to the trackers of every provider registered.</summary>
	public class AggregateEventTracker : IEventTracker {
		readonly List<IEventTracker> trackers = new List<IEventTracker>();

		public string Name {
			get { return "AggregateEventTracker"; }
		}

		public void Register(IEventTrackerProvider[] providers) {
			foreach (IEventTrackerProvider provider in providers) {
				IEventTracker tracker = provider == null ? null : provider.CreateEventTracker();
				if (tracker != null)
					trackers.Add(tracker);
			}
		}

		public void Send(string eventAction) {
			foreach (IEventTracker tracker in trackers)
				tracker.Send(eventAction);
		}
	}

	/// <summary>The engine's tracker: events sent while none is registered go nowhere.</summary>
	public static class EventTracker {
		static IEventTracker tracker;

		public static void Register(IEventTracker eventTracker) {
			tracker = eventTracker;
		}
		public static void ClearTracker() {
			tracker = null;
		}
		/// <summary>Sends an event of the engine's windows (a tool window made, ...).</summary>
		public static void SendWindows(string eventAction) {
			Send("Windows_" + eventAction);
		}
		/// <summary>Sends an event of the engine's menus (a menu item chosen, ...).</summary>
		public static void SendMenus(string eventAction) {
			Send("Menus_" + eventAction);
		}
		public static void Send(string eventAction) {
			IEventTracker current = tracker;
			if (current != null)
				current.Send(eventAction);
		}
	}
}
