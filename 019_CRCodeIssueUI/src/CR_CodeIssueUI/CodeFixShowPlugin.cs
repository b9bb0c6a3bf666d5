/*
 * Shows and hides the code-fix hint in the editor in response to editor, keyboard and IDE events,
 * through the shared CodeFixHintManager singleton. A hover shows the hint only when the options
 * allow it and a real pointer movement came before the hover. The _PreviousWasMouseMove flag is
 * set by a mouse move to new coordinates and cleared by clicks, typing, key presses, context
 * menus, modal dialogs, mouse leave and deactivation. InitializePlugIn registers the options
 * handler and the EventNexus handlers, and FinalizePlugIn removes those handlers, stops the
 * options instance and then clears the manager singleton.
 */
using System;
using System.ComponentModel;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.VSCore;

namespace CR_CodeIssueUI
{
	public class CodeFixShowPlugin : StandardPlugIn
	{
		/// <summary>
		/// True only after a mouse move to new coordinates; while it is false a hover shows
		/// nothing, so hovering right after typing or clicking does not open the hint.
		/// </summary>
		private bool _PreviousWasMouseMove;
		/// <summary>
		/// Last pointer coordinates seen by EditorMouseMove, used to ignore move events that repeat
		/// the same position.
		/// </summary>
		private int _LastXPosition;
		private int _LastYPosition;
		private IContainer components;

		public CodeFixShowPlugin()
		{
			InitializeComponent();
		}

		private CodeFixHintManager CodeFixHintManager
		{
			get
			{
				return CodeFixHintManager.Instance;
			}
		}

		private CodeIssueUIOptionsImpl Options
		{
			get
			{
				return CodeIssueUIOptionsImpl.Instance;
			}
		}

		public static void ShowCodeFixHintAtCaret()
		{
			ShowCodeFixHintAtCaret(null);
		}

		/// <summary>
		/// Static, so it can be called without a plug-in instance; it does nothing when no text
		/// view is active.
		/// </summary>
		public static void ShowCodeFixHintAtCaret(CodeIssue issue)
		{
			TextView activeTextView = CodeRush.TextViews.Active;
			if (activeTextView == null)
				return;
			
			CodeFixHintManager.Instance.ShowCodeFixHintAtCaret(issue, activeTextView);
		}

		#region Initialization

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
			StartOptions();
			EventNexus.KeyPressed += new KeyPressedEventHandler(EventNexus_KeyPressed);
			EventNexus.EditorMouseLeave += new EditorEventHandler(EventNexus_EditorMouseLeave);
			EventNexus.EditorContextMenuShowing += new EditorContextMenuShowingEventHandler(EventNexus_EditorContextMenuShowing);
			EventNexus.ModalDialogActivated += new SimpleEventHandler(EventNexus_ModalDialogActivated);
		}

		/// <summary>
		/// Removing a freshly created delegate detaches the handler added in InitializePlugIn,
		/// because delegate equality compares the target and the method.
		/// </summary>
		public override void FinalizePlugIn()
		{
			StopOptions();
			EventNexus.KeyPressed -= new KeyPressedEventHandler(EventNexus_KeyPressed);
			EventNexus.EditorMouseLeave -= new EditorEventHandler(EventNexus_EditorMouseLeave);
			EventNexus.EditorContextMenuShowing -= new EditorContextMenuShowingEventHandler(EventNexus_EditorContextMenuShowing);
			EventNexus.ModalDialogActivated -= new SimpleEventHandler(EventNexus_ModalDialogActivated);

			CodeFixHintManager.ClearInstance();
			base.FinalizePlugIn();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			((ISupportInitialize)this).BeginInit();
			this.DocumentClosing += new DocumentEventHandler(CodeFixShowPlugin_DocumentClosing);
			this.EditorMouseHover += new EditorMouseHoverEventHandler(CodeFixShowPlugin_EditorMouseHover);
			this.EditorMouseDown += new EditorMouseEventHandler(CodeFixShowPlugin_EditorMouseDown);
			this.EditorMouseMove += new EditorMouseEventHandler(CodeFixShowPlugin_EditorMouseMove);
			this.EditorScrolled += new EditorScrolledEventHandler(CodeFixShowPlugin_EditorScrolled);
			this.TextChanged += new TextChangedEventHandler(CodeFixShowPlugin_TextChanged);
			this.TextViewDeactivated += new TextViewHandler(CodeFixShowPlugin_TextViewDeactivated);
			this.VisualStudioDeactivated += new DefaultHandler(CodeFixShowPlugin_VisualStudioDeactivated);
			((ISupportInitialize)this).EndInit();
		}

