/*
 * Implements an abstract editor picker component that, once started on a text view, routes
 * navigation, check, accept and cancel requests to virtual hooks for subclasses. The constructor
 * subscribes only to menu-shown notifications; the one-time EndInit calls OnInit, which subscribes
 * to document-closing, paint, key and view-activation events and starts the picker inactive. Start
 * records the view and its document, then registers the picker through Activate; Deactivate
 * unregisters it. Each public navigation, check, accept and cancel call takes effect only while
 * the picker is active and its view is the editor's active view.
 */
namespace DevExpress.CodeRush.Core
{
	using System.ComponentModel;
	using System.Runtime.CompilerServices;
	using DevExpress.CodeRush.Win32.Interfaces;

	[ToolboxItem(false)]
	public abstract class PickerBase : Component, ISupportInitialize
	{
		#region Constructors...
		public PickerBase(IContainer container)
			: base()
		{
			// Adding to the container lets the container dispose this component along with its
			// other components, which runs the unsubscription in Dispose.
			container.Add(this);
			InitializeComponent();
		}
		public PickerBase()
			: base()
		{
			InitializeComponent();
		}
		/// <summary>
		/// Only the menu-shown handler is attached here; the remaining editor events are attached
		/// later by OnInit during EndInit.
		/// </summary>
		private void InitializeComponent()
		{
			SubscribeEvents();
			components = new System.ComponentModel.Container();
		}
		#endregion

		#region Members...
		private System.ComponentModel.Container components;
		private bool _IsActive = false;
		private bool _IsModalMode = false;
		private TextView _ActiveView;
		private TextDocument _ActiveDocument;
		private InitializeState _Initialized = InitializeState.Uninitialized;
		#endregion

		#region ISupportInitialize Members...
		void ISupportInitialize.BeginInit()
		{
		}

		void ISupportInitialize.EndInit()
		{
			// EndInit runs OnInit once: the state is Initializing while OnInit runs and becomes
			// Initialized even if OnInit throws, so a failed OnInit is never retried.
			if (_Initialized != InitializeState.Uninitialized)
				return;
			_Initialized = InitializeState.Initializing;
			try
			{
				OnInit();
			}
			finally
			{
				_Initialized = InitializeState.Initialized;
			}
		}
		#endregion

		#region Dispose
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The menu-shown handler attached in the constructor is removed here, and
				// OnDispose removes the handlers OnInit attached, so overrides of either hook
				// should call the base version.
				UnSubscribeEvents();
				OnDispose();
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Event Helpers
		private void SubscribeEvents()
		{
			EventNexus.MenuShown += new AccessibleEventHandler(ehMenuShown);
		}
		private void UnSubscribeEvents()
		{
			EventNexus.MenuShown -= new AccessibleEventHandler(ehMenuShown);
		}
		/// <summary>
		/// An opening menu cancels an active picker, though Cancel raises Cancelled only while the
		/// picker's view is also the active one.
		/// </summary>
		private void ehMenuShown(IAccessible @object)
		{
			if (!this.IsActive)
				return;
			Cancel();
		}
		/// <summary>
		/// Calls OnCancel directly, without the IsActive and IsVisible checks that Cancel applies.
		/// </summary>
		private void ehDocumentClosing(DocumentEventArgs ea)
		{
			if (ea.Document == _ActiveDocument)
				OnCancel();
		}
		private void ehEditorPaintForeground(EditorPaintEventArgs ea)
		{
			// Painting is forwarded only for the picker's own view, and only while that view is
			// active.
			if (IsActive && IsVisible && (ea.TextView == _ActiveView))
				OnPaint(ea);
		}
		private void ehKeyPressed(KeyPressedEventArgs ea)
		{
			// In modal mode every key press is swallowed while the picker is active and visible.
			if (IsActive && IsVisible && IsModalMode)
				ea.EatKey();
		}
		private void ehTextViewActivated(TextViewEventArgs ea)
		{
			if (!IsActive)
				return;
			// Returning to the picker's view shows hinting again; switching to any other view
			// hides it.
			if (ActiveView == ea.TextView)
				ShowHinting();
			else
				HideHinting();
		}
		#endregion

