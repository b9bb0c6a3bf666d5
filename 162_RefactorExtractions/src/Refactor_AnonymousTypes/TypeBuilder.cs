/*
 * Generates a named class to replace an anonymous type written as an object initializer, building
 * its members with CodeRush's element builder and returning the class element to the caller. Build
 * is the only entry point: it stores the initializer in a static field, creates the class, adds a
 * DebuggerDisplay attribute, and then adds fields, a constructor, equality and hashing methods,
 * ToString and properties, in that order. Methods are built as top-level elements of the shared
 * element builder, turned into code text and inserted as snippets. Build's finally block clears
 * both static fields, so every helper that reads them must run inside Build.
 */
namespace Refactor_AnonymousTypes
{
    #region Using Directives

    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.ZenmeRix.Constants;
    using System.Collections.Specialized;
    #endregion Using Directives

    public sealed class TypeBuilder
    {
        #region Constructors
        /// <summary>
        /// The private constructor means the class is used only through its static members.
        /// </summary>
        private TypeBuilder() { }
        #endregion

        #region Constants

        private const string STR_SystemBoolean = "System.Boolean";
        private const string STR_SystemObject = "System.Object";
        private const string STR_SystemString = "System.String";
        private const string STR_SystemInt32 = "System.Int32";
        private const string STR_IEquatable = "IEquatable";
        private const string STR_System = "System";
        private const string STR_GetHashCode = "GetHashCode";
        private const string STR_ToString = "ToString";
        private const string STR_ObjParamName = "obj";
        private const string STR_Equals = "Equals";
        private const string STR_False = "false";
        private const string STR_True = "true";
        private const string STR_LineSeparator = "\r\n";
        private const string STR_FormatStart = "{{ ";
        private const string STR_FormatEnd = " }}";
        private const string STR_CommaSpace = ", ";
        private const string STR_Value = "value";

        #endregion Constants

        #region Fields
        /// <summary>
        /// Cached lazily by the ElementBuilder property and reset to null by CleanUp, so each Build
        /// call gets the element builder of the language active at that time.
        /// </summary>
        private static ElementBuilder _ElementBuilder;
        /// <summary>
        /// Set at the start of Build and cleared in its finally block; AllFieldsAreNonKey and
        /// GetInitializerExpresssion read it without a null check, so they are only valid during a
        /// Build call.
        /// </summary>
        private static ObjectInitializerExpression _Initializer;
        #endregion

        #region Static Properties
        private static ElementBuilder ElementBuilder
        {
            get
            {
                if (_ElementBuilder == null)
                    _ElementBuilder = CodeRush.Language.GetActiveElementBuilder();
                return _ElementBuilder;
            }
        }
        #endregion Static Properties

        #region Static Methods

        /// <summary>
        /// Inserts a raw line break between member groups so the generated class has blank lines
        /// separating fields, constructor, methods and properties.
        /// </summary>
        private static void AddLineSeparator(Class namedType)
        {
            namedType.AddNode(new SnippetCodeElement(STR_LineSeparator));
        }

        /// <summary>
        /// Emits Equals(Object) as code text; it is skipped when AllFieldsAreNonKey reports that no
        /// field takes part in equality.
        /// </summary>
        private static void AddMethodEqualsObject(Class namedType, string typeName)
        {
            if (namedType == null || typeName == null || typeName.Length == 0)
                return;

            if (AllFieldsAreNonKey())
                return;

            // The builder's top-level elements must be cleared first, otherwise GenerateCode would
            // also emit the methods built by the previous Add call.
            ElementBuilder.ClearTopLevelElements();
            BuildMethodEqualsObject(typeName);
            string code = ElementBuilder.GenerateCode();
            namedType.AddNode(new SnippetCodeElement(code));
        }

        /// <summary>
        /// Emits the strongly typed Equals that implements IEquatable of the new type, following
        /// the same clear, build, generate and insert steps as AddMethodEqualsObject.
        /// </summary>
        private static void AddMethodEqualsType(Class namedType, string typeName, NameValueCollection arguments)
        {
            if (namedType == null || CodeRush.StrUtil.IsNullOrEmpty(typeName))
                return;

            if (AllFieldsAreNonKey())
                return;

            ElementBuilder.ClearTopLevelElements();
            BuildMethodEqualsType(typeName, arguments);
            string code = ElementBuilder.GenerateCode();
            namedType.AddNode(new SnippetCodeElement(code));
        }

