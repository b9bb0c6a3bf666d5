/*
 * Rewrites a declaration that lists several variables, such as "int a, b = 1;", as one declaration
 * per variable. CheckAvailability clears the shared fields and offers the refactoring when the
 * caret, with nothing selected, sits on the declaration's type, visibility keyword, start word or
 * one of its names. Apply obtains an element builder, records the declaration start, collects the
 * variables with their trailing comments, generates each one as standalone text, replaces the
 * range from the first to the last variable, formats it and moves the caret back. PreparePreview
 * marks every name. _ElementBuilder must be set before any declaration is generated.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;

namespace Refactor_SplitMultivariableDeclaration {
	public partial class SplitMultivariableDeclarationPlugIn : StandardPlugIn {
		/// <summary>
		/// Registered as the provider's ProviderName.
		/// </summary>
		const string STR_RefactoringName = "Split Multi-variable Declaration";

		private System.ComponentModel.IContainer components;
		private DevExpress.Refactor.Core.RefactoringProvider rpSplitDeclaration;
		private DevExpress.CodeRush.PlugInCore.ActionHint actSplitDeclaration;
		/// <summary>
		/// Start of the active variable, captured in Apply before the text is replaced;
		/// ShowActionHint moves the caret here, and SourcePoint.Empty means there is nowhere to
		/// move.
		/// </summary>
		private SourcePoint _DeclarationStart;
		/// <summary>
		/// Language-specific builder set in Apply; GenerateNewDeclaration dereferences it for plain
		/// and initialized variables, so it must be assigned before GetSplittedDeclarations runs.
		/// </summary>
		private ElementBuilder _ElementBuilder;

		#region InitializePlugIn & FinalizePlugIn
		public SplitMultivariableDeclarationPlugIn() {
			InitializeComponent();
			// Overwrites the designer's placeholder texts, so it must run after
			// InitializeComponent has created the components.
			LoadUserInterfaceText();
		}

		public void LoadUserInterfaceText() {
			rpSplitDeclaration.Description = UI.SplitMultivariableDeclaration.Description;
			rpSplitDeclaration.DisplayName = UI.SplitMultivariableDeclaration.Name;
			rpSplitDeclaration.ActionHintText = UI.SplitMultivariableDeclaration.ActionHintText;
			actSplitDeclaration.Feature = SharedText.Refactoring;
			actSplitDeclaration.Text = UI.SplitMultivariableDeclaration.ActionHintText;
		}

		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}

		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		#endregion

		#region Component Designer generated code
		void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.rpSplitDeclaration = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			this.actSplitDeclaration = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpSplitDeclaration)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actSplitDeclaration)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpSplitDeclaration
			// 
			this.rpSplitDeclaration.ActionHintText = "";
			this.rpSplitDeclaration.AutoActivate = true;
			this.rpSplitDeclaration.AutoUndo = true;
			this.rpSplitDeclaration.Description = "$Splits multi-variable declarations into multiple lines, with a separate declarat" +
				"ion for each variable on each line.";
			this.rpSplitDeclaration.ProviderName = STR_RefactoringName;
			this.rpSplitDeclaration.Register = true;
			this.rpSplitDeclaration.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpSplitMultivariableDeclaration_CheckAvailability);
			this.rpSplitDeclaration.SetUp += new DevExpress.Refactor.Core.SetUpRefactoringEventHandler(this.rpSplitDeclaration_SetUp);
			this.rpSplitDeclaration.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpSplitDeclaration_PreparePreview);
			this.rpSplitDeclaration.TearDown += new DevExpress.Refactor.Core.TearDownRefactoringEventHandler(this.rpSplitDeclaration_TearDown);
			this.rpSplitDeclaration.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpSplitDeclaration_Apply);
			// 
			// actSplitDeclaration
			// 
			this.actSplitDeclaration.Color = System.Drawing.Color.Red;
			this.actSplitDeclaration.Feature = null;
			this.actSplitDeclaration.OptionsPath = null;
			this.actSplitDeclaration.ResetDisplayCountOnStartup = false;
			this.actSplitDeclaration.Text = "$Split Declaration";
			((System.ComponentModel.ISupportInitialize)(this.rpSplitDeclaration)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actSplitDeclaration)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion

		#region GetAvailability
		/// <summary>
		/// Walks the flat list of variables and comments; the as-cast skips comments, and the
		/// result is true as soon as the caret lies inside any variable's name.
		/// </summary>
		private bool IsValidSelectionForVariables(RefactoringContext context, Variable variable) {
			if (context == null || variable == null)
				return false;
			ArrayList declarations = GetDeclarationsList(variable);
			if (declarations == null || declarations.Count == 0)
				return false;
			for (int i = 0; i < declarations.Count; i++) {
				Variable current = declarations[i] as Variable;
				if (current != null) {
					if (current.NameRange.Contains(context.Caret.SourcePoint))
						return true;
				}
			}
			return false;
		}

		private bool IsValidSelection(RefactoringContext context, Variable variable) {
			if (context == null || variable == null)
				return false;
			// Any existing selection makes the refactoring unavailable.
			if ((context.Selection.Exists))
				return false;
			// In Basic the type range is replaced by SourceRange.Empty, so only the visibility
			// range, the start word and the names are tested.
			SourceRange typeSourceRange = (CodeRush.Language.IsBasic ? SourceRange.Empty : variable.TypeRange);
			SourceRange visibleSourceRange = variable.VisibilityRange;
			SourcePoint caret = context.Caret.SourcePoint;
			if (typeSourceRange.Contains(caret) || visibleSourceRange.Contains(caret))
				return true;
			if (CodeRush.Source.GetStartWordRange(variable).Contains(caret))
				return true;
			return IsValidSelectionForVariables(context, variable);
		}

		/// <summary>
		/// Each check in turn can reject the context; all must pass for Available.
		/// </summary>
		private RefactoringAvailability GetAvailability(RefactoringContext context) {
			if (context == null)
				return RefactoringAvailability.NotAvailable;
			Variable variable = GetActiveVariable(context.Element);
			if (variable == null)
				return RefactoringAvailability.NotAvailable;
			if (!variable.IsInDeclarationList)
				return RefactoringAvailability.NotAvailable;
			// Variables that are detail nodes of a loop or of a using statement are excluded.
			if (variable.ParentLoop != null && variable.IsDetailNode)
				return RefactoringAvailability.NotAvailable;
			if (variable.Parent is UsingStatement && variable.IsDetailNode)
				return RefactoringAvailability.NotAvailable;
			if (!IsValidSelection(context, variable))
				return RefactoringAvailability.NotAvailable;
			return RefactoringAvailability.Available;
		}
		#endregion

		#region GetDeclarationRange
		/// <summary>
		/// Returns the first Comment found among the variable's nodes, then among its detail nodes,
		/// or null when neither holds one.
		/// </summary>
		private Comment GetVariableComment(Variable variable) {
			if (variable == null)
				return null;
			for (int i = 0; i < variable.NodeCount; i++) {
				if (variable.Nodes[i] is Comment)
					return variable.Nodes[i] as Comment;
			}
			for (int i = 0; i < variable.DetailNodeCount; i++) {
				if (variable.DetailNodes[i] is Comment)
					return variable.DetailNodes[i] as Comment;
			}
			return null;
		}

		private ArrayList GetDeclarationsListWithComments(Variable firstVariable) {
			ArrayList declarationsList = new ArrayList();
			if (firstVariable == null)
				return declarationsList;
			Variable currentVariable = firstVariable;
			do {
				declarationsList.Add(currentVariable);
				Comment comment = GetVariableComment(currentVariable);
				if (comment != null)
					declarationsList.Add(comment);
				currentVariable = currentVariable.NextVariable;
			} while (currentVariable != null);
			return declarationsList;
		}

		private ArrayList GetDeclarationsList(Variable variable) {
			ArrayList declarationsList = new ArrayList();
			if (variable == null)
				return declarationsList;
			Variable firstVariable = DeclarationsHelper.GetFirstVariableFromList(variable) as Variable;
			if (firstVariable == null)
				return declarationsList;
			return GetDeclarationsListWithComments(firstVariable);
		}

		/// <summary>
		/// The declarations list serves only as a non-empty check; the range itself runs from the
		/// first variable's start to the last variable's end.
		/// </summary>
		private SourceRange GetDeclarationRange(Variable variable) {
			if (variable == null)
				return SourceRange.Empty;
			ArrayList declarations = GetDeclarationsList(variable);
			if (declarations == null || declarations.Count == 0)
				return SourceRange.Empty;
			LanguageElement firstVariable = DeclarationsHelper.GetFirstVariableFromList(variable);
			LanguageElement lastVariable = DeclarationsHelper.GetLastVariableFromList(variable);
			if (firstVariable == null || lastVariable == null)
				return SourceRange.Empty;
			return new SourceRange(firstVariable.Range.Start, lastVariable.Range.End);
		}
		#endregion

		#region Processing Splitted Declarations
		private string AddVariableComment(string declaration, Comment comment) {
			if (comment == null)
				return declaration;
			// The generated declaration's line terminator is dropped first, so the comment follows
			// a tab on the same line.
			return CodeRush.StrUtil.RemoveLastLineTerminator(declaration) + "\t" + CodeRush.Language.GenerateElement(comment);
		}

		private string GenerateNewDeclaration(Variable declaration, Comment comment, MemberVisibility visibility) {
			if (declaration == null)
				return string.Empty;
			// Only InitializedValue declarations carry an initializer; others get null.
			Expression initializer = (declaration is InitializedValue ? (declaration as InitializedValue).Expression : null);
			Variable newDeclaration = null;
			if (declaration is InitializedVariable)
				newDeclaration = _ElementBuilder.BuildInitializedVariable(declaration.MemberTypeReference, declaration.Name, initializer);
			else if (declaration is Const) {
				newDeclaration = new Const(declaration.MemberType, declaration.Name, initializer);
				(newDeclaration as Member).MemberTypeReference = declaration.MemberTypeReference;
			}
			else
				newDeclaration = _ElementBuilder.BuildVariable(declaration.MemberTypeReference, declaration.Name);
			// A field with explicit visibility keeps that visibility; otherwise the new element is
			// parented to the enclosing method or property accessor of the original.
			if (declaration.IsField && visibility != MemberVisibility.Default)
				(newDeclaration as AccessSpecifiedElement).Visibility = visibility;
			else
				newDeclaration.SetParent(declaration.GetParentMethodOrPropertyAccessor());
			(newDeclaration as AccessSpecifiedElement).AccessSpecifiers = (declaration as AccessSpecifiedElement).AccessSpecifiers;
			string generatedDelclaration = CodeRush.Language.GenerateElement(newDeclaration);
			return AddVariableComment(generatedDelclaration, comment);
		}

		/// <summary>
		/// Reads the item right after index in the flat list; if that item is a Variable the
		/// as-cast yields null. For [a, comment, b], index 0 gives the comment and index 2 gives
		/// null because 3 is past the end.
		/// </summary>
		private Comment GetVariableComment(ArrayList declarations, int index) {
			if (declarations == null)
				return null;
			if (index + 1 < declarations.Count)
				return declarations[index + 1] as Comment;
			else
				return null;
		}

		/// <summary>
		/// In a Basic single-line If the declarations are joined on one line with " : ", for
		/// example "Dim a As Integer : Dim b As Integer"; elsewhere each goes on its own line. The
		/// final terminator is removed, so the text fits the range it replaces.
		/// </summary>
		private string GetSplittedDeclarationsList(ArrayList declarations, bool insideSingleLineIf, MemberVisibility visibility) {
			string splittedDeclarations = string.Empty;
			if (declarations == null || declarations.Count == 0)
				return splittedDeclarations;
			int count = declarations.Count;
			for(int i = 0; i < count; i++) {
				Variable currentDeclaration = declarations[i] as Variable;
				if (currentDeclaration != null) {
					Comment currentDeclarationComment = GetVariableComment(declarations, i);
					string generatedCurrentDeclaration = GenerateNewDeclaration(currentDeclaration, currentDeclarationComment, visibility);
					if (insideSingleLineIf) {
						generatedCurrentDeclaration = CodeRush.StrUtil.RemoveLastLineTerminator(generatedCurrentDeclaration);
						string sProceed = (i == 0 ? string.Empty : " : ");
						splittedDeclarations += sProceed + generatedCurrentDeclaration;
					}
					else {
						splittedDeclarations += generatedCurrentDeclaration;
						// No terminator is added after the last declaration.
						if (i < count - 1)
							splittedDeclarations = CodeRush.StrUtil.AddLineTerminatorIfNecessery(splittedDeclarations);
					}
				}
			}
			return CodeRush.StrUtil.RemoveLastLineTerminator(splittedDeclarations);
		}

		private string GetSplittedDeclarations(Variable variable) {
			string splittedDeclarations = string.Empty;
			if (variable == null)
				return splittedDeclarations;
			MemberVisibility visibility = variable.Visibility;
			// Default visibility is passed as MemberVisibility.Default, so GenerateNewDeclaration
			// copies no visibility onto the new declaration.
			if (variable.IsDefaultVisibility)
				visibility = MemberVisibility.Default;
			// True only in Basic when the parent If begins on the same line as the variable.
			bool insideSingleLineIf = CodeRush.Language.IsBasic && variable.Parent is If && (variable.Parent as If).StartLine == variable.StartLine;
			ArrayList declarations = this.GetDeclarationsList(variable);
			if (declarations == null || declarations.Count == 0)
				return splittedDeclarations;
			return this.GetSplittedDeclarationsList(declarations, insideSingleLineIf, visibility);
		}

		private void ReplaceDeclarations(TextDocument document, Variable variable, string declarations) {
			// An empty text leaves the document unchanged.
			if (document == null || variable == null || declarations == string.Empty)
				return;
			SourceRange declarationRange = GetDeclarationRange(variable);
			if (declarationRange == SourceRange.Empty)
				return;
			// SetText returns the range of the inserted text, and only that range is formatted.
			SourceRange resultRange = document.SetText(declarationRange, declarations);
			document.Format(resultRange);
		}

		/// <summary>
		/// Clears the state shared between Apply and ShowActionHint.
		/// </summary>
		private void InitializeFields() {
			_ElementBuilder = null;
			_DeclarationStart = SourcePoint.Empty;
		}

		private void ShowActionHint() {
			if (_DeclarationStart == SourcePoint.Empty)
				return;
			int line = _DeclarationStart.Line;
			int offset = _DeclarationStart.Offset;
			CodeRush.Caret.MoveTo(line, offset);
		}
		#endregion

		#region Event Handlers
		private void rpSplitMultivariableDeclaration_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
			// Discards any state left over from an earlier run before checking availability.
			InitializeFields();
			RefactoringContext context = new RefactoringContext(ea);
			ea.Availability = GetAvailability(context);
		}

		private void rpSplitDeclaration_Apply(object sender, ApplyRefactoringEventArgs ea) {
			Variable variable = GetActiveVariable(ea.Element);
			if (variable == null)
				return;
			// The builder and the start point are stored before generation, because
			// GenerateNewDeclaration reads the builder and the start must be taken before the text
			// changes.
			_ElementBuilder = CodeRush.Language.GetActiveElementBuilder();
			_DeclarationStart = variable.Range.Start;
			string declarations = GetSplittedDeclarations(variable);
			ReplaceDeclarations(ea.TextDocument, variable, declarations);
			ShowActionHint();
		}

		private void rpSplitDeclaration_SetUp(object sender, SetUpRefactoringEventArgs ea) {
			InitializeFields();
		}

		private void rpSplitDeclaration_TearDown(object sender, TearDownRefactoringEventArgs ea) {
			InitializeFields();
		}

		/// <summary>
		/// Draws an arrow at the end of each variable name; comment entries are skipped by the
		/// as-cast.
		/// </summary>
		private void AddPreviewArrows(PrepareContentPreviewEventArgs ea, ArrayList declarationsList) {
			for (int i = 0; i < declarationsList.Count; i++) {
				Variable d = declarationsList[i] as Variable;
				if (d != null)
					ea.AddArrow90(d.NameRange.End, RefactorColors.ArrowFill, RefactorColors.ArrowOutline);
			}
		}

		private void AddPreviewItems(PrepareContentPreviewEventArgs ea, ArrayList declarationsList) {
			if (declarationsList == null || declarationsList.Count == 0)
				return;
			for (int i = 0; i < declarationsList.Count; i++) {
				Variable d = declarationsList[i] as Variable;
				if (d != null)
					ea.AddBrushStrokeHighlighter(d.NameRange, RefactorColors.MoveCode);
			}
		}

		/// <summary>
		/// For a null variable GetDeclarationsList returns an empty list, so no preview is drawn.
		/// </summary>
		private void rpSplitDeclaration_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
			Variable variable = GetActiveVariable(ea.Element);
			ArrayList declarationsList = GetDeclarationsList(variable);
			if (declarationsList == null || declarationsList.Count == 0)
				return;
			AddPreviewArrows(ea, declarationsList);
			AddPreviewItems(ea, declarationsList);
		}
		#endregion
	}
}
