/*
 * Relays the IDE's window events (activated, closing, created and moved) as CodeRush events. On
 * Visual Studio 2010 or later it also keeps a stack of designer and code windows, ordered by last
 * creation or activation. When the window on top of that stack closes, the sink raises
 * WindowActivated for the window now on top, with the closed window as the one losing focus. Stop
 * removes both the relaying and the tracking handlers and empties the stack.
 */
using System;
using EnvDTE;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics.Events;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.ZenmeRix.Controls;
using System.Collections.Generic;

namespace DevExpress.CodeRush.Core {
	public static partial class EventNexus {
		partial class VSEventManager {
			class WindowEventSink : VSEventSink {
				WindowEvents m_WindowEvents;
				/// <summary>
				/// Stack of tracked windows with the most recent last. A window appears at most
				/// once because PushWindow removes it before adding it again.
				/// </summary>
				List<Window> m_OpenedWindows;

				public WindowEventSink()
					: base() {
					m_OpenedWindows = new List<Window>();
				}
				protected override string Name { get { return "Window"; } }
				/// <summary>
				/// Besides relaying the events, the sink keeps its window stack up to date from them.
				/// </summary>
				protected override void Start() {
					m_WindowEvents = CodeRush.ApplicationObject.Events.get_WindowEvents(null);
					m_WindowEvents.WindowActivated += ehWindowActivated;
					m_WindowEvents.WindowClosing += ehWindowClosing;
					m_WindowEvents.WindowCreated += ehWindowCreated;
					m_WindowEvents.WindowMoved += ehWindowMoved;
					m_WindowEvents.WindowActivated += ehTrackActivated;
					m_WindowEvents.WindowClosing += CloseWindow;
					m_WindowEvents.WindowCreated += CreateWindow;
				}
				protected override void Stop() {
					if (m_WindowEvents == null)
						return;
					m_WindowEvents.WindowActivated -= ehWindowActivated;
					m_WindowEvents.WindowClosing -= ehWindowClosing;
					m_WindowEvents.WindowCreated -= ehWindowCreated;
					m_WindowEvents.WindowMoved -= ehWindowMoved;
					m_WindowEvents.WindowActivated -= ehTrackActivated;
					m_WindowEvents.WindowClosing -= CloseWindow;
					m_WindowEvents.WindowCreated -= CreateWindow;
					m_WindowEvents = null;
					m_OpenedWindows.Clear();
				}
				/// <summary>
				/// Swaps to ActivateWindow's argument order, lost focus first; only the window
				/// gaining focus is used.
				/// </summary>
				void ehTrackActivated(Window gotFocus, Window lostFocus) {
					ActivateWindow(lostFocus, gotFocus);
				}

				Window PeekWindow() {
					if (m_OpenedWindows == null)
						return null;
					else if (m_OpenedWindows.Count == 0)
						return null;
					return m_OpenedWindows[m_OpenedWindows.Count - 1];
				}

				private void PushWindow(Window window) {
					if (window == null)
						return;
					if (m_OpenedWindows == null)
						return;
					// Removing first moves an already tracked window to the top instead of adding
					// a duplicate. For example, with stack A, B, C, pushing A gives B, C, A.
					if (m_OpenedWindows.Contains(window))
						m_OpenedWindows.Remove(window);
					m_OpenedWindows.Add(window);
				}

				private void RemoveWindow(Window window) {
					if (window == null)
						return;
					if (m_OpenedWindows == null)
						return;
					if (m_OpenedWindows.Contains(window))
						m_OpenedWindows.Remove(window);
				}

				private bool CanPushWindow(Window window) {
					if (window == null)
						return false;
					// Any other kind of window is never pushed.
					return (CodeRush.Windows.IsDesigner(window) || CodeRush.Windows.IsCodeWindow(window) || CodeRush.Windows.IsHTMLCodeWindow(window) || CodeRush.Windows.IsHTMLDesigner(window));
				}

				private void CreateWindow(Window window) {
					if (window == null)
						return;
					if (!CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2010))
						return;
					if (CanPushWindow(window))
						PushWindow(window);
				}

				private void ActivateWindow(Window lostFocus, Window gotFocus) {
					if (gotFocus == null)
						return;
					if (!CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2010))
						return;
					if (CanPushWindow(gotFocus))
						PushWindow(gotFocus);
				}

				private void CloseWindow(Window window) {
					if (window == null)
						return;
					if (!CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2010))
						return;

					// Closing a window below the top only removes it, and no event fires.
					Window cachedWindow = PeekWindow();
					if (!ReferenceEquals(cachedWindow, window)) {
						RemoveWindow(window);
						return;
					}
					RemoveWindow(window);
					// Example: with stack A, B and B on top, closing B leaves A, and
					// WindowActivated fires with A gaining focus and B losing it. If the stack
					// becomes empty, nothing fires.
					Window foundWindow = PeekWindow();
					if (foundWindow != null)
						FireHandler(EventKey.WindowActivated, foundWindow, window);
				}

				void ehWindowActivated(Window gotFocus, Window lostFocus) {
					FireHandler(EventKey.WindowActivated, gotFocus, lostFocus);
				}
				void ehWindowClosing(Window window) {
					FireHandler(EventKey.WindowClosing, window);
				}
				void ehWindowCreated(Window window) {
					FireHandler(EventKey.WindowCreated, window);
				}
				void ehWindowMoved(Window window, int top, int left, int width, int height) {
					FireHandler(EventKey.WindowMoved, window, left, top, width, height);
				}
			}
		}
	}
}
