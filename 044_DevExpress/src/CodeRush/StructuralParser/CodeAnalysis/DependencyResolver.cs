/*
 * DependencyResolver walks either the references made inside a member (GetReferencedMembers) or
 * the references to it (GetDependentMembers). It keeps only declarations from the member's own
 * type or its source, non-interface base types, and records each touched parent namespace in a
 * list. It follows newly found members recursively and stops once more than INT_MaxElementsCount
 * elements are gathered. Scope resolution results sit in a static dictionary shared by all callers
 * until ClearCache runs. RedundantParensCheck decides, through IsAvailable, whether the
 * parentheses of a parenthesized expression can be dropped without changing how its contents bind.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis
{
	#region DependencyResolver
	public class DependencyResolver
	{
		#region Constants
		/// <summary>
		/// Collecting stops once the result holds more than 500 elements; because the test is
		/// '&gt;', a result can end with 501.
		/// </summary>
		const int INT_MaxElementsCount = 500;
		#endregion

		#region Fields
		/// <summary>
		/// Keyed by the scope element alone, so a later call returns the first result stored for
		/// that element, whatever filter range it passes, until ClearCache empties it.
		/// </summary>
		static Dictionary<IElement, ScopeResolveResult> _ScopeResolvingCache = new Dictionary<IElement, ScopeResolveResult>();
		#endregion

		#region Static Routines
		#region AddNamespaceDependency
		static void AddNamespaceDependency(List<string> namespaces, IElement declaration)
		{
			// Null inputs are ignored so callers can pass any reference or declaration; the list
			// only grows and holds each namespace once.
			if (namespaces == null || declaration == null)
				return;

			INamespaceElement parent = declaration.ParentNamespace;
			if (parent == null)
				return;

			string fullParentNamespace = parent.FullName;

			if (ParserServices.LanguageService.IsNativeCPlusPlus && (fullParentNamespace == "System"))
				return; 					// C++ CodeRush does not find "System" namespace. Avoid include generation for it.

			if (!namespaces.Contains(fullParentNamespace))
				namespaces.Add(fullParentNamespace);
		}
		#endregion
		#region GetBaseTypes
		static IElementCollection GetBaseTypes(IMemberElement activeMember)
		{
			// An empty collection, never null, comes back when the member has no parent type or no
			// base types resolve.
			IElementCollection result = new IElementCollection();

			ITypeElement parent = activeMember.ParentType;
			if (parent == null)
				return result;

			ITypeElement[] baseTypes = ParserServices.SourceTreeResolver.ResolveAllBaseTypes(parent);
			if (baseTypes == null)
				return result;

			foreach (ITypeElement baseType in baseTypes)
			{
				// Compiled base types and interfaces are dropped, so for class B : A, IDisposable
				// with A in source, the collection is just A.
				if (baseType.InReferencedAssembly || baseType is IInterfaceElement)
					continue;

				result.Add(baseType);
			}
			return result;
		}
		#endregion
		#region IsInsideBaseTypes
		static bool IsInsideBaseTypes(IElementCollection baseTypes, ITypeElement activeType, IElement declaration)
		{
			if ((baseTypes == null) || (activeType == null) || (declaration == null))
				return false;

			ITypeElement declarationParent = declaration.ParentType;
			if (declarationParent == null)
				return false;

			// Types are compared by full name rather than by reference, so separate element
			// instances for the same type still match (a symbol's name holds a Visual Basic project's root namespace).
			if (declarationParent.FullName == activeType.FullName || declarationParent.FullName == activeType.RootNamespaceFullName)
				return true;

			// Otherwise the declaration must belong to one of the source base types gathered by
			// GetBaseTypes.
			foreach (ITypeElement type in baseTypes)
			{
				if (type.FullName == declarationParent.FullName)
					return true;
			}
			return false;
		}
		#endregion
		#region IsLocalDeclaration
		static bool IsLocalDeclaration(IElement targetElement, IElement declaration)
		{
			if (targetElement == null || declaration == null)
				return false;

			// A declaration is local when it is a descendant of the target or its name starts
			// inside the target's first range.
			if (declaration.IsParentedBy(targetElement))
				return true;

			return targetElement.FirstRange.Contains(declaration.FirstNameRange.Start);
		}
		#endregion
		#region ResolveDependentMembers
		static void ResolveDependentMembers(IElementCollection result, IElementCollection baseTypes, IElement element, List<string> namespaces)
		{
			// For each qualifying use of element, the enclosing member is added and then expanded
			// with the members it references.
			ITypeElement activeType = element.ParentType;
			if (baseTypes == null || activeType == null)
				return;

			IElementCollection references = element.FindAllReferences();
			if (references == null)
				return;

			foreach (IElement reference in references)
			{
				// The namespace is recorded before any filter, so the namespace list can name
				// namespaces whose members never reach the result.
				AddNamespaceDependency(namespaces, reference);

				if (reference.InReferencedAssembly)
					continue;

				// Uses outside the active type and its source base types are skipped, as are uses
				// inside element itself, such as a recursive call.
				if (!IsInsideBaseTypes(baseTypes, activeType, reference))
					continue;

				if (IsLocalDeclaration(element, reference))
					continue;

				IMemberElement parentMember = reference.ParentMember;
				if (parentMember == null)
					continue;

				// This check before each add keeps members that use each other from recursing
				// forever.
				if (result.Contains(parentMember))
					continue;

				result.Add(parentMember);
				// Recursion always passes recursive=true here, so each dependent member pulls in
				// its whole reference chain, bounded by INT_MaxElementsCount.
				ResolveReferencedMembers(result, baseTypes, parentMember, namespaces, true);

				if (result.Count > INT_MaxElementsCount)
					return;
			}
		}
		#endregion
		#region ResolveReferencedMembers
		static void ResolveReferencedMembers(IElementCollection result, IElementCollection baseTypes, IElement element, List<string> namespaces, bool recursive)
		{
			ITypeElement activeType = element.ParentType;
			if (baseTypes == null || activeType == null)
				return;

			// References are limited to the active type's first range, but a cached scope result
			// is returned without applying this range.
			SourceRange filterRange = activeType.FirstRange.ToSourceRange();
			ScopeResolveResult resolveResult = ResolveScope(element, filterRange);
			
			foreach (ResolvedReference resolvedReference in resolveResult.References)
			{
				IElement declaration = resolvedReference.Declaration;
				IElement reference = resolvedReference.Reference;
				if (declaration == null || reference == null)
					continue;

				if (result.Count > INT_MaxElementsCount)
					return;

				// Namespaces are recorded for every resolved declaration before filtering,
				// including ones from referenced assemblies.
				AddNamespaceDependency(namespaces, declaration);

				if (declaration.InReferencedAssembly)
					continue;

				// Type declarations skip the base-type test, so any source type used in the member
				// is kept; fields, methods and other members must belong to the active type or a
				// source base type.
				if (!(declaration is ITypeElement))
					if (!IsInsideBaseTypes(baseTypes, activeType, declaration))
						continue;

				if (IsLocalDeclaration(element, declaration))
					continue;

				// Each declaration enters the result once, which also ends mutual recursion.
				if (result.Contains(declaration))
					continue;

				ILocalDeclaration localDeclaration = declaration as ILocalDeclaration;
				if (localDeclaration != null)
					if (localDeclaration.IsImplicit)
						continue;

				result.Add(declaration);

				// Only newly added declarations are expanded, so each one's references are
				// resolved at most once per call.
				if (recursive && NeedRecursiveForReference(declaration, reference))
				{
					ResolveReferencedMembers(result, baseTypes, declaration, namespaces, recursive);
				}
			}
		}
		#endregion
		#region NeedRecursiveForReference
		// excludes method references that are only passed as call arguments
		static bool NeedRecursiveForReference(IElement declaration, IElement reference)
		{
			if ((declaration == null) || (reference == null))
				return false;

			// Declarations that are not methods always recurse, and a method reference whose
			// parent is not a call statement or call expression never does.
			if (declaration is IMethodElement)
			{
				if (!(reference.Parent is IMethodCallStatement || reference.Parent is IMethodCallExpression))
					return false;

				// When the reference is itself one of the call's arguments, as with Handler in
				// Run(Handler), it is a value rather than the invoked method, so its body is not
				// followed.
				IWithArguments iwa = reference.Parent as IWithArguments;
				if ((iwa != null) && (iwa.Args != null) && (reference is IExpression))
				if (iwa.Args.IndexOf(reference as IExpression) >= 0)
					return false;
			}
			return true;
		}
		#endregion
		#region GetReferencedMembers
		public static IElementCollection GetReferencedMembers(IMemberElement member, out List<string> namespaces)
		{
			// The public form always recurses; the internal overload lets callers take only direct
			// references.
			return GetReferencedMembers(member, out namespaces, true);
		}
		internal static IElementCollection GetReferencedMembers(IMemberElement member, out List<string> namespaces, bool recursive)
		{
			// namespaces is assigned first so the out value is a new list even on an early return.
			namespaces = new List<string>();
			IElementCollection result = new IElementCollection();

			if (member == null)
				return result;

			IElementCollection baseTypes = GetBaseTypes(member);
			if (baseTypes == null)
				return result;

			ResolveReferencedMembers(result, baseTypes, member, namespaces, recursive);
			return result;
		}
		#endregion
		#region GetDependentMembers
		public static IElementCollection GetDependentMembers(IMemberElement member, out List<string> namespaces)
		{
			namespaces = new List<string>();
			IElementCollection result = new IElementCollection();

			if (member == null)
				return result;
			IElementCollection baseTypes = GetBaseTypes(member);
			if (baseTypes == null)
				return result;
			ResolveDependentMembers(result, baseTypes, member, namespaces);
			return result;
		}
		#endregion
		#region ResolveScope
		public static ScopeResolveResult ResolveScope(IElement element)
		{
			// An empty range means no reference filter is applied.
			return ResolveScope(element, SourceRange.Empty);
		}
		public static ScopeResolveResult ResolveScope(IElement element, SourceRange filterRange)
		{
			ScopeResolveResult result;
			if (_ScopeResolvingCache.TryGetValue(element, out result))
				return result;

			ReferenceFilter filter = filterRange.IsEmpty ? null : new ReferenceFilter(filterRange);
			ScopeReferencesResolver resolver = new ScopeReferencesResolver(filter);

			result = resolver.Resolve(element);
			AddResolveScopeResult(element, result);
			return result;
		}
		#endregion
		#region AddResolveScopeResult
		public static void AddResolveScopeResult(IElement scope, ScopeResolveResult result)
		{
			// Adds only when absent, so the first result stored for a scope is kept; callers can
			// seed the cache this way.
			if (!_ScopeResolvingCache.ContainsKey(scope))
				_ScopeResolvingCache.Add(scope, result);
		}
		#endregion
		#region ClearCache
		public static void ClearCache()
		{
			_ScopeResolvingCache.Clear();
		}
		#endregion
		#endregion
	}
	#endregion

	#region RedundantParensCheck
	public class RedundantParensCheck
	{
		#region HasLessPriority
		// Returns true if second operation binds tighter than first, so parens can be removed
		// Result:
		// LEFT <first> (<second> RIGHT) -> LEFT <first> <second> RIGHT
		private bool HasLessPriority(BinaryOperatorType first, BinaryOperatorType second)
		{
			// Trace: first Add with second Mul, as in a + (b * c), returns true; first Mul with
			// second Add, as in a * (b + c), falls to default and returns false.
			switch (first)
			{
				case BinaryOperatorType.Add:
				case BinaryOperatorType.Sub:
					{
						if (second == BinaryOperatorType.Mul)
							return true;
						if (second == BinaryOperatorType.Div)
							return true;
						if (second == BinaryOperatorType.Mod)
							return true;
						return false;
					}
				case BinaryOperatorType.BitAnd:
				case BinaryOperatorType.BitOr:
				case BinaryOperatorType.BitXor:
				case BinaryOperatorType.ShiftLeft:
				case BinaryOperatorType.ShiftRight:
				// For these operators the arithmetic operators count as tighter, so a & (b + c)
				// may become a & b + c.
				case BinaryOperatorType.Concat:
					{
						if (second == BinaryOperatorType.Add)
							return true;
						if (second == BinaryOperatorType.Sub)
							return true;
						if (second == BinaryOperatorType.Mul)
							return true;
						if (second == BinaryOperatorType.Div)
							return true;
						if (second == BinaryOperatorType.Mod)
							return true;
						return false;
					}
				default:
					break;
			}
			return false;
		}
		#endregion
		#region CanRemoveParensFromBinaryOperatorInsideCall
		private bool CanRemoveParensFromBinaryOperatorInsideCall(BinaryOperatorExpression binaryOp)
		{
			if (binaryOp == null)
				return false;

			// binaryOp.Parent is the parenthesized expression and its parent is where the
			// parentheses sit; a whole argument, as in f((a + b)), can lose them.
			LanguageElement parent = binaryOp.Parent;
			if (parent == null)
				return false;

			LanguageElement parentParent = parent.Parent;

			MethodCall methodCall = parentParent as MethodCall;
			if (methodCall != null)
			{
				if (methodCall.Arguments != null)
					return methodCall.Arguments.Contains(parent);

				return false;
			}

			MethodCallExpression methodCallExpr = parentParent as MethodCallExpression;
			if (methodCallExpr != null)
			{
				if (methodCallExpr.Arguments != null)
					return methodCallExpr.Arguments.Contains(parent);

				return false;
			}

			// Inside any other expression the binary rules decide; with no grandparent, or one
			// that is not an expression, the parentheses can go.
			if (parentParent is Expression)
				return false;
			return true;
		}
		#endregion
		#region IsSub
		private bool IsSub(BinaryOperatorType op)
		{
			return op == BinaryOperatorType.Sub;
		}
		#endregion
		#region IsAdd
		private bool IsAdd(BinaryOperatorType op)
		{
			return op == BinaryOperatorType.Add;
		}
		#endregion
		#region IsSubOrAdd
		private bool IsSubOrAdd(BinaryOperatorType op)
		{
			return IsSub(op) || IsAdd(op);
		}
		#endregion
		#region IsSubAddCompatible
		private bool CheckSubAddOperations(BinaryOperatorType op, BinaryOperatorType parensOp)
		{
			// True only for an Add parent around Add or Sub, as in a + (b - c) to a + b - c; a Sub
			// parent never qualifies, since 5 - (3 + 1) = 1 but 5 - 3 + 1 = 3.
			if (!IsSubOrAdd(op) || !IsSubOrAdd(parensOp))
				return false;

			if (IsSub(op))
				return false;

			if (IsAdd(op))
				return IsSubOrAdd(parensOp);

			return false;
		}
		#endregion
		#region CanRemoveParensFromBinaryOperatorInsideBinary
		private bool CanRemoveParensFromBinaryOperatorInsideBinary(BinaryOperatorExpression binaryOp)
		{
			if (binaryOp == null)
				return false;

			LanguageElement parent = binaryOp.Parent;
			if (parent == null)
				return false;

			LanguageElement parentParent = parent.Parent;
			BinaryOperatorExpression parentBinaryOp = parentParent as BinaryOperatorExpression;
			if (parentBinaryOp == null)
			{
				// Not nested in a binary operator: an enclosing expression keeps the parentheses,
				// and anything else lets them go.
				if (parentParent is Expression)
					return false;
				return true;
			}

			if (!(parentBinaryOp.LeftSide == parent || parentBinaryOp.RightSide == parent))
				return false; // Should never happen

			BinaryOperatorType newParentOpType = parentBinaryOp.BinaryOperator;
			BinaryOperatorType parensBinaryOpType = binaryOp.BinaryOperator;

			// The same operator on both sides is associative only for some operators, for example
			// a-(b-c) differs from a-b-c; as a right operand only those operators qualify.
			if (newParentOpType == parensBinaryOpType)
			{
				// Repeated division or subtraction keeps the parentheses on either side, since 8 /
				// (4 / 2) = 4 but 8 / 4 / 2 = 1.
				if (parensBinaryOpType == BinaryOperatorType.Div)
					return false;

				if (parensBinaryOpType == BinaryOperatorType.Sub)
					return false;

				if (parentBinaryOp.RightSide == parent)
					return parensBinaryOpType == BinaryOperatorType.Add || parensBinaryOpType == BinaryOperatorType.Mul
						|| parensBinaryOpType == BinaryOperatorType.BitAnd || parensBinaryOpType == BinaryOperatorType.BitOr
						|| parensBinaryOpType == BinaryOperatorType.BitXor || parensBinaryOpType == BinaryOperatorType.Concat
						|| parensBinaryOpType == BinaryOperatorType.LogicalAnd || parensBinaryOpType == BinaryOperatorType.LogicalOr;

				// Any other repeated operator on the left, such as (a % b) % c, already groups
				// left to right, so the parentheses can go.
				return true;
			}

			if (CheckSubAddOperations(newParentOpType, parensBinaryOpType))
				return true;

			// Other pairs that SourceModelUtils counts as compatible lose their parentheses only
			// as the left operand.
			if (SourceModelUtils.IsCompatibleBinaryOperator(newParentOpType, parensBinaryOpType))
				return (parentBinaryOp.LeftSide == parent);

			// Last, the parentheses go when the inner operator binds tighter, by HasLessPriority;
			// every other pair keeps them.
			if (HasLessPriority(newParentOpType, parensBinaryOpType))
				return true;

			return false;
		}
		#endregion
		#region CanRemoveParensFromBinaryOperator
		private bool CanRemoveParensFromBinaryOperator(BinaryOperatorExpression binaryOp)
		{
			if (binaryOp == null)
				return false;

			// A whole call argument is accepted first; otherwise the rules for nesting inside a
			// binary operator decide.
			if (CanRemoveParensFromBinaryOperatorInsideCall(binaryOp))
				return true;

			return CanRemoveParensFromBinaryOperatorInsideBinary(binaryOp);
		}
		#endregion
		#region CanRemoveParensFromUnaryOperator
		private bool CanRemoveParensFromUnaryOperator(UnaryOperatorExpression unaryOp)
		{
			if (unaryOp == null)
				return false;

			// A parenthesized unary operation that is the base of a reference, as in (-x).Foo or
			// (!x).Foo, must keep its parens unless it is a detail node.
			if (unaryOp.Parent != null)
			{
				LanguageElement unaryParent = unaryOp.Parent;

				IReferenceExpression parenthesizedParent = unaryParent.Parent as IReferenceExpression;
				if (parenthesizedParent != null)
				{
					if (!unaryParent.IsDetailNode)
						return false;
				}
			}
			return true;
		}
		#endregion

		#region IsAvailable
		public bool IsAvailable(LanguageElement element)
		{
			if (element == null)
				return false;

			Expression expression = element as Expression;
			if (expression == null)
				return false;

			ParenthesizedExpression parenthesizedExpression = expression as ParenthesizedExpression;
			if (parenthesizedExpression == null)
				return false;

			// The inner expression's kind picks the rule. Clean element references, method calls
			// and nested parentheses qualify, binary and unary operators go through their own
			// checks, and any other kind keeps its parentheses.
			Expression parensExpression = parenthesizedExpression.Expression;
			if (parensExpression is ElementReferenceExpression)
				if (QualifiedExpressionHelper.HasCleanReferences(parensExpression))
					return true;

			if (parensExpression is MethodCallExpression)
				return true;

			BinaryOperatorExpression boe = parensExpression as BinaryOperatorExpression;
			if (boe != null)
				return CanRemoveParensFromBinaryOperator(boe);

			UnaryOperatorExpression uoe = parensExpression as UnaryOperatorExpression;
			if (uoe != null)
				return CanRemoveParensFromUnaryOperator(uoe);

			// Double parentheses such as ((x)) can always lose the outer pair.
			if (parensExpression is ParenthesizedExpression)
				return true;

			return false;
		}
		#endregion
	}
	#endregion
}
