using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;
using Debug=System.Diagnostics.Debug;

namespace DevExpress.CodeRush.StructuralParser
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class LiteModelUtils
	{
		#region Constants
		const char CHAR_Separator            = '.';
		const char CHAR_AccentChar           = (char)0x60;
		const char CHAR_OpenTypeArguments    = '<';
		const char CHAR_CloseTypeArguments   = '>';
		const char CHAR_ArgumentsSeparator   = ',';
		const string STR_ArrayModifier       = "[]";
		const string STR_Dot                 = ".";
		const string STR_SystemIDisposable   = "System.IDisposable";
		const string STR_ComImportAttribute  = "System.Runtime.InteropServices.ComImportAttribute";
		const string STR_GuidAttribute       = "System.Runtime.InteropServices.GuidAttribute";
		const string STR_ComImport           = "ComImport";
		const string STR_Guid                = "Guid";
		#endregion

		private LiteModelUtils()
		{
		}

		#region Utilities

		#region FormSignaturePart
		private static string FormSignaturePart(string baseName, int paramsCount)
		{
			return paramsCount == 0 
				? baseName 
				: baseName + "`" + paramsCount;			
		}
		#endregion

		private static bool NameIsComposite(string name)
		{
			return (name != null) && (name.IndexOf(CHAR_Separator) > -1);
		}

		private static void CollectTypesOrNamespaces(IElementCollection collection, ICollection elements, bool findRecursive)
		{
			if (elements == null)
				return;

			IEnumerator enumerator = elements.GetEnumerator();
			while (enumerator.MoveNext())
			{
				IElement element = enumerator.Current as IElement;
				if (element == null)
					continue;

				if (ElementFilters.IsTypeOrNamespace(element))
				{
					collection.Add(element);
					if (findRecursive)
						CollectTypesOrNamespaces(collection, element, findRecursive);
					continue;
				}
				IEventElement eventElement = element as IEventElement;
				if (eventElement != null)
					CollectTypesOrNamespaces(collection, eventElement.ImplicitElements, findRecursive);
			}			
		}
		private static void CollectTypesOrNamespaces(IElementCollection collection, IElement element, bool findRecursive)
		{
			if ((collection == null) || (element == null))
				return;

			if (ElementFilters.IsTypeOrNamespace(element))
			{
				ITypeElement typeElement = element as ITypeElement;
				if (typeElement != null)
				{
					CollectTypesOrNamespaces(collection, typeElement.Members, findRecursive);
					return;
				}
				INamespaceElement namespaceElement = element as INamespaceElement;
				if (namespaceElement != null)
				{
					CollectTypesOrNamespaces(collection, namespaceElement.Types, findRecursive);
					CollectTypesOrNamespaces(collection, namespaceElement.Namespaces, findRecursive);
					return;
				}
			}
			else if (element is ISourceFile)
			{
				IElementCollection list = GetFileElements(element as ISourceFile);
				CollectTypesOrNamespaces(collection, list, findRecursive);
			}
		}
		private static IElementCollection GetFileLiteElements(ISourceFile sourceFile)
		{
			IProjectElement project = sourceFile.Project;
			if(project == null)
				return null;
			ProjectSourceModelCache sourceModel = project.SourceModel as ProjectSourceModelCache;
			if(sourceModel == null || sourceModel.FileTables == null)
				return null;
			FileReferencesCache fileCache = sourceModel.FileTables[sourceFile] as FileReferencesCache;
			if(fileCache == null)
				return null;
			return fileCache.LiteElements;
		}
		private static IElementCollection GetFileElements(ISourceFile sourceFile)
		{
			IElementCollection elements = LiteModelUtils.GetFileLiteElements(sourceFile);
			if(elements != null)
				return elements;
			return sourceFile.Children;
		}

		private static void CollectTypes(IElementCollection collection, ITypeElement element, bool findRecursive)
		{
			if ((collection == null) || (element == null) || (element.Members == null))
				return;

			IMemberElementCollection members = element.Members;
			int memberCount = members.Count;
			for (int i = 0; i < memberCount; i++)
			{
				ITypeElement memberType = members[i] as ITypeElement;
				if (memberType != null)
				{
					collection.Add(memberType);
					if (findRecursive)
						CollectTypes(collection, memberType, findRecursive);
				}
			}
		}

		private static IElement FindInElement(IElement start, string[] names, int startIdx, bool caseSensitive)
		{
			if ((start == null) || (names == null) || (startIdx < 0) || (startIdx >= names.Length))
				return null;

			string curName = string.Empty;
			IElement curElement = start;
			IEnumerable<IElement> curList = start.AllChildren;
			if (curList == null)
				return null;
			
			for (int i = startIdx; i < names.Length; i++)
			{
				curElement = null;
				curName = names[i];
				// Check for extern blocks.
				foreach (IElement element in curList)
				{
					if (IsExternDeclarationScopeElement(element))
					{
						IElement declaration = FindInElement(element, names, i, caseSensitive);
						if ((declaration != null) && (element != declaration))
							return declaration;
					}
					if (!NamesMatch(element, curName, caseSensitive))
						continue;
					curElement = element;
					break;
				}
				if (curElement == null)
					return null;
				curList = curElement.AllChildren;
			}
			return curElement;
		}

		private static IElement FindLocalDeclarationInNodes(IEnumerable nodes, string name, bool isCaseSensitive)
		{
			if (nodes == null)
				return null;

			IBaseVariable baseVar;

			foreach (object node in nodes)
			{
				IElement element = node as IElement;
				baseVar = element as IBaseVariable;

				if (baseVar != null)
				{
					if (NamesMatch(baseVar, name, isCaseSensitive))
						return baseVar;
				}

				if (element is IQueryExpressionBase)
				{
					baseVar = FindLocalDeclarationInNodes(element.AllChildren, name, isCaseSensitive) as IBaseVariable;
					if (baseVar != null)
						return baseVar;
				}
			}

			return null;
		}

		private static IElement FindMethodImplicitLocalDeclaration(IMethodElement method, string name)
		{
			if (method == null)
				return null;
			if (!method.HasImplicitVariable)
				return null;
			if(NamesMatch(method.ImplicitVariable, name))
				return method.ImplicitVariable;
			return null;
		}

		private static IElement FindImplicitLocalDeclaration(IElement scope, string name) 
		{
			if (scope is IMethodElement) 
			{
			  return FindMethodImplicitLocalDeclaration(scope as IMethodElement, name);
			}

			return null;
		}

		private static void CollectElements(IElementCollection list, IElement element, IElementFilter filter)
		{
			CollectElements(list, element, false, filter);
		}

		internal static void CollectElements(IElementCollection list, IElement element, bool findRecursive, IElementFilter filter)
		{
			if ((list == null) || (element == null) || (element.Children == null))
				return;
			if (findRecursive && (filter.Apply(element)))
				list.Add(element);
			IElementCollection children = element.Children;
			if (children == null)
				return;
			int childrenCount = children.Count;
			for(int i = 0; i < childrenCount; i++)
			{
				IElement child = element.Children[i];
				if (filter.Apply(child))
				{
					if (!findRecursive)
						list.Add(child);
					if (findRecursive)
						CollectElements(list, child, findRecursive, filter);
				}
			}
		}
		private static IElement FindFieldDeclaration(IElement scope, IElement reference)
		{
			if ((scope == null) || (reference == null))
				return null;

			while ((scope is ITypeElement))
			{
				IElement result = FindFieldInType(scope as ITypeElement, reference);
				if(result != null)
					return result;
				scope = scope.ParentType;
			}
			return null;
		}
		private static IElement FindFieldInType(ITypeElement scope, IElement reference)
		{
			if((scope == null) || (reference == null))
				return null;
			return FindLocalDeclarationInNodes(scope.Members, GetSignaturePart(reference), LiteModelUtils.IsCaseSensitive(scope));
		}
		private static bool IsGlobalQualifiedAliasExpr(IQualifiedAliasExpression expr)
		{
			return (expr != null) && (expr.IsGlobal);
		}

		private static bool AreValidEventAttributes(IMethodElement method)
		{
			if ((method.IsActivatedGeneric) || (method.IsConstructor) || (method.IsDestructor) ||
				(method.IsExplicitInterfaceMember) || (method.IsExtern) || (method.IsOverride))
				return false;
			return true;
		}

		#region IsValidParameterType
		private static bool IsValidParameterType(IParameterElement param, string typeName)
		{
			if (param == null || typeName == null)
				return false;
			if (param.Type == null)
				return false;
			ITypeReferenceExpression paramType = param.Type;
			if (paramType == null)
				return false;
			ITypeReferenceExpression elementType = paramType.GetElementType();
			ITypeElement type = ParserServices.SourceTreeResolver.ResolveType (elementType) as ITypeElement;
			if (type == null)
				return false;
			return type.Is (typeName);
		}
		#endregion

		private static bool ParametersHaveEventSignature(IMethodElement method)
		{
			if(method.Parameters.Count == 1)
			{
				IParameterElement param = method.Parameters[0];
				return IsValidParameterType(param, "System.EventArgs");
			}
			if(method.Parameters.Count == 2)
			{
				IParameterElement senderParam = method.Parameters[0];
				IParameterElement eventManagerParam = method.Parameters[1];
				return IsValidParameterType(senderParam, "System.Object");
			}
			return false;
		}

		private static IElementCollection GetMethodReferences(IMethodElement method)
		{
			if(method == null)
				return null;
			ITypeElement methodParent = method.ParentType;
			if(methodParent == null)
				return null;
			ITypeElement snapshotTypeElement = 
				FindElementInSnapshotStructure(methodParent) as ITypeElement;
			if(snapshotTypeElement != null)
				methodParent = snapshotTypeElement;
			ReferenceSearcher searcher = new ReferenceSearcher(ParserServices.LanguageService);
			IElementCollection allReferences = new IElementCollection();
			if (methodParent.Files != null)
			{
				foreach (ISourceFile file in methodParent.Files)
				{
					IElementCollection refs = searcher.FindLiteReferences(file, method, 1);
					if ((refs != null) && (refs.Count >= 1))
						allReferences.AddRange(refs);
				}
			}
			ProjectElement project = methodParent.Project as ProjectElement;
			if(project != null && project.IsWebApplication)
			{
				IElementCollection refs = searcher.FindLiteReferences(project, method, 1);
				if ((refs != null) && (refs.Count >= 1))
					allReferences.AddRange(refs);
			}
			return allReferences;
		}

		public static bool IsCatchVariable(IElement element)
		{
			if(element == null)
				return false;
			ICatchStatement catchStatement = element.Parent as ICatchStatement;
			if(catchStatement == null)
				return false;
			return (catchStatement != null) && (catchStatement.ExceptionVariable == element);
		}

		private static bool IsForLoopIterator(IElement declaration)
		{
			if(declaration == null)
				return false;
			IForStatement forStatement = declaration.Parent as IForStatement;
			if((forStatement == null) || (forStatement.Initializers == null))
				return false;
			return forStatement.Initializers.Contains(declaration);
		}

		private static bool IsForEachLoopIterator(IElement declaration)
		{
			if(declaration == null)
				return false;
			IForEachStatement forEachStatement = declaration.Parent as IForEachStatement;
			if((forEachStatement == null) || (forEachStatement.LoopVariable == null))
				return false;
			return forEachStatement.LoopVariable == declaration;
		}

		private static bool IsIDisposableInUsingStatement(IElement declaration)
		{
			if(declaration == null)
				return false;
			IUsingStatement usingStatement = declaration.GetParent(LanguageElementType.UsingStatement) as IUsingStatement;
			if(usingStatement == null)
				return false;
			IVariableDeclarationStatement variable = declaration as IVariableDeclarationStatement;
			if (variable == null)
				variable = declaration.GetParent(LanguageElementType.Variable) as IVariableDeclarationStatement;
			if (variable == null)
				return false;
			IExpression expression = GetExpression(variable);
			if(!(expression is IObjectCreationExpression))
				return false;
			return IsValidIDisposableType(variable);
		}

		private static IExpression GetExpression(IVariableDeclarationStatement variable)
		{
			if(variable == null)
				return null;
			IExpression result = variable.Expression;
			while(result is IParenthesizedExpression)
				result = (result as IParenthesizedExpression).Expression;
			return result;
		}

		private static bool IsValidIDisposableType(IVariableDeclarationStatement variable)
		{
			if (variable == null)
				return false;
			ITypeReferenceExpression type = null;
			if (variable is IImplicitVariable)
			{
				IObjectCreationExpression expression = variable.Expression as IObjectCreationExpression;
				if(expression != null)
					type = expression.ObjectType;
			}
			else
				type = variable.Type;
			return IsValidIDisposableType(type);
		}

		private static bool IsValidIDisposableType(ITypeReferenceExpression type)
		{
			if(type == null)
				return false;
			ITypeElement declaration = ParserServices.SourceTreeResolver.ResolveType(type) as ITypeElement;
			if(declaration == null)
				return false;
			return declaration.Is(STR_SystemIDisposable);
		}
		#endregion

		#region API

		#region Semantic API

		public static bool IsStatementScopeDeclaration(IElement declaration)
		{
			if(declaration == null)
				return false;
			if(IsCatchVariable(declaration))
				return true;
			if(IsForLoopIterator(declaration))
				return true;
			if(IsForEachLoopIterator(declaration))
				return true;
			if(IsIDisposableInUsingStatement(declaration))
				return true;
			return false;
		}
		public static bool IsExplicitImplementer(IExpression expression)
		{
			IMemberElement member;
			return IsExplicitImplementer(expression, out member);
		}
		public static bool IsExplicitImplementer(IExpression expr, out IMemberElement member)
		{
			member = null;
			if (expr == null)
				return false;
			member = expr.Parent as IMemberElement;
			if ((member == null) || (!member.IsExplicitInterfaceMember))
				return false;
			IExpressionCollection implements = member.Implements;
			if (implements == null)
				return false;
			return implements.IndexOf (expr) >= 0;
		}

		public static bool IsHandlesExpression(IExpression expr)
		{
			if (expr == null)
				return false;
			IMethodElement method = expr.Parent as IMethodElement;
			if (method == null)
				return false;
			IExpressionCollection list = method.HandlesExpressions;
			if (list == null)
				return false;
			return list.IndexOf (expr) >= 0;
		}

		private static bool EventSubscriptionExists(IMethodElement method)
		{
			IElementCollection references = GetMethodReferences(method);
			if (references == null)
				return false;
			foreach (IElement element in references)
			{
				IExpression	expression = element as IExpression;
				IMemberElement memberElement;
				if ((expression != null) &&
					!IsExplicitImplementer(expression, out memberElement) &&
					(GetMethodGroupReference(expression) != null))
				{
					return true;
				}
			}
			return false;
		}

		private static IExpression GetEventNameExpression(IExpressionCollection arguments)
		{
			if ((arguments == null) || (arguments.Count < 1))
				return null;
			if ((arguments.Count == 1) && 
				ParserServices.IsInCSharp(arguments[0]))
			{
				return arguments[0];
			}
			if ((arguments.Count == 2) && 
				(ParserServices.IsInCPlusPlus(arguments[1])))
			{
				return arguments[1];
			}
			return null;
		}

		public static bool IsSourceExpression(IElement element)
		{
			if (element == null)
				return false;
			IWithSource withSource = element.Parent as IWithSource;
			if (withSource == null)
				return false;
			return withSource.Source == element;
		}

		private static IAssignmentStatement ValidateAssignment(IMethodElement method, IAssignmentStatement assignment)
		{
			if ((method == null) || (assignment == null))
				return null;
			IExpression eventName = null;
			IExpression right = assignment.Expression;
			if(right is IObjectCreationExpression)
			{
				eventName = GetEventNameExpression(((IObjectCreationExpression)right).Arguments);
			}
			else if(right is IElementReferenceExpression)
			{
				eventName = right;
			}
			if(eventName == null)
				return null;
			if((eventName is IElementReferenceExpression) && (eventName.Name != method.Name))
				return null;
			if((eventName.FindChildByName(method.Name) == null) && (eventName.Name != method.Name))
				return null;
			return assignment;
		}

		private static IAssignmentStatement GetEventAssignment(IMethodElement method, IElement reference)
		{
			if ((method == null) || (reference == null))
				return null;
			IAssignmentStatement handlerAssignment = reference.GetParent(LanguageElementType.Assignment) as IAssignmentStatement;
			if (handlerAssignment == null)
				return null;
			return ValidateAssignment(method, handlerAssignment);
		}

		private static bool IsDefaultConstructor(IElement element)
		{
			if (element == null)
				return false;
			if (!ElementFilters.IsConstructor(element))
				return false;
			IWithParameters parametrized = element as IWithParameters;
			return (parametrized != null) && ((parametrized.Parameters == null) || (parametrized.Parameters.Count == 0));
		}

		private static IElement GetDefaultConstructor(IElementCollection constructors)
		{
			if(constructors == null)
				return null;
			foreach(IElement constructor in constructors)
			{
				if(IsDefaultConstructor(constructor))
					return constructor;
			}
			return null;
		}

		private static ITypeElement GetElementType(ISourceTreeResolver resolver, IElement type)
		{
			if(type == null)
				return null;
			ITypeElement typeElement = type as ITypeElement;
			if(typeElement != null)
				return typeElement;
			ITypeReferenceExpression typeRef = type as ITypeReferenceExpression;
			if(typeRef != null)
			{
				if(typeRef.HasElementType)
				{
					ITypeReferenceExpression elementType = typeRef.GetElementType();
					return resolver.ResolveType(elementType) as ITypeElement;
				}
				if(typeRef.IsNullable)
				{
					ITypeReferenceExpression baseType = typeRef.BaseType;
					if(baseType == null)
						return null;
					ITypeElement nullableType = resolver.ResolveCoreType(typeRef, "System.Nullable`1");
					if(nullableType == null)
						return null;
					LiteTypeReferenceExpressionCollection typeArguments = new LiteTypeReferenceExpressionCollection();
					typeArguments.Add(baseType);
					nullableType = GenericElementActivator.ActivateMemberIfNeeded(resolver, nullableType, null, typeArguments, new Hashtable()) as ITypeElement;
					return nullableType;
				}
			}
			return null;
		}

		private static IElement GetBaseDefaultConstructor(ISourceTreeResolver resolver, Hashtable checkedTypes, ITypeElement type)
		{
			if(type == null)
				return null;
			string typeName = type.FullName;
			if(checkedTypes.Contains(typeName))
				return null;
			checkedTypes.Add(typeName, type);
			ITypeElement[] baseTypes = resolver.ResolveBaseTypes(type);
			if(baseTypes == null)
				return null;
			foreach(ITypeElement baseType in baseTypes)
			{
				IElementCollection constructors = LiteModelUtils.GetConstructorsFromType(resolver, baseType) as IElementCollection;
				IElement defaultConstructor = GetDefaultConstructor(constructors);
				if(defaultConstructor != null)
					return defaultConstructor;
				defaultConstructor = GetBaseDefaultConstructor(resolver, checkedTypes, baseType);
				if(defaultConstructor != null)
					return defaultConstructor;
			}
			return null;
		}

		private static void GetNotStaticConstructors(IElementCollection list, ITypeElement typeDeclaration)
		{
			if((list == null) || (typeDeclaration == null))
				return;
			IElementCollection children = typeDeclaration.Children;
			if(children == null)
				return;
			int childrenCount = children.Count;
			for(int i = 0; i < childrenCount; i++)
			{
				if(children[i] is IMethodElement)
				{
					IMethodElement method = children[i] as IMethodElement;
					if (method.IsConstructor && !method.IsStatic)
						list.Add(method);
				}
			}
		}

		private static IElement GetNullableElementTypeDef(ISourceTreeResolver resolver, IElement element)
		{
			if(element == null)
				return null;
			ITypeElement typeElement = element as ITypeElement;
			if(typeElement == null)
				return null;
			if(typeElement.Name != "Nullable")
				return null;
			if(typeElement.FullName != "System.Nullable`1")
				return null;
			ITypeParameterCollection typeArguments = typeElement.TypeParameters;
			if((typeArguments == null) || (typeArguments.Count == 0))
				return null;
			ITypeParameter typeArg = typeArguments[0];
			if(typeArg == null)
				return null;
			return typeArg.ActivatedType;
		}

		private static IElement GetNullableElementTypeRef(IElement element)
		{
			if(element == null)
				return null;
			ITypeReferenceExpression typeRef = element as ITypeReferenceExpression;
			if((typeRef == null) || (!typeRef.IsNullable))
				return null;
			return typeRef.BaseType;
		}

		#region Type Declaration methods						
		public static bool IsTypeDeclaration(IElement element)
		{
			return ElementFilters.IsType(element);
		}			
		
		public static bool IsClassOrStruct(IElement element)
		{
			if (element == null)
				return false;
			return (element.ElementType == LanguageElementType.Class) ||
				(element.ElementType == LanguageElementType.Struct);
		}
		#endregion

		#region Member Declaration methods
		public static bool IsEventHandler(IMethodElement method)
		{
			if((method.HandlesExpressions != null) && (method.HandlesExpressions.Count > 0))
				return true;
			if(!AreValidEventAttributes(method))
				return false;
			return EventSubscriptionExists(method);
		}

		public static bool IsInterface(IElement element)
		{
			if (element == null)
				return false;
			return element.ElementType == LanguageElementType.Interface;
		}

		public static bool IsInterfaceImplementedMember(IMemberElement member)
		{
			return IsInterfaceImplementedMember(member, ParserServices.SourceTreeResolver);
		}

		public static bool IsInterfaceImplementedMember(IMemberElement member,out IMemberElement interfaceMember)
		{
			return IsInterfaceImplementedMember(member, ParserServices.SourceTreeResolver, out interfaceMember);
		}

		public static bool IsInterfaceImplementedMember(IMemberElement member, ISourceTreeResolver resolver)
		{
			IMemberElement interfaceBaseMember;
			return IsInterfaceImplementedMember(member, resolver, out interfaceBaseMember);
		}

		public static bool IsInterfaceImplementedMember(IMemberElement member, ISourceTreeResolver resolver, out IMemberElement interfaceBaseMember)
		{
			interfaceBaseMember = null;
			if ((member == null) || (resolver == null))
				return false;

			if( (member.Implements != null) && (member.Implements.Count > 0) )
				return true;

			interfaceBaseMember = GetInterfaceImplementedMember(member, resolver);
			return interfaceBaseMember != null;
		}

		private static IMemberElement GetInterfaceImplementedMember(IMemberElement member, ITypeElement theType, ISourceTreeResolver resolver)
		{
			if ((member == null) || (resolver == null) || (theType == null))
				return null;

			ITypeElement[] baseTypes = resolver.ResolveBaseTypes(theType);
			if ((baseTypes == null) || (baseTypes.Length == 0))
				return null;
			for (int i = 0; i < baseTypes.Length; i++)
			{
				IInterfaceElement interfaceElement = baseTypes[i] as IInterfaceElement;
				if (interfaceElement != null)
				{
					IMemberElementCollection interfaceMembers = interfaceElement.Members;
					if ((interfaceMembers != null) && (interfaceMembers.Count != 0))
					{
						for (int j = 0; j < interfaceMembers.Count; j++)
						{
							IMemberElement interfaceMember = interfaceMembers[j];
							if (SignatureHelper.SignaturesMatch(resolver,
								member as IWithParameters,
								interfaceMember as IWithParameters,
								true))
							{
								return interfaceMember;
							}
						}
					}
				}
				IMemberElement interfaceBaseMember = GetInterfaceImplementedMember(member, interfaceElement, resolver);
				if (interfaceBaseMember != null)
					return interfaceBaseMember;
			}
			return null;
		}

		public static IMemberElement GetInterfaceImplementedMember(IMemberElement member, ISourceTreeResolver resolver)
		{
			if ((member == null) || (resolver == null))
				return null;
			return GetInterfaceImplementedMember(member, member.ParentType, resolver);
		}
		#endregion

		#region Namespace Declaration methods
		public static bool IsNamespace(IElement element)
		{
			if (element == null)
				return false;
			return element.ElementType == LanguageElementType.Namespace;
		}

		public static bool IsTypeDeclarationOrNamespace(IElement element)
		{
			return IsTypeDeclaration(element) || IsNamespace(element);
		}
		#endregion

		#region Member methods
		public static bool IsMember(IElement element)
		{
			return ElementFilters.IsMember(element);
		}

		public static bool IsNonPrivateMember(IElement element)
		{
			if (element == null)
				return false;
			if (element is IEnumElement)
				return true;
			return ElementFilters.IsNonPrivateMember(element);
		}

		public static bool IsStaticMember(IElement element)
		{
			if (element == null)
				return false;
			if (element.ElementType == LanguageElementType.EnumMember)
				return false;
			if(!IsMember(element))
				return false;
			IMemberElement member = (IMemberElement)element;
			if (member == null)
				return false; 
			return member.IsStatic;
		}

		public static bool IsEnumElement(IElement element)
		{
			return (element != null) && (element.ElementType == LanguageElementType.EnumMember);
		}
		#endregion

		#region Method methods
		public static bool IsInitializeComponent(IElement declaration)
		{
			IMethodElement method = declaration as IMethodElement;
			return (method != null) && method.IsInitializeComponent();
		}

		#endregion
		#endregion

		public static ITypeReferenceExpression GetElementType(IElement element)
		{
			IHasType hasType = element as IHasType;
			if (hasType == null)
				return null;
			return hasType.Type;
		}

		public static string FormSignaturePart(string baseName, ITypeParameterCollection typeParameters)
		{						
			if ((baseName == null) || (baseName.Length == 0))
				return string.Empty;
			if((typeParameters == null) || (typeParameters.Count == 0))
				return baseName;							
			return FormSignaturePart(baseName, typeParameters.Count);
		}
		
		public static string FormSignaturePart(string baseName, ITypeReferenceExpressionCollection arguments)
		{									
			if ((baseName == null) || (baseName.Length == 0))
				return string.Empty;
			if((arguments == null) || (arguments.Count == 0))
				return baseName;			
			return FormSignaturePart(baseName, arguments.Count);
		}		

		public static string GetSignaturePart(IElement element)
		{
			return GetSignaturePart(element, true);
		}
		public static string GetSignaturePart(IElement element, bool useTypeArguments)
		{
			return GetSignaturePart(element, useTypeArguments, true);
		}
		private static bool TypeArgumentsAreEqual (IGenericElement genericElement, IGenericExpression genericQualifier)
		{
			if (genericElement == null || genericQualifier == null || genericQualifier.TypeArguments == null || genericElement.TypeParameters == null)
				return false;
			if (genericElement.TypeParameters.Count != genericQualifier.TypeArguments.Count)
				return false;
			int count = genericElement.TypeParameters.Count;
			for (int i = 0; i < count; i++)
			{
				ITypeParameter typeParameter = genericElement.TypeParameters[i];
				ITypeReferenceExpression typeArgument = genericQualifier.TypeArguments[i];
				if (typeArgument.Name != typeParameter.Name)
					return false;
			}
			return true;
		}
		private static bool IsQualifierTypeParameters (IMemberElement member)
		{
			if (member == null)
				return false;
			return TypeArgumentsAreEqual (member as IGenericElement, member.NameQualifier as IGenericExpression);
		}
		public static string GetSignaturePart(IElement element, bool useTypeArguments, bool useNameQualifier)
		{						
			if (element == null)
				return string.Empty;

			string result = SourceModelUtils.CleanUpName(element.Name);
			IMemberElement member = element as IMemberElement;
			if (member != null && useNameQualifier)
			{
				IReferenceExpression exp = member.NameQualifier as IReferenceExpression;
				if (exp != null)
					result = exp.FullSignature + "::" + result;
			}
			if (useTypeArguments)
			{
				ITypeReferenceExpression typeRef = element as ITypeReferenceExpression;
				if (typeRef != null)
				{
					if (typeRef.IsArrayType)
						return GetSignaturePart (typeRef.BaseType) + STR_ArrayModifier;
					ITypeReferenceExpressionCollection arguments = typeRef.TypeArguments;
					if (arguments != null && arguments.Count > 0)
						return FormSignaturePart(result, arguments);
					else
						return FormSignaturePart(result, typeRef.TypeArity);
				}
				
				IGenericElement generic = element as IGenericElement;
				if (generic != null && !IsQualifierTypeParameters (element as IMemberElement))
				{
					ITypeParameterCollection parameters = generic.TypeParameters;
					if (parameters != null && parameters.Count > 0)
						return FormSignaturePart(result, parameters);				
				}

				IGenericExpression genericRef = element as IGenericExpression;
				if (genericRef != null)
				{
					ITypeReferenceExpressionCollection parameters = genericRef.TypeArguments;
					if (parameters != null && parameters.Count > 0)
						return FormSignaturePart(result, parameters);				
				}
			}
			return result;
		}
		public static bool HasGenericOuterClasses(ITypeReferenceExpression typeRef)
		{
			if (typeRef == null)
				return false;
			ITypeReferenceExpressionCollection arguments = typeRef.TypeArguments;
			if (arguments != null && arguments.Count > 0)
			{
				foreach (ITypeReferenceExpression arg in arguments)
				{
					if (arg != null)
						return true;
				}
			}
			return HasGenericOuterClasses (typeRef.BaseType);
		}
		public static bool SignatureContainsTypeArguments(string signature)
		{
			if (string.IsNullOrEmpty (signature))
				return false;
			return signature.IndexOf (CHAR_OpenTypeArguments) >= 0 && signature.IndexOf (CHAR_CloseTypeArguments) >= 0;
		}
		public static string GetSignatureWithTypeArguments(ITypeReferenceExpression typeRef)
		{
			if (typeRef == null)
				return string.Empty;
			string result = GetSignaturePart(typeRef);
			ITypeReferenceExpressionCollection arguments = typeRef.TypeArguments;
			if (arguments != null && arguments.Count > 0)
			{
				result += CHAR_OpenTypeArguments;
				bool insertSeparator = false;
				foreach (ITypeReferenceExpression arg in arguments)
				{
					if (arg != null)
					{
						if (insertSeparator)
							result += CHAR_ArgumentsSeparator;
						result += GetSignatureWithTypeArguments(arg);
						insertSeparator = true;
					}
				}
				result += CHAR_CloseTypeArguments;
			}
			string baseSignature = GetSignatureWithTypeArguments(typeRef.BaseType);
			return string.IsNullOrEmpty (baseSignature) ? result : string.Format("{0}{1}{2}", baseSignature, CHAR_Separator, result);
		}
		public static bool NamesMatch(IElement element, string name)
		{		
			return NamesMatch(element, name, IsCaseSensitive(element));
		}
		public static bool NamesMatch(IElement element, string name, bool isCaseSensitive)
		{
			return NamesMatch(element, name, isCaseSensitive, true);
		}
		public static bool NamesMatch(IElement element, string name, bool isCaseSensitive, bool useTypeArguments)
		{
			if (element == null)
				return false;
			return NamesMatch(GetSignaturePart(element, useTypeArguments), name, isCaseSensitive);
		}
		public static bool NamesMatch(IElement first, IElement second)
		{
			return NamesMatch (first, second, true);
		}
		public static bool NamesMatch(IElement first, IElement second, bool useTypeArguments)
		{			
			#region Check Null
			if (first == null || second == null)
				return false;
			#endregion

			string firstSignature = GetSignaturePart (first, useTypeArguments);
			string secondSignature = GetSignaturePart (second, useTypeArguments);
			return NamesMatch(firstSignature, secondSignature, IsCaseSensitive(first));
		}

		public static bool NamesMatch(IElement first, IElement second, bool isCaseSensitive, bool useTypeArguments)
		{			
			#region Check Null
			if ((first == null) || (second == null))
				return false;
			#endregion

			string firstSignature = GetSignaturePart(first, useTypeArguments);
			string secondSignature = GetSignaturePart(second, useTypeArguments);
			return NamesMatch(firstSignature, secondSignature, isCaseSensitive);			
		}

		public static bool NamesMatch(string srcName, string dstName, bool caseSensitive)
		{		
			return String.Compare(srcName, dstName, !caseSensitive, CultureInfo.InvariantCulture) == 0;
		}

		public static bool LocationsMatch(IElement element, string location)
		{
			#region Check NULL
			if (element == null)
				return false;
			#endregion
			return LiteModelUtils.NamesMatch(element.FullName, location, IsCaseSensitive(element));
		}

		public static IElement FindElement(ICollection elements, string name)
		{
			return FindElement(elements, name, true);
		}

		public static IElement FindElement(ICollection elements, string name, bool caseSensitive)
		{
			return FindElement(elements, name, caseSensitive, true);
		}

		public static IElement FindElement(ICollection elements, string name, bool caseSensitive, bool useTypeArguments)
		{			
			if ((elements == null) || (elements.Count == 0)) 
				return null;
			IEnumerator enumerator = elements.GetEnumerator();
			while (enumerator.MoveNext())
			{
				IElement element = enumerator.Current as IElement;

				// Find in extern blocks.
				IElement declaration = FindElementInExternDeclarationScope(element, name, caseSensitive, useTypeArguments);
				if (declaration != null)
					return declaration;

				if ((element != null) && NamesMatch(element, name, caseSensitive, useTypeArguments))
					return element;
			}
			return null;
		}

		private static IElement FindElementInExternDeclarationScope(IElement element, string name, bool caseSensitive, bool useTypeArguments)
		{
			if ((element == null) || !LiteModelUtils.IsExternDeclarationScopeElement(element))
				return null;
			ICollection collection = element.Children;
			return LiteModelUtils.FindElement(collection, name, caseSensitive, useTypeArguments);
		}

		private static bool IsExternDeclarationScopeElement(IElement element)
		{
			return element.ElementType == LanguageElementType.ExternDeclarationScope;
		}

		public static IElementCollection FindElements(ICollection elements, string name)
		{
			return FindElements(elements, name, true);
		}

		public static IElementCollection FindElements(ICollection elements, string name, bool caseSensitive)
		{
			return FindElements(elements, name, caseSensitive, true);
		}

		public static IElementCollection FindElements(ICollection elements, string name, bool caseSensitive, bool useTypeArguments)
		{
			IElementCollection result = new IElementCollection();
			if ((elements == null) || (elements.Count == 0)) 
				return result;
			IEnumerator enumerator = elements.GetEnumerator();
			while (enumerator.MoveNext())
			{
				IElement element = enumerator.Current as IElement;
				if ((element != null) && NamesMatch(element, name, caseSensitive, useTypeArguments))
					result.Add(element);
			}
			return result;
		}

		private static ITypeElement GetParentType(IElementReferenceExpression expression)
		{
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			return resolver.FindParentType(expression);
		}

		public static IElement FindLocalDeclaration(IElement element)
		{
			if (element == null)
				return null;
			IElement result = FindLocalDeclaration(element, GetSignaturePart(element));
			if (!(result is ILocalDeclaration))
				return null;
			ILocalDeclaration declaration = result as ILocalDeclaration;
			if (!DeclarationTester.IsSuitableForLocalReference(declaration, element))
				return null;
			return declaration;
		}
		private static bool IsTopMember(IElement element)
		{
			if (element == null)
				return false;
			IMemberElement member = element as IMemberElement;
			if (member == null)
				return false;
			IElement classParent = member.GetParent(LanguageElementType.Type, LanguageElementType.InterfaceBlock);
			return classParent == null;
		}

		internal static bool IsXamlElementReference(IElement expr)
		{
			IReferenceExpression refExpr = expr as IReferenceExpression;
			if (refExpr == null) return false;
			if (expr == null || !SourceModelUtils.IsXamlFile(refExpr.FirstFile))
				return false;
			return true;
		}
		private static IElement FindLocalDeclaration(IElement start, IElement current, SiblingHelper helper, string name)
		{
#if !PocketPC
			// All local variables are visible within JavaScript code, regardless of where they are declared.
			// Let's try finding it using ScriptScopeModel:
			if (InJavaScript(start))
			{
				IElement specificNameResult;
				return ScriptScopeModel.Instance.GetNearestLocalDeclaration(current, name, out specificNameResult);
			}
#endif
			if(SourceModelUtils.IsXamlFile(start.FirstFile))
				return null;
			bool supportsRootMembers = ParserServices.SupportsRootMembers(start);
			IExpression queryPart = start as IExpression;

			bool isCaseSensitive = LiteModelUtils.IsCaseSensitive (start);

			while (current != null)
			{
				if ((current is IBaseVariable) && NamesMatch(current, name, isCaseSensitive))
					return current;
				if (helper == null)
					helper = new SiblingHelper (current);
				bool helper_is_first_child;
				IElement previousNode = helper.GetPreviousElement(current, out helper_is_first_child);
				if (previousNode == null)
				{
					helper_is_first_child = false;
					previousNode = current.Parent;
					if (previousNode == null || previousNode == current)
						return null;
				}
				if (previousNode == null || previousNode is ISourceFile)
					return null;
				if ((previousNode is IBaseVariable) && NamesMatch(previousNode, name, isCaseSensitive))
					return previousNode;
				if (queryPart != null && supportsRootMembers)
				{
					UsingDeclarationResolver importDeclResolver = new UsingDeclarationResolver();
					IElement declaration = importDeclResolver.ResolveUsing(previousNode, queryPart, name);
					if (declaration != null)
					{
						if (declaration is IBaseVariable)
							return declaration;
					}
				}
				IElement result = null;
				// We must search inside the search result node because it's variable could be inside.
				if (!helper_is_first_child || (previousNode is IExpression))
				{
					result = FindLocalDeclarationInNodes(previousNode.AllChildren, name, isCaseSensitive);
					if (result != null)
						return result;
				}
				if ((previousNode is IMemberElement) && !(previousNode is IBaseVariable))
				{
					result = FindImplicitLocalDeclaration(previousNode, name);
					if(result != null)
						return result;
					if ((!(previousNode.Parent is IPropertyElement)) 
						&& (!(previousNode.Parent is IEventElement))) 
					{
						if (start == current) 
						{
							result = FindLocalDeclarationInNodes(current.AllChildren, name, isCaseSensitive);
							return result;
						}
						return null;
					}
				}
				current = previousNode;
			}
			return null;
		}

		public static IElement FindLocalDeclaration(IElement start, string name)
		{
			if ((start == null) || (name == null) || (name.Length == 0))
				return null;
			SiblingHelper helper = new SiblingHelper (start);
			return FindLocalDeclaration(start, name, helper);
		}

		public static IElement FindLocalDeclaration(IElement start, string name, SiblingHelper helper)
		{
			if ((start == null) || (name == null) || (name.Length == 0))
				return null;
			if (helper == null)
				helper = new SiblingHelper (start);
			IElement declaration = FindLocalDeclaration(start, start, helper, name);
			IParameterElement top = declaration as IParameterElement;
			if (top != null && top.IsArgList)
				return null;
			return declaration;
		}
		
		public static IElement FindFieldDeclaration(IElement element)
		{
			if (element is IBaseVariable)
			{
				if ((element as IBaseVariable).IsField)
					return element;
				return null;
			}
			IElementReferenceExpression reference = element as IElementReferenceExpression;
			if (reference == null)
				return null;
			if (reference.Source == null)
			{
				IElement localDeclaration = LiteModelUtils.FindLocalDeclaration(element);
				if (localDeclaration != null)
					return null;
			}
			else if (!(reference.Source is IThisReferenceExpression))
				return null;
			ITypeElement typeDeclaration = GetParentType (reference);
			return FindFieldDeclaration(typeDeclaration, reference);
		}
		
		public static IElement FindMember(ITypeElement element, string name)
		{
			return FindMember(element, name, true);
		}

		public static IElement FindMember(ITypeElement element, string name, bool caseSensitive)
		{
			return FindElement(GetMembers(element), name, caseSensitive, true);
		}

		public static IElement FindMember(ITypeElement element, string name, bool caseSensitive, bool useTypeArguemnts)
		{
			return FindElement(LiteModelUtils.GetMembers(element), name, caseSensitive, useTypeArguemnts);
		}

		private static IMemberElement FindMember(Hashtable types, ITypeElement type, string name, IElementFilter filter, bool searchInAncestors, bool caseSensitive, bool useTypeArguments)
		{
			if ((type == null) || String.IsNullOrEmpty(name) || (filter == null))
				return null;
			IMemberElement result = FindMember(type, name, filter);
			if (result != null)
				return result;
			if (searchInAncestors)
			{
				ITypeElement[] baseTypes = type.GetBaseTypes();
				if ((baseTypes == null) || (baseTypes.Length == 0))
					return null;
				foreach (ITypeElement ancestorType in baseTypes)
				{
					if (ancestorType != null)
					{
						string ancestorTypeName = ancestorType.FullName;
						if (types.ContainsKey(ancestorTypeName))
							continue;
						types.Add(ancestorTypeName, null);
						result = FindMember(types, ancestorType, name, filter, searchInAncestors, caseSensitive, useTypeArguments);
						if (result != null)
							return result;
					}
				}
			}
			return null;
		}

		public static IMemberElement FindMember(ITypeElement type, string name, IElementFilter filter, bool searchInAncestors)
		{
			return FindMember(type, name, filter, searchInAncestors, LiteModelUtils.IsCaseSensitive(type), true);
		}

		internal static IMemberElement FindMember(ITypeElement type, string name, IElementFilter filter, bool searchInAncestors, bool caseSensitive, bool useTypeArguments)
		{
			if (type == null)
				return null;
			Hashtable types = new Hashtable();
			types.Add(type.FullName, type);
			return FindMember(types, type, name, filter, searchInAncestors, caseSensitive, true);
		}

		public static IMemberElement FindMember(ITypeElement type, string name, IElementFilter filter)
		{
			return FindMember(type, name, filter, LiteModelUtils.IsCaseSensitive(type), true);
		}

		public static IMemberElement FindMember(ITypeElement type, string name, IElementFilter filter, bool caseSensitive, bool useTypeArguments)
		{
			if ((type == null) || (filter == null) || String.IsNullOrEmpty(name))
				return null;

			IMemberElementCollection members = type.Members;
			if ((members == null) || (members.Count == 0))
				return null;
			foreach (IElement element in members)
			{
				if (filter.Apply(element) && NamesMatch(element, name, caseSensitive, useTypeArguments))
					return element as IMemberElement;
			}
			return null;
		}

		public static IMemberElementCollection FindMembers(ITypeElement type, string name, IElementFilter filter, bool searchInAncestors)
		{
			if (type == null)
				return null;
			Hashtable hashedTypes = new Hashtable();
			hashedTypes.Add(type, type);
			return FindMembers(type, name, filter, searchInAncestors, hashedTypes);
		}

		public static IMemberElementCollection FindMembers(ISourceTreeResolver resolver, ITypeElement type, string name, IElementFilter filter, bool searchInAncestors)
		{
			if (type == null)
				return null;
			Hashtable hashedTypes = new Hashtable();
			hashedTypes.Add(type.FullName, type);
			return FindMembers(resolver, type, name, filter, searchInAncestors, hashedTypes);
		}
		
		private static IMemberElementCollection FindMembers(ITypeElement type, string name, IElementFilter filter, bool searchInAncestors, Hashtable typesHash)
		{
			return FindMembers(ParserServices.SourceTreeResolver, type, name, filter, searchInAncestors, typesHash);
		}

		private static IMemberElementCollection FindMembers(ISourceTreeResolver resolver, ITypeElement type, string name, IElementFilter filter, bool searchInAncestors, Hashtable typesHash)
		{
			if ((type == null) || (name == null) || (name.Length == 0) || (filter == null))
				return null;
			LiteMemberElementCollection result = new LiteMemberElementCollection();
			IMemberElementCollection members = FindMembers(type, name, filter);
			if ((members != null) && (members.Count > 0))
				result.AddRange(members);
			if (searchInAncestors)
			{
				ITypeElement[] baseTypes = type.GetBaseTypes(resolver);
				if ((baseTypes == null) || (baseTypes.Length == 0))
					return result;
				foreach (ITypeElement ancestorType in baseTypes)
				{
					if (ancestorType != null)
					{
						string ancestorTypeName = ancestorType.FullName;
						if (typesHash.ContainsKey(ancestorTypeName))
							continue;
						typesHash.Add(ancestorTypeName, ancestorType);
						IMemberElementCollection innerResult = FindMembers(resolver, ancestorType, name, filter, searchInAncestors, typesHash);
						if ((innerResult != null) && (innerResult.Count > 0))
							result.AddRange(innerResult);
					}
				}
			}
			return result;
		}

		public static IMemberElementCollection FindMembers(ITypeElement type, string name, IElementFilter filter)
		{
			if ((type == null) || String.IsNullOrEmpty(name) || (filter == null))
				return null;
			LiteMemberElementCollection result = new LiteMemberElementCollection();
			IMemberElementCollection members = type.Members;
			if (members == null)
				return result;
			bool caseSensitive = LiteModelUtils.IsCaseSensitive(type);
			foreach(IElement element in members)
			{
				if (filter.Apply(element) && NamesMatch(element, name, caseSensitive, HasGenericNameSeparator (name)))
				{
					IMemberElement memberElement = element as IMemberElement;
					if(memberElement != null)
						result.Add(memberElement);
				}
			}
			return result;
		}

		public static IElementCollection FindMembers(ITypeElement element, string name)
		{
			return FindMembers(element, name, true);
		}

		public static IElementCollection FindMembers(ITypeElement element, string name, bool caseSensitive)
		{
			return FindMembers(element, name, caseSensitive, true);
		}

		public static IElementCollection FindMembers(ITypeElement element, string name, bool caseSensitive, bool useTypeArguments)
		{
			return FindMembers(LiteModelUtils.GetMembers(element), name, caseSensitive, useTypeArguments);
		}

		public static IElementCollection FindMembers(ICollection members, string name, bool caseSensitive, bool useTypeArguments)
		{
			return LiteModelUtils.FindElements(members, name, caseSensitive, useTypeArguments);
		}

		public static IElementCollection FindFields(ITypeElement element, string name, bool caseSensitive, bool useTypeArguemnts)
		{
			return LiteModelUtils.FindElements(LiteModelUtils.GetFields(element), name, caseSensitive, useTypeArguemnts);
		}

		public static IElementCollection FindStaticMembersOrTypes(ITypeElement element, string name)
		{
			return LiteModelUtils.FindStaticMembersOrTypes(element, name, true);
		}

		public static IElementCollection FindStaticMembersOrTypes(ITypeElement element, string name, bool caseSensitive)
		{
			return LiteModelUtils.FindStaticMembersOrTypes(element, name, caseSensitive, true);
		}

		public static IElementCollection FindStaticMembersOrTypes(ITypeElement element, string name, bool caseSensitive, bool useTypeArguemnts)
		{
			return LiteModelUtils.FindElements(LiteModelUtils.GetStaticMembersOrTypes(element), name, caseSensitive, useTypeArguemnts);
		}

		public static IElementCollection FindNonPrivateMembers(ITypeElement element, string name)
		{
			return LiteModelUtils.FindNonPrivateMembers(element, name, true);
		}

		public static IElementCollection FindNonPrivateMembers(ITypeElement element, string name, bool caseSensitive)
		{
			return LiteModelUtils.FindNonPrivateMembers(element, name, caseSensitive, true);
		}

		public static IElementCollection FindNonPrivateMembers(ITypeElement element, string name, bool caseSensitive, bool useTypeArguments)
		{
			return LiteModelUtils.FindElements(LiteModelUtils.GetNonPrivateMembers(element), name, caseSensitive, useTypeArguments);
		}

		public static IElementCollection GetNonPrivateMembers(ITypeElement element)
		{
			IElementCollection list = new IElementCollection();
			if ((element == null) || (element.Members == null))
				return new IElementCollection();
			IMemberElementCollection members = element.Members;
			IEnumerator enumerator = members.GetEnumerator();
			while (enumerator.MoveNext())
			{
				IElement member = enumerator.Current as IElement;
				if((member != null) && ElementFilters.IsNonPrivateMember(member))
					list.Add(member);
			}
			return list;
		}

		public static IElement FindTypeOrNamespace(IElement element, string name)
		{				
			return FindTypeOrNamespace(element, name, false, false);
		}

		public static IElement FindTypeOrNamespace(IElement element, string name, bool recursive, bool caseSensitive)
		{
			if((element == null) || (name == null) || (name.Length == 0)) 
				return null;

			if(NameIsComposite(name))	// Could be a fully qualified name
			{
				IElementCollection elementsToSearch = GetElementsToSearch(element);
				return FindElementByFullName(elementsToSearch, name, caseSensitive);
			}

			IElementCollection elements = GetTypesOrNamespaces(element, recursive);
			return FindElement(elements, name, caseSensitive);
		}

		private static IElementCollection GetElementsToSearch(IElement element)
		{
			if(element == null)
				return null;
			ISourceFile file = element as ISourceFile;
			if(file != null)
				return LiteModelUtils.GetFileElements(file);
			return element.Children;
		}

		public static IElement FindElementByLocation(IElementCollection elements, string location, bool caseSensitive)
		{
			if((elements == null) || (elements.Count == 0) || (location == null) || (location == string.Empty))
				return null;
			for (int i = 0; i < elements.Count; i++)
			{
				IElement element = elements[i];
				if (element != null && LiteModelUtils.NamesMatch(element.FullName, location, caseSensitive))
					return element;	
			}
			return null;
		}

		public static IElementCollection FindElementsByLocation(IElementCollection elements, string location)
		{
			if((elements == null) || (elements.Count == 0) || (location == null) || (location == string.Empty))
				return null;
			IElementCollection list = new IElementCollection();
			for (int i = 0; i < elements.Count; i++)
			{
				IElement element = elements[i];
				if ((element != null) && LocationsMatch(element, location))
					list.Add(element);	 
			}
			return list;
		}

		public static INamespaceElement FindNamespaceByLocation(IElement element, string location)
		{
			IElement result = FindElementByLocation(GetNamespaces(element, true), location, false);
			return result as INamespaceElement;
		}

		public static IElement FindTypeOrNamespaceByLocation(IElement element, string location, bool caseSensitive)
		{
			IElementCollection elements = GetTypesOrNamespaces(element, true);
			return FindElementByLocation(elements, location, caseSensitive);
		}

		public static IElementCollection FindTypesOrNamespacesByLocation(IElement element, string location)
		{
			IElementCollection elements = GetTypesOrNamespaces(element, true);
			return FindElementsByLocation(elements, location);
		}

		public static IElementCollection FindTypesOrNamespacesByLocation(IElementCollection elements, string location)
		{
			IElementCollection result = new IElementCollection();
			for(int i = 0; i < elements.Count; i++)
			{
				IElementCollection cur = FindTypesOrNamespacesByLocation(elements[i], location);
				if((cur != null) && (cur.Count > 0))
					result.AddRange(cur);
			}
			return result;
		}

		public static IElementCollection GetNamespaces(IElement element)
		{
			return GetNamespaces(element, false);
		}

		public static IElementCollection GetNamespaces(IElement element, bool findRecursive)
		{
			IElementCollection list = new IElementCollection();
			if (element == null)
				return list;
			CollectElements(list, element, findRecursive, ElementFilters.Namespace);
			return list;
		}

		public static IElement FindTypeOrNamespaceInParents(IElement element, string name)
		{
			return FindTypeOrNamespaceInParents(element, name, true);
		}

		public static IElement FindTypeOrNamespaceInParents(IElement element, string name, bool caseSensitive)
		{
			IElement result = null;
			IElement current = element;
			while(current != null)
			{
				result = FindTypeOrNamespace(current, name, false, caseSensitive);
				if(result != null)
					return result;
				if ((LiteModelUtils.NamesMatch(current, name, caseSensitive)))
					return current;
				current = current.Parent;
				while(current != null)
				{
					if(LiteModelUtils.IsTypeDeclarationOrNamespace(current))
						break;
					current = current.Parent;
				}
			}
			return result;
		}

		public static IElement FindElementChild(IElement element, string name)
		{
			if (element == null)
				return null;
			IElementCollection children = element.Children;
			if (children == null)
				return null;
			for (int i = 0; i < children.Count; i++)
				if (NamesMatch(children[i], name))
					return children[i];
			return null;
		}

		public static IElement FindElementByFullName(IElementCollection elements, string fullName, bool caseSensitive)
		{
			if ((elements == null) || (elements.Count == 0) || (fullName == null) || (fullName.Length == 0))
				return null;
			if (fullName.IndexOf(CHAR_Separator) < 0)
				return FindElement(elements, fullName, caseSensitive);
			string[] names = fullName.Split (CHAR_Separator);
			IElement element = FindElement(elements, names[0], caseSensitive);
			if (element == null)
				return null;
			return FindInElement (element, names, 1, caseSensitive);
		}

		public static string RemoveSignaturePart(string name)
		{
			if(name == null || name.Length == 0)
				return string.Empty;

			string result = name;
			int idx = name.IndexOf(CHAR_AccentChar);

			if (idx >= 0)
				result = name.Substring(0, idx);
			return result;
		}

		public static bool HasGenericNameSeparator (string name)
		{
			if(name == null || name.Length == 0)
				return false;
			int idx = name.IndexOf(CHAR_AccentChar);		
			return (idx >= 0);
		}

		public static bool ParametersMatch(IParameterElement srcParam, IParameterElement dstParam)
		{
			if((srcParam == null) || (dstParam == null))
				return false;
			if((srcParam.Type == null) || (dstParam.Type == null))
				return false;

			return LiteModelUtils.NamesMatch(srcParam, dstParam)
				&& (srcParam.Type.Name == dstParam.Type.Name);
		}

		public static bool ParametersMatch(IParameterElementCollection srcParams, IParameterElementCollection dstParams)
		{
			if((srcParams == null) && (dstParams == null))
				return true;
			if((srcParams == null) || (dstParams == null))
				return false;
			if(srcParams.Count != dstParams.Count)
				return false;
			for(int i = 0; i < srcParams.Count; i++)
				if(!LiteModelUtils.ParametersMatch(srcParams[i], dstParams[i]))
					return false;
			return true;
		}

		public static ITypeReferenceExpressionCollection GetActivatedGenericTypeArguments(IGenericElement generic)
		{
			if(generic == null)
				return null;
			ITypeParameterCollection typeParameters = generic.TypeParameters;
			if(typeParameters == null)
				return null;
			LiteTypeReferenceExpressionCollection result = new LiteTypeReferenceExpressionCollection();
			int typeParamCount = typeParameters.Count;
			for (int i = 0; i < typeParamCount; i++)
			{
				ITypeParameter curParam = typeParameters[i];
				if ((curParam != null) && curParam.IsActivated)
				{
					ITypeReferenceExpression curTypeRef = curParam.ActivatedType;
					if(curTypeRef != null)
						result.Add(curTypeRef);
				}
			}
			return result;
		}
		
		public static ITypeReferenceExpressionCollection GetGenericTypeArguments(IGenericElement generic)
		{
			if (generic == null)
				return null;
			ITypeParameterCollection typeParameters = generic.TypeParameters;
			if (typeParameters == null)
				return null;
			LiteTypeReferenceExpressionCollection result = new LiteTypeReferenceExpressionCollection();
			int typeParamCount = typeParameters.Count;
			for (int i = 0; i < typeParamCount; i++)
			{
				ITypeParameter curParam = typeParameters[i];
				if (curParam != null)
				{
					ITypeReferenceExpression curTypeRef = null;
					if (curParam.IsActivated)
						curTypeRef = curParam.ActivatedType;
					else
						curTypeRef = new LiteSimpleTypeReferenceExpression (curParam.Name);
					if (curTypeRef != null)
						result.Add(curTypeRef);
				}
			}
			return result;
		}

		public static bool ContainsMemberWithParameters(IElementCollection elements, IElement member)
		{
			if((elements == null) || (member == null))
				return false;
			IWithParameters thisWithParams = member as IWithParameters;
			int elementCount = elements.Count;
			for(int i = 0; i < elementCount; i++)
			{
				IElement element = elements[i];
				if ((element != null) && LiteModelUtils.NamesMatch(element, member))
				{
					IWithParameters elementWithParams = element as IWithParameters;
					if((elementWithParams != null) && (thisWithParams != null))
					{
						if(LiteModelUtils.ParametersMatch(elementWithParams.Parameters, thisWithParams.Parameters))
							return true;
						else
							return false;
					}
					else
						return false;
				}
			}
			return false;
		}

		private static bool NeedToAddMember(Hashtable children, LiteMemberElement member)
		{
			if(children == null)
				return true;
			string signature = SignatureBuilder.GetSignature(member);
			return !children.ContainsKey(signature);
		}

		private static bool NeedToAddMember(Hashtable children, LiteMetaDataMemberElement member)
		{
			if(children == null)
				return true;
			string signature = SignatureBuilder.GetSignature(member);
			return !children.ContainsKey(signature);
		}

		internal static void AddMemberIfNeeded(LiteTypeElement parent, Hashtable children, LiteMemberElement member)
		{
			if(LiteModelUtils.NeedToAddMember(children, member))
				parent.AddMember(member);
		}

		internal static void AddMemberIfNeeded(LiteMetaDataTypeElement parent, Hashtable children, LiteMetaDataMemberElement member)
		{
			if(LiteModelUtils.NeedToAddMember(children, member))
				parent.AddMember(member);
		}

		internal static void AddMemberIfNeeded(LiteTypeElement parent, LiteMemberElement member)
		{
			if((parent == null) || (member == null))
				return;
			IElement sameElement = LiteModelUtils.FindElementChild(parent, GetSignaturePart(member));
			if((sameElement != null) && !(member is IWithParameters))
				return;
			if(ContainsMemberWithParameters(parent.Children, member))
				return;
			parent.AddMember(member);
		}

		internal static void AddMemberIfNeeded(LiteMetaDataTypeElement parent, LiteMetaDataMemberElement member)
		{
			if((parent == null) || (member == null))
				return;
			IElement sameElement = LiteModelUtils.FindElementChild(parent, GetSignaturePart(member));
			if((sameElement != null) && !(member is IWithParameters))
				return;
			if(ContainsMemberWithParameters(parent.Children, member))
				return;
			parent.AddMember(member);
		}

		public static IElementCollection GetTypesOrNamespaces(IElement element)
		{
			return GetTypesOrNamespaces(element, false);
		}

		public static IResolvingCache GetResolvingCache()
		{
			ISourceModelService modelService = ParserServices.SourceModelService;
			if (modelService == null)
				return null;
			ISolutionElement solutionElement = modelService.ActiveSolution;
			return solutionElement.ResolvingCache;
		}

		public static IElementCollection GetTypesOrNamespaces(IElement element, bool findRecursive)
		{
			IElementCollection list = new IElementCollection();
			if (element == null)
				return list;
			CollectTypesOrNamespaces(list, element, findRecursive);
			return list;
		}

		public static ICollection GetMembers(ITypeElement element)
		{
			return GetMembers(element, false);
		}

		public static ICollection GetFields(ITypeElement element)
		{
			IMemberElementCollection members = element.Members;
			if((members == null) || (members.Count == 0))
				return null;
			IElementCollection allMembers = new IElementCollection();
			allMembers.AddRange(members);
			return ElementFilters.Field.Apply(allMembers);
		}

		public static ICollection GetMembers(ITypeElement element, bool findRecursive)
		{
			if ((element == null) || (element.Members == null))
				return new IElementCollection();
			return element.Members;
		}

		public static ICollection GetStaticMembersOrTypes(ITypeElement element)
		{			
			if(element == null)
				return new IElementCollection();
			IMemberElementCollection members = element.Members;
			if((members == null) || (members.Count == 0))
				return new IElementCollection();
			IElementCollection list = new IElementCollection();
			int memberCount = members.Count;
			for(int i = 0; i < memberCount; i++)
			{
				IMemberElement curMember = members[i];
				if(curMember != null)
				{
					if ((curMember.IsStatic) || (curMember is ITypeElement))
						list.Add(curMember);
				}
			}
			return list;
		}

		public static string GetSimpleElementTypeName(IElement element)
		{
			if((element == null) || !(element is IHasType))
				return string.Empty;
			ITypeReferenceExpression typeRef = ((IHasType)element).Type;
			if(typeRef == null)
				return string.Empty;
			return typeRef.FullSignature;		
		}
		private static bool NodeIsAffectedByRange(IElement element, SourceRange range)
		{
			if (element == null || range == SourceRange.Empty)
				return false;
			SourceRange elementRange = (SourceRange)element.FirstRange;
			if (elementRange.IsEmpty)
				elementRange = (SourceRange)element.FirstNameRange;
			return range.Contains(elementRange) || range.IntersectsWith(elementRange);
		}
		private static void GetNodesAffectedByRange(ArrayList result, IElementCollection children, SourceRange range)
		{
			if (result == null || children == null || range == SourceRange.Empty)
				return;
			for (int i = 0; i < children.Count; i++)
			{
				IElement child = children[i];
				if (child == null)
					continue;
				if (NodeIsAffectedByRange(child, range))
					result.Add(child);
				GetNodesAffectedByRange(result, child.Children, range);
			}
		}
		public static IElement[] GetNodesAffectedByRange(IElement element, SourceRange range)
		{
			if (element == null || range == SourceRange.Empty)
				return new IElement[0];
			ArrayList arrayList = new ArrayList();
			GetNodesAffectedByRange(arrayList, element.Children, range);
			IElement[] result = new IElement[arrayList.Count];
			arrayList.CopyTo(result, 0);
			return result;
		}
		private static SourceRange GetElementRange(IElement element)
		{
			if (element == null)
				return SourceRange.Empty;
			return element.FirstRange.IsEmpty ? (SourceRange)element.FirstNameRange : (SourceRange)element.FirstRange;
		}
		public static IElement[] GetRootNodesInsideRange(IElement[] elements, SourceRange range)
		{
			if (elements == null || elements.Length == 0)
				return new LanguageElement[0];
			Hashtable hashTable = new Hashtable();
			ArrayList arrayList = new ArrayList();
			for (int i = 0; i < elements.Length; i++)
			{
				IElement rootNode = elements[i];
				IElement parent = rootNode;
				if (!range.Contains(GetElementRange(parent)))
					continue;
				while (parent != null && range.Contains(GetElementRange(parent)))
				{
					rootNode = parent;
					parent = parent.Parent;
				}
				if (rootNode != null && !hashTable.ContainsKey(rootNode))
				{
					hashTable.Add(rootNode, null);
					arrayList.Add(rootNode);
				}
			}
			return (IElement[])arrayList.ToArray(typeof(IElement));
		}
		
		public static bool InsideOfAssignmet(IElementReferenceExpression expression)
		{
			if (expression == null)
				return false;
			IElement parent = expression.Parent;
			if(parent == null)
				return false;
			if(parent is IAssignmentStatement)
			{
				IAssignmentStatement assignment = parent as IAssignmentStatement;
				IExpression left = assignment.LeftSide;
				if (left != null)
					return left.FirstNameRange.Contains(expression.FirstNameRange);
				return false;
			}
			else if(parent is IAssignmentExpression)
			{
				IAssignmentExpression assignment = parent as IAssignmentExpression;
				IExpression left = assignment.LeftSide;
				if (left != null)
					return left.FirstNameRange.Contains(expression.FirstNameRange);
				return false;
			}
			else if((parent is IArgumentDirectionExpression) && ((parent as IArgumentDirectionExpression).Direction == ArgumentDirection.Out))
				return true;
			return false;
		}

		private static IElement FindElementFast(IEnumerable<IElement> elements, string name)
		{
			foreach(IElement element in elements)
			{
				if(element.Name == name)
					return element;
			}
			return null;
		}
		
		private static IElement GetGenericTemplate(ISourceTreeResolver resolver, IElement element)
		{
			if (element == null)
				return null;

			IGenericElement activatedGeneric = element as IGenericElement;
			if (activatedGeneric != null && activatedGeneric.IsActivatedGeneric)
				return activatedGeneric.GenericTemplate;

			IGenericElement parentGeneric = element.Parent as IGenericElement;
			if (parentGeneric == null)
				return null;

			IGenericElement templateGeneric = parentGeneric.GenericTemplate;
			if (templateGeneric == null)
				return null;

			IElementCollection activatedChildren = parentGeneric.Children;
			IElementCollection templateChildren = templateGeneric.Children;
			if (activatedChildren == null || templateChildren == null || activatedChildren.Count != templateChildren.Count)
				return null;

			for (int i = 0; i < activatedChildren.Count; i++)
			{
				if (activatedChildren[i] == element)
					return templateChildren[i];
			}

			return null;
		}
		
		#region Metadata Utilities
		internal static LiteMetaDataNamespaceElement RequestMetaDataNamespace(IElementCollection list, string fullName)
		{
			if((list == null) || (fullName == null) || (fullName.Length == 0))
				return null;
			IEnumerable<IElement> curNamespaces = list.GetEnumerable();
			LiteMetaDataNamespaceElement curNamespace = null;
			LiteElement curElement = null;
			string[] fullNameParts = fullName.Split(new char[1]{'.'});
			int namespaceCount = fullNameParts.Length;
			for(int i = 0; i < namespaceCount; i++)
			{
				if(curNamespaces != null)
					curElement = LiteModelUtils.FindElementFast(curNamespaces, fullNameParts[i]) as LiteElement;
				if(curElement == null)
				{
					curNamespaces = null;
					curElement = null;
					LiteMetaDataNamespaceElement newElement = new LiteMetaDataNamespaceElement(fullNameParts[i]);
					if(curNamespace == null)
						list.Add(newElement);
					else
						curNamespace.AddChild(newElement);
					curNamespace = newElement;
					continue;
				}
				LiteMetaDataNamespaceElement namespaceCandidate = curElement as LiteMetaDataNamespaceElement;
				if(namespaceCandidate != null)
				{
					curNamespace = namespaceCandidate;
					curNamespaces = namespaceCandidate.AllNamespaces;
				}
			}
			return curNamespace;
		}		
		#endregion

		#region Language Model Utilities
		internal static LiteNamespaceElement RequestNamespace(IElementCollection list, string fullName)
		{
			if((list == null) || (fullName == null) || (fullName.Length == 0))
				return null;
			IEnumerable<IElement> curNamespaces = list.GetEnumerable();
			LiteNamespaceElement curNamespace = null;
			LiteElement curElement = null;
			string[] fullNameParts = fullName.Split(new char[1]{'.'});
			int namespaceCount = fullNameParts.Length;
			for(int i = 0; i < namespaceCount; i++)
			{
				if(curNamespaces != null)
					curElement = LiteModelUtils.FindElementFast(curNamespaces, fullNameParts[i]) as LiteElement;
				if(curElement == null)
				{
					curNamespaces = null;
					curElement = null;
					LiteNamespaceElement newElement = new LiteNamespaceElement(fullNameParts[i]);
					if(curNamespace == null)
						list.Add(newElement);
					else
						curNamespace.AddChild(newElement);
					curNamespace = newElement;
					continue;
				}
				LiteNamespaceElement namespaceCandidate = curElement as LiteNamespaceElement;
				if(namespaceCandidate != null)
				{
					curNamespace = namespaceCandidate;
					curNamespaces = namespaceCandidate.AllNamespaces;
				}
			}
			return curNamespace;
		}
		
		internal static LiteElement PlaceElementToCollector(IElementCollection collector, string namespaceFullName, LiteElement element)
		{
			if((collector == null) || (namespaceFullName == null) || (element == null))
				return null;
			LiteMetaDataNamespaceElement parent = LiteModelUtils.RequestMetaDataNamespace(collector, namespaceFullName);
			if(parent == null)
			{
				if(collector != null)
					collector.Add(element);
			}
			else
				parent.AddChild(element);
			return element;
		}
		#endregion
		#region GetAssemblyModel
		public static IAssemblyModel GetAssemblyModel(IElement element)
		{
			if (element == null)
				return null;
			return element.AssemblyModel;
		}

		public static IElement ReduceToCommonType(IElement element)
		{
			if (element is LiteElement)
				return element;
			LiteConverter converter = new LiteConverter();
			if (element is LanguageElement)
			{
				IElement result = converter.ConvertElement((LanguageElement)element);
				if (result is IElementModifier)
					(result as IElementModifier).SetParent(element.Parent);
				return result;
			}
			return null;
		}
		#endregion

		public static IElement FindElementInSnapshotStructure(IElement declaration)
		{
			if (declaration == null)
				return null;
			if (declaration is LiteElement)
				return declaration;
			if(declaration.Project == null)
				return declaration;
			IProjectElement project = declaration.Project;
			ProjectSourceModelCache cache = project.SourceModel as ProjectSourceModelCache;
			return cache.FindElementInSnapshotStructure(declaration);
		}

		public static bool LocationsAreEqual(IElement first, IElement second)
		{
			if ((first == null) || (second == null))
				return false;
			IElement firstClone = first;
			IElement secondClone = second;
			int firstFilesCount = firstClone.Files.Count;
			int secondFilesCount = secondClone.Files.Count;
			if(firstFilesCount != secondFilesCount)
				return false;
			if ((firstFilesCount == 0) && (secondFilesCount == 0))
				return true;
			for (int i = 0; i < firstFilesCount; i++)
			{
				string firstName = firstClone.Files[i].Name;
				TextRange firstNameRange = TextRange.Empty;
				if(firstClone.NameRanges.Count > 0)
					firstNameRange = firstClone.NameRanges[i];
				for (int j = 0; j < secondFilesCount; j++)
				{
					string secondName = secondClone.Files[j].Name;
					TextRange secondNameRange = TextRange.Empty;
					if(secondClone.NameRanges.Count > 0)
						secondNameRange = secondClone.NameRanges[j];
					if (firstName == secondName && firstNameRange == secondNameRange)
						return true;
				}
			}
			return false;
		}

		public static void VisitNodeList(NodeList list, IElementVisitor visitor)
		{
			if((list == null) || (visitor == null))
				return;
			int listCount = list.Count;
			for(int i = 0; i < listCount; i++)
			{
				visitor.Visit(list[i] as IElement);
			}
		}

		public static string GetSimpleName(IProjectElement project, string name)
		{
			return GetSimpleName(project, name, false);
		}
		
		public static string GetSimpleName(IProjectElement project, string name, bool isType)
		{
			if (! ParserServices.HasLanguageService)
				return name;
			string language = project == null ? ParserServices.LanguageService.Active : project.Language;
			if (isType && ParserServices.LanguageService.IsBuiltInType (name, language))
				name = ParserServices.LanguageService.GetFullTypeName (name, language);
			if (project != null)
				return ParserServices.LanguageService.GetSimpleName (name, language);
			return ParserServices.LanguageService.GetSimpleName (name);
		}

		public static string GetSimpleName(IProjectElement project, IElement element)
		{																		
			string name = GetSignaturePart(element);											
			return GetSimpleName(project, name, element is ITypeElement || element is ITypeReferenceExpression);
		}
		public static ITypeElement CreateArrayType(ITypeElement baseType, int rank)
		{
			LiteArrayTypeElement result = new LiteArrayTypeElement(baseType, rank);
			result.SetParent(baseType.Parent);
			return result;
		}

		public static bool ExtensiveDeclarationsMatch(ISourceTreeResolver resolver, IElement first, IElement second)
		{
			if (DeclarationsMatch(resolver, first, second)
				|| DeclarationsMatch(resolver, second, first))
				return true;
			IMemberElement interfaceMember;
			if (IsInterfaceImplementedMember(first as IMemberElement, resolver, out interfaceMember))
				if (DeclarationsMatch(resolver, interfaceMember, second))
					return true;
			if (IsInterfaceImplementedMember(second as IMemberElement, resolver, out interfaceMember))
				if (DeclarationsMatch(resolver, interfaceMember, first))
					return true;
			return false;
		}
		public static bool DeclarationsMatch(ISourceTreeResolver resolver, IElement first, IElement second)
		{
			return DeclarationsMatch(resolver, first, second, true);
		}

		public static bool DeclarationsMatch(ISourceTreeResolver resolver, IElement first, IElement second, bool checkOverriden)
		{
			if (first == null || second == null)
				return false;

			IElement firstTemplate = GetGenericTemplate(resolver, first);
			if (firstTemplate != null)
				first = firstTemplate;

			IElement secondTemplate = GetGenericTemplate(resolver, second);
			if (secondTemplate != null)
				second = secondTemplate;

			if (first == second)	// Handles methods, which are activated more than once and are used as method arguments
				return true;
			if (first is IAliasDeclaration && second is IAliasDeclaration)
				return first.Name == second.Name;

			string firstFullName = first.FullName;
			string secondFullName = second.FullName;

			IProjectElement firstProject = first.Project;
			IProjectElement secondProject = second.Project;

			if (first.InReferencedAssembly && second.InReferencedAssembly)
			{
				bool sameReference = (first == second) || (firstFullName == secondFullName);
				if (sameReference)
				{
					return !((first is IWithParameters) && (second is IWithParameters))
						|| SignatureHelper.SignaturesMatch(resolver, first as IWithParameters, second as IWithParameters);
				}
				else
				{
					if (!ElementFilters.IsMember(first) || !ElementFilters.IsMember(second))
						return false;
					if (checkOverriden && resolver.IsDeclarationOverriden(first, second))
						return true;
				}
			}
			else if ((firstProject != null) && (secondProject != null) && (firstProject == secondProject))
			{
				if (!ElementFilters.IsMember(first) && !ElementFilters.IsMember(second))
				{
					bool match = firstFullName == secondFullName;
					if (!match)
						return false;
					return !((first is IParameterElement) && (second is IParameterElement)) ||
						DeclarationsMatch(resolver, first.Parent, second.Parent, checkOverriden);
				}
				else
				{
					// The project's symbols hold Visual Basic's root namespace in the full name; a
					// parsed file's elements leave it out (their RootNamespaceFullName has it).
					if ((firstFullName == secondFullName || first.RootNamespaceFullName == secondFullName || firstFullName == second.RootNamespaceFullName) && LocationsAreEqual(first, second))
						return true;
					if (checkOverriden && resolver.IsDeclarationOverriden(first, second))
						return true;

					if (firstFullName == secondFullName && ElementFilters.IsExternMember(first) && ElementFilters.IsExternMember(second))
					{
						if (!ElementFilters.IsMember(first) && !ElementFilters.IsMember(second))
							return true;
						else
							return SignatureHelper.SignaturesMatch(resolver, first as IWithParameters, second as IWithParameters);
					}
				}
			}
			else if (IsNamespace(first) && IsNamespace(second))
				return firstFullName == secondFullName;

			if (checkOverriden && resolver.IsDeclarationOverriden(first, second))
				return true;

			ILanguageService languageService = ParserServices.LanguageService;
			if((languageService.SupportsRootMembers() && (firstProject == null)) || (secondProject == null))
				return firstFullName == secondFullName;

			if (MatchXamlDependencyMembers(resolver, first, second))
				return true;

			return false;
		}

		private static bool MatchXamlDependencyMembers (ISourceTreeResolver resolver, IElement first, IElement second)
		{
			ITypeElement parentElement = first.GetParent(LanguageElementType.Class) as ITypeElement;
			if (parentElement == null)
				return false;

			if (parentElement != second.GetParent(LanguageElementType.Class) as ITypeElement)
				return false;

			IDependencyMember firstDependencyMember = first as IDependencyMember;
			if (firstDependencyMember != null && firstDependencyMember.RegisteredName == second.Name)
				return true;

			IDependencyMember secondDependencyMember = second as IDependencyMember;
			if (secondDependencyMember != null && secondDependencyMember.RegisteredName == first.Name)
				return true;
				
			return false;
		}

		public static IElement GetDeclaration(IElement element)
		{
			if (!ParserServices.HasSourceModelService)
				return null;
			ISourceModelService modelService = ParserServices.SourceModelService;
			return modelService.GetDeclaration(element, false);
		}

		public static IElement GetDeclaration(IElement element, bool restore)
		{
			if (!ParserServices.HasSourceModelService)
				return null;
			ISourceModelService modelService = ParserServices.SourceModelService;
			return modelService.GetDeclaration(element, restore);
		}

		public static IElementCollection FindAllReferences(IElement element)
		{
			if(!ParserServices.HasSourceModelService || !ParserServices.HasRefactoringService)
				return new IElementCollection();
			
			IElement declaration = element;
			if (declaration is IExpression)
				declaration = GetDeclaration(declaration);

			ISourceModelService modelService = ParserServices.SourceModelService;
			IRefactoringService refactoringService = ParserServices.RefactoringService;
			return refactoringService.FindAllReferences(modelService.ActiveSolution, declaration);
		}

		public static IElementCollection FindAllReferences(IElement scope, IElement element)
		{
			if (!ParserServices.HasRefactoringService)
				return new IElementCollection();
			
			IElement declaration = element;
			if (declaration is IExpression)
				declaration = GetDeclaration(declaration);

			IRefactoringService refactoringService = ParserServices.RefactoringService;
			return refactoringService.FindAllReferences (scope, declaration);
		}

		private static ITypeElement[] GetDescendants (ISourceTreeResolver resolver, ITypeElement type, IElementCollection references)
		{
			if (type == null || references == null)
				return new ITypeElement[0];
			ArrayList list = new ArrayList ();
			int count = references.Count;
			for (int i = 0; i < count; i++)
			{
				IElement reference = references [i];
				if (reference == null)
					continue;
				ITypeElement child = reference.ParentType;
				if (child != null && child.DescendsFrom (resolver, type))
					list.Add (child);
			}
			return (ITypeElement []) list.ToArray (typeof (ITypeElement));			
		}

		public static ITypeElement[] GetDescendants (ITypeElement type)
		{
			if (! ParserServices.HasSourceModelService)
				return new ITypeElement [0];
			ISourceModelService sourceModelService = ParserServices.SourceModelService;
			return GetDescendants (type, sourceModelService.ActiveSolution);
		}

		public static ITypeElement[] GetDescendants (ITypeElement type, IElement scope)
		{
			if (type == null || ! ParserServices.HasSourceTreeResolver)
				return new ITypeElement [0];
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			return GetDescendants (resolver, type, scope);
		}

		public static ITypeElement[] GetDescendants (ISourceTreeResolver resolver, ITypeElement type)
		{
			if (! ParserServices.HasSourceModelService)
				return new ITypeElement [0];
			ISourceModelService sourceModelService = ParserServices.SourceModelService;
			return GetDescendants (resolver, type, sourceModelService.ActiveSolution);
		}

		public static ITypeElement[] GetDescendants (ISourceTreeResolver resolver, ITypeElement type, IElement scope)
		{
			if (resolver == null || type == null || type.IsSealed || type.IsStatic)
				return new ITypeElement[0];
			resolver.BeginResolve ();
			try {
				DescendantReferencesSearcher searcher = new DescendantReferencesSearcher (resolver);
				IElementCollection references = searcher.Search (scope, type);
				if (references == null || references.Count == 0)
					return new ITypeElement[0];
				return GetDescendants (resolver, type, references);
			} finally {
				resolver.EndResolve ();
			}
		}

		public static ITypeElement[] GetAllDescendants (ITypeElement type)
		{
			if (! ParserServices.HasSourceModelService)
				return new ITypeElement [0];
			ISourceModelService sourceModelService = ParserServices.SourceModelService;
			return GetAllDescendants (type, sourceModelService.ActiveSolution);
		}

		public static ITypeElement[] GetAllDescendants (ITypeElement type, IElement scope)
		{
			if (type == null || !ParserServices.HasSourceTreeResolver)
				return new ITypeElement [0];
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			return GetAllDescendants (resolver, type, scope);
		}

		public static ITypeElement[] GetAllDescendants (ISourceTreeResolver resolver, ITypeElement type)
		{
			if (! ParserServices.HasSourceModelService)
				return new ITypeElement [0];
			ISourceModelService sourceModelService = ParserServices.SourceModelService;
			return GetAllDescendants (resolver, type, sourceModelService.ActiveSolution);
		}

		public static ITypeElement[] GetAllDescendants (ISourceTreeResolver resolver, ITypeElement type, IElement scope)
		{
			if (resolver == null || type == null)
				return new ITypeElement[0];
			ITypeElement[] descendants = GetDescendants (resolver, type, scope);
			if (descendants == null || descendants.Length == 0)
				return new ITypeElement[0];
			List<ITypeElement> result = new List<ITypeElement> ();
			List<ITypeElement> typesToIterate = new List<ITypeElement> (descendants);
			while (typesToIterate.Count > 0)
			{
				ITypeElement currentType = typesToIterate[0];
				typesToIterate.RemoveAt (0);
				result.Add (currentType);
				descendants = GetDescendants (resolver, currentType, scope);
				if (descendants != null && descendants.Length != 0)
					typesToIterate.AddRange (descendants);
			}
			return result.ToArray ();
		}		
		#region ReferenceExpression Engine
		private static ITypeReferenceExpression CreateTypeReference(ITypeReferenceExpression type)
		{
			if (type == null)
				return null;

			if (type is TypeReferenceExpressionWrapper || type is LiteTypeReferenceExpressionWrapper)
			{
				IHasResolvePoint hasResolvePoint = (IHasResolvePoint)type;
				IElement resolvePoint = hasResolvePoint.ResolvePoint;
				
				LiteTypeReferenceExpressionWrapper result = new LiteTypeReferenceExpressionWrapper();
				result.ResolvePoint = resolvePoint;
				return result;
			}
			
			ITypeReferenceExpression baseType = CreateTypeReferenceExpression (type.BaseType);
			ITypeReferenceExpression result2 = null;
			
			if (baseType != null)
			{
				if (type.IsArrayType)
					result2 = new LiteArrayTypeReferenceExpression (baseType as LiteTypeReferenceExpression, (ushort) type.Rank);
				else if (type.IsPointerType)
					result2 = new LitePointerTypeReferenceExpression (baseType as LiteTypeReferenceExpression);
				else
					result2 = new LiteQualifiedTypeReferenceExpression (type.Name, baseType as LiteTypeReferenceExpression);
			}
			else
				result2 = new LiteSimpleTypeReferenceExpression (type.Name);
			
			LiteTypeReferenceExpression liteResult = result2 as LiteTypeReferenceExpression;
			if (liteResult != null)				
				liteResult.SetTypeProperties (type);									
				
			if (!type.IsGeneric)
				return result2;

			CreateTypeArguments (result2, type.TypeArguments);
			return result2;
		}
		private static ITypeReferenceExpressionCollection CreateTypeReferences (ITypeReferenceExpressionCollection typeRefs)
		{
			if (typeRefs == null || typeRefs.Count == 0)
				return new LiteTypeReferenceExpressionCollection();
			LiteTypeReferenceExpressionCollection result = new LiteTypeReferenceExpressionCollection();
			int count = typeRefs.Count;
			for (int i = 0; i < count; i++)
				result.Add (CreateTypeReference (typeRefs [i]));
			return result;
		}

		private static void CreateTypeArguments(ITypeReferenceExpression typeRef, ITypeElement type)
		{
			ITypeReferenceExpressionCollection typeArgs = GetActivatedGenericTypeArguments(type);
			if(typeArgs == null || typeArgs.Count == 0)
				typeArgs = GetGenericTypeArguments(type);
			CreateTypeArguments (typeRef, typeArgs);
		}

		private static void CreateTypeArguments(ITypeReferenceExpression typeRef, ITypeReferenceExpressionCollection typeRefs)
		{
			if (typeRefs == null || typeRefs.Count <= 0)
				return;
			LiteTypeReferenceExpression type = typeRef as LiteTypeReferenceExpression;
			if (type != null)
			{
				ITypeReferenceExpressionCollection args = CreateTypeReferences(typeRefs);
				type.AddTypeArguments (args);
			}
		}

		private static ITypeReferenceExpression CreateTypeReference (INamespaceElement nameSpace, IElement stop)
		{
			if (nameSpace == null)
				return null;
				
			ITypeReferenceExpression parentTypeRef = null;
			IElement parent = nameSpace.Parent;
			
			if (parent != stop && nameSpace != stop)
				parentTypeRef = CreateTypeReference (parent as INamespaceElement, stop);
				
			if (parentTypeRef != null)
				return new LiteQualifiedTypeReferenceExpression (nameSpace.Name, parentTypeRef as LiteTypeReferenceExpression);		
			
			return new LiteSimpleTypeReferenceExpression (nameSpace.Name);
		}
				
		private static bool TypeReferenceContainsElement(ITypeReferenceExpression ancestor, ITypeReferenceExpression typeRef)
		{
			if (ancestor == null || typeRef == null)
				return false;
			if (ancestor == typeRef)
				return true;
			return TypeReferenceContainsElement(ancestor.BaseType, typeRef);
		}

		private static string GetCssSelectorName(ICssSelector selector, CssSelectorType selectorType)
		{
			if(selector == null)
				return string.Empty;
			if(selector.SelectorType == selectorType)
				return selector.Name;
			// A tag with a class (div.name) is one selector, named as written: its tag before the dot, its class after.
			int dot = selector.SelectorType == CssSelectorType.TagAndClass ? selector.Name.IndexOf('.') : -1;
			if(dot >= 0 && (selectorType == CssSelectorType.Class || selectorType == CssSelectorType.Element))
				return selectorType == CssSelectorType.Class ? selector.Name.Substring(dot + 1) : selector.Name.Substring(0, dot);
			return GetCssSelectorName(selector.ChildSelector, selectorType);
		}
		#endregion
		private static IAnonymousMethodExpression ActivateLambda(IAnonymousMethodExpression lambda, IDelegateElement delegateElement)
		{
			if(delegateElement == null)
				return lambda;
			return TypeInferenceHelper.ActivateLambdaExpression(lambda, TypeInferenceHelper.GetParameterTypes(delegateElement.Parameters)) as IAnonymousMethodExpression;
		}

		public static ITypeReferenceExpression CreateTypeReferenceExpression(IElement element, string typeName, bool isPointer)
		{
			bool isManaged = ParserServices.LanguageService.HasManagedPointers();
			return CreateTypeReferenceExpression(element, typeName, isPointer, isManaged);
		}
		public static ITypeReferenceExpression CreateTypeReferenceExpression(IElement element, string typeName, bool isPointer, bool isManaged)
		{
			LiteTypeReferenceExpression result = new LiteSimpleTypeReferenceExpression(typeName);
			if(isPointer)
			{
				result = new LitePointerTypeReferenceExpression(result) {ReferenceType = TypeReferenceType.Out, IsManaged = isManaged};
			}
			result.SetParent(element);
			return result;
		}

		public static ITypeReferenceExpression CreateTypeReferenceExpression(IElement type)
		{
			return CreateTypeReferenceExpression(type, false);
		}

		public static ITypeReferenceExpression CreateTypeReferenceExpression(IElement type, bool isPointer)
		{
			return CreateTypeReferenceExpression(type, isPointer, ParserServices.LanguageService.HasManagedPointers());
		}

		private static void SetLiteMemberFlags(LiteMemberElement member, LiteTypeReferenceExpression typeRef)
		{
			if(member == null || typeRef == null)
				return;
			if(member.IsConstVolatile)
			{
				typeRef.IsConst = true;
				typeRef.IsVolatile = true;
			}
			else
			{
				typeRef.IsConst = member.IsConst;
				typeRef.IsVolatile = member.IsVolatile;
			}
		}
		
		public static ITypeReferenceExpression CreateTypeReferenceExpression(IElement type, bool isPointer, bool isManaged)
		{
			if (type == null)	return null;
			
			LiteTypeReferenceExpression result = null;
			
			if (type is LiteTypeReferenceExpression)
				result = (LiteTypeReferenceExpression) type;
			else if (type is ITypeElement)
				result = CreateTypeReference ((ITypeElement) type) as LiteTypeReferenceExpression;
			else
				result = CreateTypeReference (type as ITypeReferenceExpression) as LiteTypeReferenceExpression;
			
			if (!isPointer)
				return result;
			
			if (result == null) return null;			
			LiteTypeReferenceExpression result2 = result.Clone() as LiteTypeReferenceExpression;
			if (result2 == null) return null;
			
			LitePointerTypeReferenceExpression result3 = new LitePointerTypeReferenceExpression (result2);
			result3.ReferenceType = TypeReferenceType.Out;
			result3.IsManaged = isManaged;
			LiteModelUtils.SetLiteMemberFlags(type as LiteMemberElement, result3);
			result3.SetParent (type);
			
			return result3;
		}

		public static ITypeReferenceExpression CreateTypeReference(ITypeElement type)
		{
			return CreateTypeReference(type, null);
		}
		
		public static ITypeReferenceExpression CreateTypeReference(ITypeElement type, IElement stop)
		{
			if (type == null)	return null;
									
			IAnonymousTypeElement anonymousType = type as IAnonymousTypeElement;
			if (anonymousType != null)
				return new LiteAnonymousTypeReferenceExpression (anonymousType);								
			
			if (type is IArrayTypeElement)
			{
				IArrayTypeElement arrayType = (IArrayTypeElement) type;
				ITypeReferenceExpression baseTypeRef = CreateTypeReference (arrayType.BaseType, stop);
				return new LiteArrayTypeReferenceExpression (baseTypeRef as LiteTypeReferenceExpression, (ushort) arrayType.Rank);
			}
			
			if (type is IDynamicTypeElement)
				return new LiteDynamicTypeReferenceExpression ();
			
			ITypeReferenceExpression result = null;
			IElement parent = type.Parent;
			
			if (parent != null && parent != stop && type != stop && !type.IsTypeParameter)
			{
				if (parent is ITypeElement)
					result = CreateTypeReference ((ITypeElement) parent, stop);
				else if (parent is INamespaceElement)
					result = CreateTypeReference ((INamespaceElement) parent, stop);					
			}
			
			ITypeReferenceExpression result2 = null;			
			
			if (result != null)
			{
				if (type.IsGeneric)
				{
					result2 = new LiteQualifiedGenericTypeReferenceExpression (type.Name, result as LiteTypeReferenceExpression);
					CreateTypeArguments (result2, type);
				}
				else
					result2 = new LiteQualifiedTypeReferenceExpression (type.Name, result as LiteTypeReferenceExpression);
			}
			else if (type.IsGeneric)
			{
				result2 = new LiteSimpleGenericTypeReferenceExpression (type.Name);
				CreateTypeArguments (result2, type);
			}
			else
				result2 = new LiteSimpleTypeReferenceExpression (type.Name);
			
			return result2;
		}
		public static IElementCollection FilterCorrectMembersByActivatedType(IElementCollection members)
		{
			IElementCollection result = new IElementCollection();
			if(members == null)
				return result;
			int memberCount = members.Count;
			for(int i = 0; i < memberCount; i++)
			{
				IMethodElement method = members[i] as IMethodElement;
				if(method == null)
				{
					result.Add(members[i]);
					continue;
				}
				bool methodOk = true;
				for(int j = 0; j < method.TypeParameters.Count; j++)
				{
					if(!LiteModelUtils.IsCorrectActivatedType(method.TypeParameters[j]))
					{
						methodOk = false;
						break;
					}
				}
				if(methodOk)
					result.Add(members[i]);
			}
			return result;
		}
		public static bool IsCorrectActivatedType(ITypeParameter typeParameter)
		{
			if(typeParameter == null || !typeParameter.IsActivated || typeParameter.ActivatedType == null)
				return false;
			ITypeParameterConstraintCollection constraints = typeParameter.Constraints;
			if(constraints == null || constraints.Count == 0)
				return true;
			ITypeElement activatedType = typeParameter.ActivatedType.GetDeclaration() as ITypeElement;
			if(activatedType == null)
				return false;
			for(int i = 0; i < constraints.Count; i++)
			{
				ITypeParameterConstraint curConstraint = constraints[i];
				if(curConstraint is IStructTypeParameterConstraint && !(activatedType is IStructElement))
					return false;
				if(curConstraint is IClassTypeParameterConstraint && !(activatedType is IClassElement))
					return false;
				if(curConstraint is INewTypeParameterConstraint)
				{
					bool foundNew = false;
					IMemberElementCollection members = activatedType.Members;
					if(members != null)
					{
						for(int j = 0; j < members.Count; j++)
						{
							IMethodElement curMember = members[j] as IMethodElement;
							if((curMember != null) && SourceModelUtils.IsDefaultConstructor(curMember))
							{
								foundNew = true;
								break;
							}
						}
					}
					return foundNew;
				}
				if(curConstraint is INamedTypeParameterConstraint)
				{
					ITypeReferenceExpression typeConstraint = (curConstraint as INamedTypeParameterConstraint).TypeReference;
					if(typeConstraint == null)
						return false;
					ITypeElement constraintType = typeConstraint.GetDeclaration() as ITypeElement;
					if(constraintType == null)
						return false;
					if(!activatedType.Is(constraintType))
						return false;
				}
			}
			return true;
		}

		internal static LiteElementCollection CloneLiteElementCollection(LiteElementCollection coll)
		{
			if(coll == null || coll.Count == 0)
				return null;
			LiteElementCollection result = new LiteElementCollection();
			int count = coll.Count;
			for(int i = 0; i < count; i++)
			{
				LiteElement curElement = coll[i];
				result.Add(curElement.Clone() as LiteElement);
			}
			return result;
		}
		public static bool IsCaseSensitive(IElement element)
		{
			if (element == null)
				return false;
			IProjectElement project = element.Project;
			if (project == null)
				return true; // metadata
			return project.IsCaseSensitive (element);
		}
		internal static IPropertyElement CreateProperty(ITypeElement parent, string name, string type)
		{
			if(parent == null)
				return null;
			SourceFile file = parent.FirstFile as SourceFile;
			if(file == null)
				return null;
			LiteSimpleTypeReferenceExpression typeRef = new LiteSimpleTypeReferenceExpression(type);
			LitePropertyElement result = new LitePropertyElement(name, typeRef);
			result.Visibility = MemberVisibility.Public;
			result.IsAbstract = false;
			result.HasDelimitedBlock = false;
			result.SetParent(parent);
			return result;
		}
		public static bool IsAncestorForType(ITypeElement type, IElement element)
		{
			if(type == null || element == null)
				return false;
			ITypeReferenceExpression typeRef = element as ITypeReferenceExpression;
			if(typeRef == null)
				return false;
			if(TypeReferenceContainsElement(type.PrimaryAncestor, typeRef))
				return true;
			ITypeReferenceExpressionCollection secondaryAncestors = type.SecondaryAncestors;
			if(secondaryAncestors == null || secondaryAncestors.Count == 0)
				return false;
			foreach(ITypeReferenceExpression curTypeRef in secondaryAncestors)
				if(TypeReferenceContainsElement(curTypeRef, typeRef))
					return true;
			return false;
		}
		public static bool IsGlobalNameSpaceReference(INamespaceReference reference)
		{
			if(reference == null)
				return false;
			IQualifiedAliasExpression expr = reference.FindChildByName("global") as IQualifiedAliasExpression;
			return ((expr != null) && (expr.IsGlobal));
		}

		public static bool IsIdHtmlAttribute(IElement element)
		{
			IHtmlAttribute attr = element as IHtmlAttribute;
			if(attr == null)
				return false;
			return  LiteModelUtils.NamesMatch(attr, "id", false);
		}

		public static bool IsCssClassHtmlAttribute(IElement element)
		{
			IHtmlAttribute attr = element as IHtmlAttribute;
			if(attr == null)
				return false;
			return  LiteModelUtils.NamesMatch(attr, "class", false) 
				|| LiteModelUtils.NamesMatch(attr, "cssclass", false);
		}

		public static bool InJavaScript(IElement element)
		{
			if (element == null)
				return false;
			
			SourceFile sourceFile = element.FirstFile as SourceFile;
			if (SourceModelUtils.IsJavaScriptFile(sourceFile))
				return true;
			
			IHtmlScriptDefinition script = element.GetParent(LanguageElementType.HtmlScriptDefinition) as IHtmlScriptDefinition;
			if (script != null && ContainsJavaScriptAttribute(script))
				return true;

			HtmlAttribute attribute = element.GetParent(LanguageElementType.HtmlAttribute) as HtmlAttribute;
			if (attribute != null && SourceModelUtils.ContainsJScript(attribute) && SourceModelUtils.ContainsInScriptCode(attribute, element as LanguageElement))
				return true;

			return false;
		}
		
		public static bool IsJavaScriptAttribute(IElement element)
		{
			IXmlAttribute	attribute = element as IXmlAttribute;
			
			return attribute != null && 
				(
				(LiteModelUtils.NamesMatch(attribute as IElement, "language") && String.Compare(attribute.Value, "javascript", true) == 0) ||
				(LiteModelUtils.NamesMatch(attribute as IElement, "type") && String.Compare(attribute.Value, "text/javascript", true) == 0) ||
				(LiteModelUtils.NamesMatch(attribute as IElement, "language") && String.Compare(attribute.Value, "jscript", true) == 0) ||
				(LiteModelUtils.NamesMatch(attribute as IElement, "type") && String.Compare(attribute.Value, "text/jscript", true) == 0)
				);
		}

		public static bool ContainsJavaScriptAttribute(IHtmlScriptDefinition script)
		{
			if (script == null) return false;
			if (script.Attributes.Count == 0)
				return true;
			foreach (object obj in script.Attributes)
			{
				IXmlAttribute attrib = obj as IXmlAttribute;
				if (attrib != null && IsJavaScriptAttribute(attrib))
					return true;
			}
			return false;
		}
		
		public static string[] GetCssClassNamesFromAttribute(IElement element)
		{
			IHtmlAttribute attribute = element as IHtmlAttribute;
			if(!IsCssClassHtmlAttribute(attribute))
				return null;
			return GetCssClassNamesFromAttributeValue(attribute.Value);
		}
		
		public static string[] GetCssClassNamesFromAttributeValue(string attributeValue)
		{
			if(String.IsNullOrEmpty(attributeValue))
				return null;
			return attributeValue.Split(new char[] {' ', '\t', '\r', '\n'});
		}
		
		public static string GetCssHashSelectorName(ICssSelector selector)
		{
			return GetCssSelectorName(selector, CssSelectorType.Hash);
		}
		
		public static string GetCssClassSelectorName(ICssSelector selector)
		{
			return GetCssSelectorName(selector, CssSelectorType.Class);
		}
		
		public static string GetCssNameSelectorName(ICssSelector selector)
		{
			return GetCssSelectorName(selector, CssSelectorType.Name);
		}

		public static string GetGlobalNamespaceName(INamespaceReference reference)
		{
			if(reference == null)
				return string.Empty;
			if(!IsGlobalNameSpaceReference(reference))
				return string.Empty;
			string result = string.Empty;
			IElement current = null;
			if(reference.Children.Count == 0)
				return string.Empty;
			current = reference.Children[0];
			while((current != null) && !IsGlobalQualifiedAliasExpr(current as IQualifiedAliasExpression))
			{
				result = current.Name + "." + result;
				if(current.Children.Count == 0)
					current = null;
				else
					current = current.Children[0];
			}
			return result.TrimEnd(CHAR_Separator);
		}
		public static string GetGlobalNamespaceName(string namespaceName, ISourceFile file)
		{
			if(string.IsNullOrEmpty(namespaceName))
				return string.Empty;
			if(!namespaceName.StartsWith("global", StringComparison.OrdinalIgnoreCase))
				return string.Empty;
			INamespaceReference reference = file.FindChildByName(namespaceName) as INamespaceReference;
			if(reference == null)
				return string.Empty;
			return GetGlobalNamespaceName(reference);
		}

		public static IElementCollection GetConstructorsFromType(ISourceTreeResolver resolver, IElement type)
		{
			IElementCollection result = new IElementCollection();
			if((type == null))
				return result;
			ITypeElement typeDeclaration = GetElementType(resolver, type);
			GetNotStaticConstructors(result, typeDeclaration);
			return result;
		}
		
		public static IElement GetDefaultConstructor(ISourceTreeResolver resolver, IElement type)
		{			
			if((type == null))
				return null;
			ITypeElement typeDeclaration = GetElementType(resolver, type);
			if((typeDeclaration == null))
				return null;
			Hashtable checkedTypes = new Hashtable();
			return GetBaseDefaultConstructor(resolver, checkedTypes, typeDeclaration);
		}

		public static IHandlerStatement GetParentAddRemoveHandler(IElement element)
		{
			if (element == null)
				return null;
			IAddHandlerStatement addHandler = element.GetParent(LanguageElementType.AddHandler) as IAddHandlerStatement;
			if (addHandler != null)
				return addHandler;
			IRemoveHandlerStatement removeHandler = element.GetParent(LanguageElementType.RemoveHandler) as IRemoveHandlerStatement;
			if (removeHandler != null)
				return removeHandler;
			return null;
		}

		public static IExpression GetMethodGroupReference(IExpression expression)
		{
			return LiteModelUtils.GetMethodGroupReference(expression, ParserServices.SupportsParenslessCalls(expression));
		}

		private static bool CanBeMethodGroupReference(IExpression expression)
		{
			if (expression == null)
				return false;
			if (expression is IAddressOfExpression)
				return true;
			if (expression.Parent is IAddressOfExpression)
				return true;
			IFieldElement field = expression.Parent as IFieldElement;
			if ((field != null) && field.IsAspxTag && field.IsRunAtServer)
				return true;
			if (LiteModelUtils.GetParentAddRemoveHandler(expression) != null)
				return true;
			return false;
		}
		
		public static IExpression GetMethodGroupReference(IExpression expression, bool supportsParenslessCalls)
		{
			if(expression == null)
				return null;

			if(expression is IAttributeVariableInitializer)
				return GetMethodGroupReference(((IAttributeVariableInitializer)expression).RightSide);

			if (supportsParenslessCalls && !CanBeMethodGroupReference(expression))
				return null;
			IExpression methodExpression = null;
			IElementReferenceExpression elementExpression = expression as IElementReferenceExpression;
			if (elementExpression != null)
			{
				IReferenceExpression rExpr = elementExpression.Parent as IReferenceExpression;

				if (rExpr != null && rExpr.Source == elementExpression)
					return null;
			}
			
			if(elementExpression != null)
				if((!(elementExpression is IQualifiedElementReferenceExpression)) || (elementExpression.Name != "."))
					methodExpression = elementExpression;
			if(supportsParenslessCalls)
			{
				IAddressOfExpression addressExpression = expression as IAddressOfExpression;
				if((methodExpression == null) && (addressExpression != null))
					methodExpression = addressExpression.Expression;
			}
			return methodExpression;
		}

		public static bool IsDelegateCreationExpression(ISourceTreeResolver resolver, IObjectCreationExpression objectCreate)
		{
			if(objectCreate == null)
				return false;
			return resolver.ResolveExpression(objectCreate.ObjectType) is IDelegateElement;
		}

		public static IElement GetDelegateTypeFromCreationExpression(ISourceTreeResolver resolver, IObjectCreationExpression objectCreate)
		{
			if(objectCreate == null)
				return null;
			IExpressionCollection args = objectCreate.Arguments;
			if((args == null) || (args.Count == 0))
				return null;
			IExpression arg = args[0];
			if(arg == null)
				return null;
			IDelegateElement delegateDecl = resolver.ResolveExpression(objectCreate.ObjectType) as IDelegateElement;
			if(delegateDecl == null)
				return null;
			if ((arg is IAnonymousMethodExpression) && ArgumentsHelper.HasLambdaConversion(resolver, delegateDecl, (IAnonymousMethodExpression)arg))
			{
				return delegateDecl;
			}
			IDelegateElement argDelegateDecl = resolver.ResolveExpression(arg, false) as IDelegateElement;
			if(argDelegateDecl != null)
			{
				if(SignatureHelper.ParametersMatch(resolver, delegateDecl.Parameters, argDelegateDecl.Parameters))
					return delegateDecl;
			}
			IExpression methodGroup = GetMethodGroupReference(arg);
			if(methodGroup != null)
			{
				if(ArgumentsHelper.HasMethodGroupConversion(resolver, delegateDecl, methodGroup, SourceModelUtils.IsStrictOptionOff(methodGroup) ? TypeConversionMode.ImplicitOrExplicitConversion : TypeConversionMode.ImplicitConversion))
					return delegateDecl;
			}
			return null;
		}

		public static ISourceFile GetMasterPageFile(ISourceFile file)
		{
			IAspSourceFile aspFile = file as IAspSourceFile;
			if(aspFile == null)
				return null;
			string name = aspFile.MasterPageFile;
			if(String.IsNullOrEmpty(name))
				return null;
			IProjectElement project = file.Project;
			if(project == null)
				return null;
			return project.FindDiskFile(name);
		}

		public static IElementCollection GetImplicitTypes(ISourceTreeResolver resolver, IElement type)
		{
			ITypeElement typeDeclaration = type as ITypeElement;
			if(typeDeclaration == null)
			{
				ITypeReferenceExpression typeReference = type as ITypeReferenceExpression;
				if((typeReference != null) && typeReference.IsNullable)
					typeDeclaration = resolver.ResolveNullable(typeReference) as ITypeElement;
				if(typeDeclaration == null)
					return null;
			}
			IMemberElementCollection members = typeDeclaration.Members;
			if((members == null) || (members.Count == 0))
				return null;
			Predicate<IElement> match = 
				delegate(IElement element) 
			{ 
				if(element == null)
					return false;
				IMethodElement method = element as IMethodElement;
				return (method != null) && (method.IsImplicitCast); 
			};
			PredicateElementFilter filter = new PredicateElementFilter(match);
			IElementCollection casts = ElementCollector.Filter(members, filter);
			if((casts == null) || (casts.Count == 0))
				return null;

			IElementCollection result = new IElementCollection();
			foreach(IElement cast in casts)
			{
				IMethodElement castMethod = cast as IMethodElement;
				if(castMethod == null)
					continue;
				ITypeReferenceExpression castType = castMethod.Type;
				if(castType == null)
					continue;
				IElement castDeclaration = resolver.ResolveExpression(castType);
				if(castDeclaration == null)
					continue;
				result.Add(castDeclaration);
			}
			return result;
		}
		
		public static IElement GetNullableElementType(ISourceTreeResolver resolver, IElement element)
		{
			IElement result = GetNullableElementTypeRef(element);
			if(result != null)
				return result;
			return GetNullableElementTypeDef(resolver, element);
		}
		
		public static bool IsLateBindingReference(ISourceTreeResolver resolver, IElement element)
		{
			if((element == null) || (resolver == null))
				return false;
			if(!SourceModelUtils.IsStrictOptionOff(element))
				return false;
			IWithSource withSource = element as IWithSource;
			if(withSource == null)
				return false;
			IExpression source = withSource.Source;
			if(source == null)
				return false;
			return IsSystemObject(resolver.ResolveExpression(source));
		}
		internal static ITypeReferenceExpression GetEventType(IEventElement eventDecl)
		{
			if(eventDecl == null)
				return null;
			if(eventDecl.Type != null)
				return eventDecl.Type;
			IElementCollection implicitElements = eventDecl.ImplicitElements;
			if(implicitElements == null)
				return null;
			foreach(IElement curElement in implicitElements)
			{
				IFieldElement curField = curElement as IFieldElement;
				if(curField != null && curField.Type != null)
					return curField.Type;
			}
			return null;
		}

		public static bool IsStringFormatCall(IMethodReferenceExpression formatCall)
		{
			if(formatCall == null)
				return false;
			IExpression source = formatCall.Source;
			if(source == null)
				return false;
			if(!(source is IReferenceExpression) && !(source is IThisReferenceExpression) && !(source is IBaseReferenceExpression))
				return false;
			string name = formatCall.Name;
			List<string> typeNames = new List<string>();
			if(name == "Format")
				typeNames.Add("System.String");
			else if(name == "AppendFormat")
				typeNames.Add("System.Text.StringBuilder");
			else if (name == "Write" || formatCall.Name == "WriteLine")
			{
				typeNames.Add("System.Console");
				typeNames.Add("System.IO.TextWriter");
			}
			if (typeNames.Count > 0)
			{
				foreach (string typeName in typeNames)
				{
					ITypeElement type = source.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
					if (type != null && type.Is(typeName))
						return true;
				}
			}
			return false;			
		}

		private static bool Is (IAttributeElement attr, string attrFullName, string attrShortName)
		{
			if (attr == null || ! attr.Name.Contains (attrShortName))
				return false;
			ITypeElement attributeType = ParserServices.SourceTreeResolver.FindAttributeDeclaration(attr) as ITypeElement;
			if (attributeType == null)
				return false;
			return String.Compare (attributeType.FullName, attrFullName, true) == 0;
		}
		
		private static bool ContainsAttribure (ITypeElement type, string attrFullName, string attrShortName)
		{
			if (type == null || type.Attributes == null)
				return false;
			
			foreach (IAttributeElement attr in type.Attributes)
				if (Is (attr, attrFullName, attrShortName))
					return true;
					
			return false;
		}

		internal static bool IsComType(ITypeElement parentType)
		{
			if(parentType == null)
				return false;
			return ContainsAttribure (parentType, STR_ComImportAttribute, STR_ComImport) && ContainsAttribure (parentType, STR_GuidAttribute, STR_Guid);
		}

		public static bool IsComMember(IElement element)
		{
			IMemberElement member = element as IMemberElement;
			if(member == null)
				return false;
			return IsComType(member.Parent as ITypeElement);
		}

		public static SortedList GetFileLevelUsingList(SourceFile file)
		{
			SortedList usings = new SortedList();
			if(file == null)
				return usings;
			
			LanguageElementType[] types = new LanguageElementType[]{ LanguageElementType.UsingDeclaration };
			ElementEnumerable enumerator = new ElementEnumerable(file, types, false);
			
			foreach (LanguageElement element in enumerator)
			{
				if ((element != null) && 
					!String.IsNullOrEmpty(element.Name) && 
					!usings.Contains(element.Name))
				{
					usings.Add(element.Name, element.Name);
				}
			}
			
			return usings;
		}
		
		private static bool ValidateLambdaInference(ISourceTreeResolver resolver, IParameterElement parameter, ILambdaExpression lambdaExpression)
		{
			ILambdaExpression lambda = TypeInferenceHelper.ActivateLambdaExpression(lambdaExpression, parameter.Type.TypeArguments) as ILambdaExpression;
			if(lambda == null)
				return false;
			foreach(IElement child in lambda.Children)
			{
				IMethodCallExpression call = child as IMethodCallExpression;
				if(call != null)
				{
					IElementCollection decls = resolver.FindAllElementDeclarations(call);
					if((decls != null) && (decls.Count == 1))
						return true;
				}
			}
			return false;
		}
		
		private static bool ValidateLambdaInference(ISourceTreeResolver resolver, IMethodElement method, IExpressionCollection arguments)
		{
			for(int i = 0; i < arguments.Count; i++)
			{
				ILambdaExpression refExpr = arguments[i] as ILambdaExpression;
				if((refExpr != null) && !ValidateLambdaInference(resolver, method.Parameters[i], refExpr))
					return false;
			}
			return true;
		}
		
		public static IElementCollection FilterMembersWithApprovedLambdaInference(ISourceTreeResolver resolver, IElementCollection members, IExpressionCollection arguments, IElementCollection affectedDeclarations)
		{
			if((members == null) || (members.Count == 0))
				return members;
			IElementCollection result = new IElementCollection();
			foreach(IElement member in members)
			{
				IMethodElement method = member as IMethodElement;
				if((method == null) || (arguments.Count != method.Parameters.Count))
					continue;
				if(ValidateLambdaInference(resolver, method, arguments))
					result.Add(method);
			}
			return result;
		}
		private static bool IsCoreType(IElement element, string typeName)
		{
			ITypeElement type = element as ITypeElement;
			if(type == null)
				return false;
			if (! type.InReferencedAssembly)
				if (type.Project == null || !type.Project.NotImportStdLib)
					return false;
			if(typeName != type.Name)
				return false;
			IElement parent = type.Parent;
			if((parent == null) || (parent.ElementType != LanguageElementType.Namespace))
				return false;
			return (parent.Name == "System");
		}
		public static bool IsSystemObject(IElement type)
		{
			return IsCoreType(type, "Object");
		}
		public static bool IsSystemVoid(IElement type)
		{
			return IsCoreType(type, "Void");
		}
		public static bool IsSystemDelegate(IElement type)
		{
			return IsCoreType(type, "Delegate");
		}
		public static bool IsSystemMulticastDelegate(IElement type)
		{
			return IsCoreType(type, "MulticastDelegate");
		}
		public static bool IsSystemString(IElement type)
		{
			return IsCoreType(type, "String");
		}

		#endregion
	}
	
}
