/*
 * Offers a refactoring that makes a variable declaration read-only. CheckAvailability enables it
 * only when the caret is inside the variable's name, or the selection exactly matches that name,
 * and the variable is not part of a declaration list. PreparePreview and Apply share the same
 * branching. When the variable has a non-empty type range (its name range in Basic languages), the
 * keyword text is inserted at its start. Otherwise the whole declaration is regenerated as
 * read-only and replaces the old text. The constructor runs InitializeComponent, which wires the
 * handlers, before it overrides the code issue message.
 */
using System;
using System.ComponentModel;

using DevExpress.Refactor.Core;
using static DevExpress.Refactor.Core.UI;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;


using DevExpress.ZenmeRix.Constants;

namespace Refactor_Declarations
{
	public partial class MakeReadOnlyPlugIn : StandardPlugIn
	{
		#region Fields

		private System.ComponentModel.IContainer components;

		private RefactoringProvider rpMakeReadOnly;

		#endregion Fields

		#region Overrides

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}

		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}

		#endregion Overrides

		#region Event handlers

		/// <summary>
		/// A null variable is never valid. With a selection, the selection must equal the name
		/// range exactly. Without one, the caret only has to fall inside the name.
		/// </summary>
		private bool IsValidSelection(Variable variable, bool selectionExists, SourceRange selectionRange, SourcePoint caret)
		{
			if (variable == null)
				return false;

			SourceRange variableNameRange = variable.NameRange;
			if (selectionExists)
				return (variableNameRange == selectionRange);
			else
				return variableNameRange.Contains(caret);
		}

		/// <summary>
		/// The clone is changed instead of the parsed variable, so the document's tree stays
		/// untouched until the text is replaced.
		/// </summary>
		private string GetNewVariableCode(Variable variable)
		{
			Variable localVariable = variable.Clone() as Variable;

			localVariable.IsReadOnly = true;
			// Putting the caret command before the name tells the text expansion where to leave
			// the caret after insertion.
			localVariable.Name = TextCommands.Caret + variable.Name;

			if (variable.IsDefaultVisibility)
				localVariable.Visibility = MemberVisibility.Default;

			// Re-parenting the clone gives the generator the same surrounding context as the
			// original declaration.
			if (variable.Parent != null)
				localVariable.SetParent(variable.Parent);

			string newDeclaration = CodeRush.Language.GenerateElement(localVariable);
			// Dropping the final line terminator keeps the generated text from adding an extra
			// line where the old declaration is deleted.
			return CodeRush.StrUtil.RemoveLastLineTerminator(newDeclaration);
		}

		private void rpMakeReadOnly_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			Variable variable = GetActiveVariable(ea.Element);
			if (variable == null) return;
			// Variables declared together in one list are excluded, so the refactoring is never
			// offered for them.
			if (variable.IsInDeclarationList) return;

			if (!IsValidSelection(variable, ea.SelectionExists, ea.SelectionRange, ea.Caret)) return;

			ea.Available = CodeRush.Content.IsAvailable(rpMakeReadOnly, variable);
		}

		/// <summary>
		/// The trailing space separates the inserted keyword from the text that follows the
		/// insertion point.
		/// </summary>
		private string GetReadOnly(string activeLanguage)
		{
			if (CodeRush.Language.IsBasicLanguage(activeLanguage))
				return "ReadOnly ";
			else
				return "readonly ";
		}

		private void rpMakeReadOnly_Apply(object sender, ApplyContentEventArgs ea)
		{
			// Parsing first makes GetNodeAt see the document's current text rather than a stale
			// tree.
			CodeRush.Language.Parse(ea.TextDocument);
			LanguageElement activeNode = ea.TextDocument.GetNodeAt(ea.Caret);

			Variable variableActive = GetActiveVariable(activeNode);
			if (variableActive == null) return;

			SourceRange typeRange = variableActive.TypeRange;

			if (CodeRush.Language.IsBasicLanguage(ea.ActiveLanguage))
				typeRange = variableActive.NameRange;

			if (!typeRange.IsEmpty)
				CodeRush.TextExpansions.Insert(ea.TextDocument, typeRange.Start, GetReadOnly(ea.ActiveLanguage), false, true);
			else
			{
				string newCode = GetNewVariableCode(variableActive);

				// The range is cloned before deletion so its start can still be used as the
				// insertion point afterwards.
				SourceRange deleteRange = variableActive.Range.Clone();
				ea.TextDocument.DeleteText(deleteRange);

				CodeRush.TextExpansions.Insert(ea.TextDocument, deleteRange.Start, newCode, false, true);
			}
		}

		/// <summary>
		/// The branching mirrors Apply so the preview shows the same edit. Tags are stripped from
		/// the regenerated text, and the old declaration is struck through.
		/// </summary>
		private void rpMakeReadOnly_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
		{
			Variable variableActive = GetActiveVariable(ea.Element);
			if (variableActive == null) return;

			SourceRange typeRange = variableActive.TypeRange;

			if (CodeRush.Language.IsBasicLanguage(ea.ActiveLanguage))
				typeRange = variableActive.NameRange;

			if (!typeRange.IsEmpty)
				ea.AddCodePreview(typeRange.Start, GetReadOnly(ea.ActiveLanguage));
			else
			{
				SourceRange declarationRange = variableActive.Range;

				string previewText = GetNewVariableCode(variableActive);
				CodeRush.StrUtil.RemoveTagsForPreview(ref previewText);

				ea.AddStrikethrough(declarationRange);
				ea.AddCodePreview(declarationRange.Start, previewText);
			}
		}

		#endregion Event handlers

		#region Ctor

		public MakeReadOnlyPlugIn()
		{
			// This call is required by the Component Designer.
			InitializeComponent();

			// This runs after InitializeComponent, which sets the message to null, so the order of
			// these two statements matters.
			rpMakeReadOnly.CodeIssueMessage = "Field can be read-only";
		}

		#endregion Ctor

		#region Dispose

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region InitializeComponent
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MakeReadOnlyPlugIn));
			this.rpMakeReadOnly = new RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpMakeReadOnly)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpMakeReadOnly
			// 
			this.rpMakeReadOnly.ActionHintText = SR.ActionHint;
			this.rpMakeReadOnly.AutoActivate = true;
			this.rpMakeReadOnly.AutoUndo = true;
			this.rpMakeReadOnly.CodeIssueMessage = null;
			this.rpMakeReadOnly.Description = "Makes field read-only.";
			this.rpMakeReadOnly.NeedsSelection = false;
			this.rpMakeReadOnly.ProviderName = "Make Read-only";
			this.rpMakeReadOnly.Register = true;
			this.rpMakeReadOnly.SupportsAsyncMode = false;
			this.rpMakeReadOnly.Apply += new ApplyRefactoringEventHandler(this.rpMakeReadOnly_Apply);
			this.rpMakeReadOnly.CheckAvailability += new CheckAvailabilityEventHandler(this.rpMakeReadOnly_CheckAvailability);
			this.rpMakeReadOnly.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpMakeReadOnly_PreparePreview);
			((System.ComponentModel.ISupportInitialize)(this.rpMakeReadOnly)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion
	}
}
