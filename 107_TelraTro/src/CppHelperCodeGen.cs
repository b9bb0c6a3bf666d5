/*
 * Static helpers that turn parsed C++ and C++/CLI declarations back into source text through the
 * CodeWriter of a CodeGen. A declared type is written in two halves. GetSourceType strips pointer,
 * reference and array layers and writes the innermost named type.
 * GenerateWithoutSourceTypeReference rebuilds the stripped layers around the declared name as a
 * declarator. That rebuild groups layers into VariableTypePriority entries
 * (GetInfoForTypeGeneration, SetArrayParameters, SetSimpleTypeParameters), then renders each group
 * with GetSimpleType and GetArrayType. The other methods write modifiers, visibility, template
 * parameters, qualified names, parameter lists and bodies, handing child nodes back to
 * CodeGen.GenerateElement.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;

namespace TelraTro
{
    public sealed partial class CppHelperCodeGen
    {
        /// <summary>
        /// Keyword text that GetVisibility returns for each visibility; ProtectedInternal maps to
        /// the two-word form.
        /// </summary>
        private const string STR_Public = "public";
        private const string STR_Private = "private";
        private const string STR_Protected = "protected";
        private const string STR_Internal = "internal";
        private const string STR_ProtectedInternal = "protected internal";

        public CppHelperCodeGen()
        { }

        /// <summary>
        /// True only for a non-null parent whose element type is an interface, a namespace or a
        /// block; any other element type, or null, gives false.
        /// </summary>
        public static bool IsInterfaceParent(LanguageElement parent)
        {
            return parent != null
                && (parent.ElementType == LanguageElementType.Interface != false
                || parent.ElementType == LanguageElementType.Namespace != false
                || parent.ElementType == LanguageElementType.Block != false);
        }

        /// <summary>
        /// Stops at the first non-null parameter that has one or more constraints; a null
        /// collection, an empty one, or one whose parameters all lack constraints gives false.
        /// </summary>
        private static bool HasTypeParameterConstraints(TypeParameterCollection typeParams)
        {
            if (typeParams == null)
                return false;
            int nCount = typeParams.Count;
            for (int i = 0; i < nCount; ++i)
            {
                TypeParameter typeParameter = typeParams[i];
                // Overload resolution sends this call to the single-parameter TypeParameter
                // overload, which checks that parameter's own Constraints list.
                if (typeParameter != null && HasTypeParameterConstraints(typeParameter))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Any value outside the five listed ones maps to an empty string, which GenerateVisibility
        /// treats as "write nothing".
        /// </summary>
        public static string GetVisibility(MemberVisibility visibility)
        {
            switch (visibility)
            {
                case MemberVisibility.Public:
                    return STR_Public;
                case MemberVisibility.Private:
                    return STR_Private;
                case MemberVisibility.Protected:
                    return STR_Protected;
                case MemberVisibility.Internal:
                    return STR_Internal;
                case MemberVisibility.ProtectedInternal:
                    return STR_ProtectedInternal;
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// Writes the keyword followed by one space, e.g. "protected ", or nothing at all for an
        /// unlisted visibility.
        /// </summary>
        public static void GenerateMemberVisibility(CodeWriter code, MemberVisibility visibility)
        {
            GenerateVisibility(code, visibility, " ");
        }

        private static void GenerateVisibility(CodeWriter code, MemberVisibility visibility, string delimiter)
        {
            string strVisibility = GetVisibility(visibility);
            // An empty keyword returns early, so the delimiter is written only when a keyword was
            // written, and no stray space appears.
            if (strVisibility == null || strVisibility.Length == 0)
                return;
            code.Write("{0}", strVisibility);
            if (delimiter != null)
                code.Write(delimiter);
        }

        /// <summary>
        /// Writes one trailing-space keyword per set flag in a fixed order, so abstract and static
        /// together give "abstract static ". A null specifier set writes nothing.
        /// </summary>
        public static void GenerateAccessSpecifiers(CodeWriter code, AccessSpecifiers access)
        {
            if (access == null)
                return;
            if (access.IsAbstract)
                code.Write("abstract ");
            if (access.IsDefault)
                code.Write("");
            if (access.IsExtern)
                code.Write("extern ");
            if (access.IsNew)
                code.Write("new ");
            if (access.IsOverloads)
                code.Write(string.Empty);
            if (access.IsOverride)
                code.Write("override ");
            if (access.IsSealed)
                code.Write("sealed ");
            if (access.IsStatic)
                code.Write("static ");
            if (access.IsUnsafe)
                code.Write("unsafe ");
            if (access.IsVirtual)
                code.Write("virtual ");
            if (access.IsWithEvents)
                code.Write(string.Empty);
            if (access.IsWriteOnly)
                code.Write(string.Empty);
            if (access.IsRegister)
                code.Write("register ");
            if (access.IsAuto)
                code.Write("auto ");
            if (access.IsMutable)
                code.Write("mutable ");
            if (access.IsTypeDef)
                code.Write("typedef ");
            if (access.IsExplicit)
                code.Write("explicit ");
            if (access.IsFriend)
                code.Write("friend ");
        }

        /// <summary>
        /// Each word carries a leading space, so it goes after text that has already been written,
        /// e.g. a type followed by " const volatile".
        /// </summary>
        public static void GenerateConstVolatileAccessSpecifiers(CodeWriter code, AccessSpecifiers access)
        {
            if (access == null)
                return;
            if (access.IsConst)
                code.Write(" const");
            if (access.IsVolatile)
                code.Write(" volatile");
        }

        /// <summary>
        /// Writes the leading C++ storage and function keywords, each followed by a space. An
        /// override is written as "virtual " in this position, and a member that is both virtual
        /// and override still gets a single "virtual ".
        /// </summary>
        public static void WritePrefixFlags(CodeWriter code, AccessSpecifiers access)
        {
            if (access == null)
                return;
            if (access.IsAuto)
                code.Write("auto ");
            if (access.IsRegister)
                code.Write("register ");
            if (access.IsStatic)
                code.Write("static ");
            if (access.IsMutable)
                code.Write("mutable ");
            if (access.IsInline)
                code.Write("inline ");
            if (access.IsVirtual || access.IsOverride)
                code.Write("virtual ");
            if (access.IsExplicit)
                code.Write("explicit ");
            if (access.IsFriend)
                code.Write("friend ");
            if (access.IsTypeDef)
                code.Write("typedef ");
        }

        /// <summary>
        /// Writes the trailing modifiers that follow a function declarator, each with a leading
        /// space. A pure virtual member gets " = 0" and not " abstract"; an abstract, non-pure one
        /// gets " abstract". For example, pure virtual plus override gives " = 0 override". The
        /// access argument must be non-null.
        /// </summary>
        public static void WriteFunctionModifier(CodeWriter code, AccessSpecifiers access)
        {
            if (access.IsAbstract && !access.IsPureVirtual)
                code.Write(" abstract");
            if (access.IsPureVirtual)
                code.Write(" = 0");
            if (access.IsSealed)
                code.Write(" sealed");
            if (access.IsOverride)
                code.Write(" override");
            if (access.IsNew)
                code.Write(" new");
        }

        /// <summary>
        /// A null modifier or one without constrained type parameters gives false; otherwise the
        /// collection overload decides.
        /// </summary>
        public static bool HasTypeParameterConstraints(GenericModifier modifier)
        {
            if (modifier == null)
                return false;
            return HasTypeParameterConstraints(modifier.TypeParameters);
        }

        public static bool HasTypeParameterConstraints(TypeParameter param)
        {
            if (param == null)
                return false;
            // Requires a non-null Constraints list with at least one entry.
            return param.Constraints != null && param.Constraints.Count > 0;
        }

        /// <summary>
        /// An array layer counts only while it still has a base type, so the loops that call this
        /// stop at the innermost element type. The argument must be non-null.
        /// </summary>
        public static bool IsArrayType(TypeReferenceExpression lType)
        {
            return lType.IsArrayType && lType.BaseType != null;
        }

        /// <summary>
        /// A pointer or reference layer that has a base type; like IsArrayType, this is false on
        /// the innermost named type, which ends the loops in SetSimpleTypeParameters.
        /// </summary>
        public static bool IsSimpleType(TypeReferenceExpression lType)
        {
            return (lType.IsPointerType || lType.IsReferenceType) && lType.BaseType != null;
        }

        /// <summary>
        /// Wraps the gathered pointer text with a gc keyword and a trailing space, e.g. "*" with GC
        /// becomes "__gc* ". For None or any unlisted kind the string is left as it is.
        /// </summary>
        public static void AddGcType(ref string sourceString, TypeReferenceExpression typeReference)
        {
            switch (typeReference.GCType)
            {
                case GCReferenceType.GC:
                    sourceString = "__gc" + sourceString + " ";
                    break;
                case GCReferenceType.NoGC:
                    sourceString = "__nogc" + sourceString + " ";
                    break;
                case GCReferenceType.Box:
                    sourceString = "__box" + sourceString + " ";
                    break;
                case GCReferenceType.Pin:
                    sourceString = "__pin" + sourceString + " ";
                    break;
            }
        }

        /// <summary>
        /// Consumes consecutive pointer and reference layers from the outermost inward. For each
        /// layer it adds one string to lAfterType.TypeValue and advances type to the base, so on
        /// return type refers to the first non-pointer, non-reference layer. It returns true when
        /// at least one layer was consumed.
        /// </summary>
        public static bool SetSimpleTypeParameters(ref TypeReferenceExpression type, ref VariableTypePriority lAfterType)
        {
            string temperString = String.Empty;
            bool addReferences = false;

            if (IsSimpleType(type))
                addReferences = true;

            while (IsSimpleType(type))
            {
                // Assigning rather than appending is safe here because temperString is emptied at
                // the end of each pass, so each layer's text starts fresh.
                if (type.IsConst)
                    temperString = "const";
                if (type.IsVolatile)
                {
                    if (type.IsConst)
                        temperString += " ";
                    temperString += "volatile";
                }
                // Managed layers use the C++/CLI symbols: a handle becomes '^' and a tracking
                // reference '%'; native ones become '*' and '&'. A const native pointer layer
                // therefore yields "const*", and a const volatile one yields "const volatile*".
                if (type.IsPointerType)
                {
                    if (type.IsManaged)
                        temperString += '^';
                    else
                        temperString += '*';
                }
                if (type.IsReferenceType)
                {
                    if (type.IsManaged)
                        temperString += '%';
                    else
                        temperString += '&';
                }
                AddGcType(ref temperString, type);
                // Strings are stored outermost first; GetSimpleType later reads them in reverse to
                // put them in source order.
                lAfterType.TypeValue.Add(temperString);
                type = type.BaseType;
                temperString = string.Empty;
            }
            if (type.IsConst || type.IsVolatile)
            {
                if (!type.IsPointerType && !type.IsReferenceType)
                    temperString += " ";
            }
            return addReferences;
        }


        /// <summary>
        /// Consumes the array layers at the current position. Native arrays (GCType None) are
        /// consumed one after another, each adding the text of its first bound, or an empty string,
        /// to TypeArray. A managed array consumes one layer and stops. GcType and GcRank record the
        /// first array met, and GcRank defaults to 1.
        /// </summary>
        public static bool SetArrayParameters(CodeGen codeGen, ref TypeReferenceExpression lType, ref VariableTypePriority lAfterType)
        {
            bool addArrays = false;
            // Set before the array check so a group that holds only pointers still renders as a
            // plain native array in GetArrayType, which appends nothing when TypeArray is empty.
            lAfterType.GcRank = 1;
            if (IsArrayType(lType))
            {
                addArrays = true;
                lAfterType.GcType = lType.GCType;
                lAfterType.GcRank = lType.Rank;
            }
            while (IsArrayType(lType))
            {
                if (lType.GCType == GCReferenceType.None)
                {
                    ExpressionCollection arrayBounds = lType.ArrayBounds;
                    string temperBound = String.Empty;
                    if (arrayBounds != null && arrayBounds.Count > 0)
                    {
                        // Only the first bound expression of a layer is written; a layer with no
                        // bounds contributes "" and later renders as "[]".
                        Expression boundExpression = arrayBounds[0];
                        if (boundExpression != null)
                            temperBound = codeGen.GenerateCode(boundExpression);
                    }
                    lAfterType.TypeArray.Add(temperBound);
                    lType = lType.BaseType;
                }
                else
                {
                    // The managed array's element type is reached here, and the loop ends so that
                    // any pointer layers below it are handled by SetSimpleTypeParameters in the
                    // same group.
                    lType = lType.BaseType;
                    break;
                }
            }
            return addArrays;
        }

        /// <summary>
        /// Appends the strings from last to first, e.g. list ["*", "const*"] with start "(" gives
        /// "(const**". It returns the start string unchanged when the list is empty.
        /// </summary>
        public static string GetSimpleType(ArrayList list, string temperString)
        {
            for (int i = list.Count - 1; i >= 0; --i)
                temperString += (string)list[i];
            return temperString;
        }

        /// <summary>
        /// Native single-rank arrays render each stored bound in reverse, e.g. ["2", "3"] gives
        /// "[3][2]". A managed array, or any rank above 1, ignores the list and writes only the
        /// rank as commas, e.g. GC rank 3 gives " __gc[,,]".
        /// </summary>
        public static string GetArrayType(GCReferenceType gcType, int gcRang, ArrayList list, string temperString)
        {
            int i;
            if (gcRang <= 1 && gcType == GCReferenceType.None)
            {
                for (i = list.Count - 1; i >= 0; --i)
                {
                    temperString += "[";
                    temperString += (string)list[i];
                    temperString += "]";
                }
            }
            else
            {
                if (gcType == GCReferenceType.GC)
                    temperString += " __gc";
                temperString += "[";
                for (i = 0; i < gcRang - 1; ++i)
                    temperString += ",";
                temperString += "]";
            }
            return temperString;
        }

        /// <summary>
        /// Writes only the leading type of a member. A function pointer member uses its return
        /// type, so a member declared as a pointer to a function returning int starts with "int". A
        /// member with no type reference falls back to its textual MemberType, with const/volatile
        /// written first.
        /// </summary>
        public static void GetSourceType(CodeGen codeGen, Member member)
        {
            if (codeGen == null)
                return;
            CodeWriter code = codeGen.Code;
            if (code == null)
                return;
            if (member == null)
                return;
            TypeReferenceExpression t = member.MemberTypeReference;
            if (t is FunctionPointerTypeReference)
                t = (t as FunctionPointerTypeReference).ReturnType;
            if (t != null)
            {
                GetSourceType(codeGen, t);
            }
            else if (member.MemberType != null && member.MemberType != String.Empty)
            {
                WriteCvFlags(member, code);
                code.Write(member.MemberType);
            }
        }

        /// <summary>
        /// The combined const volatile flag is checked first, so at most one of the three phrases
        /// is written.
        /// </summary>
        private static void WriteCvFlags(Member member, CodeWriter code)
        {
            if (member == null)
                return;
            if (member.IsConstVolatile)
                code.Write("const volatile ");
            else if (member.IsConst)
                code.Write("const ");
            else if (member.IsVolatile)
                code.Write("volatile ");
        }

        /// <summary>
        /// Writes nothing for a null accessor or one whose AcessorType is null.
        /// </summary>
        public static void GetSourceType(CodeGen codeGen, PropertyAccessor accessor)
        {
            if (accessor == null)
                return;
            TypeReferenceExpression type = accessor.AcessorType;

            if (type != null)
            {
                GetSourceType(codeGen, type);
            }
        }

        /// <summary>
        /// A managed handle written through its qualifier (PreferQualifier, with no base type) as
        /// the parser gives a handle: a managed pointer to the qualifier's type (T^).
        /// </summary>
        static TypeReferenceExpression GetHandleOfQualifier(TypeReferenceExpression typeReference)
        {
            // Any reference of another kind, or one that has a base type or a qualifier that is
            // not a type reference, is returned unchanged. The handle built here wraps a clone of
            // the qualifier.
            if (typeReference.TypeReferenceType != TypeReferenceType.PreferQualifier || typeReference.BaseType != null || !(typeReference.Qualifier is TypeReferenceExpression))
                return typeReference;
            TypeReferenceExpression handle = new TypeReferenceExpression((TypeReferenceExpression)typeReference.Qualifier.Clone(), TypeReferenceType.Pointer);
            handle.IsManaged = true;
            return handle;
        }

        /// <summary>
        /// True for any array, pointer or reference layer that still has a base type, i.e. a layer
        /// that belongs to the declarator and not to the named type.
        /// </summary>
        public static bool IsComplexType(TypeReferenceExpression typeReference)
        {
            return (typeReference.IsArrayType || typeReference.IsPointerType || typeReference.IsReferenceType) && (typeReference.BaseType != null);
        }

        /// <summary>
        /// Strips every declarator layer, so a handle, pointer or array of a type all write the
        /// same leading text. The rest is written separately by GenerateWithoutSourceTypeReference.
        /// A handle given through its qualifier is normalized first so its qualifier type, not the
        /// qualifier form, is what gets written.
        /// </summary>
        public static void GetSourceType(CodeGen codeGen, TypeReferenceExpression typeReference)
        {
            if (typeReference == null)
            {
                return;
            }
            typeReference = GetHandleOfQualifier(typeReference);
            while (IsComplexType(typeReference))
            {
                typeReference = typeReference.BaseType;
            }
            GenerateFullElaboratedType(codeGen, typeReference);
        }

        /// <summary>
        /// Writes the named type in the order qualifier, separator, gc keyword, name, template
        /// arguments. A reference A::B therefore comes out as "A::B", and a GC-marked type as "__gc
        /// B". The typeReference argument must be non-null.
        /// </summary>
        public static void GenerateBaseType(CodeGen codeGen, TypeReferenceExpression typeReference)
        {
            if (codeGen == null)
                return;
            CodeWriter code = codeGen.Code;
            if (code == null)
                return;
            if (typeReference.Qualifier != null)
            {
                codeGen.GenerateElement(typeReference.Qualifier);
                // The separator is chosen from the type being written, not from its qualifier, so
                // a function pointer type reference writes "->" after its qualifier.
                string str = CppHelperCodeGen.GetTypeReferencePrefix(typeReference);
                if (str != string.Empty)
                    code.Write(str);
            }

            WriteGcType(codeGen.Code, typeReference);
            code.Write(typeReference.Name);
            GenerateTemplatePostfix(codeGen, typeReference);
        }

        /// <summary>
        /// Writes the keyword before the type name with a trailing space; None or any unlisted kind
        /// writes nothing.
        /// </summary>
        private static void WriteGcType(CodeWriter code, TypeReferenceExpression typeReference)
        {
            if (typeReference == null)
                return;
            switch (typeReference.GCType)
            {
                case GCReferenceType.GC:
                    code.Write("__gc ");
                    break;
                case GCReferenceType.NoGC:
                    code.Write("__nogc ");
                    break;
                case GCReferenceType.Box:
                    code.Write("__box ");
                    break;
                case GCReferenceType.Pin:
                    code.Write("__pin ");
                    break;
            }
        }

        /// <summary>
        /// Gives e.g. "struct " for an elaborated struct reference. A non-elaborated reference, or
        /// an elaborated kind outside the five handled ones, gives an empty string.
        /// </summary>
        public static string GetElaboratedPrefix(TypeReferenceExpression type)
        {
            if (!(type is ElaboratedTypeReference))
                return string.Empty;
            string Result = GenerateElaboratedTypeReferenceKind((ElaboratedTypeReference)type);
            if (Result == string.Empty)
                return Result;
            return Result + " ";
        }

        /// <summary>
        /// For an elaborated reference such as "struct S", writes the keyword and then writes the
        /// named type taken from the first detail node. A plain reference is written as it stands.
        /// </summary>
        public static void GenerateFullElaboratedType(CodeGen codeGen, TypeReferenceExpression typeReference)
        {
            if (codeGen == null)
                return;
            CodeWriter code = codeGen.Code;
            if (code == null)
                return;
            string prefix = GetElaboratedPrefix(typeReference);
            TypeReferenceExpression elaboratedTypeReference = new TypeReferenceExpression();
            if (prefix == string.Empty)
            {
                elaboratedTypeReference = typeReference;
            }
            else
            {
                code.Write(prefix);
                if (typeReference.DetailNodes != null && typeReference.DetailNodeCount > 0)
                {
                    elaboratedTypeReference = (TypeReferenceExpression)typeReference.DetailNodes[0];
                }
            }
            GenerateBaseType(codeGen, elaboratedTypeReference);
        }

        /// <summary>
        /// Writes "&lt;", each type argument through CodeGen separated by ", ", and then "&gt;",
        /// e.g. "&lt;int, T&gt;". A type with no arguments writes nothing.
        /// </summary>
        public static string GenerateTemplatePostfix(CodeGen codeGen, TypeReferenceExpression type)
        {
            if (codeGen == null)
                return string.Empty;
            CodeWriter code = codeGen.Code;
            if (code == null)
                return string.Empty;

            if (type.TypeArguments == null || type.TypeArguments.Count == 0)
                return string.Empty;
            bool is_first_template_argument = true;
            string finalStr = string.Empty;
            code.Write("<");

            TypeReferenceExpression currentType = new TypeReferenceExpression();
            for (int j = 0; j < type.TypeArguments.Count; j++)
            {
                if (is_first_template_argument == true)
                {
                    is_first_template_argument = false;
                }
                else
                {
                    code.Write(", ");
                }
                currentType = type.TypeArguments[j];
                codeGen.GenerateElement(currentType);
            }
            code.Write(">");

            return finalStr;
        }

        /// <summary>
        /// Splits a declarator into VariableTypePriority groups, outermost first. Each group holds
        /// a run of array layers followed by a run of pointer or reference layers. For example, a
        /// pointer whose base is a rank-1 native array with bound 3 gives two groups: {TypeValue
        /// ["*"]} and {TypeArray ["3"]}. A plain named type gives an empty list, and null input
        /// gives null.
        /// </summary>
        public static ArrayList GetInfoForTypeGeneration(CodeGen codeGen, TypeReferenceExpression nativeType)
        {
            if (nativeType == null)
                return null;
            bool arrayFlag;
            bool simpleTypeFlag;
            VariableTypePriority lAfterType;
            ArrayList list = new ArrayList();
            // The loop reassigns temperType as it walks, and it walks a copy of the
            // handle-normalized type.
            TypeReferenceExpression temperType = GetHandleOfQualifier(nativeType).Clone() as TypeReferenceExpression;

            while (IsComplexType(temperType))
            {
                lAfterType = new VariableTypePriority();
                arrayFlag = SetArrayParameters(codeGen, ref temperType, ref lAfterType);
                simpleTypeFlag = SetSimpleTypeParameters(ref temperType, ref lAfterType);
                if (arrayFlag || simpleTypeFlag)
                {
                    list.Add(lAfterType);
                }
                else
                {
                    temperType = temperType.BaseType;
                }
            }
            return list;
        }

        /// <summary>
        /// True only for a Variable that is chained to a previous variable in the same declaration.
        /// </summary>
        private static bool HasPrevVar(Member member)
        {
            if (member == null)
                return false;
            Variable v = member as Variable;
            if (v == null)
                return false;
            return v.PreviousVariable != null;
        }

        /// <summary>
        /// Writes the declarator of a member with its cv words in front of the name, e.g. "const
        /// x". A variable chained to a previous one gets its bare name.
        /// </summary>
        public static void GenerateWithoutSourceType(CodeGen codeGen, Member member)
        {
            if (codeGen == null || member == null)
                return;
            string memberName = member.Name;
            if (!HasPrevVar(member))
            {
                if (member.IsConstVolatile)
                    memberName = "const volatile " + memberName;
                else if (member.IsConst)
                    memberName = "const " + memberName;
                else if (member.IsVolatile)
                    memberName = "volatile " + memberName;
            }
            GenerateWithoutSourceTypeReference(codeGen, member.MemberTypeReference, memberName);
        }

        /// <summary>
        /// Writes the leading type and then the pointer text of the outermost group, e.g. "int"
        /// plus " " plus "const*", giving "int const*". A member named "..." writes nothing.
        /// </summary>
        public static void GenerateMemberType(CodeGen codeGen, Member member, bool addSpace)
        {
            if (member == null || member.Name == "...")
                return;
            GetSourceType(codeGen, member);
            string type = GetSimpleTypeWithoutPriority(codeGen, member.MemberTypeReference);
            // Pointer text starting with "const" needs a separating space from the base type name,
            // while "*" or "&" is written directly after it.
            if (type.StartsWith("const"))
                codeGen.Code.Write(" ");
            codeGen.Code.Write(type);
            if (addSpace)
                codeGen.Code.Write(" ");
        }

        /// <summary>
        /// Builds a declarator with an empty name, e.g. a pointer to a rank-1 array with bound 3
        /// gives "(*)[3]".
        /// </summary>
        public static void GenerateWithoutSourceType(CodeGen codeGen, TypeReferenceExpression type)
        {
            if (codeGen == null || type == null)
                return;
            GenerateWithoutSourceTypeReference(codeGen, type, "");
        }

        /// <summary>
        /// Renders the declarator around name. Each group wraps the previous group's text: pointer
        /// text goes before it and array text after it, and every group but the last is
        /// parenthesized. For example, groups {"*"} and {"[3]"} with name p give "(*p)" and then
        /// "(*p)[3]". With no groups, or a null type, only the name is written.
        /// </summary>
        public static void GenerateWithoutSourceTypeReference(CodeGen codeGen, TypeReferenceExpression type, string name)
        {
            if (codeGen == null)
                return;
            CodeWriter code = codeGen.Code;
            if (code == null)
                return;
            GCReferenceType gcType = GCReferenceType.None;
            if (type != null)
            {
                // A __based pointer keyword goes before the whole declarator.
                if (type.BasedPointer != null)
                {
                    code.Write("__based( ");
                    codeGen.GenerateElement(type.BasedPointer);
                    code.Write(" ) ");
                }
                ArrayList list = GetInfoForTypeGeneration(codeGen, type);
                bool firstVar = true;
                string previousString = string.Empty;
                if (list != null && list.Count > 0)
                {
                    string temperString;
                    int size = list.Count;
                    VariableTypePriority var;
                    ArrayList array;
                    ArrayList typeArray;
                    if (size > 0)
                        for (int i = 0; i < size; ++i)
                        {
                            temperString = string.Empty;
                            // The parentheses make the inner pointer bind before the outer array,
                            // so the pointer-to-array case is not read as an array of pointers.
                            if (i != size - 1)
                                temperString += '(';
                            var = (VariableTypePriority)list[i];
                            array = var.TypeValue;
                            temperString = GetSimpleType(array, temperString);
                            if (firstVar)
                            {
                                temperString += name;
                                firstVar = false;
                            }
                            else
                            {
                                temperString += previousString;
                            }
                            typeArray = var.TypeArray;
                            gcType = var.GcType;
                            int gcRank = var.GcRank;
                            temperString = GetArrayType(gcType, gcRank, typeArray, temperString);
                            if (i != size - 1)
                                temperString += ')';
                            previousString = temperString;
                        }
                    code.Write(previousString);
                }
                else
                {
                    code.Write(name);
                }
            }
            else
            {
                code.Write(name);
            }
        }

        /// <summary>
        /// Gives only the pointer and reference text of the outermost group, with no array part and
        /// no name, e.g. "^" for a handle. A plain type, or null input, gives "".
        /// </summary>
        public static string GetSimpleTypeWithoutPriority(CodeGen codeGen, TypeReferenceExpression type)
        {
            if (codeGen == null || type == null)
                return string.Empty;
            ArrayList list = GetInfoForTypeGeneration(codeGen, type);
            if (list == null || list.Count == 0)
                return string.Empty;
            ArrayList array = ((VariableTypePriority)list[0]).TypeValue;
            string returnStr = GetSimpleType(array, string.Empty);
            return returnStr;
        }

        /// <summary>
        /// Renders only the array part of the first group, with no name, e.g. TypeArray ["4"] gives
        /// "[4]" and GC rank 2 gives " __gc[,]".
        /// </summary>
        public static string GetArrayTypeWithoutPriority(ArrayList list)
        {
            if (list == null || list.Count == 0)
                return string.Empty;
            ArrayList typeArray = ((VariableTypePriority)list[0]).TypeArray;
            GCReferenceType gcType = ((VariableTypePriority)list[0]).GcType;
            int gcRank = ((VariableTypePriority)list[0]).GcRank;
            return GetArrayType(gcType, gcRank, typeArray, "");
        }

        /// <summary>
        /// Kinds other than the five handled here give an empty string.
        /// </summary>
        public static string GenerateElaboratedTypeReferenceKind(ElaboratedTypeReference expression)
        {
            string temperString = string.Empty;
            switch (expression.ElaboratedKind)
            {
                case ElaboratedKind.Class:
                    temperString = "class";
                    break;
                case ElaboratedKind.Struct:
                    temperString = "struct";
                    break;
                case ElaboratedKind.Union:
                    temperString = "union";
                    break;
                case ElaboratedKind.Enum:
                    temperString = "enum";
                    break;
                case ElaboratedKind.Typename:
                    temperString = "typename";
                    break;
            }
            return temperString;
        }

        /// <summary>
        /// Writes C++/CLI constraint text: class and struct constraints become "ref class" and "ref
        /// struct", and a new() constraint becomes "gcnew()". A named constraint is written from
        /// its first detail node by CodeGen, and an unlisted kind writes nothing.
        /// </summary>
        public static void GenerateTypeParameterConstraint(TypeParameterConstraint typeParam, CodeWriter Code, CodeGen codeGen)
        {
            if (typeParam is ClassTypeParameterConstraint)
            {
                Code.Write("ref class");
            }
            else if (typeParam is StructTypeParameterConstraint)
            {
                Code.Write("ref struct");
            }
            else if (typeParam is ValueClassTypeParameterConstraint)
            {
                Code.Write("value class");
            }
            else if (typeParam is ValueStructTypeParameterConstraint)
            {
                Code.Write("value struct");
            }
            else if (typeParam is NamedTypeParameterConstraint)
            {
                LanguageElement element = (LanguageElement)((NamedTypeParameterConstraint)typeParam).DetailNodes[0];
                codeGen.GenerateElement(element);
            }
            else if (typeParam is NewTypeParameterConstraint)
            {
                Code.Write("gcnew()");
            }
        }

        /// <summary>
        /// Writes "typename Name" and returns the name with the parameter's detail nodes, in order,
        /// for the caller to use.
        /// </summary>
        public static GenericElements GenerateTypenameType(TypenameTypeParameter typenameType, CodeWriter Code)
        {
            Code.Write("typename ");
            Code.Write(typenameType.Name);

            GenericElements info = new GenericElements();
            info.Name = typenameType.Name;
            for (int i = 0; i < typenameType.DetailNodeCount; i++)
            {
                info.GenericNodes.Add(typenameType.DetailNodes[i]);
            }

            return info;
        }

        /// <summary>
        /// Same as GenerateTypenameType but with the "class " keyword.
        /// </summary>
        public static GenericElements GenerateClassTypeParameter(ClassTypeParameter classType, CodeWriter Code)
        {
            Code.Write("class ");
            Code.Write(classType.Name);

            GenericElements info = new GenericElements();
            info.Name = classType.Name;
            for (int i = 0; i < classType.DetailNodeCount; i++)
            {
                info.GenericNodes.Add(classType.DetailNodes[i]);
            }
            return info;
        }

        /// <summary>
        /// Class and named parameters both write "class Name", with " = default" when a default
        /// value exists. A nested parameter writes "template&lt; Name " and recurses on its first
        /// detail node.
        /// </summary>
        public static void GenerateTemplateParameter(TemplateParameter templateParameter, CodeWriter code, CodeGen codeGen)
        {
            if (templateParameter is ClassTemplateParameter)
            {
                code.Write("class ");
                code.Write(templateParameter.Name);
                if (templateParameter.DefaultValue != null)
                {
                    code.Write(" = ");
                    codeGen.GenerateElement(templateParameter.DefaultValue);
                }
            }
            else if (templateParameter is NamedTemplateParameter)
            {
                code.Write("class ");
                code.Write(templateParameter.Name);
                if (templateParameter.DefaultValue != null)
                {
                    code.Write(" = ");
                    codeGen.GenerateElement(templateParameter.DefaultValue);
                }
            }
            else if (templateParameter is NestedTemplateParameter)
            {
                code.Write("template< ");
                code.Write(templateParameter.Name);
                code.Write(" ");
                TemplateParameter param = templateParameter.DetailNodes[0] as TemplateParameter;
                GenerateTemplateParameter(param, code, codeGen);
            }
        }

        /// <summary>
        /// Writes the elements through CodeGen separated by ", ".
        /// </summary>
        public static void GenerateParameterList(NodeList list, CodeWriter code, CodeGen codeGen)
        {
            bool is_first = true;
            for (int i = 0; i < list.Count; i++)
            {
                if (is_first == true)
                {
                    is_first = false;
                }
                else
                {
                    code.Write(", ");
                }
                LanguageElement templParam = list[i] as LanguageElement;
                if (templParam != null)
                {
                    codeGen.GenerateElement(templParam);
                }
            }
        }

        public static void GenerateNodeList(LanguageElementCodeGenBase owner, CodeElement element)
        {
            if (owner == null || element == null)
                return;
            GenerateNodeList(owner, element, element.Nodes);
        }

        public static void GenerateNodeList(LanguageElementCodeGenBase owner, NodeList nl)
        {
            GenerateNodeList(owner, null, nl);
        }

        /// <summary>
        /// Writes a body on the lines below the declaration: "{", each node on a line of its own
        /// one indent in (a snippet that ends its own line gets no other line break), then "}". A constructor's initializer list, stored among the nodes, is
        /// written before the body by the caller and is left out here.
        /// </summary>
        private static void GenerateNodeList(LanguageElementCodeGenBase owner, CodeElement element, NodeList nl)
        {
            if (owner == null || nl == null)
                return;
            // The filtered copy is what gets written and counted, so a body holding only an
            // initializer writes as an empty "{", "}" pair.
            ArrayList nodes = new ArrayList();
            foreach (object node in nl)
                if (!(node is ConstructorInitializer) && !(node is ComplexConstructorInitializer))
                    nodes.Add(node);
            CodeWriter code = owner.Code;
            code.WriteLine();
            code.WriteLine("{");
            code.IncreaseIndent();
            owner.GenerateElementCollection(nodes, string.Empty, true);
            code.DecreaseIndent();
            // The DecreaseIndent call comes before the "}" so the brace lines up with the
            // declaration, and an empty body gets no blank line between its braces.
            if (nodes.Count > 0 && !code.AtLineStart)
                code.WriteLine();
            code.Write("}");
        }

        /// <summary>
        /// Qualified references are checked first, so only an unqualified
        /// FunctionPointerTypeReference gets "-&gt;"; every other reference gets "::".
        /// </summary>
        public static string GetTypeReferencePrefix(TypeReferenceExpression tre)
        {
            if (tre is QualifiedTypeReferenceExpression || tre is QualifiedNestedTypeReference)
                return "::";
            if (tre is FunctionPointerTypeReference)
                return "->";
            return "::";
        }

        /// <summary>
        /// Always writes the parentheses, so a null or empty collection gives "()".
        /// </summary>
        public static void GenerateParameters(LanguageElementCodeGenBase owner, LanguageElementCollection collection)
        {
            owner.Code.Write("(");
            if (collection != null && collection.Count > 0)
                owner.GenerateParameters(collection, ", ");
            owner.Code.Write(")");
        }

        /// <summary>
        /// Writes qualifier, "::", then the name. For a destructor whose name lacks a tilde the "~"
        /// is written first, so Foo's destructor qualified by Foo comes out as "Foo::~Foo". Class
        /// operators get "operator " before the name.
        /// </summary>
        public static void GenerateQualifiedName(CodeGen codeGen, Method method)
        {
            if (codeGen == null)
                return;
            CodeWriter code = codeGen.Code;
            if (code == null)
                return;
            //generate member's qualifier [like A::method();]
            if (method.NameQualifier != null)
            {
                codeGen.GenerateElement(method.NameQualifier);
                code.Write("::");
            }
            string methodName = GetMethodName(code, method.Name, method.MethodType, "~");
            if (method.IsClassOperator)
                code.Write("operator ");
            code.Write(methodName);
        }


        /// <summary>
        /// Strips the caret and block-anchor markers so the text can be inspected; the caller still
        /// writes the original, marked name.
        /// </summary>
        private static string RemoveTags(string str)
        {
            if (str == null || str == String.Empty)
                return str;
            str = str.Replace("«Caret»", "");
            str = str.Replace("«BlockAnchor»", "");
            return str;
        }

        /// <summary>
        /// The tilde check uses the stripped name, so "«Caret»~Foo" counts as already having its
        /// tilde and nothing more is written.
        /// </summary>
        private static string GetMethodName(CodeWriter code, string methodName, MethodTypeEnum methodType, string startStr)
        {
            if (methodName == null || methodName == String.Empty)
                return methodName;
            string tempMethodName = RemoveTags(methodName);
            if (!tempMethodName.StartsWith(startStr) && methodType == MethodTypeEnum.DestructorMethod)
                code.Write(startStr);
            return methodName;
        }

        /// <summary>
        /// Writes an optional "Qualifier::" and then the element name, with no destructor or
        /// operator handling.
        /// </summary>
        public static void GenerateQualifiedName(CodeGen codeGen, AccessSpecifiedElement element)
        {
            if (codeGen == null)
                return;
            CodeWriter code = codeGen.Code;
            if (code == null)
                return;

            if (element.NameQualifier != null)
            {
                codeGen.GenerateElement(element.NameQualifier);
                code.Write("::");
            }
            code.Write(element.Name);
        }

        public static void GenerateGetVS2005(Get getter, CodeGen codeGen)
        {
            if (getter == null || codeGen == null)
                return;
            CodeWriter code = codeGen.Code;
        }

        /// <summary>
        /// Collects the Param detail nodes in order and skips any other kind; a null element gives
        /// the shared empty collection.
        /// </summary>
        public static LanguageElementCollection GetParameters(LanguageElement element)
        {
            if (element == null)
                return LanguageElementCollection.Empty;
            LanguageElementCollection detailParameters = new LanguageElementCollection();
            int nCount = element.DetailNodeCount;
            for (int i = 0; i < nCount; ++i)
            {
                Param nativeParam = element.DetailNodes[i] as Param;
                if (nativeParam != null)
                    detailParameters.Add(nativeParam);
            }
            return detailParameters;
        }

        /// <summary>
        /// Each keyword carries its trailing space so it can be written directly before the next
        /// token, e.g. "__stdcall f". An unlisted value gives an empty string.
        /// </summary>
        public static string GetCallingConventionSpecifierName(CallingConventionSpecifier spec)
        {
            switch (spec)
            {
                case CallingConventionSpecifier.Cdecl:
                    return "__cdecl ";
                case CallingConventionSpecifier.Clrcall:
                    return "__clrcall ";
                case CallingConventionSpecifier.Thiscall:
                    return "__thiscall ";
                case CallingConventionSpecifier.Pascal:
                    return "__pascal ";
                case CallingConventionSpecifier.Fortran:
                    return "__fortran ";
                case CallingConventionSpecifier.Syscall:
                    return "__syscall ";
                case CallingConventionSpecifier.Far:
                    return "__far ";
                case CallingConventionSpecifier.StdCall:
                    return "__stdcall ";
                case CallingConventionSpecifier.Fastcall:
                    return "__fastcall ";
                case CallingConventionSpecifier.Export:
                    return "__export ";
                case CallingConventionSpecifier.Inline:
                    return "__inline ";
                case CallingConventionSpecifier.ForceInline:
                    return "__forceinline ";
                default:
                    return string.Empty;
            }
        }

    }
}
