/*
 * Merges duplicate local declarations of one name in HTML and JavaScript. CheckAvailability
 * accepts a parameter or local declaration statement and asks ScriptScopeModel whether an equal
 * declaration exists. Apply and PreparePreview both build the same FileChangeCollection through
 * GetChanges, GetRangesToDelete and GetRangeToDelete. The earliest duplicate is kept. For each
 * other duplicate that has an initializer, only the text before its name is removed, so it becomes
 * an assignment. Any other duplicate is removed entirely, including its line when it stands alone.
 * InitializePlugIn loads the user-interface text, replacing the designer values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;

using DevExpress.Refactor.Core;
using static DevExpress.Refactor.Core.UI;

using SR = DevExpress.Refactor.Core.UI.MergeDuplicateLocalDeclarations;

namespace Refactor_Declarations
{
	public class MergeDuplicateLocalDeclarationsPlugIn : StandardPlugIn
	{
		#region Fields

		private System.ComponentModel.IContainer components;

		private RefactoringProvider rpMergeDeclarations;

		#endregion Fields

		#region Overrides

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
			LoadUserInterfaceText();
		}

		/// <summary>
		/// Runs after base initialization and overwrites the Description and ActionHintText set in
		/// InitializeComponent. It also registers the issue this provider resolves.
		/// </summary>
		private void LoadUserInterfaceText()
		{
			rpMergeDeclarations.Description = SR.Description;
			rpMergeDeclarations.DisplayName = SR.Name;
			rpMergeDeclarations.ActionHintText = SR.ActionHintText;
			rpMergeDeclarations.SolvedIssues.Add("Duplicate local declaration");
		}

		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}

		#endregion Overrides

		/// <summary>
		/// The range runs from the start of the type, or from the declaration's first range when
		/// there is no type, up to the first name. For a declaration like var x = 5, deleting it
		/// leaves x = 5.
		/// </summary>
		private SourceRange GetMemberTypeRange(IVariableDeclarationStatement declaration)
		{
			if (declaration == null)
				return SourceRange.Empty;

			if (declaration.Type != null)
				return new SourceRange(declaration.Type.FirstNameRange.Start, declaration.FirstNameRange.Start);
			else
				return new SourceRange(declaration.FirstRange.Start, declaration.FirstNameRange.Start);
		}

		/// <summary>
		/// The trimmed declaration text is compared, case-sensitively, with the trimmed text of its
		/// last line. Only when they match exactly does the range grow to cover the whole line,
		/// from column 1 up to column 1 of the next line, so no blank line remains. An empty line,
		/// or a line holding other code, leaves the range unchanged.
		/// </summary>
		private SourceRange ExtendDeletionRange(TextDocument document, SourceRange rangeToDelete)
		{
			string declarationText = document.GetText(rangeToDelete).Trim();
			string endLineText = document.GetLine(rangeToDelete.End.Line).Trim();
			if (string.IsNullOrEmpty(endLineText) || string.Compare(endLineText, declarationText, ignoreCase: false) != 0)
				return rangeToDelete;

			SourceRange lineRange = document.GetLineRange(rangeToDelete.End.Line);
			return new SourceRange(lineRange.Start.Line, 1, lineRange.Start.Line + 1, 1);
		}

		/// <summary>
		/// Declarations with an initializer keep their expression, and others are removed whole. An
		/// empty result means nothing to delete, and callers skip it.
		/// </summary>
		private SourceRange GetRangeToDelete(TextDocument document, ILocalDeclaration declaration)
		{
			if (document == null || declaration == null)
				return SourceRange.Empty;

			if (declaration is IVariableDeclarationStatement && ((IVariableDeclarationStatement)declaration).Expression != null)
				return GetMemberTypeRange((IVariableDeclarationStatement)declaration);

			SourceRange fullRange = (SourceRange)declaration.FirstRange;
			if (fullRange.IsEmpty)
				return SourceRange.Empty;

			return ExtendDeletionRange(document, fullRange);
		}

		/// <summary>
		/// Each equal declaration is converted to its language element before its range is
		/// computed. Null entries and empty ranges are skipped.
		/// </summary>
		private SourceRange[] GetRangesToDelete(TextDocument document, ILocalDeclaration declaration)
		{
			if (declaration == null)
				return new SourceRange[0];

			ILocalDeclaration[] declarations = ScriptScopeModel.Instance.GetEqualLocalDeclarations(declaration);
			if (declarations == null)
				return new SourceRange[0];

			SourceRange firstDeclarationRange = SourceRange.Empty;
			List<SourceRange> deleteRanges = new List<SourceRange>();
			foreach (ILocalDeclaration declaredVariable in declarations)
			{
				if (declaredVariable == null)
					continue;

				ILocalDeclaration realDeclaredVariable = declaredVariable.ToLanguageElement() as ILocalDeclaration;
				SourceRange currentVariableRange = GetRangeToDelete(document, realDeclaredVariable);
				if (currentVariableRange.IsEmpty)
					continue;

				if (firstDeclarationRange.IsEmpty || currentVariableRange.StartsBefore(firstDeclarationRange.Start.Line, firstDeclarationRange.Start.Offset))
					firstDeclarationRange = currentVariableRange;

				deleteRanges.Add(currentVariableRange);
			}

			// Removing the earliest range from the list is what keeps the first declaration in
			// place.
			if (!firstDeclarationRange.IsEmpty)
				deleteRanges.Remove(firstDeclarationRange);

			return deleteRanges.ToArray();
		}

		/// <summary>
		/// Each range becomes a change that replaces its text in the file with an empty string. The
		/// result is null when the document, declaration or source file is missing. No duplicates
		/// gives an empty collection, not null.
		/// </summary>
		private FileChangeCollection GetChanges(TextDocument document, ILocalDeclaration declaration)
		{
			if (document == null || declaration == null)
				return null;

			SourceFile file = document.FileNode as SourceFile;
			if (file == null)
				return null;

			SourceRange[] deleteRanges = GetRangesToDelete(document, declaration);
			if (deleteRanges == null)
				return null;

			FileChangeCollection changes = new FileChangeCollection();
			foreach (SourceRange deleteRange in deleteRanges)
				changes.Add(new FileChange(file.FilePath, deleteRange, string.Empty));

			return changes;
		}

		#region Event handlers

		/// <summary>
		/// Both conditions must hold: the language is HTML or JavaScript, and ProductManager
		/// reports the provider as supported.
		/// </summary>
		private void rpMergeDeclarations_LanguageSupported(LanguageSupportedEventArgs ea)
		{
			string language = ea.LanguageID;
			bool isLanguageJS = ea.LanguageID == "HTML" ||
				ea.LanguageID == "JavaScript";
			ea.Handled = isLanguageJS && ProductManager.IsLanguageSupported(this.rpMergeDeclarations.ProviderName, language);
		}

		private void rpMergeDeclarations_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			ILocalDeclaration activeDeclaration = ea.CodeActive as ILocalDeclaration;
			if (activeDeclaration == null)
				return;

			// Only parameters and local variable declaration statements pass this filter.
			if (!(activeDeclaration is IParameterElement) && !(activeDeclaration is IVariableDeclarationStatement && ((IVariableDeclarationStatement)activeDeclaration).IsLocal))
				return;

			if (activeDeclaration == null || !ScriptScopeModel.IsSuitableUsage(activeDeclaration))
				return;

			ea.Available = ScriptScopeModel.Instance.HasDuplicateLocalDeclaration(activeDeclaration);
		}

		private void rpMergeDeclarations_Apply(object sender, ApplyContentEventArgs ea)
		{
			// Apply and preview call the same GetChanges, so the edit matches what was previewed.
			FileChangeCollection changes = GetChanges(ea.TextDocument, ea.CodeActive as ILocalDeclaration);
			if (changes != null)
				CodeRush.File.ApplyChanges(changes, true);
		}

		private void rpMergeDeclarations_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
		{
			FileChangeCollection changes = GetChanges(ea.TextDocument, ea.CodeActive as ILocalDeclaration);
			if (changes != null)
				ea.AddPreviewForChanges(changes);
		}

		private void rpMergeDeclarations_HidePreview(object sender, HideContentPreviewEventArgs ea)
		{
		}

		#endregion Event handlers

		#region Ctor

		public MergeDuplicateLocalDeclarationsPlugIn()
		{
			// This call is required by the Component Designer.
			InitializeComponent();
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MergeDuplicateLocalDeclarationsPlugIn));
			this.rpMergeDeclarations = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpMergeDeclarations)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpMergeDeclarations
			// 
			this.rpMergeDeclarations.ActionHintText = "Merge duplicate variable declarations";
			this.rpMergeDeclarations.AutoActivate = true;
			this.rpMergeDeclarations.AutoUndo = false;
			this.rpMergeDeclarations.CodeIssueMessage = null;
			this.rpMergeDeclarations.Description = "Merges duplicate variable declarations";
			this.rpMergeDeclarations.NeedsSelection = false;
			this.rpMergeDeclarations.ProviderName = "Merge Duplicate Variable Declarations";
			this.rpMergeDeclarations.Register = true;
			this.rpMergeDeclarations.SupportsAsyncMode = false;
			this.rpMergeDeclarations.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpMergeDeclarations_CheckAvailability);
			this.rpMergeDeclarations.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpMergeDeclarations_LanguageSupported);
			this.rpMergeDeclarations.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpMergeDeclarations_Apply);
			this.rpMergeDeclarations.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpMergeDeclarations_PreparePreview);
			this.rpMergeDeclarations.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpMergeDeclarations_HidePreview);
			((System.ComponentModel.ISupportInitialize)(this.rpMergeDeclarations)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion
	}
}
