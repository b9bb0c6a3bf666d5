/*
 * Routes editor, document, designer and IDE notifications to handlers that are registered per
 * event key. All state lives in static arrays that Start sizes and Stop clears. CodeRushEventKey
 * values index the handler slots directly, and EventKey values are shifted past them by
 * _CodeRushEventKeyCount. Each fire first asks the loader engine once to demand the event
 * (TriggerDemand), then snapshots that slot's handlers and runs each one through ExecuteHandler,
 * which can time and profile the call. Registering and firing do nothing before Start, and they
 * stay quiet while Lock calls outnumber Unlock calls.
 */
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Events;
using DevExpress.CodeRush.StructuralParser;
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;
using EnvDTE;
namespace DevExpress.CodeRush.Core {
	public static partial class EventNexus {
		/// <summary>
		/// Set by Start and cleared by Stop.
		/// </summary>
		static DTE g_DTE;
		static bool g_Started;
		/// <summary>
		/// One list per event index, and a null slot means no handlers, which HandlerAssigned
		/// relies on. Indices below _CodeRushEventKeyCount hold CodeRushEventKey values, and the
		/// rest hold EventKey values shifted by that count. For example, with 120 CodeRushEventKey
		/// names, EventKey value 5 lives at index 125.
		/// </summary>
		static ArrayList[] _Handlers;
		/// <summary>
		/// Per-index warning threshold in milliseconds, where -1 means the event is not timed.
		/// </summary>
		static int[] _EventTiming;
		/// <summary>
		/// Per-index flag that is -1 until the loader engine has been asked to demand that event
		/// and 1 afterwards.
		/// </summary>
		static int[] _DemandTriggered;
		static int _EventKeyCount;
		static int _CodeRushEventKeyCount;
		static int _TotalEventCount;
		static VSEventManager g_VSEventManager;
		/// <summary>
		/// Nesting counter, and any positive value suppresses firing and demand triggering.
		/// </summary>
		static int _LockCount;
		static bool _TextChangedFiring;
		static bool g_LogVsCommands;
		/// <summary>
		/// Keeps SolutionOpened from firing twice in a row, and SolutionAfterClosing resets it.
		/// </summary>
		static bool _SolutionOpened;
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal static void OnVSThemeChanged() { FireHandler(CodeRushEventKey.VSThemeChanged, EventArgs.Empty); }
		
