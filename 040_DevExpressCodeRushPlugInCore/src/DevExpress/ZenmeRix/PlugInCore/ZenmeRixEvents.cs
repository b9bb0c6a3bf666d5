/*
 * Exposes IDE and editor notifications as ordinary .NET events on a component that can be placed
 * on a designer surface, without keeping any invocation lists of its own. Each add accessor first
 * records the delegate in a private reference-count table through AddHandler, then subscribes it
 * to the matching event on EventNexus. Each remove accessor lowers the count through
 * RemoveHandler, then unsubscribes from EventNexus. Counts are kept per delegate, not per event,
 * so the table holds every delegate still attached through this instance. Dispose passes whatever
 * is left in the table to EventNexus.RemoveHandlers and then drops the table.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using System.Collections;
using DevExpress.ZenmeRix.Collections;
namespace DevExpress.ZenmeRix.PlugInCore
{
	/// <summary>
	/// ToolboxItem(true) makes the component available in the toolbox. When it is dropped on a
	/// designer, generated code can pass the designer's container to the IContainer constructor and
	/// wrap its initialization in the ISupportInitialize calls below.
	/// </summary>
	[ToolboxItem(true)]
	public class ZenmeRixEvents : CoreEventHub, ISupportInitialize
	{
		#region InnerTypes
		/// <summary>
		/// Key comparer for _Handlers. It compares keys by delegate value rather than by reference,
		/// so a delegate created separately for the same method and target finds the entry stored
		/// by an earlier add. This matters for the common `x.Ev -= new H(M)` pattern, where remove
		/// receives a fresh delegate instance and not the one passed to +=.
		/// </summary>
		class EventHandlerEqualityComparer : System.Collections.IEqualityComparer 
		{
			#region IEqualityComparer Members

			/// <summary>
			/// Two keys are equal when del1 is non-null and its Equals accepts del2. For delegates
			/// this compares method and target, and for multicast delegates the whole invocation
			/// list. A null del1 is never equal to anything, not even another null.
			/// </summary>
			bool System.Collections.IEqualityComparer.Equals(object del1, object del2) 
			{
				return del1 != null && del1.Equals(del2);
			}

			/// <summary>
			/// The hash must agree with Equals. Equal delegates share method, target and delegate
			/// type, and the hash is built only from those three, so equal keys always land in the
			/// same bucket.
			/// </summary>
			int System.Collections.IEqualityComparer.GetHashCode(object obj) 
			{
				// Keys that are not delegates, and null, all hash to 0.
				Delegate handler = obj as Delegate;
				if(handler == null)
					return 0;
				// XOR of the MethodInfo hash and the hash of the delegate's own type. For example,
				// the same method wrapped as a DocumentEventHandler and as a
				// TextDocumentEventHandler gives two different hashes and two separate keys.
				int hashCode = handler.Method.GetHashCode() ^ handler.GetType().GetHashCode();
				// Instance-method delegates also mix in the target's identity hash.
				// RuntimeHelpers.GetHashCode ignores any GetHashCode override on the target, so a
				// target whose own hash changes with its fields cannot move a stored key to
				// another bucket. Static-method delegates have a null Target and skip this step.
				if(handler.Target != null)
					hashCode ^= System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(handler.Target);
				return hashCode;
			}
			#endregion
		}
		#endregion
		/// <summary>
		/// Maps each delegate subscribed through this instance to a boxed int: the number of add
		/// calls not yet matched by a remove. Keys are delegates only, so one delegate attached to
		/// both EditorPaint and EditorPaintForeground is a single key with count 2. The field is
		/// null until the first add and goes back to null when the last entry is removed.
		/// </summary>
		Hashtable _Handlers;
		/// <summary>
		/// A single comparer instance, reused each time AddHandler creates a new table after an
		/// earlier one was emptied.
		/// </summary>
		EventHandlerEqualityComparer _Comparer = new EventHandlerEqualityComparer();
		#region Constructors/Destructors
		/// <summary>
		/// Constructor used by designers. Adding the component to the container means the
		/// container's Dispose disposes it, and that releases the handlers through Dispose(bool). A
		/// null container throws at the Add call.
		/// </summary>
		public ZenmeRixEvents(IContainer container)
		{
			container.Add(this);
		}
		/// <summary>
		/// For code that creates the hub directly. Such code owns the instance, and the EventNexus
		/// release in Dispose(bool) runs only when Dispose is called with disposing true.
		/// </summary>
		public ZenmeRixEvents()
			: base()
		{		
		}
		#endregion
		#region CTR
		/// <summary>
		/// Only an explicit Dispose (disposing true) touches the handler table and EventNexus. A
		/// finalizer-driven call with false skips both, because other managed objects may already
		/// have been finalized by then.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				// Passes the table of still-counted delegates, with their counts as values, to
				// EventNexus.RemoveHandlers in one call. Delegates whose count already reached
				// zero were removed from EventNexus one by one and are no longer in the table.
				if(_Handlers != null)
					EventNexus.RemoveHandlers(_Handlers);
				// Clearing the field makes a second Dispose skip the RemoveHandlers call. Any
				// later add starts a new table.
				_Handlers = null;
			}
			// Base disposal runs last, after the handler release, for both true and false.
			base.Dispose (disposing);
		}
		/// <summary>
		/// The explicit interface members forward to protected virtual hooks, so subclasses can
		/// change the behaviour without re-implementing ISupportInitialize. Designer-generated code
		/// calls BeginInit before assigning properties and events and calls EndInit afterwards.
		/// </summary>
		void ISupportInitialize.BeginInit()
		{
			BeginInit();
		}
		/// <summary>
		/// Forwards to the overridable EndInit hook. The call from designer code comes after all
		/// generated assignments, including event hookups.
		/// </summary>
		void ISupportInitialize.EndInit()
		{
			EndInit();
		}
		/// <summary>
		/// Empty in this class. Events attached between BeginInit and EndInit are already live on
		/// EventNexus, because the accessors do not check whether initialization has finished.
		/// </summary>
		protected virtual void BeginInit()
		{
		}
		/// <summary>
		/// Empty counterpart of BeginInit, for overrides that need to act once designer
		/// initialization is complete.
		/// </summary>
		protected virtual void EndInit()
		{
		}
		/// <summary>
		/// Raises the reference count for handler, creating the table on first use. Example: adding
		/// h twice gives {h:1} and then {h:2}. Adding a new delegate h2 for the same method and
		/// target then finds h through the comparer and gives {h:3}.
		/// </summary>
		void AddHandler(object handler)
		{
			// The table is created with the delegate comparer, so lookups match equal delegates
			// and not only the very same instance.
			if(_Handlers == null)
				_Handlers = DictionaryFactory.CreateAdaptiveHash(_Comparer);
			// A new key is stored with count 1 and the method returns at once, so the increment
			// below runs only for a key that already exists.
			if(!_Handlers.ContainsKey(handler))
			{
				_Handlers.Add(handler, 1);
				return;
			}
			// Every value is a boxed int written by this class, so the unboxing cast matches. The
			// indexer write replaces the old box with count plus one.
			int occurences = (int)_Handlers[handler];
			_Handlers[handler] = occurences + 1; 
		}
		/// <summary>
		/// Lowers the count for handler and removes the entry when the count would reach zero.
		/// Example: {h:2} becomes {h:1}. A further remove deletes h, and if h was the only key the
		/// table becomes null.
		/// </summary>
		void RemoveHandler(object handler)
		{
			// Nothing has been added, or everything has already been removed, so there is nothing
			// to count down. The calling accessor still forwards its -= to EventNexus.
			if(_Handlers == null)
				return;
			// Removing a delegate that was never added through this hub, or removing it more often
			// than it was added, changes nothing here. Stored counts therefore never fall below 1.
			if(!_Handlers.ContainsKey(handler))
				return;
			int occurences = (int)_Handlers[handler];
			// At count 1 the entry is removed rather than stored as 0, so every value left in the
			// table is at least 1.
			if(occurences == 1)
			{
				_Handlers.Remove(handler);
				// Dropping the emptied table returns the hub to its initial null state, which both
				// AddHandler and Dispose check.
				if(_Handlers.Count == 0)
					_Handlers = null;
			}
			else
			{
				// The delegate still has other subscriptions, possibly on other events of this
				// hub, so only its count goes down.
				_Handlers[handler] = occurences - 1;			
			}
		}
		#endregion 
		#region event handling routines
		#region Build Events
		/// <summary>
		/// Every event from here on follows one pattern. Description and Category supply the help
		/// text and grouping in the property grid's Events view. The add accessor counts and then
		/// subscribes on EventNexus, and the remove accessor uncounts and then unsubscribes. None
		/// of these events has a backing field, so raising them is entirely up to EventNexus.
		/// </summary>
		[Description("Occurs before the solution builds, before a batch build begins, or just before a project begins to build."), 
		Category("Build")]
		public event BuildEventHandler BuildBegin
		{
			add 
			{
				// Counting comes before the EventNexus subscription. A new event added to this
				// class needs both calls in each accessor, or the table handed to RemoveHandlers
				// at Dispose will not match what was subscribed.
				AddHandler(value);
				// A delegate added twice is forwarded twice, which matches its count of 2 in
				// _Handlers.
				EventNexus.BuildBegin += value;  
			}
			remove 
			{
				// The uncount happens first, and the -= below is forwarded whether or not
				// RemoveHandler found the delegate.
				RemoveHandler(value);
				EventNexus.BuildBegin -= value;  
			}
		}
		/// <summary>
		/// Shares BuildEventHandler with BuildBegin. One delegate attached to both is a single key
		/// with count 2, and removing it from one event leaves count 1, so Dispose still releases
		/// the other subscription.
		/// </summary>
		[Description("Occurs after a solution build completes."), 
		Category("Build")]
		public event BuildEventHandler BuildDone
		{
			add 
			{
				AddHandler(value);
				EventNexus.BuildDone += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.BuildDone -= value;  
			}
		}
		/// <summary>
		/// Has its own delegate type, BuildProjectBeginHandler, so its handlers are separate keys
		/// from BuildBegin handlers even when they wrap the same method.
		/// </summary>
		[Description("Occurs when a project configuration build begins."), 
		Category("Build")]
		public event BuildProjectBeginHandler ProjectBuildBegin
		{
			add 
			{
				AddHandler(value);
				EventNexus.ProjectBuildBegin += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.ProjectBuildBegin -= value;  
			}
		}
		/// <summary>
		/// Category("Build") groups this event with the other three build events in the property
		/// grid. The category string is the only grouping the designer sees; the #region lines have
		/// no effect at run time.
		/// </summary>
		[Description("Occurs after a project configuration build completes."), 
		Category("Build")]
		public event BuildProjectDoneHandler ProjectBuildDone
		{
			add 
			{
				AddHandler(value);
				EventNexus.ProjectBuildDone += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.ProjectBuildDone -= value;  
			}
		}
		#endregion
		#region Command Events
		/// <summary>
		/// The category "Commands" differs from the "Command" used by the obsolete
		/// BeforeExecuteCommand and AfterExecuteCommand at the end of the class. Those two are
		/// hidden from the grid by Browsable(false) in any case.
		/// </summary>
		[Description("Occurs when a Visual Studio command is about to execute."), 
		Category("Commands")]
		public event CommandExecutingEventHandler CommandExecuting
		{
			add 
			{
				AddHandler(value);
				EventNexus.CommandExecuting += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.CommandExecuting -= value;  
			}
		}
		/// <summary>
		/// Forwards to EventNexus.CommandExecuted. The obsolete AfterExecuteCommand below forwards
		/// to the separate AfterCommandExecute event, so subscribing to both does not attach a
		/// handler to one source twice.
		/// </summary>
		[Description("Occurs when Visual Studio command has been executed."), 
		Category("Commands")]
		public event CommandExecutedEventHandler CommandExecuted
		{
			add 
			{
				AddHandler(value);
				EventNexus.CommandExecuted += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.CommandExecuted -= value;  
			}
		}
		#endregion
		#region Debugger Events
		/// <summary>
		/// First of six debugger events, each with its own delegate type. A method attached to
		/// several of them gives one key per delegate type, because the type is part of both Equals
		/// and the hash.
		/// </summary>
		[Description("Occurs whenever the current process, program, thread, or stack is changed."), 
		Category("Debugger")]
		public event DebuggerContextChangedHandler DebuggerContextChanged
		{
			add 
			{
				AddHandler(value);
				EventNexus.DebuggerContextChanged += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.DebuggerContextChanged -= value;  
			}
		}
		[Description("Occurs when the debugger enters break mode. This event is fired regardless of how break mode is established."), 
		Category("Debugger")]
		public event DebuggerEnterBreakModeHandler DebuggerEnterBreakMode
		{
			add 
			{
				AddHandler(value);
				EventNexus.DebuggerEnterBreakMode += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.DebuggerEnterBreakMode -= value;  
			}
		}
		[Description("Occurs when the debugger leaves run mode or debug mode. This event is fired whenever design mode is established after debugging."), 
		Category("Debugger")]
		public event DebuggerEnterDesignModeHandler DebuggerEnterDesignMode
		{
			add 
			{
				AddHandler(value);
				EventNexus.DebuggerEnterDesignMode += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.DebuggerEnterDesignMode -= value;  
			}
		}
		[Description("Occurs when entering run mode. This event may not fire when stepping. It is typically best used when you are updating the user interface."), 
		Category("Debugger")]
		public event DebuggerEnterRunModeHandler DebuggerEnterRunMode
		{
			add 
			{
				AddHandler(value);
				EventNexus.DebuggerEnterRunMode += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.DebuggerEnterRunMode -= value;  
			}
		}
		/// <summary>
		/// Forwards to EventNexus.DebuggerExceptionNotHandled. Its counted key is independent of
		/// DebuggerExceptionThrown below, because the two use different delegate types.
		/// </summary>
		[Description("Occurs before OnEnterBreakMode."), 
		Category("Debugger")]
		public event DebuggerExceptionNotHandledHandler DebuggerExceptionNotHandled
		{
			add 
			{
				AddHandler(value);
				EventNexus.DebuggerExceptionNotHandled += value;
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.DebuggerExceptionNotHandled -= value;  
			}
		}
		[Description("Thrown before OnEnterBreakMode."), 
		Category("Debugger")]
		public event DebuggerExceptionThrownHandler DebuggerExceptionThrown
		{
			add 
			{
				AddHandler(value);
				EventNexus.DebuggerExceptionThrown += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.DebuggerExceptionThrown -= value;  
			}
		}

		#endregion
		#region Window Events
		/// <summary>
		/// WindowActivatedHandler is not the WindowHandler used by WindowClosing and WindowCreated,
		/// so a handler for activation is counted separately from one for create or close.
		/// </summary>
		[Description("Occurs when a window or document receives focus."), 
		Category("Window")]
		public event WindowActivatedHandler WindowActivated
		{
			add 
			{
				AddHandler(value);
				EventNexus.WindowActivated += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.WindowActivated -= value;  
			}
		}
		/// <summary>
		/// Shares WindowHandler with WindowCreated. A single method tracking both open and close is
		/// one counted key with count 2.
		/// </summary>
		[Description("Occurs when a window or document closes."), 
		Category("Window")]
		public event WindowHandler WindowClosing
		{
			add 
			{
				AddHandler(value);
				EventNexus.WindowClosing += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.WindowClosing -= value;  
			}
		}
		[Description("Occurs when a window is created or a document is opened."), 
		Category("Window")]
		public event WindowHandler WindowCreated
		{
			add 
			{
				AddHandler(value);
				EventNexus.WindowCreated += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.WindowCreated -= value;  
			}
		}
		[Description("Occurs when a window is moved."), 
		Category("Window")]
		public event WindowMovedHandler WindowMoved
		{
			add 
			{
				AddHandler(value);
				EventNexus.WindowMoved += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.WindowMoved -= value;  
			}
		}
		#endregion
		#region Document Events
		/// <summary>
		/// DocumentEventHandler is shared by DocumentClosing, DocumentOpened, DocumentSaved,
		/// DocumentActivated and DocumentDeactivated. One handler attached to all five reaches
		/// count 5 and stays in the table until all five subscriptions are removed.
		/// </summary>
		[Description("Occurs when a document is closing."), 
		Category("Document")]
		public event DocumentEventHandler DocumentClosing
		{
			add 
			{
				AddHandler(value);
				EventNexus.DocumentClosing += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.DocumentClosing -= value;  
			}
		}
		[Description("Occurs when a document is opened."), 
		Category("Document")]
		public event DocumentEventHandler DocumentOpened
		{
			add 
			{
				AddHandler(value);
				EventNexus.DocumentOpened += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.DocumentOpened -= value;  
			}
		}
		/// <summary>
		/// Uses DocumentOpeningEventHandler rather than DocumentEventHandler, so its handlers are
		/// counted apart from those of the other document events.
		/// </summary>
		[Description("Occurs when a document is opening."), 
		Category("Document")]
		public event DocumentOpeningEventHandler DocumentOpening
		{
			add 
			{
				AddHandler(value);
				EventNexus.DocumentOpening += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.DocumentOpening -= value;  
			}
		}
		[Description("Occurs when a document is saved."), 
		Category("Document")]
		public event DocumentEventHandler DocumentSaved
		{
			add 
			{
				AddHandler(value);
				EventNexus.DocumentSaved += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.DocumentSaved -= value;  
			}
		}
		/// <summary>
		/// DocumentRenamedEventHandler is a distinct delegate type, so a rename handler never
		/// shares a key with the DocumentEventHandler events around it.
		/// </summary>
		[Description("Occurs when a document is renamed."), 
		Category("Document")]
		public event DocumentRenamedEventHandler DocumentRenamed
		{
			add 
			{
				AddHandler(value);
				EventNexus.DocumentRenamed += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.DocumentRenamed -= value;  
			}
		}
		[Description("Occurs when a document is activated."), 
		Category("Document")]
		public event DocumentEventHandler DocumentActivated
		{
			add 
			{
				AddHandler(value);
				EventNexus.DocumentActivated += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.DocumentActivated -= value;  
			}
		}
		[Description("Occurs when a document is deactivated."), 
		Category("Document")]
		public event DocumentEventHandler DocumentDeactivated
		{
			add 
			{
				AddHandler(value);
				EventNexus.DocumentDeactivated += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.DocumentDeactivated -= value;  
			}
		}

		/// <summary>
		/// Separate from DocumentActivated despite the identical Description. It uses
		/// TextDocumentEventHandler and forwards to its own EventNexus event,
		/// TextDocumentActivated.
		/// </summary>
		[Description("Occurs when a document is activated."), 
		Category("Document")]
		public event TextDocumentEventHandler TextDocumentActivated
		{
			add 
			{
				AddHandler(value);
				EventNexus.TextDocumentActivated += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.TextDocumentActivated -= value;  
			}
		}
		/// <summary>
		/// Pairs with TextDocumentActivated through the shared TextDocumentEventHandler type. A
		/// handler attached to both gets count 2.
		/// </summary>
		[Description("Occurs when a document is deactivated."), 
		Category("Document")]
		public event TextDocumentEventHandler TextDocumentDeactivated
		{
			add 
			{
				AddHandler(value);
				EventNexus.TextDocumentDeactivated += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.TextDocumentDeactivated -= value;  
			}
		}

		/// <summary>
		/// Own delegate type, forwarded to EventNexus.DocumentLanguageChanged. The accessor adds no
		/// condition of its own about when the event fires.
		/// </summary>
		[Description("Occurs when a document with a different source language is activated."), 
		Category("Document")]
		public event DocumentLanguageChangedHandler DocumentLanguageChanged
		{
			add 
			{
				AddHandler(value);
				EventNexus.DocumentLanguageChanged += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.DocumentLanguageChanged -= value;  
			}
		}
		/// <summary>
		/// Own delegate type, forwarded to EventNexus.DocumentExtensionChanged, with the same
		/// count-then-subscribe order.
		/// </summary>
		[Description("Occurs when the file extension of a newly activated document is different from the file extension of the previously active document."), 
		Category("Document")]
		public event DocumentExtensionChangedHandler DocumentExtensionChanged
		{
			add 
			{
				AddHandler(value);
				EventNexus.DocumentExtensionChanged += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.DocumentExtensionChanged -= value;  
			}
		}
		#endregion
		#region Designer Events
		/// <summary>
		/// DesignerHandler is shared with DesignerActivated, so one delegate can track both
		/// transitions under a single counted key.
		/// </summary>
		[Description("Occurs when a designer is deactivated."), 
		Category("Designer")]
		public event DesignerHandler DesignerDeactivated
		{
			add 
			{
				AddHandler(value);
				EventNexus.DesignerDeactivated += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.DesignerDeactivated -= value;  
			}
		}
		[Description("Occurs when a designer is activated."), 
		Category("Designer")]
		public event DesignerHandler DesignerActivated
		{
			add 
			{
				AddHandler(value);
				EventNexus.DesignerActivated += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.DesignerActivated -= value;  
			}
		}
		#endregion
		#region Project Selection Events
		/// <summary>
		/// DefaultHandler is also the type of the solution open and close events, BeginShutdown,
		/// MacrosRuntimeReset, StartupComplete, the IntelliSense and tip window events and the
		/// Visual Studio activation events. A generic handler attached to several of them is one
		/// key whose count equals the number of attachments.
		/// </summary>
		[Description("Occurs when a selection in the Solution Explorer changes. This event is also fired when project files are renamed."), 
		Category("Project Selection")]
		public event DefaultHandler ProjectSelectionChange
		{
			add 
			{
				AddHandler(value);
				EventNexus.ProjectSelectionChange += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.ProjectSelectionChange -= value;  
			}
		}
		#endregion
		#region Solution Events
		[Description("Occurs immediately after closing a solution."), 
		Category("Solution")]
		public event DefaultHandler AfterClosingSolution
		{
			add 
			{
				AddHandler(value);
				// The public name AfterClosingSolution forwards to
				// EventNexus.AfterSolutionClosing. Look for that name when tracing where the event
				// is raised.
				EventNexus.AfterSolutionClosing += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.AfterSolutionClosing -= value;  
			}
		}
		[Description("Occurs immediately before closing a solution."), 
		Category("Solution")]
		public event DefaultHandler BeforeClosingSolution
		{
			add 
			{
				AddHandler(value);
				// The public name BeforeClosingSolution forwards to
				// EventNexus.BeforeSolutionClosing, a name that differs from this event's.
				EventNexus.BeforeSolutionClosing += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.BeforeSolutionClosing -= value;  
			}
		}
		[Description("Occurs immediately after opening a solution or project."), 
		Category("Solution")]
		public event DefaultHandler SolutionOpened
		{
			add 
			{
				AddHandler(value);
				EventNexus.SolutionOpened += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.SolutionOpened -= value;  
			}
		}
		/// <summary>
		/// ProjectHandler is shared with ProjectRemoved. ProjectRenamed below uses
		/// ProjectRenamedHandler and gets its own keys.
		/// </summary>
		[Description("Occurs immediately after adding a project to the solution."), 
		Category("Solution")]
		public event ProjectHandler ProjectAdded
		{
			add 
			{
				AddHandler(value);
				EventNexus.ProjectAdded += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.ProjectAdded -= value;  
			}
		}
		[Description("Occurs immediately after removing a project from the solution."), 
		Category("Solution")]
		public event ProjectHandler ProjectRemoved
		{
			add 
			{
				AddHandler(value);
				EventNexus.ProjectRemoved += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.ProjectRemoved -= value;  
			}
		}
		[Description("Occurs immediately after renaming a project in the solution."), 
		Category("Solution")]
		public event ProjectRenamedHandler ProjectRenamed
		{
			add 
			{
				AddHandler(value);
				EventNexus.ProjectRenamed += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.ProjectRenamed -= value;  
			}
		}
		[Description("Occurs before the BeforeClosingSolution event."), 
		Category("Solution")]
		public event QueryCloseHandler QueryCloseSolution
		{
			add 
			{
				AddHandler(value);
				// The public name QueryCloseSolution forwards to EventNexus.QuerySolutionClose.
				EventNexus.QuerySolutionClose += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.QuerySolutionClose -= value;  
			}
		}
		/// <summary>
		/// RenamedHandler is a delegate type that no other event in this class uses.
		/// </summary>
		[Description("Occurs after renaming a solution."), 
		Category("Solution")]
		public event RenamedHandler SolutionRenamed
		{
			add 
			{
				AddHandler(value);
				EventNexus.SolutionRenamed += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.SolutionRenamed -= value;  
			}
		}
		#endregion
		#region DTE Events
		/// <summary>
		/// The DTE category groups ModeChanged, BeginShutdown, MacrosRuntimeReset and
		/// StartupComplete in the property grid. The accessors treat them exactly like the other
		/// events.
		/// </summary>
		[Description("Occurs when the IDE mode changes (e.g., from Design mode to Debug mode)."), 
		Category("DTE")]
		public event DTEModeChangedHandler ModeChanged
		{
			add 
			{
				AddHandler(value);
				EventNexus.ModeChanged += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.ModeChanged -= value;  
			}
		}
		[Description("Occurs just before Visual Studio shuts down."), 
		Category("DTE")]
		public event DefaultHandler BeginShutdown
		{
			add 
			{
				AddHandler(value);
				EventNexus.BeginShutdown += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.BeginShutdown -= value;  
			}
		}
		[Description("Occurs when the macro runtime execution engine resets, clearing all global variable data and losing all event connections."), 
		Category("DTE")]
		public event DefaultHandler MacrosRuntimeReset
		{
			add 
			{
				AddHandler(value);
				EventNexus.MacrosRuntimeReset += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.MacrosRuntimeReset -= value;  
			}
		}
		/// <summary>
		/// Forwards to EventNexus.StartupComplete. The load conditions in the Description are not
		/// checked here; subscribing always goes through.
		/// </summary>
		[Description("Occurs after the host application completes its startup routines, provided that both the ZenmeRix and your add-in load at environment startup."), 
		Category("DTE")]
		public event DefaultHandler StartupComplete
		{
			add 
			{
				AddHandler(value);
				EventNexus.StartupComplete += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.StartupComplete -= value;  
			}
		}
		#endregion
		#region Find Events
		/// <summary>
		/// Single event in the Find group, forwarded unchanged to EventNexus.FindDone.
		/// </summary>
		[Description("Occurs after a Find-in-files with a results list operation completes."), 
		Category("Find")]
		public event FindDoneHandler FindDone
		{
			add 
			{
				AddHandler(value);
				EventNexus.FindDone += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.FindDone -= value;  
			}
		}
		#endregion
		#region Miscellaneous Files Events
		/// <summary>
		/// ProjectItemHandler is shared by MiscFileAdded, MiscFileRemoved, ProjectItemAdded,
		/// ProjectItemRemoved, SolutionItemAdded and SolutionItemRemoved. One handler for all six
		/// reaches count 6.
		/// </summary>
		[Description("Occurs immediately after you open a file that is not contained inside of any open projects."), 
		Category("Miscellaneous Files")]
		public event ProjectItemHandler MiscFileAdded
		{
			add 
			{
				AddHandler(value);
				EventNexus.MiscFileAdded += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.MiscFileAdded -= value;  
			}
		}
		[Description("Occurs immediately after you remove a file that is not contained inside of any open projects."), 
		Category("Miscellaneous Files")]
		public event ProjectItemHandler MiscFileRemoved
		{
			add 
			{
				AddHandler(value);
				EventNexus.MiscFileRemoved += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.MiscFileRemoved -= value;  
			}
		}
		/// <summary>
		/// ProjectItemRenamedHandler is shared by MiscFileRenamed, ProjectItemRenamed and
		/// SolutionItemRenamed, so rename handlers count across all three.
		/// </summary>
		[Description("Occurs immediately after you rename a file that is not contained inside of any open projects."), 
		Category("Miscellaneous Files")]
		public event ProjectItemRenamedHandler MiscFileRenamed
		{
			add 
			{
				AddHandler(value);
				EventNexus.MiscFileRenamed += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.MiscFileRenamed -= value;  
			}
		}
		#endregion
		#region Project Item Events
		/// <summary>
		/// Same delegate type as MiscFileAdded. The EventNexus target, ProjectItemAdded, is what
		/// separates the two events.
		/// </summary>
		[Description("Occurs immediately after you add an item to a project."), 
		Category("Project Items")]
		public event ProjectItemHandler ProjectItemAdded
		{
			add 
			{
				AddHandler(value);
				EventNexus.ProjectItemAdded += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.ProjectItemAdded -= value;  
			}
		}
		[Description("Occurs immediately after you remove an item from a project."), 
		Category("Project Items")]
		public event ProjectItemHandler ProjectItemRemoved
		{
			add 
			{
				AddHandler(value);
				EventNexus.ProjectItemRemoved += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.ProjectItemRemoved -= value;  
			}
		}
		[Description("Occurs immediately after you rename an item in a project."), 
		Category("Project Items")]
		public event ProjectItemRenamedHandler ProjectItemRenamed
		{
			add 
			{
				AddHandler(value);
				EventNexus.ProjectItemRenamed += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.ProjectItemRenamed -= value;  
			}
		}
		#endregion
		#region SolutionItem Events
		/// <summary>
		/// Forwards to EventNexus.SolutionItemAdded, again using ProjectItemHandler.
		/// </summary>
		[Description("Occurs immediately after you add a solution item to the solution."), 
		Category("Solution Items")]
		public event ProjectItemHandler SolutionItemAdded
		{
			add 
			{
				AddHandler(value);
				EventNexus.SolutionItemAdded += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.SolutionItemAdded -= value;  
			}
		}
		[Description("Occurs immediately after you remove a solution item from the solution."), 
		Category("Solution Items")]
		public event ProjectItemHandler SolutionItemRemoved
		{
			add 
			{
				AddHandler(value);
				EventNexus.SolutionItemRemoved += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.SolutionItemRemoved -= value;  
			}
		}
		[Description("Occurs immediately after you rename a solution item in the solution."), 
		Category("Solution Items")]
		public event ProjectItemRenamedHandler SolutionItemRenamed
		{
			add 
			{
				AddHandler(value);
				EventNexus.SolutionItemRenamed += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.SolutionItemRenamed -= value;  
			}
		}
		#endregion
		#region SolutionConfigurations Events
		/// <summary>
		/// Its category is "Solution", so it appears with the solution events in the property grid,
		/// not under a heading of its own.
		/// </summary>
		[Description("Occurs after changing the solution configuration."), 
		Category("Solution")]
		public event SolutionConfigurationChangedEventHandler SolutionConfigurationChanged
		{
			add 
			{
				AddHandler(value);
				EventNexus.SolutionConfigurationChanged += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.SolutionConfigurationChanged -= value;  
			}
		}
		#endregion
		#region Options Events
		/// <summary>
		/// Category "ZenmeRix" groups this event with the parsing, hinting and popup menu events.
		/// </summary>
		[Description("Occurs when ZenmeRix options have changed."), 
		Category("ZenmeRix")]
		public event OptionsChangedEventHandler OptionsChanged
		{
			add 
			{
				AddHandler(value);
				EventNexus.OptionsChanged += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.OptionsChanged -= value;  
			}
		}
		#endregion
		#region Parsing Events
		/// <summary>
		/// BeforeParse and AfterParse use different delegate types, so a handler for each is
		/// counted separately.
		/// </summary>
		[Description("Occurs before ZenmeRix is about to parse a file."), 
		Category("ZenmeRix")]
		public event BeforeParseEventHandler BeforeParse
		{
			add 
			{
				AddHandler(value);
				EventNexus.BeforeParse += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.BeforeParse -= value;  
			}
		}
		[Description("Occurs after the ZenmeRix parses a file."), 
		Category("ZenmeRix")]
		public event AfterParseEventHandler AfterParse
		{
			add 
			{
				AddHandler(value);
				EventNexus.AfterParse += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.AfterParse -= value;  
			}
		}
		/// <summary>
		/// AfterPreprocessMacroEventHandler is a separate type from the two parse handlers,
		/// forwarded to EventNexus.AfterPreprocessMacro.
		/// </summary>
		[Description("Occurs when ZenmeRix finishes parsing a file that has redefined conditional comilation sybols."), 
		Category("ZenmeRix")]
		public event AfterPreprocessMacroEventHandler AfterPreprocessMacro
		{
			add 
			{
				AddHandler(value);
				EventNexus.AfterPreprocessMacro += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.AfterPreprocessMacro -= value;  
			}
		}
		#endregion
		#region Hinting Events
		/// <summary>
		/// The attributes are written across several lines, but they are the same Description and
		/// Category pair used everywhere else.
		/// </summary>
		[
		Description("Occurs when a feature that displays an ActionHint is invoked. This event will fire even if the ActionHint is disabled."),
		Category("ZenmeRix")
		]
		public event FeatureInvokedEventHandler FeatureInvoked
		{
			add 
			{
				AddHandler(value);
				EventNexus.FeatureInvoked += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.FeatureInvoked -= value;  
			}
		}

		/// <summary>
		/// Handlers here are counted and forwarded like any other. Whatever list they add Actions
		/// to belongs to the event arguments raised by EventNexus.
		/// </summary>
		[
		Description("Occurs when a hinting or discoverability plug-in requests a list of available shortcuts for the current context. If you would like your plug-in to participate in this discoverability, handle this event and add the Actions that are available."),
		Category("ZenmeRix")
		]
		public event GetAvailableShortcutsEventHandler GetAvailableShortcuts
		{
			add 
			{
				AddHandler(value);
				EventNexus.GetAvailableShortcuts += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.GetAvailableShortcuts -= value;  
			}
		}
		#endregion
		#region Editor Events
		/// <summary>
		/// EditorMouseEventHandler is shared by EditorMouseDoubleClick, EditorMouseDown,
		/// EditorMouseUp, EditorMouseMove and EditorMouseWheel. One mouse handler attached to all
		/// five reaches count 5.
		/// </summary>
		[Description("Occurs when the mouse double-clicks in the editor."), 
		Category("Editor")]
		public event EditorMouseEventHandler EditorMouseDoubleClick
		{
			add 
			{
				AddHandler(value);
				EventNexus.EditorMouseDoubleClick += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.EditorMouseDoubleClick -= value;  
			}
		}
		/// <summary>
		/// EditorEventHandler is shared only with EditorMouseLeave.
		/// </summary>
		[Description("Occurs when the mouse enters the editor."), 
		Category("Editor")]
		public event EditorEventHandler EditorMouseEnter
		{
			add 
			{
				AddHandler(value);
				EventNexus.EditorMouseEnter += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.EditorMouseEnter -= value;  
			}
		}
		[Description("Occurs when the mouse leaves the editor."), 
		Category("Editor")]
		public event EditorEventHandler EditorMouseLeave
		{
			add 
			{
				AddHandler(value);
				EventNexus.EditorMouseLeave += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.EditorMouseLeave -= value;  
			}
		}
		/// <summary>
		/// EditorMouseHoverEventHandler differs from the other mouse handlers, so hover
		/// subscriptions are separate keys.
		/// </summary>
		[Description("Occurs when the mouse is hovering in the editor."), 
		Category("Editor")]
		public event EditorMouseHoverEventHandler EditorMouseHover
		{
			add 
			{
				AddHandler(value);
				EventNexus.EditorMouseHover += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.EditorMouseHover -= value;  
			}
		}
		[Description("Occurs when the mouse is down in the editor."), 
		Category("Editor")]
		public event EditorMouseEventHandler EditorMouseDown
		{
			add 
			{
				AddHandler(value);
				EventNexus.EditorMouseDown += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.EditorMouseDown -= value;  
			}
		}
		[Description("Occurs when the mouse is up in the editor."), 
		Category("Editor")]
		public event EditorMouseEventHandler EditorMouseUp
		{
			add 
			{
				AddHandler(value);
				EventNexus.EditorMouseUp += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.EditorMouseUp -= value;  
			}
		}
		/// <summary>
		/// This event may fire very often, but that costs the hub nothing extra. _Handlers is
		/// touched only when a handler is added or removed, never when the event is raised.
		/// </summary>
		[Description("Occurs when the mouse is moved in the editor. This event only fires if the editor has focus. It will not fire if the VS menu system is active (e.g., the editor context menu is up or a VS 2005 smart tag is active)."), 
		Category("Editor")]
		public event EditorMouseEventHandler EditorMouseMove
		{
			add 
			{
				AddHandler(value);
				EventNexus.EditorMouseMove += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.EditorMouseMove -= value;  
			}
		}
		[Description("Occurs when the mouse wheel is moved in the editor."), 
		Category("Editor")]
		public event EditorMouseEventHandler EditorMouseWheel
		{
			add 
			{
				AddHandler(value);
				EventNexus.EditorMouseWheel += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.EditorMouseWheel -= value;  
			}
		}
		/// <summary>
		/// The three character events use three distinct delegate types, so each needs its own
		/// handler method signature and key.
		/// </summary>
		[Description("Occurs when a character being typed in the editor has been cancelled by another plug-in."), 
		Category("Editor")]
		public event EditorCharacterCancelledEventHandler EditorCharacterCancelled
		{
			add 
			{
				AddHandler(value);
				EventNexus.EditorCharacterCancelled += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.EditorCharacterCancelled -= value;  
			}
		}
		/// <summary>
		/// Forwards to EventNexus.EditorCharacterTyping. It is counted apart from
		/// EditorCharacterTyped, because the delegate types differ.
		/// </summary>
		[Description("Occurs when a character is being typed in the editor."), 
		Category("Editor")]
		public event EditorCharacterTypingEventHandler EditorCharacterTyping
		{
			add 
			{
				AddHandler(value);
				EventNexus.EditorCharacterTyping += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.EditorCharacterTyping -= value;  
			}
		}
		[Description("Occurs when a character is typed in the editor."), 
		Category("Editor")]
		public event EditorCharacterTypedEventHandler EditorCharacterTyped
		{
			add 
			{
				AddHandler(value);
				EventNexus.EditorCharacterTyped += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.EditorCharacterTyped -= value;  
			}
		}
		[Description("Occurs when the context menu is about to be displayed in the editor."), 
		Category("Editor")]
		public event EditorContextMenuShowingEventHandler EditorContextMenuShowing
		{
			add 
			{
				AddHandler(value);
				EventNexus.EditorContextMenuShowing += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.EditorContextMenuShowing -= value;  
			}
		}
		/// <summary>
		/// SimpleEventHandler appears only on this event in the class.
		/// </summary>
		[Description("Occurs when the user changes the editor font."), 
		Category("Editor")]
		public event SimpleEventHandler EditorFontChanged
		{
			add 
			{
				AddHandler(value);
				EventNexus.EditorFontChanged += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.EditorFontChanged -= value;  
			}
		}
		/// <summary>
		/// Subscription is counted once, however many times EventNexus raises the event while the
		/// editor stays idle.
		/// </summary>
		[Description("Occurs when the editor initially becomes idle, and is subsequently called at repeated intervals until the editor returns to an active state."), 
		Category("Editor")]
		public event EditorIdleEventHandler EditorIdle
		{
			add 
			{
				AddHandler(value);
				EventNexus.EditorIdle += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.EditorIdle -= value;  
			}
		}
		/// <summary>
		/// Own delegate type, forwarded to EventNexus.EditorMappingChanged.
		/// </summary>
		[Description("Occurs when the Visual Studio remaps the lines visible in editor. This happens when a region is expanded or collapsed, word wrapping is enabled or a file is opened in the editor."), 
		Category("Editor")]
		public event EditorMappingChangedEventHandler EditorMappingChanged
		{
			add 
			{
				AddHandler(value);
				EventNexus.EditorMappingChanged += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.EditorMappingChanged -= value;  
			}
		}
		/// <summary>
		/// EditorPaintEventHandler is shared by EditorPaintBackground, EditorPaint and
		/// EditorPaintForeground. A painter attached to all three is one key with count 3.
		/// </summary>
		[Description("Occurs when the editor is painting, called before the EditorPaint event, used for low-priority screen adornments that can be overlapped by higher priority adornments."), 
		Category("Editor")]
		public event EditorPaintEventHandler EditorPaintBackground
		{
			add 
			{
				AddHandler(value);
				EventNexus.EditorPaintBackground += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.EditorPaintBackground -= value;  
			}
		}
		[Description("Occurs when the editor is painting."), 
		Category("Editor")]
		public event EditorPaintEventHandler EditorPaint
		{
			add 
			{
				AddHandler(value);
				EventNexus.EditorPaint += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.EditorPaint -= value;  
			}
		}
		/// <summary>
		/// EditorPaintLanguageElementEventHandler is shared by EditorPaintLanguageElement,
		/// EditorPaintString, EditorPaintComment and EditorPaintXmlDocComment.
		/// </summary>
		[Description("Occurs when the editor is painting, called once for each language element in the text view."), 
		Category("Editor")]
		public event EditorPaintLanguageElementEventHandler EditorPaintLanguageElement
		{
			add 
			{
				AddHandler(value);
				EventNexus.EditorPaintLanguageElement += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.EditorPaintLanguageElement -= value;  
			}
		}
		[Description("Occurs when the editor is painting, called once for each string in the text view."), 
		Category("Editor")]
		public event EditorPaintLanguageElementEventHandler EditorPaintString
		{
			add 
			{
				AddHandler(value);
				EventNexus.EditorPaintString += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.EditorPaintString -= value;  
			}
		}
		[Description("Occurs when the editor is painting, called once for each comment in the text view."), 
		Category("Editor")]
		public event EditorPaintLanguageElementEventHandler EditorPaintComment
		{
			add 
			{
				AddHandler(value);
				EventNexus.EditorPaintComment += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.EditorPaintComment -= value;  
			}
		}
		[Description("Occurs when the editor is painting, called once for each XML Doc comment in the text view."), 
		Category("Editor")]
		public event EditorPaintLanguageElementEventHandler EditorPaintXmlDocComment
		{
			add 
			{
				AddHandler(value);
				EventNexus.EditorPaintXmlDocComment += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.EditorPaintXmlDocComment -= value;  
			}
		}
		/// <summary>
		/// Same delegate type as EditorPaintBackground. Only the EventNexus target differs.
		/// </summary>
		[Description("Occurs when the editor is painting, called after the EditorPaint event, used for high-priority screen adornments that should not be obscurred by other adornments."), 
		Category("Editor")]
		public event EditorPaintEventHandler EditorPaintForeground
		{
			add 
			{
				AddHandler(value);
				EventNexus.EditorPaintForeground += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.EditorPaintForeground -= value;  
			}
		}
		/// <summary>
		/// EditorScrolledEventHandler is used by no other event here.
		/// </summary>
		[Description("Occurs when the editor is scrolled."), 
		Category("Editor")]
		public event EditorScrolledEventHandler EditorScrolled
		{
			add 
			{
				AddHandler(value);
				EventNexus.EditorScrolled += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.EditorScrolled -= value;  
			}
		}
		/// <summary>
		/// Has no Description attribute, so the property grid shows no help text for it. The
		/// accessors behave like all the others.
		/// </summary>
		[Category("Editor")]
		public event EditorSetCursorEventHandler EditorSetCursor
		{
			add 
			{
				AddHandler(value);
				EventNexus.EditorSetCursor += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.EditorSetCursor -= value;  
			}
		}
		/// <summary>
		/// EditorValidateClipRegion and EditorValidateLanguageElementClipRegion use different
		/// delegate types and forward to different EventNexus events.
		/// </summary>
		[Description("Occurs before Visual Studio paints a TextView. If your plug-in paints entirely over an area of the view, you can handle this event to block out the area that will be painted. This will prevent Visual Studio from painting in areas you reserve."), 
		Category("Editor")]
		public event EditorValidateClipRegionEventHandler EditorValidateClipRegion
		{
			add 
			{
				AddHandler(value);
				EventNexus.EditorValidateClipRegion += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.EditorValidateClipRegion -= value;  
			}
		}
		[Description("Occurs before Visual Studio paints a TextView, called once for each LanguageElement in view. If your plug-in paints entirely over an area of the view that corresponds to a LanguageElement, you can handle this event to block out the area that will be painted. This will prevent Visual Studio from painting in areas you reserve."), 
		Category("Editor")]
		public event EditorValidateLanguageElementClipRegionEventHandler EditorValidateLanguageElementClipRegion
		{
			add 
			{
				AddHandler(value);
				EventNexus.EditorValidateLanguageElementClipRegion += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.EditorValidateLanguageElementClipRegion -= value;  
			}
		}
		/// <summary>
		/// The four IntelliSense and tip window events all use DefaultHandler. One handler for all
		/// four reaches count 4.
		/// </summary>
		[Description("Occurs when the intellisense is activated in the editor."), 
		Category("Editor")]
		public event DefaultHandler IntellisenseActivated
		{
			add 
			{
				AddHandler(value);
				EventNexus.IntellisenseActivated += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.IntellisenseActivated -= value;  
			}
		}
		[Description("Occurs when the intellisense is deactivated in the editor."), 
		Category("Editor")]
		public event DefaultHandler IntellisenseDeactivated
		{
			add 
			{
				AddHandler(value);
				EventNexus.IntellisenseDeactivated += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.IntellisenseDeactivated -= value;  
			}
		}
		[Description("Occurs when the tip window is activated in the editor."), 
		Category("Editor")]
		public event DefaultHandler TipWindowActivated
		{
			add 
			{
				AddHandler(value);
				EventNexus.TipWindowActivated += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.TipWindowActivated -= value;  
			}
		}
		[Description("Occurs when the tip window is deactivated in the editor."), 
		Category("Editor")]
		public event DefaultHandler TipWindowDeactivated
		{
			add 
			{
				AddHandler(value);
				EventNexus.TipWindowDeactivated += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.TipWindowDeactivated -= value;  
			}
		}
		/// <summary>
		/// TextChangedEventHandler is specific to this event. It is forwarded to
		/// EventNexus.TextChanged.
		/// </summary>
		[Description("Occurs when any text is changed in the editor."), 
		Category("Editor")]
		public event TextChangedEventHandler TextChanged
		{
			add 
			{
				AddHandler(value);
				EventNexus.TextChanged += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.TextChanged -= value;  
			}
		}
		[Description("Occurs when line changes are committed (e.g., Enter key is pressed or the cursor moves away from the line that was modified)."), 
		Category("Editor")]
		public event LineChangedHandler LineChangesCommitted
		{
			add 
			{
				AddHandler(value);
				// The public name LineChangesCommitted forwards to EventNexus.LineChanged.
				EventNexus.LineChanged += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.LineChanged -= value;  
			}
		}
		/// <summary>
		/// TextViewHandler is shared with TextViewDeactivated.
		/// </summary>
		[Description("Occurs when focus is set to a text view."), 
		Category("Editor")]
		public event TextViewHandler TextViewActivated
		{
			add 
			{
				AddHandler(value);
				EventNexus.TextViewActivated += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.TextViewActivated -= value;  
			}
		}
		[Description("Occurs when focus is removed from a text view."), 
		Category("Editor")]
		public event TextViewHandler TextViewDeactivated
		{
			add 
			{
				AddHandler(value);
				EventNexus.TextViewDeactivated += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.TextViewDeactivated -= value;  
			}
		}
		/// <summary>
		/// CaretMovedEventHandler and SelectionChangedEventHandler are different types, so caret
		/// and selection handlers are counted separately.
		/// </summary>
		[Description("Occurs when the line number or column changes in the active file. Also occurs when a file is activated."), 
		Category("Editor")]
		public event CaretMovedEventHandler CaretMoved
		{
			add 
			{
				AddHandler(value);
				EventNexus.CaretMoved += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.CaretMoved -= value;  
			}
		}
		/// <summary>
		/// Forwards to EventNexus.DocumentSetText. Its delegate type is not shared with any other
		/// event in the class.
		/// </summary>
		[Description("Occurs when the TextDocument.Set method is called, indicating code has been programmatically added, replaced, or deleted in the editor."), 
		Category("Editor")]
		public event DocumentSetTextEventHandler DocumentSetText
		{
			add 
			{
				AddHandler(value);
				EventNexus.DocumentSetText += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.DocumentSetText -= value;  
			}
		}
		[Description("Occurs when the selection changes in the active file. Also occurs when a file is activated."), 
		Category("Editor")]
		public event SelectionChangedEventHandler SelectionChanged
		{
			add 
			{
				AddHandler(value);
				EventNexus.SelectionChanged += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.SelectionChanged -= value;  
			}
		}
		/// <summary>
		/// DecorateEditor and DecorateLanguageElement use separate delegate types and separate
		/// EventNexus events.
		/// </summary>
		[Description("Occurs when the editor is being decorated."), 
		Category("Editor")]
		public event DecorateEditorEventHandler DecorateEditor
		{
			add 
			{
				AddHandler(value);
				EventNexus.DecorateEditor += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.DecorateEditor -= value;  
			}
		}
		[Description("Occurs when language elements are being decorated, called once for each language element in the text view."), 
		Category("Editor")]
		public event DecorateLanguageElementEventHandler DecorateLanguageElement
		{
			add 
			{
				AddHandler(value);
				EventNexus.DecorateLanguageElement += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.DecorateLanguageElement -= value;  
			}
		}
		/// <summary>
		/// The three smart tag events each have their own delegate type, so a handler attached to
		/// all three is three keys with count 1 each.
		/// </summary>
		[Description("Occurs when smart tag is about to be shown."), 
		Category("Editor")]
		public event SmartTagShowingEventHandler SmartTagShowing
		{
			add 
			{
				AddHandler(value);
				EventNexus.SmartTagShowing += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.SmartTagShowing -= value;  
			}
		}
		[Description("Occurs when smart tag is about to be hidden."), 
		Category("Editor")]
		public event SmartTagHidingEventHandler SmartTagHiding
		{
			add 
			{
				AddHandler(value);
				EventNexus.SmartTagHiding += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.SmartTagHiding -= value;  
			}
		}
		[Description("Occurs when smart tag menu is about to be hidden."), 
		Category("Editor")]
		public event SmartTagMenuHidingEventHandler SmartTagMenuHiding
		{
			add 
			{
				AddHandler(value);
				EventNexus.SmartTagMenuHiding += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.SmartTagMenuHiding -= value;  
			}
		}
		/// <summary>
		/// LanguageElementActivatedEventHandler is unique to this event.
		/// </summary>
		[Description("Occurs when the caret moves into a different language element (e.g., try block, for-loop, method, property, class, etc.)."), 
		Category("Editor")]
		public event LanguageElementActivatedEventHandler LanguageElementActivated
		{
			add 
			{
				AddHandler(value);
				EventNexus.LanguageElementActivated += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.LanguageElementActivated -= value;  
			}
		}
		#endregion
		#region Marker Events
		/// <summary>
		/// MarkerEventHandler is shared with MarkerCollected.
		/// </summary>
		[Description("Occurs when a marker is dropped."), 
		Category("Markers")]
		public event MarkerEventHandler MarkerDropped
		{
			add 
			{
				AddHandler(value);
				EventNexus.MarkerDropped += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.MarkerDropped -= value;  
			}
		}
		[Description("Occurs when a marker is collected."), 
		Category("Markers")]
		public event MarkerEventHandler MarkerCollected
		{
			add 
			{
				AddHandler(value);
				EventNexus.MarkerCollected += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.MarkerCollected -= value;  
			}
		}
		#endregion
		#region Project Reference Events
		/// <summary>
		/// ReferenceEventHandler is shared by ReferenceAdded, ReferenceChanged and
		/// ReferenceRemoved. One handler for all three reaches count 3.
		/// </summary>
		[Description("Occurs when a reference is added to a project."), 
		Category("Project")]
		public event ReferenceEventHandler ReferenceAdded
		{
			add 
			{
				AddHandler(value);
				EventNexus.ReferenceAdded += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.ReferenceAdded -= value;  
			}
		}
		[Description("Occurs when a project reference is changed."), 
		Category("Project")]
		public event ReferenceEventHandler ReferenceChanged
		{
			add 
			{
				AddHandler(value);
				EventNexus.ReferenceChanged += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.ReferenceChanged -= value;  
			}
		}
		[Description("Occurs when a reference is removed from a project."), 
		Category("Project")]
		public event ReferenceEventHandler ReferenceRemoved
		{
			add 
			{
				AddHandler(value);
				EventNexus.ReferenceRemoved += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.ReferenceRemoved -= value;  
			}
		}
		/// <summary>
		/// ImportEventHandler is shared with ImportRemoved.
		/// </summary>
		[Description("Occurs when an import is added to a project."), 
		Category("Project")]
		public event ImportEventHandler ImportAdded
		{
			add 
			{
				AddHandler(value);
				EventNexus.ImportAdded += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.ImportAdded -= value;  
			}
		}
		[Description("Occurs when an import is removed from a project."), 
		Category("Project")]
		public event ImportEventHandler ImportRemoved
		{
			add 
			{
				AddHandler(value);
				EventNexus.ImportRemoved += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.ImportRemoved -= value;  
			}
		}
		#endregion
		#region Popup Menu Events
		/// <summary>
		/// Counted and forwarded like the other events. Any menu items are added by the handlers to
		/// data supplied by EventNexus.
		/// </summary>
		[Description("Occurs when a member popup menu appears. Handlers may add custom menu items to participate on this special menu."),
		Category("ZenmeRix")]
		public event PopupMemberMenuEventHandler PopupMemberMenu 
		{
			add 
			{
				AddHandler(value);
				EventNexus.PopupMemberMenu += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.PopupMemberMenu -= value;  
			}
		}
		#endregion
		#region Link Events
		/// <summary>
		/// The three linked identifier events have no Description or Category, so the property grid
		/// lists them under its default category. They share LinkedIdentifierEventHandler, so one
		/// handler for all three reaches count 3.
		/// </summary>
		public event LinkedIdentifierEventHandler LinkedIdentifierActivated
		{
			add 
			{
				AddHandler(value);
				EventNexus.LinkedIdentifierActivated += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.LinkedIdentifierActivated -= value;  
			}
		}
		public event LinkedIdentifierEventHandler LinkedIdentifierDeactivated
		{
			add 
			{
				AddHandler(value);
				EventNexus.LinkedIdentifierDeactivated += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.LinkedIdentifierDeactivated -= value;  
			}
		}
		/// <summary>
		/// Same delegate type as the two events above, forwarded to
		/// EventNexus.LinkedIdentifierChanged.
		/// </summary>
		public event LinkedIdentifierEventHandler LinkedIdentifierChanged
		{
			add 
			{
				AddHandler(value);
				EventNexus.LinkedIdentifierChanged += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.LinkedIdentifierChanged -= value;  
			}
		}
		#endregion
		#region Key Events
		/// <summary>
		/// Category "IDE" places this event with VisualStudioActivated and VisualStudioDeactivated
		/// in the property grid.
		/// </summary>
		[Description("Occurs when a key is pressed in the IDE."), 
		Category("IDE")]
		public event KeyPressedEventHandler KeyPressed
		{
			add 
			{
				AddHandler(value);
				EventNexus.KeyPressed += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.KeyPressed -= value;  
			}
		}
		#endregion
		#region IDE Events
		/// <summary>
		/// Both Visual Studio activation events use DefaultHandler and add to the same per-delegate
		/// counts as the other DefaultHandler events.
		/// </summary>
		[Description("Occurs immediately after Visual Studio .NET becomes active."), 
		Category("IDE")]
		public event DefaultHandler VisualStudioActivated
		{
			add 
			{
				AddHandler(value);
				EventNexus.VisualStudioActivated += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.VisualStudioActivated -= value;  
			}
		}
		[Description("Occurs immediately after Visual Studio .NET becomes inactive."), 
		Category("IDE")]
		public event DefaultHandler VisualStudioDeactivated
		{
			add 
			{
				AddHandler(value);
				EventNexus.VisualStudioDeactivated += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.VisualStudioDeactivated -= value;  
			}
		}
		#endregion
		#region System Clipboard Events
		/// <summary>
		/// Single event in the System category, forwarded to EventNexus.ClipboardChanged.
		/// </summary>
		[Description("Occurs when data is cut or copied to the clipboard."), 
		Category("System")]
		public event ClipboardChangedEventHandler ClipboardChanged
		{
			add 
			{
				AddHandler(value);
				EventNexus.ClipboardChanged += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.ClipboardChanged -= value;  
			}
		}
		#endregion
		#region Undo & Redo Events
		/// <summary>
		/// The four undo and redo events each have their own delegate type, so none of their
		/// handlers share keys.
		/// </summary>
		[Description("Occurs immediately before undo is about to execute."), 
		Category("Undo & Redo")]
		public event UndoExecutingEventHandler UndoExecuting 
		{
			add 
			{
				AddHandler(value);
				EventNexus.UndoExecuting += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.UndoExecuting -= value;  
			}
		}
		[Description("Occurs immediately after undo is executed."), 
		Category("Undo & Redo")]
		public event UndoExecutedEventHandler UndoExecuted 
		{
			add 
			{
				AddHandler(value);
				EventNexus.UndoExecuted += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.UndoExecuted -= value;  
			}
		}
		[Description("Occurs immediately before redo is about to execute."), 
		Category("Undo & Redo")]
		public event RedoExecutingEventHandler RedoExecuting 
		{
			add 
			{
				AddHandler(value);
				EventNexus.RedoExecuting += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.RedoExecuting -= value;  
			}
		}
		[Description("Occurs immediately after redo is executed."), 
		Category("Undo & Redo")]
		public event RedoExecutedEventHandler RedoExecuted 
		{
			add 
			{
				AddHandler(value);
				EventNexus.RedoExecuted += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.RedoExecuted -= value;  
			}
		}
		#endregion
		#region Options
		/// <summary>
		/// LanguageOptionsChangedEventHandler is separate from the OptionsChangedEventHandler used
		/// by OptionsChanged above.
		/// </summary>
		[Description("Occurs immediately after the Visual Studio options for a language have changed."), 
		Category("Options")]
		public event LanguageOptionsChangedEventHandler LanguageOptionsChanged
		{
			add 
			{
				AddHandler(value);
				EventNexus.LanguageOptionsChanged += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.LanguageOptionsChanged -= value;  
			}
		}
		#endregion
		#region Obsolete Commands
		/// <summary>
		/// Obsolete marks this event as superseded, with a message pointing to CommandExecuting.
		/// Browsable(false) and EditorBrowsable(Never) hide it from the property grid and from
		/// IntelliSense. Subscriptions still work and go to EventNexus.BeforeCommandExecute, which
		/// is not the event CommandExecuting uses.
		/// </summary>
		[Description("Occurs before an IDE command is executed."), Category("Command"), Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use CommandExecuting")]
		public event BeforeExecuteEventHandler BeforeExecuteCommand
		{
			add 
			{
				AddHandler(value);
				EventNexus.BeforeCommandExecute += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.BeforeCommandExecute -= value;  
			}
		}

		/// <summary>
		/// Hidden and marked obsolete in the same way as BeforeExecuteCommand. It forwards to
		/// EventNexus.AfterCommandExecute, not to the CommandExecuted event named in its message.
		/// </summary>
		[Description("Occurs after an IDE command is executed."), Category("Command"), Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		[Obsolete("Use CommandExecuted")]
		public event AfterExecuteEventHandler AfterExecuteCommand
		{
			add 
			{
				AddHandler(value);
				EventNexus.AfterCommandExecute += value;  
			}
			remove 
			{
				RemoveHandler(value);
				EventNexus.AfterCommandExecute -= value;  
			}
		}
		#endregion
		#endregion
	}
}
