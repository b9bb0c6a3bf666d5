/*
 * Moves each local declaration statement so that it sits just before the statement that holds its
 * first reference, inside the innermost element that contains all its references. ProcessLocals
 * walks the variables of the cache and, for each variable that is not a detail declaration, calls
 * MoveDeclarationNearReference. That method first finds the common ancestor of the parents of
 * every reference. It then climbs from the first reference to that ancestor's direct child and
 * adjusts that child with CorrectNearStatement. Finally it removes the declaration and inserts it
 * at the child's index.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization {
	public class MoveDeclarationNearReferenceNormalizationRule : LocalsNormalizationRule {
		public MoveDeclarationNearReferenceNormalizationRule()
			: base() {
		}

		/// <summary>
		/// Pairs every element reference inside the expression with the variable it first resolves
		/// to. References that do not resolve to a variable are left out.
		/// </summary>
		List<System.Tuple<IElement, IBaseVariable>> GetUsedVariablesForExpressionTuple(IExpression assignmentExpr) {
			var usedVariablesList = new List<System.Tuple<IElement, IBaseVariable>>();
			IEnumerable<IElement> children = ElementCollector.Collect(assignmentExpr, new ElementTypeFilter(typeof(IExpression)));
			foreach(IExpression expr in children) {
				IElementReferenceExpression reference = expr as IElementReferenceExpression;
				if(reference != null) {
					IBaseVariable variable = Normalizer.GetFirstDeclaration(reference) as IBaseVariable;
					if(variable != null) {
						var variableWithReference = new Tuple<IElement, IBaseVariable>(expr, variable);
						usedVariablesList.Add(variableWithReference);
					}
				}
			}
			return usedVariablesList;
		}

		List<IBaseVariable> GetUsedVariablesForExpression(IExpression assignmentExpr) {
			List<Tuple<IElement, IBaseVariable>> tupleList = GetUsedVariablesForExpressionTuple(assignmentExpr);
			List<IBaseVariable> usedVariablesList = new List<IBaseVariable>();
			foreach (var tuple in tupleList)
            {
				usedVariablesList.Add(tuple.Item2);
			}
			return usedVariablesList;
		}

		/// <summary>
		/// The assignment may move only if every variable read in the expression has a logical
		/// range that ends no later than the start of this variable's range.
		/// </summary>
		bool CanMoveAssignment(IBaseVariable variable, IExpression assignmentExpr) {
			List<IBaseVariable> usedVariables = GetUsedVariablesForExpression(assignmentExpr);
			SourceRange range = NormalizationUtils.GetLogicalRange(variable);
			foreach(IBaseVariable usedVariable in usedVariables) {
				if(NormalizationUtils.GetLogicalRange(usedVariable).End > range.Start)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Adjusts the insertion point so the declaration does not land between linked blocks. An
		/// else steps back to its preceding sibling. A case inside a switch is replaced by the
		/// switch itself, and the parent moves up one level. Catch and finally blocks step back
		/// until a block of another type is reached.
		/// </summary>
		IElement CorrectNearStatement(IElement nearStatement, ref IElement nearStatementParent) {
			if(nearStatement == null || nearStatementParent == null)
				return nearStatement;
			if(nearStatement.ElementType == LanguageElementType.Else)
				nearStatement = nearStatement.PreviousSibling;
			else if(nearStatement.ElementType == LanguageElementType.Case
				&& nearStatementParent.ElementType == LanguageElementType.Switch) {
				nearStatement = nearStatementParent;
				nearStatementParent = nearStatementParent.Parent;
				return nearStatement;
			}
			else {
				while(nearStatement.ElementType == LanguageElementType.Catch
					|| nearStatement.ElementType == LanguageElementType.Finally)
					nearStatement = nearStatement.PreviousSibling;
			}
			return nearStatement;
		}

		/// <summary>
		/// Uses the cache's references when a cache is given, and otherwise asks the Normalizer to
		/// search the scope. A null reference stops the move altogether.
		/// </summary>
		void MoveDeclarationNearReference(VariablesCache cache, IElement scope, IBaseVariable variable) {
			if(variable == null)
				return;
			IVariableDeclarationStatement declaration = variable as IVariableDeclarationStatement;
			if(declaration == null)
				return;
			if(declaration.Parent == null)
				return;
			IEnumerable<IElement> references;
			if(cache != null) {
				references = cache.GetReferences(declaration);
			} else
				references = Normalizer.GetReferences(scope, declaration);
			if(references == null)
				return;
			IElement parent = null;
			// After the loop, parent is the deepest ancestor shared by all reference parents. For
			// each later reference, parent climbs until it is found on that reference's parent
			// chain. If references sit in two statements of one block, parent ends as that block.
			foreach(IElement reference in references) {
				if(reference == null)
					return;
				if(parent == null) {
					parent = reference.Parent;
					continue;
				}
				while(parent != null) {
					IElement currentParent = reference.Parent;
					for(; currentParent != null; currentParent = currentParent.Parent) {
						if(currentParent == parent)
							break;
					}
					if(currentParent != null)
						break;
					parent = parent.Parent;
				}
			}
			if(parent == null)
				return;
			IElement firstReference = Normalizer.GetFirstReference(scope, variable);
			if(firstReference == null)
				return;
			// Climbs from the first reference to the ancestor whose parent is the common parent.
			// The declaration will be inserted before that ancestor.
			IElement nearStatement = firstReference;
			IElement nearStatementParent = nearStatement.Parent;
			while(nearStatementParent != null) {
				if(nearStatementParent == parent)
					break;
				nearStatement = nearStatementParent;
				nearStatementParent = nearStatement.Parent;
			}
			if(nearStatementParent == null)
				return;
			IElementCollection parentCollection = nearStatementParent.CodeChildren;
			// When that ancestor is not one of the parent's code children, the insertion point
			// moves up one level.
			if(parentCollection == null || !parentCollection.Contains(nearStatement)) {
				nearStatement = nearStatementParent;
				nearStatementParent = nearStatement.Parent;
				if(nearStatementParent == null)
					return;
			}
			nearStatement = CorrectNearStatement(nearStatement, ref nearStatementParent);
			NormalizationUtils.RemoveChildElement(declaration);
			parentCollection = nearStatementParent.CodeChildren;
			if(parentCollection == null || !parentCollection.Contains(nearStatement))
				return;
			IElementModifier modifier = nearStatementParent as IElementModifier;
			int neededIndex = parentCollection.IndexOf(nearStatement);
			if(modifier == null || neededIndex < 0)
				return;
			// Inserting at the near statement's index places the declaration immediately before
			// it. The index is read after the declaration has been removed, so the old position of
			// the declaration does not shift it.
			modifier.InsertChild(neededIndex, declaration);
		}

		/// <summary>
		/// Variables are taken from the cache passed in and moved one at a time, in list order.
		/// </summary>
		protected override void ProcessLocals(IElement element, VariablesCache cache) {
			List<IBaseVariable> variables = NormalizationUtils.ConvertToList<IBaseVariable>(cache);
			if(variables == null || variables.Count == 0)
				return;
			for(int i = 0; i < variables.Count; i++) {
				IBaseVariable variable = variables[i];
				if(NormalizationUtils.IsDetailDeclaration(variable))
					continue;
				MoveDeclarationNearReference(cache, element, variable);
			}
		}
	}
}
