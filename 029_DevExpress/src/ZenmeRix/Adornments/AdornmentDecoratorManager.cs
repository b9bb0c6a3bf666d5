/*
 * Collects documents whose decorators need recomputing and processes them in first-in, first-out
 * order. Update queues a document, at most once while it is pending. It then either decorates at
 * once or, on Visual Studio versions before 2010, restarts a 200 ms timer. With the timer, a burst
 * of requests is handled in one pass on its tick. Each pass resets update state on the document
 * host and its views, gathers adornments from every decorator that is not valid, and hands the
 * combined set to the host. Every queue access takes a lock on the queue.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Win32;
using System;
using System.Collections.Generic;
using Timer = DevExpress.CodeRush.Win32.Timer;

namespace DevExpress.ZenmeRix.Adornments {
	public class AdornmentDecoratorManager {
		Queue<TextDocument> _Queue;
		Timer _AdornmentsUpdateTimer;
		bool _UpdatingIsAborted;
		public AdornmentDecoratorManager() {
			_Queue = new Queue<TextDocument>();
			_AdornmentsUpdateTimer = new Timer(200);
			// Stopped right away so no tick fires until UpdateAdornments starts it.
			_AdornmentsUpdateTimer.Stop();
			_AdornmentsUpdateTimer.Tick += ehAdornmentsUpdateTimerTick;
		}
		void ehAdornmentsUpdateTimerTick(object sender, EventArgs e) {
			try {
				// Stopping first makes each tick fire once; the next request starts the timer
				// again.
				_AdornmentsUpdateTimer.Stop();
				DecorateDocuments();
			} catch (Exception ex) {
				DevExpress.CodeRush.Diagnostics.Messages.Log.SendException(ex);
			}
		}
		TextDocument Peek() {
			lock (_Queue) {
				if (_Queue.Count == 0)
					return null;
				return _Queue.Peek();
			}
		}
		void Enqueue(TextDocument document) {
			lock (_Queue) {
				// A document already waiting is not added again, so repeated requests cost a
				// single pass.
				if (_Queue.Contains(document))
					return;
				_Queue.Enqueue(document);
			}
		}
		TextDocument Dequeue() {
			lock (_Queue) {
				if (_Queue.Count == 0)
					return null;
				return _Queue.Dequeue();
			}
		}
		AdornmentSet ApplyDecorators(TextDocument document) {
			DocumentAdornmentsHost host = document.GetAdornmentsHost();
			if (host == null)
				return null;
			AdornmentSet result = new AdornmentSet();
			foreach (AdornmentDecorator decorator in host.Decorators) {
				try {
					// On abort the remaining decorators are not visited and stay invalid for a
					// later pass.
					if (_UpdatingIsAborted)
						break;
					if (decorator.IsValid)
						continue;
					// Reading Adornments on an invalid decorator calls FillAdornments, which
					// recalculates the set and resets its owners.
					decorator.RemoveDecoratorAdornments();
					AdornmentSet adornments = decorator.Adornments;
					if (adornments != null)
						result.CombineWith(adornments);
				} catch (Exception ex) {
					DevExpress.CodeRush.Diagnostics.Messages.Log.SendException(ex);
				}
			}
			return result;
		}
		void SyncAdornments(TextDocument document, AdornmentSet adornments) {
			DocumentAdornmentsHost host = document.GetAdornmentsHost();
			if (host == null)
				return;
			host.SetAdornments(adornments);
		}
		void UpdateAdornments() {
			if (DevExpress.CodeRush.Core.CodeRush.VSSettings.VersionLessThan(VisualStudioVersion.VS2010)) {
				// Stop then Start restarts the countdown, so each new request delays the pass by
				// another 200 ms.
				if (_AdornmentsUpdateTimer.Enabled)
					_AdornmentsUpdateTimer.Stop();
				_AdornmentsUpdateTimer.Start();
			} else
				DecorateDocuments();
		}
		void ResetUpdate(TextDocument document) {
			if (document == null)
				return;
			DocumentAdornmentsHost host = document.GetAdornmentsHost();
			if (host == null)
				return;
			// Host and view update state is reset before any decorator runs for this document.
			host.ResetUpdate();
			TextView[] textViews = document.GetTextViews(false);
			if (textViews == null || textViews.Length == 0)
				return;
			foreach (TextView textView in textViews)
				if (textView != null) {
					AdornmentsHost viewHost = textView.GetAdornmentsHost();
					if (viewHost != null)
						viewHost.ResetUpdate();
				}
		}
		/// <summary>
		/// A document is peeked and dequeued only after its adornments are synced or its decoration
		/// throws. An abort leaves it at the head for the next pass.
		/// </summary>
		void DecorateDocuments() {
			while (true) {
				TextDocument document = Peek();
				if (document == null)
					break;
				ResetUpdate(document);
				try {
					AdornmentSet adornments = ApplyDecorators(document);
					if (_UpdatingIsAborted)
						break;
					SyncAdornments(document, adornments);
					Dequeue();
				} catch (Exception ex) {
					DevExpress.CodeRush.Diagnostics.Messages.Log.SendException(ex);
					// Removing the document even on failure keeps the loop from peeking the same
					// throwing document forever.
					Dequeue();
				}
			}
		}
		public void Update(AdornmentDecorator decorator) {
			// Requests from a decorator with no host or document are dropped silently.
			if (decorator == null || decorator.Host == null)
				return;
			TextDocument document = decorator.Host.Document;
			if (document == null)
				return;
			Enqueue(document);
			UpdateAdornments();
		}
		public void Update(IEnumerable<TextDocument> documents) {
			if (documents == null)
				return;
			foreach (TextDocument document in documents)
				Enqueue(document);
			UpdateAdornments();
		}
		public void Close() {
			lock (_Queue) {
				// Checks the timer's disposal state first; nulling it afterwards makes a repeated
				// Close skip this block.
				if (_AdornmentsUpdateTimer != null && !_AdornmentsUpdateTimer.IsDisposed && !_AdornmentsUpdateTimer.IsDisposing) {
					_AdornmentsUpdateTimer.Stop();
					_AdornmentsUpdateTimer.Tick -= ehAdornmentsUpdateTimerTick;
					_AdornmentsUpdateTimer.Dispose();
					_AdornmentsUpdateTimer = null;
				}
				_Queue.Clear();
			}
		}
		internal bool UpdatingIsAborted { get { return _UpdatingIsAborted; } }
	}
}
