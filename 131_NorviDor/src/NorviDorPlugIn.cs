/*
 * Drives an intelligent paste command in the editor. The availability check gathers suggestions
 * for the clipboard text from the enabled extensions, and the command pastes the raw text and then
 * replaces it with the top suggestion. While _SuggestionIndex is zero or more, the context
 * provider reports active and two rotate commands cycle through the suggestions plus the raw text.
 * A caret move not caused by the plug-in's own insertions, or a handled key press, ends the
 * rotation and drops the suggestions. Settings load on first use and reload when the setup options
 * page changes.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Localization;
using DevExpress.ZenmeRix.TextBuffers;
using System;
using System.ComponentModel;
using System.Text;
using DevExpress.CodeRush.Diagnostics.General;
using System.Drawing;

namespace NorviDor
{
    public class NorviDorPlugIn : StandardPlugIn
    {
        private ContextProvider ctxSmartPasteActive;
        private DevExpress.CodeRush.Core.Action cmdSmartPasteRotateDown;
        private DevExpress.CodeRush.Core.Action cmdSmartPasteRotateUp;
        private DevExpress.CodeRush.Core.Action cmdSmartPaste;
        private ActionHint actHntSmartPaste;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Filled by each availability check and read by the paste and rotate commands, so the
        /// command acts on the suggestions found for the clipboard text at check time.
        /// </summary>
        private SmartPasteSuggestion[] _Suggestions;
        /// <summary>
        /// Set around the plug-in's own text changes so the caret handler does not cancel the
        /// rotation they cause.
        /// </summary>
        private bool _AffectingTextInternally;
        private SmartPasteSetupSettings _Settings;
        /// <summary>
        /// Minus one when no rotation is active. Otherwise 0 to _Suggestions.Length-1 picks a
        /// suggestion, and _Suggestions.Length stands for the raw clipboard text.
        /// </summary>
        private int _SuggestionIndex = -1;

        public NorviDorPlugIn()
        {
            InitializeComponent();
            actHntSmartPaste.Text = Loc.GetString(739, "Intelligent Paste");
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NorviDorPlugIn));
            this.ctxSmartPasteActive = new DevExpress.CodeRush.Extensions.ContextProvider();
            this.cmdSmartPasteRotateDown = new DevExpress.CodeRush.Core.Action();
            this.cmdSmartPasteRotateUp = new DevExpress.CodeRush.Core.Action();
            this.cmdSmartPaste = new DevExpress.CodeRush.Core.Action();
            this.actHntSmartPaste = new DevExpress.CodeRush.PlugInCore.ActionHint();
            ((System.ComponentModel.ISupportInitialize)(this.ctxSmartPasteActive)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdSmartPasteRotateDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdSmartPasteRotateUp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdSmartPaste)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actHntSmartPaste)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // ctxSmartPasteActive
            // 
            this.ctxSmartPasteActive.Description = "Intelligent paste has an active selection";
            this.ctxSmartPasteActive.ProviderName = "System\\SmartPaste Active";
            this.ctxSmartPasteActive.Register = false;
            this.ctxSmartPasteActive.ContextSatisfied += new DevExpress.CodeRush.Core.ContextSatisfiedEventHandler(this.ctxSmartPasteActive_ContextSatisfied);
            // 
            // cmdSmartPasteRotateDown
            // 
            this.cmdSmartPasteRotateDown.ActionName = "SmartPasteRotateDown";
            this.cmdSmartPasteRotateDown.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.cmdSmartPasteRotateDown.ImageBackColor = System.Drawing.Color.Empty;
            this.cmdSmartPasteRotateDown.RegisterInCR = false;
            this.cmdSmartPasteRotateDown.ToolbarItem.ButtonIsPressed = false;
            this.cmdSmartPasteRotateDown.ToolbarItem.Caption = null;
            this.cmdSmartPasteRotateDown.ToolbarItem.Image = null;
            this.cmdSmartPasteRotateDown.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.cmdSmartPasteRotateDown_Execute);
            // 
            // cmdSmartPasteRotateUp
            // 
            this.cmdSmartPasteRotateUp.ActionName = "SmartPasteRotateUp";
            this.cmdSmartPasteRotateUp.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.cmdSmartPasteRotateUp.ImageBackColor = System.Drawing.Color.Empty;
            this.cmdSmartPasteRotateUp.RegisterInCR = false;
            this.cmdSmartPasteRotateUp.ToolbarItem.ButtonIsPressed = false;
            this.cmdSmartPasteRotateUp.ToolbarItem.Caption = null;
            this.cmdSmartPasteRotateUp.ToolbarItem.Image = null;
            this.cmdSmartPasteRotateUp.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.cmdSmartPasteRotateUp_Execute);
            // 
            // cmdSmartPaste
            // 
            this.cmdSmartPaste.ActionName = "SmartPaste";
            this.cmdSmartPaste.ButtonText = "Intelligent Paste";
            this.cmdSmartPaste.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.cmdSmartPaste.Description = resources.GetString("cmdSmartPaste.Description");
            this.cmdSmartPaste.ImageBackColor = System.Drawing.Color.Empty;
            this.cmdSmartPaste.ToolbarItem.ButtonIsPressed = false;
            this.cmdSmartPaste.ToolbarItem.Caption = null;
            this.cmdSmartPaste.ToolbarItem.Image = null;
            this.cmdSmartPaste.UseFeatureUI = false;
            this.cmdSmartPaste.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.cmdSmartPaste_Execute);
            this.cmdSmartPaste.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.cmdSmartPaste_CheckAvailability);
            // 
            // actHntSmartPaste
            // 
            this.actHntSmartPaste.Color = System.Drawing.Color.DarkOrange;
            this.actHntSmartPaste.Distance = 100;
            this.actHntSmartPaste.Feature = "Intelligent Paste";
            this.actHntSmartPaste.OptionsPath = "Editor\\Clipboard\\Intelligent Paste";
            this.actHntSmartPaste.ResetDisplayCountOnStartup = false;
            this.actHntSmartPaste.Text = "Intelligent Paste";
            // 
            // NorviDorPlugIn
            // 
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.NorviDorPlugIn_OptionsChanged);
            this.CaretMoved += new DevExpress.CodeRush.Core.CaretMovedEventHandler(this.NorviDorPlugIn_CaretMoved);
            this.KeyPressed += new DevExpress.CodeRush.Core.KeyPressedEventHandler(this.NorviDorPlugIn_KeyPressed);
            ((System.ComponentModel.ISupportInitialize)(this.ctxSmartPasteActive)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdSmartPasteRotateDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdSmartPasteRotateUp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdSmartPaste)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actHntSmartPaste)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        #endregion

        private bool IsAvailable()
        {
            string clipboardText = CodeRush.Clipboard.GetText();
            // The line count from this split decides which extensions take part, through each
            // one's MaxLineThreshold.
            string[] lines = CodeRush.StrUtil.SplitLines(clipboardText, true);
            _Suggestions = GetSuggestions(clipboardText, lines);
            if (_Suggestions == null || _Suggestions.Length == 0)
            {
                if (_Suggestions != null)
                    _Suggestions = null;
                return false;
            }
            // Availability also depends on whether the feature named after the top suggestion's
            // hint may run.
            SmartPasteFeature feature = new SmartPasteFeature(_Suggestions[0].Hint, cmdSmartPaste.Description, _Suggestions[0].OptionPage);
            return CodeRush.Feature.CanExecuteFeature(feature);
        }

        private void cmdSmartPaste_Execute(ExecuteEventArgs e)
        {
            // Without suggestions the command still pastes, through the IDE's normal paste.
            if (_Suggestions == null || _Suggestions.Length == 0)
            {
                ExecuteNormalPaste();
                return;
            }
            _AffectingTextInternally = true;
            try
            {
                string clipboardText = CodeRush.Clipboard.GetText();
                DoSmartPaste(clipboardText);
                CodeRush.Criteria.IncrementCriteriaValue("SmartCutCopy");
            }
            finally
            {
                _AffectingTextInternally = false;
            }
        }

        private void cmdSmartPaste_CheckAvailability(CheckActionAvailabilityEventArgs ea)
        {
            ea.Available = IsAvailable();
        }

        void NorviDorPlugIn_OptionsChanged(OptionsChangedEventArgs e)
        {
            if (!e.OptionsPages.Contains(typeof(OptSmartPasteSetup))) return;
            using (DecoupledStorage storage = OptSmartPasteSetup.Storage)
            {
                Settings.Load(storage);
            }
        }

        void ctxSmartPasteActive_ContextSatisfied(ContextSatisfiedEventArgs ea)
        {
            ea.Satisfied = (_SuggestionIndex >= 0);
        }
        private void cmdSmartPasteRotateDown_Execute(ExecuteEventArgs e)
        {
            if (_SuggestionIndex == -1 || _Suggestions == null) return;
            TextView textView = CodeRush.TextViews.Active; if (textView == null) return;
            _AffectingTextInternally = true;
            try
            {
                // Stepping below the first suggestion wraps to the raw clipboard text at slot
                // _Suggestions.Length. Stepping down from there lands on the last suggestion.
                _SuggestionIndex--;
                if (_SuggestionIndex < 0)
                {
                    _SuggestionIndex = _Suggestions.Length;
                    InsertText(textView, CodeRush.Clipboard.GetText(), true, false);
                }
                else
                    InsertText(textView, _Suggestions[_SuggestionIndex].Suggestion, true, false);
            }
            finally
            {
                _AffectingTextInternally = false;
            }
        }

        private void cmdSmartPasteRotateUp_Execute(ExecuteEventArgs e)
        {
            if (_SuggestionIndex == -1 || _Suggestions == null) return;
            TextView textView = CodeRush.TextViews.Active; if (textView == null) return;
            _AffectingTextInternally = true;
            try
            {
                // With two suggestions the index goes 0, 1, then 2 for the raw clipboard text. The
                // next step passes 2 and wraps back to suggestion 0.
                _SuggestionIndex++;
                if (_SuggestionIndex < _Suggestions.Length)
                    InsertText(textView, _Suggestions[_SuggestionIndex].Suggestion, true, false);
                else
                    if (_SuggestionIndex > _Suggestions.Length)
                {
                    _SuggestionIndex = 0;
                    InsertText(textView, _Suggestions[_SuggestionIndex].Suggestion, true, false);
                }
                else
                    InsertText(textView, CodeRush.Clipboard.GetText(), true, false);
            }
            finally
            {
                _AffectingTextInternally = false;
            }
        }

        void NorviDorPlugIn_CaretMoved(CaretMovedEventArgs ea)
        {
            if (_AffectingTextInternally) return;
            // Any other caret move while rotating ends the rotation.
            if (_SuggestionIndex >= 0)
            {
                CancelSmartPaste();
            }
        }

        void NorviDorPlugIn_KeyPressed(KeyPressedEventArgs e)
        {
            // Only a handled, first press of a key in the focused editor during a rotation cancels
            // it, and the shortcut is then still passed on to the IDE.
            if (e.AlreadyHandled() && !e.KeyDownIsRepeated && CodeRush.Editor.HasFocus && (_SuggestionIndex >= 0))
            {
                CancelSmartPaste();
                CodeRush.Key.SendShortcutToIDE = true;
            }
        }


        #region Helpers

        private void CancelSmartPaste()
        {
            _SuggestionIndex = -1;
            _Suggestions = null;
        }

        private void DoSmartPaste(string clipboardText)
        {
            TextView textView = CodeRush.TextViews.Active;
            if (textView == null) return;

            // The index is set before inserting, so the rotate commands and the active context see
            // the top suggestion as current.
            _SuggestionIndex = 0;

            try
            {
                CodeRush.Source.BeginUpdate();
                // The raw text goes in as its own compound action and is left selected, so the
                // suggestion inserted next replaces it as a separate "Intelligent Paste" undo
                // unit.
                InsertClipboardText(textView, clipboardText);
                ICompoundAction undoAction = textView.TextDocument.NewCompoundAction("Intelligent Paste");
                try
                {
                    SourceRange sr = InsertText(textView, _Suggestions[0].Suggestion, true, CodeRush.CodeStyle.FormatSmartPaste);
                }
                finally
                {
                    undoAction.Close();
                } // Undo Block
                // The hint shown at the caret names the suggestion that was applied.
                actHntSmartPaste.Text = _Suggestions[0].Hint;
                actHntSmartPaste.PointToCaret();
            }
            finally
            {
                CodeRush.Source.EndUpdate(true);
            }
            EventNexus.OnFeatureInvoked("Code Creation", "Intelligent Paste");
        }

        private void ExecuteNormalPaste()
        {
            _SuggestionIndex = -1;
            CodeRush.Command.Execute("Edit.Paste");
        }

        private SmartPasteSuggestion[] GetSuggestions(string clipboardText, string[] lines)
        {
            _Suggestions = null;
            if (lines == null)
                lines = new string[0];
            if (Settings == null || Settings.Extensions == null)
                return null;
            if (Settings.Extensions.Length == 0)
                return null;

            SmartPasteExtensionCollection extensions = new SmartPasteExtensionCollection();
            foreach (ExtensionSettings extensionSettings in Settings.Extensions)
            {
                // An extension joins only when the clipboard has no more lines than its threshold;
                // with a threshold of 50, a 51-line text leaves it out.
                if (extensionSettings != null && extensionSettings.MaxLineThreshold >= lines.Length)
                    extensions.Add(extensionSettings.Extension);
            }
            // Extensions are asked in ascending Priority order, as SmartPastePriorityComparer
            // sorts them.
            extensions.SortByPriority();
            return extensions.GetSuggestions(clipboardText);
        }

        private void InsertClipboardText(TextView textView, string clipboardText)
        {
            ICompoundAction undoAction = textView.TextDocument.NewCompoundAction("Clipboard Paste");
            try
            {
                SourceRange sr = InsertText(textView, clipboardText, true, false);
            }
            finally
            {
                undoAction.Close();
            }
        }
        /// <summary>
        /// Replaces the current selection with text. When selectAfter is set, it selects the
        /// inserted range so the next rotation overwrites it.
        /// </summary>
        SourceRange InsertText(TextView textView, string text, bool selectAfter, bool format)
        {
            textView.Selection.Delete();
            SourceRange result = CodeRush.TextExpansions.Insert(text, format);
            if (selectAfter)
                textView.Selection.Set(result);
            return result;
        }
               
        #endregion

        private SmartPasteSetupSettings Settings
        {
            get
            {
                // Loaded from the options storage on first access; later option changes reload it
                // through the OptionsChanged handler.
                if (_Settings == null)
                {
                    _Settings = new SmartPasteSetupSettings();
                    using (DecoupledStorage storage = OptSmartPasteSetup.Storage)
                    {
                        _Settings.Load(storage);
                    }
                }
                return _Settings;
            }
        }
    }
}
