/*
 * Builds a syntax-tree member that implements or overrides a given interface or base-class member.
 * ImplementMember resolves the source member to a Member if it can, then clones it or builds a
 * fresh method, property or event shell with copied parameters. It then substitutes the generic
 * arguments that the active type passes to the declaring type. After that it adjusts modifiers:
 * abstract members become overrides, virtual members become overrides whose bodies call the base
 * member, and interface members become public or get an explicit interface-qualified name.
 * AddThrowStatementNode can afterwards replace the bodies or accessors of such a member with a
 * throw statement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.StructuralParser.Helpers
{
	class MemberImplementationHelper
	{
		/// <summary>
		/// Name of the implicit setter argument, used by generated base assignments and by the Set
		/// parameter that AddThrowStatementNode creates.
		/// </summary>
		private const string STR_Value = "value";
		/// <summary>
		/// Copies each parameter as name, type and direction. A parameter whose name is empty or
		/// whose type cannot be turned into a type
		/// reference is silently dropped. Null input gives null, and an empty input gives an empty
		/// collection.
		/// </summary>
		private static LanguageElementCollection CreateNewParameters(IParameterElementCollection parameters)
		{
			if (parameters == null)
				return null;
			LanguageElementCollection methodParams = new LanguageElementCollection();
			foreach (IParameterElement param in parameters)
			{
				string paramName = param.Name;
				TypeReferenceExpression paramType = SourceModelUtils.CreateTypeReferenceExpression(((IHasType)param).Type);
				if (string.IsNullOrEmpty(paramName) || paramType == null)
					continue;
				Param newParam = new Param(paramName);
				newParam.MemberTypeReference = paramType;
				newParam.Direction = param.Direction;
				methodParams.Add(newParam);
			}
			return methodParams;
		}
		/// <summary>
		/// When memberElement is null, only the IMemberElement data is available, so a new Method,
		/// Property or Event is built from it; any other element type gives null. Otherwise
		/// memberElement is cloned and missing bodies or accessors are added. Both paths end in
		/// SetCorrectMemberType, which returns at once when memberElement is null, so fresh shells
		/// keep their declared type unchanged.
		/// </summary>
		private static Member GetClonnedMemberOrCreateNew(MemberImplementationArgs args, Member memberElement)
		{
			IMemberElement member = args.Member;
			if (member == null)
				return null;

			Member mem = null;
			bool isExplicitImplementation = args.IsExplicitImplementation;
			if (memberElement == null)
			{
				switch (member.ElementType)
				{
					case LanguageElementType.Method:
						{
							IMethodElement method = member as IMethodElement;
							Method newMethod = new Method();
							mem = newMethod;
							newMethod.MethodType = method.MethodType;
							// Requests a code block for the new method.
							newMethod.GenerateCodeBlock = true;
							LanguageElementCollection methodParams = CreateNewParameters(((IWithParameters)method).Parameters);
							if (methodParams != null && methodParams.Count > 0)
								((Method) newMethod).AddParameters(methodParams);
							break;
						}
					case LanguageElementType.Property:
						{
							IPropertyElement property = member as IPropertyElement;
							mem = new Property();
							if (property.GetMethod != null)
								((Property)mem).AddNode(new Get());
							if (property.SetMethod != null)
								((Property)mem).AddNode(new Set());
							// The source reported neither accessor, so IsReadOnly decides:
							// read-only gets only a getter, and anything else gets both.
							if (((Property)mem).NodeCount == 0)
							{
								if (((IMemberElement)property).IsReadOnly)  
									((Property)mem).AddNode(new Get());
								else
								{
									((Property)mem).AddNode(new Get());
									((Property)mem).AddNode(new Set());
								}
							}
							if (property.IsIndexed)
							{
								LanguageElementCollection propertyParams = CreateNewParameters(((IWithParameters)property).Parameters);
								if (propertyParams != null && propertyParams.Count > 0)
									((Property)mem).AddParameters(propertyParams);
							}
							break;
						}
					case LanguageElementType.Event:
						{
							mem = new Event();
							break;
						}
					default:
						return null;
				}
				// Name, type and visibility are copied after the switch, so each of the three
				// kinds gets them the same way; a member without IHasType keeps no type reference.
				mem.Name = member.Name;
				if (member is IHasType)
					mem.MemberTypeReference = SourceModelUtils.CreateTypeReferenceExpression(((IHasType)member).Type);
				mem.Visibility = member.Visibility;
			}
			else
			{
				mem = memberElement.Clone() as Member;
				if (mem is Method)
					((Method) mem).GenerateCodeBlock = true;
				else
				{
					Property property = mem as Property;
					if (property != null)
					{
						// Only explicit implementations and read-only or write-only properties are
						// changed. The clone's IsReadOnly or IsWriteOnly is checked first, then
						// the original's accessor pair: getter only adds Get, setter only adds
						// Set, and any other case ensures both. For example, an explicit property
						// whose original has both accessors reaches the last branch and adds
						// nothing already present.
						if (isExplicitImplementation || ((Property)property).IsReadOnly || ((Property) property).IsWriteOnly)
						{
							bool hasGetter = ((Property)memberElement).HasGetter;
							bool hasSetter = ((Property)memberElement).HasSetter;
							if (((Property)property).IsReadOnly || (hasGetter && !hasSetter))
							{
								if (!property.HasGetter)
									property.AddNode(new Get());
							}
							else if (((Property)property).IsWriteOnly || (hasSetter && !hasGetter))
							{
								if (!property.HasSetter)
									property.AddNode(new Set());
							}
							else
							{
								if (!property.HasGetter)
									property.AddNode(new Get());
								if (!property.HasSetter)
									property.AddNode(new Set());
							}
						}
					}
				}
			}
			SetCorrectMemberType(mem, args, memberElement);

			return mem;
		}
		/// <summary>
		/// Replaces the generic type parameters in the member's type with the arguments the active
		/// type passes to the member's declaring type. For example, if the active type derives from
		/// Base&lt;int&gt; and Base&lt;T&gt; declares T Value, T is index 0 in Base's parameters
		/// and typeArguments[0] is int, so the clone's type becomes int. For a List&lt;T&gt; member
		/// type, the else branch yields List&lt;int&gt;. Any missing piece returns without a
		/// change.
		/// </summary>
		private static void SetCorrectMemberType(Member clone, MemberImplementationArgs args, Member memberElement)
		{
			if (clone == null || args == null || memberElement == null || memberElement.MemberTypeReference == null || memberElement.Parent == null)
				return;
			IElement memberTypeElement = memberElement.MemberTypeReference.GetDeclaration();
			TypeDeclaration activeType = args.ActiveType;
			if (memberTypeElement == null || activeType == null)
				return;
			TypeDeclaration parentType = memberElement.Parent.GetDeclaration() as TypeDeclaration;
			// A declaring type without a generic modifier has nothing to substitute.
			if (parentType == null || ((AccessSpecifiedElement)parentType).GenericModifier == null)
				return;
			TypeParameterCollection typeParameters = ((AccessSpecifiedElement)parentType).GenericModifier.TypeParameters;
			if (typeParameters == null || typeParameters.Count == 0)
				return;
			TypeReferenceExpressionCollection typeArguments = GetAncestorTypeArguments(activeType, parentType.FullName);
			if (typeArguments == null || typeArguments.Count == 0)
				return;
			if (memberTypeElement is ITypeParameter)
			{
				int index = typeParameters.IndexOf(memberTypeElement as ITypeParameter);
				// An index outside the argument list, such as an ancestor reference written with
				// fewer arguments, leaves the type unchanged.
				if (index < 0 || index > typeArguments.Count - 1)
					return;
				TypeReferenceExpression argument = typeArguments[index];
				if (argument != null)
				{
					clone.MemberTypeReference = argument.Clone() as TypeReferenceExpression;
					return;
				}
			}
			else
			{
				// The type is not itself a type parameter, so its argument list is rebuilt. A null
				// result, meaning some argument could not be resolved, or an empty result for a
				// non-generic type, keeps the clone's original arguments.
				TypeReferenceExpressionCollection newMemberTypeArgs = SetGenericMemberType(memberElement.MemberTypeReference, typeParameters, typeArguments);
				if (newMemberTypeArgs != null && newMemberTypeArgs.Count > 0)
				{
					clone.MemberTypeReference.TypeArguments = newMemberTypeArgs;
				}
			}
		}
		/// <summary>
		/// Walks the type arguments recursively. Each argument that resolves to one of the
		/// declaring type's parameters is replaced by a clone of the matching argument. Each
		/// argument that resolves to a type is cloned and its own arguments are processed the same
		/// way. For example, Dictionary&lt;string, List&lt;T&gt;&gt; with T mapped to int gives
		/// [string, List&lt;int&gt;]. Any unresolvable argument or out-of-range index makes the
		/// whole result null.
		/// </summary>
		private static TypeReferenceExpressionCollection SetGenericMemberType(TypeReferenceExpression memberElementType, TypeParameterCollection typeParameters, TypeReferenceExpressionCollection typeArguments)
		{
			TypeReferenceExpressionCollection result = new TypeReferenceExpressionCollection();
			foreach (TypeReferenceExpression currentArg in memberElementType.TypeArguments)
			{
				IElement currentDecl = currentArg.GetDeclaration();
				ITypeParameter currentAsTypeParameter = currentDecl as ITypeParameter;
				if (currentAsTypeParameter != null)
				{
					int index = typeParameters.IndexOf(currentAsTypeParameter);
					if (index < 0 || typeArguments.Count - 1 < index)
						return null;
					result.Add(typeArguments[index].Clone() as TypeReferenceExpression);
				}
				else
				{
					ITypeElement currentAsTypeElement = currentDecl as ITypeElement;
					if (currentAsTypeElement == null)
						return null;
					TypeReferenceExpression newMemberTypeArg = currentArg.Clone() as TypeReferenceExpression;
					TypeReferenceExpressionCollection nestedArgs = SetGenericMemberType(currentArg, typeParameters, typeArguments);
					if (nestedArgs == null)
						return null;
					newMemberTypeArg.TypeArguments = nestedArgs;
					result.Add(newMemberTypeArg);
				}
			}
			return result;
		}
		/// <summary>
		/// Depth-first search through the primary ancestor first, then the secondary ancestors,
		/// comparing each resolved declaration's FullName. It returns the type arguments written on
		/// the reference that names the target. For class C : B and B : A&lt;string&gt;, searching
		/// for A from C recurses into B and returns [string]. Ancestors that do not resolve to a
		/// TypeDeclaration are skipped.
		/// </summary>
		private static TypeReferenceExpressionCollection GetAncestorTypeArguments(TypeDeclaration activeType, string fullName)
		{
			if (activeType == null || string.IsNullOrEmpty(fullName))
				return null;
			TypeReferenceExpressionCollection result = null;
			TypeDeclaration ancestorTypeDeclaration = null;
			if (activeType.PrimaryAncestorType != null)
			{
				ancestorTypeDeclaration = activeType.PrimaryAncestorType.GetDeclaration() as TypeDeclaration;
				if (ancestorTypeDeclaration != null)
				{
					if (ancestorTypeDeclaration.FullName == fullName)
						return activeType.PrimaryAncestorType.TypeArguments;
					result = GetAncestorTypeArguments(ancestorTypeDeclaration, fullName);
					if (result != null)
						return result;
				}
			}
			foreach (TypeReferenceExpression exp in activeType.SecondaryAncestorTypes)
			{
				ancestorTypeDeclaration = exp.GetDeclaration() as TypeDeclaration;
				if (ancestorTypeDeclaration != null)
				{
					if (ancestorTypeDeclaration.FullName == fullName)
						return exp.TypeArguments;
					result = GetAncestorTypeArguments(ancestorTypeDeclaration, fullName);
					if (result != null)
						return result;
				}
			}
			return null;
		}
		private static void ClearNodes(LanguageElement element)
		{
			if (element != null)
				element.Nodes.Clear();
		}
		/// <summary>
		/// Builds base.Name(args). Each parameter is passed by its own name with its own direction,
		/// and elements that are not Param are passed as In. The expression form is used when the
		/// value is returned; otherwise a MethodCall statement is built.
		/// </summary>
		private static LanguageElement BuildBaseMethodCallReference(Method method, bool needReturn)
		{
			BaseReferenceExpression baseExp = new BaseReferenceExpression();
			LanguageElement result;
			if (needReturn)
				result = new MethodCallExpression(new MethodReferenceExpression(baseExp, method.Name, SourceRange.Empty));
			else
			{
				result = new MethodCall();
				((MethodCall)result).Qualifier = new MethodReferenceExpression(baseExp, method.Name, SourceRange.Empty);
			}
			result.Name = method.Name;
			foreach (LanguageElement param in method.Parameters)
			{
				Param p = param as Param;
				ArgumentDirection direction = p == null ? ArgumentDirection.In : p.Direction;
				ArgumentDirectionExpression direcArgument = new ArgumentDirectionExpression(direction, new ElementReferenceExpression(param.Name));
				if (result is MethodCallExpression)
					((MethodCallExpression)result).AddArgument(direcArgument);
				else if (result is MethodCall)
					((MethodCall)result).AddArgument(direcArgument);
			}
			return result;
		}
		/// <summary>
		/// Produces base.Name = value, or base[p1, p2] = value when parameters exist; the member
		/// name is not used in the indexer form.
		/// </summary>
		private static LanguageElement BuildAssignmentToBaseElementReference(string memberName, LanguageElementCollection parameters)
		{
			BaseReferenceExpression baseExp = new BaseReferenceExpression();
			Expression qualifier;
			if (parameters != null && parameters.Count > 0)
				qualifier = GetIndexerExpressionWithParameters(baseExp, parameters);
			else
				qualifier = new QualifiedElementReference(baseExp, memberName, SourceRange.Empty);
			Assignment assignment = new Assignment();
			assignment.LeftSide = qualifier;
			assignment.Expression = new ElementReferenceExpression(STR_Value);
			return assignment;
		}
		/// <summary>
		/// Same qualifier rules as the assignment builder, wrapped in a Return.
		/// </summary>
		private static LanguageElement BuildReturnBaseElementReference(string memberName, LanguageElementCollection parameters)
		{
			BaseReferenceExpression baseExp = new BaseReferenceExpression();
			Expression qualifier;
			if (parameters != null && parameters.Count > 0)
				qualifier = GetIndexerExpressionWithParameters(baseExp, parameters);
			else
				qualifier = new QualifiedElementReference(baseExp, memberName, SourceRange.Empty);
			return new Return(qualifier);
		}
		/// <summary>
		/// Null inputs give null. Each parameter becomes an argument that references the
		/// parameter's name.
		/// </summary>
		private static Expression GetIndexerExpressionWithParameters(Expression sourceExpression, LanguageElementCollection parameters)
		{
			if (sourceExpression == null)
				return null;
			if (parameters == null)
				return null;
			Expression result = new IndexerExpression(sourceExpression);
			foreach (LanguageElement param in parameters)
			{
				((IndexerExpression)result).AddArgument(new ElementReferenceExpression(param.Name));
			}
			return result;
		}
		/// <summary>
		/// For a method, the body is cleared and replaced by a base call, returned when the method
		/// is not void. For a property, only the first two nodes are inspected: each Get is
		/// refilled with a return of the base member, and each Set is refilled with an assignment
		/// of value to the base member. Other member kinds are left untouched.
		/// </summary>
		private static void AddBaseMemberCallNode(Member clone)
		{
			if (clone == null)
				return;
			if (clone is Method)
			{
				bool needReturn = ((Method)clone).MethodType != MethodTypeEnum.Void;
				LanguageElement baseMethodReference = BuildBaseMethodCallReference(((Method)clone), needReturn);
				if (needReturn) 
					baseMethodReference = new Return(baseMethodReference as Expression);
				ClearNodes(clone);
				clone.AddNode(baseMethodReference);
			}
			else if (clone is Property)
			{
				Property property = (Property)clone;
				LanguageElement getSetAccessor1 = ((Property)clone).NodeCount > 0 ? (LanguageElement)((Property)clone).Nodes[0] : null;
				LanguageElement getSetAccessor2 = ((Property)clone).NodeCount > 1 ? (LanguageElement)((Property)clone).Nodes[1] : null;
				if (getSetAccessor1 is Get)
				{
					ClearNodes(getSetAccessor1);
					getSetAccessor1.AddNode(BuildReturnBaseElementReference(((Property)clone).Name, property.Parameters));
				}
				if (getSetAccessor2 is Get)
				{
					ClearNodes(getSetAccessor2);
					getSetAccessor2.AddNode(BuildReturnBaseElementReference(((Property)clone).Name, property.Parameters));
				}
				if (getSetAccessor1 is Set)
				{
					ClearNodes(getSetAccessor1);
					getSetAccessor1.AddNode(BuildAssignmentToBaseElementReference(((Property)clone).Name, property.Parameters));
				}
				if (getSetAccessor2 is Set)
				{
					ClearNodes(getSetAccessor2);
					getSetAccessor2.AddNode(BuildAssignmentToBaseElementReference(((Property)clone).Name, property.Parameters));
				}
			}
		}
		/// <summary>
		/// Renders an element through the active language service. Null gives an empty string.
		/// Stripping the last line terminator lets the text be appended directly to a name.
		/// </summary>
		private static string GenerateCode(LanguageElement element, bool removeLineTerminator)
		{
			if (element == null)
				return string.Empty;
			string result = ParserServices.LanguageService.GenerateElement(element);
			if (removeLineTerminator)
				result = ParserServices.StringService.RemoveLastLineTerminator(result);
			return result;
		}
		/// <summary>
		/// Builds a generic modifier from the names of the arguments that type passes to the
		/// ancestor named fullName; for example, IList&lt;int&gt; gives a modifier built from
		/// ["int"]. Only each argument's Name is used.
		/// </summary>
		private static GenericModifier GetGenericModifierFromAncestor(TypeDeclaration type, string fullName)
		{
			if (type == null || string.IsNullOrEmpty(fullName))
				return null;
			TypeReferenceExpressionCollection args = GetAncestorTypeArguments(type, fullName);
			if (args == null || args.Count == 0)
				return null;

			List<string> result = new List<string>();
			foreach (TypeReferenceExpression arg in args)
			{
				result.Add(arg.Name);
			}

			return ParserServices.LanguageService.GetActiveElementBuilder().BuildGenericModifier(result.ToArray());
		}
		/// <summary>
		/// Sets each TypeParameter's direction to Plain in place; elements that are not
		/// TypeParameter are left as they are.
		/// </summary>
		private static void RemoveTypeParameterDirections(GenericModifier genericModifier)
		{
			if (genericModifier == null)
				return;
			TypeParameterCollection params1 = genericModifier.TypeParameters;
			if (params1 == null)
				return;
			foreach (LanguageElement el in params1)
			{
				TypeParameter param = el as TypeParameter;
				if (param != null)
					param.Direction = TypeParameterDirection.Plain;
			}
		}
		/// <summary>
		/// Works like RemoveTypeParameterDirections, but on a clone, so the declaration's own
		/// modifier is not altered.
		/// </summary>
		private static GenericModifier CloneAndRemoveTypeParameterDirections(GenericModifier genericModifier)
		{
			if (genericModifier == null)
				return null;
			GenericModifier result = genericModifier.Clone() as GenericModifier;
			if (result == null)
				return null;
			TypeParameterCollection params1 = result.TypeParameters;
			if (params1 == null)
				return result;
			foreach (LanguageElement el in params1)
			{
				TypeParameter param = el as TypeParameter;
				if (param != null)
					param.Direction = TypeParameterDirection.Plain;
			}
			return result;
		}
		/// <summary>
		/// Prefers the arguments the active type supplies to the interface, such as
		/// "&lt;string&gt;" for class C : IComparer&lt;string&gt;. If none are found, it falls back
		/// to the interface's own type parameters, cloned and with their directions made Plain.
		/// </summary>
		private static GenericModifier GetGenericModifier(TypeDeclaration activeType, TypeDeclaration memberTypeElement)
		{
			GenericModifier result = null;
			if (activeType == null || memberTypeElement == null)
				return result;
			result = GetGenericModifierFromAncestor(activeType, memberTypeElement.FullName);
			if (result == null)
			{
				result = memberTypeElement != null ? ((TypeDeclaration)memberTypeElement).GenericModifier : activeType != null ? ((TypeDeclaration)activeType).GenericModifier : null;
				result = CloneAndRemoveTypeParameterDirections(result);
			}
			return result;
		}
		public static Member ImplementMember(MemberImplementationArgs args)
		{
			if (args == null)
				return null;

			IMemberElement member = args.Member;
			if (member == null)
				return null;

			TypeDeclaration activeType = args.ActiveType;
			bool isInterfaceMember = args.IsInterfaceMember;
			bool isExplicitImplementation = args.IsExplicitImplementation;

			// A source member that is already a parse-tree element is used directly. Otherwise it
			// is converted, unless it lives in a referenced assembly, in which case mem stays null
			// and a new shell is built from the interface data.
			Member mem = member is LanguageElement ? member as Member : null;
			if (mem == null && !member.InReferencedAssembly)
				mem = LanguageElementConverter.ConvertElement(member) as Member;

			Member newMem = GetClonnedMemberOrCreateNew(args, mem);
			if (newMem == null)
				return null;

			// IsNew is set before the prototype check, so a Method built from a MethodPrototype
			// below keeps its own initial IsNew value.
			newMem.IsNew = false;
			// For a MethodPrototype, the clone is discarded and a fresh method is built from the
			// prototype's name, type, method type, access specifiers and parameters. No generic
			// substitution is applied to it.
			if (member is MethodPrototype)
			{
				newMem = new Method();
				newMem.Name = member.Name;
				newMem.MemberTypeReference = ((MethodPrototype)member).MemberTypeReference;
				((Method)newMem).MethodType = ((MethodPrototype)member).MethodType;
				newMem.AccessSpecifiers = ((MethodPrototype)member).AccessSpecifiers.Clone();
				((Method)newMem).GenerateCodeBlock = true;
				LanguageElementCollection prototypeParams = CreateNewParameters(((IWithParameters)member).Parameters);
				if (prototypeParams != null && prototypeParams.Count > 0)
					((Method)newMem).AddParameters(prototypeParams);
			}

			if (mem != null && mem.DocComment != null)
				newMem.SetDocComment(mem.DocComment.Clone() as XmlDocComment);

			if (!isInterfaceMember)
			{
				// Abstract members become overrides with their Implements lists cleared, and the
				// existing body is kept. Execution continues, so an abstract member still goes
				// through the interface and event steps when they apply.
				if (member.IsAbstract)
				{
					newMem.IsAbstract = false;
					newMem.IsOverride = true;
					newMem.IsNew = false;
					if (newMem.Implements != null)
						newMem.Implements.Clear();
					if (newMem.ImplementsExpressions != null)
						newMem.ImplementsExpressions.Clear();
				}
				else if (member.IsVirtual)
				{
					newMem.IsVirtual = false;
					newMem.IsOverride = true;
					newMem.IsNew = false;
					// An internal virtual member from a referenced assembly is overridden with
					// Protected visibility instead.
					if (member.Visibility == MemberVisibility.Internal && member.InReferencedAssembly)
						newMem.Visibility = MemberVisibility.Protected;
					AddBaseMemberCallNode(newMem);
					return newMem;
				}
			}
			if (isInterfaceMember)
			{
				// The interface name comes from its parse-tree declaration when one exists, and
				// otherwise from ParentType.Name.
				TypeDeclaration interfaceTypeElement = member.ParentType.ToLanguageElement() as TypeDeclaration;
				string interfaceName = interfaceTypeElement == null ? member.ParentType.Name : interfaceTypeElement.Name;

				// The generic suffix is appended as code text; for example, IComparer plus
				// "<string>" gives IComparer<string>.
				GenericModifier genericModifier = GetGenericModifier(activeType, interfaceTypeElement);
				if (genericModifier != null)
					interfaceName += GenerateCode(genericModifier, true);

				// An explicit implementation with CalculateName gets a name like
				// IComparer<string>.Compare, joined by the language's type access operator, and
				// default visibility. Every other interface case, including explicit ones without
				// CalculateName, is made public.
				if (isExplicitImplementation && args.CalculateName)
				{
					newMem.Name = interfaceName + ParserServices.LanguageService.TypeAccessOperator + newMem.Name;
					newMem.IsDefaultVisibility = true;
				}
				else
					newMem.Visibility = MemberVisibility.Public;

				if (isExplicitImplementation)
				{
					// The implements expression always uses the source member's name, even when
					// newMem.Name was qualified above.
					string implements = interfaceName + ParserServices.LanguageService.TypeAccessOperator + member.Name;
					newMem.AddImplementsExpression(new SnippetExpression(implements));
				}
			}
			// An explicit event with no accessors receives empty add and remove accessors.
			if (member is IEventElement && isExplicitImplementation)
			{
				if (newMem.NodeCount == 0)
				{
					newMem.AddNode(new EventAdd());
					newMem.AddNode(new EventRemove());
				}
			}
			return newMem;
		}
		/// <summary>
		/// For a method, the body is replaced by the throw statement. For a property or event, each
		/// of the first two child nodes is cleared and receives the same throwStatement instance. A
		/// property with no children instead gets a Set, with a value parameter of the member's
		/// type unless it is read-only, followed by a Get. An event with no children is left
		/// unchanged.
		/// </summary>
		public static void AddThrowStatementNode(LanguageElement member, LanguageElement throwStatement)
		{
			if (member == null || throwStatement == null)
				return;

			if (member is Method)
			{
				ClearNodes(member);
				member.AddNode(throwStatement);
			}
			else if (member is Property || member is Event)
			{
				LanguageElement getSetAccessor1 = member.NodeCount > 0 ? (LanguageElement)member.Nodes[0] : null;
				LanguageElement getSetAccessor2 = member.NodeCount > 1 ? (LanguageElement)member.Nodes[1] : null;

				if (getSetAccessor1 != null)
				{
					ClearNodes(getSetAccessor1);
					getSetAccessor1.AddNode(throwStatement);
				}
				if (getSetAccessor2 != null)
				{
					ClearNodes(getSetAccessor2);
					getSetAccessor2.AddNode(throwStatement);
				}

				if (getSetAccessor1 == null && getSetAccessor2 == null && member is Property)
				{
					Property property = (Property)member;
					if (!property.IsReadOnly)
					{
						Set set = new Set();
						set.AddParameter(new Param(((Member)property).MemberType, STR_Value));
						set.AddNode(throwStatement);
						member.AddNode(set);
					}
					Get get = new Get();
					get.AddNode(throwStatement);
					member.AddNode(get);
				}
			}
		}
	}
}
