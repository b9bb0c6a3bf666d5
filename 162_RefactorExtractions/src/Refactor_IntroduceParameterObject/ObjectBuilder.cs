/*
 * Builds the syntax tree of a parameter object, a class or struct, from a method's parameters,
 * using CodeRush structural parser elements. Build is the entry point: it reads the method's param
 * doc comments and may switch the shared access option to Private when a parameter is assigned. It
 * then creates the type with its generic modifier and unsafe flag, and adds fields, then the
 * constructor, then properties, restoring the access option at the end. The field list made in the
 * first step is matched by index with the parameters in the later steps. When forPreview is false,
 * the type and constructor names are passed through Utils.GenerateMultiLinkTag.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_IntroduceParameterObject
{

	public sealed class ObjectBuilder
	{
		#region Members ======================================================
		/// <summary>
		/// Shared with the caller; Build changes ParameterObjectAccess for the duration of one
		/// build and puts the original value back in a finally block.
		/// </summary>
		private IntroduceParameterObjectOptions _Options;
		/// <summary>
		/// Filled lazily by the ElementBuilder property on first use.
		/// </summary>
		private ElementBuilder _ElementBuilder;
		#endregion Members ===================================================


		/// <summary>
		/// Writes a summary element naming the object, plus one param element per parameter, but
		/// only when the method had param comments. A parameter without an entry gets an empty
		/// param element. The caller adds this comment to the type just before the constructor
		/// node.
		/// </summary>
		private static void AddConstructorXmlDocComment(TypeDeclaration objectClass, LanguageElementCollection parameters, Dictionary<string, string> xmlComments, string objectName, bool forPreview)
		{
			XmlDocComment newXmlDocComment = new XmlDocComment();
			XmlElement newXmlElement = new XmlElement("summary");
			string summaryObjectName = objectName;
			// Uses the same Utils.GenerateMultiLinkTag call as the type and constructor names, so
			// the summary name is treated like those names outside preview mode.
			if(forPreview == false)
				summaryObjectName = Utils.GenerateMultiLinkTag(summaryObjectName, Propagation.Aggregate, "ParameterType");
			newXmlElement.AddNode(new XmlText("\r\nSummary for " + summaryObjectName + "\r\n"));
			newXmlDocComment.AddNode(newXmlElement);
			if(xmlComments != null && xmlComments.Count > 0)
			{
				foreach(LanguageElement param in parameters)
				{
					XmlElement newElement = new XmlElement("param");
					XmlAttribute newAttr = new XmlAttribute("name");
					newAttr.Value = param.Name;
					newElement.AddDetailNode(newAttr);
					string paramComment;
					// TryGetValue leaves paramComment null when the name is missing, and the ??
					// below turns that into empty text.
					xmlComments.TryGetValue(param.Name, out paramComment);
					newElement.AddNode(new XmlText(paramComment ?? string.Empty));
					newXmlDocComment.AddNode(newElement);
				}
			}
			objectClass.AddNode(newXmlDocComment);
		}

		/// <summary>
		/// Adds one assignment per parameter, pairing parameter i with field i. Null inputs or a
		/// count mismatch add nothing. When the names are equal, the target is qualified with this:
		/// for parameter count and field count this gives this.count = count instead of an
		/// assignment of the parameter to itself.
		/// </summary>
		private void AddParameterObjectConstructorNodes(Method constructor, LanguageElementCollection parameters,
			LanguageElementCollection fields)
		{
			if(constructor == null || parameters == null || fields == null)
				return;
			if(parameters.Count != fields.Count)
				return;
			for(int i = 0; i < parameters.Count; i++)
			{
				LanguageElement parameter = parameters[i];
				LanguageElement field = fields[i];
				string parameterName = parameter.Name;
				string fieldName = field.Name;
				object target;
				if(fieldName == parameterName)
				{
					target = new QualifiedElementReference(new ThisReferenceExpression(), fieldName, SourceRange.Empty);
				}
				else
				{
					target = fieldName;
				}
				Assignment assignment = ElementBuilder.BuildAssignment(target, parameterName);
				constructor.AddNode(assignment);
			}
		}

		/// <summary>
		/// Builds a public constructor whose parameters are ConvertParameters clones of the
		/// originals. The steps run in this order: first the body assignments, then the doc comment
		/// added to the type, then the constructor node added after that comment.
		/// </summary>
		private void AddParameterObjectConstructor(TypeDeclaration objectClass, string objectName, LanguageElementCollection parameters, LanguageElementCollection fields, 
			Dictionary<string, string> xmlComments, bool forPreview)
		{
			if(objectClass == null || objectName == null || parameters == null || fields == null)
				return;
			string constructorName = objectName;
			if(forPreview == false)
				constructorName = Utils.GenerateMultiLinkTag(objectName, Propagation.Aggregate, "ParameterType");
			Method parameterObjectConstructor = new Method(constructorName);
			parameterObjectConstructor.MethodType = MethodTypeEnum.Constructor;
			parameterObjectConstructor.Parameters.AddRange(ConvertParameters(parameters));
			parameterObjectConstructor.Visibility = MemberVisibility.Public;
			this.AddParameterObjectConstructorNodes(parameterObjectConstructor, parameters, fields);
			AddConstructorXmlDocComment(objectClass, parameters, xmlComments, objectName, forPreview);
			objectClass.AddNode(parameterObjectConstructor);
		}

		/// <summary>
		/// The out list is always non-null; it is empty when objectClass or parameters is null.
		/// Each field is added to the type and to the list in parameter order, which the
		/// constructor and property steps depend on for index pairing.
		/// </summary>
		private void AddParameterObjectFields(TypeDeclaration objectClass, LanguageElementCollection parameters, 
			out LanguageElementCollection fields)
		{
			fields = new LanguageElementCollection();
			if(objectClass == null || parameters == null)
				return;
			foreach(Param param in parameters)
			{
				Variable fieldElement = GetFieldElement(param);
				objectClass.AddNode(fieldElement);
				fields.Add(fieldElement);
			}
		}

		/// <summary>
		/// Adds properties only when access is not Public; in Public mode the public readonly
		/// fields serve as the members. parameters is not null-checked here because Build rejects
		/// null parameters before calling. Each property is preceded by its summary doc comment
		/// when one exists.
		/// </summary>
		private void AddParameterObjectProperties(IElementCollection declarations, TypeDeclaration objectClass, LanguageElementCollection parameters, LanguageElementCollection fields,
			Dictionary<string, string> xmlComments)
		{
			if(objectClass == null || fields == null)
				return;
			if(Options.ParameterObjectAccess == ParameterObjectAccess.Public)
				return;
			if(parameters.Count != fields.Count)
				return;
			for(int i = 0; i < parameters.Count; i++)
			{
				Property propertyProp = GetPropertyElement(declarations, parameters, fields, i);
				LanguageElement param = parameters[i];
				AddParamXmlCommentIfAvailable(objectClass, param, xmlComments);
				objectClass.AddNode(propertyProp);
			}
		}

		/// <summary>
		/// Adds a summary doc comment to the type for one parameter. Nothing is added when the
		/// dictionary is null or empty, or when this parameter's comment is missing or empty.
		/// </summary>
		private static void AddParamXmlCommentIfAvailable(TypeDeclaration objectClass, LanguageElement param, Dictionary<string, string> xmlComments)
		{
			if(xmlComments == null || xmlComments.Count == 0)
				return;
			string xmlComment;
			xmlComments.TryGetValue(param.Name, out xmlComment);
			if(string.IsNullOrEmpty(xmlComment) == false)
			{
				XmlDocComment newXmlDocComment = new XmlDocComment();
				XmlElement newXmlElement = new XmlElement("summary");
				newXmlElement.AddNode(new XmlText("\r\n" + xmlComment + "\r\n"));
				newXmlDocComment.AddNode(newXmlElement);
				objectClass.AddNode(newXmlDocComment);
			}
		}

		/// <summary>
		/// Reports whether the parameter, or the parameter at the same position in any method of
		/// declarations, is ever written. For a parameter at index 2, every declaration method's
		/// parameter 2 is checked with the single-parameter overload.
		/// </summary>
		private bool AssignmentToReferenceExist(Param param, IElementCollection declarations)
		{
			if(param == null)
				return false;
			//Flags using
			if(AssignmentToReferenceExist(param))
				return true;
			//Parameter using
			if(declarations == null)
				return false;
			Method method = param.GetParentMethod();
			if(method == null || method.Parameters == null)
				return false;
			// The position, not the name, links this parameter to the corresponding parameter in
			// each declaration method.
			int index = method.Parameters.IndexOf(param);
			if(index < 0)
				return false;
			foreach(IMethodElement memberMethod in declarations)
			{
				// An element that is not a Method becomes null, and the overload below returns
				// false for it.
				method = memberMethod.ToLanguageElement() as Method;
				if(AssignmentToReferenceExist(method, index))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Returns false for a null method or an index outside its parameter list. Otherwise it
		/// checks the parameter at that index, which is null when the element is not a Param.
		/// </summary>
		private bool AssignmentToReferenceExist(Method method, int index)
		{
			if(method == null || index < 0 || method.Parameters == null || index >= method.Parameters.Count)
				return false;
			Param param = method.Parameters[index] as Param;
			return AssignmentToReferenceExist(param);
		}

		/// <summary>
		/// Scans the parameter's references and returns true as soon as one lies within the left
		/// side of an enclosing AssignmentExpression or Assignment. No references means false. An
		/// out parameter with exactly one reference is reported as not assigned, even if that
		/// reference is a write.
		/// </summary>
		private bool AssignmentToReferenceExist(Param param)
		{
			if(param == null)
				return false;
			System.Collections.ArrayList refs = param.References;
			if(refs == null || refs.Count == 0)
				return false;
			if(param.IsOutParam && refs.Count == 1)
				return false;
			for(int i = 0; i < refs.Count; i++)
			{
				LanguageElement le = (LanguageElement)refs[i];
				AssignmentExpression lideLeft = le.GetParent(LanguageElementType.AssignmentExpression) as AssignmentExpression;
				if(lideLeft!=null && lideLeft.LeftSide!=null)
				{
					// Range containment separates a write from a read: in x = x + 1 only the first
					// x lies in the left side, and the second x is rejected by this check.
					if(lideLeft.LeftSide.Range.Contains(le.Range))
						return true;
				}
				Assignment litaLeft = le.GetParent(LanguageElementType.Assignment) as Assignment;
				if(litaLeft != null)
				{
					Expression leftSide = litaLeft.LeftSide;
					if(leftSide != null)
					{
						if(leftSide.Range.Contains(le.Range))
							return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns clones of the parameters with every direction except ParamArray set to In, so
		/// ref and out become plain parameters while a params array keeps its form. A null input
		/// yields an empty collection.
		/// </summary>
		public LanguageElementCollection ConvertParameters(LanguageElementCollection parameters)
		{
			LanguageElementCollection newCollection = new LanguageElementCollection();
			if(parameters == null)
				return newCollection;
			foreach(Param param in parameters)
			{
				Param newParam = (Param)param.Clone();
				if(newParam.Direction != ArgumentDirection.ParamArray)
					newParam.Direction = ArgumentDirection.In;
				newCollection.Add(newParam);
			}
			return newCollection;
		}

		/// <summary>
		/// Returns null when the parameter has no type reference. In Private mode the field is
		/// private. In every other mode it is public and readonly, since no property wraps it.
		/// </summary>
		private Variable GetFieldElement(Param param)
		{
			if(param == null || param.MemberTypeReference == null)
				return null;
			string name = GetFieldMemberName(param.Name);
			TypeReferenceExpression typeReference = param.MemberTypeReference.Clone() as TypeReferenceExpression;
			Variable field = ElementBuilder.BuildVariable(typeReference, name);
			if(Options.ParameterObjectAccess == ParameterObjectAccess.Private)
			{
				field.Visibility = MemberVisibility.Private;
			}
			else
			{
				field.Visibility = MemberVisibility.Public;
				field.IsReadOnly = true;
			}
			return field;
		}

		/// <summary>
		/// The name comes from CodeRush string templates: FormatFieldName for private fields, and
		/// PropertyNameFromLocal otherwise, so a public field carries the property-style name.
		/// </summary>
		private string GetFieldMemberName(string name)
		{
			if(Options.ParameterObjectAccess == ParameterObjectAccess.Private)
				return CodeRush.Strings.Get("FormatFieldName", name);
			return CodeRush.Strings.Get("PropertyNameFromLocal", name);
		}

		/// <summary>
		/// A getter whose only statement returns the field.
		/// </summary>
		private Get GetGetterAccessor(string fieldName)
		{
			Get get = new Get();
			Return getMemberNode = ElementBuilder.BuildReturn(fieldName);
			get.AddNode(getMemberNode);
			return get;
		}

		/// <summary>
		/// Returns a setter assigning value to the field only when the parameter is assigned
		/// somewhere, as judged by AssignmentToReferenceExist. Otherwise it returns null and the
		/// property is read-only.
		/// </summary>
		private Set GetSetterAccessor(IElementCollection declarations, Param param, string fieldName)
		{
			if(param == null || CodeRush.StrUtil.IsNullOrEmpty(fieldName))
				return null;
			if(!AssignmentToReferenceExist(param, declarations))
				return null;
			Set set = new Set();
			Assignment assignment = ElementBuilder.BuildAssignment(fieldName, "value");
			set.AddNode(assignment);
			return set;
		}

		/// <summary>
		/// Pairs parameter i with field i and gives the property a clone of the parameter's type
		/// reference and public visibility.
		/// </summary>
		private Property GetPropertyElement(IElementCollection declarations, LanguageElementCollection parameters, LanguageElementCollection fields, int i)
		{
			if(parameters == null || fields == null)
				return null;
			Param param = (Param)parameters[i];
			LanguageElement field = fields[i];
			string propertyName = GetPropertyMemberName(param.Name);
			Property property = GetPropertyMember(declarations, param, propertyName, field.Name);
			if(param.MemberTypeReference != null)
			{
				property.MemberTypeReference = (TypeReferenceExpression)param.MemberTypeReference.Clone();
			}
			property.Visibility = MemberVisibility.Public;
			return property;
		}

		/// <summary>
		/// An empty or null name gives an empty string, which makes GetPropertyMember return null.
		/// </summary>
		private string GetPropertyMemberName(string paramName)
		{
			if(CodeRush.StrUtil.IsNullOrEmpty(paramName))
				return string.Empty;
			return CodeRush.Strings.Get("PropertyNameFromLocal", paramName);
		}

		/// <summary>
		/// Passes the possibly null setter straight to BuildProperty, so the setter is present only
		/// when the parameter is assigned.
		/// </summary>
		private Property GetPropertyMember(IElementCollection declarations, Param param, string propertyName, string fieldName)
		{
			if(param == null || CodeRush.StrUtil.IsNullOrEmpty(propertyName) || CodeRush.StrUtil.IsNullOrEmpty(fieldName))
				return null;
			Get getter = GetGetterAccessor(fieldName);
			Set setter = GetSetterAccessor(declarations, param, fieldName);
			return ElementBuilder.BuildProperty(param.MemberType, propertyName, getter, setter);
		}

		/// <summary>
		/// Creates an empty struct or class for the object; C++ uses the managed variants. The
		/// method's generic modifier is cloned and extended with any enclosing type parameters the
		/// parameters use. The type is marked unsafe when a parameter has a pointer type.
		/// </summary>
		private TypeDeclaration GetParameterObjectElement(Method method, string objectName, LanguageElementCollection parameters, bool forPreview, 
			out Dictionary<TypeParameter, int> typeParameterCollection)
		{
			typeParameterCollection = null;
			if(method == null || CodeRush.StrUtil.IsNullOrEmpty(objectName) || parameters == null)
				return null;
			bool isCpp = CodeRush.Language.IsCPlusPlus;
			string generatedObjectName = objectName;
			if(forPreview == false)
				generatedObjectName = Utils.GenerateMultiLinkTag(generatedObjectName, Propagation.Aggregate, "ParameterType");
			TypeDeclaration parameterObjectClass = null;
			if(Options.ParameterObjectType == ParameterObjectType.Struct)
				parameterObjectClass = (isCpp) ? (TypeDeclaration)new ManagedStruct(generatedObjectName) : new Struct(generatedObjectName);
			else
				parameterObjectClass = (isCpp) ? (TypeDeclaration)new ManagedClass(generatedObjectName) : (TypeDeclaration)new Class(generatedObjectName);
			// The clone is what GetGenericModifierFromParameters receives and may return, so the
			// type gets its own modifier object rather than the method's.
			GenericModifier genericModifier = (method.GenericModifier != null) ? (GenericModifier)method.GenericModifier.Clone() : null;
			TypeDeclaration type = method.GetParentClassInterfaceOrStruct() as TypeDeclaration;
			genericModifier = GetGenericModifierFromParameters(type, method, parameters, genericModifier, out typeParameterCollection);
			if(genericModifier != null)
				parameterObjectClass.SetGenericModifier(genericModifier);
			parameterObjectClass.IsUnsafe = HasUnsafeParameters(parameters);
			return parameterObjectClass;
		}

		/// <summary>
		/// The out dictionary maps each cloned type parameter to its index in the method's
		/// modifier, or to -1 when it comes from the enclosing type. For M&lt;T&gt;(T a, U b)
		/// inside C&lt;U&gt;, the result is T to 0 and U to -1, and a new modifier holding both is
		/// returned.
		/// </summary>
		private GenericModifier GetGenericModifierFromParameters(TypeDeclaration type, Method method, LanguageElementCollection parameters,
			GenericModifier methodModifier, out Dictionary<TypeParameter, int> typeParameterCollection)
		{
			typeParameterCollection = new Dictionary<TypeParameter, int>();
			if(methodModifier != null)
			{
				for(int i = 0; i < methodModifier.TypeParameters.Count; i++)
				{
					TypeParameter typeParam = methodModifier.TypeParameters[i].Clone() as TypeParameter;
					typeParameterCollection.Add(typeParam, i);
				}
			}
			// When the enclosing type is not generic, only the method's own type parameters,
			// already recorded above, apply.
			if(type == null || method == null || parameters == null || type.GenericModifier == null || type.IsGeneric == false)
				return methodModifier;

			List<int> typeParameterIndexes = GetTypeParametersIndexes(type, method, parameters);
			if(typeParameterIndexes == null || typeParameterIndexes.Count == 0)
				return methodModifier;
			// Sorting keeps the enclosing type's parameters in their declared order when they are
			// appended.
			typeParameterIndexes.Sort();

			TypeParameterCollection typeParameters = type.GenericModifier.TypeParameters;
			foreach(int paramIndex in typeParameterIndexes)
			{
				TypeParameter typeParam = typeParameters[paramIndex];
				if(typeParam != null)
				{
					typeParam = typeParam.Clone() as TypeParameter;
					typeParameterCollection.Add(typeParam, -1);
				}
			}
			if(typeParameterCollection.Count > 0)
			{
				TypeParameterCollection genericTypeParams = new TypeParameterCollection();
				genericTypeParams.AddRange(typeParameterCollection.Keys);
				return new GenericModifier(genericTypeParams);
			}
			return methodModifier;
		}

		/// <summary>
		/// Collects indexes, without duplicates, of the enclosing type's type parameters used by
		/// the parameter types. It covers direct uses such as U and uses nested in generic
		/// arguments such as List&lt;Dictionary&lt;string, U&gt;&gt;. Elements are compared through
		/// the snapshot structure so that IndexOf can match them.
		/// </summary>
		private List<int> GetTypeParametersIndexes(TypeDeclaration type, Method method, LanguageElementCollection parameters)
		{
			if(type == null || method == null || parameters == null || type.IsGeneric == false)
				return null;
			IGenericElement typeFromSnapshot = LiteModelUtils.FindElementInSnapshotStructure(type) as IGenericElement;
			if(typeFromSnapshot == null)
				return null;
			List<int> typeParameterIndexes = new List<int>();
			for(int i = 0; i < parameters.Count; i++)
			{
				Param param = parameters[i] as Param;
				if(param == null)
					continue;
				TypeReferenceExpression paramTypeReference = param.MemberTypeReference;
				if(paramTypeReference == null)
					continue;
				// Resolves the declaration behind the parameter's type reference; a type parameter
				// is handled directly, and a generic type is searched through its arguments.
				IElement paramDeclaration = paramTypeReference.GetDeclaration(false);
				if(paramDeclaration is ITypeParameter)
				{
					ITypeParameter typeParameter = LiteModelUtils.FindElementInSnapshotStructure(paramDeclaration) as ITypeParameter;
					int typeParamIndex = typeFromSnapshot.TypeParameters.IndexOf(typeParameter);
					if(typeParamIndex >= 0 && typeParameterIndexes.Contains(typeParamIndex) == false)
						typeParameterIndexes.Add(typeParamIndex);
				}
				else
				{
					ITypeElement paramType = paramDeclaration as ITypeElement;
					if(paramType != null && paramType.IsGeneric)
					{
						AddNestedTypeParameters(typeParameterIndexes, typeFromSnapshot, param.MemberTypeReference);
					}
				}
			}
			return typeParameterIndexes;
		}

		/// <summary>
		/// Walks the type arguments of a generic reference and records each one that resolves to a
		/// type parameter of the enclosing type. It recurses into arguments that are themselves
		/// generic types.
		/// </summary>
		private void AddNestedTypeParameters(List<int> typeParameterIndexes, IGenericElement type, IGenericExpression genericExpression)
		{
			if(typeParameterIndexes == null || type == null || genericExpression == null || type.IsGeneric == false || type.TypeParameters == null)
				return;
			foreach(ITypeReferenceExpression typeArg in genericExpression.TypeArguments)
			{
				IElement typeArgDeclaration = typeArg.GetDeclaration(false);
				if(typeArgDeclaration != null)
				{
					ITypeParameter typeParam = typeArgDeclaration as ITypeParameter;
					// When the declaration is not a type parameter, the as casts yield null and
					// the generic-type branch below handles it.
					typeParam = LiteModelUtils.FindElementInSnapshotStructure(typeParam) as ITypeParameter;
					if(typeParam != null)
					{
						int typeParamIndex = type.TypeParameters.IndexOf(typeParam);
						if(typeParamIndex >= 0 && typeParameterIndexes.Contains(typeParamIndex) == false)
							typeParameterIndexes.Add(typeParamIndex);
					}
					else
					{
						ITypeElement typeElement = typeArgDeclaration as ITypeElement;
						if(typeElement != null && typeElement.IsGeneric)
						{
							AddNestedTypeParameters(typeParameterIndexes, type, typeArg);
						}
					}
				}
			}
		}

		/// <summary>
		/// Maps each param element's name attribute to the text of its first child node, or to an
		/// empty string when that node is absent or not text. Dictionary.Add throws
		/// ArgumentException if two param elements share a name.
		/// </summary>
		private Dictionary<string, string> GetParameterXmlComments(Method method)
		{
			Dictionary<string, string> xmlCommentsDictionary = new Dictionary<string, string>();
			if(method == null)
				return xmlCommentsDictionary;
			XmlDocComment methodDocComment = method.DocComment;
			if(methodDocComment == null)
				return xmlCommentsDictionary;
			foreach(LanguageElement le in methodDocComment.Nodes)
			{
				XmlElement xmlElement = le as XmlElement;
				if(xmlElement != null && xmlElement.Name == "param")
				{
					foreach(LanguageElement element in xmlElement.XmlAttributes)
					{
						XmlAttribute xmlAttribute = element as XmlAttribute;
						if(xmlAttribute.Name == "name")
						{
							string comment = string.Empty;
							if(xmlElement.NodeCount > 0)
							{
								XmlText xmlText = xmlElement.Nodes[0] as XmlText;
								if(xmlText != null && !string.IsNullOrEmpty(xmlText.Text))
									comment = xmlText.Text;
							}
							xmlCommentsDictionary.Add(xmlAttribute.Value, comment);
						}
					}
				}
			}
			return xmlCommentsDictionary;
		}

		/// <summary>
		/// Checks only in C# and Visual Basic, and returns true when any parameter's type reference
		/// is a pointer.
		/// </summary>
		private bool HasUnsafeParameters(LanguageElementCollection parameters)
		{
			if(parameters == null)
				return false;
			if(CodeRush.Language.IsCSharp == false && CodeRush.Language.IsBasic == false)
				return false;
			foreach(Param param in parameters)
			{
				TypeReferenceExpression memberTypeReference = param.MemberTypeReference;
				if(memberTypeReference != null && memberTypeReference.TypeReferenceType == TypeReferenceType.Pointer)
					return true;
			}
			return false;
		}

		/// <summary>
		/// When the option is not already Private, it switches the shared option to Private as soon
		/// as any parameter is found assigned, so assigned values get private fields behind
		/// properties with setters. Build restores the option afterward.
		/// </summary>
		private void SetParameterObjectAccess(IElementCollection declarations, Method method, LanguageElementCollection parameters)
		{
			if(method == null || parameters == null)
				return;
			if(Options.ParameterObjectAccess == ParameterObjectAccess.Private)
				return;
			foreach(Param param in parameters)
			{
				if(AssignmentToReferenceExist(param, declarations) == true)
				{
					Options.ParameterObjectAccess = ParameterObjectAccess.Private;
					return;
				}
			}
		}

		/// <summary>
		/// Only stores the options; the element builder is fetched later, on first use.
		/// </summary>
		public ObjectBuilder(IntroduceParameterObjectOptions options)
		{
			_Options = options;
		}

		/// <summary>
		/// Returns null, with a null typeParameterCollection, when the method, name or parameters
		/// are missing. Otherwise it returns the populated type.
		/// </summary>
		public TypeDeclaration Build(IElementCollection declarations, Method method, string objectName, LanguageElementCollection parameters, bool forPreview,
			out Dictionary<TypeParameter, int> typeParameterCollection)
		{
			typeParameterCollection = null;
			if(method == null || CodeRush.StrUtil.IsNullOrEmpty(objectName) || parameters == null)
				return null;
			Dictionary<string, string> xmlCommentsDictionary = GetParameterXmlComments(method);
			// Saved before SetParameterObjectAccess may change it, so the caller's setting
			// survives the build.
			ParameterObjectAccess initialAccessOption = Options.ParameterObjectAccess;
			SetParameterObjectAccess(declarations, method, parameters);
			// If this returns null, each Add step below returns early on the null type, and Build
			// returns null.
			TypeDeclaration parameterObjectClass = GetParameterObjectElement(method, objectName, parameters, forPreview, out typeParameterCollection);
			// The finally block restores the access option even when a build step throws.
			try
			{
				LanguageElementCollection fields = null;
				// Fields must come first because the constructor and property steps read their
				// names by index.
				AddParameterObjectFields(parameterObjectClass, parameters, out fields);
				AddParameterObjectConstructor(parameterObjectClass, objectName, parameters, fields, xmlCommentsDictionary, forPreview);
				AddParameterObjectProperties(declarations, parameterObjectClass, parameters, fields, xmlCommentsDictionary);
			}
			finally
			{
				Options.ParameterObjectAccess = initialAccessOption;
			}
			return parameterObjectClass;
		}
		#region Properties
		private IntroduceParameterObjectOptions Options
		{
			get { return _Options; }
		}

		/// <summary>
		/// The builder for the active language is fetched once and cached for the life of this
		/// instance.
		/// </summary>
		private ElementBuilder ElementBuilder
		{
			get
			{
				if(_ElementBuilder == null)
				{
					_ElementBuilder = CodeRush.Language.GetActiveElementBuilder();
				}
				return _ElementBuilder;
			}
		}

		#endregion

	}
}