        /// <summary>
        /// Emits the GetHashCode override, skipped under the same condition as the Equals methods
        /// so that equality and hashing are generated together or not at all.
        /// </summary>
        private static void AddMethodGetHashCode(Class namedType, string typeName, NameValueCollection arguments)
        {
            if (namedType == null || CodeRush.StrUtil.IsNullOrEmpty(typeName))
                return;

            if (AllFieldsAreNonKey())
                return;

            ElementBuilder.ClearTopLevelElements();
            BuildMethodGetHashCode(typeName, arguments);
            string code = ElementBuilder.GenerateCode();
            namedType.AddNode(new SnippetCodeElement(code));
        }

        /// <summary>
        /// Emits ToString with no key check, because it lists every field whether or not it is a
        /// key.
        /// </summary>
        private static void AddMethodToString(Class namedType, NameValueCollection arguments)
        {
            if (namedType == null)
                return;

            ElementBuilder.ClearTopLevelElements();
            BuildMethodToString(arguments);
            string code = ElementBuilder.GenerateCode();
            namedType.AddNode(new SnippetCodeElement(code));
        }

        /// <summary>
        /// Builds a public constructor with one parameter per initializer member, in the
        /// collection's key order, each assigned to its matching field.
        /// </summary>
        private static void AddTypeConstructor(Class namedType, string typeName, NameValueCollection arguments)
        {
            if (namedType == null || CodeRush.StrUtil.IsNullOrEmpty(typeName) || arguments == null)
                return;

            Method constructor = new Method(typeName);
            constructor.Visibility = MemberVisibility.Public;
            constructor.MethodType = MethodTypeEnum.Constructor;
            foreach (string key in arguments.Keys)
            {
                string value = arguments[key];
                string fieldName = CodeRush.Strings.Get("FormatFieldName", key);
                string paramName = CodeRush.Strings.Get("FormatParamName", key);
                // When the field and parameter names compare equal (ignoring case in a
                // case-insensitive language) a bare name would refer to the parameter, so the
                // target is qualified with this; otherwise the plain field name is used.
                object target = (string.Compare(fieldName, paramName, !CodeRush.Language.IsCaseSensitive) == 0) ? (object)new QualifiedElementReference(new ThisReferenceExpression(), fieldName, SourceRange.Empty) : fieldName;
                Param param = ElementBuilder.BuildParameter(value, paramName, ArgumentDirection.In);
                string valueExpression = paramName;
                // For an array member the field is a List of the element type, so the parameter is
                // wrapped in a new List created from it, e.g. a string[] parameter p yields new
                // List<string>(p).
                if (CorrectTypeIfNeeded(ref value))
                {
                    // Because property's type has been changed, we need to qualify field's assignment
                    ObjectCreationExpression creationExpression = ElementBuilder.BuildObjectCreationExpression(value, new string[] { paramName });
                    valueExpression = CodeRush.Language.GenerateExpressionCode(creationExpression);
                }
                Assignment assignment = ElementBuilder.BuildAssignment(target, valueExpression);
                constructor.Parameters.Add(param);
                constructor.AddNode(assignment);
            }
            namedType.AddNode(constructor);
        }

        /// <summary>
        /// Adds one private field per initializer member; BuildFieldElement converts array types to
        /// List and marks key fields read-only.
        /// </summary>
        private static void AddTypeFields(Class namedType, NameValueCollection arguments)
        {
            if (namedType == null || arguments == null)
                return;

            foreach (string key in arguments.Keys)
            {
                string value = arguments[key];
                Variable var = BuildFieldElement(key, value);
                namedType.AddNode(var);
            }
        }