		public static event SimpleEventHandler VSThemeChanged {
			add { AddHandler(CodeRushEventKey.VSThemeChanged, value); }
			remove { RemoveHandler(CodeRushEventKey.VSThemeChanged, value); }
		}
		/// <summary>
		/// Does nothing before Start, because the manager only exists after it.
		/// </summary>
		static void EnsureVSEventGroup(VSEventGroup group) {
			if (g_Started) {
				g_VSEventManager.EnsureEventGroup(group);
			}
		}
		/// <summary>
		/// A null name throws and an empty string is ignored. Any other value is parsed
		/// case-insensitively as a VSEventGroup name, so an unknown name makes Enum.Parse throw
		/// ArgumentException.
		/// </summary>
		public static void EnsureVSEventGroup(string eventGroup) {
			if (eventGroup == null)
				throw new NullReferenceException("eventGroup");
			if (eventGroup == String.Empty) return;
			VSEventGroup group = (VSEventGroup)Enum.Parse(typeof(VSEventGroup), eventGroup, true);
			EnsureVSEventGroup(group);
		}
		/// <summary>
		/// Does nothing before Start or after Stop, when the manager is null.
		/// </summary>
		internal static void FireSolutionOpened() {
			if (g_VSEventManager == null) return;
			g_VSEventManager.FireSolutionOpened();
		}
		/// <summary>
		/// The paint and clip-region keys cast the delegate to its known type and call it directly
		/// with args[0] as the single argument, which skips DynamicInvoke's late-bound dispatch.
		/// Every other key goes through DynamicInvoke with the whole argument array.
		/// </summary>
		static void InvokeHandler(int key, Delegate method, object[] args) {
			switch ((CodeRushEventKey)key) {
				case CodeRushEventKey.EditorPaintLanguageElement:
				case CodeRushEventKey.EditorPaintString:
				case CodeRushEventKey.EditorPaintComment:
				case CodeRushEventKey.EditorPaintXmlDocComment:
					((EditorPaintLanguageElementEventHandler)method)((EditorPaintLanguageElementEventArgs)args[0]);
					break;
				case CodeRushEventKey.EditorValidateLanguageElementClipRegion:
					((EditorValidateLanguageElementClipRegionEventHandler)method)((EditorValidateLanguageElementClipRegionEventArgs)args[0]);
					break;
				case CodeRushEventKey.EditorValidateClipRegion:
					((EditorValidateClipRegionEventHandler)method)((EditorValidateClipRegionEventArgs)args[0]);
					break;
				case CodeRushEventKey.EditorPaintForeground:
				case CodeRushEventKey.EditorPaintBackground:
					((EditorPaintEventHandler)method)((EditorPaintEventArgs)args[0]);
					break;
				default:
					// DynamicInvoke wraps anything the handler throws in a
					// TargetInvocationException, which is why the catch in FireHandler unwraps
					// InnerException. A null array is treated as no arguments.
					method.DynamicInvoke(args);
					break;
			}
		}
		/// <summary>
		/// A profiling task is opened only when the profiler asks for this key. It is ended even if
		/// the handler throws.
		/// </summary>
		static void InvokeHandlerAndProfile(int key, Delegate method, params object[] args) {
			// The task label comes from GetMethodName, for example "Event handler:
			// Painter.OnPaint".
			IProfilingTask task = CodeRush.Profiling.NeedProfileEvent((CodeRushEventKey)key) ? CodeRush.Profiling.Task("Event handler: " + EventNexus.GetMethodName(method)) : null;
			try {
				InvokeHandler(key, method, args);
			} finally {
				if (task != null) CodeRush.Profiling.EndTask(task);
			}
		}
		/// <summary>
		/// Timing uses wall-clock DateTime.Now and applies only when SetEventTimingInterval gave
		/// the key a threshold. With an interval of 50 and a handler that takes 80 ms, a warning is
		/// logged. If the handler throws, the exception passes the measurement and no warning is
		/// written.
		/// </summary>
		static void ExecuteHandler(int key, Delegate method, params object[] args) {
			if (!IsEventTimed(key)) {
				InvokeHandlerAndProfile(key, method, args);
				return;
			}
			DateTime start = DateTime.Now;
			InvokeHandlerAndProfile(key, method, args);
			TimeSpan elapsed = DateTime.Now - start;
			if (elapsed.TotalMilliseconds > GetEventTimingInterval(key))
				Log.SendWarning("{0} took {1} to fire this handler: {2}", key, elapsed, GetMethodName(method));
		}
		/// <summary>
		/// Builds "PlugInName.MethodName" for log and profiler labels. For example, OnPaint on a
		/// component sited as "Painter" gives "Painter.OnPaint". A handler with no target yields
		/// just the method name.
		/// </summary>
		static string GetMethodName(Delegate handler) {
			string result = String.Empty;
			if (handler == null) return result;
			MethodInfo method = handler.Method;
			if (method != null)
				result = method.Name;
			string pluginName = GetPlugInName(handler);
			if (!String.IsNullOrEmpty(pluginName)) {
				if (!String.IsNullOrEmpty(result))
					result = pluginName + "." + result;
				else
					result = pluginName;
			}
			return result;
		}
		/// <summary>
		/// A sited component reports its site name, and any other target reports its type's full
		/// name. Static handlers have no target and give an empty string.
		/// </summary>
		static string GetPlugInName(Delegate handler) {
			object target = handler.Target;
			if (target == null)
				return "";
			IComponent component = target as IComponent;
			if (component != null && component.Site != null)
				return component.Site.Name;
			return target.GetType().FullName;
		}
		/// <summary>
		/// EventKey handlers are stored after all CodeRushEventKey slots. The loader engine is told
		/// about the registration by key name, and also by VS event group in the overloads that
		/// take one.
		/// </summary>
		internal static void AddHandler(EventKey key, Delegate handler) {
			AddHandler((int)key + _CodeRushEventKeyCount, handler);
			if (CodeRush.LoaderEngine != null)
				CodeRush.LoaderEngine.RegisterEvent(key.ToString());
		}
		internal static void AddHandler(EventKey key, VSEventGroup eventGroup, Delegate handler) {
			AddHandler((int)key + _CodeRushEventKeyCount, handler);
			if (CodeRush.LoaderEngine != null)
				CodeRush.LoaderEngine.RegisterEvent(key.ToString(), eventGroup.ToString());
		}
		internal static void AddHandler(CodeRushEventKey key, Delegate handler) {
			AddHandler((int)key, handler);
			if (CodeRush.LoaderEngine != null)
				CodeRush.LoaderEngine.RegisterEvent(key.ToString());
		}
		internal static void AddHandler(CodeRushEventKey key, VSEventGroup eventGroup, Delegate handler) {
			AddHandler((int)key, handler);
			if (CodeRush.LoaderEngine != null)
				CodeRush.LoaderEngine.RegisterEvent(key.ToString(), eventGroup.ToString());
		}
		/// <summary>
		/// Registrations made before Start are silently dropped. Duplicates are kept, so a delegate
		/// added twice runs twice, and each RemoveHandler call removes one copy.
		/// </summary>
		static void AddHandler(int key, Delegate handler) {
			if (!g_Started || _Handlers == null) return;
			ArrayList contenders = _Handlers[key];
			if (contenders == null) {
				contenders = new ArrayList();
				_Handlers[key] = contenders;
			}
			contenders.Add(handler);
		}
		/// <summary>
		/// The parameterless overloads pass a null argument array.
		/// </summary>
		internal static void FireHandler(EventKey key) { TriggerDemand(key); FireHandler((int)key + _CodeRushEventKeyCount, null); }
		internal static void FireHandler(CodeRushEventKey key) { TriggerDemand(key); FireHandler((int)key, null); }
		static void FireHandler(int key) { FireHandler(key, (object[])null); }
		/// <summary>
		/// The lock check comes before the flag update, so a SolutionOpened fired while locked does
		/// not mark the solution as open. A second SolutionOpened before SolutionAfterClosing is
		/// dropped.
		/// </summary>
		internal static void FireHandler(EventKey key, params object[] args) {
			if (_LockCount > 0) return;
			if (key == EventKey.SolutionOpened) {
				if (_SolutionOpened) return;
				_SolutionOpened = true;
			} else if (key == EventKey.SolutionAfterClosing)
				_SolutionOpened = false;
			TriggerDemand(key);
			FireHandler((int)key + _CodeRushEventKeyCount, args);
		}
		internal static void FireHandler(CodeRushEventKey key, params object[] args) { TriggerDemand(key); FireHandler((int)key, args); }
		static void FireHandler(int key, params object[] args) { FireHandler(key, null, -1, args); }
		/// <summary>
		/// Returns true only when cancelProperty is given and reads true after some handler has
		/// run. Otherwise it returns false, including when nothing is started, the count is locked
		/// or no handlers exist.
		/// </summary>
		static bool FireHandler(int key, PropertyInfo cancelProperty, int cancelArgIndex, params object[] args) {
			if (!g_Started) return false;
			if (_LockCount > 0) return false;
			if (_Handlers == null) return false;
			ArrayList handlers = _Handlers[key];
			if (handlers == null) return false;
			// Firing iterates over a copy, so handlers may add or remove handlers for this key
			// without disturbing the loop.
			object[] methods = handlers.ToArray();
			foreach (Delegate method in methods) {
				try {
					ExecuteHandler(key, method, args);
					// The flag is read after each handler, so the handler that sets it is the last
					// one to run, and the later ones are skipped.
					if (cancelProperty != null && (bool)cancelProperty.GetValue(args[cancelArgIndex], null))
						return true;
				} catch (Exception e) { Log.SendException(string.Format("Problem firing event: {0} ({1})", GetMethodName(method), key), e.InnerException ?? e); }
			}
			return false;
		}
		internal static bool FireHandler(EventKey key, int cancelArgIndex, string cancelPropertyName, params object[] args) { TriggerDemand(key); return FireHandler((int)key + _CodeRushEventKeyCount, cancelArgIndex, cancelPropertyName, args); }
		internal static bool FireHandler(CodeRushEventKey key, int cancelArgIndex, string cancelPropertyName, params object[] args) { TriggerDemand(key); return FireHandler((int)key, cancelArgIndex, cancelPropertyName, args); }
		/// <summary>
		/// Checks that the index is in range and that the argument has a readable bool property
		/// with that name. Any failure, including a null argument at that index, is caught, logged
		/// and returns false without running a handler. For example, OnEditorCharacterTyping passes
		/// index 0 and "Cancel".
		/// </summary>
		static bool FireHandler(int key, int cancelArgIndex, string cancelPropertyName, params object[] args) {
			if (!g_Started) return false;
			if (_LockCount > 0) return false;
			try {
				if (args == null)
					throw new ArgumentNullException("args");
				if (cancelArgIndex < 0 || cancelArgIndex >= args.Length)
					throw new ArgumentOutOfRangeException("cancelArgIndex", cancelArgIndex, "cancelArgIndex is out of range.");
				PropertyInfo cancelProperty = args[cancelArgIndex].GetType().GetProperty(cancelPropertyName);
				if (cancelProperty == null)
					throw new ArgumentException(String.Format("The argument represented by cancelArgIndex ({0}) doesn't support a property called '{1}'", cancelArgIndex, cancelPropertyName));
				if (cancelProperty.PropertyType != typeof(bool))
					throw new ArgumentException(String.Format("The property, '{0}', is not of type System.Boolean.", cancelPropertyName));
				if (!cancelProperty.CanRead)
					throw new ArgumentException(String.Format("The property, '{0}', can not be read.", cancelPropertyName));
				return FireHandler(key, cancelProperty, cancelArgIndex, args);
			} catch (Exception e) {
				Log.SendException(e);
				return false;
			}
		}
		/// <summary>
		/// Marks the key as triggered even when no loader engine was present, so the demand is
		/// attempted at most once per Start.
		/// </summary>
		static void TriggerDemand(EventKey key) {
			if (_LockCount > 0) return;
			if (_DemandTriggered == null || _DemandTriggered[(int)key + _CodeRushEventKeyCount] != -1) return;
			TriggerDemand(key.ToString());
			_DemandTriggered[(int)key + _CodeRushEventKeyCount] = 1;
		}
		/// <summary>
		/// Unlike the EventKey version, this one marks the key only when the loader engine accepted
		/// the demand, so later fires try again while no engine exists.
		/// </summary>
		static void TriggerDemand(CodeRushEventKey key) {
			if (_LockCount > 0) return;
			if (_DemandTriggered == null || _DemandTriggered[(int)key] != -1) return;
			if (TriggerDemand(key.ToString()))
				_DemandTriggered[(int)key] = 1;
		}
		/// <summary>
		/// Returns true only when a loader engine exists and was asked to demand the named event.
		/// </summary>
		static bool TriggerDemand(string name) {
			if (_LockCount > 0) return false;
			if (CodeRush.LoaderEngine != null) {
				CodeRush.LoaderEngine.DemandEvent(name);
				return true;
			}
			return false;
		}
		/// <summary>
		/// Asking also triggers a demand for the event, as firing does. The answer depends on
		/// RemoveHandler nulling slots that become empty.
		/// </summary>
		internal static bool HandlerAssigned(EventKey key) { TriggerDemand(key); return HandlerAssigned((int)key + _CodeRushEventKeyCount); }
		internal static bool HandlerAssigned(CodeRushEventKey key) { TriggerDemand(key); return HandlerAssigned((int)key); }
		static bool HandlerAssigned(int key) {
			if (!g_Started) return false;
			if (_Handlers == null) return false;
			return _Handlers[key] != null;
		}
		internal static void RemoveHandler(EventKey key, Delegate handler) { RemoveHandler((int)key + _CodeRushEventKeyCount, handler); }
		internal static void RemoveHandler(CodeRushEventKey key, Delegate handler) { RemoveHandler((int)key, handler); }
		/// <summary>
		/// Scans backward and removes only the last matching entry. Delegate equality is by target
		/// and method, so an equal but distinct delegate instance also matches. An emptied list
		/// resets its slot to null.
		/// </summary>
		static void RemoveHandler(int key, Delegate handler) {
			if (!g_Started) return;
			if (_Handlers == null) return;
			ArrayList contenders = _Handlers[key];
			if (contenders != null) {
				for (int i = contenders.Count - 1; i >= 0; i--) {
					if ((Delegate)contenders[i] == handler) {
						contenders.RemoveAt(i);
						if (contenders.Count == 0) {
							_Handlers[key] = null;
							return;
						}
						break;
					}
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void Lock() { _LockCount++; }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void Unlock() { _LockCount--; }
		[MethodImpl(MethodImplOptions.Synchronized)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void Start(DTE applicationObject) {
			if (applicationObject == null) throw new ArgumentNullException("applicationObject");
			if (g_Started) throw new InvalidOperationException("Cannot start EventNexus because it is already started.");
			g_DTE = applicationObject;
			string[] keys = Enum.GetNames(typeof(EventKey));
			_EventKeyCount = keys.Length;
			string[] crushKeys = Enum.GetNames(typeof(CodeRushEventKey));
			_CodeRushEventKeyCount = crushKeys.Length;
			_TotalEventCount = _EventKeyCount + _CodeRushEventKeyCount;
			_Handlers = new ArrayList[_TotalEventCount];
			_EventTiming = new int[_TotalEventCount];
			_DemandTriggered = new int[_TotalEventCount];
			for (int i = 0; i < _TotalEventCount; i++) {
				_EventTiming[i] = -1;
				_DemandTriggered[i] = -1;
			}
			g_VSEventManager = new VSEventManager();
			g_Started = true;
			Log.SendMsg("EventNexus started.");
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void Stop() {
			if (!g_Started) throw new InvalidOperationException("Cannot stop EventNexus because it is already stopped.");
			g_VSEventManager.DisableAll();
			g_VSEventManager = null;
			_Handlers = null;
			_EventTiming = null;
			_DemandTriggered = null;
			g_DTE = null;
			g_Started = false;
			Log.SendMsg("EventNexus stopped.");
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void RemoveHandlers(object target) {
			if (!g_Started) return;
			if (_Handlers == null) return;
			for (int k = 0; k < _Handlers.Length; k++) {
				ArrayList contenders = _Handlers[k];
				if (contenders != null) {
					for (int i = contenders.Count - 1; i >= 0; i--) {
						if (((Delegate)contenders[i]).Target == target)
							contenders.RemoveAt(i);
					}
					if (contenders.Count == 0)
						_Handlers[k] = null;
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void RemoveHandlers(Hashtable handlers) {
			if (!g_Started) return;
			if (_Handlers == null || handlers == null) return;
			for (int k = 0; k < _Handlers.Length; k++) {
				ArrayList contenders = _Handlers[k];
				if (contenders != null) {
					for (int i = contenders.Count - 1; i >= 0; i--) {
						object item = contenders[i];
						if (item != null && handlers.ContainsKey(item))
							contenders.RemoveAt(i);
					}
					if (contenders.Count == 0)
						_Handlers[k] = null;
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool IsEventTimed(int key) {
			if (_EventTiming == null) return false;
			return _EventTiming[key] != -1;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static int GetEventTimingInterval(int key) {
			if (_EventTiming == null) return -1;
			return _EventTiming[key];
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void SetEventTimingInterval(int key, int interval) {
			if (_EventTiming == null) return;
			_EventTiming[key] = interval;
		}
		public static bool IsLocked { get { return _LockCount > 0; } }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static bool IsStarted { get { return g_Started; } }
		public static bool TextChangedFiring { get { return _TextChangedFiring; } }
		public static bool LogVsCommands { get { return g_LogVsCommands; } set { g_LogVsCommands = value; } }
		internal static void OnCaretMoved(CaretMovedEventArgs ea) { FireHandler(CodeRushEventKey.CaretMoved, ea); }
		internal static void OnDocumentTextSet(DocumentSetTextEventArgs ea) { FireHandler(CodeRushEventKey.DocumentSetText, ea); }
		internal static void OnSelectionChanged(SelectionChangedEventArgs ea) { FireHandler(CodeRushEventKey.SelectionChanged, ea); }
		internal static void OnClipboardChanged(ClipboardChangedEventArgs ea) { FireHandler(CodeRushEventKey.ClipboardChanged, ea); }
		internal static void OnCreateTile(CreateTileEventArgs e) {
			FireHandler(CodeRushEventKey.CreateTile, e);
		}
		internal static void OnDesignerActivated(Window aWindow, IDesignerHost aDesignerHost) { FireHandler(CodeRushEventKey.DesignerActivated, aWindow, aDesignerHost); }
		internal static void OnDesignerClosing(Window aWindow, IDesignerHost aDesignerHost) { FireHandler(CodeRushEventKey.DesignerClosing, aWindow, aDesignerHost); }
		internal static void OnDesignerCreated(Window aWindow, IDesignerHost aDesignerHost) { FireHandler(CodeRushEventKey.DesignerCreated, aWindow, aDesignerHost); }
		internal static void OnDesignerDeactivated(Window aWindow, IDesignerHost aDesignerHost) { FireHandler(CodeRushEventKey.DesignerDeactivated, aWindow, aDesignerHost); }
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static void OnDocumentActivated(Document document) {
			if (document == null) return;
			DocumentEventArgs doc_ea = document != null ? new DocumentEventArgs(document) : null;
			TextDocumentEventArgs textDoc_ea = null;
			bool isTextDocument = document is TextDocument;
			if (isTextDocument)
				textDoc_ea = new TextDocumentEventArgs((TextDocument)document);
			FireHandler(CodeRushEventKey.InternalDocumentActivated, doc_ea);
			if (isTextDocument) FireHandler(CodeRushEventKey.InternalTextDocumentActivated, textDoc_ea);
			FireHandler(CodeRushEventKey.DocumentActivated, doc_ea);
			if (isTextDocument) {
				FireHandler(CodeRushEventKey.TextDocumentActivated, textDoc_ea);
			}
		}
		/// <summary>
		/// Same order as activation: InternalDocumentDeactivated, InternalTextDocumentDeactivated,
		/// DocumentDeactivated, then TextDocumentDeactivated.
		/// </summary>
		internal static void OnDocumentDeactivated(Document document) {
			if (document == null) return;
			DocumentEventArgs doc_ea = document != null ? new DocumentEventArgs(document) : null;
			TextDocumentEventArgs textDoc_ea = null;
			bool isTextDocument = document is TextDocument;
			if (isTextDocument)
				textDoc_ea = new TextDocumentEventArgs((TextDocument)document);
			FireHandler(CodeRushEventKey.InternalDocumentDeactivated, doc_ea);
			if (isTextDocument) FireHandler(CodeRushEventKey.InternalTextDocumentDeactivated, textDoc_ea);
			FireHandler(CodeRushEventKey.DocumentDeactivated, doc_ea);
			if (isTextDocument) FireHandler(CodeRushEventKey.TextDocumentDeactivated, textDoc_ea);
		}
		internal static void OnDocumentClosing(Document document) { FireHandler(CodeRushEventKey.DocumentClosing, new DocumentEventArgs(document)); }
		internal static void OnDocumentOpened(Document document) { FireHandler(CodeRushEventKey.DocumentOpened, new DocumentEventArgs(document)); }
		internal static void OnDocumentOpening(string fileName, bool readOnly) { FireHandler(CodeRushEventKey.DocumentOpening, new DocumentOpeningEventArgs(fileName, readOnly)); }
		internal static void OnDocumentSaved(Document document) {
			DocumentEventArgs args = new DocumentEventArgs(document);
			// Records whether the save happened inside a multi-file compound action, so handlers
			// can tell such saves apart.
			args.SavedByCompoundAction = DevExpress.ZenmeRix.TextBuffers.MultiFileCompoundAction.DocumentSavedByCompoundAction;
			FireHandler(CodeRushEventKey.DocumentSaved, args);
		}
		internal static void OnDocumentRenamed(Document document, string oldName, string newName) { FireHandler(CodeRushEventKey.DocumentRenamed, new DocumentRenamedEventArgs(document, oldName, newName)); }
		/// <summary>
		/// The idle timer is paused while handlers run and resumed in finally, even if firing
		/// throws. Returns true when a handler set Cancel on the arguments.
		/// </summary>
		public static bool OnEditorCharacterTyping(EditorCharacterTypingEventArgs ea) {
			CodeRush.EditorIdleMonitor.DisableIdleTimer();
			try {
				return FireHandler(CodeRushEventKey.EditorCharacterTyping, 0 /*EditorCharacterTypingEventArgs*/, "Cancel", ea);
			} finally { CodeRush.EditorIdleMonitor.ResumeIdleTimer(); }
		}
		public static void OnEditorCharacterTyped(EditorCharacterTypedEventArgs ea) {
			CodeRush.EditorIdleMonitor.DisableIdleTimer();
			try {
				FireHandler(CodeRushEventKey.EditorCharacterTyped, ea);
			} finally { CodeRush.EditorIdleMonitor.ResumeIdleTimer(); }
		}
		internal static void OnInternalEditorFontChanged(EventArgs e) { FireHandler(CodeRushEventKey.InternalEditorFontChanged, e); }
		internal static void OnEditorFontChanged(EventArgs e) {
			FireHandler(CodeRushEventKey.EditorFontChanged, e);
		}
		internal static void OnEditorIdle(EditorIdleEventArgs ea) { FireHandler(CodeRushEventKey.EditorIdle, ea); }
		internal static void OnEditorMouseDoubleClick(EditorMouseEventArgs ea) {
			CodeRush.EditorIdleMonitor.DisableIdleTimer();
			try {
				FireHandler(CodeRushEventKey.EditorMouseDoubleClick, 0 /*EditorMouseEventArgs*/, "Cancel", ea);
			} finally { CodeRush.EditorIdleMonitor.ResumeIdleTimer(); }
		}
		internal static void OnEditorMouseEnter(EditorEventArgs ea) { FireHandler(CodeRushEventKey.EditorMouseEnter, ea); }
		internal static void OnEditorMouseLeave(EditorEventArgs ea) { FireHandler(CodeRushEventKey.EditorMouseLeave, ea); }
		internal static void OnEditorSizeChanged(EditorEventArgs ea) { FireHandler(CodeRushEventKey.EditorSizeChanged, ea); }
		internal static void OnEditorZoomLevelChanged(EditorEventArgs ea) { FireHandler(CodeRushEventKey.EditorZoomLevelChanged, ea); }
		internal static void OnEditorMouseHover(EditorMouseHoverEventArgs ea) { FireHandler(CodeRushEventKey.EditorMouseHover, ea); }
		internal static void OnEditorMouseDown(EditorMouseEventArgs ea) {
			CodeRush.EditorIdleMonitor.DisableIdleTimer();
			try {
				FireHandler(CodeRushEventKey.EditorMouseDown, 0 /*EditorMouseEventArgs*/, "Cancel", ea);
			} finally { CodeRush.EditorIdleMonitor.ResumeIdleTimer(); }
		}
		internal static void OnEditorMouseUp(EditorMouseEventArgs ea) {
			CodeRush.EditorIdleMonitor.DisableIdleTimer();
			try {
				FireHandler(CodeRushEventKey.EditorMouseUp, 0 /*EditorMouseEventArgs*/, "Cancel", ea);
			} finally { CodeRush.EditorIdleMonitor.ResumeIdleTimer(); }
		}
		/// <summary>
		/// Unlike the other mouse events, movement does not pause the idle timer but reports itself
		/// to the idle monitor, and the cancel result is ignored.
		/// </summary>
		internal static void OnEditorMouseMove(EditorMouseEventArgs ea) {
			CodeRush.EditorIdleMonitor.MouseMoved();
			FireHandler(CodeRushEventKey.EditorMouseMove, 0 /*EditorMouseEventArgs*/, "Cancel", ea);
		}
		internal static void OnEditorMouseWheel(EditorMouseEventArgs ea) {
			CodeRush.EditorIdleMonitor.DisableIdleTimer();
			try {
				FireHandler(CodeRushEventKey.EditorMouseWheel, 0 /*EditorMouseEventArgs*/, "Cancel", ea);
			} finally { CodeRush.EditorIdleMonitor.ResumeIdleTimer(); }
		}
		internal static void OnEditorPaintBackground(EditorPaintEventArgs e) { FireHandler(CodeRushEventKey.EditorPaintBackground, e); }
		internal static void OnEditorPaint(EditorPaintEventArgs e) { FireHandler(CodeRushEventKey.EditorPaint, e); }
		internal static void OnEditorPaintForeground(EditorPaintEventArgs e) { FireHandler(CodeRushEventKey.EditorPaintForeground, e); }
		internal static void OnEditorPaintLanguageElement(EditorPaintLanguageElementEventArgs e) { FireHandler(CodeRushEventKey.EditorPaintLanguageElement, e); }
		internal static void OnEditorPaintComment(EditorPaintLanguageElementEventArgs e) { FireHandler(CodeRushEventKey.EditorPaintComment, e); }
		internal static void OnEditorPaintString(EditorPaintLanguageElementEventArgs e) { FireHandler(CodeRushEventKey.EditorPaintString, e); }
		internal static void OnEditorPaintXmlDocComment(EditorPaintLanguageElementEventArgs e) { FireHandler(CodeRushEventKey.EditorPaintXmlDocComment, e);; }
		internal static void OnEditorValidateClipRegion(EditorValidateClipRegionEventArgs e) { FireHandler(CodeRushEventKey.EditorValidateClipRegion, e); }
		internal static void OnEditorScrolled(EditorScrolledEventArgs ea) {
			CodeRush.EditorIdleMonitor.DisableIdleTimer();
			try {
				FireHandler(CodeRushEventKey.EditorScrolled, ea);
			} finally { CodeRush.EditorIdleMonitor.ResumeIdleTimer(); }
		}
		/// <summary>
		/// Any handler can set Cancel to stop the remaining handlers, but the result is not
		/// returned to the caller.
		/// </summary>
		internal static void OnEditorSetCursor(EditorSetCursorEventArgs ea) { FireHandler(CodeRushEventKey.EditorSetCursor, 0 /*EditorSetCursorEventArgs*/, "Cancel", ea); }
		internal static void OnEditorMappingChanged(EditorMappingChangedEventArgs ea) { FireHandler(CodeRushEventKey.EditorMappingChanged, ea); }
		public static void OnFeatureInvoked(FeatureInvokedEventArgs ea) { FireHandler(CodeRushEventKey.FeatureInvoked, ea); }
		/// <summary>
		/// Wraps the category and description with Navy as the color and an empty final argument.
		/// </summary>
		public static void OnFeatureInvoked(string featureCategory, string description) {
			OnFeatureInvoked(new FeatureInvokedEventArgs(featureCategory, description, Color.Navy, ""));
		}
		internal static void OnHookWindowActivate(HookWindowEventArgs ea) {
			FireHandler(CodeRushEventKey.HookWindowActivate, ea);
		}
		internal static void OnHookWindowCreate(HookWindowEventArgs ea) { FireHandler(CodeRushEventKey.HookWindowCreate, ea); }
		internal static void OnHookWindowDestroy(HookWindowEventArgs ea) { FireHandler(CodeRushEventKey.HookWindowDestroy, ea); }
		internal static void OnHookWindowSetFocus(HookWindowEventArgs ea) { FireHandler(CodeRushEventKey.HookWindowSetFocus, ea); }
		internal static void OnTextViewActivated(TextView textView) { FireHandler(CodeRushEventKey.TextViewActivated, new TextViewEventArgs(textView));}
		internal static void OnTextViewDeactivated(TextView textView) { FireHandler(CodeRushEventKey.TextViewDeactivated, new TextViewEventArgs(textView)); }
		internal static void OnTextViewCreated(TextView textView) { FireHandler(CodeRushEventKey.TextViewCreated, new TextViewEventArgs(textView)); }
		internal static void OnTextDocumentReloaded(TextDocument textDocument) { FireHandler(CodeRushEventKey.TextDocumentReloaded, new TextDocumentEventArgs(textDocument)); }
		/// <summary>
		/// Passes a null argument array, so handlers are invoked with no arguments.
		/// </summary>
		public static void OnIntellisenseActivated() { FireHandler(CodeRushEventKey.IntellisenseActivated, null); }
		public static void OnIntellisenseDeactivated() { FireHandler(CodeRushEventKey.IntellisenseDeactivated, null); }
		public static void OnIntellisenseCollectingCompletions(IntellisenseCollectingCompletionsEventArgs ea) { FireHandler(CodeRushEventKey.IntellisenseCollectingCompletions, ea); }
		public static void OnIntellisenseCompletionCommit(IntellisenseCompletionCommitEventArgs ea) { FireHandler(CodeRushEventKey.IntellisenseCompletionCommit, ea); }
	}
}
