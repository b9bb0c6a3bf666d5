/*
 * Static helpers for duplicate-code consolidation: text helpers that add and strip the «…» markers
 * in generated text, lookups from a reference or call to its method reference, arguments and
 * declarations, and helpers that resolve, compare and simplify types. Most resolution goes through
 * ParserServices.SourceTreeResolver, so results follow the current source tree. The usage-type
 * helpers form a chain: ResolveAccessedTypeElement calls GetReferenceUsageType for each reference,
 * which tries member access first and then falls back to argument or lock usage.
 */
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication {
	using System.Collections.Generic;

	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class Helper {

		public const string Caret = "«Caret»";
		public const string BlockAnchor = "«BlockAnchor»";

		public const string FieldStart = "«FieldStart»";
		public const string FieldEnd = "«FieldEnd»";

		public const string MultiLinkTC = "«MultiLink({0})»";

		/// <summary>
		/// Checks run in a fixed order: the element itself, a return of a call, a call statement,
		/// the first return-of-call among an element list's direct nodes, and finally a deep search
		/// for the first method reference descendant. A call statement whose qualifier is not a
		/// method reference yields null at once, without reaching the deep search.
		/// </summary>
		public static MethodReferenceExpression GetReferenceExpression(LanguageElement reference) {
			if (reference == null)
				return null;

			if (reference is MethodReferenceExpression)
				return reference as MethodReferenceExpression;

			if (reference is Return) {
				MethodCallExpression methodCall = (reference as Return).Expression as MethodCallExpression;
				if (methodCall != null)
					return methodCall.Qualifier as MethodReferenceExpression;
			}

			if (reference is MethodCall)
				return (reference as MethodCall).Qualifier as MethodReferenceExpression;

			if (reference is ElementList) {
				foreach (LanguageElement element in reference.Nodes) {
					if (element is Return) {
						MethodCallExpression methodCall = (element as Return).Expression as MethodCallExpression;
						if (methodCall != null)
							return methodCall.Qualifier as MethodReferenceExpression;
					}
				}
			}

			return reference.FindChildByElementType(LanguageElementType.MethodReferenceExpression, true) as MethodReferenceExpression;
		}

		/// <summary>
		/// The arguments belong to the reference's parent, the invocation that owns it; a parent
		/// without IHasArguments gives null.
		/// </summary>
		public static ExpressionCollection GetArguments(MethodReferenceExpression referenceExpression) {
			IHasArguments methodInvocation = (referenceExpression as LanguageElement).Parent as IHasArguments;
			if (methodInvocation != null)
				return methodInvocation.Arguments;

			return null;
		}

		public static string GetArgumentName(Expression argument) {
			// A ref or out argument is wrapped in a direction expression, so its name is read from
			// the wrapped expression.
			ArgumentDirectionExpression directionExpression = argument as ArgumentDirectionExpression;
			if (directionExpression != null)
				return directionExpression.Expression.Name;

			return argument.Name;
		}

		public static string MultiLink(string text) {
			return string.Format(MultiLinkTC, text);
		}

		public static string RemoveMultiLink(string text) {
			// Extracts the text between the first '(' and the first ')', e.g. "«MultiLink(Foo)»"
			// gives "Foo". Text with no brackets, or with '(' at index 0, comes back unchanged.
			int startBracket = text.IndexOf('(');
			int endBracket = text.IndexOf(')');
			if (startBracket > 0 && endBracket > 0) {
				text = text.Substring(startBracket + 1, endBracket - startBracket - 1);
			}

			return text;
		}

		public static string CleanUpNameFromSelection(string text) {
			if (string.IsNullOrEmpty(text))
				return text;

			text = text.Replace(Caret, string.Empty);
			text = text.Replace(BlockAnchor, string.Empty);
			return text;
		}

		/// <summary>
		/// Selection markers are removed first, then field markers; null or empty text is returned
		/// as it came.
		/// </summary>
		public static string CleanUpNameFromTextCommands(string text) {
			if (string.IsNullOrEmpty(text))
				return text;

			text = CleanUpNameFromSelection(text);
			text = CleanUpNameFromFields(text);
			return text;
		}

		public static string CleanUpNameFromFields(string text) {
			if (string.IsNullOrEmpty(text))
				return text;

			// The bare start marker ends in '»' rather than '(', so it is not a prefix of the
			// described start marker and the replacement order does not matter.
			text = text
					.Replace(FieldStart, string.Empty)
					.Replace(FieldEnd, string.Empty)
					.Replace("«FieldStart(Enter the name of the consolidated class)»", string.Empty);
			return text;
		}

		/// <summary>
		/// Without a description the text is wrapped in the bare markers; with one, the description
		/// goes inside the start marker's parentheses, the same form the cleanup above strips for
		/// its one known description.
		/// </summary>
		public static string WrapIntoField(string text, string description) {
			if (string.IsNullOrEmpty(text))
				return text;

			if (string.IsNullOrEmpty(description))
				return FieldStart + text + FieldEnd;
			return "«FieldStart(" + description + ")»" + text + FieldEnd;
		}

		public static string GetShortTypeName(string typeName) {
			if (string.IsNullOrEmpty(typeName))
				return string.Empty;

			// The separator comes from the current language service. With "." as the operator,
			// "A.B.C" has its last separator at index 3 and gives "C"; a name without a separator,
			// or with one only at index 0, is returned whole.
			string typeAccess = ParserServices.LanguageService.TypeAccessOperator;
			int index = typeName.LastIndexOf(typeAccess);
			return index > 0 ? typeName.Substring(index + typeAccess.Length) : typeName;
		}

		public static ITypeElement GetBaseType(ITypeElement typeElement) {
			if (typeElement == null)
				return null;

			// Only the primary ancestor is followed, resolved through the shared resolver; no
			// ancestor, or one that does not resolve to a type element, gives null.
			ITypeReferenceExpression baseTypeReference = typeElement.PrimaryAncestor;
			if (baseTypeReference == null)
				return null;
			return baseTypeReference.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
		}

		/// <summary>
		/// Collects the declarations, inside scope, of every element reference in expr, each only
		/// once. The scope's own parameters are left out. A single reference that does not resolve
		/// to a member declaration makes the whole result null, so callers must test for null as
		/// well as for empty.
		/// </summary>
		public static IElementCollection GetExpressionInputParameters(IExpression expr, ISourceTreeResolver resolver, IElement scope) {
			IElementCollection result = new IElementCollection();
			IEnumerable<IElement> enumerator = SourceModelUtils.GetElementEnumerator(expr, new ElementTypeFilter(typeof(IElementReferenceExpression)));
			foreach (IElementReferenceExpression exp in enumerator) {
				IMemberElement declaration = resolver.FindFirstDeclaration(exp) as IMemberElement;
				if (declaration == null)
					return null;

				if (result.Contains(declaration))
					continue;

				if (declaration is IParameterElement &&
					declaration.Parent == scope)
					continue;

				if (declaration.IsParentedBy(scope))
					result.Add(declaration);
			}

			return result;
		}

		/// <summary>
		/// Returns an empty collection for null input; otherwise one resolved type per input
		/// element, in input order.
		/// </summary>
		public static IElementCollection GetTypes(IElementCollection collection, ISourceTreeResolver resolver) {
			if (collection == null || resolver == null)
				return IElementCollection.Empty;

			IElementCollection result = new IElementCollection();
			foreach (IElement element in collection) {
				IElement type = resolver.ResolveElementType(element);
				result.Add(type);
			}

			return result;
		}

		/// <summary>
		/// A resolved type element has its namespace stripped directly against the target file; any
		/// other element is first turned into a type reference and handed to the overload below,
		/// which works on generated text.
		/// </summary>
		public static TypeReferenceExpression GetSimplifiedTypeReference(SourceFile targetFile, SourcePoint targetPoint, IElement type) {
			ITypeElement typeElement = type as ITypeElement;
			if (typeElement != null) {
				string simplifiedTypeName = ParserServices.SourceModelService.StripNamespace(targetFile, typeElement, true);
				return new TypeReferenceExpression(simplifiedTypeName);
			}
			return GetSimplifiedTypeReference(targetFile, targetPoint, SourceModelUtils.CreateTypeReferenceExpression(type));
		}

		public static TypeReferenceExpression GetSimplifiedTypeReference(SourceFile targetFile, SourcePoint targetPoint, TypeReferenceExpression typeRef) {
			// The reference is rendered to source text, and that text is shortened for the given
			// point in the file before it is wrapped in a new reference.
			string result = ParserServices.LanguageService.GenerateElement(typeRef);
			result = ParserServices.SourceModelService.StripNamespace(targetFile, targetPoint, result);
			return new TypeReferenceExpression(result);
		}

		/// <summary>
		/// Returns the type's text as it would be written in a new file and reports through the out
		/// values what that file needs. Primitive types give the language's simple name, no
		/// reference and an empty namespace. A type reference expression is copied into a reference
		/// and leaves the namespace empty. Any other type is built against its parent namespace,
		/// whose full name is returned so a using or import can be added.
		/// </summary>
		public static string StripNamespaceInsideNewFile(IElement expType, out string namespaceName, out TypeReferenceExpression typeRef) {
			namespaceName = string.Empty;
			typeRef = null;
			if (expType == null)
				return string.Empty;
			string txt = expType.FullName;
			if (PrimitiveTypeUtils.IsPrimitiveType(txt)) {
				typeRef = null;
				return ParserServices.LanguageService.GetSimpleTypeName(txt);
			}

			if (expType is ITypeReferenceExpression)
				typeRef = SourceModelUtils.CreateTypeReferenceExpression(expType);
			else {
				INamespaceElement ns = GetParentNamespace(expType);
				namespaceName = ns == null ? string.Empty : ns.FullName;
				typeRef = SourceModelUtils.CreateTypeReference(expType as ITypeElement, ns);
			}

			return ParserServices.LanguageService.GenerateElement(typeRef);
		}

		public static IElementCollection GetVariableReferences(ILocalDeclaration localDeclaration) {
			if (localDeclaration == null)
				return null;

			// The project cache is turned off, and the search is limited to the method that
			// contains the declaration.
			ReferenceSearcher rs = new ReferenceSearcher();
			rs.UseProjectCache = false;
			IElement method = localDeclaration.ParentMethod;
			return rs.FindLiteReferences(method, localDeclaration);
		}

		/// <summary>
		/// A type reference is followed to its declaration, and the method recurses once on the
		/// resolved type element.
		/// </summary>
		private static INamespaceElement GetParentNamespace(IElement expType) {
			if (expType == null)
				return null;

			if (expType is ITypeElement)
				return expType.ParentNamespace;

			ITypeReferenceExpression typeRef = expType as ITypeReferenceExpression;
			if (typeRef != null)
				return GetParentNamespace(typeRef.GetDeclaration(false) as ITypeElement);

			return null;
		}

		/// <summary>
		/// Two members match only when their names, their parent types' full names and their built
		/// signatures are all equal; either member or either parent type being null means no match.
		/// </summary>
		internal static bool MembersAreEqual(IMemberElement originalBlockMethod, IMemberElement referencedMember) {
			if (originalBlockMethod == null || referencedMember == null)
				return false;

			if (originalBlockMethod.Name != referencedMember.Name)
				return false;

			ITypeElement originalParent = originalBlockMethod.ParentType;
			ITypeElement referencedParent = referencedMember.ParentType;
			if (originalParent == null || referencedParent == null)
				return false;

			if (originalParent.FullName != referencedParent.FullName)
				return false;

			return SignatureBuilder.GetSignature(originalBlockMethod) == SignatureBuilder.GetSignature(referencedMember);
		}

		/// <summary>
		/// When the reference is the object a member is accessed on, its usage type is that
		/// member's declaring type. If that type equals paramType and the member implements an
		/// interface member, the interface is returned instead, so a parameter can be typed by the
		/// interface it is actually used through.
		/// </summary>
		private static ITypeElement GetMemberDeclarationType(IElement reference, IElement paramType) {
			IElement accessedMemberReference = GetAccessedMemberReference(reference);
			if (accessedMemberReference == null)
				return null;

			IMemberElement member = GetMemberDeclaration(accessedMemberReference);
			if (member == null)
				return null;

			IMemberElement interfaceMember;
			if (TypeComparer.TypesAreEqual(ParserServices.SourceTreeResolver, paramType, member.ParentType) && SourceModelUtils.IsInterfaceImplementedMember(member, out interfaceMember))
				return interfaceMember.ParentType;

			return member.ParentType;
		}

		private static IElement GetAccessedMemberReference(IElement reference) {
			if (reference == null)
				return null;

			// Only a parent with a source counts, and the reference must be that source, as in
			// x.Foo for x; x as an argument or operand gives null.
			IElement accessedMemberReference = reference.Parent;
			IWithSource withSource = accessedMemberReference as IWithSource;
			if (withSource == null)
				return null;
			if (withSource.Source != reference)
				return null;

			return accessedMemberReference;

		}

		private static IWithParameters GetMethodCallDeclaration(IWithArguments withArguments) {
			IElement element = withArguments as IElement;
			if (element == null)
				return null;

			// Resolving the invocation to its declaration gives the parameter list; anything
			// without parameters gives null.
			return element.GetDeclaration(false) as IWithParameters;
		}

		private static IMemberElement GetMemberDeclaration(IElement memberReference) {
			if (memberReference == null)
				return null;

			return memberReference.GetDeclaration(false) as IMemberElement;
		}

		private static bool IsLockExpression(IElement reference) {
			if (reference == null)
				return false;

			ILockStatement lockStatement = reference.Parent as ILockStatement;
			if (lockStatement == null)
				return false;

			// The reference must be the lock's own expression, not an element nested elsewhere in
			// the statement.
			return lockStatement.Expression == reference;
		}

		private static IElement GetArgumentDeclarationType(IElement reference) {
			IWithArguments withArguments = reference.Parent as IWithArguments;
			if (withArguments == null)
				return null;

			IWithParameters methodCallDeclaration = GetMethodCallDeclaration(withArguments);
			if (methodCallDeclaration == null)
				return null;

			IParameterElementCollection parameters = methodCallDeclaration.Parameters;
			if (parameters == null)
				return null;

			IExpressionCollection arguments = withArguments.Args;
			if (arguments == null)
				return null;

			// The argument's position is found by reference identity and mapped to the parameter
			// at the same index. For M(a, x) with reference x the index is 1, so the second
			// parameter's declared type is returned; an index past the parameter count gives null.
			int index = -1;
			for (int i = 0; i < arguments.Count; i++) {
				if (reference == arguments[i]) {
					index = i;
					break;
				}
			}

			if (index < 0 || index >= parameters.Count)
				return null;

			IParameterElement parameter = parameters[index];
			if (parameter == null)
				return null;

			return ResolveVariableType(parameter);
		}

		/// <summary>
		/// The two difference lists are filled in parallel, so each pair at index i becomes one
		/// introduced type parameter. The method returns true in every case.
		/// </summary>
		public static bool AddIntroducedTypeParameter(CodeDifferences codeDifferences, DuplicateCodeBlock firstBlock, DuplicateCodeBlock secondBlock, TypeReferenceExpression firstType, TypeReferenceExpression secondType) {
			List<TypeReferenceExpression> firstTypeDifferences = new List<TypeReferenceExpression>();
			List<TypeReferenceExpression> secondTypeDifferences = new List<TypeReferenceExpression>();
			FindDifferencesInTypes(firstType, secondType, firstTypeDifferences, secondTypeDifferences);
			for (int i = 0; i < firstTypeDifferences.Count; i++)
				codeDifferences.AddIntroducedTypeParameter(firstBlock, firstTypeDifferences[i], secondBlock, secondTypeDifferences[i]);
			return true;
		}

		/// <summary>
		/// Walks two types in step and records only the innermost parts that differ. Arrays of
		/// equal rank and two nullable types recurse into their element types. Generics built from
		/// the same template recurse into each differing type argument. Anything else is recorded
		/// as a whole pair. For List&lt;int&gt; against List&lt;string&gt; the templates match, int
		/// and string differ, and the pair (int, string) is added rather than the two list types.
		/// </summary>
		public static void FindDifferencesInTypes(TypeReferenceExpression firstType, TypeReferenceExpression secondType, List<TypeReferenceExpression> firstTypeDifferences, List<TypeReferenceExpression> secondTypeDifferences) {
			if (firstType == null || secondType == null)
				return;

			if (firstType.IsArrayType && secondType.IsArrayType && firstType.Rank == secondType.Rank) {
				FindDifferencesInTypes(firstType.BaseType, secondType.BaseType, firstTypeDifferences, secondTypeDifferences);
				return;
			}

			if (firstType.IsNullable && secondType.IsNullable) {
				FindDifferencesInTypes(firstType.BaseType, secondType.BaseType, firstTypeDifferences, secondTypeDifferences);
				return;
			}

			if (firstType.IsGeneric && secondType.IsGeneric) {
				ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
				IGenericElement firstTypeElement = resolver.ResolveExpression(firstType) as IGenericElement;
				IGenericElement secondTypeElement = resolver.ResolveExpression(secondType) as IGenericElement;
				if (firstTypeElement != null && secondTypeElement != null && TypeComparer.TypesAreEqual(resolver, firstTypeElement.GenericTemplate, secondTypeElement.GenericTemplate)) {
					for (int i = 0; i < firstType.TypeArguments.Count; i++) {
						TypeReferenceExpression firstArg = firstType.TypeArguments[i];
						TypeReferenceExpression secondArg = secondType.TypeArguments[i];
						if (TypeComparer.TypesAreEqual(resolver, firstArg, secondArg))
							continue;
						//update taking into account recursive typeArguments in generic types
						FindDifferencesInTypes(firstArg, secondArg, firstTypeDifferences, secondTypeDifferences);
					}
					return;
				}
			}
			firstTypeDifferences.Add(firstType);
			secondTypeDifferences.Add(secondType);
		}

		/// <summary>
		/// Resolves the declared type expression of anything with a type, such as a local or a
		/// parameter.
		/// </summary>
		public static IElement ResolveVariableType(IHasType localDeclaration) {
			if (localDeclaration == null)
				return null;
			return ParserServices.SourceTreeResolver.ResolveExpression(localDeclaration.Type);
		}

		/// <summary>
		/// Argument usage comes first: the type of the parameter the reference is passed to. A lock
		/// expression is typed as System.Object; any other usage gives null.
		/// </summary>
		public static IElement GetExpressionUsageType(IElement reference) {
			if (reference == null)
				return null;

			IElement argDeclType = GetArgumentDeclarationType(reference);
			if (argDeclType != null)
				return argDeclType;

			if (IsLockExpression(reference))
				return ParserServices.SourceTreeResolver.ResolveCoreType(reference, "System.Object");

			return null;
		}

		/// <summary>
		/// Member access on the reference is tried before argument or lock usage.
		/// </summary>
		public static IElement GetReferenceUsageType(IElement reference, IElement paramType) {
			if (reference == null)
				return null;

			ITypeElement memberType = GetMemberDeclarationType(reference, paramType);
			if (memberType != null)
				return memberType;

			return GetExpressionUsageType(reference);
		}

		public static bool Is(IElement firstType, IElement secondType) {
			// True when firstType converts to secondType by a reference or unboxing conversion.
			return TypeComparer.HasConversion(ParserServices.SourceTreeResolver, firstType, secondType, TypeConversionMode.ReferenceAndUnboxing);
		}

		/// <summary>
		/// Each reference's usage type replaces the current one when it converts to it, so the
		/// result narrows toward the more specific type. With usages object (from a lock) then Foo,
		/// Foo converts to object and wins; in the order Foo then object, object does not convert
		/// to Foo and Foo stays. When no reference gives a usage type, paramType is returned.
		/// </summary>
		public static IElement ResolveAccessedTypeElement(IElement paramType, IElementCollection references) {
			if (references == null || references.Count == 0)
				return paramType;

			IElement accessedType = null;
			foreach (IElement reference in references) {
				IElement usageType = GetReferenceUsageType(reference, paramType);
				if (usageType == null)
					continue;

				if (accessedType == null || Is(usageType, accessedType))
					accessedType = usageType;
			}

			if (accessedType == null)
				return paramType;

			return accessedType;
		}

		internal static bool IsVoidMethod(IMethodElement method) {
			if (method == null)
				return false;
			// Destructors count as void; otherwise the return type must resolve to a type element
			// that is System.Void, so an unresolved return type gives false.
			if (method.MethodType == MethodTypeEnum.Destructor)
				return true;

			ITypeReferenceExpression typeRef = method.Type;
			if (typeRef == null)
				return false;
			ITypeElement typeElement = typeRef.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
			return typeElement != null && typeElement.Is("System.Void");
		}
		/// <summary>
		/// True when exp is written to rather than only read: a ref or out argument, the left side
		/// of an assignment statement or assignment expression, or the operand of ++ or --. Only
		/// the direct parent is checked.
		/// </summary>
		internal static bool NeedUseRefDirection(Expression exp) {
			if (exp == null)
				return false;

			LanguageElement expParent = exp.Parent;
			if (expParent == null)
				return false;

			ArgumentDirectionExpression argDirection = expParent as ArgumentDirectionExpression;
			if (argDirection != null) {
				if (argDirection.Direction == ArgumentDirection.Out || argDirection.Direction == ArgumentDirection.Ref) {
					if (argDirection.Expression == exp)
						return true;
				}
			}

			Assignment assigment = expParent as Assignment;
			if (assigment != null && assigment.LeftSide == exp)
				return true;

			AssignmentExpression assignmentExpression = expParent as AssignmentExpression;
			if (assignmentExpression != null && assignmentExpression.LeftSide == exp)
				return true;

			UnaryIncrement incrementExpression = expParent as UnaryIncrement;
			if (incrementExpression != null && incrementExpression.Expression == exp)
				return true;

			UnaryDecrement decrementExpression = expParent as UnaryDecrement;
			if (decrementExpression != null && decrementExpression.Expression == exp)
				return true;

			return false;
		}
		public static string GetValidNewTargetTypeName(string typeName) {
			if (string.IsNullOrEmpty(typeName))
				return typeName;

			// Marker brackets are removed first, then the name is cut at a backtick or '(' and
			// wrapped again. "«MultiLink(List`1)»" becomes "List`1", is cut at index 4, and gives
			// "«MultiLink(List)»". A name with neither character is returned as originally passed,
			// markers included.
			string cleanedName = RemoveMultiLink(typeName);

			int index = cleanedName.IndexOf('`');
			if (index > 0)
				return MultiLink(cleanedName.Substring(0, index));

			index = cleanedName.IndexOf('(');
			if (index > 0)
				return MultiLink(cleanedName.Substring(0, index));

			return typeName;
		}

		public static string GetGenericTypeFullName(ITypeElement typeElement) {
			if (typeElement == null)
				return string.Empty;
			// Generic types are rendered from a built type reference in language syntax;
			// non-generic types, or generics whose reference cannot be built, use FullName.
			if (typeElement.IsGeneric) {
				TypeReferenceExpression typeReference = SourceModelUtils.CreateTypeReference(typeElement);
				if (typeReference != null)
					return ParserServices.LanguageService.GenerateExpressionCode(typeReference);
			}

			return typeElement.FullName;
		}

		internal static bool IsCurrentTypeStaticDependency(IElement declaration, DuplicateCodeBlock block) {
			// Only a static member declared directly in a type, not inside another member,
			// qualifies. It does so when the type containing the block's original method passes
			// the Is check against the declaring type.
			if (declaration == null || declaration.ParentMember != null || block == null)
				return false;

			IMemberElement member = declaration as IMemberElement;
			if (member == null || !member.IsStatic)
				return false;

			ITypeElement declarationParent = declaration.ParentType;
			if (declarationParent == null)
				return false;

			IElement method = block.OriginalBlockMethod;
			if (method == null)
				return false;

			ITypeElement methodParent = method.ParentType;
			if (methodParent == null)
				return false;

			return methodParent.Is(declarationParent);
		}
	}
}