		#region Protected Virtual Members...
		protected virtual void OnDispose()
		{
			EventNexus.DocumentClosing -= new DocumentEventHandler(ehDocumentClosing);
			EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(ehEditorPaintForeground);
			EventNexus.KeyPressed -= new KeyPressedEventHandler(ehKeyPressed);
			EventNexus.TextViewActivated -= new TextViewHandler(ehTextViewActivated);
		}
		/// <summary>
		/// Overrides must call this base method to get the editor event subscriptions and the
		/// initial inactive state.
		/// </summary>
		protected virtual void OnInit()
		{
			EventNexus.DocumentClosing += new DocumentEventHandler(ehDocumentClosing);
			EventNexus.EditorPaintForeground += new EditorPaintEventHandler(ehEditorPaintForeground);
			EventNexus.KeyPressed += new KeyPressedEventHandler(ehKeyPressed);
			EventNexus.TextViewActivated += new TextViewHandler(ehTextViewActivated);
			SetActiveCore(false);
		}
		protected virtual void OnActivate() { }
		protected virtual void OnDeactivate() { }
		protected virtual void OnMoveDown(int steps) { }
		protected virtual void OnMoveUp(int steps) { }
		protected virtual void OnMovePageDown() { }
		protected virtual void OnMovePageUp() { }
		protected virtual void OnMoveHome() { }
		protected virtual void OnMoveEnd() { }
		protected virtual void OnMoveLeft(int steps) { }
		protected virtual void OnMoveRight(int steps) { }
		protected virtual void OnFocusPrevious(int steps) { }
		protected virtual void OnFocusNext(int steps) { }
		protected virtual void OnCheck() { }
		/// <summary>
		/// Raises Accepted; an override that skips the base call suppresses the event.
		/// </summary>
		protected virtual void OnAccept()
		{
			if (Accepted != null)
				Accepted(this, System.EventArgs.Empty);
		}
		protected virtual void OnCancel()
		{
			if (Cancelled != null)
				Cancelled(this, System.EventArgs.Empty);
		}
		protected virtual void OnStop() { }
		protected virtual void OnPaint(EditorPaintEventArgs ea) { }
		protected virtual void ShowHinting() { }
		protected virtual void HideHinting() { }
		#endregion

