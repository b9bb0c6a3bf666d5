/*
 * Decides whether a type can raise PropertyChanged and builds the text of the statement that
 * raises it for a given property. Both public entry points first map the type to its project copy,
 * then walk its ancestors for the type that lists INotifyPropertyChanged. They then look for a
 * helper method that raises the event, searching source references or, for referenced assemblies,
 * metadata signatures. If a helper is found, a call to it is generated with arguments chosen from
 * its parameter types. Otherwise, when the active type itself declares the interface, code that
 * raises the event directly is generated. Each generated text ends with «AddNamespace(...)»
 * markers for the namespaces it needs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace MivoVo
{
	public static partial class NotifyPropertyChangedHelper
	{
		#region Constants
		const string STR_PropertyChanged = "PropertyChanged";
		const string STR_PropertyChangedEventArgs = "PropertyChangedEventArgs";
		/// <summary>
		/// Full names are used to resolve types, while the short names above go into generated
		/// code, which then relies on an added namespace marker for System.ComponentModel.
		/// </summary>
		const string STR_INotifyPropertyChanged = "System.ComponentModel.INotifyPropertyChanged";
		const string STR_PropertyChangedEventArgsType = "System.ComponentModel.PropertyChangedEventArgs";
		const string STR_ComponentModelNameSpace = "System.ComponentModel";
		#endregion
		#region GetOnPropertyChangedFromSource
		/// <summary>
		/// Scans every reference to the event's implementation within the declaring type and
		/// returns the method holding the first one that the PropertyChanged call check accepts. A
		/// reference used to initialise a local variable also counts when a later use of that local
		/// passes the check, since a handler copied into a local before the call still raises the
		/// event. Returns null on null input or when no reference qualifies.
		/// </summary>
		static IMethodElement GetOnPropertyChangedFromSource(ITypeElement declaration, IEventElement implementor, ITypeElement activeType)
		{
			if (declaration == null || implementor == null)
				return null;
			ReferenceSearcher searcher = new ReferenceSearcher();
			IElementCollection references = searcher.FindLiteReferences(declaration, implementor);
			if (references == null || references.Count == 0)
				return null;
            foreach(IElement reference in references)
            {
				if (IsPropertyChangedMethodCall(reference))
					return reference.ParentMethod;
				IVariableDeclarationStatement statement = reference.Parent as IVariableDeclarationStatement;
				if (statement != null)
				{
					// The second search is limited to the method that declares the local, so only
					// uses of that variable are examined.
					IElementCollection refs = searcher.FindLiteReferences(statement.ParentMethod, statement);
					if (refs != null)
					{
						foreach (IElement element in refs)
							if (IsPropertyChangedMethodCall(element))
								return reference.ParentMethod;
					}
				}
            }
			return null;
		}
		#endregion
		#region GetMemberFromImplemet
		/// <summary>
		/// Only qualified references such as Interface.Member are resolved; a bare name with no
		/// Source yields null.
		/// </summary>
		private static IMemberElement GetMemberFromImplemet(ISourceTreeResolver resolver, IExpression expr)
		{
			IReferenceExpression referenceExpression = expr as IReferenceExpression;
			if (referenceExpression == null)
				return null;
			IExpression source = referenceExpression.Source;
			if (source == null)
				return null;
			return resolver.GetDeclaration(referenceExpression) as IMemberElement;
		}
		#endregion
		#region GetImplementorMember
		/// <summary>
		/// Finds the member of the implementing type that corresponds to an interface member,
		/// comparing only members of the same element kind. A match is either a matching parameter
		/// signature or an explicit Implements clause that resolves to the same interface member.
		/// </summary>
		static IMemberElement GetImplementorMember(IMemberElement interfaceMember, ITypeElement implementor)
		{
			if (interfaceMember == null || implementor == null)
				return null;
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			foreach (IMemberElement member in implementor.Members)
			{
				if (interfaceMember.ElementType == member.ElementType)
				{
					if (SignatureHelper.SignaturesMatch(resolver, member as IWithParameters, interfaceMember as IWithParameters, true))
						return member;
					if (member.Implements != null)
						foreach (IExpression implements in member.Implements)
							if (GetMemberFromImplemet(resolver, implements) == interfaceMember)
								return member;
				}
			}
			return null;
		}
		#endregion
		#region GetAncestors
        /// <summary>
        /// Yields the secondary ancestors, which are interfaces, before the primary base, so a
        /// directly listed interface is found before the base chain is searched.
        /// </summary>
        private static IEnumerable<ITypeReferenceExpression> GetAncestors(ITypeElement activeType)
        {
			if (activeType == null)
				yield break;
			if (activeType.SecondaryAncestors != null)
				foreach (ITypeReferenceExpression ancestor in activeType.SecondaryAncestors)
					yield return ancestor;
			if (activeType.PrimaryAncestor != null)
				yield return activeType.PrimaryAncestor;
        }
		#endregion
		#region GetImplementor
		/// <summary>
		/// Depth-first search for the type that lists the named interface; it returns the type
		/// whose ancestor list contains it, not the interface itself. For C : B and B :
		/// INotifyPropertyChanged, calling it on C recurses into B, finds the interface there and
		/// returns B. The cache holds every declaration already visited, so shared or cyclic
		/// ancestors are skipped and each is checked once per call.
		/// </summary>
		private static ITypeElement GetImplementor(ITypeElement activeType, Hashtable typesCache, string fullInterfaceName)
		{
			foreach (ITypeReferenceExpression ancestor in GetAncestors(activeType))
			{
				if (ancestor == null)
					continue;
				ITypeElement ancestorDeclaration = ancestor.GetDeclaration(false) as ITypeElement;
				if (ancestorDeclaration == null || typesCache.Contains(ancestorDeclaration))
					continue;
				typesCache.Add(ancestorDeclaration, ancestorDeclaration);
				if (ancestorDeclaration is IInterfaceElement)
				{
					if (ancestorDeclaration.Is(fullInterfaceName))
						return activeType;
					continue;
				}
				ITypeElement result = GetImplementor(ancestorDeclaration, typesCache, fullInterfaceName);
				if (result != null)
					return result;
			}
			return null;
		}
		#endregion
		#region GetOnPropertyChangedFromMetaData
		/// <summary>
		/// For compiled types with no source to scan, the first method that has any non-generic
		/// parameter whose type equals PropertyChangedEventArgs is taken as the raising method.
		/// Returns null if that type cannot be resolved from the declaration.
		/// </summary>
		static IMethodElement GetOnPropertyChangedFromMetaData(ITypeElement declaration)
		{
			if (declaration == null || declaration.Members == null)
				return null;
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			ITypeElement desiredParamType = resolver.ResolveType(declaration, STR_PropertyChangedEventArgsType) as ITypeElement;
            if (desiredParamType == null)
                return null;
			foreach (IMemberElement member in declaration.Members)
			{
				IMethodElement method = member as IMethodElement;
				if (method == null || method.Parameters == null || method.Parameters.Count == 0)
					continue;
				foreach (IParameterElement parameter in method.Parameters)
				{
					if (parameter == null || parameter.Type == null || parameter.Type.IsGeneric)
						continue;
					ITypeElement paramType = resolver.ResolveType(parameter.Type) as ITypeElement;
					if (CodeAnalysis.TypeComparer.TypesAreEqual(resolver, paramType, desiredParamType))
						return method;
				}
			}
            return null;
		}
		#endregion
		#region ValidVisibility
		/// <summary>
		/// Public, Protected, Internal and ProtectedInternal are accepted; a method with no explicit
		/// modifier is private and is not callable from a derived active type.
		/// </summary>
		static bool ValidVisibility(MemberVisibility visibility)
		{
			return visibility == MemberVisibility.Public || visibility == MemberVisibility.Protected || visibility == MemberVisibility.Internal || visibility == MemberVisibility.ProtectedInternal;
		}
		#endregion
		#region GetPropertyChangedImplementor
		/// <summary>
		/// Takes the first member of the resolved INotifyPropertyChanged interface as its event and
		/// returns the declaration's member that implements it, or null.
		/// </summary>
		static IEventElement GetPropertyChangedImplementor(ITypeElement declaration)
		{
			IInterfaceElement inpc = ParserServices.SourceTreeResolver.ResolveType(declaration, STR_INotifyPropertyChanged) as IInterfaceElement;
			if (inpc == null)
				return null;
			IEventElement PropertyChanged = inpc.Members == null || inpc.Members.Count == 0 ? null : inpc.Members[0] as IEventElement;
			if (PropertyChanged == null)
				return null;
			return GetImplementorMember(PropertyChanged, declaration) as IEventElement;
		}
		#endregion
		#region GetOnPropertyChanged
        /// <summary>
        /// The ref declaration may be replaced by the base type that holds the event
        /// implementation, so callers see which type the returned method belongs to.
        /// </summary>
        static IMethodElement GetOnPropertyChanged(ITypeElement activeType, ref ITypeElement declaration)
        {
			IEventElement propertyChanged = GetPropertyChangedImplementor(declaration);
            if (propertyChanged == null)
				propertyChanged = GetPropertyChangedImplementorFromBaseClasses(ref declaration);

			// still no PropertyChanged?
			if (propertyChanged == null)
				return null;

			// Referenced assemblies have no source to search, so the method is found by signature
			// instead.
			if (declaration.InReferencedAssembly)
				return GetOnPropertyChangedFromMetaData(declaration);
			return GetOnPropertyChangedFromSource(declaration, propertyChanged, activeType);
        }
		#endregion
		#region GetPropertyChangedImplementorFromBaseClasses
		/// <summary>
		/// Walks the resolved base types in the order the resolver returns them and stops at the
		/// first one that implements the event. It rewrites declaration to that base type only on
		/// success; on failure the caller's value stays as it was.
		/// </summary>
		static IEventElement GetPropertyChangedImplementorFromBaseClasses(ref ITypeElement declaration)
		{
			if (declaration == null)
				return null;
			ITypeElement[] baseTypes = ParserServices.SourceTreeResolver.ResolveAllBaseTypes(declaration);
			if (baseTypes == null || baseTypes.Length == 0)
				return null;
			foreach (ITypeElement baseType in baseTypes)
			{
				IEventElement propertyChanged = GetPropertyChangedImplementor(baseType);
				if (propertyChanged != null)
				{
					declaration = baseType;
					return propertyChanged;
				}
			}
			return null;
		}
		#endregion
		#region GetCodeRaisingEventDirectly
		/// <summary>
		/// Builds an event-raising statement for the current language. Basic gets RaiseEvent
		/// PropertyChanged(Me, New PropertyChangedEventArgs(name)). Other languages get the call
		/// wrapped in an if that checks PropertyChanged != null, so nothing is invoked when there
		/// are no subscribers.
		/// </summary>
		static string GetCodeRaisingEventDirectly(string propertyName)
		{
			LanguageElement statementToCopy;
			if (CodeRush.Language.IsBasic)
			{
				MethodCallExpression methodCall = new MethodCallExpression(new MethodReferenceExpression(STR_PropertyChanged));
				methodCall.AddArgument(new ThisReferenceExpression());
				ExpressionCollection arguments = new ExpressionCollection();
				arguments.Add(new ElementReferenceExpression(propertyName));
				methodCall.AddArgument(new ObjectCreationExpression(new TypeReferenceExpression(STR_PropertyChangedEventArgs), arguments));
				statementToCopy = new RaiseEvent(methodCall);
			}
			else
			{
				MethodCall methodCall = new MethodCall(new MethodReferenceExpression(STR_PropertyChanged));
				methodCall.AddArgument(new ThisReferenceExpression());
				ExpressionCollection arguments = new ExpressionCollection();
				arguments.Add(new ElementReferenceExpression(propertyName));
				methodCall.AddArgument(new ObjectCreationExpression(new TypeReferenceExpression(STR_PropertyChangedEventArgs), arguments));
				LanguageElementCollection trueStatements = new LanguageElementCollection();
				trueStatements.Add(methodCall);
				RelationalOperation operation = new RelationalOperation(new ElementReferenceExpression(STR_PropertyChanged), RelationalOperator.Inequality, new PrimitiveExpression("null"));
				statementToCopy = new If(operation, trueStatements);
			}
			// The trailing line terminator is stripped before the marker is appended, so the
			// marker sits on the statement's own line.
			return CodeRush.StrUtil.RemoveTrailingLineTerminator(CodeRush.Language.GenerateElement(statementToCopy)) + AddNamespace(STR_ComponentModelNameSpace);
		}

		/// <summary>
		/// Returns an empty string for an empty namespace, so callers can append the result
		/// unconditionally.
		/// </summary>
		private static string AddNamespace(string name)
		{
			if (String.IsNullOrEmpty(name))
				return String.Empty;
			return String.Format("«AddNamespace({0})»", name);
		}
		#endregion
		#region GetCallToMethod
		/// <summary>
		/// Builds a call to the found method with one argument per parameter. It returns an empty
		/// string if the method has no parameters, a parameter type cannot be resolved, or any
		/// argument cannot be built. When needComment is set, the call is emitted commented out
		/// under a note about visibility. A namespace marker is appended for each parameter type
		/// that has a parent namespace.
		/// </summary>
		static string GetCallToMethod(IMethodElement method, string propertyName, bool needComment)
		{
			Dictionary<IParameterElement, ITypeElement> paramTypes = GetParamTypes(method);
			if (paramTypes == null || paramTypes.Count == 0)
				return String.Empty;
			MethodCall methodCall = new MethodCall(new MethodReferenceExpression(method.Name));
			foreach (IParameterElement parameter in paramTypes.Keys)
			{
				Expression argument = GetArgument(parameter, paramTypes, propertyName);
				if (argument == null)
					return String.Empty;
				// ref and out parameters need the direction keyword in the call, so their argument
				// is wrapped.
				if (parameter.Direction != ArgumentDirection.In)
					argument = new ArgumentDirectionExpression(parameter.Direction, argument);
				methodCall.AddArgument(argument);
			}
			string result = CodeRush.Language.GenerateElement(methodCall);
			result = CodeRush.StrUtil.RemoveTrailingLineTerminator(result);
			if (needComment)
			{
				string comment = CodeRush.Language.GetComment("The method is unavailable in the current class due to its visibility level.");
				comment = CodeRush.StrUtil.AddLineTerminatorIfNecessery(comment);
				result = comment + CodeRush.Language.GetComment(result);
				result = CodeRush.StrUtil.RemoveLastLineTerminator(result);
			}
            foreach (ITypeElement paramType in paramTypes.Values)
                if (paramType.ParentNamespace != null)
                    result += AddNamespace(paramType.ParentNamespace.FullName);
			return result;		
		}

		/// <summary>
		/// Picks an argument by parameter type. PropertyChangedEventArgs gets a new instance built
		/// from the property name, object gets this, and an in string gets the property name. Any
		/// other type gets its generated default value. For OnPropertyChanged(object sender,
		/// PropertyChangedEventArgs e) this gives this, new PropertyChangedEventArgs(propertyName).
		/// </summary>
		private static Expression GetArgument(IParameterElement parameter, Dictionary<IParameterElement, ITypeElement> paramTypes, string propertyName)
		{
			if (paramTypes == null || parameter == null || String.IsNullOrEmpty(propertyName))
				return null;
			ITypeElement paramType = paramTypes[parameter];
			if (IsPropertyChangedEventArgsType(paramType))
			{
				ExpressionCollection arguments = new ExpressionCollection();
				arguments.Add(new ElementReferenceExpression(propertyName));
				return new ObjectCreationExpression(new TypeReferenceExpression(STR_PropertyChangedEventArgs), arguments);
			}
			if (paramType.FullName == "System.Object")
				return new ThisReferenceExpression();
			// The property name is passed as a string only when no PropertyChangedEventArgs
			// parameter already carries it. A string parameter next to an event args parameter
			// therefore gets a default value instead.
			if (paramType.FullName == "System.String" && parameter.Direction == ArgumentDirection.In && !ContainsPropertyChangedEventArgsType(paramTypes))
				return new ElementReferenceExpression(propertyName);
			string init = CodeAnalysis.DefaultValueGenerator.GenerateDefaultValueForType(paramType);
			return new ElementReferenceExpression(init);
		}
		private static bool ContainsPropertyChangedEventArgsType(Dictionary<IParameterElement, ITypeElement> paramTypes)
		{
			foreach (ITypeElement paramType in paramTypes.Values)
				if (IsPropertyChangedEventArgsType(paramType))
					return true;
			return false;
		}
		private static bool IsPropertyChangedEventArgsType(ITypeElement paramType)
		{
			return paramType != null && paramType.FullName == STR_PropertyChangedEventArgsType;
		}
		/// <summary>
		/// Returns null rather than a partial map if any parameter is null or its type cannot be
		/// resolved, which makes GetCallToMethod produce nothing.
		/// </summary>
		private static Dictionary<IParameterElement, ITypeElement> GetParamTypes(IMethodElement method)
		{
			if (method == null)
				return null;
			Dictionary<IParameterElement, ITypeElement> result = new Dictionary<IParameterElement, ITypeElement>();
			foreach (IParameterElement parameter in method.Parameters)
			{
				if (parameter == null)
					return null;
				ITypeElement paramType = ParserServices.SourceTreeResolver.ResolveType(parameter.Type) as ITypeElement;
				if (paramType == null)
					return null;
				result[parameter] = paramType;
			}
			return result;
		}

		#endregion
		#region GetProjectType
		/// <summary>
		/// Prefers the project's element with the same full name, falling back to the given
		/// declaration when none is found.
		/// </summary>
		static ITypeElement GetProjectType(ITypeElement typeDeclaration)
		{
			if (typeDeclaration == null)
				return null;
			IProjectElement projectElement = typeDeclaration.Project;
			ITypeElement projectType = projectElement == null ? null : projectElement.FindElementByFullName(typeDeclaration.FullName) as ITypeElement;
			if (projectType == null)
				return typeDeclaration;
			return projectType;
		}
		#endregion
		#region CanUseNotifyPropertyChange
		/// <summary>
		/// Returns true when the active type itself declares INotifyPropertyChanged and implements
		/// its event, or when a raising helper method can be found in it or a base type. Interfaces
		/// always return false.
		/// </summary>
		static public bool CanUseNotifyPropertyChange(ITypeElement activeTypeDeclaration)
		{
            ITypeElement declaration = GetProjectType(activeTypeDeclaration);
            if (declaration == null)
                return false;
			if (declaration is IInterfaceElement)
				return false;

			// A fresh cache per call, so results from earlier calls never hide ancestors.
			Hashtable checkedTypes = new Hashtable();
			ITypeElement implementor = GetImplementor(declaration, checkedTypes, STR_INotifyPropertyChanged);
			if (implementor == null || implementor.Members == null)
				return false;

			if (CodeAnalysis.TypeComparer.TypesAreEqual(ParserServices.SourceTreeResolver, declaration, implementor) && GetPropertyChangedImplementor(implementor) != null)
				return true;

			IMethodElement onPropertyChangedMethod = GetOnPropertyChanged(declaration, ref implementor);
			return onPropertyChangedMethod != null;
		}
		#endregion
		#region GetOnPropertyChangedCallFor
		/// <summary>
		/// Returns the text to insert for raising a change notification for propertyName, or an
		/// empty string when none can be produced.
		/// </summary>
		static public string GetOnPropertyChangedCallFor(ITypeElement activeTypeDeclaration, string propertyName)
		{
			ITypeElement declaration = GetProjectType(activeTypeDeclaration);
			if (String.IsNullOrEmpty(propertyName) || declaration == null)
				return String.Empty;
			if (declaration is IInterfaceElement)
				return String.Empty;
			Hashtable checkedTypes = new Hashtable();
			ITypeElement implementor = GetImplementor(declaration, checkedTypes, STR_INotifyPropertyChanged);
			if (implementor == null)
				return String.Empty;

			IMethodElement onPropertyChangedMethod = GetOnPropertyChanged(declaration, ref implementor);
			if (onPropertyChangedMethod != null)
			{
				// A helper in the active type itself is always callable. One inherited from a base
				// type is callable only with an accepted visibility; otherwise the call is emitted
				// commented out.
				bool validVisibility = CodeAnalysis.TypeComparer.TypesAreEqual(ParserServices.SourceTreeResolver, declaration, implementor) || ValidVisibility(onPropertyChangedMethod.Visibility);
				return GetCallToMethod(onPropertyChangedMethod, propertyName, !validVisibility);
			}
			else if (CodeAnalysis.TypeComparer.TypesAreEqual(ParserServices.SourceTreeResolver, declaration, implementor))
			{
				return GetCodeRaisingEventDirectly(propertyName);
			}
			return String.Empty;
		}
		#endregion
	}
}
