/*
 * Turns an IElement description of a namespace, type, member or type reference into the matching
 * concrete LanguageElement node. Build calls BuildElement, which asks the namespace, type, member
 * and type-reference builders in that order and keeps the first non-null result. Each builder
 * creates the node by name, then copies base types, access flags, type reference and parameters
 * through the shared Set helpers. When buildNodes is true, the source's direct member children are
 * converted too and appended, but the members' own children are not walked. The class holds no
 * state, so its methods can be called in any order.
 */
using System;

namespace DevExpress.CodeRush.StructuralParser
{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public sealed class ElementConverter
    {
		#region Constants
		/// <summary>
		/// Placeholder type name passed to the Method, Property and Param constructors.
		/// SetTypeReference then sets the real type reference when the source has one.
		/// </summary>
		private const string STR_Void = "Void";
		/// <summary>
		/// Parameter name that ExcludeValueParameter removes from property parameter lists. The
		/// comparison is ordinal and case-sensitive.
		/// </summary>
		private const string STR_Value = "value";
		#endregion

		/// <summary>
		/// Private so no instance can be made, since every member is static.
		/// </summary>
		private ElementConverter() { }

		#region Build helper methods
		/// <summary>
		/// Copies the primary ancestor, then each secondary ancestor in source order, into the
		/// declaration as built type references. A null argument makes this a silent no-op, and a
		/// null SecondaryAncestors list leaves only the primary set.
		/// </summary>
		private static void SetBaseTypes(TypeDeclaration type, ITypeElement element)
		{
			if (type == null || element == null)
				return;

			if (element.PrimaryAncestor != null)
				type.PrimaryAncestorType = BuildTypeReference(element.PrimaryAncestor);
			if (element.SecondaryAncestors == null)
				return;
			// Count is read once into i and j walks the indexes, so an empty list adds nothing.
			for (int i = element.SecondaryAncestors.Count, j = 0; j < i; j++)
			{
				ITypeReferenceExpression ancestor = element.SecondaryAncestors[j];
				type.AddSecondaryAncestorType(BuildTypeReference(ancestor));
			}
		}

		/// <summary>
		/// Copies visibility and the abstract, new, override, sealed, static and virtual flags from
		/// the source member onto a declaration node. It serves types, methods, properties, events,
		/// fields and enum elements.
		/// </summary>
		private static void SetAccessModifiers(AccessSpecifiedElement access, IMemberElement member)
		{
			if (access == null || member == null)
				return;

			access.SetAccessSpecifiers(new AccessSpecifiers());

			access.SetVisibility(member.Visibility);
			access.IsAbstract = member.IsAbstract;
			access.IsNew = member.IsNew;
			access.IsOverride = member.IsOverride;
			access.IsSealed = member.IsSealed;
			access.IsStatic = member.IsStatic;
			access.IsVirtual = member.IsVirtual;
		}

		/// <summary>
		/// Does the same copying for Get and Set accessor nodes. Their visibility and flags come
		/// from the property's getter or setter element, not from the property itself.
		/// </summary>
		private static void SetAccessModifiers(Accessor access, IMemberElement member)
		{
			if (access == null || member == null)
				return;

			access.Visibility = member.Visibility;
			access.IsAbstract = member.IsAbstract;
			access.IsNew = member.IsNew;
			access.IsOverride = member.IsOverride;
			access.IsSealed = member.IsSealed;
			access.IsStatic = member.IsStatic;
			access.IsVirtual = member.IsVirtual;
		}

		/// <summary>
		/// Builds the member's type reference and stores it both as MemberTypeReference and as a
		/// detail node. A null type or member leaves the member untouched, so it keeps whatever
		/// type its constructor set up.
		/// </summary>
		private static void SetTypeReference(Member member, ITypeReferenceExpression type)
		{
			if (type == null || member == null)
				return;

			TypeReferenceExpression typeRef = BuildTypeReference(type);

			if (type == null)
				return;

			member.MemberTypeReference = typeRef;
			member.AddDetailNode(typeRef);
		}

		/// <summary>
		/// Null parameters leave the member's list as it was, while an empty collection is still
		/// passed on.
		/// </summary>
		private static void SetParameters(MemberWithParameters member, LanguageElementCollection parameters)
		{
			if (member == null || parameters == null)
				return;

			member.SetParameters(parameters);
		}

		/// <summary>
		/// Converts each parameter element with BuildParameter and keeps every result in order.
		/// Null input gives an empty collection, never null. BuildMethod uses this, whereas
		/// BuildProperty uses BuildParameters.
		/// </summary>
		private static LanguageElementCollection GetParameters(IParameterElementCollection parameters)
		{
			LanguageElementCollection parms = new LanguageElementCollection();
			if (parameters == null)
				return parms;

			for (int i = 0; i < parameters.Count; i++)
				parms.Add(BuildParameter(parameters[i]));

			return parms;
		}

		/// <summary>
		/// Maps a built-in type name to the language service's simple form only when a language
		/// service is registered and recognizes the name. Any other name comes back unchanged, and
		/// null or empty input gives an empty string.
		/// </summary>
		private static string GetSimpleTypeName(string typeName)
		{
			if (typeName == null || typeName == string.Empty)
				return string.Empty;

			if (!ParserServices.HasLanguageService)
				return typeName;

			ILanguageService languageService = ParserServices.LanguageService;

			if (languageService.IsBuiltInType(typeName))
				return languageService.GetSimpleTypeName(typeName);

			return typeName;
		}

		/// <summary>
		/// Returns a new collection of the Param entries whose Name is not value, in their original
		/// order. Entries that are not Param are dropped too, and the input must not be null.
		/// Example: parameters index and value become a list holding only index.
		/// </summary>
		private static LanguageElementCollection ExcludeValueParameter(LanguageElementCollection parameters)
		{
			LanguageElementCollection parms = new LanguageElementCollection();
			for (int i = 0; i < parameters.Count; i++)
			{
				Param parameter = parameters[i] as Param;
				if (parameter != null && parameter.Name != STR_Value)
					parms.Add(parameter);
			}
			return parms;
		}
		#endregion

        /// <summary>
        /// Each builder returns null for element kinds it does not handle, so an element falls
        /// through the chain until one builder accepts it. An element that matches none gives null.
        /// </summary>
        private static LanguageElement BuildElement(IElement element)
        {
            if (element == null)
                return null;

            LanguageElement langElem = BuildNamespace(element);
            if (langElem != null)
                return langElem;

            langElem = BuildType(element);
            if (langElem != null)
                return langElem;

            langElem = BuildMember(element);
            if (langElem != null)
                return langElem;

            ITypeReferenceExpression typeRef = element as ITypeReferenceExpression;
            if (typeRef != null)
                return BuildTypeReference(typeRef);

            return null;
        }

        /// <summary>
        /// Creates only a Namespace carrying the name, and Build adds any children afterwards.
        /// </summary>
        private static LanguageElement BuildNamespace(IElement element)
        {
            if (element == null || element.ElementType != LanguageElementType.Namespace)
                return null;

            Namespace namesp = new Namespace(element.Name);
            return namesp;
        }

        /// <summary>
        /// Dispatches on ElementType and casts to the matching interface. Any kind other than
        /// class, module, interface, enumeration or struct returns null. The cast relies on
        /// ElementType agreeing with the runtime interface and throws InvalidCastException
        /// otherwise.
        /// </summary>
        internal static LanguageElement BuildType(IElement element)
        {
            if (element == null)
                return null;
            switch (element.ElementType)
            {
                case LanguageElementType.Class:
                    return BuildClass((IClassElement)element);
                case LanguageElementType.Module:
                    return BuildModule((IModuleElement)element);
                case LanguageElementType.Interface:
                    return BuildInterface((IInterfaceElement)element);
                case LanguageElementType.Enumeration:
                    return BuildEnumeration((IEnumerationElement)element);
                case LanguageElementType.Struct:
                    return BuildStruct((IStructElement)element);
                default:
                    return null;
            }
        }

        private static LanguageElement BuildClass(IClassElement element)
        {
            if (element == null)
                return null;

            Class typedElement = new Class(element.Name);
			SetBaseTypes(typedElement, element);
			SetAccessModifiers(typedElement, element);
            return typedElement;
        }

        /// <summary>
        /// Unlike the other type builders, a module gets only access modifiers and no base types.
        /// </summary>
        private static LanguageElement BuildModule(IModuleElement element)
        {
            if (element == null)
                return null;

            Module typedElement = new Module(element.Name);
			SetAccessModifiers(typedElement, element);
            return typedElement;
        }

        private static LanguageElement BuildInterface(IInterfaceElement element)
        {
            if (element == null)
                return null;

            Interface typedElement = new Interface(element.Name);
			SetBaseTypes(typedElement, element);
			SetAccessModifiers(typedElement, element);
            return typedElement;
        }

        private static LanguageElement BuildEnumeration(IEnumerationElement element)
        {
            if (element == null)
                return null;

            Enumeration typedElement = new Enumeration(element.Name);
			SetBaseTypes(typedElement, element);
			SetAccessModifiers(typedElement, element);
            return typedElement;
        }

        private static LanguageElement BuildStruct(IStructElement element)
        {
            if (element == null)
                return null;

            Struct typedElement = new Struct(element.Name);
			SetBaseTypes(typedElement, element);
			SetAccessModifiers(typedElement, element);
            return typedElement;
        }

        /// <summary>
        /// Uses the same dispatch for members. Constants, initialized variables and plain variables
        /// all arrive as IFieldElement and are told apart only by ElementType.
        /// </summary>
        private static LanguageElement BuildMember(IElement element)
        {
            if (element == null)
                return null;

            switch (element.ElementType)
            {
                case LanguageElementType.Method:
                    return BuildMethod((IMethodElement)element);
                case LanguageElementType.Property:
                    return BuildProperty((IPropertyElement)element);
                case LanguageElementType.Event:
                    return BuildEvent((IEventElement)element);
                case LanguageElementType.Constant:
                    return BuildConst((IFieldElement)element);
                case LanguageElementType.InitializedVariable:
                    return BuildInitializedVariable((IFieldElement)element);
                case LanguageElementType.Variable:
                    return BuildVariable((IFieldElement)element);
                case LanguageElementType.EnumElement:
                    return BuildEnumElement((IEnumElement)element);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Converts the element's direct children that implement IMemberElement and that
        /// BuildMember recognizes, skipping nulls and everything else. Children of type kinds get
        /// null from BuildMember and are left out. The element must be non-null.
        /// </summary>
        private static LanguageElementCollection BuildMembers(IElement element)
        {
            IElementCollection elements = element.Children;
            int elemCount = elements.Count;
            LanguageElementCollection members = new LanguageElementCollection();
            for (int i = 0; i < elemCount; i++)
            {
                IElement elem = elements[i];
                if (elem == null)
                    continue;
                if (!(elem is IMemberElement))
                    continue;

                LanguageElement member = BuildMember(elem);
                if (member != null)
                    members.Add(member);
            }
            return members;
        }

        /// <summary>
        /// Chooses the kind in priority order: constructor, then destructor, then Function when the
        /// element has a return type, otherwise Procedure. Example: a plain method with Type int
        /// becomes a Function whose MemberTypeReference is int. With Type null it stays a Procedure
        /// typed only by the placeholder.
        /// </summary>
        internal static LanguageElement BuildMethod(IMethodElement element)
        {
            if (element == null)
                return null;
            string memberType = STR_Void;
			Method method = new Method(memberType, element.Name);
			method.MethodType = MethodTypeEnum.Procedure;

            if (element.IsConstructor)
                method.MethodType = MethodTypeEnum.Constructor;
            else if (element.IsDestructor)
                method.MethodType = MethodTypeEnum.Destructor;
            else if (element.Type != null)
                method.MethodType = MethodTypeEnum.Function;

            SetTypeReference(method, element.Type);
			SetAccessModifiers(method, element);
			SetParameters(method, GetParameters(element.Parameters));

            return method;
        }

        private static LanguageElement BuildProperty(IPropertyElement element)
        {
            if (element == null)
                return null;
            string memberType = STR_Void;
            Property property = new Property(memberType, element.Name);
            SetTypeReference(property, element.Type);
			SetAccessModifiers(property, element);

            // Each accessor present becomes its own Get or Set child node, carrying that
            // accessor's modifiers rather than the property's.
            if (element.GetMethod != null)
            {
                Get get = new Get();
                SetAccessModifiers(get, element.GetMethod);
                property.AddNode(get);
            }

            if (element.SetMethod != null)
            {
                Set set = new Set();
                SetAccessModifiers(set, element.SetMethod);
                property.AddNode(set);
            }

			// Parameters are built with BuildParameters, which skips null entries, and any
			// parameter named value is removed before they are set. Example: parameters i and
			// value end up as just i.
			if (element.Parameters != null)
			{
				LanguageElementCollection parameters = BuildParameters(element.Parameters);
				SetParameters(property, ExcludeValueParameter(parameters));
			}

            return property;
        }

        private static LanguageElement BuildEvent(IEventElement element)
        {
            if (element == null)
                return null;

            Event evt = new Event(element.Name);
			SetTypeReference(evt, element.Type);
			SetAccessModifiers(evt, element);
            return evt;
        }

        private static LanguageElement BuildConst(IFieldElement element)
        {
            if (element == null)
                return null;

            Const mconst = new Const(element.Name);
			SetTypeReference(mconst, element.Type);
			SetAccessModifiers(mconst, element);
            return mconst;
        }

        private static LanguageElement BuildInitializedVariable(IFieldElement element)
        {
            if (element == null)
                return null;

            InitializedVariable variable = new InitializedVariable(string.Empty, element.Name);
			SetTypeReference(variable, element.Type);
			SetAccessModifiers(variable, element);
            return variable;
        }

        private static LanguageElement BuildVariable(IFieldElement element)
        {
            if (element == null)
                return null;

            Variable variable = new Variable(element.Name);
			SetTypeReference(variable, element.Type);
			SetAccessModifiers(variable, element);
            return variable;
        }

        private static LanguageElement BuildEnumElement(IEnumElement element)
        {
            if (element == null)
                return null;

            // Enum elements get access modifiers but no type reference.
            EnumElement enumElement = new EnumElement(element.Name);
			SetAccessModifiers(enumElement, element);
            return enumElement;
        }

        /// <summary>
        /// Copies the name, type, direction and optional flag. Visibility is always Public whatever
        /// the source says, and null input gives null.
        /// </summary>
        private static Param BuildParameter(IParameterElement element)
        {
            if (element == null)
                return null;

            string memberType = STR_Void;
            Param parameter = new Param(memberType, element.Name);
			SetTypeReference(parameter, element.Type);
			parameter.Direction = element.Direction;
			parameter.IsOptional = element.IsOptional;
            parameter.SetVisibility(MemberVisibility.Public);

            return parameter;
        }

        /// <summary>
        /// Unlike GetParameters, null input returns null here, and null results from BuildParameter
        /// are left out.
        /// </summary>
        private static LanguageElementCollection BuildParameters(IParameterElementCollection parameters)
        {
            if (parameters == null)
                return null;

            LanguageElementCollection typedParameters = new LanguageElementCollection();

            int count = parameters.Count;
            for (int i = 0; i < count; i++)
            {
                Param param = BuildParameter(parameters[i]);
                if (param != null)
                    typedParameters.Add(param);
            }

            return typedParameters;
        }

        /// <summary>
        /// Builds the base type first, recursively, then wraps it. An array type becomes an array
        /// of the base with the source Rank, a pointer type becomes a pointer to the base, and any
        /// other type with a base becomes a named reference whose base is set after creation. With
        /// no base type the result is a plain named reference. Example: an array of rank 1 whose
        /// BaseType is int yields an array reference of rank 1 around a reference named int.
        /// </summary>
        internal static TypeReferenceExpression BuildTypeReference(ITypeReferenceExpression type)
        {
            if (type == null)
                return null;

            TypeReferenceExpression baseType = BuildTypeReference(type.BaseType);
            TypeReferenceExpression typeRef = null;
            
            if(baseType != null) 
            {
                if (type.IsArrayType)
                    typeRef = new TypeReferenceExpression(baseType, type.Rank);
                else if (type.IsPointerType)
                    typeRef = new TypeReferenceExpression(baseType, TypeReferenceType.Pointer);
                else
                {
                    typeRef = new TypeReferenceExpression(type.Name);
                    typeRef.SetBaseTypeAfterCreation(baseType);
                }
            }
            else
                typeRef = new TypeReferenceExpression(type.Name);

            // Type arguments are built only when IsGeneric is set. A reference named List with one
            // argument int gets a TypeArguments collection holding one built reference for int.
            if (!type.IsGeneric)
                return typeRef;

            // generic type reference
            if (typeRef != null)
                typeRef.TypeArguments = BuildTypeReferences(type.TypeArguments);

            return typeRef;
        }

        /// <summary>
        /// Always returns a collection, empty for null or empty input. Each entry goes through
        /// BuildTypeReference in order, so a null entry is added as null.
        /// </summary>
        private static TypeReferenceExpressionCollection BuildTypeReferences(ITypeReferenceExpressionCollection typeRefs)
        {
            if (typeRefs == null || typeRefs.Count == 0)
                return new TypeReferenceExpressionCollection();

            TypeReferenceExpressionCollection typeParameters = new TypeReferenceExpressionCollection();
            int count = typeRefs.Count;
            for (int i = 0; i < count; i++)
            {
                typeParameters.Add(BuildTypeReference(typeRefs[i]));
            }
            return typeParameters;
        }

        /// <summary>
        /// Builds the node together with its direct members.
        /// </summary>
        public static LanguageElement Build(IElement element)
        { 
            return Build(element, true/* buildNodes*/);
        }

        /// <summary>
        /// With buildNodes false, the converted node is returned alone and may be null. Otherwise a
        /// null node stops here, and the converted member children are appended with AddNodes.
        /// </summary>
        public static LanguageElement Build(IElement element, bool buildNodes)
        {
            LanguageElement elem = BuildElement(element);
            if (!buildNodes)
                return elem;
            if (elem == null)
                return null;

            LanguageElementCollection members = BuildMembers(element);
            if (members != null)
                elem.AddNodes(members);
            return elem;
        }
    }
}