		#endregion
		#region Options handling

		private void StartOptions()
		{
			CodeIssueUIOptionsImpl.Instance.AddChangedHandler(new EventHandler(_Options_Changed));
		}

		private void StopOptions()
		{
			CodeIssueUIOptionsImpl.StopInstance();
		}

		#endregion

		#region Helpers 
		
		private void HideHint()
		{
			CodeFixHintManager.HideHint();
		}

		private void HideIfMouseNotInArea()
		{
			CodeFixHintManager.HideIfMouseNotInArea(null);
		}

		#endregion
		#region Editor handlers

		private void CodeFixShowPlugin_EditorMouseHover(EditorMouseHoverEventArgs ea)
		{
			if (Options.IsEnabled && Options.ShowCodeFixHint && _PreviousWasMouseMove)
			{
				CodeFixHintManager.ShowCodeFixHint(ea.TextView);
			}
		}

		private void CodeFixShowPlugin_EditorMouseDown(EditorMouseEventArgs ea)
		{
			HideHint();
			
			_PreviousWasMouseMove = false;
		}

		/// <summary>
		/// A hint whose NavigateDirection is not None survives scrolling; any other hint is hidden.
		/// </summary>
		private void CodeFixShowPlugin_EditorScrolled(EditorScrolledEventArgs ea)
		{
			if (CodeFixHintManager.Hint != null && CodeFixHintManager.Hint.NavigateDirection != NavigateDirection.None)
				return;

			HideHint();
		}

		private void CodeFixShowPlugin_TextChanged(TextChangedEventArgs ea)
		{
			HideHint();
			
			_PreviousWasMouseMove = false;
		}

		private void CodeFixShowPlugin_DocumentClosing(DocumentEventArgs ea)
		{
			HideHint();
		}

		/// <summary>
		/// Any key press clears the move flag; Escape is also consumed while the zoom window is
		/// active, so only the window closes and the editor does not handle the key.
		/// </summary>
		private void EventNexus_KeyPressed(KeyPressedEventArgs ea)
		{
			_PreviousWasMouseMove = false;
			
			if (ea.KeyCode == (int)System.Windows.Forms.Keys.Escape && DocumentBarZoomWindow.IsActive)
			{
				ea.EatKey();
				DocumentBarZoomWindow.HideWindow(CloseHintMode.ForceClosing);
			}
		}

		private void CodeFixShowPlugin_VisualStudioDeactivated()
		{
			HideHint();
			
			_PreviousWasMouseMove = false;
		}

		private void EventNexus_EditorContextMenuShowing(EditorContextMenuShowingEventArgs ea)
		{
			HideHint();
			
			_PreviousWasMouseMove = false;
		}

		private void EventNexus_ModalDialogActivated(EventArgs ea)
		{
			HideHint();
			
			_PreviousWasMouseMove = false;
		}

		/// <summary>
		/// Hides only when the mouse is outside the hint area, passing no text view.
		/// </summary>
		private void EventNexus_EditorMouseLeave(EditorEventArgs ea)
		{
			HideIfMouseNotInArea();
			
			_PreviousWasMouseMove = false;
		}

		private void CodeFixShowPlugin_TextViewDeactivated(TextViewEventArgs ea)
		{
			HideIfMouseNotInArea();
			
			_PreviousWasMouseMove = false;
		}

		/// <summary>
		/// The area check runs on every move event, but only a change of coordinates arms the flag.
		/// For example, a second move reported at the same (10, 20) returns early and leaves the
		/// flag unchanged.
		/// </summary>
		private void CodeFixShowPlugin_EditorMouseMove(EditorMouseEventArgs ea)
		{
			CodeFixHintManager.HideIfMouseNotInArea(ea.TextView);

			if (_LastXPosition == ea.X && _LastYPosition == ea.Y)
				return;

			_LastXPosition = ea.X;
			_LastYPosition = ea.Y;

			_PreviousWasMouseMove = true;
		}

		/// <summary>
		/// Only disabling the feature hides the hint; enabling it shows nothing until the next
		/// hover.
		/// </summary>
		private void _Options_Changed(object sender, EventArgs ea)
		{
			if (!Options.IsEnabled)
			{
				HideHint();
			}
		}

		#endregion
	}
}
