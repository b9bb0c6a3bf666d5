/*
 * Decides whether the promote-to-parameter refactoring can be offered at the caret. IsAvailable is
 * the entry point: it gets the active element and its promote type from Utils.GetActiveElement and
 * rejects unsuitable enclosing methods. It then dispatches through CanUsePromoteType to one of
 * three CanPromoteToParameter overloads, for a field reference, a local declaration or a primitive
 * literal. Last, it asks the cascade replacement manager about dependency conflicts and may search
 * referenced assemblies. The helpers in the Common region test initializer expressions, declaring
 * parents and writes to a field, and no state is kept between calls.
 */
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using System.Collections;
using DevExpress.CodeRush.Core.Replacement;
namespace Refactor_PromoteToParameter {
	public partial class AvailabilityHelper {
		#region Common
		/// <summary>
		/// Returns true as soon as any item resolves to a local variable declaration. Items that
		/// are not LanguageElements, or that have no variable declaration, are skipped, and a null
		/// or empty list gives false.
		/// </summary>
		private static bool HasLocalDeclarations(IList references) {
			if (references == null || references.Count == 0)
				return false;
			for (int i = 0; i < references.Count; i++) {
				LanguageElement element = references[i] as LanguageElement;
				if (element != null) {
					IVariableDeclarationStatement declaration = element.GetDeclaration() as IVariableDeclarationStatement;
					if (declaration != null && declaration.IsLocal)
						return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Refuses initializers that cannot stand alone as an argument: stackalloc arrays, C++
		/// array initializers, await expressions, expressions depending on locals, and anything
		/// using generic type arguments. A null variable gives false.
		/// </summary>
		private static bool IsValidExpression(InitializedValue variable) {
			if (variable == null)
				return false;
			Expression expr = variable.Expression;
			ArrayCreateExpression arrCreateExpr = expr as ArrayCreateExpression;
			if (arrCreateExpr != null && arrCreateExpr.IsStackAlloc)
				return false;
			ArrayInitializerExpression arrInitExpression = expr as ArrayInitializerExpression;
			if (arrInitExpression != null && CodeRush.Language.IsCPlusPlus)
				return false;
			if (expr is AwaitExpression)
				return false;
			// Method calls and plain references are gathered separately. If either resolves to a
			// local declaration, the initializer depends on method-local state and is refused.
			if (HasLocalDeclarations(CodeRush.Refactoring.FindAllLanguageElements(expr, LanguageElementType.MethodCallExpression)))
				return false;
			if (HasLocalDeclarations(NearestElementDetection.GetExpressionReferences(expr)))
				return false;
			// For example, `new List<int>()` contains a generic type reference with one type
			// argument, so a variable initialized with it is refused.
			LanguageElementCollection creationExpressions = CodeRush.Refactoring.FindAllLanguageElements(expr, LanguageElementType.TypeReferenceExpression);
			if (creationExpressions != null) {
				foreach (TypeReferenceExpression typeExpr in creationExpressions) {
					if (typeExpr.IsTypeArgument || (typeExpr.IsGeneric && typeExpr.TypeArguments.Count > 0))
						return false;
				}
			}
			return true;
		}
		/// <summary>
		/// A variable that is not among its parent's detail nodes passes. One that is, under a
		/// using, foreach, for, catch or fixed statement, is declared by that statement's header
		/// and is refused. A variable with no parent is also refused.
		/// </summary>
		private static bool IsValidVariableParent(Variable variable) {
			LanguageElement parent = variable.Parent;
			if (parent == null)
				return false;
			if (!parent.HasInDetails(variable))
				return true;
			if (parent is UsingStatement)
				return false;
			if (parent is ForEach)
				return false;
			if (parent is For)
				return false;
			if (parent is Catch)
				return false;
			if (parent is Fixed)
				return false;
			return true;
		}
		/// <summary>
		/// True only when the reference lies within the left side of its nearest enclosing
		/// assignment. For example, `field = 1` gives true, while `x = field + 1` gives false.
		/// </summary>
		private static bool IsInsideAssignmentLeftSide(LanguageElement reference) {
			if (reference == null)
				return false;
			Assignment assignment = reference.GetParent(LanguageElementType.Assignment) as Assignment;
			if (assignment == null)
				return false;
			Expression leftSide = assignment.LeftSide;
			if (leftSide != null)
				return leftSide.Range.Contains(reference.Range);
			return false;
		}
		/// <summary>
		/// Only the immediate parent is checked, so the reference must be the direct operand of an
		/// out or ref argument.
		/// </summary>
		private static bool IsRefArgumentDirectionExpr(LanguageElement reference) {
			if (reference == null)
				return false;
			ArgumentDirectionExpression argument = reference.Parent as ArgumentDirectionExpression;
			if (argument == null)
				return false;
			return argument.Direction == ArgumentDirection.Out || argument.Direction == ArgumentDirection.Ref;
		}
		/// <summary>
		/// Elements without arguments yield an empty collection rather than null, so callers can
		/// iterate the result directly.
		/// </summary>
		private static ExpressionCollection GetMethodCallArguments(LanguageElement methodCall) {
			if (methodCall is IHasArguments)
				return ((IHasArguments)methodCall).Arguments;
			return new ExpressionCollection();
		}
		/// <summary>
		/// Scans every reference to the declaration within the method. A write through assignment,
		/// an out or ref argument, or IsByRefArgument makes this true, and the field-reference
		/// check then refuses the refactoring.
		/// </summary>
		private static bool AreAssignmentsToFieldExist(Method scope, Variable declaration) {
			if (scope == null || declaration == null)
				return false;
			IElementCollection references = declaration.FindAllReferences(scope);
			if (references == null)
				return false;
			foreach (LanguageElement le in references.ToLanguageElementCollection()) {
				if (IsInsideAssignmentLeftSide(le))
					return true;
				if (IsRefArgumentDirectionExpr(le))
					return true;
				if (IsByRefArgument(le))
					return true;
			}
			return false;
		}
		#endregion
		#region Availability
		/// <summary>
		/// Handles the field-reference case. It refuses an existing selection, the VS wrapper and
		/// optional-parameter modes, a caret outside the reference, and any qualifier other than
		/// `this`. For example, `this.count` passes but `other.count` fails. The target must be a
		/// field or Const that the method never writes.
		/// </summary>
		static bool CanPromoteToParameter(ElementReferenceExpression reference, Method scope, SourcePoint caretPos, bool selectionExists, RefactoringType refactoringType) { 
			if (reference == null || scope == null || selectionExists)
				return false;
			if (refactoringType == RefactoringType.VSWrapper)
				return false;
			if (refactoringType == RefactoringType.OptionalParam)
				return false;
			if (!reference.Range.Contains(caretPos))
				return false;
			if (reference != null) {
				Expression qualifier = reference.Qualifier;
				if (qualifier != null && !(qualifier is ThisReferenceExpression))
					return false;
			}
			IElement declarationElement = reference.GetDeclaration();
			Variable variable = null;
			if (declarationElement != null)
				variable = declarationElement.ToLanguageElement() as Variable;
			if (variable == null)
				return false;
			if (!variable.IsField && !(variable is DevExpress.CodeRush.StructuralParser.Const))
				return false;
			if (AreAssignmentsToFieldExist(scope, variable))
				return false;
			return true;
		}
		/// <summary>
		/// Handles the literal case. Boolean and null literals, and literals nested in a method
		/// call or reference expression, are refused. With a selection, it must equal the literal's
		/// name range exactly.
		/// </summary>
		static bool CanPromoteToParameter(PrimitiveExpression active, bool selectionExists, SourceRange selectionRange, RefactoringType refactoringType) {
			if (active == null)
				return false;
			if (refactoringType == RefactoringType.VSWrapper)
				return false;
			if (active.IsBooleanLiteral)
				return false;
			if (active.PrimitiveType == PrimitiveType.Null)
				return false;
			if (active.GetParent(LanguageElementType.MethodCall) != null)
				return false;
			if (active.GetParent(LanguageElementType.ReferenceExpression) != null)
				return false;
			if (selectionExists && selectionRange == active.NameRange)
				return true;
			if (!selectionExists)
				return true;
			return false;
		}
		/// <summary>
		/// Handles the local-declaration case. Any selection must match the name range exactly, and
		/// the caret must be inside the name or at the declaration's start.
		/// </summary>
		static bool CanPromoteToParameter(Variable variable, Method scope, SourcePoint caretPos, TextViewSelection selection, RefactoringType refactoringType, PromoteToParameterType promoteType) {
			if (variable == null || scope == null)
				return false;
			if (selection.Exists && variable.NameRange != selection.LogicalRange)
				return false;
			if (!variable.NameRange.Contains(caretPos) && !(variable.Range.Start == caretPos))
				return false;
			InitializedValue initValue = variable as InitializedValue;
			if (refactoringType == RefactoringType.VSWrapper && initValue != null)
				return false;
			if (initValue != null && !IsValidExpression(initValue))
				return false;
			if (!IsValidVariableParent(variable))
				return false;
			// The check refuses a variable whose type ranks below the containing type in
			// MemberVisibility, unless that type is dynamic. Types that FindType cannot resolve
			// pass.
			string typeInfo = variable.GetTypeName();
			ITypeElement variableType = CodeRush.Source.FindType(typeInfo);
			TypeDeclaration parentClasInterface = scope.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
			if (variableType != null && parentClasInterface != null && variableType.Visibility < parentClasInterface.Visibility
				&& !(variableType is IDynamicTypeElement))
				return false;
			TypeReferenceExpression paramType = Utils.GetParamType(variable, promoteType);
			if (CodeRush.Source.ContainsAnonymousType(paramType))
				return false;
			// Optional-parameter mode needs an initializer that is a literal or a reference to a
			// const. For example, `int n = 5` passes, `int n = Max` passes only if Max is const,
			// and `new Foo()` is refused.
			if (refactoringType == RefactoringType.OptionalParam) {
				if (initValue == null)
					return false;
				Expression initExpression = initValue.Expression;
				if (!(initExpression is PrimitiveExpression)) {
					if (initExpression is ObjectCreationExpression)
						return false;
					IConstElement constExpression = initExpression.GetDeclaration(false) as IConstElement;
					if (constExpression != null && constExpression.IsConst) {
						return true;
					}
					return false;
				}
			}	
			return true;
		}
		static bool IsValidActiveParent(LanguageElement active) {
			if (active == null)
				return false;
			if (active.GetParent(LanguageElementType.UsingDirective) != null)
				return false;
			if (active.GetParent(LanguageElementType.AnonymousType) != null)
				return false;
			return true;
		}
		static LanguageElement GetActiveElementScope(LanguageElement active) {
			if (active == null)
				return null;
			return active.GetParentMethod();
		}
		/// <summary>
		/// Before the per-kind checks, it excludes Razor views, macro calls, elements inside using
		/// directives or anonymous types, and partial, operator-overload, iterator and
		/// InitializeComponent methods. A missing cascade manager also makes the refactoring
		/// unavailable.
		/// </summary>
		public static bool IsAvailable(CheckAvailabilityEventArgs ea, RefactoringType refactoringType) {
			if (CodeRush.Language.IsRazorView)
				return false;
			PromoteToParameterType promoteType;
			LanguageElement active = Utils.GetActiveElement(ea.Element, out promoteType);
			if (active == null)
				return false;
			if (ea.InMacroCall)
				return false;
			if (!IsValidActiveParent(active))
				return false;
			Method scope = GetActiveElementScope(active) as Method;
			if (scope == null || scope.IsPartial)
				return false;
			if (scope.HasCharacteristics(MethodCharacteristics.OperatorOverload | MethodCharacteristics.Iterator))
				return false;
			if (scope.IsInitializeComponent())
					return false;
			if (!CanUsePromoteType(ea, refactoringType, promoteType, active, scope))
				return false;
			CascadeReplacementManager manager = ea.GetCascadeManager();
			if (manager == null)
				return false;
			
			bool checkReferencedAssemblies;
			
			// If the conflict check could not run, because the method is private or the declaring
			// type or member is unknown, the flag stays true. In that case a search for uses in
			// referenced assemblies decides instead.
			if (DefArgExpressionHasDependencyConflicts(manager, active, promoteType, scope, out checkReferencedAssemblies))
				return false;
			if (checkReferencedAssemblies && new CascadeMemberSearcher().InReferencedAssembly(scope, SearcherHelper.GetSearchScope(scope, false)))
					return false;
			// A literal sitting directly under a case label is refused even after all other checks
			// pass.
			if (active is PrimitiveExpression && active.Parent is Case)
				return false;
			return true;
		}
		/// <summary>
		/// Maps the promote type to its overload. The overload receives the active element cast
		/// with `as`, so an element of the wrong kind arrives as null and yields false. Any other
		/// promote type also gives false.
		/// </summary>
		static bool CanUsePromoteType(CheckAvailabilityEventArgs ea, RefactoringType refactoringType, PromoteToParameterType promoteType, LanguageElement active, Method method) {
			switch (promoteType) {
				case PromoteToParameterType.FieldReference:
					if (CanPromoteToParameter(active as ElementReferenceExpression, method, ea.Caret, ea.SelectionExists, refactoringType))
						return true;
					break;
				case PromoteToParameterType.LocalDeclaration:
					if (CanPromoteToParameter(active as Variable, method, ea.Caret, ea.Selection, refactoringType, promoteType))
						return true;
					break;
				case PromoteToParameterType.PrimitiveExpression:
					if (CanPromoteToParameter(active as PrimitiveExpression, ea.SelectionExists, ea.SelectionRange, refactoringType))
						return true;
					break;
			}
			return false;
		}
		/// <summary>
		/// The flag starts true and is cleared only once the parent type and member are resolved. A
		/// conflict exists exactly when CheckReferences reports failure.
		/// </summary>
		static bool DefArgExpressionHasDependencyConflicts(CascadeReplacementManager manager, LanguageElement active, PromoteToParameterType promoteType, Method method, out bool checkReferencedAssemblies) {
			checkReferencedAssemblies = true;
			if (manager == null || active == null || method == null)
				return false;
			if (method.Visibility == MemberVisibility.Private)
				return false;
			IMemberElement member;
			ITypeElement parentExprDeclType = GetParentTypeOfExprDeclaration(active, method, promoteType, out member);
			if (parentExprDeclType == null || member == null)
				return false;
			checkReferencedAssemblies = false;
			return !CheckReferences(manager, method, parentExprDeclType, member);
		}
		/// <summary>
		/// Packs the declaring type and member into an AnalizeInstruction and lets the manager
		/// evaluate it against the method. True means no conflict.
		/// </summary>
		static bool CheckReferences(CascadeReplacementManager manager, Method activeMethod, ITypeElement exprDeclarationParentType, IMemberElement declaration) {
			if (manager == null)
				return false;
			AnalizeInstruction instruct = new AnalizeInstruction(exprDeclarationParentType, declaration);
			return manager.ApplyAnalyzeInstruction(activeMethod, instruct);
		}
		/// <summary>
		/// Builds the expression that would become the argument: a new name-only reference for a
		/// field, nothing for a literal, and the initializer for an initialized variable or Const.
		/// </summary>
		static Expression GetActiveElementExpression(LanguageElement active, PromoteToParameterType promoteType) {
			if (active == null)
				return null;
			if (promoteType == PromoteToParameterType.FieldReference) {
				ElementReferenceExpression expressionInRefactoring = new ElementReferenceExpression(active.Name);
				return expressionInRefactoring;
			}
			if (promoteType == PromoteToParameterType.PrimitiveExpression)
				return null;
			LanguageElement declaration = Utils.GetDeclaration(active, promoteType);
			if (declaration is InitializedVariable)
				return ((InitializedVariable)declaration).Expression;
			if (declaration is Const)
				return ((Const)declaration).Expression;
			return null;
		}
		#endregion
	}
}
