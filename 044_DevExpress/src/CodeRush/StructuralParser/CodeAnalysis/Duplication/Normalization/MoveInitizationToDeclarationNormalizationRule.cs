/*
 * Folds a local's first assignment into its declaration, turning int x; x = a + 1; into int x = a
 * + 1;. This applies to each non-detail local that has no initializer. The first reference in
 * scope must be the left side of an assignment statement that shares the declaration's parent.
 * Every variable the assigned expression reads must also be declared before this one. A new
 * InitializedVariable is then built from a cloned expression and the old type; the cache, the
 * context mapping and the tree are updated, and the assignment is removed.
 */
using System;
using System.Collections.Generic;

using CR_Tuple = System.Tuple<DevExpress.CodeRush.StructuralParser.IElement, DevExpress.CodeRush.StructuralParser.IBaseVariable>;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization {

	public class MoveInitizationToDeclarationNormalizationRule : LocalsNormalizationRule {

		public MoveInitizationToDeclarationNormalizationRule() : base() {
		}

		/// <summary>
		/// Pairs each reference in the expression with its declaration; references the cache cannot
		/// resolve are left out.
		/// </summary>
		private List<CR_Tuple> GetUsedVariablesForExpressionTuple(VariablesCache cache, IExpression assignmentExpr) {
			var result = new List<CR_Tuple>();
			var elements = ElementCollector.Collect(assignmentExpr, new ElementTypeFilter(typeof(IExpression)));
			foreach (IElement element in elements) {
				var reference = element as IElementReferenceExpression;
				if (reference != null) {
					var declaration = cache.GetDeclaration(reference);
					if (declaration != null) {
						var refTuple = new Tuple<IElement, IBaseVariable>(element, declaration);
						result.Add(refTuple);
					}
				}
			}
			return result;
		}

		private List<IBaseVariable> GetUsedVariablesForExpression(VariablesCache cache, IExpression assignmentExpr) {
			var resultTuples = GetUsedVariablesForExpressionTuple(cache, assignmentExpr);
			var result = new List<IBaseVariable>();
			foreach (var tuple in resultTuples) {
				result.Add(tuple.Item2);
			}
			return result;
		}

		/// <summary>
		/// Refuses the move when any variable read by the expression ends after this declaration
		/// starts. In int x; int a = 2; x = a; the variable a is declared later, so moving it into
		/// x's initializer would read it before its declaration.
		/// </summary>
		private bool CanMoveAssignment(VariablesCache cache, IBaseVariable variable, IExpression assignmentExpr) {
			var usedVariables = GetUsedVariablesForExpression(cache, assignmentExpr);
			var elementRange = NormalizationUtils.GetLogicalRange(variable);
			foreach (IBaseVariable current in usedVariables) {
				var variableRange = NormalizationUtils.GetLogicalRange(current);
				SourcePoint currentEnd = variableRange.End;
				if (currentEnd > elementRange.Start) {
					return false;
				}
			}
			return true;
		}

		private void MoveInitializationToDeclaration(VariablesCache cache, IElement scope, IBaseVariable variable) {
			if (variable == null) {
				return;
			}
			var declaration = variable as IVariableDeclarationStatement;
			if (declaration == null || declaration.Expression != null) {
				return;
			}
			IElement firstReference = Normalizer.GetFirstReference(scope, variable);
			if (firstReference == null) {
				return;
			}
			IAssignmentStatement initializationAssignment = GetInitializationAssignment(firstReference);
			if (initializationAssignment == null) {
				return;
			}
			// The assignment must sit in the same block as the declaration; an assignment nested
			// in an if or a loop is left in place.
			if (initializationAssignment.Parent != variable.Parent) {
				return;
			}
			IExpression assignmentExpr = initializationAssignment.Expression;
			if (assignmentExpr == null) {
				return;
			}
			if (!CanMoveAssignment(cache, variable, assignmentExpr)) {
				return;
			}
			IElement newAssignmentExpr = Normalizer.CloneElement(assignmentExpr);
			if (newAssignmentExpr == null) {
				return;
			}
			Expression newAssignmentLanguageElement = NormalizationUtils.ConvertToLanguageElement(newAssignmentExpr) as Expression;
			// The type name comes from Type when set, otherwise from the Variable's MemberType
			// string when it has no member type reference, and is empty in any other case.
			string type = string.Empty;
			if (declaration.Type == null) {
				var declarationVar = declaration as Variable;
				if (declarationVar != null && declarationVar.MemberTypeReference == null) {
					type = declarationVar.MemberType;
				}
			}
			else {
				type = declaration.Type.Name;
			}
			var newDeclaration = new InitializedVariable(type, variable.Name, newAssignmentLanguageElement);
			newDeclaration.IsImplicit = declaration.IsImplicit;
			NormalizationUtils.SetRanges(newDeclaration, variable);
			if (declaration.Type != null) {
				IElement declarationType = Normalizer.CloneElement(declaration.Type);
				if (declarationType != null) {
					var languageElementType = NormalizationUtils.ConvertToLanguageElement(declarationType) as TypeReferenceExpression;
					if (languageElementType != null) {
						newDeclaration.SetMemberTypeReference(languageElementType);
					}
				}
			}
			if (newAssignmentLanguageElement != null) {
				newDeclaration.AddDetailNode(newAssignmentLanguageElement);
			}
			IElement resultElement = NormalizationUtils.ReduceToCommonType(variable, newDeclaration);
			IVariableDeclarationStatement resultVariableDeclaration = resultElement as IVariableDeclarationStatement;
			// The assignment's left side is dropped from the cache first, because that statement
			// is removed below; then the expression references and the declaration are redirected
			// to the new declaration.
			cache.RemoveReferences(initializationAssignment.LeftSide);
			cache.ReplaceReferences(initializationAssignment.Expression, resultVariableDeclaration.Expression);
			cache.ReplaceDeclaration(variable, resultVariableDeclaration);
			if (Normalizer.Context != null) {
				Normalizer.Context.ReplaceInlinedExpression(initializationAssignment.Expression, resultVariableDeclaration.Expression);
				NormalizationElementMapping map = Normalizer.Context.GetVariableMapping();
				if (map != null) {
					map.ReplaceNormalization(variable, resultVariableDeclaration);
				}
			}
			// The declaration is swapped in before the original assignment statement is removed.
			NormalizationUtils.ReplaceChildElement(variable, resultElement);
			NormalizationUtils.RemoveChildElement(initializationAssignment);
		}

		protected override void ProcessLocals(IElement element, VariablesCache cache) {
			var cacheList = NormalizationUtils.ConvertToList(cache);
			foreach (IBaseVariable current in cacheList) {
				if (NormalizationUtils.IsDetailDeclaration(current)) {
					continue;
				}
				MoveInitializationToDeclaration(cache, element, current);
			}
		}

	}

}
