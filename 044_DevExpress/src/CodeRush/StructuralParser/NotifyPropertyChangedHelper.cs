/*
 * Works out how generated code in a type should report a property change through
 * INotifyPropertyChanged. Each public entry point maps the given type to its project copy and
 * walks its ancestor lists to find the type that lists the interface. It then looks for the event
 * implementing the interface, there or in a base type, and for a method that raises it: by
 * scanning references to the event in source, or by parameter type for referenced assemblies. When
 * such a method is found, a call to it is built with arguments chosen from its parameter types.
 * When none is found but the active type itself holds the event, code raising the event directly
 * is built instead, returned as a code tree or as generated text with namespace markers appended.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.CodeRush.StructuralParser;
using System.CodeDom;

namespace DevExpress.CodeRush.StructuralParser
{
	public static class NotifyPropertyChangedHelper
	{
		/// <summary>
		/// The two short names go into generated code unqualified, while the two full names are
		/// only used to resolve and compare types.
		/// </summary>
		private const string STR_PropertyChanged = "PropertyChanged";
		private const string STR_PropertyChangedEventArgs = "PropertyChangedEventArgs";
		private const string STR_INotifyPropertyChanged = "System.ComponentModel.INotifyPropertyChanged";
		private const string STR_PropertyChangedEventArgsType = "System.ComponentModel.PropertyChangedEventArgs";

		/// <summary>
		/// Namespace marker appended after generated code that raises the event directly.
		/// </summary>
		private const string STR_ComponentModelNameSpace = "System.ComponentModel";

		/// <summary>
		/// A reference qualifies when it is a method reference with an Assignment or
		/// AssignmentExpression ancestor and no Property ancestor, so a reference inside a property
		/// accessor is never taken as the raising method.
		/// </summary>
		private static bool IsPropertyChangedMethodCall(IElement element)
		{
			IMethodReferenceExpression methodRef = element as IMethodReferenceExpression;
			if (methodRef == null)
				return false;

			if (methodRef.GetParent(LanguageElementType.Assignment, LanguageElementType.AssignmentExpression) == null)
				return false;

			IPropertyElement prop = methodRef.GetParent(LanguageElementType.Property) as IPropertyElement;
			if (prop != null)
				return false;

			return true;
		}

		/// <summary>
		/// Checks references to the event in order and returns the method holding the first one
		/// that qualifies. A reference whose parent is a variable declaration, such as a local
		/// copied from the event, is followed one step: references to that local in the same method
		/// are checked, and a qualifying one yields the method holding the declaration. Null
		/// inputs, no references or no match give null.
		/// </summary>
		private static IMethodElement GetOnPropertyChangedFromSource(ITypeElement declaration, IEventElement implementor, ITypeElement activeType)
		{
			if ((declaration == null) || (implementor == null))
				return null;


			ReferenceSearcher searcher = new ReferenceSearcher();

			IElementCollection eventReferences = searcher.FindLiteReferences(declaration, implementor);

			if ((eventReferences == null) || (eventReferences.Count == 0))
				return null;

			foreach (IElement reference in eventReferences)
			{ 
				if (IsPropertyChangedMethodCall(reference) == true)
					return reference.ParentMethod;

				IVariableDeclarationStatement declarationStatement = reference.Parent as IVariableDeclarationStatement;
				if (declarationStatement != null)
				{
					IElementCollection variableReferences = searcher.FindLiteReferences(declarationStatement.ParentMethod, declarationStatement);
					if (variableReferences != null)
					{
						foreach (IElement varReference in variableReferences)
						{
							if (IsPropertyChangedMethodCall(varReference) == true)
								return reference.ParentMethod;
						}

					}

				}

			}

			return null;

		}

		/// <summary>
		/// Only qualified references count: an expression with no Source yields null, so a bare
		/// name in an Implements list is not resolved.
		/// </summary>
		private static IMemberElement GetMemberFromImplemet(ISourceTreeResolver resolver, IExpression expr)
		{
			IReferenceExpression reference = expr as IReferenceExpression;
			if (reference == null)
				return null;

			IExpression source = reference.Source;
			if (source == null)
				return null;

			return resolver.GetDeclaration(reference) as IMemberElement;
		}

		/// <summary>
		/// A candidate must have the same element type as the interface member, and matches either
		/// by signature or when one of its Implements expressions resolves to exactly that
		/// interface member. The first match in member order wins.
		/// </summary>
		private static IMemberElement GetImplementorMember(IMemberElement interfaceMember, ITypeElement implementor)
		{
			if ((interfaceMember == null) || (implementor == null))
				return null;

			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			foreach (IMemberElement member in implementor.Members)
			{
				if (interfaceMember.ElementType == member.ElementType)
				{
					if (SignatureHelper.SignaturesMatch(resolver, member as IWithParameters, interfaceMember as IWithParameters, true))
						return member;

					if (member.Implements != null)
					{
						foreach (IExpression impl in member.Implements)
						{ 
							if (GetMemberFromImplemet(resolver, impl) == interfaceMember)
								return member;
						}
					}
				}


			}

			return null;
		}

		/// <summary>
		/// Yields SecondaryAncestors first and then PrimaryAncestor; a null type yields nothing.
		/// </summary>
		private static IEnumerable<ITypeReferenceExpression> GetAncestors(ITypeElement activeType)
		{
			if (activeType != null)
			{
				if (activeType.SecondaryAncestors != null)
				{
					foreach (ITypeReferenceExpression ancestor in activeType.SecondaryAncestors)
						yield return ancestor;
				}

				if (activeType.PrimaryAncestor != null)
					yield return activeType.PrimaryAncestor;
			}
		}

		/// <summary>
		/// Depth-first search for the type whose own ancestor list holds the interface: when an
		/// interface ancestor passes Is for the name, the type at the current level is returned,
		/// not the interface. Other interfaces are not descended into, and class ancestors are
		/// searched recursively. typesCache records each visited declaration, so a type reached by
		/// two paths is processed once, and callers pass a fresh Hashtable per search. Example: for
		/// C : B and B : INotifyPropertyChanged, starting at C returns B.
		/// </summary>
		private static ITypeElement GetImplementor(ITypeElement activeType, Hashtable typesCache, string fullInterfaceName)
		{
			foreach (ITypeReferenceExpression baseRef in GetAncestors(activeType))
			{
				if (baseRef != null)
				{
					ITypeElement baseType = ((IElement)baseRef).GetDeclaration(false) as ITypeElement;
					if (baseType != null)
					{
						if (typesCache.Contains(baseType))
							continue;

						typesCache.Add(baseType, baseType);

						if (baseType is IInterfaceElement)
						{
							if (baseType.Is(fullInterfaceName))
								return activeType;

							continue;
						}

						ITypeElement resultType = GetImplementor(baseType, typesCache, fullInterfaceName);
						if (resultType != null)
							return resultType;
					}
				}
			}

			return null;

		}

		/// <summary>
		/// Used where no source can be scanned: returns the first method, in member order, with any
		/// non-generic parameter whose resolved type equals PropertyChangedEventArgs as resolved
		/// from the declaration. Gives null when that type cannot be resolved.
		/// </summary>
		private static IMethodElement GetOnPropertyChangedFromMetaData(ITypeElement declaration)
		{
			if ((declaration == null) || (declaration.Members == null))
				return null;

			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;

			ITypeElement paramType = resolver.ResolveType(declaration, STR_PropertyChangedEventArgsType) as ITypeElement;
			if (paramType == null)
				return null;

			foreach (IMemberElement member in declaration.Members)
			{
				IMethodElement method = member as IMethodElement;
				if (method != null)
				{
					if ((method.Parameters != null) && (method.Parameters.Count > 0))
					{
						foreach (IParameterElement parameter in method.Parameters)
						{
							if ((parameter != null) && (parameter.Type != null) && (!(parameter.Type as IGenericExpression).IsGeneric))
							{
								ITypeElement type = resolver.ResolveType(parameter.Type) as ITypeElement;
								if (TypeComparer.TypesAreEqual(resolver, type, paramType))
									return method;
							}
						}

					}
				}
			}

			return null;

		}

		/// <summary>
		/// Private and any other visibility give false; callers check this only for a method found
		/// on a type other than the active one.
		/// </summary>
		static bool ValidVisibility(MemberVisibility visibility)
		{
			return (visibility == MemberVisibility.Public) || (visibility == MemberVisibility.Protected) || (visibility == MemberVisibility.Internal) || (visibility == MemberVisibility.ProtectedInternal);
		}

		/// <summary>
		/// Resolves the interface from the declaration's context and takes its first member as the
		/// event. Returns null if the interface cannot be resolved, has no members or its first
		/// member is not an event; otherwise returns the declaration's implementing member, if any.
		/// </summary>
		private static IEventElement GetPropertyChangedImplementor(ITypeElement declaration)
		{
			IInterfaceElement propertyChangedInterface = ParserServices.SourceTreeResolver.ResolveType(declaration, STR_INotifyPropertyChanged) as IInterfaceElement;
			if (propertyChangedInterface == null)
				return null;

			IEventElement memberInterface = ((propertyChangedInterface.Members == null) || (propertyChangedInterface.Members.Count == 0)) ? null : propertyChangedInterface.Members[0] as IEventElement;
			if (memberInterface == null)
				return null;

			return GetImplementorMember(memberInterface, declaration) as IEventElement;
		}

		/// <summary>
		/// declaration is passed by reference: when the event is found only in a base type,
		/// declaration is rebound to that base type, and callers compare it with the active type
		/// afterward. Whether the method is then searched in source or in metadata depends on that
		/// rebound type.
		/// </summary>
		private static IMethodElement GetOnPropertyChanged(ITypeElement activeType, ref ITypeElement declaration)
		{
			IEventElement impl =  GetPropertyChangedImplementor(declaration);
			if (impl == null)
				impl = GetPropertyChangedImplementorFromBaseClasses(ref declaration);

			if (impl == null) return null;

			if (declaration.InReferencedAssembly)
				return GetOnPropertyChangedFromMetaData(declaration);

			return GetOnPropertyChangedFromSource(declaration, impl, activeType);
		}

		/// <summary>
		/// Checks the types from ResolveAllBaseTypes in order and stops at the first one that
		/// implements the event; declaration changes only on success.
		/// </summary>
		private static IEventElement GetPropertyChangedImplementorFromBaseClasses(ref ITypeElement declaration)
		{
			if (declaration == null) return null;
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			ITypeElement[] baseTypes = resolver.ResolveAllBaseTypes(declaration);
			if (baseTypes == null || baseTypes.Length == 0) return null;
			foreach (ITypeElement type in baseTypes)
			{
				IEventElement impl = GetPropertyChangedImplementor(type);
				if (impl != null)
				{
					declaration = type;
					return impl;
				}
			}
			return null;
		}

		/// <summary>
		/// For Basic, builds a RaiseEvent of PropertyChanged with this and a new
		/// PropertyChangedEventArgs. For other languages, builds the same call wrapped in a check
		/// that PropertyChanged is not null, since invoking a null delegate throws there.
		/// propertyName is inserted as an element reference, so it appears in the output exactly as
		/// passed.
		/// </summary>
		private static LanguageElement GetCodeRaisingEventElementDirectly(string propertyName)
		{
			LanguageElement result;
			if (ParserServices.LanguageService.IsBasic)
			{
				MethodCallExpression methodCall = new MethodCallExpression(new MethodReferenceExpression(STR_PropertyChanged));
				methodCall.AddArgument(new ThisReferenceExpression());
				ExpressionCollection argumentValue = new ExpressionCollection();
				argumentValue.Add(new ElementReferenceExpression(propertyName));
				methodCall.AddArgument(new ObjectCreationExpression(new TypeReferenceExpression(STR_PropertyChangedEventArgs), argumentValue));
				result = new RaiseEvent(methodCall);
			}
			else
			{
				MethodCall methodCall = new MethodCall(new MethodReferenceExpression(STR_PropertyChanged));
				methodCall.AddArgument(new ThisReferenceExpression());
				ExpressionCollection argumentValue = new ExpressionCollection();
				argumentValue.Add(new ElementReferenceExpression(propertyName));
				methodCall.AddArgument(new ObjectCreationExpression(new TypeReferenceExpression(STR_PropertyChangedEventArgs), argumentValue));
				LanguageElementCollection trueStatements = new LanguageElementCollection();
				trueStatements.Add(methodCall);
				RelationalOperation operation = new RelationalOperation(new ElementReferenceExpression(STR_PropertyChanged), RelationalOperator.Inequality, new PrimitiveExpression("null"));
                result = new If(operation, trueStatements);
			}
			return result;
		}

		private static string GetCodeRaisingEventDirectly(string propertyName)
		{
			LanguageElement element = GetCodeRaisingEventElementDirectly(propertyName);
			if (element == null)
				return string.Empty;

			// The trailing line terminator is removed first so that the System.ComponentModel
			// marker follows the code directly.
			return ParserServices.StringService.RemoveTrailingLineTerminator(ParserServices.LanguageService.GenerateElement(element)) + AddNamespace(STR_ComponentModelNameSpace);
		}

		/// <summary>
		/// Example: System.ComponentModel gives «AddNamespace(System.ComponentModel)»; a null or
		/// empty name gives an empty string and so no marker.
		/// </summary>
		private static string AddNamespace(string name)
		{
			if (string.IsNullOrEmpty(name))
				return string.Empty;

			return string.Format("«AddNamespace({0})»", name);
		}

		/// <summary>
		/// Gives an empty string when the method has no parameters, a parameter type does not
		/// resolve or an argument cannot be built. With needComment, the call is emitted as a
		/// comment preceded by a comment line about visibility. One namespace marker is appended
		/// per parameter whose type has a parent namespace, so two string parameters add the System
		/// marker twice.
		/// </summary>
		private static string GetCallToMethod(IMethodElement method, string propertyName, bool needComment)
		{
	
			Dictionary<IParameterElement, ITypeElement> paramTypes = GetParamTypes(method);

			if ((paramTypes == null) || (paramTypes.Count == 0))
				return string.Empty;

			MethodCall methodCall = GetCallElementToMethod(method, propertyName);
			if (methodCall == null)
				return string.Empty;

			string result = ParserServices.LanguageService.GenerateElement(methodCall);
			result = ParserServices.StringService.RemoveTrailingLineTerminator(result);
	
			if (needComment)
			{
				string comment = ParserServices.LanguageService.GetComment("The method is unavailable in the current class due to its visibility level.");
				comment = ParserServices.StringService.AddLineTerminatorIfNecessery(comment);
				result = comment + ParserServices.LanguageService.GetComment(result);
				result = ParserServices.StringService.RemoveLastLineTerminator(result);
			}

			foreach (ITypeElement type in paramTypes.Values)
			{
				if (type.ParentNamespace != null)
				{
					result += AddNamespace(type.ParentNamespace.FullName);
				}
			}

			return result;
		}

		/// <summary>
		/// Builds one argument per resolved parameter and wraps ref or out parameters in a
		/// direction expression; any argument that cannot be built makes the whole result null.
		/// </summary>
		private static MethodCall GetCallElementToMethod(IMethodElement method, string propertyName)
		{
			Dictionary<IParameterElement, ITypeElement> paramTypes = GetParamTypes(method);
			if ((paramTypes == null) || (paramTypes.Count == 0))
				return null;

			MethodCall methodCall = new MethodCall(new MethodReferenceExpression(method.Name));

			foreach (IParameterElement parameter in paramTypes.Keys)
			{
				Expression argument = GetArgument(parameter, paramTypes, propertyName);
				if (argument == null)
					return null;

				if (parameter.Direction != ArgumentDirection.In)
					argument = new ArgumentDirectionExpression(parameter.Direction, argument);

				methodCall.AddArgument(argument);

			}

			return methodCall;
		}

		/// <summary>
		/// Choice by parameter type: PropertyChangedEventArgs gets a new
		/// PropertyChangedEventArgs(name), object gets this, an in string gets the name, and
		/// anything else gets the generator's default value text. Example: Raise(object sender,
		/// PropertyChangedEventArgs e) becomes Raise(this, new PropertyChangedEventArgs(name)).
		/// </summary>
		private static Expression GetArgument(IParameterElement parameter, Dictionary<IParameterElement, ITypeElement> paramTypes, string propertyName)
		{

			if ((paramTypes == null) || (parameter == null) || (string.IsNullOrEmpty(propertyName)))
				return null;

			ITypeElement paramType = paramTypes[parameter];

			if (IsPropertyChangedEventArgsType(paramType))
			{
				ExpressionCollection argumentValue = new ExpressionCollection();
				argumentValue.Add(new ElementReferenceExpression(propertyName));
				return new ObjectCreationExpression(new TypeReferenceExpression(STR_PropertyChangedEventArgs), argumentValue);

			}

			if (paramType.FullName == "System.Object")
				return new ThisReferenceExpression();

			// The string rule is skipped when any parameter is of PropertyChangedEventArgs type,
			// so Notify(string text, PropertyChangedEventArgs e) passes the default value for text
			// and the name only inside the event args.
			if (paramType.FullName == "System.String" && parameter.Direction == ArgumentDirection.In && !ContainsPropertyChangedEventArgsType(paramTypes))
				return new ElementReferenceExpression(propertyName);

			string defValue = DefaultValueGenerator.GenerateDefaultValueForType(paramType);
			return new ElementReferenceExpression(defValue);
		}

		private static bool ContainsPropertyChangedEventArgsType(Dictionary<IParameterElement, ITypeElement> paramTypes)
		{
			foreach (ITypeElement type in paramTypes.Values)
			{
				if (IsPropertyChangedEventArgsType(type))
					return true;
			}

			return false;

		}

		private static bool IsPropertyChangedEventArgsType(ITypeElement paramType)
		{
			return (paramType != null) && (paramType.FullName == STR_PropertyChangedEventArgsType);
		}

		/// <summary>
		/// A null parameter or one whose type does not resolve makes the whole result null. A
		/// method with no parameters yields an empty map, which callers treat as no call.
		/// </summary>
		private static Dictionary<IParameterElement, ITypeElement> GetParamTypes(IMethodElement method)
		{
			if (method == null)
				return null;

			Dictionary<IParameterElement, ITypeElement> paramTypes = new Dictionary<IParameterElement, ITypeElement>();

			foreach (IParameterElement parameter in method.Parameters)
			{
				if (parameter == null)
					return null;

				ITypeElement parameterType = ParserServices.SourceTreeResolver.ResolveType(parameter.Type) as ITypeElement;
				if (parameterType == null)
					return null;

				paramTypes[parameter] = parameterType;
			}

			return paramTypes;
		}

		/// <summary>
		/// Returns the element with the same full name from the declaration's project when one
		/// exists, else the declaration itself.
		/// </summary>
		private static ITypeElement GetProjectType(ITypeElement typeDeclaration)
		{
			if (typeDeclaration == null)
				return null;

			IProjectElement project = typeDeclaration.Project;
			ITypeElement projectType = (project == null) ? null : project.FindElementByFullName(typeDeclaration.FullName) as ITypeElement;

			if (projectType == null)
				return typeDeclaration;

			return projectType;
		}

		/// <summary>
		/// True when the type that lists the interface is the active type and has an implementing
		/// event, or when a raising method can be found for that type or its base types. Interfaces
		/// and unresolved types give false.
		/// </summary>
		public static bool CanUseNotifyPropertyChange(ITypeElement activeTypeDeclaration)
		{
			ITypeElement activeType = GetProjectType(activeTypeDeclaration);

			if (activeType == null)
				return false;

			if (activeType is IInterfaceElement)
				return false;

			Hashtable cache = new Hashtable();

			ITypeElement propertyChangedInterface = GetImplementor(activeType, cache, STR_INotifyPropertyChanged);
			if ((propertyChangedInterface == null) || (propertyChangedInterface.Members == null))
				return false;

			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;

			if (TypeComparer.TypesAreEqual(resolver, activeType, propertyChangedInterface) && (GetPropertyChangedImplementor(propertyChangedInterface) != null))
				return true;

			return GetOnPropertyChanged(activeType, ref propertyChangedInterface) != null;

		}

		/// <summary>
		/// Gives text only when a raising method is found or, failing that, when the active type
		/// itself holds the event; otherwise it gives an empty string.
		/// </summary>
		public static string GetOnPropertyChangedCallFor(ITypeElement activeTypeDeclaration, string propertyName)
		{
			ITypeElement activeType = GetProjectType(activeTypeDeclaration);

			if ((string.IsNullOrEmpty(propertyName)) || (activeType == null))
				return string.Empty;

			if (activeType is IInterfaceElement)
				return string.Empty;

			Hashtable cache = new Hashtable();
			ITypeElement propertyChangedInterface = GetImplementor(activeType, cache, STR_INotifyPropertyChanged);

			if (propertyChangedInterface == null)
				return string.Empty;

			IMethodElement propChangedMethod = GetOnPropertyChanged(activeType, ref propertyChangedInterface);

			if (propChangedMethod != null)
			{
				bool needComment = false;

				ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
				// Compared after GetOnPropertyChanged may have moved propertyChangedInterface to a
				// base type, so isBase means the active type itself holds the event. A method on
				// another type with a visibility that fails ValidVisibility is emitted commented
				// out.
				bool isBase = TypeComparer.TypesAreEqual(resolver, activeType, propertyChangedInterface);

				if (!isBase)
					needComment = !ValidVisibility(propChangedMethod.Visibility);

				return GetCallToMethod(propChangedMethod, propertyName, needComment);

			}
			else
			{
				ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
				bool isBase = TypeComparer.TypesAreEqual(resolver, activeType, propertyChangedInterface);

				if (isBase)
					return GetCodeRaisingEventDirectly(propertyName);

			}

			return string.Empty;

		}

		/// <summary>
		/// Follows the same search as GetOnPropertyChangedCallFor but returns the code tree, with
		/// no visibility check and no namespace markers.
		/// </summary>
		public static LanguageElement GetOnPropertyChangedCallElement(ITypeElement activeTypeDeclaration, string propertyName)
		{

			ITypeElement activeType = GetProjectType(activeTypeDeclaration);

			if ((string.IsNullOrEmpty(propertyName)) || (activeType == null))
				return null;

			if (activeType is IInterfaceElement)
				return null;

			Hashtable cache = new Hashtable();
			ITypeElement propertyChangedInterface = GetImplementor(activeType, cache, STR_INotifyPropertyChanged);

			if (propertyChangedInterface == null)
				return null;

			IMethodElement propChangedMethod = GetOnPropertyChanged(activeType, ref propertyChangedInterface);

			if (propChangedMethod != null)
			{
				return GetCallElementToMethod(propChangedMethod, propertyName);
			}
			else
			{
				ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
				bool isBase = TypeComparer.TypesAreEqual(resolver, activeType, propertyChangedInterface);

				if (isBase)
				{
					return GetCodeRaisingEventElementDirectly(propertyName);
				}
			}

			return null;
		}

	}
}