        /// <summary>
        /// Orders the members of the new class: fields, constructor, methods and properties,
        /// separated by line breaks.
        /// </summary>
        private static void AddTypeMembers(ObjectInitializerExpression active, Class namedType, string typeName, NameValueCollection arguments)
        {
            if (active == null || namedType == null || CodeRush.StrUtil.IsNullOrEmpty(typeName) || arguments == null)
                return;
			
            // The methods get the generic form of the name, with type arguments found in the
            // initializer, while the constructor keeps the plain name because constructors carry
            // no type arguments.
            string namedTypeName = GetNamedTypeName(active, typeName);
            AddTypeFields(namedType, arguments);
            AddLineSeparator(namedType);
            AddTypeConstructor(namedType, typeName, arguments);
            AddLineSeparator(namedType);
            AddTypeMethods(namedType, namedTypeName, arguments);
            AddLineSeparator(namedType);
            AddTypeProperties(namedType, arguments);
        }

        /// <summary>
        /// Every method is added in a fixed order: Equals(Object), Equals(T), GetHashCode, then
        /// ToString.
        /// </summary>
        private static void AddTypeMethods(Class namedType, string typeName, NameValueCollection arguments)
        {
            if (namedType == null || CodeRush.StrUtil.IsNullOrEmpty(typeName) || arguments == null)
                return;

            AddMethodEqualsObject(namedType, typeName);
            AddMethodEqualsType(namedType, typeName, arguments);
            AddMethodGetHashCode(namedType, typeName, arguments);
            AddMethodToString(namedType, arguments);
        }

        /// <summary>
        /// Property type comes from the collection's value and the name from its key, matching the
        /// order BuildPropertyElement expects.
        /// </summary>
        private static void AddTypeProperties(Class namedType, NameValueCollection arguments)
        {
            if (namedType == null || arguments == null)
                return;

            foreach (string key in arguments.Keys)
            {
                Property property = BuildPropertyElement(arguments[key], key);
                namedType.AddNode(property);
            }
        }

        /// <summary>
        /// Generates the override that checks whether obj is of the new type and, if so, returns
        /// the strongly typed Equals on a cast of obj; otherwise it returns false.
        /// </summary>
        private static void BuildMethodEqualsObject(string typeName)
        {
            string boolType = CodeRush.Language.GetSimpleTypeName(STR_SystemBoolean);
            Method equalsMethod = ElementBuilder.AddMethod(null, boolType, STR_Equals);
            equalsMethod.Visibility = MemberVisibility.Public;
            equalsMethod.IsOverride = true;
            string objType = CodeRush.Language.GetSimpleTypeName(STR_SystemObject);
            Param objParam = ElementBuilder.BuildParameter(objType, STR_ObjParamName, ArgumentDirection.In);
            equalsMethod.Parameters.Add(objParam);
            Expression expression = null;
            // Visual Basic uses a TypeOf ... Is test, while other languages use a type check
            // expression on the same obj parameter.
            if (CodeRush.Language.IsBasic)
                expression = new TypeOfIsExpression(new SnippetExpression(STR_ObjParamName), new TypeReferenceExpression(typeName));
            else
                expression = new TypeCheck(new SnippetExpression(STR_ObjParamName), new SnippetExpression(typeName));
            If ifTypeIsCorrect = ElementBuilder.AddIf(equalsMethod, expression);
            MethodCallExpression equalsCall = ElementBuilder.BuildMethodCallExpression(STR_Equals);
            equalsCall.AddArgument(new TypeCastExpression(new TypeReferenceExpression(typeName), new SnippetExpression(STR_ObjParamName)));
            ElementBuilder.AddReturn(ifTypeIsCorrect, equalsCall);
            ElementBuilder.AddReturn(equalsMethod, GetFalseExpression());
        }

