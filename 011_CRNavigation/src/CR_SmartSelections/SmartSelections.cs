/*
 * Adds editor commands for clipboard and comment work. Before the IDE's copy or cut runs, it
 * widens an empty caret position into a selection of the surrounding syntax element: a member, a
 * qualified expression, a literal, a region, a generic expression or a word. After a cut it moves
 * the caret back to where that selection began. A paste-replace action selects at the caret the
 * same way, deletes that range and inserts the clipboard text as a formatted expansion. A
 * comment-toggle action extends the selection to whole lines, decides from the line texts whether
 * they are already commented, and adds or strips markers. Options load lazily, and _SelectionStart
 * carries the selection start from the executing handler to the executed handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Diagnostics.Templates;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Localization;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.ZenmeRix.Utils;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.Menus;
using DevExpress.CodeRush.StructuralParser;
using Microsoft.VisualStudio.Shell.Interop;
using System.Linq;
using System.Drawing;

namespace CR_SmartSelections
{
	public class SmartSelections : StandardPlugIn
    {
		#region Component Designer generated code
		private DevExpress.CodeRush.Core.Action cmdPasteReplaceWord;
		private DevExpress.CodeRush.Core.Action cmdCommentToggle;
		private DevExpress.CodeRush.PlugInCore.ActionHint actHntPasteReplace;
		private DevExpress.CodeRush.PlugInCore.ActionHint actHntSmartCut;
		private DevExpress.CodeRush.PlugInCore.ActionHint actHntSmartCopy;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// InitializeComponent must run first, because LoadUserInterfaceText writes to the actions
		/// and hints it creates and would find the fields null otherwise.
		/// </summary>
		public SmartSelections()
		{
			InitializeComponent();
			LoadUserInterfaceText();
		}

		/// <summary>
		/// Overwrites the captions set in InitializeComponent. The paste-replace command and its
		/// hint are given identical arguments, so they show the same text.
		/// </summary>
		private void LoadUserInterfaceText()
		{
			cmdPasteReplaceWord.ButtonText = Loc.GetString(441, "Paste Replace");
			cmdPasteReplaceWord.Description = Loc.GetString(442, "Replaces the word at the cursor with the contents of the clipboard.");
			actHntSmartCut.Text = Loc.GetString(443, "Smart Cut");
			actHntPasteReplace.Text = Loc.GetString(441, "Paste Replace");
			actHntSmartCopy.Text = Loc.GetString(444, "Smart Copy");
		}

		/// <summary>
		/// Each component is wrapped in BeginInit/EndInit so its properties are applied as a batch.
		/// Two actions are registered: PasteReplaceWord with execute and availability handlers, and
		/// SelectionComment with only an execute handler. Three hints share the Clipboard Ops
		/// feature with a display limit of 4. The plug-in subscribes to command executing, command
		/// executed and options changed.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SmartSelections));
			this.cmdPasteReplaceWord = new DevExpress.CodeRush.Core.Action(this.components);
			this.cmdCommentToggle = new DevExpress.CodeRush.Core.Action(this.components);
			this.actHntSmartCut = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
			this.actHntPasteReplace = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
			this.actHntSmartCopy = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
			((System.ComponentModel.ISupportInitialize)(this.cmdPasteReplaceWord)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdCommentToggle)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actHntSmartCut)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actHntPasteReplace)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actHntSmartCopy)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			//
			// cmdPasteReplaceWord
			//
			this.cmdPasteReplaceWord.ActionName = "PasteReplaceWord";
			this.cmdPasteReplaceWord.ButtonText = "Paste Replace";
			this.cmdPasteReplaceWord.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.cmdPasteReplaceWord.Description = "Replaces the word at the cursor with the contents of the clipboard.";
			this.cmdPasteReplaceWord.ImageBackColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
			this.cmdPasteReplaceWord.ToolbarItem.ButtonIsPressed = false;
			this.cmdPasteReplaceWord.ToolbarItem.Caption = null;
			this.cmdPasteReplaceWord.ToolbarItem.Image = null;
			this.cmdPasteReplaceWord.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.cmdPasteReplaceWord_Execute);
			this.cmdPasteReplaceWord.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.cmdPasteReplaceWord_CheckAvailability);
			//
			// cmdCommentToggle
			//
			this.cmdCommentToggle.ActionName = "SelectionComment";
			this.cmdCommentToggle.ButtonText = "Comment Selection";
			this.cmdCommentToggle.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.cmdCommentToggle.Description = "Comments or uncomments the selection";
			this.cmdCommentToggle.ImageBackColor = System.Drawing.Color.FromArgb(0, 0, 0, 0);
			this.cmdCommentToggle.ToolbarItem.ButtonIsPressed = false;
			this.cmdCommentToggle.ToolbarItem.Caption = null;
			this.cmdCommentToggle.ToolbarItem.Image = null;
			this.cmdCommentToggle.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.cmdCommentToggle_Execute);
			//
			// actHntSmartCut
			//
			this.actHntSmartCut.Color = System.Drawing.Color.LightSeaGreen;
			this.actHntSmartCut.DisplayLimit = 4;
			this.actHntSmartCut.Feature = "Clipboard Ops";
			this.actHntSmartCut.OptionsPath = null;
			this.actHntSmartCut.ResetDisplayCountOnStartup = false;
			this.actHntSmartCut.Text = "Smart Cut";
			//
			// actHntPasteReplace
			//
			this.actHntPasteReplace.Color = System.Drawing.Color.OrangeRed;
			this.actHntPasteReplace.DisplayLimit = 4;
			this.actHntPasteReplace.Feature = "Clipboard Ops";
			this.actHntPasteReplace.OptionsPath = null;
			this.actHntPasteReplace.ResetDisplayCountOnStartup = false;
			this.actHntPasteReplace.Text = "Paste Replace";
			//
			// actHntSmartCopy
			//
			this.actHntSmartCopy.Color = System.Drawing.Color.LightSeaGreen;
			this.actHntSmartCopy.DisplayLimit = 4;
			this.actHntSmartCopy.Feature = "Clipboard Ops";
			this.actHntSmartCopy.OptionsPath = null;
			this.actHntSmartCopy.ResetDisplayCountOnStartup = false;
			this.actHntSmartCopy.Text = "Smart Copy";
			//
			// SmartSelections
			//
			this.CommandExecuting += new DevExpress.CodeRush.Core.CommandExecutingEventHandler(this.SmartSelections_CommandExecuting);
			this.CommandExecuted += new DevExpress.CodeRush.Core.CommandExecutedEventHandler(this.SmartSelections_CommandExecuted);
			this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.SmartSelections_OptionsChanged);
			((System.ComponentModel.ISupportInitialize)(this.cmdPasteReplaceWord)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdCommentToggle)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actHntSmartCut)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actHntPasteReplace)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actHntSmartCopy)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion
		#region InitializePlugIn
		/// <summary>
		/// Nothing to set up here, since all wiring is done in InitializeComponent.
		/// </summary>
		public override void InitializePlugIn()
		{
		}
		#endregion
		#region FinalizePlugIn
		public override void FinalizePlugIn()
		{
		}
		#endregion
        #region Command line

        /// <summary>
        /// Toggles comments on the selected lines inside one source update and one compound undo
        /// step. SendShortcutToIDE is set true first, so the early returns for no view or no
        /// selection hand the keystroke back to the IDE. It is cleared only once the command is
        /// going to act.
        /// </summary>
        private void cmdCommentToggle_Execute(ExecuteEventArgs ea)
        {
            CodeRush.Key.SendShortcutToIDE = true;

            TextView view = CodeRush.TextViews.Active;
            if (view == null)
                return;
 
            TextViewSelection selection = view.Selection;
            if (!selection.Exists)
                return;

            CodeRush.Key.SendShortcutToIDE = false;
            // Comment detection reads whole lines, so the selection is widened before its text is
            // taken. Reading first would judge a partial first line.
            ExtendToWholeLines(selection);
 
            string selectedText = GetText(selection);
            SmartCommentContext context = GetSmartCommentContext(selectedText);

            // The outer finally runs EndUpdate and a reparse even if an edit below throws.
            CodeRush.Source.BeginUpdate();
            try
            {
                // All inserts and deletes below form a single undo step named Comment Toggle. The
                // inner finally closes it before the outer update ends.
                ICompoundAction action = view.TextDocument.NewCompoundAction("Comment Toggle", true);
                try
                {
                    SourceFile sourceFile = view.FileNode as SourceFile;
                    if (sourceFile != null && SCCUtils.FileIsUnderSourceControl(sourceFile))
                    {
                        // The masked comparison is true when the checked-out bit is clear,
                        // whatever other status bits are set, so only a file that is not checked
                        // out is checked out before editing.
                        if ((SCCUtils.GetFileSccStatus(sourceFile) & (uint)(__SccStatus.SCC_STATUS_CHECKEDOUT)) != ((uint)(__SccStatus.SCC_STATUS_CHECKEDOUT)))
                        {
                            NodeList filesToCheckOut = new NodeList();
                            filesToCheckOut.Add(sourceFile);

                            SCCUtils.CheckOutFiles(filesToCheckOut, true);
                        }                        
                    }

                    // Linked identifiers overlapping the selection are broken before any text in
                    // it is changed.
                    CodeRush.LinkedIdentifiers.BreakAllLinksInRange(view.TextDocument.FullName, selection.LogicalRange);

                    if (context.IsCommented)
                        UncommentSelection(selection, context);
                    else
                        CommentSelection(selection, context);
                 
                    // The inserts and deletes changed the line lengths, so the selection is
                    // re-extended to whole lines and then set again from its own range.
                    selection.ExtendToWholeLines();
                    SourceRange range = selection.Range;
                    selection.Set(range);
                }
                finally
                {
                    action.Close();
                }
            }
            finally
            {
                CodeRush.Source.EndUpdate();
				CodeRush.Source.ParseIfTextChanged();
            }

            // Reported only when the toggle actually ran, because the early returns above skip it.
            EventNexus.OnFeatureInvoked("Selection Tools", "Comment Toggle");
        }

        #endregion

        #region PasteReplace

        /// <summary>
        /// Replaces the element or word at the caret with the clipboard text. SmartSelect picks the
        /// range using the clipboard text, that range is deleted, and the text is inserted at the
        /// range start as an expansion and then formatted. The undo group and the expansion are
        /// opened before the try, so the finally closes both on every path through it.
        /// </summary>
        private void cmdPasteReplaceWord_Execute(ExecuteEventArgs ea)
        {
            TextDocument document = CodeRush.Documents.ActiveTextDocument;

            if (document == null)
                return;

			CodeRush.UndoStack.BeginUpdate("Paste replace");
			CodeRush.TextExpansions.BeginExpansion();
            try
            {
                string text = CodeRush.Clipboard.GetText();

                // The replace runs only when an edit point can be created at the caret position.
                if (document.CreateEditPoint(CodeRush.Caret.SourcePoint) != null)
                {
                    // Passing the clipboard text lets SmartSelect take its single-token path and
                    // widen the selection over matching edge characters.
                    SmartSelect(text);

                    SourceRange selectRange = document.ActiveView.Selection.Range;

                    // The start is captured before DeleteText because the insertion goes where the
                    // deleted range began.
                    SourcePoint point = selectRange.Start;
                    document.DeleteText(selectRange);

                    // Insert returns the range of the inserted text, and exactly that range is
                    // handed to Format.
                    SourceRange range = CodeRush.TextExpansions.Insert(document, point, text, false);
                    document.Format(range, true);

					actHntPasteReplace.PointToCaret();
                }
            }
            finally
            {
				CodeRush.UndoStack.EndUpdate();
				CodeRush.TextExpansions.EndExpansion();
            }
        }

        /// <summary>
        /// Keeps the action available only while the plug-in is enabled and the clipboard holds
        /// non-empty text.
        /// </summary>
        private void cmdPasteReplaceWord_CheckAvailability(CheckActionAvailabilityEventArgs ea)
        {
            ea.Available = IsPasteReplaceAvailable();
        }

        #endregion

        #region FixBeginOffset

        /// <summary>
        /// Start of the selection SmartSelect made just before a copy or cut. It is reset to Empty
        /// at the start of every command and consumed by the executed handler for Edit.Cut.
        /// </summary>
        private SourcePoint _SelectionStart;

        /// <summary>
        /// Runs before every IDE command. The reset comes before the Enabled check, so a start left
        /// by an earlier command can never reach the executed handler. For copy and cut it widens
        /// an empty selection, so the IDE command acts on the chosen block.
        /// </summary>
        private void SmartSelections_CommandExecuting(CommandExecutingEventArgs ea)
        {
            _SelectionStart = SourcePoint.Empty;
            if (!Options.Enabled)
                return;

			if (ea.CommandName == "Edit.Copy")
				SmartSelect(actHntSmartCopy, "Smart copy place logical blocks of code onto the clipboard in a single keystroke.");
			else if (ea.CommandName == "Edit.Cut")
				SmartSelect(actHntSmartCut, "Smart cut place logical blocks of code onto the clipboard in a single keystroke.");
		}

		/// <summary>
		/// After a cut, the caret moves to where the removed selection began and is scrolled into
		/// view. The start is then cleared so one cut moves the caret once. When a selection
		/// already existed, SmartSelect returned before recording a start, so the IDE's own caret
		/// placement stands.
		/// </summary>
		private void SmartSelections_CommandExecuted(CommandExecutedEventArgs ea)
		{
			if (ea.CommandName == "Edit.Cut" && !_SelectionStart.IsEmpty)
			{
				CodeRush.Caret.MoveTo(_SelectionStart);

				TextView view = CodeRush.TextViews.Active;
				if (view != null)
					view.MakeVisible(_SelectionStart);
				
                _SelectionStart = SourcePoint.Empty;
			}
		}

		#endregion
		#region Helper methods

        /// <summary>
        /// Hands the selection to the IDE's comment command, unlike the overload below that edits
        /// the document text directly.
        /// </summary>
        private void CommentSelection()
        {
            CodeRush.Command.Execute("Edit.CommentSelection");
        }

        /// <summary>
        /// Decides whether SmartSelect may pick a block from the parsed element at the caret.
        /// Property clauses, conditional operators, instance-of, primary, binary and invocation
        /// expressions, and blocks are refused outright. Primitives, case expressions and argument
        /// lists are refused only inside a method or property. Refused elements go to the
        /// variable/attribute/word fallback in SmartSelect.
        /// </summary>
        private bool ElementCanBeBlockSelected(LanguageElement element)
        {
            if (element.ElementType == LanguageElementType.PropertyClause)
                return false;

            if (element.ElementType == LanguageElementType.ConditionalOperator)
                return false;

			if (element.ElementType == LanguageElementType.InstanceOfExpression)
				return false;
			
			if (element.ElementType == LanguageElementType.PrimaryExpression)
				return false;
			
			if (element.ElementType == LanguageElementType.Block)
				return false;

			if (element.ElementType == LanguageElementType.BinaryExpression)
				return false;

			if (element.ElementType == LanguageElementType.InvocationExpression)
				return false;

            if (element.GetMethod() != null || element.GetProperty() != null)
            {
                if (element.ElementType == LanguageElementType.PrimitiveExpression)
                    return false;

                if (element.ElementType == LanguageElementType.CaseExpression)
                    return false;

                if (element.ElementType == LanguageElementType.ArgumentList)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// The left-hand scan stops at a dot and the right-hand scan passes through it, so
        /// GetIdentifier takes the qualifier after the caret but not before it.
        /// </summary>
        private bool IsLeftSideIdentifierChar(char ch)
        {
            return (Char.IsLetterOrDigit(ch) || ch == '_');
        }

        private bool IsRightSideIdentifierChar(char ch)
        {
            return (Char.IsLetterOrDigit(ch) || ch == '_' || ch == '.');
        }

        /// <summary>
        /// True when the element begins or ends at the given line and offset, so a caret at either
        /// edge of a node counts as pointing at it. A null element yields false.
        /// </summary>
        private bool NodeStartsAt(LanguageElement element, int line, int offset)
        {
            if (element == null)
                return false;

            if ((element.StartLine == line && element.StartOffset == offset)
                || (element.EndLine == line && element.EndOffset == offset))
            {
                return true;
            }

            return false;
        }

        private void SmartSelect()
        {
			// Passes an empty replacement, which trims to length zero and skips the single-token
			// path just as null would.
			SmartSelect(null, string.Empty, string.Empty);
        }

		private void SmartSelect(ActionHint actionHint, string actionDescription)
		{
			SmartSelect(actionHint, string.Empty, actionDescription);
		}

		/// <summary>
		/// Entry used by paste replace. A null hint means no feature check and no hint is pointed
		/// at the caret.
		/// </summary>
		private void SmartSelect(string replacementText)
		{
			SmartSelect(null, replacementText, string.Empty);
		}

		/// <summary>
		/// True only when the element is the type reference of a member declared directly in a
		/// type, and that member has no visibility range. In that case SmartSelect selects the
		/// member's full block instead of the type reference.
		/// </summary>
		private bool NeedToSelectMember(LanguageElement element)
		{
			LanguageElement parent = element.Parent;
			if (!(parent is Member))
				return false;

			if (!ElementFilters.IsType(parent.Parent))
				return false;

			Member member = (Member)parent;
			if (!member.VisibilityRange.IsEmpty)
				return false;

			if (element is TypeReferenceExpression && member.MemberTypeReference == element)
				return true;

			return false;
		}

		/// <summary>
		/// A type reference nested in a nullable type reference makes the outer, nullable reference
		/// the range to select.
		/// </summary>
		private bool NeedToSelectParent(LanguageElement element, LanguageElement parent)
		{
			if (element == null || parent == null)
				return false;

			if (element is TypeReferenceExpression && parent is TypeReferenceExpression && ((TypeReferenceExpression)parent).IsNullable)
				return true;

			return false;
		}

		/// <summary>
		/// Names the elements whose own range paste replace selects instead of the word: a nullable
		/// type reference, or a string literal whose value converts to null or an empty string.
		/// </summary>
		private bool NeedToSelectElement(LanguageElement element)
		{
			if (element == null)
				return false;

			if (element is TypeReferenceExpression)
				return ((TypeReferenceExpression)element).IsNullable;

			if (element is PrimitiveExpression)
			{
				PrimitiveExpression expression = (PrimitiveExpression)element;

				if (expression.PrimitiveType == PrimitiveType.String && string.IsNullOrEmpty(Convert.ToString(expression.PrimitiveValue)))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Chooses a selection at the caret when none exists and the editor has focus. With a
		/// non-blank replacement text free of whitespace, it selects the parent, the element or the
		/// word, adjusts the edges, and stops. Otherwise it reads the identifier and word around
		/// the caret, reparses, and selects by element kind: qualified expressions from the name,
		/// literals whole, and nodes with an edge at the identifier or word start as full blocks.
		/// Failing those, it tries regions, then generic expressions, then the word. It ends by
		/// optionally taking surrounding whitespace and recording the selection start.
		/// </summary>
		private void SmartSelect(ActionHint actionHint, string replacementText, string actionDescription)
		{
			if (!CodeRush.Editor.HasFocus)
				return;

			if (CodeRush.Selection.Exists)
				return;

			// When a hint is given, the feature check can stop the selection before anything
			// changes.
			if (actionHint != null)
			{
				StandardFeature feature = new StandardFeature(actionHint.Text, actionDescription, CodeRush.Options.GetFullName(typeof(OptSmartSelections)),
					FeatureProduct.All);

				if (!CodeRush.Feature.CanExecuteFeature(feature))
					return;
			}

			TextView view = ActiveView;

			LanguageElement element = CodeRush.Source.Active;

			if (replacementText != null)
			{
				// The trimmed text is treated as a single token when it contains no whitespace.
				// Only that case is handled in this branch; anything else falls through to the
				// general path.
				replacementText = replacementText.Trim();

				bool containsWhiteSpace = false;

				if (replacementText.Length > 0)
				{
					for (int i = 0; i < replacementText.Length; ++i)
					{
						if (char.IsWhiteSpace(replacementText[i]))
						{
							containsWhiteSpace = true;
							break;
						}
					}

					bool primitive = true;
					// With PasteReplacePrimitives set, a literal at the caret is not handled here
					// and goes to the general path below.
					if (Options.PasteReplacePrimitives)
						primitive = !(element is PrimitiveExpression);

					// Generic type references also skip the token path, leaving them to the later
					// selection steps.
					if ((!(element is TypeReferenceExpression)) || (!((TypeReferenceExpression)element).IsGeneric))
					{
						if (!containsWhiteSpace && primitive)
						{
							if (element != null && NeedToSelectParent(element, element.Parent))
							{									
								view.Select(element.Parent.Range, true);
							}
							else if (NeedToSelectElement(element))
							{
								view.Select(element.Range, true);	
							}
							else
							{							
								CodeRush.Selection.SelectWord();
							}							
							// Runs after each token-path selection and may widen it by one column
							// at either end.
							CorrectSelectionIfNeeded(view, replacementText);
							return;
						}
					}

				}
			}

			int identifierColumnPos;
			string identifier;
			GetIdentifier(out identifierColumnPos, out identifier);

			int wordColumnPos;
			string word;
			GetWord(out wordColumnPos, out word);

			// Both scans are relative to the caret. When both neighbouring characters are
			// whitespace, or there is no text, both come back empty and nothing is selected.
			if((identifier == "") && (word == ""))
				return;

			// Reparse so the element read next matches the current text.
			CodeRush.Source.ParseIfTextChanged();

			element = CodeRush.Source.Active;

			int lineNumber, columnPos;
			GetPosition(out lineNumber, out columnPos);

			// Turns scan lengths into columns. For example, with the caret at offset 10 and 3
			// identifier characters to its left, the identifier starts at column 7.
			int lIdentifierColumnPos = columnPos - identifierColumnPos;
			int lWordColumnPos = columnPos - wordColumnPos;

			if (actionHint != null)
				actionHint.PointToCaret();

			// A missing element or view, or an element refused by ElementCanBeBlockSelected, goes
			// to the fallback branch.
			if (element != null && view != null && ElementCanBeBlockSelected(element))
			{
				if (element is Expression && element is IHasQualifier)
				{
					LanguageElement parent = element.Parent;
					if (NeedToSelectMember(element))
						parent.SelectFullBlock(view, true);
					else
					{
						// The start is the name start when the element has a name range, which
						// leaves the qualifier before the name out. Otherwise it is the element
						// start.
						SourcePoint startPoint;
						if (element.NameRange == SourceRange.Empty)
							startPoint = element.Range.Start.Clone();
						else
							startPoint = element.NameRange.Start.Clone();

						SourcePoint endPoint = element.Range.End.Clone();

						if (NeedToSelectParent(element, parent))
						{
							startPoint = parent.Range.Start.Clone();
							endPoint = parent.Range.End.Clone();
						}

						SourceRange blockRange = new SourceRange(startPoint, endPoint);
						view.Select(blockRange, true);
					}
				}
				else if (element is PrimitiveExpression)
				{
					PrimitiveExpression thisPrimitive = (PrimitiveExpression)element;
					view.Select(thisPrimitive.Range, true);
				}
				else
				{
					// In markup languages, OnXamlIdentifier can choose a plain word selection
					// before any full-block check runs.
					if (CodeRush.Language.IsHtmlOrXml || CodeRush.Language.IsXAML)
					{
						if (OnXamlIdentifier(element, view, identifier, lineNumber, lIdentifierColumnPos, lWordColumnPos))
						{
							CodeRush.Selection.SelectWord();
							goto Done;
						}
					}

					// A caret at an edge of the identifier or of the whitespace-delimited word
					// selects the element's full block, and the identifier column is tried first.
					if (NodeStartsAt(element, lineNumber, lIdentifierColumnPos))
					{
						element.SelectFullBlock(view, true);
					}
					else if (NodeStartsAt(element, lineNumber, lWordColumnPos))
					{
						element.SelectFullBlock(view, true);
					}
					else
					{
						// A region directive with an edge at the word start is selected whole.
						// Otherwise a generic expression around the caret is tried, and the word
						// is the last resort.
						RegionDirective region = CodeRush.Source.ActiveRegion;
                        if ((region != null) && NodeStartsAt(region, lineNumber, lWordColumnPos))
							region.SelectFullBlock(view, true);
						else if (!SelectGenericExpression(lineNumber, columnPos))
							CodeRush.Selection.SelectWord();
					}
				}
			}
			else
			{
				// Fallback: a variable declaration whose identifier begins with "dim" in any case
				// is selected as a whole node, an attribute section is selected whole, and
				// anything else gets the word.
				LanguageElement node = CodeRush.Source.Active;
				if ((node is Variable || node is InitializedVariable))
				{
					if ((identifier.Length >= 3) && (identifier.Substring(0, 3).ToLower() == "dim"))
					{
						SourceRange nodeRange = node.Range;
						CodeRush.Selection.SelectRange(nodeRange.Start.Line, nodeRange.Start.Offset, nodeRange.End.Line, nodeRange.End.Offset);
						goto Done;
					}
				}
				if (node is AttributeSection)
					CodeRush.Selection.SelectRange(node.Range);
				else
					CodeRush.Selection.SelectWord();	
			}

			// The main path, the markup early exit and the dim exit all join here.
			Done:
			if (Options.IncludeWhiteSpace)
				IncludeSurroundingWhitespace();

			// Recorded for SmartSelections_CommandExecuted, which moves the caret here after a
			// cut.
			if (view != null && view.Selection != null)
				_SelectionStart = view.Selection.LogicalRange.Start;
		}

		/// <summary>
		/// Returns true, meaning select only the word, when the identifier is non-empty and either
		/// of two cases holds. The first is that the element has no edge at the identifier or word
		/// column. The second is that the caret lies within the identifier's columns, inclusive at
		/// both ends: with the identifier at column 5, length 4 and the caret at 7, 5 &lt;= 7 &lt;=
		/// 9 holds. It returns false for an empty identifier, or when an edge matches but the caret
		/// is outside.
		/// </summary>
		private bool OnXamlIdentifier(LanguageElement lLanguageElement, TextView lTextView, string lIdentifier, int lLineNumber, int lIdentifierColumnPos, int lWordColumnPos)
		{
			if (string.IsNullOrEmpty(lIdentifier))
				return false;

			if (!NodeStartsAt(lLanguageElement, lLineNumber, lIdentifierColumnPos) && !NodeStartsAt(lLanguageElement, lLineNumber, lWordColumnPos))
				return true;

			int cursorOffset = CodeRush.Caret.Offset;
			if ((lIdentifierColumnPos <= cursorOffset) && (cursorOffset <= lIdentifierColumnPos + lIdentifier.Length))
				return true; // we're sitting in the first word of a XML node, we don't need to extend our selections to the entire block
			
			return false;
		}

		/// <summary>
		/// Reads from one column before the selection start to its end and compares that first
		/// character with the replacement's first character. Start offsets of 1 or less are
		/// skipped, since columns here begin at 1.
		/// </summary>
		private bool NeedToSelectPreviousChar(TextView view, string replacementText)
		{
			if (string.IsNullOrEmpty(replacementText))
				return false;

			if (!CodeRush.Selection.Exists)
				return false;

			SourceRange range = view.Selection.LogicalRange;
			if (range.IsEmpty)
				return false;

			if (view.TextDocument == null)
				return false;

			if (range.Start.Offset <= 1)
				return false;

			string text = view.TextDocument.GetText(range.Start.Line, range.Start.Offset - 1, range.End.Line, range.End.Offset);
			if (string.IsNullOrEmpty(text))
				return false;

			return (text[0] == replacementText[0]);
		}

		/// <summary>
		/// Mirror of the start check: reads one column past the end and compares the last character
		/// read with the replacement's last character.
		/// </summary>
		private bool NeedToSelectNextChar(TextView view, string replacementText)
		{
			if (string.IsNullOrEmpty(replacementText))
				return false;

			if (!CodeRush.Selection.Exists)
				return false;

			SourceRange range = view.Selection.LogicalRange;
			if (range.IsEmpty)
				return false;

			if (view.TextDocument == null)
				return false;

			string text = view.TextDocument.GetText(range.Start.Line, range.Start.Offset, range.End.Line, range.End.Offset + 1);
			if (string.IsNullOrEmpty(text))
				return false;

			return text[text.Length - 1] == replacementText[replacementText.Length - 1];
		}

		/// <summary>
		/// Widens the selection by a column at each end where the neighbouring text matches the
		/// replacement's edge characters. For example, with abc selected inside "abc" and a
		/// clipboard holding "xyz", both neighbours are quotes matching the replacement's first and
		/// last characters. The selection grows to cover both quotes, so the paste does not double
		/// them.
		/// </summary>
		private void CorrectSelectionIfNeeded(TextView view, string replacementText)
		{
			if (view == null || string.IsNullOrEmpty(replacementText) || view.Selection == null)
				return;
			
			SourceRange sourceRange = view.Selection.LogicalRange;
			if (sourceRange.IsEmpty)
				return;

			int startLine = sourceRange.Start.Line;
			int endLine = sourceRange.End.Line;

			int startOffset = sourceRange.Start.Offset;
			int endOffset = sourceRange.End.Offset;

			// Both checks read the unchanged selection, because the view is reselected only after
			// both offsets are computed.
			if (NeedToSelectNextChar(view, replacementText))
				endOffset = endOffset + 1;
			
			if (NeedToSelectPreviousChar(view, replacementText))
				startOffset = startOffset - 1;

			SourceRange newRange = new SourceRange(startLine, startOffset, endLine, endOffset);
			if (newRange != sourceRange)
			{
				view.Select(newRange);
			}
		}

		private bool SelectGenericExpression(int lineNumber, int columnPos)
		{
			string textBeforeCaret, textAfterCaret;
			CodeRush.Caret.GetSurroundingText(out textBeforeCaret, out textAfterCaret);
			string expressionText = textBeforeCaret + textAfterCaret;

			LanguageElement expression = CodeRush.Language.ParseExpression(expressionText);

			if (expression != null && expression is IGenericExpression)
			{
				expression = GetClosestGenericExpression(expression, columnPos);
				if (!expression.Range.Contains(1, columnPos))
					return false;

				CodeRush.Selection.SelectRange(new SourceRange(lineNumber, expression.StartOffset, lineNumber, expression.EndOffset));
				return true;
			}

			return false;
		}

		/// <summary>
		/// At each level, the first detail node that contains the offset and is generic is entered.
		/// When none qualifies, when there are no detail nodes, or when the offset is negative, the
		/// current expression is returned.
		/// </summary>
		private LanguageElement GetClosestGenericExpression(LanguageElement expression, int offset)
		{
			if (expression.DetailNodeCount == 0 || offset < 0)
				return expression;

			foreach (LanguageElement nextElement in expression.DetailNodes)
			{
				if (nextElement.Contains(1, offset) && nextElement is IGenericExpression)
					return GetClosestGenericExpression(nextElement, offset);
			}

			return expression;
		}

		/// <summary>
		/// Skipped for a missing selection or one that is a single line high, so single-line
		/// selections keep their exact edges.
		/// </summary>
		private void IncludeSurroundingWhitespace()
		{
			TextView view = CodeRush.TextViews.Active;
			if (view == null || !view.Selection.Exists || view.Selection.Height == 1)
				return;

			if (view.TextDocument == null)
				return;

			view.Selection.ExtendToIncludeWhitespace();
		}

		private bool IsPasteReplaceAvailable()
		{
			if (!Options.Enabled)
				return false;

			string text = CodeRush.Clipboard.GetText();
			return !string.IsNullOrEmpty(text);
		}

		/// <summary>
		/// Stream selections use the built-in extension. Other modes are set from column 1 of the
		/// first line to one past the last line's length. For example, a 12-character end line ends
		/// at column 13, just after its last character.
		/// </summary>
		private void ExtendToWholeLines(TextViewSelection selection)
		{
			if (selection.Mode == TextSelectionMode.Stream)
			{
				selection.ExtendToWholeLines();
			}
			else
			{
				selection.SetStart(selection.StartLine, 1);

				int lineNumber = selection.EndLine;
				int endOffset = selection.TextDocument.GetLineLength(lineNumber);
				selection.SetEnd(lineNumber, endOffset + 1);
			}
		}

		/// <summary>
		/// Returns an empty string when there is no selection or document, so callers split text
		/// rather than null.
		/// </summary>
		private string GetText(TextViewSelection selection)
		{
			if (selection == null || selection.TextDocument == null)
				return string.Empty;

			return selection.TextDocument.GetText(selection.Range);
		}

		/// <summary>
		/// Inserts comment markers using line texts read before any edit. With multi-line support,
		/// every non-empty line gets the prefix at the smallest indent column. Otherwise only the
		/// first non-empty line gets the prefix, and the last non-empty line gets the suffix before
		/// its trailing whitespace.
		/// </summary>
		private void CommentSelection(TextViewSelection selection, SmartCommentContext context)
		{
			TextDocument document = selection.TextDocument;
			if (document == null)
			{
				Log.SendError("Unexpected: TextViewSelection.TextDocument returned null.");
				return;
			}

			// In pair mode both a prefix and a suffix are needed, and a missing one leaves the
			// text unchanged.
			if (!context.SupportsMultiLineComments)
				if (string.IsNullOrEmpty(context.Prefix) || string.IsNullOrEmpty(context.Suffix))
					return;

			int startLine = selection.Range.Top.Line;

			string[] lines = CodeRush.StrUtil.SplitLines(GetText(selection), true);
			int lineCount = lines.Length;

			// minIndent is a 1-based column: lines indented by 4 and 8 give 5, so every prefix
			// lands at the leftmost code column. Empty lines are ignored, but a whitespace-only
			// line still counts.
			int minIndent = -1;
			for (int i = 0; i < lineCount; ++i)
			{
				string line = lines[i];
				if (string.IsNullOrEmpty(line))
					continue;
				
				int indent = CodeRush.StrUtil.GetLeadingWhiteSpaceCharCount(line) + 1;
				if (minIndent < 0)
					minIndent = indent;
				else if (indent < minIndent)
					minIndent = indent;
			}

			// i2 survives the loop. In pair mode it stops at the first non-empty line, which
			// bounds the backward suffix search below.
			int topFullLineIndex = -1;
			int i2 = 0;
			for (; i2 < lineCount; ++i2)
			{
				string line2 = lines[i2];
				if (string.IsNullOrEmpty(line2))
					continue;

				// Remember the index of first non-empty line.
				if (topFullLineIndex < 0)
					topFullLineIndex = i2;

				// Add prefix to each non-empty line.
				document.InsertText(startLine + i2, minIndent, context.Prefix);

				if (context.SupportsMultiLineComments)
					continue;

				break;
			}

			if (!context.SupportsMultiLineComments)
			{
				// Add the suffix before the closing white space of the last non-empty line.
				for (int k = lineCount - 1; k >= i2; --k)
				{
					string line = lines[k];
					if (string.IsNullOrEmpty(line))
						continue;

					int closingWhiteSpaceCount = CodeRush.StrUtil.GetClosingWhiteSpaceCharCount(line);
					// This is the line length without trailing whitespace, and adding one gives
					// the column just after the last non-space character.
					int closingWhiteSpace = line.Length - closingWhiteSpaceCount;

					if (closingWhiteSpace < 0)
						continue;

					int column = closingWhiteSpace + 1;
					if (k == topFullLineIndex)
						column += context.Prefix.Length;
					document.InsertText(startLine + k, column, context.Suffix);
					return;
				}
			}
		}

		/// <summary>
		/// Reverses CommentSelection using line texts read before any edit. Each non-empty line
		/// whose text after the indent starts with the prefix loses it. In pair mode only the first
		/// such line is handled. The suffix is then removed from the last line holding it, trying
		/// the expected place, then anywhere in the line, then the text after the selection.
		/// </summary>
		private void UncommentSelection(TextViewSelection selection, SmartCommentContext context)
		{
			TextDocument document = selection.TextDocument;
			if (document == null)
			{
				Log.SendError("Unexpected: TextViewSelection.TextDocument returned null.");
				return;
			}

			if (!context.SupportsMultiLineComments)
				if (string.IsNullOrEmpty(context.Prefix) || string.IsNullOrEmpty(context.Suffix))
					return;

			int beginLine = selection.Range.Top.Line;

			string[] lines = CodeRush.StrUtil.SplitLines(GetText(selection), true);
			int lineCount = lines.Length;
			int prefixLength = context.Prefix.Length;

			int topFullLineIndex = -1;
			int suffixLength;

			// Remove prefix in each line.
			int i;
			for (i = 0; i < lineCount; ++i)
			{
				string line = lines[i];
				if (string.IsNullOrEmpty(line))
					continue;

				int lineNumber = beginLine + i;
				int leadingWhiteSpaceIndex = CodeRush.StrUtil.GetLeadingWhiteSpaceCharCount(line);

				// A line that, after its leading whitespace, is shorter than the prefix cannot
				// carry it, for example a two-character line with a three-character prefix.
				if (line.Length - leadingWhiteSpaceIndex < prefixLength)
					continue;
				string prefix = line.Substring(leadingWhiteSpaceIndex, prefixLength);

				if (prefix == context.Prefix)
				{
					// First full line
					if (topFullLineIndex < 0)
						topFullLineIndex = i;

					// The prefix starts right after the leading whitespace, so its 1-based column
					// is the whitespace count plus one.
					int column = leadingWhiteSpaceIndex + 1;
					document.DeleteText(lineNumber, column, lineNumber, column + prefixLength);

					// In pair mode the loop stops here, leaving i at the prefix line. If no line
					// matched, i ends at lineCount and the backward search below does not run.
					if (!context.SupportsMultiLineComments)
						break;
				}
			}

			if (context.SupportsMultiLineComments)
				return;

			suffixLength = context.Suffix.Length;

			// Remove the suffix from the last line that holds it.
			for (int i2 = lineCount - 1; i2 >= i; --i2)
			{
				string line = lines[i2];
				if (string.IsNullOrEmpty(line))
					continue;

				int lineNumber = beginLine + i2;
				int closingWhiteSpaceIndex = CodeRush.StrUtil.GetClosingWhiteSpaceCharCount(line);

				// Where the suffix would start if it ended right before the trailing whitespace.
				int suffixIndex = (line.Length - closingWhiteSpaceIndex) - suffixLength;

				// closing space found
				if (suffixIndex >= 0)
				{
					string thisLine = line.Substring(suffixIndex, suffixLength);

					if (thisLine == context.Suffix)
					{
						int column = suffixIndex + 1;
						if (i2 == topFullLineIndex)
							column = column - context.Prefix.Length;
						document.DeleteText(lineNumber, column, lineNumber, column + suffixLength);
						return;
					}
				}

				// suffix not found where it is supposed to be
				suffixIndex = line.LastIndexOf(context.Suffix);

				bool cond = (suffixIndex >= 0);
				// On the prefix line, the hit must not fall inside the prefix characters already
				// removed.
				if (i2 == topFullLineIndex)
					cond = (suffixIndex >= prefixLength);

				// suffix found anyway
				if (cond)
				{
					// This path only runs when the suffix was not where it was expected; on the
					// first line, the LastIndexOf result must lie past the prefix.
					int column = suffixIndex + 1;
					if (i2 == topFullLineIndex)
						column = column - prefixLength;
					document.DeleteText(lineNumber, column, lineNumber, column + suffixLength);
					return;
				}
			}

			// afterLastLine is the first line below the selection, and when it lies past the
			// document end there is nothing more to search.
			int afterLastLine = beginLine + lineCount;
			if (afterLastLine > document.LineCount)
				return;

			// look a little ahead - multi-line comment suffixes are weird this way.
			string lineAfterSelection = document.GetText(afterLastLine, document.LineCount);
			if (!lineAfterSelection.Contains(context.Suffix))
				return;

			// The text below the selection is split again, and on the first line holding the
			// suffix its last occurrence is deleted.
			lines = CodeRush.StrUtil.SplitLines(lineAfterSelection, true);
			lineCount = lines.Length;

			// Remove the first suffix found in the following lines.
			for (int i2 = 0; i2 < lineCount; ++i2)
			{
				string line = lines[i2];
				if (string.IsNullOrEmpty(line))
					continue;

				// suffix found anyway
				int suffixIndex = line.LastIndexOf(context.Suffix);
				if (suffixIndex >= 0)
				{
					int column = suffixIndex + 1;
					int lineNumber = afterLastLine + i2;
					document.DeleteText(lineNumber, column, lineNumber, column + suffixLength);
					return;
				}
			}

		}

		/// <summary>
		/// Returns false when the named command is not found, and otherwise the result of running
		/// it.
		/// </summary>
		private bool ExecuteVSCommand(string commandName)
		{
			EnvDTE.Command command = CodeRush.Command.Get(commandName);
			return (command != null) && CodeRush.Command.Execute(command);
		}

        #endregion

		#region Multiline comment support

		/// <summary>
		/// Finds the comment opener on the trimmed non-empty lines. With supportsMultiLineComments,
		/// every such line must start with a prefix, any line without one returns null, and the
		/// match from the last line is returned. Without it, the first non-empty line decides. Text
		/// with no non-empty lines returns null.
		/// </summary>
		private string GetStartPrefix(string text, IEnumerable<string> prefixes, bool supportsMultiLineComments)
		{
			string[] lines = CodeRush.StrUtil.SplitLines(text, true);
			int lineCount = lines.Length;

			string comment = null;

			// Search for a comment in each non-empty line.
			for (int i = 0; i < lineCount; ++i)
			{
				string lLine = lines[i].Trim();

				if (string.IsNullOrEmpty(lLine))
					continue;

				// Takes the first listed non-empty prefix that matches, so prefix order decides
				// when one prefix begins another.
				comment = prefixes.FirstOrDefault(x => !string.IsNullOrEmpty(x) && lLine.StartsWith(x));
				if (string.IsNullOrEmpty(comment))
					return null;

				if (!supportsMultiLineComments)
					return comment;
			}

			return comment;
		}

		/// <summary>
		/// Decides the toggle direction and the markers. Text counts as commented when
		/// GetStartPrefix finds a prefix and the text is not an XML doc comment. Commented text
		/// keeps the found prefix, plus in pair mode the end of the pair whose begin equals it.
		/// Uncommented text gets the single-line prefix, or the preferred pair in pair mode.
		/// </summary>
		private SmartCommentContext GetSmartCommentContext(string text)
		{
			SmartCommentContext context = new SmartCommentContext();

			context.SupportsMultiLineComments = SupportsMultiLineComments;

			// With multi-line support, the only candidate is the single-line prefix; otherwise the
			// candidates are the begin parts of the pairs.
			IEnumerable<string> validBeginings = new[] { GetSingleLineCommentPrefix() };

			if (!context.SupportsMultiLineComments)
				validBeginings = GetPossibleMultiLineCommentBeginEndPairs().Select(x => x.Item1);

			string prefix = GetStartPrefix(text, validBeginings, context.SupportsMultiLineComments);
			context.IsCommented = !string.IsNullOrEmpty(prefix) && !IsXmlDocComment(text);

			if (context.IsCommented)
			{
				context.Prefix = prefix;
				if (!context.SupportsMultiLineComments)
					context.Suffix = GetPossibleMultiLineCommentBeginEndPairs().First(x => x.Item1 == prefix).Item2;
			}
			else
			{
				if (context.SupportsMultiLineComments)
				{
					context.Prefix = GetSingleLineCommentPrefix();
				}
				else
				{
					Tuple<string, string> pair = GetPrefferedMultiLineCommentBeginEndPair();
					context.Prefix = pair.Item1;
					context.Suffix = pair.Item2;
				}
			}

			return context;
		}

		/// <summary>
		/// Returns the first top-level node when the parse yields a source file with nodes;
		/// otherwise it returns the raw parse result, which may be null.
		/// </summary>
		private LanguageElement ParseTargetCode(string targetCode)
		{
			LanguageElement parsedSource = CodeRush.Language.ActiveParser.ParseString(targetCode);
			if (parsedSource == null)
				return parsedSource;

			if (parsedSource is SourceFile && parsedSource.NodeCount > 0)
				return parsedSource.Nodes[0] as LanguageElement;

			return parsedSource;
		}

		/// <summary>
		/// Text whose every non-empty line starts with the doc-comment prefix is parsed, and it
		/// counts only if that yields an XmlDocComment. An empty doc prefix never matches, so such
		/// languages return false.
		/// </summary>
		private bool IsXmlDocComment(string text)
		{
			string prefix = GetStartPrefix(text, new [] { GetXmlCommentPrefix() }, true);
			if (string.IsNullOrEmpty(prefix))
				return false;

			return ParseTargetCode(text) is XmlDocComment;
		}

		/// <summary>
		/// Prefers the extension for the active source file and falls back to the active extension.
		/// It is evaluated on each access, so each helper below queries it afresh.
		/// </summary>
		private LanguageExtensionBase LanguageExtension
		{
			get
			{
				// Try to get the language extension for this kind of document.
				LanguageExtensionBase extension = CodeRush.Language.GetLanguageExtension(CodeRush.Source.ActiveSourceFile);
				if (extension != null)
					return extension;

				return CodeRush.Language.ActiveExtension;
			}
		}

		private bool SupportsMultiLineComments
		{
			get
			{
				return LanguageExtension != null && LanguageExtension.SupportsMultiLineComments;
			}
		}

		/// <summary>
		/// When no extension is found, these helpers return no pairs, a pair of empty strings, or
		/// an empty prefix. In pair mode, the empty markers make CommentSelection and
		/// UncommentSelection return without edits.
		/// </summary>
		private IEnumerable<Tuple<string, string>> GetPossibleMultiLineCommentBeginEndPairs()
		{
			if (LanguageExtension == null)
				return new Tuple<string, string>[] { };

			return LanguageExtension.GetPossibleMultilineCommentBeginEndPairs();
		}

		private Tuple<string, string> GetPrefferedMultiLineCommentBeginEndPair()
		{
			if (LanguageExtension == null)
				return new Tuple<string, string>("", "");
			return LanguageExtension.GetPrefferedMultiLineCommentBeginEndPair();
		}

		private string GetSingleLineCommentPrefix()
		{
			if (LanguageExtension == null)
				return string.Empty;

			return LanguageExtension.SingleLineCommentBegin ?? string.Empty;
		}

		private string GetXmlCommentPrefix()
		{
			if (LanguageExtension == null)
				return string.Empty;

			return LanguageExtension.XMLDocCommentBegin ?? string.Empty;
		}

		#endregion

		private void LoadOptions()
		{
			_Options = OptSmartSelections.LoadOptions();
		}

		/// <summary>
		/// Null when no text document is active.
		/// </summary>
		public TextView ActiveView
		{
			get
			{
				TextDocument document = CodeRush.Documents.ActiveTextDocument;

				if (document != null)
					return document.ActiveView;

				return null;
			}
		}

		public string Identifier
		{
			get
			{
				string identifier;
				int cursorOffset;
				GetIdentifier(out cursorOffset, out identifier);
				return identifier;
			}
		}

		public string Word
		{
			get
			{
				string word;
				int cursorOffset;
				GetWord(out cursorOffset, out word);
				return word;
			}
		}

		/// <summary>
		/// Scans left over letters, digits and underscores and right over those plus dots. The out
		/// offset counts only the left part. For example, "a.bc" before the caret and "de.f(" after
		/// it give "bcde.f" with offset 2.
		/// </summary>
		public void GetIdentifier(out int aCursorOffset, out string aIdentifier)
		{
			string textBeforeCaret, textAfterCaret;
			CodeRush.Caret.GetSurroundingText(out textBeforeCaret, out textAfterCaret);
			aIdentifier = "";
			aCursorOffset = 0;
			int i = textBeforeCaret.Length - 1;
			while ((i >= 0) && IsLeftSideIdentifierChar(textBeforeCaret[i]))
			{
				aIdentifier = textBeforeCaret[i].ToString() + aIdentifier;
				i--;
				aCursorOffset++;
			}
			i = 0;
			while ((i < textAfterCaret.Length) && IsRightSideIdentifierChar(textAfterCaret[i]))
			{
				aIdentifier = aIdentifier + textAfterCaret[i].ToString();
				i++;
			}

			// When the identifier is exactly "dim" in any case, the rest of the text after the
			// caret is appended. That lets SmartSelect's fallback treat the caret position as a
			// declaration.
			if (String.Compare(aIdentifier.ToLower(), "dim") == 0)
				aIdentifier = aIdentifier + textAfterCaret;
		}

		public void GetPosition(out int aLineNumber, out int aColumnOffset)
		{
			aLineNumber = CodeRush.Caret.Line;
			aColumnOffset = CodeRush.Caret.Offset;
		}

		/// <summary>
		/// Same scan as GetIdentifier but delimited only by whitespace, so punctuation is kept. For
		/// example, "x = foo.Ba" before the caret and "r(1); " after it give "foo.Bar(1);" with
		/// offset 6.
		/// </summary>
		public void GetWord(out int aCursorOffset, out string aWord)
		{
			string textBeforeCaret, textAfterCaret;
			CodeRush.Caret.GetSurroundingText(out textBeforeCaret, out textAfterCaret);
			aWord = "";
			aCursorOffset = 0;
			int i = textBeforeCaret.Length - 1;
			while ((i >= 0) && !Char.IsWhiteSpace(textBeforeCaret[i]))
			{
				aWord = textBeforeCaret[i].ToString() + aWord;
				i--;
				aCursorOffset++;
			}

			i = 0;
			while ((i < textAfterCaret.Length) && !Char.IsWhiteSpace(textAfterCaret[i]))
			{
				aWord = aWord + textAfterCaret[i].ToString();
				i++;
			}
		}

		private void SmartSelections_OptionsChanged(OptionsChangedEventArgs ea)
		{
			LoadOptions();
		}

		/// <summary>
		/// Loaded on first access through Options and replaced whenever the options-changed handler
		/// runs.
		/// </summary>
		private SelectionOptions _Options;
		public SelectionOptions Options
		{
			get
			{
				if (_Options == null)
					LoadOptions();

				return _Options;
			}
		}
	}
}
