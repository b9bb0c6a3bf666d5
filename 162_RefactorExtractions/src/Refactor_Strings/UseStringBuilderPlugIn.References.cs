using System.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;

namespace Refactor_Strings
{
	// The plug-in's own members that its callers use.
	public partial class UseStringBuilderPlugIn
	{
		/// <summary>
		/// The assignment (statement or expression) whose assigned variable is the reference, or null where the
		/// reference is not written by one.
		/// </summary>
		private LanguageElement GetAssigningParent(LanguageElement reference)
		{
			LanguageElement parent = reference == null ? null : reference.Parent;
			if (!(parent is Assignment) && !(parent is AssignmentExpression))
				return null;
			Expression leftSide = GetAssignmentLeftSide(parent);
			return leftSide == reference ? parent : null;
		}

		/// <summary>
		/// The assignment to the variable whose right side holds the reference (as "s" in s = s + x), or null.
		/// </summary>
		private LanguageElement GetAssignmentReadingReference(LanguageElement reference)
		{
			for (LanguageElement parent = reference == null ? null : reference.Parent; parent != null; parent = parent.Parent)
			{
				if (!(parent is Assignment) && !(parent is AssignmentExpression))
					continue;
				Expression leftSide = GetAssignmentLeftSide(parent);
				Expression expression = GetAssignmentExpression(parent);
				if (leftSide != null && leftSide.Name == reference.Name && expression != null && expression.Range.Contains(reference.Range))
					return parent;
			}
			return null;
		}

		/// <summary>
		/// True where the reference is the variable an assignment writes and that assignment gives it a new
		/// value (a plain "=" whose right side is not a concatenation with the variable). isInitialization tells
		/// whether the reference is written by an assignment at all, so that "s += x" after an empty initial
		/// value counts as the builder's start too.
		/// </summary>
		private bool IsAssignmentInitialization(LanguageElement reference, out bool isInitialization)
		{
			LanguageElement assignment = GetAssigningParent(reference);
			isInitialization = assignment != null;
			if (assignment == null)
				return false;
			return IsExpressionInitialization(assignment, reference.Name);
		}

		/// <summary>
		/// True where the reference is passed by reference (ref or out, or to a Basic ByRef parameter), so the
		/// call may write the string, which a builder can't stand for.
		/// </summary>
		private bool IsReferencedReference(LanguageElement reference)
		{
			if (reference == null)
				return false;
			ArgumentDirectionExpression argument = reference.Parent as ArgumentDirectionExpression;
			if (argument != null && (argument.Direction == ArgumentDirection.Ref || argument.Direction == ArgumentDirection.Out))
				return true;
			return reference.Parent is IHasArguments && IsByRefArgument(reference, reference.Parent);
		}

		/// <summary>
		/// Replaces the references inside the selection, last first so that the ranges of earlier ones stay
		/// valid: an assignment to the variable becomes a call of the builder (a new builder, Append or Insert),
		/// a reference the assignment reads goes with it, and any other reference reads the builder's text.
		/// </summary>
		private void ReplaceReferences(TextDocument document, Variable declaration, ArrayList references, string builderName)
		{
			if (document == null || declaration == null || references == null || builderName == null)
				return;

			ArrayList replacedAssignments = new ArrayList();
			for (int i = references.Count - 1; i >= 0; i--)
			{
				LanguageElement reference = references[i] as LanguageElement;
				if (reference == null)
					continue;

				LanguageElement assignment = GetAssigningParent(reference);
				if (assignment != null)
				{
					if (replacedAssignments.Contains(assignment))
						continue;
					// The first reference starts from the declaration's empty value: a plain assignment appends to it.
					_EmptyInitializationAndFirstReference = i == 0 && IsEmptyExpressionInitialization(declaration);
					ReplaceAssignmentWithBuilderCall(document, declaration, replacedAssignments, assignment, reference.Name, builderName);
					_EmptyInitializationAndFirstReference = false;
				}
				else if (GetAssignmentReadingReference(reference) == null)
					ReplaceReferenceWithToStringCall(document, reference, builderName);
			}
		}

		/// <summary>
		/// The preview's ranges: the references in the selection that become builder calls (highlighted), the
		/// declaration the builder's replaces (struck through), and where declarations go in (insert symbols).
		/// </summary>
		private void GetPreviewRanges(Variable declaration, TextViewSelection selection)
		{
			if (declaration == null || selection == null)
				return;

			ArrayList references = GetAllReferences(declaration);
			_UseCodeRanges = new ArrayList();
			foreach (LanguageElement reference in GetReferencesInsideSelection(references, selection))
				_UseCodeRanges.Add(reference.Range);

			_RemoveCodeRanges = new ArrayList();
			_RemoveCodeRanges.Add(declaration.Range);

			_InsertCodePoints = new ArrayList();
			_InsertCodePoints.Add(declaration.Range.Start);
			ArrayList outsideReferences = GetReferencesOutsideSelection(references, selection);
			if (outsideReferences.Count > 0 && !NeedToInlineDeclaration(outsideReferences))
			{
				LanguageElement target = NearestElementDetection.GetTargetElement(declaration, outsideReferences);
				if (target != null)
					_InsertCodePoints.Add(target.Range.Start);
			}
		}
	}
}
