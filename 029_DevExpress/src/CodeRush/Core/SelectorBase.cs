/*
 * A base component for editor selectors that listens to editor-wide events, filters them by the
 * selector's state and passes them to overridable hooks. Initialize subscribes the handlers and
 * marks the selector inactive, and Dispose unsubscribes them. Start records the view and document
 * to work on, and IsVisible compares that view with the editor's active one. Apart from Start, the
 * public actions are empty virtual methods for subclasses to fill in.
 */
using System.ComponentModel;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.Core {
	public class SelectorBase : Component, ISupportInitialize {
		#region Common Selector Fields and Properties
		private Container components;
		private bool _IsActive;
		private bool _IsModalMode;
		private bool _InSuspendState;
		#endregion
		protected TextView _ActiveView;
		protected TextDocument _ActiveDocument;
		#region Selector Constructors

		public SelectorBase(System.ComponentModel.IContainer container) {
			container.Add(this);
			InitializeComponent();
		}

		public SelectorBase() {
			InitializeComponent();
		}
		#endregion

		protected override void Dispose(bool disposing) {
			if (disposing) {
				// Detaching the handlers here means the event source no longer references or calls
				// this selector once it is disposed.
				FinlizeEvents();
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Initialization
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
		}
		protected virtual void Initialize() {
			InitializeEvents();
			// A newly initialized selector is inactive, so the key, refactoring and paint handlers
			// ignore events until SetActiveCore(true) is called.
			SetActiveCore(false);
		}

		private void InitializeEvents() {
			EventNexus.KeyPressed += new KeyPressedEventHandler(EventNexus_KeyPressed);
			EventNexus.RefactoringActivated += new RefactoringActivationEventHandler(EventNexus_RefactoringActivated);
			EventNexus.DocumentClosing += new DocumentEventHandler(EventNexus_DocumentClosing);
			EventNexus.EditorPaintBackground += new EditorPaintEventHandler(EventNexus_EditorPaintBackground);
		}
		/// <summary>
		/// Each removal builds a delegate for the same method and instance as InitializeEvents did,
		/// and delegate equality makes that remove the earlier subscription.
		/// </summary>
		private void FinlizeEvents() {
			EventNexus.KeyPressed -= new KeyPressedEventHandler(EventNexus_KeyPressed);
			EventNexus.RefactoringActivated -= new RefactoringActivationEventHandler(EventNexus_RefactoringActivated);
			EventNexus.DocumentClosing -= new DocumentEventHandler(EventNexus_DocumentClosing);
			EventNexus.EditorPaintBackground -= new EditorPaintEventHandler(EventNexus_EditorPaintBackground);
		}

		#endregion

		#region ISupportInitialize Members

		public virtual void BeginInit() {
		}

		public virtual void EndInit() {
		}

		#endregion

		#region Common Selector Methods

		protected void SetActiveCore(bool active) {
			_IsActive = active;
		}
		protected virtual void OnKeyPressed(int keyCode) {
			return;
		}

		protected virtual void OnCanceled() {
			return;
		}

		protected virtual void OnStopped() {
			return;
		}

		protected virtual void OnPaint(EditorPaintEventArgs ea) {
			return;
		}

		protected virtual void OnDocumentClosing(DocumentEventArgs ea) {
			return;
		}

		public virtual void Start() {
			// With no active text view, the call returns without recording anything, so IsVisible
			// stays as it was.
			TextView activeView = CodeRush.TextViews.Active;
			if (activeView == null)
				return;
			Start(activeView);
		}

		/// <summary>
		/// The view must not be null, because its TextDocument is read straight away.
		/// </summary>
		public virtual void Start(TextView view) {
			this._ActiveView = view;
			this._ActiveDocument = view.TextDocument;
		}

		public virtual void Stop() {
			return;
		}
		public virtual void FocusNext() {
			return;
		}

		public virtual void FocusPrevious() {
			return;
		}

		public virtual void Accept() {
			return;
		}

		public virtual void AcceptAll() {
			return;
		}

		public virtual void Cancel() {
			return;
		}

		public virtual void Suspend() {
			return;
		}

		public virtual void Resume() {
			return;
		}
		#endregion

		#region Common Selector Properties

		[Browsable(false)]
		[Category("Behaviour")]
		[Description("Gets the status of selector. Returns true if this selector is active, otherwise returns false.")]
		public bool IsActive {
			get { return _IsActive; }
		}

		[Browsable(false)]
		[Category("Behaviour")]
		[Description("Gets or sets if current selector is displayed on the TextView.")]
		public bool IsVisible {
			// This is false before any Start, because _ActiveView is still null then.
			get { return _ActiveView != null && _ActiveView == CodeRush.Documents.ActiveTextView; }
		}

		[Browsable(false)]
		[Category("Behaviour")]
		[Description("Gets the suspend state of selector.")]
		public bool InSuspendState {
			get { return _InSuspendState; }
			set { _InSuspendState = value; }
		}
		[Browsable(true)]
		[Description("Gets the mode of selector. Returns true if selector is in modal mode. This means that all pressed keys except for selector actions will not go to VS editor.")]
		[Category("Behaviour")]
		public bool IsModalMode {
			get { return _IsModalMode; }
			set {
				if (_IsModalMode == value)
					return;
				_IsModalMode = value;
			}
		}
		#endregion
		private void EventNexus_KeyPressed(KeyPressedEventArgs ea) {
			// Keys count only when the selector is both active and shown in the current text view.
			if (!IsActive || !IsVisible) return;

			// In modal mode the key is eaten so it does not reach the editor, unless the selector
			// is suspended; OnKeyPressed runs in both cases.
			if (IsModalMode && !InSuspendState)
				ea.EatKey();

			OnKeyPressed(ea.KeyCode);
		}

		private void EventNexus_RefactoringActivated(RefactoringActivationEventArgs ea) {

			if (!IsActive) return;
			// Activating any refactoring stops an active selector.
			Stop();
		}

		private void EventNexus_EditorPaintBackground(EditorPaintEventArgs ea) {
			// Unlike key handling, painting is also skipped while the selector is suspended.
			if (!IsActive || !IsVisible || InSuspendState) return;

			this.OnPaint(ea);
		}

		private void EventNexus_DocumentClosing(DocumentEventArgs ea) {
			// This is forwarded whatever the selector's state and whichever document is closing,
			// so overrides must filter for themselves.
			OnDocumentClosing(ea);
		}
	}
}
