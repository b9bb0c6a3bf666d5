/*
 * Decides whether each method handed to AnalyzeTarget can become a property. It rejects recursive
 * methods, methods fit as neither getter nor setter, C++ methods outside supported classes, and
 * methods carrying attributes whose AttributeUsage excludes properties. For each accepted method
 * it stores the class found by full name in the method's project as a scope.
 * HasPropertyToSupplement starts true and stays true only while every analyzed method finds an
 * existing property that no earlier method has already claimed; claims are tracked in a table
 * shared across calls.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.StructuralParser;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Refactor_MethodToProperty {
	public class MethodAnalyzeInstruction : ElementInstruction, IElementAnalyzeInstruction
	{
		public MethodAnalyzeInstruction(Method method)
		{
			_ActiveMethod = method;
		}

		private Method _ActiveMethod;
		public Method ActiveMethod
		{
			get
			{
				return _ActiveMethod;
			}
		}
		private bool _HasPropertyToSupplement = true;
		public bool HasPropertyToSupplement
		{
			get
			{
				return _HasPropertyToSupplement;
			}
		}

		/// <summary>
		/// For a function, the method's return type is compared; otherwise the first parameter's
		/// type is used, so a parameterless non-function yields an empty type and the result is
		/// false.
		/// </summary>
		private bool TypesAreEqual(Property prop, Method method)
		{
			if (prop == null || method == null) return false;

			string propType = prop.MemberType;
			string methodType = string.Empty;
			if (method.MethodType == MethodTypeEnum.Function)
				methodType = method.MemberType;
			else
				if (method.ParameterCount > 0)
					methodType = (method.Parameters[0] as Param).MemberType;

			if (propType == null || propType == string.Empty ||
				methodType == null || methodType == string.Empty)
				return false;

			return propType == methodType;
		}
		/// <summary>
		/// Non-C++ languages always pass. C++ requires VS2010 or later, a project without native
		/// compile options, and a parent that is a class rather than another kind of type.
		/// </summary>
		private bool ParentTypeIsValid(IMethodElement method)
		{
			if (!CodeRush.Language.IsCPlusPlus) return true;
			if (!CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2010)) return false;
			if (method.Project != null && method.Project.HasNativeCompileOptions)
			                               	return false;

			ITypeElement parentType = Utils.GetParentType(method);
			if (parentType == null) return false;

			return parentType.ElementType == LanguageElementType.Class;
		}
		/// <summary>
		/// Returns true when any attribute's declaring type has an AttributeUsage whose arguments
		/// name neither Property nor All, since such an attribute could not stay on the converted
		/// member.
		/// </summary>
		private bool HasMethodSpecificAttribute(IMethodElement method)
		{
			if (method == null || method.Attributes == null) return false;
			for(int i=0; i<method.Attributes.Count; i++)
			{
				DevExpress.CodeRush.StructuralParser.Attribute attr = method.Attributes[i] as DevExpress.CodeRush.StructuralParser.Attribute;
				if (attr == null) continue;
				ITypeElement decl = attr.GetDeclaration(false) as ITypeElement;
				if (decl == null) continue;
				foreach(IAttributeElement el in decl.Attributes)
				{
					if (el.Name == "AttributeUsage" && !HasPropertyAttributeTarget(el.Arguments))
						return true;
				}
			}

			return false;
		}
		/// <summary>
		/// Walks the argument tree recursively, so a qualified form such as
		/// AttributeTargets.Property is found through its child nodes.
		/// </summary>
		private bool HasPropertyAttributeTarget(IElement arg)
		{
			if (arg == null) return false;

			string name = arg.Name;
			if (name == "Property" || name == "All")
				return true;
			foreach (IElement child in (NodeList)arg.Children)
			{
				if (HasPropertyAttributeTarget(child))
					return true;
			}

			return false;
		}
		private bool HasPropertyAttributeTarget(IExpressionCollection args)
		{
			if (args == null) return false;

			foreach (IExpression arg in args)
			{
				if (HasPropertyAttributeTarget(arg))
					return true;
			}

			return false;
		}
		/// <summary>
		/// Records a property the first time it is seen and reports true on a repeat, so two
		/// methods mapping to the same property turn HasPropertyToSupplement false.
		/// </summary>
		private bool HasConflictWithSupplementedProperties(IPropertyElement prop)
		{
			if (prop == null) return false;

			bool result = _SupplementedProperties.ContainsKey(prop);
			if (!result)
				_SupplementedProperties.Add(prop, prop);

			return result;
		}

		private bool AnalyzeMethodDeclaration(SourceTreeResolver resolver, IMethodElement target)
		{
			IMethodElement targetElement = target;
			if (targetElement == null)
				return true;
			if (Utils.MethodHasRecursiveCalls(targetElement) ||
				!Utils.MethodCanBeGetter(targetElement) && !Utils.MethodCanBeSetter(targetElement))
				return false;
			if (!ParentTypeIsValid(targetElement))
				return false;
			if(HasMethodSpecificAttribute(targetElement))
				return false;
			// Once the flag is false it is never re-evaluated, so later methods skip the property
			// lookup.
			if (_HasPropertyToSupplement)
			{
				IPropertyElement foundProperty = Utils.FindExistingProperty(resolver, targetElement);
				_HasPropertyToSupplement = foundProperty != null && !HasConflictWithSupplementedProperties(foundProperty);
			}
			return true;
		}

		public bool AnalyzeTarget(SourceTreeResolver resolver, IElement declaration, IElement target)
		{
			// Targets that are not methods are accepted without analysis and add no scope.
			if (target == null || !(target is IMethodElement)) return true;
			IMethodElement targetMethod = target as IMethodElement;
			if (!AnalyzeMethodDeclaration(resolver, targetMethod)) return false;
			SaveScope(targetMethod);

			return true;
		}

		private List<IElement> _Scopes = new List<IElement>();
		public IEnumerable<IElement> Scopes { get{return _Scopes;} }

		private void SaveScope(IMethodElement method)
		{
			if (method == null) return;
			ProjectElement projElement = (method.Project as ProjectElement);
			ITypeElement classElement = Utils.GetParentType(method);
			if (projElement == null || classElement == null) return;
			// The class is looked up again by full name in the project, and the element stored is
			// the one the project returns. Nothing is added when that lookup fails.
			ITypeElement newClassElement = projElement.FindElementByFullName(classElement.FullName) as ITypeElement;
			if (newClassElement != null)
				_Scopes.Add(newClassElement);
		}

		private Hashtable _SupplementedProperties = new Hashtable();
	}
}
