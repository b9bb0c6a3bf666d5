/*
 * Builds source text for constructors of a type declaration, mirroring each constructor element
 * passed in. GetConstructorsCode sends each method element through GenerateConstructor. That
 * method copies the source constructor's visibility, static flag and parameters onto a new
 * constructor named after the type, adds an initializer that passes every parameter through, and
 * adds a snippet body. For source constructors it also places the doc comment and attributes
 * above, with the source type's name swapped. Parameter types have type parameters replaced by the
 * type's base type arguments, and the namespaces of element types are added to the caller's
 * dependantNamespaces list.
 */
using DevExpress.CodeRush.StructuralParser;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser.Helpers
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class MissingConstructorsHelper
	{
		#region Constants
		const string STR_SystemObject = "System.Object";
		/// <summary>
		/// The first generated body starts with STR_Caret and every later one with STR_Marker.
		/// </summary>
		public const string STR_Caret = "«Caret»";
		public const string STR_Marker = "«Marker»";
		#endregion

		#region Static Routines
		#region GenerateConstructor
		/// <summary>
		/// Returns an empty string for null input, for a constructor that isn't a Method, and for a
		/// private source constructor, which the derived type can't call.
		/// </summary>
		static string GenerateConstructor(IMethodElement constructor, TypeDeclaration type,
							LanguageElementCollection body, bool isFirst, List<string> dependantNamespaces)
		{
			if ((constructor == null) || (type == null))
				return string.Empty;

			Method sourceMethod = constructor.ToLanguageElement() as Method;
			if (sourceMethod == null)
				return string.Empty;

			if (sourceMethod.Visibility == MemberVisibility.Private)
				return string.Empty;

			string name = type.Name;
			// The new constructor is named after the target type, not after the source
			// constructor.
			Method newConstructor = new Method(name);

			// The initializer is built from the source constructor's parameters, so it does not
			// depend on the parameter list built afterwards.
			SetConstructorProperties(type, newConstructor, sourceMethod);
			SetConstructorNodes(newConstructor, sourceMethod, body, isFirst);
			SetConstructorParameters(newConstructor, sourceMethod, type, dependantNamespaces);

			// Constructors from referenced assemblies have no source doc comment or attributes to
			// copy.
			string supportElementsCode = (constructor.InReferencedAssembly ?
											string.Empty : GetSupportElementsCode(sourceMethod, name));


			string constructorCode = ParserServices.LanguageService.GenerateElement(newConstructor);

			if (string.IsNullOrEmpty(supportElementsCode))
				return constructorCode;

			// The trimmed support code goes on its own line above the constructor, joined with
			// CRLF.
			return String.Format("{0}\r\n{1}", supportElementsCode.Trim(), constructorCode);
		}
		#endregion
		#region GenerateConstructorBody
		static SnippetCodeElement GenerateConstructorBody(LanguageElementCollection body, bool isFirst)
		{
			// Example: with a null body, the first constructor's snippet is STR_Caret plus a
			// newline and the second's is STR_Marker plus a newline.
			string codeString = isFirst ? STR_Caret : STR_Marker;

			if (body != null)
			{
				// Each body node is generated separately and appended, and the same body
				// collection is reused for every constructor.
				foreach (LanguageElement node in body)
					codeString += ParserServices.LanguageService.GenerateElement(node);
			}
			else
				codeString +=Environment.NewLine;

			return new SnippetCodeElement(codeString);
		}
		#endregion
		#region GetConstructorParameters
		static Param GetConstructorParameter(Param param, TypeDeclaration type, List<string> dependantNamespaces)
		{
			if (param == null || type == null)
				return null;

			// Only the clone's type reference is replaced below; everything else comes from the
			// clone.
			Param result = param.Clone() as Param;

			TypeReferenceExpression memberTypeRef = param.MemberTypeReference;
			// The namespace of the parameter's element type is added to dependantNamespaces once.
			ITypeReferenceExpression elementTypeRef = memberTypeRef.GetElementType();
			if (elementTypeRef != null)
			{
				ITypeElement typeElement = elementTypeRef.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
				if (typeElement != null && typeElement.ParentNamespace != null)
				{
					string namespaceName = typeElement.ParentNamespace.FullName;
					if (!dependantNamespaces.Contains(namespaceName))
						dependantNamespaces.Add(namespaceName);
				}
			}

			if (memberTypeRef != null)
			{
				bool isNullable;
				// Type parameters in the parameter type are mapped to the type's base type
				// arguments, so Base(T item) with class D : Base<int> gives D(int item).
				IEnumerable<IElement> genericParams = GetGenericTypeParameters(memberTypeRef, out isNullable);
				TypeReferenceExpression genericArgs = GetGenericTypeArguments(genericParams, type, memberTypeRef, isNullable);
				if (genericArgs != null)
					memberTypeRef = genericArgs;

				// The type is shortened for the target file, its text has any namespace prefix
				// stripped, and a new reference is built from that text.
				memberTypeRef = SourceModelUtils.SimplifyTypeReference(type.FileNode, memberTypeRef);

				string memberTypeReferenceString = ParserServices.LanguageService.GenerateExpressionCode(memberTypeRef);
				memberTypeReferenceString = ParserServices.SourceModelService.StripNamespace(memberTypeReferenceString);
				result.MemberTypeReference = new TypeReferenceExpression(memberTypeReferenceString);
			}

			return result;
		}
		#endregion
		#region GenerateInitializer
		private static ConstructorInitializer GenerateInitializer(Method sourceConstructor)
		{
			if (sourceConstructor == null)
				return null;

			ElementBuilder eb = ParserServices.LanguageService.GetActiveElementBuilder();
			ExpressionCollection args = new ExpressionCollection();
			// Each parameter is passed through by name, so Base(int a, string b) gets an
			// initializer with arguments a and b, matching the copied parameter names.
			foreach (LanguageElement param in sourceConstructor.Parameters)
			{
				string paramName = param.Name;
				args.Add(new ElementReferenceExpression(paramName));
			}

			// The source constructor's own name is what the element builder receives as
			// strBaseKeyword.
			string strBaseKeyword = sourceConstructor.Name;
			ConstructorInitializer constructorInitializer = eb.BuildConstructorInitializer(strBaseKeyword, args);
			return constructorInitializer;
		}
		#endregion
		#region GetGenericTypeArguments
		private static TypeReferenceExpression GetGenericTypeArguments(IEnumerable<IElement> typeParameters, TypeDeclaration type, TypeReferenceExpression typeRef, bool isNullable)
		{
			if (typeParameters == null || type == null || typeRef == null)
				return null;

			TypeReferenceExpression result = typeRef.Clone() as TypeReferenceExpression;
			// The clone's type arguments are cleared and rebuilt in the order of typeParameters.
			result.TypeArguments.Clear();

			foreach (IElement typeParameter in typeParameters)
			{
				TypeParameter param = typeParameter as TypeParameter;

				if (param == null)
				{
					// Entries that are not type parameters, such as int in Dictionary<int, T>, are
					// copied unchanged.
					result.TypeArguments.Add(typeParameter.Clone());
					continue;
				}

				// The parameter's position in its generic declaration selects the matching
				// argument of the primary ancestor: for class D : Base<string, int> the second
				// type parameter maps to int, and an unknown position falls back to 0.
				int index = 0;

				GenericModifier gmParent = param.Parent as GenericModifier;
				if (gmParent != null)
					index = gmParent.TypeParameters.IndexOf(param);

				if (index < 0)
					index = 0;

				ITypeReferenceExpression typeBaseType = type.PrimaryAncestorType;
				ITypeReferenceExpressionCollection baseTypeRefArgs = typeBaseType.TypeArguments;

				if (baseTypeRefArgs != null && index < baseTypeRefArgs.Count)
				{
					TypeReferenceExpression newTypeArgument = baseTypeRefArgs[index].ToLanguageElement() as TypeReferenceExpression;
					if (newTypeArgument != null)
					{
						// In a generic reference such as List<T> the argument is substituted
						// inside it, giving List<string>; for a bare T the substituted type itself
						// is returned at once.
						if (typeRef.IsGeneric)
						{
							newTypeArgument = newTypeArgument.Clone() as TypeReferenceExpression;
							// The nullable flag found by GetGenericTypeParameters is applied to
							// each substituted argument.
							newTypeArgument.IsNullable = isNullable;
							result.TypeArguments.Add(newTypeArgument);
						}
						else
							return newTypeArgument.Clone() as TypeReferenceExpression;
					}
				}
			}

			return result;
		}
		#endregion
		#region GetGenericTypeParameters
		private static IEnumerable<IElement> GetGenericTypeParameters(TypeReferenceExpression typeRef, out bool isNullable)
		{
			isNullable = false;
			if (typeRef == null)
				return null;

			List<IElement> result = new List<IElement>();
			// A reference that names a type parameter directly, such as T, gives a one-item list.
			IElement element = typeRef.GetDeclaration() as ITypeParameter;
			if (element == null)
			{
				if (typeRef.IsGeneric && typeRef.TypeArguments.Count > 0)
				{
					for (int i = 0; i < typeRef.TypeArguments.Count; i++)
					{
						TypeReferenceExpression argument = typeRef.TypeArguments[i];
						if (argument != null)
						{
							// A nullable argument such as T? is unwrapped to its base type before
							// lookup, and isNullable is set.
							if (argument.IsNullable)
							{
								isNullable = true;
								argument = argument.BaseType;
							}
							element = argument.GetDeclaration() as ITypeParameter;
						}
						if (element != null)
							result.Add(element);
						else
							result.Add(argument);
					}
				}
			}
			else
				result.Add(element);

			// Null, rather than an empty list, tells GetGenericTypeArguments there is nothing to
			// substitute.
			if (result.Count == 0)
				return null;

			// Entries become language elements so GetGenericTypeArguments can test them as
			// TypeParameter and clone them.
			for (int i = 0; i < result.Count; i++)
				result[i] = result[i].ToLanguageElement();

			return result;
		}
		#endregion
		#region GetSupportElementsCode4Constructor
		private static string GetSupportElementsCode(Member member, string targetTypeName)
		{
			if (member == null || targetTypeName == null)
				return string.Empty;

			LanguageElement codeElement = null;

			// The doc comment comes first, then the attribute sections in order; clones are added,
			// and the name replacement runs on the cloned doc comment.
			ElementList list = new ElementList();

			if (member.DocComment != null)
			{
				codeElement = member.DocComment.Clone() as LanguageElement;
				ReplaceTypeNameInXMLText(member, codeElement as XmlDocComment, targetTypeName);
				list.AddNode(codeElement);
			}

			for (int i = 0; i < member.AttributeSectionsCount; i++)
			{
				LanguageElement res = member.AttributeSections[i] as LanguageElement;
				if (res != null)
				{
					codeElement = res.Clone() as LanguageElement;
					list.AddNode(codeElement);
				}
			}
			return ParserServices.LanguageService.GenerateElement(list);
		}
		#endregion
		#region ReplaceTypeNameInXMLText
		private static void ReplaceTypeNameInXMLText(Member member, XmlDocComment xmlDocComment, string targetTypeName)
		{
			if (member == null || xmlDocComment == null || string.IsNullOrEmpty(targetTypeName))
				return;

			LanguageElement sourceType = member.GetParentTypeDeclaration();

			if (sourceType == null)
				return;

			// The text searched for is the name of the member's parent type declaration, such as
			// Base, and it is replaced by the target type's name.
			ReplaceTypeNameInXMLTextInNodes(xmlDocComment.Nodes, sourceType.Name, targetTypeName);
		}
		#endregion
		#region ReplaceTypeNameInXMLTextInNodeArray
		private static void ReplaceTypeNameInXMLTextInNodes(NodeList nodes, string sourceTypeName, string targetTypeName)
		{
			if (nodes == null || String.IsNullOrEmpty(sourceTypeName) || String.IsNullOrEmpty(targetTypeName))
				return;

			for (int i = 0; i < nodes.Count; i++)
			{
				LanguageElement le = nodes[i] as LanguageElement;
				XmlText text = le as XmlText;
				if (text != null)
				{
					// Text nodes get every occurrence replaced, so "Initializes a new Base"
					// becomes "Initializes a new Derived".
					string s = le.Name;
					if (s.IndexOf(sourceTypeName) >= 0)
					{
						s = s.Replace(sourceTypeName, targetTypeName);
						le.Name = s;
					}
				}
				else
				{
					XmlAttribute xmlAttr = le as XmlAttribute;
					if (xmlAttr != null)
					{
						// Attribute values change only on an exact match: a value of Base is
						// replaced, but Base.Item is not.
						if (xmlAttr.Value == sourceTypeName)
							xmlAttr.Value = targetTypeName;
					}
					else
					{
						// Any other node is searched through both its child nodes and its detail
						// nodes.
						ReplaceTypeNameInXMLTextInNodes(le.Nodes, sourceTypeName, targetTypeName);
						ReplaceTypeNameInXMLTextInNodes(le.DetailNodes, sourceTypeName, targetTypeName);
					}
				}
			}
		}
		#endregion
		#region SetConstructorNodes
		static void SetConstructorNodes(Method newConstructor, Method sourceConstructor, LanguageElementCollection body, bool isFirst)
		{
			// A parameterless source constructor gets no initializer, only the body snippet.
			if (sourceConstructor.ParameterCount > 0)
			{
				ConstructorInitializer constructorInitializer = GenerateInitializer(sourceConstructor);
				ElementBuilder eb = ParserServices.LanguageService.GetActiveElementBuilder();
				eb.AddConstructorInitializer(newConstructor, constructorInitializer);
			}
			newConstructor.AddNode(GenerateConstructorBody(body, isFirst));
		}
		#endregion
		#region SetConstructorParameters
		static void SetConstructorParameters(Method newConstructor, Method sourceConstructor, TypeDeclaration type, List<string> dependantNamespaces)
		{
			if (newConstructor == null || sourceConstructor == null || type == null)
				return;

			foreach (Param param in sourceConstructor.Parameters)
			{
				Param newParam = GetConstructorParameter(param, type, dependantNamespaces);
				newConstructor.Parameters.Add(newParam);
			}
		}
		#endregion
		#region SetConstructorProperties
		static bool IsProtectedVisibility(MemberVisibility visibility)
		{
			return  visibility == MemberVisibility.Protected ||
					visibility == MemberVisibility.ProtectedInternal||
					visibility == MemberVisibility.ProtectedAndInternal;
		}
		static void SetConstructorProperties(TypeDeclaration type, Method newConstructor, Method sourceConstructor)
		{
			if (newConstructor == null || sourceConstructor == null)
				return;

			newConstructor.MethodType = MethodTypeEnum.None;
			newConstructor.Visibility = sourceConstructor.Visibility;

			// A sealed type cannot be derived from, so its protected visibilities become private.
			if (type.IsSealed && IsProtectedVisibility(newConstructor.Visibility))
				newConstructor.Visibility = MemberVisibility.Private;

			newConstructor.IsStatic = sourceConstructor.IsStatic;
		}
		#endregion

		#region GetConstructorsCode
		public static string GetConstructorsCode(IElementCollection constructors, TypeDeclaration type)
		{
			// Defaults: no custom body, and the output is prefixed with a newline.
			return GetConstructorsCode(constructors, type, false);
		}
		public static string GetConstructorsCode(IElementCollection constructors, TypeDeclaration type, LanguageElementCollection body)
		{
			List<string> dependantNamespaces = new List<string>();
			return GetConstructorsCode(constructors, type, body, false, dependantNamespaces);
		}
		public static string GetConstructorsCode(IElementCollection constructors, TypeDeclaration type, bool isCodeBlockStart)
		{
			List<string> dependantNamespaces = new List<string>();
			return GetConstructorsCode(constructors, type, isCodeBlockStart, dependantNamespaces);
		}
		public static string GetConstructorsCode(IElementCollection constructors, TypeDeclaration type, bool isCodeBlockStart, List<string> dependantNamespaces)
		{
			return GetConstructorsCode(constructors, type, null, isCodeBlockStart, dependantNamespaces);
		}
		public static string GetConstructorsCode(IElementCollection constructors, TypeDeclaration type,
										LanguageElementCollection body, bool isCodeBlockStart, List<string> dependantNamespaces)
		{
			string constructorsCode = string.Empty;

			if (constructors == null || type == null)
				return constructorsCode;

			// Only the first method element gets the STR_Caret body; later ones get STR_Marker.
			bool isFirst = true;
			foreach (IElement element in constructors)
			{
				IMethodElement method = element as IMethodElement;
				if (method != null)
				{
					// Each constructor's text is appended directly to the previous one.
					constructorsCode += GenerateConstructor(method, type, body, isFirst, dependantNamespaces);
					isFirst = false;
				}
			}

			// Unless isCodeBlockStart is set, the combined text is prefixed with a newline.
			if (!isCodeBlockStart)
				return Environment.NewLine + constructorsCode;

			return constructorsCode;
		}
		#endregion      
		#endregion
	}
}
