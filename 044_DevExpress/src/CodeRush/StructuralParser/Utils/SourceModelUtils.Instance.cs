using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Members that work on an instance: the actions of MVC controllers, and whether a member's code
	/// needs its instance at all.
	/// </summary>
	public static partial class SourceModelUtils
	{
		static readonly string[] ControllerBaseTypes = {
			"System.Web.Mvc.Controller", "System.Web.Mvc.ControllerBase", "System.Web.Http.ApiController",
			"Microsoft.AspNetCore.Mvc.Controller", "Microsoft.AspNetCore.Mvc.ControllerBase"
		};

		/// <summary>
		/// True for an action of an MVC controller: a public instance method, not marked NonAction,
		/// of a class named ...Controller that derives from a controller base class.
		/// </summary>
		public static bool IsMvcActionMethod(IElement element)
		{
			IMethodElement method = element as IMethodElement;
			if (method == null || method.IsStatic || method.IsConstructor || method.IsDestructor || method.Visibility != MemberVisibility.Public)
				return false;
			if (HasAttribute(method, "NonAction"))
				return false;
			ITypeElement type = method.ParentType;
			if (type == null || type.Name == null || !type.Name.EndsWith("Controller", StringComparison.Ordinal))
				return false;
			return DerivesFromController(type, new HashSet<ITypeElement>());
		}
		static bool DerivesFromController(ITypeElement type, HashSet<ITypeElement> visited)
		{
			ITypeElement[] baseTypes = type.GetBaseTypes();
			if (baseTypes == null)
				return false;
			foreach (ITypeElement baseType in baseTypes)
			{
				if (baseType == null || !visited.Add(baseType))
					continue;
				if (Array.IndexOf(ControllerBaseTypes, baseType.FullName) >= 0 || DerivesFromController(baseType, visited))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Whether the member's code within the range needs no instance, and so could be static: it
		/// refers to no this or base, and to no instance member of its type (or of a type it derives
		/// from) other than through another object. An empty range checks all the member's code.
		/// </summary>
		public static bool CheckCanBeStatic(ScopeResolveResult resolveResult, IElement member, SourceRange range)
		{
			if (member == null)
				return false;
			ITypeElement type = member.ParentType;
			ReferenceDeclarationMapping mapping = resolveResult == null ? null : resolveResult.GetReferenceDeclarationMapping();
			foreach (IElement child in GetElementEnumerator(member, null))
			{
				if (!range.IsEmpty && !range.Contains(child.FirstRange.ToSourceRange()))
					continue;
				if (child is IThisReferenceExpression || child is IBaseReferenceExpression)
					return false;
				IReferenceExpression reference = child as IReferenceExpression;
				if (reference == null || child is ITypeReferenceExpression)
					continue;
				// Qualified by another object, the reference uses that object's instance.
				if (reference.Source != null && !(reference.Source is IThisReferenceExpression) && !(reference.Source is IBaseReferenceExpression))
					continue;
				IElement declaration = mapping != null ? mapping[child] : child.GetDeclaration(false);
				// A call of the member itself stays a call of it once it is static.
				if (declaration == member || declaration is IMemberElement && LiteModelUtils.LocationsAreEqual(member, declaration))
					continue;
				if (UsesInstanceMember(type, declaration as IMemberElement))
					return false;
			}
			return true;
		}
		static bool UsesInstanceMember(ITypeElement type, IMemberElement used)
		{
			// A variable tells itself whether it is local (a field of the full model is a declaration statement too).
			if (type == null || used == null || used.IsStatic || used is ITypeElement || (used is ILocalDeclaration && !(used is IBaseVariable)))
				return false;
			IBaseVariable variable = used as IBaseVariable;
			if (variable != null && (variable.IsLocal || variable.IsParameter))
				return false;
			IFieldElement field = used as IFieldElement;
			if (field != null && field.IsConst)
				return false;
			ITypeElement owner = used.ParentType;
			// The project's symbol of the type holds Visual Basic's root namespace in its full name.
			return owner != null && (owner == type || owner.FullName == type.FullName || owner.FullName == type.RootNamespaceFullName || IsBaseType(type, owner, new HashSet<ITypeElement>()));
		}
		static bool IsBaseType(ITypeElement type, ITypeElement candidate, HashSet<ITypeElement> visited)
		{
			ITypeElement[] baseTypes = type.GetBaseTypes();
			if (baseTypes == null)
				return false;
			foreach (ITypeElement baseType in baseTypes)
			{
				if (baseType == null || !visited.Add(baseType))
					continue;
				if (baseType == candidate || baseType.FullName == candidate.FullName || IsBaseType(baseType, candidate, visited))
					return true;
			}
			return false;
		}
	}
}