        /// <summary>
        /// Generates Equals taking the new type: it returns false for a null argument, returns
        /// false as soon as one key field differs, and returns true when all key fields match.
        /// </summary>
        private static void BuildMethodEqualsType(string typeName, NameValueCollection arguments)
        {
            string boolType = CodeRush.Language.GetSimpleTypeName(STR_SystemBoolean);
            Method equalsMethod = ElementBuilder.AddMethod(null, boolType, STR_Equals);
            equalsMethod.Visibility = MemberVisibility.Public;
            // Marked as an overload and given an implements clause for IEquatable of the type,
            // which Visual Basic needs to map the method to the interface.
            equalsMethod.IsOverloads = true;
            QualifiedElementReference equatableReference = new QualifiedElementReference(STR_IEquatable);
            equatableReference.TypeArguments.Add(new TypeReferenceExpression(typeName));
            QualifiedElementReference equalsReference = new QualifiedElementReference(equatableReference, STR_Equals, SourceRange.Empty);
            equalsMethod.AddImplementsExpression(equalsReference);
            Param objParam = ElementBuilder.BuildParameter(typeName, STR_ObjParamName, ArgumentDirection.In);
            equalsMethod.Parameters.Add(objParam);
            // The null check is built separately and then added, so it becomes the first statement
            // before any field comparison.
            If ifObjIsNull = ElementBuilder.BuildIf(new RelationalOperation(new ElementReferenceExpression(STR_ObjParamName), RelationalOperator.Equal, CodeRush.Language.GetNullReferenceExpression()));
            ElementBuilder.AddReturn(ifObjIsNull, GetFalseExpression());
            ElementBuilder.AddNode(equalsMethod, ifObjIsNull);
            foreach (string key in arguments.Keys)
            {
                if (IsKeyField(key))
                {
                    string value = arguments[key];
                    // The comparer's type argument must match the declared field type, so array
                    // members are converted to their List type here as they are in
                    // BuildFieldElement.
                    CorrectTypeIfNeeded(ref value);
                    If ifNotEqualsReturnsFalse = ElementBuilder.AddIf(equalsMethod, GetEqualityComparerEqualsCall(value, key));
                    ElementBuilder.AddReturn(ifNotEqualsReturnsFalse, GetFalseExpression());
                }
            }
            ElementBuilder.AddReturn(equalsMethod, GetTrueExpression());
        }

