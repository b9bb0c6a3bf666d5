/*
 * Moves each local declaration to just before the statement where it is first used. ProcessLocals
 * sorts the cache by usage, copies it, and walks the variables from last to first, skipping detail
 * declarations and variables without references. GetNearestNodeForInsertion finds the common
 * parent of all referencing statements. It picks that parent's child leading to the first usage,
 * or a loop when placement inside is refused, and widens the result to a complete construct such
 * as a whole switch or if/else chain. CorrectTargetNodeIfNeeded adjusts the target before
 * MoveStatementBefore moves the declaration.
 */
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization {
	#region SortLocalsNormalizationRule
	public class SortLocalsNormalizationRule : LocalsNormalizationRule {
		#region IsAssignmentForVariable
		/// <summary>
		/// The name comparison is case-insensitive only when ParserServices reports the language as
		/// case-insensitive. There "Count = 1" matches a variable named count; in C# it does not.
		/// </summary>
		bool IsAssignmentForVariable(IElement node, IBaseVariable variable) {
			IAssignmentStatement assignment = node as IAssignmentStatement;
			if (assignment == null)
				return false;
			IExpression left = assignment.LeftSide;
			if (left == null)
				return false;
			bool isCaseSensitiveLanguage = ParserServices.IsCaseSensitiveLanguage(left);
			return string.Compare(left.Name, variable.Name, !isCaseSensitiveLanguage) == 0;
		}
		#endregion
		#region CorrectTargetNodeIfNeeded
		/// <summary>
		/// Prevents a declaration from landing between another variable's declaration and its
		/// assignment. In "int a; a = 5;" with target "a = 5" while moving b, the target steps back
		/// to "int a", so b goes before both. The walk stops when the previous sibling is not a
		/// variable or the target assigns the variable being moved.
		/// </summary>
		IElement CorrectTargetNodeIfNeeded(IBaseVariable variable, IElement targetNode) {
			IElement prev = targetNode.PreviousSibling;
			if (prev == null)
				return targetNode;
			IBaseVariable variableBefore = prev as IBaseVariable;
			if (variableBefore == null)
				return targetNode;
			if (IsAssignmentForVariable(targetNode, variable))
				return targetNode;
			// Stepping onto the earlier declaration and recursing repeats the check for a chain
			// such as "int c; int a; a = 5;".
			if (IsAssignmentForVariable(targetNode, variableBefore)) {
				targetNode = variableBefore;
				return CorrectTargetNodeIfNeeded(variable, targetNode);
			}
			return targetNode;
		}
		#endregion
		#region IsLastExpression
		/// <summary>
		/// True only for an expression whose parent is neither an expression nor a statement, that
		/// is, the topmost expression not owned by a statement.
		/// </summary>
		bool IsLastExpression(IElement element) {
			if (element == null)
				return false;
			if (!(element is IExpression))
				return false;
			if (element.Parent is IExpression)
				return false;
			// There are cases when there are many statements with the same parent - a block statement, for example, and single line if statement.
			if (element.Parent is IStatement)
				return false;
			return true;
		}
		#endregion
		#region GetParentStatement
		/// <summary>
		/// Returns the element itself when it is such a topmost expression. Otherwise it returns
		/// the nearest ancestor that is a statement or a topmost expression, or null when no
		/// ancestor qualifies.
		/// </summary>
		IElement GetParentStatement(IElement element) {
			if (element == null)
				return null;
			if (IsLastExpression(element)) {
				return element;
			}
			IElement parent = element.Parent;
			while (parent != null) {
				if (parent is IStatement) {
					return parent;
				}
				if (IsLastExpression(parent)) {
					return parent;
				}
				parent = parent.Parent;
			}
			return null;
		}
		#endregion
		#region CompletesPrevious
		/// <summary>
		/// These constructs cannot stand alone; they continue the if or try statement before them.
		/// </summary>
		private bool CompletesPrevious(IElement element) {
			return
			element is IElseStatement ||
				element is IElseIfStatement ||
				element is ICatchStatement ||
				element is IFinallyStatement;
		}
		#endregion
		#region GetCommonParent
		/// <summary>
		/// References without a parent statement are skipped. A single remaining statement yields
		/// its parent, so the declaration joins that statement's container; several statements go
		/// to NormalizationUtils.GetCommonParent.
		/// </summary>
		private IElement GetCommonParent(IEnumerable<IElement> references) {
			List<IElement> statements = new List<IElement>();
			foreach (IElement reference in references) {
				IElement ps = GetParentStatement(reference);
				if (ps != null)
					statements.Add(ps);
			}
			IElement result = null;
			// With zero statements the general helper receives an empty list.
			if (statements.Count == 1)
				result = statements[0].Parent;
			else
				result = NormalizationUtils.GetCommonParent(statements);
			return result;
		}
		#endregion
		#region CanPlaceDeclarationInsideOfElement
		/// <summary>
		/// Returns false for a null element or an empty name, and true when
		/// GetParentLoopAfterDeclaration finds no loop for this element and variable.
		/// </summary>
		bool CanPlaceDeclarationInsideOfElement(IElement element, IBaseVariable variable, string declarationName) {
			if (element == null || string.IsNullOrEmpty(declarationName))
				return false;
			IElement beforeVar = GetParentLoopAfterDeclaration(element, variable);
			if (beforeVar == null)
				return true;
			ISourceTreeResolver resolver = Normalizer.RequestResolver();
			AssignmentAnalysisResult result = AssignmentAnalysisResult.CanNotBeDetermined;
			switch (result) {
				case AssignmentAnalysisResult.AssignedOnly:
				case AssignmentAnalysisResult.AssignedBeforeReferenced:
				case AssignmentAnalysisResult.FirstUseIsAssignment:
					return true;
			}
			return false;
		}
		#endregion
		#region GetCompleteElement
		/// <summary>
		/// A case statement maps to its enclosing switch. An else, else-if, catch or finally walks
		/// back over previous siblings to the if or try that opens the chain, so a target "else"
		/// becomes its "if". The result is null if no such sibling remains.
		/// </summary>
		IElement GetCompleteElement(IElement element) {
			if (element == null)
				return null;
			ICaseStatement cs = element as ICaseStatement;
			if (cs != null)
				return cs.Parent;
			// Several completing parts in a row are all stepped over: else-if, else-if, else leads
			// back to the first if.
			while (element != null && CompletesPrevious(element)) {
				element = element.PreviousSibling;
			}
			return element;
		}
		#endregion
		#region GetNearestNodeForInsertion
		/// <summary>
		/// Returns null when there is no common parent or no first usage. Suppose the common parent
		/// is the method body and the first use sits inside an if in that body. The result climbs
		/// from the use's statement to that if, is widened by GetCompleteElement, and is lifted to
		/// the owning declaration when it lands on a detail declaration.
		/// </summary>
		IElement GetNearestNodeForInsertion(IBaseVariable variable, IEnumerable<IElement> references, VariablesCache cache) {
			IElement parent = GetCommonParent(references);
			if (parent == null)
				return null;
			IElement firstUsage = cache.GetFirstUsageByTree(variable);
			if (firstUsage == null)
				return null;
			IElement result = null;
			if (CanPlaceDeclarationInsideOfElement(parent, variable, firstUsage.Name)) {
				result = GetParentStatement(firstUsage);
				// When the first use's statement is itself the common parent, no climb happens. If
				// the climb runs past the root, the result is null and no move follows.
				if (result != parent) {
					while (result != null && result.Parent != parent) {
						result = result.Parent;
					}
				}
			}
			else
				result = GetParentLoopAfterDeclaration(parent, variable);
			// Ensures the declaration is never inserted between an if and its else, between a try
			// and its catch, or among the cases of a switch.
			result = GetCompleteElement(result);
			IBaseVariable resultAsVariable = result as IBaseVariable;
			// A detail declaration, such as the second name in a multi-variable declaration,
			// cannot take a statement before it, so its parent declaration is the target.
			if (resultAsVariable != null && NormalizationUtils.IsDetailDeclaration(resultAsVariable))
				result = resultAsVariable.Parent;
			return result;
		}
		#endregion
		#region MoveVariableToFirstUsage
		/// <summary>
		/// Nothing moves when any argument is null or no insertion point is found.
		/// </summary>
		private void MoveVariableToFirstUsage(IElement element, IBaseVariable variable, IEnumerable<IElement> references, VariablesCache cache) {
			if (element == null || variable == null || references == null)
				return;
			IElement targetNode = GetNearestNodeForInsertion(variable, references, cache);
			if (targetNode == null)
				return;
			targetNode = CorrectTargetNodeIfNeeded(variable, targetNode);
			NormalizationUtils.MoveStatementBefore(variable, targetNode);
		}
		#endregion
		protected override void ProcessLocals(IElement element, VariablesCache cache) {
			VariablesCache variablesCache = cache;
			if (variablesCache == null)
				return;
			// The sort must precede the copy, since the loop order comes from the sorted cache.
			variablesCache.SortByUsage();
			List<IBaseVariable> variables = NormalizationUtils.ConvertToList<IBaseVariable>(variablesCache);
			int count = variables.Count;
			// Variables are taken from the end of the usage-sorted list toward its start.
			for (int i = count - 1; i >= 0; i--) {
				IBaseVariable variable = variables[i];
				// Detail declarations are not moved on their own; they stay with their parent
				// declaration.
				if (!NormalizationUtils.IsDetailDeclaration(variable)) {
					IEnumerable<IElement> references = variablesCache.GetReferences(variable);
					List<IElement> referencesAsList = NormalizationUtils.ConvertToList<IElement>(references);
					if (referencesAsList != null && referencesAsList.Count > 0)
						MoveVariableToFirstUsage(element, variable, referencesAsList, cache);
				}
			}
		}
	}
	#endregion
}
