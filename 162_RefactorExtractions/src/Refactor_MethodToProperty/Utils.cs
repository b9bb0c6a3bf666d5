/*
 * Helpers for turning a method into a property, working on CodeRush source-tree elements. A method
 * qualifies as a getter when it takes no parameters and as a setter when it takes exactly one
 * plain input parameter. Its property name comes from dropping a leading "get" or "set", or else
 * from the trailing identifier part of the method name, and a numeric suffix keeps it unique among
 * the parent type's other members. To find an existing property, the parent type is re-resolved
 * through the project and searched for a property with that name and a matching type, which is
 * reported only if it lacks the accessor the method would supply.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using System.Collections.Generic;

namespace Refactor_MethodToProperty {
	public static class Utils {
		/// <summary>
		/// A missing type reference or an empty type name counts as void. When the reference has a
		/// base type, that base type's name is compared instead of the reference's own name. The
		/// comparison ignores case in case-insensitive languages.
		/// </summary>
		static bool HasVoidType(IParameterElement param) {
			ITypeReferenceExpression type = param.Type;
			if (type == null)
				return true;
			string stringType = type.Name;
			if (type.BaseType != null)
				stringType = type.BaseType.Name;
			if (CodeRush.StrUtil.IsNullOrEmpty(stringType))
				return true;
			return string.Compare("void", stringType, !CodeRush.Language.IsCaseSensitive) == 0;
		}
		/// <summary>
		/// True only when the method would supply an accessor the property lacks. For example, a
		/// getter-capable method and a property with only a setter give true; if the property
		/// already has a getter, the result is false. A method that is neither getter nor setter
		/// always gives false.
		/// </summary>
		static bool PropertyCanBeSupplemented(IPropertyElement prop, IMethodElement method) {
			if (prop == null || method == null)
				return false;
			bool getterRequired = MethodCanBeGetter(method);
			bool setterRequired = MethodCanBeSetter(method);
			if ((getterRequired && (prop.GetMethod == null)) || (setterRequired && (prop.SetMethod == null)))
				return true;
			return false;
		}
		/// <summary>
		/// Private and Assembly share weight 0, and ProtectedInternal (3) ranks above Protected
		/// (2). Unknown and any value not listed get -1.
		/// </summary>
		static int GetVisibilityWeight(MemberVisibility visibility) {
			switch (visibility) {
				case MemberVisibility.Unknown:
					return -1;
				case MemberVisibility.Private:
					return 0;
				case MemberVisibility.Assembly:
					return 0;
				case MemberVisibility.PrivateProtected:
					return 1;
				case MemberVisibility.ProtectedInternal:
					return 3;
				case MemberVisibility.Protected:
					return 2;
				case MemberVisibility.Public:
					return 4;
				case MemberVisibility.Published:
					return 5;
				case MemberVisibility.Global:
					return 6;
			}
			return -1;
		}
		/// <summary>
		/// The comparison is by weight, not by enum value. So Private versus Assembly gives 0, and
		/// Unknown ranks below Private.
		/// </summary>
		public static int CompareVisibilities(MemberVisibility first, MemberVisibility second) {
			if (first == second)
				return 0;
			int firstWeight = GetVisibilityWeight(first);
			int secondWeight = GetVisibilityWeight(second);
			if (firstWeight < secondWeight)
				return -1;
			else if (firstWeight == secondWeight)
				return 0;
			else
				return 1;
		}
		/// <summary>
		/// The property must be at least as visible as the method. For example, a Public property
		/// (4) accepts a Protected method (2), but a Private property (0) rejects it. Unknown on
		/// either side rejects unless both sides are equal.
		/// </summary>
		static bool HasCompatibleVisibility(MemberVisibility propVisibility, MemberVisibility methodVisibility) {
			if (propVisibility == methodVisibility)
				return true;
			if ((propVisibility == MemberVisibility.Unknown) || (methodVisibility == MemberVisibility.Unknown))
				return false;
			int propWeight = GetVisibilityWeight(propVisibility);
			int methodWeight = GetVisibilityWeight(methodVisibility);
			return propWeight >= methodWeight;
		}
		static bool CanAddAccessorFromMethod(IPropertyElement targetProp, IMethodElement method) {
			if (targetProp == null || method == null)
				return false;
			if (!PropertyCanBeSupplemented(targetProp, method))
				return false;
			// The visibility check applies only before VS2005. From that version on, an accessor
			// may be added regardless of visibility.
			if (!CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2005) && !HasCompatibleVisibility(targetProp.Visibility, method.Visibility))
				return false;
			return true;
		}
		static bool TypesAreEqual(ITypeReferenceExpression first, ITypeReferenceExpression second) {
			if (first == null || second == null)
				return false;
			return TypeComparer.TypesAreEqual(ParserServices.SourceTreeResolver, first, second);
		}
		/// <summary>
		/// The result lists the names of all members except those whose signature matches the
		/// method's (compared ignoring case). Names are lowercased for case-insensitive languages,
		/// so callers must lowercase their candidate before calling Contains.
		/// </summary>
		static StringCollection GetAllNames(ITypeElement type, Method method) {
			StringCollection result = new StringCollection();
			if (type.Members == null || ParserServices.SourceTreeResolver == null)
				return result;
			string signature = SignatureBuilder.GetSignature(method);
			bool isCaseSensitive = CodeRush.Language.IsCaseSensitive;
			for (int i = 0; i < type.Members.Count; i++) {
				IMemberElement member = type.Members[i];
				if (member == null)
					continue;
				string memberSignature = SignatureBuilder.GetSignature(member);
				if (String.Compare(signature, memberSignature, true) == 0)
					continue;
				string name = member.Name;
				if (String.IsNullOrEmpty(name))
					continue;
				if (!isCaseSensitive)
					name = name.ToLower();
				result.Add(name);
			}
			return result;
		}
		static Property FindPropertyForMethod(ITypeElement type, IMethodElement method) {
			if (type == null || method == null)
				return null;
			string propertyName = GetPropertyNameFromMethod(method);
			if (propertyName == null)
				return null;
			IMemberElementCollection members = type.Members;
			if (members == null)
				return null;
			// The type to match is the return type, except for a non-getter with parameters, where
			// it is the first parameter's type. For example, SetValue(int v) matches an int
			// property named Value.
			ITypeReferenceExpression typeRef = method.Type;
			if (method.MethodType != MethodTypeEnum.Getter && method.Parameters != null && method.Parameters.Count > 0)
				typeRef = method.Parameters[0].Type;
			for (int i = 0; i < members.Count; i++) {
				IPropertyElement property = members[i] as IPropertyElement;
				if (property == null)
					continue;
				// The first property whose name matches (ignoring case where the language does)
				// and whose type matches is returned as a Property element.
				if ((String.Compare(property.Name, propertyName, !CodeRush.Language.IsCaseSensitive) == 0) && (TypesAreEqual(property.Type, typeRef)))
					return LanguageElementRestorer.ConvertToLanguageElement(property) as Property;
			}
			return null;
		}
		static Property FindPropertyWithSameSignature(ISourceTreeResolver resolver, IMethodElement method) {
			if (method == null || method.Project == null)
				return null;
			ProjectElement project = method.Project as ProjectElement;
			ITypeElement type = GetParentType(method);
			if (project == null || type == null)
				return null;
			// The parent type is looked up again by full name through the project, and that
			// resolved type is searched.
			ITypeElement realType = project.FindElementByFullName(type.FullName) as ITypeElement;
			if (realType == null)
				return null;
			return FindPropertyForMethod(realType, method);
		}
		/// <summary>
		/// The propagation group string includes the scope's full name when a scope is given, so
		/// groups with the same value differ from scope to scope.
		/// </summary>
		public static string GenerateMultiLinkTag(IElement scope, string value) {
			if (scope != null)
				return GenerateMultiLinkTag(value, Propagation.Project, String.Format("scope{0} name{1}", scope.FullName, value));
			else
				return GenerateMultiLinkTag(value, Propagation.Project, String.Format("name{0}", value));
		}
		public static string GenerateMultiLinkTag(string value, Propagation propagation, string propagationGroup) {
			string result = string.Empty;
			// A null or empty value yields an empty string with no tags.
			if (string.IsNullOrEmpty(value))
				return result;			
			string[] attrs = new string[] { propagation.ToString(), propagationGroup };
			return CodeRush.StrUtil.AddMultiLinkTagsToText(value, attrs);
		}
		/// <summary>
		/// The search tries name, then name1, name2 and so on, and stops at suffix 100. For
		/// example, with "Value" and "Value1" taken, the result is "Value2". The returned name
		/// keeps its original casing; only the test copy is lowercased.
		/// </summary>
		public static string GetUniqueName(ITypeElement type, Method method, string name) {
			if (type == null)
				return name;
			StringCollection usedNames = Utils.GetAllNames(type, method);
			if (usedNames == null || usedNames.Count == 0)
				return name;
			int i = 0;
			string testName = name;
			string result = name;
			if (!CodeRush.Language.IsCaseSensitive)
				testName = testName.ToLower();
			while (i < 100) {
				if (!usedNames.Contains(testName))
					break;
				i++;
				testName = String.Format("{0}{1}", name, i);
				result = testName;
				if (!CodeRush.Language.IsCaseSensitive)
					testName = testName.ToLower();
			}
			return result;
		}
		public static string GetPropertyName(Method method) {
			string propertyNameFromMethod = GetPropertyNameFromMethod(method);
			// For example, a getter named just "Get" strips to an empty string, so the plain
			// method name is used instead.
			string methodName = !String.IsNullOrEmpty(propertyNameFromMethod) ? propertyNameFromMethod : method.Name;
			ProjectElement project = method.Project as ProjectElement;
			ITypeElement parentType = GetParentType(method);
			// If the project or parent type can't be resolved, the name is returned without a
			// uniqueness check.
			if (project == null || parentType == null)
				return methodName;
			ITypeElement realType = project.FindElementByFullName(parentType.FullName) as ITypeElement;
			if (realType == null)
				return methodName;
			return GetUniqueName(realType, method, methodName);
		}
		/// <summary>
		/// The scan runs backwards while characters are trailing identifier characters. For
		/// example, "Outer.Inner" gives "Inner" when '.' is not such a character.
		/// </summary>
		public static string GetSimpleName(string name) {
			if (String.IsNullOrEmpty(name))
				return name;
			StringBuilder result = new StringBuilder();
			for (int i = name.Length - 1; i >= 0; i--) {
				char currentChar = name[i];
				if (!CodeRush.Language.IsTrailingIdentifierChar(currentChar))
					break;
				result.Insert(0, currentChar);
			}
			return result.ToString();
		}
		public static string GetPropertyNameFromMethod(IMethodElement method) {
			// The prefix test ignores case, and only the first three characters are removed. For
			// example, GetCount() gives "Count" and SetColor(Color c) gives "Color", while a
			// method that qualifies as neither falls back to GetSimpleName.
			if ((MethodCanBeSetter(method) && method.Name.ToLower().StartsWith("set")) ||
				(MethodCanBeGetter(method) && method.Name.ToLower().StartsWith("get"))) {
				return method.Name.Remove(0, 3);
			}
			return GetSimpleName(method.Name);
		}
		public static Method GetMethodPrototype(Method method) {
			// Without the prototype/implementation split there is no prototype, so the result is
			// null. A method declaration is already the prototype and is returned as is.
			if (!CodeRush.Language.SupportsPrototypesAndImplementations())
				return null;
			if (method == null || method.ElementType == LanguageElementType.MethodDeclaration)
				return method;
			SourceTreeResolverOptions options = new SourceTreeResolverOptions();
			SourceTreeResolver resolver = new SourceTreeResolver();
			IElement prototypeElement = resolver.FindPrototype(method);
			if (prototypeElement == null)
				return null;
			return LanguageElementRestorer.ConvertToLanguageElement(prototypeElement) as Method;
		}
		public static Method GetMethodImplementation(Method method) {
			// Without the split, the method is its own implementation. Otherwise the active
			// project is searched, and only the first implementation found is returned.
			if (!CodeRush.Language.SupportsPrototypesAndImplementations())
				return method;
			if (method == null || method.ElementType == LanguageElementType.Method)
				return method;
			LanguageElement project = CodeRush.Source.ActiveProject;
			if (project == null)
				return null;
			MethodImplementationSearcher searcher = new MethodImplementationSearcher(new SourceTreeResolver());
			IElementCollection foundElements = searcher.Search(project, method);
			if (foundElements == null || foundElements.Count == 0)
				return null;
			return LanguageElementRestorer.ConvertToLanguageElement(foundElements[0]) as Method;
		}
		/// <summary>
		/// An empty string means no existing property can take an accessor from this method.
		/// </summary>
		public static string GetExistingPropertyName(ISourceTreeResolver resolver, IMethodElement method) {
			if (method == null)
				return String.Empty;
			IPropertyElement result = FindExistingProperty(resolver, method);
			if (result == null)
				return String.Empty;
			return result.Name;
		}
		public static IPropertyElement FindExistingProperty(ISourceTreeResolver resolver, IMethodElement method) {
			IPropertyElement result = FindPropertyWithSameSignature(resolver, method);
			// A property that matches by name and type is still rejected when it already has the
			// needed accessor or, before VS2005, when its visibility is too narrow.
			if (result == null || !CanAddAccessorFromMethod(result, method))
				return null;
			return result;
		}
		public static ITypeElement GetParentType(IMethodElement method) {
			if (method == null)
				return null;
			// A method with a name qualifier takes its parent type from the qualifier's
			// declaration instead of from where it is written.
			if (method.NameQualifier == null) {
				return method.ParentType;
			} else
				return CodeRush.Source.GetDeclaration(method.NameQualifier) as ITypeElement;
		}
		public static Method GetMethod(LanguageElement element) {
			if (element == null)
				return null;
			if (element is Method)
				return element as Method;
			// For any element inside a method, this gives the nearest enclosing Method, or null
			// when there is none.
			return element.GetParent(LanguageElementType.Method) as Method;
		}
		public static bool MethodCanBeSetter(IMethodElement method) {
			// Asynchronous methods never qualify. The parameter must be a single required input
			// whose type is not void.
			if (method == null || method.IsAsynchronous)
				return false;
			if ((method.MethodType != MethodTypeEnum.Setter) || (method.Parameters == null) || (method.Parameters.Count != 1))
				return false;
			IParameterElement param = method.Parameters[0];
			if ((param.Direction != ArgumentDirection.Input) || (param.IsOptional))
				return false;
			if (Utils.HasVoidType(param))
				return false;
			return true;
		}
		public static bool MethodCanBeGetter(IMethodElement method) {
			if (method == null || method.IsAsynchronous)
				return false;
			// A null parameter list counts as having no parameters.
			if ((method.Parameters != null && method.Parameters.Count > 0) || (method.MethodType != MethodTypeEnum.Getter))
				return false;
			return true;
		}
		public static bool MethodHasRecursiveCalls(IMethodElement method) {
			SourceTreeResolver resolver = new SourceTreeResolver();
			MethodCallSearcher searcher = new MethodCallSearcher(resolver);
			// The method's own body is searched for calls to itself. Only matches that remain
			// after GetNotImplicitVariableReferences count as recursive.
			IElementCollection foundMethods = searcher.Search(method, method);
			if (foundMethods == null || foundMethods.Count == 0)
				return false;
			foundMethods = resolver.GetNotImplicitVariableReferences(foundMethods, method);
			if (foundMethods != null && foundMethods.Count > 0)
				return true;
			return false;
		}
	}
}
