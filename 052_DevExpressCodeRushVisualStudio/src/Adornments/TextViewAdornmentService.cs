/*
 * Collects decoration requests per document and replays them in batches on a timer, raising
 * DecorateTextDocumentAsync once for each document with pending spans. DoDecorateTextDocument adds
 * spans under a lock and restarts a 100 ms one-shot timer. timer_Elapsed takes the batch and wraps
 * each document's handlers in its adornment host's BeginUpdate and EndUpdate. The lookup methods
 * find adornment visualizers, holders and maps on a CRTextView.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.VisualStudio;
using DevExpress.CodeRush.VisualStudio.TextEditor;
using Microsoft.CodeAnalysis.Text;
using Timer = System.Timers.Timer;

namespace DevExpress.CodeRush.VisualStudio.Adornments {
	[Export(typeof(ITextViewAdornmentServices))]
	class TextViewAdornmentService : ITextViewAdornmentServices {
		Timer timer;
		ConcurrentDictionary<ITextDocument, ConcurrentBag<TextSpan>> docsToUpdate;
		readonly object docsToUpdateSync = new object();
		public event EventHandler<DecorateTextDocumentAsyncEventArgs> DecorateTextDocumentAsync;
		public TextViewAdornmentService() {
			// The interval is in milliseconds. With AutoReset off, the timer fires once per Start,
			// so it runs again only after the next decoration request.
			timer = new Timer(100);
			docsToUpdate = new ConcurrentDictionary<ITextDocument, ConcurrentBag<TextSpan>>();
			timer.Elapsed += timer_Elapsed;
			timer.AutoReset = false;
			timer.Start();
		}
		private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e) {
			try {
				// Swaps in a fresh dictionary so spans arriving during the pass go into the next
				// batch. The swap and the adds share a lock, so no span lands in the old bag after it.
				ConcurrentDictionary<ITextDocument, ConcurrentBag<TextSpan>> workingDocsToUpdate;
				lock (docsToUpdateSync) {
					workingDocsToUpdate = docsToUpdate;
					docsToUpdate = new ConcurrentDictionary<ITextDocument, ConcurrentBag<TextSpan>>();
				}
				foreach (var kvp in workingDocsToUpdate) {
					var textDocument = kvp.Key;
					// ConcurrentBag keeps no order and removes no duplicates, so handlers can see
					// spans in any order and the same span more than once.
					var eventArgs = new DecorateTextDocumentAsyncEventArgs(kvp.Value.ToList().AsReadOnly(), textDocument);
					var host = eventArgs.AdornmentHost;
					// Documents without an adornment host are dropped from the batch without
					// raising the event.
					if (host != null) {
						host.BeginUpdate();
						try {
							DecorateTextDocumentAsync?.Invoke(this, eventArgs);
						}
						catch (Exception ex) {
							Log.SendException(ex);
						}
						finally {
							host.EndUpdate();
						}
					}
				}
			}
			catch (Exception ex) {
				Log.SendException(ex);
			}
		}
		internal virtual void DoDecorateTextDocument(IReadOnlyList<TextSpan> spans, ITextDocument textDoc) {
			// Stopping before Start restarts the interval, so steady requests keep postponing the
			// pass: requests at 0, 50 and 120 ms lead to one pass at about 220 ms.
			timer.Stop();
			lock (docsToUpdateSync) {
				var updateSpans = docsToUpdate.GetOrAdd(textDoc, td => new ConcurrentBag<TextSpan>());
				foreach (TextSpan span in spans)
					updateSpans.Add(span);
			}
			timer.Start();
		}
		public IAdornmentVisualizer GetAdornmentsVisualizer(ITextView textView, string name) {
			// Views that are not CRTextView, or that have no view objects, give null; the same
			// holds for the three methods below.
			var cRTextView = textView as CRTextView;
			return cRTextView?.GetTextViewObjects()?.GetAdornmentsVisualizer(name); 
		}
		public IAdornmentsHolder GetAdornmentsHolder(ITextView textView, string name) {
			var cRTextView = textView as CRTextView;
			return cRTextView?.GetTextViewObjects()?.GetAdornmentsHolder(name);
		}
		public IEnumerable<TextViewAdornment> GetAllAdornments(ITextView textView) {
			var cRTextView = textView as CRTextView;
			return cRTextView?.GetTextViewObjects()?.GetAllAdornments();
		}
		public TextViewAdornmentMap GetAdornmentsMap(ITextView textView) {
			var cRTextView = textView as CRTextView;
			return cRTextView?.GetTextViewObjects()?.AdornmentMap;
		}
	}
}
