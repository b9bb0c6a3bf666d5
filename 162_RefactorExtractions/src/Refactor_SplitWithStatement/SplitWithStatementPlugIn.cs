/*
 * Provides a refactoring that splits the With statement under the caret in two. The outer With
 * takes the first qualifier of the original expression and wraps an inner With, whose expression
 * has that qualifier replaced and which holds the original body text unchanged. A
 * RefactoringProvider raises three events: CheckAvailability runs GetAvailability, PreparePreview
 * highlights the qualifier that will move out, and Apply builds the new code through
 * SplitWithStatement and swaps it in with ReplaceActiveWith. The new statements are built as a
 * node tree, turned to text by the active language's generator, then inserted in place of the old
 * statement and formatted.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;

using DevExpress.Refactor.Diagnostics;

namespace Refactor_SplitWithStatement {
	public class SplitWithStatementPlugIn : StandardPlugIn {
		/// <summary>
		/// Refactoring provider created in InitializeComponent; its three events drive all the work
		/// below.
		/// </summary>
		RefactoringProvider rpSplitWithStatement;
		private IContainer components;

		// ZenmeRix-generated code...
		#region InitializePlugIn
		public SplitWithStatementPlugIn()
		{
			// InitializeComponent must run first because it creates rpSplitWithStatement, whose
			// texts LoadUserInterfaceText then replaces with the UI resource strings.
			InitializeComponent();
			LoadUserInterfaceText();
		}
		public void LoadUserInterfaceText() {
			rpSplitWithStatement.DisplayName       = DevExpress.Refactor.Core.UI.SplitWithStatement.Name;
			rpSplitWithStatement.Description       = DevExpress.Refactor.Core.UI.SplitWithStatement.Description;
			rpSplitWithStatement.ActionHintText    = DevExpress.Refactor.Core.UI.SplitWithStatement.ActionHintText;
		}
		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for ZenmeRix Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
			rpSplitWithStatement = new DevExpress.Refactor.Core.RefactoringProvider(components);
			((System.ComponentModel.ISupportInitialize)(rpSplitWithStatement)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpSplitWithStatement
			// 
			this.rpSplitWithStatement.ActionHintText = "$Split With Statement";
			this.rpSplitWithStatement.AutoActivate = true;
			this.rpSplitWithStatement.AutoUndo = true;
			this.rpSplitWithStatement.Description = "$Splits active With statement.";
			this.rpSplitWithStatement.ProviderName = "Split With Statement";
			this.rpSplitWithStatement.Register = true;
			this.rpSplitWithStatement.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpSplitWithStatement_CheckAvailability);
			this.rpSplitWithStatement.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpSplitWithStatement_PreparePreview);
			this.rpSplitWithStatement.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpSplitWithStatement_Apply);
			((System.ComponentModel.ISupportInitialize)(rpSplitWithStatement)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

		#region Availability
		/// <summary>
		/// Fails when the selection object is null or when any text is selected. Otherwise it
		/// passes only when the caret lies between the start of the With statement and the end of
		/// its expression, that is, on the statement's header rather than inside its body.
		/// </summary>
		private bool IsValidSelection(SourceRange activeWithRange, SourceRange expressionRange, TextViewSelection selection, SourcePoint caretPos) {
			if (selection == null)
				return false;
			if (selection.Exists)
				return false;
			SourceRange activeWithExpressionRange = new SourceRange(activeWithRange.Start, expressionRange.End);
			return (activeWithExpressionRange.Contains(caretPos));
		}
		/// <summary>
		/// Checks run in order: the caret must be in a With, its expression must not be an indexer,
		/// it must have a qualifier that GetNextQualifier accepts, and the caret must be on the
		/// header. For example, With a.b passes with qualifier a, while a With over a lone name
		/// fails at one of the two qualifier checks.
		/// </summary>
		private bool GetAvailability(CheckAvailabilityEventArgs ea) {
			With activeWith = GetActiveWith(ea.Element);
			if (activeWith == null)
				return false;
			Expression expression = activeWith.Expression;
			if (expression is IndexerExpression)
				return false;
			IHasQualifier expressionWithQualifier = expression as IHasQualifier;
			if (expressionWithQualifier == null)
				return false;
			if (GetNextQualifier(expressionWithQualifier) == null)
				return false;
			if (!IsValidSelection(activeWith.Range, activeWith.Expression.Range, ea.TextView.Selection, ea.Caret))
				return false;
			return true;
		}
		#endregion

		#region GetActiveWith
		/// <summary>
		/// Returns the element itself when it is a With, otherwise its nearest enclosing With, or
		/// null when there is none.
		/// </summary>
		private With GetActiveWith(LanguageElement element) {
			if (element == null)
				return null;

			if (element is With)
				return (With)element;

			return element.GetParent(LanguageElementType.With) as With;
		}
		#endregion

		#region GetActiveWithCode
		/// <summary>
		/// Copies the With's body text verbatim and appends a CRLF so the snippet ends on its own
		/// line inside the generated inner With. A missing document or With, or an empty body,
		/// yields an empty snippet.
		/// </summary>
		private SnippetCodeElement GetActiveWithCode(TextDocument document, With activeWith) {
			if ((document == null) || (activeWith == null))
				return new SnippetCodeElement(string.Empty);

			SourceRange codeRange = activeWith.BlockCodeRange;
			if (codeRange.IsEmpty)
				return new SnippetCodeElement(string.Empty);

			string activeCode = document.GetText(codeRange) + "\r\n";
			return new SnippetCodeElement(activeCode);
		}
		#endregion

		#region GetQualifier
		/// <summary>
		/// Finds the expression to move into the outer With. For a method call such as a.M(), the
		/// qualifier is the method reference M, so the search steps one level further, to a. Null
		/// is returned when nothing is left, when the qualifier is a MemberAccessExpression, or
		/// when it resolves to a namespace or type declaration.
		/// </summary>
		private Expression GetNextQualifier(IHasQualifier expression) {
			if (expression == null)
				return null;
			Expression qualifier = expression.Qualifier;
			if (qualifier == null)
				return null;
			if (qualifier is MethodReferenceExpression)
				qualifier = (qualifier as IHasQualifier).Qualifier;
			if (qualifier == null)
				return null;
			if (qualifier is MemberAccessExpression)
				return null;
			IElement qualifierReferance = qualifier.GetDeclaration();
			if ((qualifierReferance is INamespaceElement) || (qualifierReferance is ITypeElement))
				return null;
			return qualifier;
		}
		#endregion

		#region GetNewWithStatement
		/// <summary>
		/// Wraps the inner With as the only child of a new With whose expression is the moved
		/// qualifier; a null input yields null.
		/// </summary>
		private With GetNewWithStatement(With subWith, Expression qualifier) {
			if (subWith == null || qualifier == null)
				return null;
			With newWith = new With {
				Expression = qualifier
			};
			newWith.AddNode(subWith);
			return newWith;
		}
		#endregion

		#region SplitWithStatement
		/// <summary>
		/// Works on a clone so the parsed tree of the open document is not altered. The qualifier
		/// that GetNextQualifier picks is replaced by an empty MemberAccessExpression. For a method
		/// call it sits on the method reference, one level down, matching the extra step in
		/// GetNextQualifier; for a.b it is a itself.
		/// </summary>
		private Expression GetSubWithExpression(With activeWith) {
			if (activeWith == null || activeWith.Expression == null)
				return null;

			Expression expression = (Expression) activeWith.Expression.Clone();
			if (expression is MethodCallExpression) {
				((IHasQualifier)(expression as IHasQualifier).Qualifier).Qualifier = new MemberAccessExpression();
			}
			else {
				(expression as IHasQualifier).Qualifier = new MemberAccessExpression();
			}
			return expression;
		}
		private With GetSubWithStatement(TextDocument document, With activeWith, IHasQualifier expression) {
			if (document == null || activeWith == null || expression == null)
				return null;
			With subWith = new With {
				Expression = GetSubWithExpression(activeWith)
			};
			SnippetCodeElement withCode = GetActiveWithCode(document, activeWith);
			subWith.AddNode(withCode);
			return subWith;
		}
		/// <summary>
		/// Builds an outer With holding an inner With holding the old body, then generates source
		/// text for the whole tree. The last line terminator is removed so the inserted text ends
		/// without a trailing line break.
		/// </summary>
		private string SplitWithStatement(TextDocument document, With activeWith) {
			if ((document == null) || (activeWith == null))
				return string.Empty;

			IHasQualifier expression = (IHasQualifier)activeWith.Expression;
			Expression newQualifier = GetNextQualifier(expression);
			With subWith = GetSubWithStatement(document, activeWith, expression);
			With newWith = GetNewWithStatement(subWith, newQualifier);
			string newWithStatement = DevExpress.CodeRush.Core.CodeRush.Language.GenerateElement(newWith);
			return DevExpress.CodeRush.Core.CodeRush.StrUtil.RemoveLastLineTerminator(newWithStatement);
		}
		private void ReplaceActiveWith(TextDocument document, SourceRange activeWithRange, string newWithStatement) {
			if ((document == null) || CodeRush.StrUtil.IsNullOrEmpty(newWithStatement))
				return;
			// The start point is cloned before the deletion so the insertion spot is held as its
			// own value, not through the range being deleted.
			SourcePoint withStartPoint = activeWithRange.Start.Clone();
			document.DeleteText(activeWithRange);
			SourceRange insertRange = document.InsertText(withStartPoint, newWithStatement);
			// Formatting re-indents the generated text, and the caret then moves to the start of
			// the formatted result.
			SourceRange formatedRange = document.Format(insertRange);
			CodeRush.Caret.MoveTo(formatedRange.Start);
		}
		private void ApplyRefactoring(TextDocument document, With activeWith) {
			if (document == null) {
				Log.SendErrorWithStackTrace("Active document is null.");
				return;
			}
			if (activeWith == null) {
				Log.SendErrorWithStackTrace("Active With statement is null.");
				return;
			}
			// The new text is built before the old range is deleted because SplitWithStatement
			// reads the body from the document.
			string newWithStatement = SplitWithStatement(document, activeWith);
			ReplaceActiveWith(document, activeWith.Range, newWithStatement);
		}
		#endregion

		#region Event Handlers
		private void rpSplitWithStatement_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
			ea.Available = GetAvailability(ea);
		}

		private void rpSplitWithStatement_Apply(object sender, ApplyRefactoringEventArgs ea) {
			With activeWith = GetActiveWith(ea.Element);
			ApplyRefactoring(ea.TextDocument, activeWith);
		}

		private void rpSplitWithStatement_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
			With activeWith = GetActiveWith(ea.Element);
			// Marks the qualifier that will move to the outer With, pointing an arrow at its end
			// and highlighting its range.
			SourceRange qualifierRange = GetNextQualifier(activeWith.Expression as IHasQualifier).Range;
			ea.AddArrow90(qualifierRange.End);
			ea.AddBrushStrokeHighlighter(qualifierRange);
		}
		#endregion
	}
}
