/*
 * Configures a TextChangeSelectorUI for interactive text replacement. Its label, title and hint
 * fields are filled from the UI.TextReplacer and UI.ShortCutHint resources, and it supplies an
 * InteractiveTextChangePanel as its control panel.
 */
using System.ComponentModel;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor;
using DevExpress.Refactor.Core;

namespace DevExpress.Refactor.Core {
	public class InteractiveTextChangeUI : TextChangeSelectorUI {
		public InteractiveTextChangeUI() {
		}
		public InteractiveTextChangeUI(IContainer container)
			: base(container) {
		}
		protected override void LoadUserInterfaceText() {
			_WrongLocationText = UI.TextReplacer.WrongLocationMessage;
			_LockedFilesTitle = UI.TextReplacer.LockedFilesTitle;
			_SourceControlTitle = UI.TextReplacer.SourceControlTitle;
			_CanNotBeCheckedOutMessage = UI.TextReplacer.CanNotBeCheckedOutMessage;
			_CheckOutMessage = UI.TextReplacer.CheckOutMessage;
			// The action names are fixed literals rather than resources, so any lookup by these
			// names depends on these exact strings.
			_AcceptActionName = "Text Replacer Accept";
			_AcceptAllActionName = "Text Replacer Accept All";
			_FocusPreviousActionName = "Text Replacer Show Previous";
			_FocusNextActionName = "Text Replacer Show Next";
			_StopActionName = "Text Replacer Stop";
			_SuspendActionName = "Text Replacer Suspend";
			_HintTitle = UI.TextReplacer.Title;
			_AcceptBehavior = UI.TextReplacer.AcceptDescription;
			_AcceptAllBehavior = UI.TextReplacer.AcceptAllDescription;
			_FocusPreviousBehavior = UI.TextReplacer.ShowPreviousDescription;
			_FocusNextBehavior = UI.TextReplacer.ShowNextDescription;
			_StopBehavior = UI.TextReplacer.StopDescription;
			_SuspendBehavior = UI.TextReplacer.SuspendDescription;
			_Key = UI.ShortCutHint.Key;
			_Behavior = UI.ShortCutHint.Behavior;
			_UndefinedText = UI.ShortCutHint.UndefinedText;
			_OrText = UI.ShortCutHint.OrText;
		}
		/// <summary>
		/// Each call creates a new panel instance.
		/// </summary>
		protected override TextChangeControlPanel CreateTextChangeControlPanel() {
			return new InteractiveTextChangePanel();
		}
	}
}
