/*
 * Adds a family of editor commands that wrap the current selection in named code blocks. The
 * blocks come from a per-language collection held in _Collection. That collection is loaded in
 * InitializePlugIn and reloaded whenever the active language, the document language or the
 * embedding options page changes. Embeddings are reached three ways: the Embed command (by block
 * name), a code provider submenu, and an "Embed Selection" popup that is rebuilt each time the
 * editor context menu opens; all of them resolve an embedding by name. Separate commands strip
 * text from both ends of each selected line, and context providers test whether every selected
 * line starts or ends with given text. Both ignore leading and trailing white space.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.Menus;
using DevExpress.CodeRush.UserControls;
using DevExpress.CodeRush.VSCore;
using DevExpress.Refactor.Core;
using Action = DevExpress.CodeRush.Core.Action;

namespace CR_Embedding
{
	public class EmbeddingsPlugIn : StandardPlugIn
	{
		/// <summary>
		/// Context paths queried through CodeRush.Context.Satisfied to classify the selection. The
		/// multiple-line and whole-line paths gate EmbedIsAvailable; a line fragment hides
		/// block-style embeddings.
		/// </summary>
		private const string STR_MultipleLines = @"Editor\Selection\Any Selection\Multiple Lines";
		private const string STR_WholeLine = @"Editor\Selection\Any Selection\Whole Line";
		private const string STR_LineFragment = @"Editor\Selection\Any Selection\Line Fragment";
		#region component designer

		private IContainer components = new Container();

		/// <summary>
		/// Embeddings for the current language. It is replaced, not edited, whenever the language
		/// or the embedding options change.
		/// </summary>
		private EmbeddingCollection _Collection;
		/// <summary>
		/// Popup added to the editor context bar. BuildContextMenu deletes it and recreates it on
		/// every showing, so stale entries never pile up.
		/// </summary>
		private IMenuPopup _Menu;
		private Action cmdEmbed;
		private ActionHint actEmbed;
		private Action actSelectionStripLeftRight;
		private ContextProvider ctxSelectionLinesWrappedWith;
		private ContextProvider ctxSelectionLinesStartWith;
		private CodeProvider cpEmbed;
		private Action cmdEmbedParentheses;
		private Action cmdEmbedBrackets;
		private Action cmdEmbedNotParentheses;
		private ContextProvider ctxSelectionLinesEndWith;
		#endregion component designer

		public EmbeddingsPlugIn()
			: base()
		{
			// This call is required by the Component Designer.
			InitializeComponent();
		}

		#region constructor
		private void InitializeComponent()
		{
			DevExpress.CodeRush.Core.Parameter blockNameParameter = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
			DevExpress.CodeRush.Core.Parameter stripLeftParameter = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
			DevExpress.CodeRush.Core.Parameter stripRightParameter = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
			DevExpress.CodeRush.Core.Parameter wrappedLeftParameter = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
			DevExpress.CodeRush.Core.Parameter wrappedRightParameter = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
			DevExpress.CodeRush.Core.Parameter startLeftParameter = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
			DevExpress.CodeRush.Core.Parameter endLeftParameter = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
			DevExpress.CodeRush.Core.Parameter endRightParameter = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
			this.cmdEmbed = new DevExpress.CodeRush.Core.Action(this.components);
			this.actEmbed = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
			this.actSelectionStripLeftRight = new DevExpress.CodeRush.Core.Action(this.components);
			this.ctxSelectionLinesWrappedWith = new DevExpress.CodeRush.Extensions.ContextProvider(this.components);
			this.ctxSelectionLinesStartWith = new DevExpress.CodeRush.Extensions.ContextProvider(this.components);
			this.ctxSelectionLinesEndWith = new DevExpress.CodeRush.Extensions.ContextProvider(this.components);
			this.cpEmbed = new DevExpress.CodeRush.Core.CodeProvider(this.components);
			this.cmdEmbedParentheses = new DevExpress.CodeRush.Core.Action(this.components);
			this.cmdEmbedBrackets = new DevExpress.CodeRush.Core.Action(this.components);
			this.cmdEmbedNotParentheses = new DevExpress.CodeRush.Core.Action(this.components);
			((System.ComponentModel.ISupportInitialize)(this.cmdEmbed)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actEmbed)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actSelectionStripLeftRight)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxSelectionLinesWrappedWith)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxSelectionLinesStartWith)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxSelectionLinesEndWith)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpEmbed)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdEmbedParentheses)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdEmbedBrackets)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdEmbedNotParentheses)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// cmdEmbed
			// 
			this.cmdEmbed.ActionName = "Embed";
			this.cmdEmbed.ButtonText = "Embed...";
			this.cmdEmbed.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.Default;
			this.cmdEmbed.Description = "Embeds the selection inside the specified code block. ";
			this.cmdEmbed.ImageBackColor = System.Drawing.Color.Empty;
			blockNameParameter.DefaultValue = "";
			blockNameParameter.Description = "The name of the code block to embed. You can create custom code blocks in the Em" +
    "bedding options page.";
			blockNameParameter.Name = "BlockName";
			blockNameParameter.Optional = false;
			this.cmdEmbed.Parameters.Add(blockNameParameter);
			this.cmdEmbed.ToolbarItem.ButtonIsPressed = false;
			this.cmdEmbed.ToolbarItem.Caption = null;
			this.cmdEmbed.ToolbarItem.Image = null;
			this.cmdEmbed.UseFeatureUI = false;
			this.cmdEmbed.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.cmdEmbedding_Execute);
			this.cmdEmbed.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.cmdEmbed_CheckAvailability);
			// 
			// actEmbed
			// 
			this.actEmbed.Color = System.Drawing.Color.FromArgb(((int)(((byte)(23)))), ((int)(((byte)(0)))), ((int)(((byte)(232)))));
			this.actEmbed.Feature = "Selection Tools";
			this.actEmbed.OptionsPath = null;
			this.actEmbed.ResetDisplayCountOnStartup = false;
			this.actEmbed.Text = "Embed";
			// 
			// actSelectionStripLeftRight
			// 
			this.actSelectionStripLeftRight.ActionName = "SelectionStripLeftRight";
			this.actSelectionStripLeftRight.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.Default;
			this.actSelectionStripLeftRight.Description = "Removes the specified text from the start and end of each line in the selection, " +
    "ignoring white space.";
			this.actSelectionStripLeftRight.ImageBackColor = System.Drawing.Color.Empty;
			stripLeftParameter.DefaultValue = "";
			stripLeftParameter.Description = "The text to strip from the left side of each line in the selection.";
			stripLeftParameter.Name = "left";
			stripLeftParameter.Optional = false;
			stripRightParameter.DefaultValue = "";
			stripRightParameter.Description = "The text to strip from the right side of each line in the selection.";
			stripRightParameter.Name = "right";
			stripRightParameter.Optional = false;
			this.actSelectionStripLeftRight.Parameters.Add(stripLeftParameter);
			this.actSelectionStripLeftRight.Parameters.Add(stripRightParameter);
			this.actSelectionStripLeftRight.ToolbarItem.ButtonIsPressed = false;
			this.actSelectionStripLeftRight.ToolbarItem.Caption = null;
			this.actSelectionStripLeftRight.ToolbarItem.Image = null;
			this.actSelectionStripLeftRight.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actSelectionStripLeftRight_Execute);
			// 
			// ctxSelectionLinesWrappedWith
			// 
			this.ctxSelectionLinesWrappedWith.Description = "Satisfied if each non-empty line in the selection starts and ends with the specif" +
    "ied text.";
			wrappedLeftParameter.DefaultValue = "";
			wrappedLeftParameter.Description = "The text to match at the start of each line in the selection.";
			wrappedLeftParameter.Name = "matchLeft";
			wrappedLeftParameter.Optional = false;
			wrappedRightParameter.DefaultValue = "";
			wrappedRightParameter.Description = "The text to match at the start of each line in the selection.";
			wrappedRightParameter.Name = "matchRight";
			wrappedRightParameter.Optional = false;
			this.ctxSelectionLinesWrappedWith.Parameters.Add(wrappedLeftParameter);
			this.ctxSelectionLinesWrappedWith.Parameters.Add(wrappedRightParameter);
			this.ctxSelectionLinesWrappedWith.ProviderName = @"Editor\Selection\Lines Wrapped With";
			this.ctxSelectionLinesWrappedWith.Register = true;
			this.ctxSelectionLinesWrappedWith.ContextSatisfied += new DevExpress.CodeRush.Core.ContextSatisfiedEventHandler(this.ctxSelectionLinesWrappedWith_ContextSatisfied);
			// 
			// ctxSelectionLinesStartWith
			// 
			this.ctxSelectionLinesStartWith.Description = "Satisfied if each non-empty line in the selection starts with the specified text" +
    ".";
			startLeftParameter.DefaultValue = "";
			startLeftParameter.Description = "The text to match at the start of each line in the selection.";
			startLeftParameter.Name = "matchLeft";
			startLeftParameter.Optional = false;
			this.ctxSelectionLinesStartWith.Parameters.Add(startLeftParameter);
			this.ctxSelectionLinesStartWith.ProviderName = @"Editor\Selection\Lines Start With";
			this.ctxSelectionLinesStartWith.Register = true;
			this.ctxSelectionLinesStartWith.ContextSatisfied += new DevExpress.CodeRush.Core.ContextSatisfiedEventHandler(this.ctxSelectionLinesStartWith_ContextSatisfied);
			// 
			// ctxSelectionLinesEndWith
			// 
			this.ctxSelectionLinesEndWith.Description = "Satisfied if each non-empty line in the selection starts and ends with the specif" +
    "ied text.";
			endLeftParameter.DefaultValue = "";
			endLeftParameter.Description = "The text to match at the start of each line in the selection.";
			endLeftParameter.Name = "matchLeft";
			endLeftParameter.Optional = false;
			endRightParameter.DefaultValue = "";
			endRightParameter.Description = "The text to match at the start of each line in the selection.";
			endRightParameter.Name = "matchRight";
			endRightParameter.Optional = false;
			this.ctxSelectionLinesEndWith.Parameters.Add(endLeftParameter);
			this.ctxSelectionLinesEndWith.Parameters.Add(endRightParameter);
			this.ctxSelectionLinesEndWith.ProviderName = @"Editor\Selection\Lines End With";
			this.ctxSelectionLinesEndWith.Register = true;
			this.ctxSelectionLinesEndWith.ContextSatisfied += new DevExpress.CodeRush.Core.ContextSatisfiedEventHandler(this.ctxSelectionLinesEndWith_ContextSatisfied);
			// 
			// cpEmbed
			// 
			this.cpEmbed.ActionHintText = "Embed Selection";
			this.cpEmbed.ApplicationSphere.CodeMoving = false;
			this.cpEmbed.ApplicationSphere.CodeSimplification = false;
			this.cpEmbed.ApplicationSphere.MemberSignature = false;
			this.cpEmbed.AutoActivate = true;
			this.cpEmbed.AutoUndo = false;
			this.cpEmbed.CodeIssueMessage = null;
			this.cpEmbed.Description = "Embeds the selection inside the specified code block.";
			this.cpEmbed.Image = null;
			this.cpEmbed.NeedsSelection = false;
			this.cpEmbed.ParentMenu = null;
			this.cpEmbed.ProviderName = "Embed Selection";
			this.cpEmbed.Register = true;
			this.cpEmbed.RequiresSubMenuChoice = false;
			this.cpEmbed.SupportsAsyncMode = false;
			this.cpEmbed.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpEmbed_CheckAvailability);
			this.cpEmbed.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpEmbed_Apply);
			// 
			// cmdEmbedParentheses
			// 
			this.cmdEmbedParentheses.ActionName = "EmbedParentheses";
			this.cmdEmbedParentheses.ButtonText = "Embed (...)";
			this.cmdEmbedParentheses.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.Default;
			this.cmdEmbedParentheses.Description = "Embeds the selection inside parentheses";
			this.cmdEmbedParentheses.ImageBackColor = System.Drawing.Color.Empty;
			this.cmdEmbedParentheses.ToolbarItem.ButtonIsPressed = false;
			this.cmdEmbedParentheses.ToolbarItem.Caption = null;
			this.cmdEmbedParentheses.ToolbarItem.Image = null;
			this.cmdEmbedParentheses.UseFeatureUI = false;
			this.cmdEmbedParentheses.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.cmdEmbedParentheses_Execute);
			// 
			// cmdEmbedBrackets
			// 
			this.cmdEmbedBrackets.ActionName = "EmbedBrackets";
			this.cmdEmbedBrackets.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.Default;
			this.cmdEmbedBrackets.Description = "Embeds the selection inside square brackets -- [...]";
			this.cmdEmbedBrackets.ImageBackColor = System.Drawing.Color.Empty;
			this.cmdEmbedBrackets.ToolbarItem.ButtonIsPressed = false;
			this.cmdEmbedBrackets.ToolbarItem.Caption = null;
			this.cmdEmbedBrackets.ToolbarItem.Image = null;
			this.cmdEmbedBrackets.UseFeatureUI = false;
			this.cmdEmbedBrackets.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.cmdEmbedBrackets_Execute);
			// 
			// cmdEmbedNotParentheses
			// 
			this.cmdEmbedNotParentheses.ActionName = "EmbedNotParentheses";
			this.cmdEmbedNotParentheses.ButtonText = "Embed !(...)";
			this.cmdEmbedNotParentheses.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.Default;
			this.cmdEmbedNotParentheses.Description = "Embeds the selection inside parens preceded by the NOT operator -- \"!(...)\".";
			this.cmdEmbedNotParentheses.ImageBackColor = System.Drawing.Color.Empty;
			this.cmdEmbedNotParentheses.ToolbarItem.ButtonIsPressed = false;
			this.cmdEmbedNotParentheses.ToolbarItem.Caption = null;
			this.cmdEmbedNotParentheses.ToolbarItem.Image = null;
			this.cmdEmbedNotParentheses.UseFeatureUI = false;
			this.cmdEmbedNotParentheses.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.cmdEmbedNotParentheses_Execute);
			this.DocumentLanguageChanged += new DevExpress.CodeRush.Core.DocumentLanguageChangedHandler(this.EmbeddingsPlugIn_DocumentLanguageChanged);
			((System.ComponentModel.ISupportInitialize)(this.cmdEmbed)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actEmbed)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actSelectionStripLeftRight)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxSelectionLinesWrappedWith)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxSelectionLinesStartWith)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ctxSelectionLinesEndWith)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpEmbed)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdEmbedParentheses)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdEmbedBrackets)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdEmbedNotParentheses)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		/// <summary>
		/// The components container owns every action, hint and provider built in
		/// InitializeComponent, so disposing it releases them all.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Loads the embeddings before subscribing, so the first context-menu build already has a
		/// collection. FinalizePlugIn removes the same three handlers.
		/// </summary>
		public override void InitializePlugIn()
		{
			_Collection = Embeddings.GetList(CodeRush.Language.Active);
			EventNexus.EditorContextMenuShowing += new EditorContextMenuShowingEventHandler(ehEditorContextMenuShowing);
			EventNexus.ActiveLanguageChanged += new SimpleEventHandler(EventNexus_ActiveLanguageChanged);
			EventNexus.OptionsChanged += new OptionsChangedEventHandler(EventNexus_OptionsChanged);
		}

		public override void FinalizePlugIn()
		{
			EventNexus.EditorContextMenuShowing -= new EditorContextMenuShowingEventHandler(ehEditorContextMenuShowing);
			EventNexus.ActiveLanguageChanged -= new SimpleEventHandler(EventNexus_ActiveLanguageChanged);
			EventNexus.OptionsChanged -= new OptionsChangedEventHandler(EventNexus_OptionsChanged);
		}
		#endregion constructor
		/// <summary>
		/// Returning with Handled set to false leaves the command unhandled. This happens during
		/// incremental search, with no collection, with an unknown block name, or when the engine
		/// declines.
		/// </summary>
		private void cmdEmbedding_Execute(ExecuteEventArgs ea)
		{
			if (CodeRush.Editor.IncrementalSearchActive)
			{
				ea.Handled = false;
				return;
			}
			if (_Collection == null)
			{
				ea.Handled = false;
				return;
			}
			// The BlockName parameter is a required string; the collection lookup yields null for
			// a name it does not hold.
			Embedding embedding = _Collection[(string)cmdEmbed.Parameters["BlockName"].Value];
			if (embedding == null)
			{
				ea.Handled = false;
				return;
			}
			if (!EmbedEngine.CanExecuteEmbeding("Embedding " + embedding.Name, embedding.Caption, embedding.Name))
			{
				ea.Handled = false;
				return;
			}
			embedding.Embed();
			// After embedding, the action hint names the block and points at the end of the first
			// visible selected line, or at the caret when nothing is selected.
			actEmbed.Text = "Embed: " + embedding.Name;
			TextView textView = CodeRush.TextViews.Active;
			if (textView == null)
				return;
			if (textView.Selection.Exists)
			{
				int firstVisibleLine = this.GetFirstVisibleLineInSelection(textView);
				if (firstVisibleLine == -1)
				{
					return;
				}
				int lastCharacterOffset = textView.TextDocument.GetLastCharacterOffset(firstVisibleLine);
				actEmbed.PointTo(firstVisibleLine, lastCharacterOffset);
			}
			else
			{
				actEmbed.PointToCaret();
			}
		}
		private void cmdEmbed_CheckAvailability(CheckActionAvailabilityEventArgs ea)
		{
			ea.Available = !CodeRush.Key.WaitingForSecondKeyOfChord;
		}

		/// <summary>
		/// Tag carries the embedding name stored by BuildContextMenu.
		/// </summary>
		private void ehButton_Click(object sender, MenuButtonClickEventArgs e)
		{
			ApplyEmbedding(e.Button.Tag);
		}

		private void EmbeddingsPlugIn_DocumentLanguageChanged(DevExpress.CodeRush.Core.DocumentLanguageChangedEventArgs ea)
		{
			_Collection = Embeddings.GetList(ea.NewLanguage);
		}

		private void EventNexus_ActiveLanguageChanged(EventArgs ea)
		{
			_Collection = Embeddings.GetList(CodeRush.Language.Active);
		}

		/// <summary>
		/// Only a change to the embedding options page requires reloading; other option pages are
		/// ignored.
		/// </summary>
		private void EventNexus_OptionsChanged(OptionsChangedEventArgs ea)
		{
			if (!ea.OptionsPages.Contains(typeof(OptEmbedding)))
			{
				return;
			}
			_Collection = Embeddings.GetList(CodeRush.Language.Active);
		}

		private void ehEditorContextMenuShowing(EditorContextMenuShowingEventArgs ea)
		{
			BuildContextMenu();
		}
		/// <summary>
		/// Shared by the context-menu buttons and the code provider. An empty name does nothing,
		/// and an unknown name only logs a warning.
		/// </summary>
		private void ApplyEmbedding(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return;
			}
			Embedding embedding = _Collection[name];
			if (embedding == null)
			{
				LogBase<DevExpress.CodeRush.Diagnostics.General.Log>.SendWarning(string.Format("Embed: could not find embedding called \"{0}\"", name));
				return;
			}
			embedding.Embed();
		}
		private int GetFirstVisibleLineInSelection(TextView view)
		{
			if (view == null)
			{
				throw new ArgumentNullException("view");
			}
			SourceRange selectionRange = view.Selection.LogicalRange;
			for (int i = selectionRange.Start.Line; i <= selectionRange.End.Line; i++)
			{
				if (view.Lines.IsVisible(i))
				{
					return i;
				}
			}
			return -1;
		}
		private void BuildContextMenu()
		{
			MenuBar bar = Manager.Menus.Bars[VsCommonBar.Context];
			if ((bar == null)
				|| (_Collection == null))
			{
				return;
			}
			if (_Menu != null)
			{
				// Items are deleted from the last index down, so each deletion leaves the
				// remaining indices unchanged.
				for (int i = _Menu.Count - 1; i >= 0; i--)
				{
					_Menu[i].Delete();
				}
				_Menu.Delete();
				_Menu = null;
			}
			if (!this.EmbedIsAvailable(CodeRush.TextViews.Active))
			{
				return;
			}
			// When only part of a line is selected, embeddings with top/bottom or left/right
			// support are left off the menu.
			bool limitedAvail = CodeRush.Context.Satisfied(EmbeddingsPlugIn.STR_LineFragment, true);
			_Menu = bar.AddPopup();
			if (_Menu == null)
			{
				return;
			}
			_Menu.Caption = "&Embed Selection";
			_Menu.BeginGroup = true;
			for (int i = 0; i < _Collection.Count; i++)
			{
				Embedding embedding = _Collection[i];
				if (embedding != null && embedding.VisibleOnMenu)
				{
					if (!limitedAvail || !(embedding.HasTopBottomSupport || embedding.HasLeftRightSupport))
					{
						IMenuButton button = _Menu.AddButton();
						if (button != null)
						{
							button.BeginGroup = embedding.BeginGroup;
							button.Caption = embedding.Caption;
							button.Tag = embedding.Name;
							button.Click += new MenuButtonClickEventHandler(this.ehButton_Click);
						}
					}
				}
			}
			// A popup with no buttons is removed rather than shown empty.
			if (_Menu.IsEmpty)
			{
				_Menu.Delete();
				_Menu = null;
			}
		}
		/// <summary>
		/// A point selection never qualifies. If any embedding supports start/end wrapping, every
		/// other selection qualifies; otherwise the selection must be multiple lines or a whole
		/// line.
		/// </summary>
		private bool EmbedIsAvailable(TextView textView)
		{
			if (textView == null || textView.Selection.Range.IsPoint)
			{
				return false;
			}
			bool multipleLinesRangeSupported = false;
			for (int embedIndex = 0; embedIndex < _Collection.Count; embedIndex++)
			{
				if (_Collection[embedIndex].HasStartEndSupport)
				{
					multipleLinesRangeSupported = true;
					break;
				}
			}
			if (!multipleLinesRangeSupported &&
				!CodeRush.Context.Satisfied(new string[] { EmbeddingsPlugIn.STR_MultipleLines, EmbeddingsPlugIn.STR_WholeLine }, true))
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Both parameters empty means there is nothing to strip, so the method returns before
		/// opening an undo transaction.
		/// </summary>
		private void actSelectionStripLeftRight_Execute(ExecuteEventArgs ea)
		{
			Parameter leftParam = actSelectionStripLeftRight.Parameters["left"];
			Parameter rightParam = actSelectionStripLeftRight.Parameters["right"];
			string left = string.Empty;
			string right = string.Empty;
			if (leftParam != null)
				left = leftParam.ValueAsStr;
			if (rightParam != null)
				right = rightParam.ValueAsStr;
			TextView textView = CodeRush.TextViews.Active;
			if (textView == null)
				return;
			TextViewSelection selection = textView.Selection;
			if (selection == null)
				return;
			int firstLine = selection.StartLine;
			string[] lines = selection.Lines;
			int leftLen = left.Length;
			int rightLen = right.Length;
			string transactionName;
			if ((leftLen > 0) && (rightLen > 0))
			{
				if (left == right)
					transactionName = string.Format("Strip leading and trailing \"{0}\".", left);
				else
					transactionName = string.Format("Strip leading \"{0}\" and strip trailing \"{1}\".", left, right);
			}
			else if (leftLen > 0)
			{
				transactionName = string.Format("Strip leading \"{0}\".", left);
			}
			else if (rightLen > 0)
			{
				transactionName = string.Format("Strip trailing \"{0}\".", right);
			}
			else
				return;
			TextDocument textDocument = textView.TextDocument;
			// All deletions and the reformat share one compound action, so a single undo reverts
			// the whole strip; the finally block closes it even if a delete throws.
			DevExpress.ZenmeRix.TextBuffers.ICompoundAction action = textDocument.NewCompoundAction(transactionName, true);
			try
			{
				for (int i = 0; i < lines.Length; i++)
				{
					string sourceLine = lines[i];
					// Both checks use positions in the original line. The trailing text is removed
					// before the leading text, so the leading delete cannot shift the columns
					// worked out here. IndexOf(right, col) == col means the text sits exactly
					// at col.
					int col = sourceLine.Length - CodeRush.StrUtil.GetClosingWhiteSpaceCharCount(sourceLine) - rightLen;
					int line = i + firstLine;
					if ((rightLen > 0) && col >= 0 && (sourceLine.IndexOf(right, col) == col))
					{
						// Adding one turns the 0-based string index into the column passed to
						// DeleteText. In the example, columns 6 to 7 are removed, then columns 3
						// to 5 for the leading "//".
						int endCol = col + 1;
						textDocument.DeleteText(line, endCol, line, endCol + rightLen);
					}
					int startCol = CodeRush.StrUtil.GetLeadingWhiteSpaceCharCount(sourceLine);
					if ((leftLen > 0) && (sourceLine.IndexOf(left, startCol) == startCol))
					{
						int endCol = startCol + 1;
						textDocument.DeleteText(line, endCol, line, endCol + leftLen);
					}
				}
				textDocument.FormatSelection();
			}
			finally
			{
				action.Close();
			}
		}
		/// <summary>
		/// Returns true if all lines start with specified string, ignoring white-space.
		/// </summary>
		private bool LinesStartWith(string leftSide)
		{
			// An empty right side makes LinesStartAndEndWith skip the trailing check, leaving only
			// the leading test.
			string rightSide = string.Empty;
			return LinesStartAndEndWith(leftSide, rightSide);
		}
		/// <summary>
		/// Returns true if all lines end with specified string, ignoring white-space.
		/// </summary>
		private bool LinesEndWith(string rightSide)
		{
			string leftSide = string.Empty;
			return LinesStartAndEndWith(leftSide, rightSide);
		}
		/// <summary>
		/// Returns true if all lines both start and end with the specified strings, ignoring white-space.
		/// </summary>
		private bool LinesStartAndEndWith(string leftSide, string rightSide)
		{
			TextView textView = CodeRush.TextViews.Active;
			if (textView == null)
				return false;
			TextViewSelection selection = textView.Selection;
			if (selection == null)
				return false;
			string[] lines = selection.Lines;
			int leftLen = 0;
			int rightLen = 0;
			if (leftSide != null)
				leftLen = leftSide.Length;
			if (rightSide != null)
				rightLen = rightSide.Length;
			for (int i = 0; i < lines.Length; i++)
			{
				string sourceLine = lines[i];
				if (rightLen > 0)
				{
					int col = sourceLine.Length - CodeRush.StrUtil.GetClosingWhiteSpaceCharCount(sourceLine) - rightLen;
					if (col < 0 || sourceLine.IndexOf(rightSide, col) != col)
						return false;
				}
				if (leftLen > 0)
				{
					int startCol = CodeRush.StrUtil.GetLeadingWhiteSpaceCharCount(sourceLine);
					if (sourceLine.IndexOf(leftSide, startCol) != startCol)
						return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Missing parameters fall back to empty strings, which disables the matching side of the
		/// test.
		/// </summary>
		private void ctxSelectionLinesWrappedWith_ContextSatisfied(ContextSatisfiedEventArgs ea)
		{
			Parameter leftParam = ctxSelectionLinesWrappedWith.Parameters["matchLeft"];
			Parameter rightParam = ctxSelectionLinesWrappedWith.Parameters["matchRight"];
			string left = string.Empty;
			string right = string.Empty;
			if (leftParam != null)
				left = leftParam.ValueAsStr;
			if (rightParam != null)
				right = rightParam.ValueAsStr;
			ea.Satisfied = LinesStartAndEndWith(left, right);
		}
		private void ctxSelectionLinesStartWith_ContextSatisfied(ContextSatisfiedEventArgs ea)
		{
			Parameter leftParam = ctxSelectionLinesStartWith.Parameters["matchLeft"];
			string left = string.Empty;
			if (leftParam != null)
				left = leftParam.ValueAsStr;
			ea.Satisfied = LinesStartWith(left);
		}
		private void ctxSelectionLinesEndWith_ContextSatisfied(ContextSatisfiedEventArgs ea)
		{
			Parameter rightParam = ctxSelectionLinesEndWith.Parameters["matchRight"];
			string right = string.Empty;
			if (rightParam != null)
				right = rightParam.ValueAsStr;
			ea.Satisfied = LinesEndWith(right);
		}

		/// <summary>
		/// Writes the visible menu tree to Trace, one indent level per nested container. A dashed
		/// line marks each control that begins a group, and the command identity is added where one
		/// is bound.
		/// </summary>
		private void TraceControls(IMenuContainer container)
		{
			if (container == null)
				return;
			Trace.Indent();
			foreach (IMenuControl control in container)
			{
				if (!control.Visible)
					continue;
				if (control.BeginGroup)
					Trace.WriteLine(new string('-', 20));
				EnvDTE.Command cmd = control.Command;
				if (cmd != null)
					Trace.WriteLine(string.Format("{0} [{1}:{2} - {3}]", control.Caption, cmd.Guid, cmd.ID, cmd.Name));
				else
					Trace.WriteLine(control.Caption);
				IMenuContainer subContainer = control as IMenuContainer;
				if (subContainer != null)
					TraceControls(subContainer);
			}
			Trace.Unindent();
		}

		/// <summary>
		/// Returning without setting Available leaves the provider unavailable. This happens when
		/// embedding is not applicable to the selection or the active code is a CSS element; it
		/// also happens when the line-fragment filter leaves no visible embedding.
		/// </summary>
		private void cpEmbed_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			if (!EmbedIsAvailable(ea.TextView))
			{
				return;
			}
			if (ea.CodeActive is ICssElement)
			{
				return;
			}
			bool isAvailable = false;
			bool limitedAvail = CodeRush.Context.Satisfied(EmbeddingsPlugIn.STR_LineFragment, true);
			for (int i = 0; i < _Collection.Count; i++)
			{
				Embedding embed = _Collection[i];
				if (embed.VisibleOnMenu)
				{
					if (!limitedAvail ||
						!(embed.HasTopBottomSupport || embed.HasLeftRightSupport))
					{
						// The submenu item name is the embedding name, which cpEmbed_Apply hands
						// back to ApplyEmbedding.
						ea.AddSubMenuItem(embed.Name, embed.Caption);
						isAvailable = true;
					}
				}
			}
			if (isAvailable)
			{
				ea.Available = true;
			}
		}

		private void cpEmbed_Apply(object sender, ApplyContentEventArgs ea)
		{
			SubMenuItem smi = ea.SelectedSubMenuItem;
			if (smi == null)
			{
				LogBase<DevExpress.CodeRush.Diagnostics.General.Log>.SendErrorWithStackTrace("Embed: selected SubMenuItem is null.");
				return;
			}
			ApplyEmbedding(smi.Name);
		}

		/// <summary>
		/// Yields false only when the action's parameter string is exactly "PlaceCaretBefore". A
		/// missing action or parameter set means the caret goes after the inserted text.
		/// </summary>
		private bool SetCaretAfter(Action act)
		{
			if (act == null || act.Parameters == null)
			{
				return true;
			}
			if (act.Parameters.All == "PlaceCaretBefore")
			{
				return false;
			}
			return true;
		}

		private void cmdEmbedParentheses_Execute(ExecuteEventArgs ea)
		{
			EmbedEngine.EmbededParenthesis(ea, cmdEmbedParentheses, actEmbed, SetCaretAfter(cmdEmbedParentheses));
		}

		private void cmdEmbedNotParentheses_Execute(ExecuteEventArgs ea)
		{
			EmbedEngine.EmbededNotParenthesis(ea, cmdEmbedNotParentheses, actEmbed, SetCaretAfter(cmdEmbedNotParentheses));
		}

		private void cmdEmbedBrackets_Execute(ExecuteEventArgs ea)
		{
			EmbedEngine.EmbededBrackets(ea, cmdEmbedBrackets, actEmbed, SetCaretAfter(cmdEmbedBrackets));
		}
	}
}