		#region Protected Internal Members...
		protected void SetActiveCore(bool active)
		{
			_IsActive = active;
		}
		/// <summary>
		/// Both fields are cleared first, so a null view leaves no stale view or document; the
		/// document always comes from the given view.
		/// </summary>
		protected void SetActiveView(TextView view)
		{
			_ActiveView = null;
			_ActiveDocument = null;
			if (view == null)
			return;
			_ActiveView = view;
			_ActiveDocument = view.TextDocument;
		}
		/// <summary>
		/// Synchronized locks on this instance; the flag is set before registration here and
		/// cleared only after unregistration in Deactivate, so it stays true for as long as the
		/// picker is registered.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void Activate()
		{
			SetActiveCore(true);
			CodeRush.Refactoring.ActivatePicker(this);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void Deactivate()
		{
			CodeRush.Refactoring.DeactivatePicker(this);
			SetActiveCore(false);
		}
		#endregion

		#region Protected Helper Members...
		protected bool Initialized
		{
			get { return _Initialized == InitializeState.Initialized; }
		}
		/// <summary>
		/// All Supports properties default to false, so a subclass must override them to enable
		/// moves; Home, End, PageUp and PageDown also depend on vertical support.
		/// </summary>
		protected virtual bool SupportsVerticalMoves
		{
			get { return false; }
		}
		protected virtual bool SupportsHorizontalMoves
		{
			get { return false; }
		}
		protected virtual bool SupportsChecks
		{
			get { return false; }
		}
		protected virtual bool SupportsFocusing
		{
			get { return false; }
		}
		#endregion

		#region Public API...
		public void MoveDown()
		{
			MoveDown(1);
		}
		public void MoveDown(int steps)
		{
			if (!SupportsVerticalMoves)
				return;
			if (IsActive && IsVisible)
				OnMoveDown(steps);
		}
		public void MoveUp()
		{
			MoveUp(1);
		}
		public void MoveUp(int steps)
		{
			if (!SupportsVerticalMoves)
				return;
			if (IsActive && IsVisible)
				OnMoveUp(steps);
		}
		public void MoveLeft()
		{
			if (!SupportsHorizontalMoves)
				return;
			if (IsActive && IsVisible)
				OnMoveLeft(1);
		}
		public void MoveRight()
		{
			if (!SupportsHorizontalMoves)
				return;
			if (IsActive && IsVisible)
				OnMoveRight(1);
		}
		public void MovePageDown()
		{
			if (!SupportsVerticalMoves)
				return;
			if (IsActive && IsVisible)
				OnMovePageDown();
		}
		public void MovePageUp()
		{
			if (!SupportsVerticalMoves)
				return;
			if (IsActive && IsVisible)
				OnMovePageUp();
		}
		public void MoveEnd()
		{
			if (!SupportsVerticalMoves)
				return;
			if (IsActive && IsVisible)
				OnMoveEnd();
		}
		public void MoveHome()
		{
			if (!SupportsVerticalMoves)
				return;
			if (IsActive && IsVisible)
				OnMoveHome();
		}
		public void FocusPrevious()
		{
			if (!SupportsFocusing)
				return;
			if (IsActive && IsVisible)
				OnFocusPrevious(1);
		}
		public void FocusNext()
		{
			if (!SupportsFocusing)
				return;
			if (IsActive && IsVisible)
				OnFocusNext(1);
		}
		public void Check()
		{
			if (!SupportsChecks)
				return;
			if (IsActive && IsVisible)
				OnCheck();
		}
		public void Accept()
		{
			if (IsActive && IsVisible)
				OnAccept();
		}
		public void Cancel()
		{
			if (IsActive && IsVisible)
				OnCancel();
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void AcceptAll()
		{
		}
		/// <summary>
		/// Throws unless the view is non-null, the picker is inactive and CodeRush is initialized;
		/// the view is recorded before Activate registers the picker.
		/// </summary>
		protected void InternalStart(TextView view)
		{
			if (view == null)
				throw new System.ArgumentNullException("view");
			if (IsActive)
				throw new System.InvalidOperationException("Cannot start target picker because it is already active.");
			if (!CodeRush.Initialized)
				throw new System.InvalidOperationException("Cannot start target picker the ZenmeRix is not initialized.");
			SetActiveView(view);
			Activate();
		}
		public virtual void Start()
		{
			// Uses the currently active text view; if none exists, InternalStart throws
			// ArgumentNullException.
			Start(CodeRush.TextViews.Active);
		}
		public virtual void Start(TextView view)
		{
			InternalStart(view);
		}
		/// <summary>
		/// Calls OnStop only when active; it does not clear IsActive itself, which happens only
		/// through Deactivate.
		/// </summary>
		public void Stop()
		{
			if (!IsActive)
			return;
			OnStop();
		}
		public abstract void Refresh();
		#endregion

		#region Protected Helper Enums...
		protected enum InitializeState : byte
		{
			Uninitialized,
			Initializing,
			Initialized
		}
		#endregion

		#region Public Properties...
		[Browsable(false)]
		public bool IsActive
		{
			get { return _IsActive; }
		}
		[Browsable(false)]
		public bool IsVisible
		{
			// Recomputed on each read, so it turns false when the user switches to another view
			// even while IsActive remains true.
			get { return (_ActiveView != null) && (_ActiveView == CodeRush.TextViews.Active); }
		}
		[Browsable(true)]
		public bool IsModalMode
		{
			get { return _IsModalMode; }
			set
			{
				if (_IsModalMode == value)
					return;
				_IsModalMode = value;
			}
		}
		[Browsable(false)]
		public TextView ActiveView
		{
			get { return _ActiveView; }
		}
		[Browsable(false)]
		public TextDocument ActiveDocument
		{
			get { return _ActiveDocument; }
		}
		#endregion

		#region Public Events...
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public event System.EventHandler Accepted;
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public event System.EventHandler Cancelled;
		#endregion

		#region Deprecated Members...
		/// <summary>
		/// Forwards to MoveUp with the same step count, so the vertical-support and visibility
		/// checks still apply.
		/// </summary>
		[System.Obsolete("Use PickerBase.MoveUp"), EditorBrowsable(EditorBrowsableState.Never)]
		public void JumpUp(int step)
		{
			MoveUp(step);
		}
		[System.Obsolete("Use PickerBase.MoveDown"), EditorBrowsable(EditorBrowsableState.Never)]
		public void JumpDown(int step)
		{
			MoveDown(step);
		}
		#endregion
	}
}
