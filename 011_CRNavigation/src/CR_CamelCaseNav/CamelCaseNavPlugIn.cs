/*
 * Moves the caret, extends the selection or deletes by camel-case parts of an identifier in the
 * active CodeRush editor. InitializeComponent creates eight actions and wires each to a handler.
 * Every handler calls CamelCaseLeftExecute or CamelCaseRightExecute, which take the text on that
 * side of the caret, split it into parts with a cached append strategy, and move the caret by the
 * length of the part next to it. If the neighbouring character is not an identifier character,
 * they fall back to a word move. They report that fallback, or an empty split, through the
 * shouldReturn flag, and the handler then skips its follow-up step: logging the feature, or
 * deleting.
 */
using System;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Menus;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Localization;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace CR_CamelCaseNav {
    // ReSharper disable once UnusedMember.Global - this class is instantiated by CodeRush.
    public class CamelCaseNavPlugIn : StandardPlugIn {
        DevExpress.CodeRush.Core.Action actCamelCaseLeft;
        DevExpress.CodeRush.Core.Action actCamelCaseRight;
        DevExpress.CodeRush.Core.Action actCamelCaseDeleteLeft;
        DevExpress.CodeRush.Core.Action actCamelCaseDeleteRight;
        DevExpress.CodeRush.Core.Action actCamelCaseLeftExtend;
        DevExpress.CodeRush.Core.Action actCamelCaseRightExtend;
        private IContainer components;
        DevExpress.CodeRush.Core.Action actCamelCaseSelectLeft;
        DevExpress.CodeRush.Core.Action actCamelCaseSelectRight;
        /// <summary>
        /// Built on the first GetAppendStrategy call and reused for every later split.
        /// </summary>
        private AppendStrategyBase _Strategy;
        private const char CHAR_Underscore   = '_';

        public CamelCaseNavPlugIn()
            : base() {
            InitializeComponent();

            LoadUserInterfaceText();
        }

        void LoadUserInterfaceText() {
            actCamelCaseLeft.Description = Loc.GetString(429, "Moves the caret to the next lower case to upper case transition, to the left of the caret.");
            actCamelCaseRight.Description = Loc.GetString(430, "Moves the caret to the next lower case to upper case transition, to the right of the caret.");
        }

        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(CamelCaseNavPlugIn));
            actCamelCaseLeft = new DevExpress.CodeRush.Core.Action(components);
            actCamelCaseRight = new DevExpress.CodeRush.Core.Action(components);
            actCamelCaseDeleteLeft = new DevExpress.CodeRush.Core.Action(components);
            actCamelCaseDeleteRight = new DevExpress.CodeRush.Core.Action(components);
            actCamelCaseLeftExtend = new DevExpress.CodeRush.Core.Action(components);
            actCamelCaseRightExtend = new DevExpress.CodeRush.Core.Action(components);
            actCamelCaseSelectLeft = new DevExpress.CodeRush.Core.Action(components);
            actCamelCaseSelectRight = new DevExpress.CodeRush.Core.Action(components);
            ((System.ComponentModel.ISupportInitialize)(actCamelCaseLeft)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(actCamelCaseRight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(actCamelCaseDeleteLeft)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(actCamelCaseDeleteRight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(actCamelCaseLeftExtend)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(actCamelCaseRightExtend)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(actCamelCaseSelectLeft)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(actCamelCaseSelectRight)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // actCamelCaseLeft
            // 
            this.actCamelCaseLeft.ActionName = "CamelCaseLeft";
            this.actCamelCaseLeft.ButtonText = "CamelCaseLeft";
            this.actCamelCaseLeft.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actCamelCaseLeft.Description = "Moves the caret to the next lower case to upper case transition, to the left of t" +
    "he caret.";
            this.actCamelCaseLeft.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.actCamelCaseLeft.ToolbarItem.ButtonIsPressed = false;
            this.actCamelCaseLeft.ToolbarItem.Image = ((System.Drawing.Bitmap)(null));
            this.actCamelCaseLeft.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actCamelCaseLeft_Execute);
            this.actCamelCaseLeft.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actCamelCase_CheckAvailability);
			//
			// actCamelCaseRight
			//
            this.actCamelCaseRight.ActionName = "CamelCaseRight";
            this.actCamelCaseRight.ButtonText = "CamelCaseRight";
            this.actCamelCaseRight.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actCamelCaseRight.Description = "Moves the caret to the next lower case to upper case transition, to the right of " +
    "the caret.";
            this.actCamelCaseRight.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.actCamelCaseRight.ToolbarItem.ButtonIsPressed = false;
            this.actCamelCaseRight.ToolbarItem.Image = ((System.Drawing.Bitmap)(null));
            this.actCamelCaseRight.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actCamelCaseRight_Execute);
            this.actCamelCaseRight.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actCamelCase_CheckAvailability);
			//
			// actCamelCaseDeleteLeft
			//
            this.actCamelCaseDeleteLeft.ActionName = "CamelCaseDeleteLeft";
            this.actCamelCaseDeleteLeft.ButtonText = "CamelCaseDeleteLeft";
            this.actCamelCaseDeleteLeft.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actCamelCaseDeleteLeft.Description = "Deletes the camel-case word to the left of the caret.";
            this.actCamelCaseDeleteLeft.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.actCamelCaseDeleteLeft.ToolbarItem.ButtonIsPressed = false;
            this.actCamelCaseDeleteLeft.ToolbarItem.Image = ((System.Drawing.Bitmap)(null));
            this.actCamelCaseDeleteLeft.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actCamelCaseDeleteLeft_Execute);
            this.actCamelCaseDeleteLeft.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actCamelCase_CheckAvailability);
			//
			// actCamelCaseDeleteRight
			//
            this.actCamelCaseDeleteRight.ActionName = "CamelCaseDeleteRight";
            this.actCamelCaseDeleteRight.ButtonText = "CamelCaseDeleteRight";
            this.actCamelCaseDeleteRight.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actCamelCaseDeleteRight.Description = "Deletes the camel-case word to the right of the caret.";
            this.actCamelCaseDeleteRight.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.actCamelCaseDeleteRight.ToolbarItem.ButtonIsPressed = false;
            this.actCamelCaseDeleteRight.ToolbarItem.Image = ((System.Drawing.Bitmap)(null));
            this.actCamelCaseDeleteRight.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actCamelCaseDeleteRight_Execute);
            this.actCamelCaseDeleteRight.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actCamelCase_CheckAvailability);
			//
			// actCamelCaseLeftExtend
			//
            this.actCamelCaseLeftExtend.ActionName = "CamelCaseLeftExtend";
            this.actCamelCaseLeftExtend.ButtonText = "CamelCaseLeftExtend";
            this.actCamelCaseLeftExtend.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actCamelCaseLeftExtend.Description = "Extends to the selection to the next lower case to upper case transition, to the " +
    "left of the caret.";
            this.actCamelCaseLeftExtend.Image = ((System.Drawing.Bitmap)(null));
            this.actCamelCaseLeftExtend.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.actCamelCaseLeftExtend.ToolbarItem.ButtonIsPressed = false;
            this.actCamelCaseLeftExtend.ToolbarItem.Image = ((System.Drawing.Bitmap)(null));
            this.actCamelCaseLeftExtend.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actCamelCaseLeftExtend_Execute);
			//
			// actCamelCaseRightExtend
			//
            this.actCamelCaseRightExtend.ActionName = "CamelCaseRightExtend";
            this.actCamelCaseRightExtend.ButtonText = "CamelCaseRightExtend";
            this.actCamelCaseRightExtend.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actCamelCaseRightExtend.Description = "Extends to the selection to the next lower case to upper case transition, to the " +
    "right of the caret.";
            this.actCamelCaseRightExtend.Image = ((System.Drawing.Bitmap)(null));
            this.actCamelCaseRightExtend.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.actCamelCaseRightExtend.ToolbarItem.ButtonIsPressed = false;
            this.actCamelCaseRightExtend.ToolbarItem.Image = ((System.Drawing.Bitmap)(null));
            this.actCamelCaseRightExtend.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actCamelCaseRightExtend_Execute);
			//
			// actCamelCaseSelectLeft
			//
            this.actCamelCaseSelectLeft.ActionName = "CamelCaseSelectLeft";
            this.actCamelCaseSelectLeft.ButtonText = "CamelCaseSelectLeft";
            this.actCamelCaseSelectLeft.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actCamelCaseSelectLeft.Description = "Increases or reduces selection to the previous left upper-case letter.";
            this.actCamelCaseSelectLeft.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.actCamelCaseSelectLeft.ToolbarItem.ButtonIsPressed = false;
            this.actCamelCaseSelectLeft.ToolbarItem.Image = ((System.Drawing.Bitmap)(null));
            this.actCamelCaseSelectLeft.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actCamelCaseLeftExtend_Execute);
            this.actCamelCaseSelectLeft.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actCamelCase_CheckAvailability);
			//
			//
			// actCamelCaseSelectRight
			//
            this.actCamelCaseSelectRight.ActionName = "CamelCaseSelectRight";
            this.actCamelCaseSelectRight.ButtonText = "CamelCaseSelectRight";
            this.actCamelCaseSelectRight.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actCamelCaseSelectRight.Description = "Increases or reduces selection to the next right upper-case letter.";
            this.actCamelCaseSelectRight.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.actCamelCaseSelectRight.ToolbarItem.ButtonIsPressed = false;
            this.actCamelCaseSelectRight.ToolbarItem.Image = ((System.Drawing.Bitmap)(null));
            this.actCamelCaseSelectRight.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actCamelCaseRightExtend_Execute);
            this.actCamelCaseSelectRight.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actCamelCase_CheckAvailability);
			//
			//
			((System.ComponentModel.ISupportInitialize)(actCamelCaseLeft)).EndInit();
			((System.ComponentModel.ISupportInitialize)(actCamelCaseRight)).EndInit();
			((System.ComponentModel.ISupportInitialize)(actCamelCaseDeleteLeft)).EndInit();
			((System.ComponentModel.ISupportInitialize)(actCamelCaseDeleteRight)).EndInit();
			((System.ComponentModel.ISupportInitialize)(actCamelCaseLeftExtend)).EndInit();
			((System.ComponentModel.ISupportInitialize)(actCamelCaseRightExtend)).EndInit();
			((System.ComponentModel.ISupportInitialize)(actCamelCaseSelectLeft)).EndInit();
			((System.ComponentModel.ISupportInitialize)(actCamelCaseSelectRight)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}

		/// <summary>
		///  Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion Component Designer generated code

	    /// <summary>
	    /// Read from Control.ModifierKeys at the moment of the call, so it reflects the keyboard
	    /// state while the action runs.
	    /// </summary>
	    private bool ShiftKeyDown {
			get {
				return ((Control.ModifierKeys & Keys.Shift) == Keys.Shift);
			}
		}

		/// <summary>
		/// A negative delta moves left and a positive one moves right, always on the caret's
		/// current line; zero returns at once. When selecting, box mode is kept only for an
		/// existing box selection spanning several lines; anything else becomes a stream selection
		/// before the move extends it.
		/// </summary>
		private void MoveCaret(int delta, bool forceSelect) {
			if (delta == 0)
				return;
			var shouldSelect = forceSelect;
			if (shouldSelect) {
				var selection = CodeRush.TextViews.Active.Selection;
				if ((selection.Exists) && (selection.Mode == TextSelectionMode.Box) && (selection.StartLine != selection.EndLine))
					selection.Mode = TextSelectionMode.Box;
				else
					selection.Mode = TextSelectionMode.Stream;
			}
			CodeRush.Caret.MoveTo(CodeRush.Caret.Line, CodeRush.Caret.Offset + delta, shouldSelect);
		}

		/// <summary>
		/// A word move that crosses a line leaves the mode unreliable, so a single-line selection
		/// is forced to stream and a multi-line one to box.
		/// </summary>
		private void SetSelectionMode(bool changedActiveLine) {
			var selection = CodeRush.TextViews.Active.Selection;
			// Ensure selection mode is correct (after wordleft/wordright this is an issue).
			if (changedActiveLine)
				selection.Mode = (selection.StartLine == selection.EndLine) ? TextSelectionMode.Stream : TextSelectionMode.Box;
		}

		private void WordLeft(bool shouldExtend) {
			var textSelection = CodeRush.Selection.Active;
			var activeLineBefore = CodeRush.Caret.Line;
			if (textSelection != null)
				textSelection.WordLeft(shouldExtend);
			// Comparing the caret line before and after the word move tells whether the selection
			// mode needs resetting.
			SetSelectionMode(activeLineBefore != CodeRush.Caret.Line);
		}

		private void WordRight(bool shouldExtend) {
			var textSelection = CodeRush.Selection.Active;
			var activeLineBefore = CodeRush.Caret.Line;
			if (textSelection != null)
				textSelection.WordRight(shouldExtend);
			SetSelectionMode(activeLineBefore != CodeRush.Caret.Line);
		}

		/// <summary>
		/// Moves left by the length of the last part of the text left of the caret. For example, if
		/// GetParts ends with "Count", the delta is -5.
		/// </summary>
		private void CamelCaseLeftExecute(bool forceSelect, out bool shouldReturn) {
			shouldReturn = false;
			string text = CodeRush.Caret.LeftText;

			int lMoveCaret = 0;
			int index = text.Length - 1;
			// An empty or one-character left text also takes the word-move path, as does a last
			// character that cannot end an identifier.
			if ((index <= 0) || (!CodeRush.Language.IsTrailingIdentifierChar(text[index])))
			{
				WordLeft(forceSelect);
				shouldReturn = true;
				return;
			}
			string[] parts = GetAppendStrategy(true).GetParts(text);
			// No parts means nothing to move, so the caller is told to stop.
			if (parts == null || parts.Length == 0) {
				shouldReturn = true;
				return;
			}
			lMoveCaret = 0 - parts[parts.Length - 1].Length;
			MoveCaret(lMoveCaret, forceSelect);
		}

		/// <summary>
		/// True only for a character that is not a letter but that the active language still
		/// accepts inside an identifier.
		/// </summary>
		private bool IsValidNotLetter(char c) {
			if (char.IsLetter(c))
				return false;
			if (!CodeRush.Language.IsTrailingIdentifierChar(c))
				return false;
			return true;
		}

		private bool AllCharsIsValidNotLetter(string str) {
			foreach (char c in str)
				if (!IsValidNotLetter(c))
					return false;
			return true;
		}

		/// <summary>
		/// Allows the character only when it is such a non-letter and the current part is empty or
		/// made solely of such characters.
		/// </summary>
		private bool CanAddNotLetter(AppendContext context) {
			if (!IsValidNotLetter(context.CharToAppend))
				return false;
			if ((string.IsNullOrEmpty(context.CurrentPart)))
				return true;
			if (!AllCharsIsValidNotLetter(context.CurrentPart))
				return false;
			return true;
		}

		/// <summary>
		/// The first rule accepts an underscore into a part that is empty or starts with an
		/// underscore, so underscores group together. The second rejects letters and accepts a
		/// digit into a part that is empty or starts with a digit, so digit runs stay together.
		/// </summary>
		private AppendStrategyBase GetAppendStrategy(bool mustAppendFirstILetter) {
			if (_Strategy == null) {
				_Strategy = new DefaultAppendStrategy();
				_Strategy.AddRule(c => {
					                 // '\0' marks an empty current part, so the checks below treat
					                 // "no first character" as its own case.
					                 char first = c.CurrentPart.Length > 0 ? c.CurrentPart[0] : '\0';
					                 if (c.CharToAppend != CHAR_Underscore)
						                 return false;
					                 if (first == '\0')
						                 return true;
					                 if (first == CHAR_Underscore)
						                 return true;
					                 return false;
				                 });

				_Strategy.AddRule(delegate(AppendContext c) {
				                                               char first = (c.CurrentPart.Length > 0) ? c.CurrentPart[0] : '\0';
				                                               if (char.IsLetter(c.CharToAppend))
				                                               	return false;
				                                               if (char.IsNumber(c.CharToAppend)) {
				                                               	if (first == '\0')
				                                               		return true;
				                                               	if (char.IsNumber(first))
				                                               		return true;
				                                               }
				                                               return false;
				                                               });

			}
			return _Strategy;

		}

		/// <summary>
		/// Mirror of the left move, using the first part of the text right of the caret. For
		/// example, a first part "my" moves the caret 2 to the right.
		/// </summary>
		private void CamelCaseRightExecute(bool forceSelect, out bool shouldReturn) {
			shouldReturn = false;
			string text = CodeRush.Caret.RightText;

			int lMoveCaret = 0;
			int index = 0;
			// Fallback to a word move happens when nothing is to the right or the next character
			// cannot be part of an identifier.
			if (text.Length == 0 || (!CodeRush.Language.IsTrailingIdentifierChar(text[index])))
			{
				WordRight(forceSelect);
				shouldReturn = true;
				return;
			}
			string[] parts = GetAppendStrategy(true).GetParts(text);
			if (parts == null || parts.Length == 0) {
				shouldReturn = true;
				return;
			}
			lMoveCaret = parts[0].Length;
			MoveCaret(lMoveCaret, forceSelect);
		}

        /// <summary>
        /// For example, "Left" with forceExtend true reports "Camel Case Nav / Extend Left".
        /// </summary>
        private void OnFeatureInvoked(string camelCaseDirection, bool forceExtend) {
            string extendOrNot = forceExtend ? "Extend " : "";
            EventNexus.OnFeatureInvoked("Navigation",
                string.Format("Camel Case Nav / {0}{1}", extendOrNot, camelCaseDirection));
        }

		/// <summary>
		/// Does nothing without an active view or a selection. It prefers the IDE's Edit.Delete
		/// command when available and otherwise removes the selected range from the document
		/// directly.
		/// </summary>
		private static void DeleteSelection()
		{
			var view = CodeRush.TextViews.Active;
			if (view == null || !view.Selection.Exists)
				return;

			EnvDTE.Command deleteCommand = CodeRush.Command.Get("Edit.Delete");
			if (deleteCommand != null && deleteCommand.IsAvailable)
			{
				CodeRush.Command.Execute("Edit.Delete");
				return;
			}

			// Fallback: Delete selection on text document.
			view.TextDocument.DeleteText(view.Selection.Range);
		}

		private bool IsDigitUnderscoreOrLower(char aChar)
		{
			return Char.IsLower(aChar) || aChar == CHAR_Underscore || Char.IsDigit(aChar);
		}

        /// <summary>
        /// While Shift is held this plain move does nothing.
        /// </summary>
        private void actCamelCaseLeft_Execute(ExecuteEventArgs ea) {
			if (ShiftKeyDown)
				return;
			bool lReturn;
			CamelCaseLeftExecute(false, out lReturn);
			if (lReturn)
				return;
            OnFeatureInvoked("Left", false);
		}

		private void actCamelCaseRight_Execute(ExecuteEventArgs ea) {
			if (ShiftKeyDown)
				return;
			bool lReturn;
			CamelCaseRightExecute(false, out lReturn);
			if (lReturn)
				return;
            OnFeatureInvoked("Right", false);
        }

		/// <summary>
		/// First selects the part left of the caret, then deletes it; when the word-move fallback
		/// ran, no deletion follows.
		/// </summary>
		private void actCamelCaseDeleteLeft_Execute(ExecuteEventArgs ea) {
			bool lReturn;
			CamelCaseLeftExecute(true, out lReturn);
			if (lReturn)
				return;
			DeleteSelection();
		}

		private void actCamelCaseDeleteRight_Execute(ExecuteEventArgs ea) {
			bool lReturn;
			CamelCaseRightExecute(true, out lReturn);
			if (lReturn)
				return;
			DeleteSelection();
		}

		/// <summary>
		/// Used by six of the actions; they are offered only when the active language is supported.
		/// </summary>
		private void actCamelCase_CheckAvailability(CheckActionAvailabilityEventArgs ea) {
			ea.Available = ProductManager.SupportsLanguage(CodeRush.Language.Active);
		}

		/// <summary>
		/// Also serves the CamelCaseSelectRight action.
		/// </summary>
		private void actCamelCaseRightExtend_Execute(ExecuteEventArgs ea) {
			bool lReturn;
			CamelCaseRightExecute(true, out lReturn);
			if (lReturn)
				return;
            OnFeatureInvoked("Right", true);
        }

		/// <summary>
		/// Also serves the CamelCaseSelectLeft action.
		/// </summary>
		private void actCamelCaseLeftExtend_Execute(ExecuteEventArgs ea) {
			bool lReturn;
			CamelCaseLeftExecute(true, out lReturn);
			if (lReturn)
				return;
            OnFeatureInvoked("Left", true);
        }
   } // PlugIn class
} // PlugIn namespace