        /// <summary>
        /// Generates GetHashCode that declares a local initialised to zero, multiplies it by each
        /// key field's EqualityComparer hash in key order, and returns the local.
        /// </summary>
        private static void BuildMethodGetHashCode(string typeName, NameValueCollection arguments)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(typeName) || arguments == null)
                return;
            string intType = CodeRush.Language.GetSimpleTypeName(STR_SystemInt32);
            Method hashCodeMethod = ElementBuilder.AddMethod(null, intType, STR_GetHashCode);
            hashCodeMethod.Visibility = MemberVisibility.Public;
            hashCodeMethod.IsOverride = true;
            string hashVarName = CodeRush.Strings.Get("FormatLocalName", "hash");
            ElementBuilder.AddInitializedVariable(hashCodeMethod, intType, hashVarName, GetZeroExpression());
            foreach (string key in arguments.Keys)
            {
                if (IsKeyField(key))
                {
                    string value = arguments[key];
                    CorrectTypeIfNeeded(ref value);
                    // Visual Basic gets an explicit hash = hash * value assignment, while other
                    // languages use the compound multiply-assign operator.
                    if (CodeRush.Language.IsBasic)
                    {
                        BinaryOperatorExpression expression = new BinaryOperatorExpression(new SnippetExpression(hashVarName), BinaryOperatorType.Multiply, GetEqualityComparerGetHashCodeCall(value, key));
                        ElementBuilder.AddAssignment(hashCodeMethod, hashVarName, expression);
                    }
                    else
                    {
                        Assignment statement = ElementBuilder.AddAssignment(hashCodeMethod, hashVarName, GetEqualityComparerGetHashCodeCall(value, key));
                        statement.AssignmentOperator = AssignmentOperatorType.AssignByMultiply;
                    }
                }
            }
            ElementBuilder.AddReturn(hashCodeMethod, new SnippetExpression(hashVarName));
        }

        /// <summary>
        /// Generates ToString returning a String.Format call whose format lists each member name
        /// with a numbered placeholder and whose arguments are the matching fields.
        /// </summary>
        private static void BuildMethodToString(NameValueCollection arguments)
        {
            if (arguments == null)
                return;
            string strType = CodeRush.Language.GetSimpleTypeName(STR_SystemString);
            Method toStringMethod = ElementBuilder.AddMethod(null, strType, STR_ToString);
            toStringMethod.Visibility = MemberVisibility.Public;
            toStringMethod.IsOverride = true;
            string formatString = STR_FormatStart;
            int count = arguments.Keys.Count;
            ExpressionCollection parameters = new ExpressionCollection();
            string format;
            for (int i = 0; i < count; i++)
            {
                string key = arguments.Keys[i];
                string separator = (i == count - 1) ? STR_FormatEnd : STR_CommaSpace;
                // For keys Name and Age the loop builds "{{ Name = {0}, Age = {1} }}"; the doubled
                // braces are escapes in the generated String.Format, so the result reads "{ Name =
                // ..., Age = ... }".
                formatString += string.Format("{0} = {{{1}}}{2}", key, i, separator);
                string fieldName = CodeRush.Strings.Get("FormatFieldName", key);
                parameters.Add(new SnippetExpression(fieldName));
            }
            // The quoted format string goes first because String.Format takes the format before
            // the values.
            parameters.Insert(0, new SnippetExpression(CodeRush.StrUtil.AddQuotes(formatString)));
            // The language's type-access operator joins String and Format, so the call text fits
            // the active language.
            format = "String" + CodeRush.Language.TypeAccessOperator + "Format";
            MethodCallExpression formatCall = ElementBuilder.BuildMethodCallExpression(format, parameters);
            ElementBuilder.AddReturn(toStringMethod, formatCall);
        }

        /// <summary>
        /// Returns null for an empty name or type; otherwise a private field whose type has arrays
        /// turned into List, and which is read-only for key fields.
        /// </summary>
        private static Variable BuildFieldElement(string name, string type)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(name) || CodeRush.StrUtil.IsNullOrEmpty(type))
                return null;

            string fieldName = CodeRush.Strings.Get("FormatFieldName", name);
            CorrectTypeIfNeeded(ref type);
            Variable field = ElementBuilder.BuildVariable(type, fieldName);
            field.Visibility = MemberVisibility.Private;
            field.IsReadOnly = IsKeyField(name);
            return field;
        }

        /// <summary>
        /// Builds a public property over the member's field; for array members the property type
        /// becomes ReadOnlyCollection of the element type and the getter returns the field's
        /// AsReadOnly() result.
        /// </summary>
        private static Property BuildPropertyElement(string type, string name)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(type) || CodeRush.StrUtil.IsNullOrEmpty(name))
                return null;
            string fieldName = CodeRush.Strings.Get("FormatFieldName", name);
            string expression = fieldName;
            if (CorrectTypeIfNeeded(ref type, true))
            {
                MethodCallExpression methodCall = new MethodCallExpression(new MethodReferenceExpression("AsReadOnly"));
                // The AsReadOnly call is qualified with the field reference, so the getter returns
                // field.AsReadOnly() rather than a bare call.
                if (methodCall.Qualifier is MethodReferenceExpression)
                    (methodCall.Qualifier as MethodReferenceExpression).Qualifier = new ElementReferenceExpression(fieldName);
                expression = CodeRush.Language.GenerateExpressionCode(methodCall);
            }

            // Set up get
            Get get = ElementBuilder.BuildGetter();
            get.AddNode(ElementBuilder.BuildReturn(expression));

            // Set up set
            Set set = ElementBuilder.BuildSetter();
            // The setter parameter uses the corrected type, which for arrays is the read-only
            // collection type and not the List type of the field.
            set.AddParameter(new Param(type, STR_Value));
            set.AddNode(ElementBuilder.BuildAssignment(fieldName, STR_Value));

            // Set up property
            string propertyName = CodeRush.Strings.Get("PropertyNameFromField", fieldName);
            // Key fields are read-only, so their properties get only a getter; the setter is
            // dropped by passing null.
            Property property = ElementBuilder.BuildProperty(type, propertyName, get, IsKeyField(name) ? null : set);
            property.Visibility = MemberVisibility.Public;
            return property;
        }

        private static bool CorrectTypeIfNeeded(ref string type)
        {
            return CorrectTypeIfNeeded(ref type, false);
        }

        /// <summary>
        /// Converts an array type to a generic collection of its element type and reports whether
        /// it did: fields get List, properties get
        /// System.Collections.ObjectModel.ReadOnlyCollection, and the generated name goes through
        /// StripNamespace. For example int[] becomes List of int for a field; non-array types are
        /// left unchanged and false is returned.
        /// </summary>
        private static bool CorrectTypeIfNeeded(ref string type, bool isProperty)
        {
            TypeReferenceExpression typeRef = CodeRush.Source.GetTypeRefExpression(type);
            TypeReferenceExpression elementTypeRef = null;
            if (typeRef != null && typeRef.IsArrayType)
                elementTypeRef = typeRef.GetElementType() as TypeReferenceExpression;

            if (elementTypeRef != null)
            {
                TypeReferenceExpression typeReference;
                if (isProperty)
                    typeReference = new TypeReferenceExpression("System.Collections.ObjectModel.ReadOnlyCollection");
                else
                    typeReference = new TypeReferenceExpression("List");
                typeReference.TypeArguments.Add(elementTypeRef);
                string typeName = CodeRush.Language.GenerateExpressionCode(typeReference);
                typeName = CodeRush.Source.StripNamespace(typeName);
                // If the generated name comes back empty the type is not replaced and false is
                // returned, so callers keep the original array type.
                if (!string.IsNullOrEmpty(typeName))
                {
                    type = typeName;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true only in Visual Basic when no member initializer or element reference in the
        /// stored initializer is flagged as Key; callers then omit both Equals methods, GetHashCode
        /// and the IEquatable interface.
        /// </summary>
        private static bool AllFieldsAreNonKey()
        {
            // Only VB.NET supports Key keyword, so allways generate GetHashCode, Equals
            if (!CodeRush.Language.IsBasic)
                return false;

            // Detail nodes that are not expressions, or are other expression kinds, are ignored
            // and cannot make any field a key.
            for (int i = 0; i < _Initializer.DetailNodeCount; i++)
            {
                Expression expression = _Initializer.DetailNodes[i] as Expression;
                if (expression != null)
                {
                    if (expression is MemberInitializerExpression && (expression as MemberInitializerExpression).IsKey)
                        return false;
                    else if (expression is ElementReferenceExpression && (expression as ElementReferenceExpression).IsKey)
                        return false;
                }
            }
            return true;
        }

        private static PrimitiveExpression GetFalseExpression()
        {
            PrimitiveExpression result = new PrimitiveExpression(STR_False);
            result.PrimitiveType = PrimitiveType.Boolean;
            return result;
        }

        /// <summary>
        /// Builds EqualityComparer&lt;type&gt;.Default.GetHashCode(field) for one member, with the
        /// field name derived from the member name; returns null for an empty type or name.
        /// </summary>
        private static MethodCallExpression GetEqualityComparerGetHashCodeCall(string type, string name)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(type) || CodeRush.StrUtil.IsNullOrEmpty(name))
                return null;
            // Equiality comparer get hash code statement, based on type argument, for instance EqualityComparer<Int32>.Default.GetHashCode(a);
            QualifiedElementReference equalityComparer = new QualifiedElementReference("EqualityComparer");
            equalityComparer.TypeArguments.Add(new TypeReferenceExpression(type));
            MethodReferenceExpression hashCodeQuery = new MethodReferenceExpression(STR_GetHashCode, SourceRange.Empty);
            // The qualifier chain is built inside out: Default is placed on the method reference,
            // then EqualityComparer with its type argument is put in front of Default.
            hashCodeQuery.Qualifier = new QualifiedElementReference("Default");
            (hashCodeQuery.Qualifier as IHasQualifier).Qualifier = equalityComparer;
            string fieldName = CodeRush.Strings.Get("FormatFieldName", name);
            MethodCallExpression hashCodeCall = ElementBuilder.BuildMethodCallExpression(hashCodeQuery);
            hashCodeCall.AddArgument(new SnippetExpression(fieldName));
            return hashCodeCall;
        }

        /// <summary>
        /// Builds the negated comparison !EqualityComparer&lt;type&gt;.Default.Equals(field,
        /// obj.field), so the generated if statement fires when a key field differs.
        /// </summary>
        private static LogicalInversion GetEqualityComparerEqualsCall(string type, string name)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(type) || CodeRush.StrUtil.IsNullOrEmpty(name))
                return null;
            // Equiality comparer equals statement, based on type argument, for instance !EqualityComparer<Int32>.Default.Equals(Number, obj.Number);
            QualifiedElementReference equalityComparer = new QualifiedElementReference("EqualityComparer");
            equalityComparer.TypeArguments.Add(new TypeReferenceExpression(type));
            MethodReferenceExpression equalsQuery = new MethodReferenceExpression(STR_Equals, SourceRange.Empty);
            equalsQuery.Qualifier = new QualifiedElementReference("Default");
            (equalsQuery.Qualifier as IHasQualifier).Qualifier = equalityComparer;

            string fieldName = CodeRush.Strings.Get("FormatFieldName", name);
            QualifiedElementReference compareField = new QualifiedElementReference(fieldName);
            // The second argument reads the same field through the obj parameter of the generated
            // Equals.
            compareField.Qualifier = new QualifiedElementReference(STR_ObjParamName);
            MethodCallExpression equalsCall = ElementBuilder.BuildMethodCallExpression(equalsQuery);
            equalsCall.AddArgument(new SnippetExpression(fieldName));
            equalsCall.AddArgument(compareField);
            return new LogicalInversion(equalsCall);
        }

        /// <summary>
        /// Produces the IEquatable type reference, with the new type as its argument, that
        /// SetupTypeAttributes adds to the class's interface list.
        /// </summary>
        private static TypeReferenceExpression GetEquatableTypeReference(string typeName)
        {
            TypeReferenceExpression equatableType = new TypeReferenceExpression(STR_IEquatable);
            equatableType.TypeArguments.Add(new TypeReferenceExpression(typeName));
            return equatableType;
        }

        /// <summary>
        /// Finds the detail node in the stored initializer whose name equals the member name,
        /// returning null when none matches or the name is empty.
        /// </summary>
        private static Expression GetInitializerExpresssion(string name)
        {
            if (name == null || name.Length == 0)
                return null;
            for (int i = 0; i < _Initializer.DetailNodeCount; i++)
            {
                Expression detail = _Initializer.DetailNodes[i] as Expression;
                if (detail != null && detail.Name == name)
                    return detail;
            }
            return null;
        }

        private static PrimitiveExpression GetTrueExpression()
        {
            PrimitiveExpression result = new PrimitiveExpression(STR_True);
            result.PrimitiveType = PrimitiveType.Boolean;
            return result;
        }

        private static PrimitiveExpression GetZeroExpression()
        {
            PrimitiveExpression result = new PrimitiveExpression("0");
            result.PrimitiveType = PrimitiveType.Int32;
            return result;
        }

        /// <summary>
        /// Decides whether a member takes part in equality and is read-only: every member counts as
        /// a key outside Visual Basic, and in Visual Basic only members flagged Key count, although
        /// an empty name or a member not found in the initializer is also treated as a key.
        /// </summary>
        private static bool IsKeyField(string name)
        {
            if (name == null || name.Length == 0) // Something is wrong
                return true;
            if (!CodeRush.Language.IsBasic) // VisualBasic only
                return true;
            Expression expression = GetInitializerExpresssion(name);
            if (expression == null)
                return true;
            if (expression is MemberInitializerExpression)
                return (expression as MemberInitializerExpression).IsKey;
            else if (expression is ElementReferenceExpression)
                return (expression as ElementReferenceExpression).IsKey;
            return true;
        }

        /// <summary>
        /// Marks the class sealed, gives it the code style's default scope and, unless no field is
        /// a key, declares that it implements IEquatable of its own generic name.
        /// </summary>
        private static void SetupTypeAttributes(Class namedType, string newTypeName)
        {
            if (namedType == null || newTypeName == null)
                return;
            namedType.IsSealed = true;
            namedType.Visibility = CodeRush.CodeStyle.ScopeType;
            if (!AllFieldsAreNonKey())
                namedType.SecondaryAncestorTypes.Add(GetEquatableTypeReference(newTypeName));
        }

        /// <summary>
        /// Builds a DebuggerDisplay attribute whose text names each member and shows its value,
        /// e.g. keys Name and Age give "{ Name = {Name}, Age = {Age} }" in the debugger.
        /// </summary>
        private static AttributeSection SetupTypeAttributeSection(NameValueCollection arguments)
        {
            if (arguments == null)
                return null;
            AttributeSection attributeSection = new AttributeSection();
            Attribute attribute = new Attribute();
            attribute.Name = "DebuggerDisplay";
            string formatString;
            // The opening and closing braces must be escaped with a backslash for DebuggerDisplay;
            // C# string literals double that backslash, while Visual Basic literals keep it as
            // written.
            if (CodeRush.Language.IsBasic)
                formatString = "\\{ ";
            else
                formatString = "\\\\{ ";
            
            string separator;
            if (CodeRush.Language.IsBasic)
                separator = " \\}";
            else
                separator = " \\\\}";
            int count = arguments.Keys.Count;
            for (int i = 0; i < count; i++)
            {
                string key = arguments.Keys[i];
                string itemSeparator = (i == count - 1) ? separator : STR_CommaSpace;
                // Each placeholder uses the member name itself, which the debugger evaluates as a
                // member of the instance, unlike the numbered placeholders in ToString.
                formatString += string.Format("{0} = {{{0}}}{1}", key, itemSeparator);
            }
            attribute.Arguments.Add(new SnippetExpression(CodeRush.StrUtil.AddQuotes(formatString)));
            attributeSection.AttributeCollection.Add(attribute);
            return attributeSection;
        }

        /// <summary>
        /// Called from Build's finally block, so the stored initializer and cached builder never
        /// carry over to a later call, even when building throws.
        /// </summary>
        private static void CleanUp()
        {
            _Initializer = null;
            _ElementBuilder = null;
        }

        /// <summary>
        /// Returns null for a missing initializer or empty name; otherwise the new class with all
        /// members built from the initializer's arguments.
        /// </summary>
        public static Class Build(ObjectInitializerExpression active, string typeName)
        {
            if (active == null || CodeRush.StrUtil.IsNullOrEmpty(typeName))
                return null;

            // The initializer must be stored before any helper runs, because the key checks read
            // it from the static field.
            _Initializer = active;
            Class result;
            try
            {
                // The name is wrapped as a linked text field and, in the class declaration, framed
                // by caret and block-anchor commands, so the name can be edited where the class is
                // inserted; the interface reference uses the linked name without the caret
                // commands.
                typeName = TextCommands.MultiLink(typeName);
                result = new Class(GetNamedTypeName(active, TextCommands.Caret + typeName + TextCommands.BlockAnchor));
                NameValueCollection arguments = AnonymousHelper.GetTypeArguments(active);
                SetupTypeAttributes(result, GetNamedTypeName(active, typeName));
                AttributeSection attrSection = SetupTypeAttributeSection(arguments);
                if (attrSection != null)
                    result.AddAttributeSection(attrSection);
                AddTypeMembers(active, result, typeName, arguments);
            }
            finally
            {
                CleanUp();
            }
            return result;
        }

        /// <summary>
        /// Produces the type name with type arguments taken from the initializer: a member set to a
        /// default(T) expression adds T, and a member referring to a type parameter, or to a
        /// declaration whose type is a type parameter, adds that parameter. Returns an empty string
        /// for missing input.
        /// </summary>
        public static string GetNamedTypeName(ObjectInitializerExpression active, string typeName)
        {
            if (active == null || CodeRush.StrUtil.IsNullOrEmpty(typeName))
                return string.Empty;
            TypeReferenceExpression type = new TypeReferenceExpression(typeName);
            foreach (Expression initializer in active.Initializers)
            {
                if (initializer is MemberInitializerExpression)
                {
                    // Get type from member initializer
                    DefaultValueExpression defaultValue = (initializer as MemberInitializerExpression).Value as DefaultValueExpression;
                    if (defaultValue != null)
                        type.TypeArguments.Add(defaultValue.TypeReference);
                }
                else
                {
                    // Get type parameter from ElementReference
                    IElement declaration = CodeRush.Source.GetDeclaration(initializer);
                    if (declaration is ITypeParameter)
                        type.TypeArguments.Add(new TypeReferenceExpression(declaration.Name));
                    else if (declaration is IHasType && (declaration as IHasType).Type != null)
                    {
                        // Get type parameter from the declaration's type
                        IElement typeDeclaration = CodeRush.Source.GetDeclaration((IElement)(declaration as IHasType).Type);
                        if (typeDeclaration is ITypeParameter)
                            type.TypeArguments.Add(new TypeReferenceExpression(typeDeclaration.Name));
                    }
                }
            }
            // Generated generic type elements end with a line terminator, which is removed so the
            // name can be used inline.
            string code = CodeRush.Language.GenerateElement(type);
            // Generic type elements ends with new line
            return CodeRush.StrUtil.RemoveLastLineTerminator(code);
        }
        #endregion Static Methods
    }
}
