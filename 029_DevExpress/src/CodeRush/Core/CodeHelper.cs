/*
 * Infers types and names from the source tree around an element so that code can be generated from
 * existing usages. One path turns the arguments of a call or attribute into new parameters on a
 * target member. For each argument it resolves a type, such as a delegate for lambdas and method
 * groups or the enum type for enum values, simplifies that type for the target file, and derives a
 * unique name that can be wrapped in link or text-field commands. The other path answers what type
 * an element is expected to have. It tries the element's initializer, call-argument, return,
 * assignment, comparison and operator contexts in turn, then falls back to the resolver's type.
 * Parameter generation keeps counters and flags in static fields that AddParameters resets on
 * every call, so the naming helpers are only meaningful inside that call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using DevExpress.ZenmeRix.Constants; // TextCommands
using DevExpress.CodeRush.StructuralParser; // BL SourceModel
using Attribute = DevExpress.CodeRush.StructuralParser.Attribute;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// The class has only a private constructor and static members, and the attribute hides it from
    /// editor member lists.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    internal sealed class CodeHelper
    {
        /// <summary>
        /// Used as the "no type found" result by the type lookups; IsKnownType treats it the same
        /// as an empty string.
        /// </summary>
        private const string STR_Void = "void";
        /// <summary>
        /// Passed to the language service to get that language's own spelling of the boolean type
        /// when the right side of an assignment is a negation.
        /// </summary>
        private const string STR_SystemBoolean = "System.Boolean";

        /// <summary>
        /// Counter for numbered default names. GetDefaultParamName increments it before use, so
        /// after the reset in AddParameters the first default name is param1.
        /// </summary>
        private static int _ParamIndex;
        /// <summary>
        /// Counts the parameters produced in the current AddParameters run. While it is zero, the
        /// next text-field name also receives the caret and block anchor commands.
        /// </summary>
        private static int _ParamsAdded;
        /// <summary>
        /// Copied from the AddParameters argument; when set, the naming helpers wrap each name in a
        /// field text command.
        /// </summary>
        private static bool _UseTextFields;
        /// <summary>
        /// Copied from the AddParameters argument; when set, each name is wrapped in a multi-link
        /// command before any field wrapping.
        /// </summary>
        private static bool _UseLinks;
        /// <summary>
        /// Prompt shown in every text field wrapped around a generated parameter name; it is looked
        /// up by resource number, with the English text as the fallback.
        /// </summary>
        static string STR_EnterParameterName = DevExpress.ZenmeRix.Localization.Loc.GetString( 566, "Enter Parameter Name" );

        private CodeHelper()
        {
            // The localized prompt is set by the static field initializer; the constructor is
            // private and sets the same value again.
            STR_EnterParameterName = DevExpress.ZenmeRix.Localization.Loc.GetString( 566, "Enter Parameter Name" ); ;
        }

        /// <summary>
        /// Scans the file's macro ranges in order and returns the first macro whose name range
        /// contains the point. Returns null for a null file, an empty point, a file with no ranges,
        /// or no match.
        /// </summary>
        static MacroInfo GetMacroInfo( SourceFile fileNode, SourcePoint point )
        {
            if ( fileNode == null || point.IsEmpty )
                return null;

            MacroInfoCollection macroInfos = fileNode.MacroRanges;
            if ( macroInfos == null || macroInfos.Count == 0 )
                return null;

            foreach ( MacroInfo macroInfo in macroInfos.Values )
            {
                if ( macroInfo.MacroNameRange.Contains( point ) )
                    return macroInfo;
            }

            return null;
        }

        /// <summary>
        /// Collects the reference expressions under scope whose Name equals elementName by ordinal
        /// string equality. A collection is always returned; it is empty when scope or name is null
        /// or the search yields null.
        /// </summary>
        static LanguageElementCollection FindAllElementReferencesByName( LanguageElement scope, string elementName )
        {
            LanguageElementCollection nodeCollection = new LanguageElementCollection();
            if ( scope == null || elementName == null )
                return nodeCollection;

            LanguageElementCollection results = CodeRush.Refactoring.FindAllLanguageElements( scope, LanguageElementType.ReferenceExpression );
            if ( results == null )
                return nodeCollection;

            foreach ( LanguageElement loopVar in results )
            {
                if ( loopVar.Name == elementName )
                    nodeCollection.Add( loopVar );
            }

            return nodeCollection;
        }

        /// <summary>
        /// "void" is matched as written, while "object" and "system.object" are matched after
        /// ToLower, so "Object" and "System.Object" also count.
        /// </summary>
        static bool IsObjectOrVoidType( string type )
        {
            return type == STR_Void || type.ToLower() == "object" || type.ToLower() == "system.object";
        }

        public static string GenerateCode( LanguageElement element )
        {
            // Defaults to stripping the trailing line terminator.
            return GenerateCode( element, true );
        }

        /// <summary>
        /// Returns an empty string for null. With removeLineTerminator set, the last line
        /// terminator of the generated text is removed; otherwise a CRLF is appended only when the
        /// text does not already end with a line terminator.
        /// </summary>
        public static string GenerateCode( LanguageElement element, bool removeLineTerminator )
        {
            if ( element == null )
                return string.Empty;

            string code = CodeRush.Language.GenerateElement( element );
            if ( removeLineTerminator )
                code = CodeRush.StrUtil.RemoveLastLineTerminator( code );
            // Kept, the code ends with a line break, which the C# generator doesn't write.
            else if ( !CodeRush.StrUtil.EndsWithLineTerminator( code ) )
                code += "\r\n";

            return code;
        }

        public static ExpressionCollection GetArgumentsCollection( LanguageElement element )
        {
            // Attributes are read through their own Arguments property. Any other element gives
            // arguments only through IHasArguments, and null otherwise.
            if ( element is Attribute )
                return ( element as Attribute ).Arguments;

            if ( !( element is IHasArguments ) )
                return null;

            return ( element as IHasArguments ).Arguments;
        }

        /// <summary>
        /// Returns null for a null element or when no declaration is found; otherwise the
        /// declaration is converted from its interface form to a LanguageElement.
        /// </summary>
        public static LanguageElement GetDeclaration( LanguageElement element )
        {
            if ( element == null )
                return null;

            IElement declaration = element.GetDeclaration();
            if ( declaration == null )
                return null;

            return declaration.ToLanguageElement();
        }

        public static bool HasDeclaration( LanguageElement element )
        {
            // Uses the GetDeclaration overload taking false, unlike GetDeclaration above, which
            // calls the parameterless form.
            return element != null && element.GetDeclaration( false ) != null;
        }

        /// <summary>
        /// True only when GetMacroInfo finds a macro whose name range contains the point.
        /// </summary>
        public static bool IsInsideMacro( SourceFile file, SourcePoint point )
        {
            if ( file == null )
                return false;

            MacroInfo macroInfo = GetMacroInfo( file, point );
            return macroInfo != null;
        }

        /// <summary>
        /// Targets the currently active source file.
        /// </summary>
        public static void AddMethodParameters( Method method, LanguageElement hasArguments )
        {
            SourceFile file = CodeRush.Source.ActiveSourceFile;
            AddMethodParameters( file, method, hasArguments );
        }

        public static void AddMethodParameters( SourceFile targetFile, Method method, LanguageElement hasArguments )
        {
            // Text fields are off by default.
            AddMethodParameters( targetFile, method, hasArguments, false );
        }

        public static void AddMethodParameters( SourceFile targetFile, Method method, LanguageElement hasArguments, bool useTextFields )
        {
            // Goes through the four-argument AddParameters overload, which leaves links off.
            AddParameters( targetFile, method, hasArguments, useTextFields );
        }

        public static void AddMethodParameters( SourceFile targetFile, Method method, LanguageElement hasArguments, bool useTextFields, bool useLinks )
        {
            AddParameters( targetFile, method, hasArguments, useTextFields, useLinks );
        }

        public static void AddParameters( SourceFile targetFile, IHasParameters targetElement, LanguageElement hasArguments, bool useTextFields )
        {
            // Links are off in this overload.
            AddParameters( targetFile, targetElement, hasArguments, useTextFields, false );
        }

        /// <summary>
        /// Appends one parameter to targetElement for each usable argument of hasArguments, in
        /// argument order.
        /// </summary>
        public static void AddParameters( SourceFile targetFile, IHasParameters targetElement, LanguageElement hasArguments, bool useTextFields, bool useLinks )
        {
            // Nothing is added when any input is null or the element has no argument list.
            if ( targetFile == null || targetElement == null || hasArguments == null )
                return;

            ExpressionCollection arguments = GetArgumentsCollection( hasArguments );
            if ( arguments == null )
                return;

            bool isAttribute = ( hasArguments is Attribute );
            // Passed by ref to every GenerateParam call and never cleared in the loop. Once an
            // omitted argument is seen, that parameter and every later one become optional; for
            // Foo(a, , b), the parameters for the blank and for b are both optional.
            bool generateOptionalParameter = false;
            // Resets the static naming state for this run. ConvertToParamName and
            // GetDefaultParamName read it while building each name.
            _ParamIndex = 0;
            _ParamsAdded = 0;
            _UseTextFields = useTextFields;
            _UseLinks = useLinks;
            // Holds the plain, unwrapped names used so far in this run. GetUniqueName checks
            // against it, so two arguments both named x become x and x1.
            ArrayList paramNames = new ArrayList();
            foreach ( Expression loopVar in arguments )
            {
                // For attributes, named arguments (assignments and attribute variable
                // initializers) are skipped, so only positional arguments become parameters.
                if ( isAttribute && ( loopVar is AssignmentExpression || loopVar is AttributeVariableInitializer ) )
                    continue;

                // GenerateParam returns null only for null inputs, in which case nothing is added
                // for that argument.
                Param newParam = GenerateParam( targetFile, loopVar, paramNames, ref generateOptionalParameter );
                if ( newParam != null )
                    targetElement.Parameters.Add( newParam );
            }
        }

        /// <summary>
        /// Builds a parameter name from an element's name using the code style templates. The name
        /// is first turned into property form and then formatted as a parameter name. A null
        /// element, an empty name, or a result that is a keyword or built-in type name falls back
        /// to a numbered default name.
        /// </summary>
        static string ConvertToParamName( ArrayList paramNames, LanguageElement elementToGetNameFrom )
        {
            if ( elementToGetNameFrom == null )
                return GetDefaultParamName( paramNames );

            string fromName = elementToGetNameFrom.Name;

            if ( string.IsNullOrEmpty( fromName ) )
                return GetDefaultParamName( paramNames );

            // In case-insensitive languages, a member of the current type gets a 1 appended here
            // before styling.
            fromName = CorrectParamNameForCaseSensiveLanguages( elementToGetNameFrom, fromName );

            string paramNameFormat;
            // The template depends on the style the name already has, so a name already styled as
            // a field or a parameter is converted from that style rather than from a local's.
            if ( CodeRush.CodeStyle.HasFieldStyle( fromName ) )
                paramNameFormat = CodeRush.Strings.Get( "PropertyNameFromField", fromName );
            else if ( CodeRush.CodeStyle.HasParamStyle( fromName ) )
                paramNameFormat = CodeRush.Strings.Get( "PropertyNameFromParam", fromName );
            else
                paramNameFormat = CodeRush.Strings.Get( "PropertyNameFromLocal", fromName );

            string paramName = CodeRush.Strings.Get( "FormatParamName", paramNameFormat );
            if ( !CodeRush.Language.IsKeyword( paramName ) && !CodeRush.Language.IsBuiltInType( paramName ) )
            {
                // Uniqueness is checked and recorded on the plain name, before any link or field
                // wrapping is added.
                paramName = GetUniqueName( paramName, paramNames );
                paramNames.Add( paramName );
                // Links are applied first, so a field command, when used, encloses the link
                // command.
                if ( _UseLinks )
                    paramName = WrapInLinkTextCommand( paramName );

                if ( _UseTextFields )
                {
                    paramName = WrapInFieldTextCommand( paramName );
                    // Only the first parameter of the run gets the caret before it and the block
                    // anchor after it.
                    if ( _ParamsAdded == 0 )
                        return TextCommands.Caret + paramName + TextCommands.BlockAnchor;
                }
                return paramName;
            }

            return GetDefaultParamName( paramNames );
        }

        /// <summary>
        /// Names the parameter after the argument: a reference or a call gives its own name, an
        /// enum value gives its enum's name (Color.Red gives color), anything else a numbered
        /// default name.
        /// </summary>
        static string GetParamName( ArrayList paramNames, Expression expression, bool isEnum )
        {
            LanguageElement nameSource = expression;
            // For ref or out arguments, the name comes from the inner expression.
            ArgumentDirectionExpression direction = expression as ArgumentDirectionExpression;
            if ( direction != null )
                nameSource = direction.Expression;

            ReferenceExpressionBase reference = nameSource as ReferenceExpressionBase;
            // Only a qualifier that is itself a reference counts; an enum value with any other
            // qualifier keeps its own name.
            if ( isEnum && reference != null && reference.Qualifier is ReferenceExpressionBase )
                nameSource = reference.Qualifier;

            // Literals and other expressions give no name, so ConvertToParamName falls back to a
            // numbered default such as param1.
            if ( !( nameSource is ReferenceExpressionBase ) && !( nameSource is MethodCallExpression ) )
                nameSource = null;
            return ConvertToParamName( paramNames, nameSource );
        }

        /// <summary>
        /// Appends 1 to sourceName when, in a case-insensitive language, the name refers to a
        /// non-local member whose declaring type Is the type that contains the reference; otherwise
        /// sourceName is returned unchanged. This keeps the parameter distinct from that member
        /// where case is ignored.
        /// </summary>
        static string CorrectParamNameForCaseSensiveLanguages( LanguageElement elementToGetNameFrom, string sourceName )
        {
            if ( !( elementToGetNameFrom is ReferenceExpressionBase ) && !( elementToGetNameFrom is MethodCallExpression ) )
                return sourceName;

            string languageID = ParserServices.LanguageService.GetLanguageID( elementToGetNameFrom );
            if ( string.IsNullOrEmpty( languageID ) )
                return sourceName;

            if ( ParserServices.LanguageService.IsCaseSensitiveLanguage( languageID ) )
                return sourceName;

            TypeDeclaration parentType = elementToGetNameFrom.GetParentTypeDeclaration() as TypeDeclaration;
            if ( parentType == null )
                return sourceName;

            IMemberElement declaration = elementToGetNameFrom.GetDeclaration( false ) as IMemberElement;
            if ( declaration == null )
                return sourceName;

            // the name is a local name
            if ( ElementFilters.IsLocal( declaration ) )
                return sourceName;
            ITypeElement declarationParentType = declaration.ParentType;
            if ( declarationParentType == null )
                return sourceName;

            if ( declarationParentType.Is( parentType ) )
                sourceName += 1;

            return sourceName;
        }

        /// <summary>
        /// Produces param1, param2 and so on from the shared counter, formatted with the parameter
        /// style and made unique. The counter rises on every call, even when GetUniqueName adds a
        /// suffix.
        /// </summary>
        private static string GetDefaultParamName( ArrayList paramNames )
        {
            string index = ( ++_ParamIndex ).ToString();
            string paramName = CodeRush.Strings.Get( "FormatParamName", "param" + index );
            paramName = GetUniqueName( paramName, paramNames );
            paramNames.Add( paramName );
            if ( _UseLinks )
                paramName = WrapInLinkTextCommand( paramName );

            if ( _UseTextFields )
            {
                paramName = WrapInFieldTextCommand( paramName );
                // This is the same first-parameter caret and anchor marking as in
                // ConvertToParamName.
                if ( index == "1" && _ParamsAdded == 0 )
                    return TextCommands.Caret + paramName + TextCommands.BlockAnchor;
            }

            return paramName;
        }

        /// <summary>
        /// Builds one Param from an argument. The type comes from GetArgumentFullType, with
        /// adjustments for anonymous types and C++ char arrays; the name comes from GetParamName
        /// and the direction from any ref or out wrapper. The parameter is made optional with a
        /// default once an omitted argument has been seen, and every non-null result increments
        /// _ParamsAdded.
        /// </summary>
        static Param GenerateParam( SourceFile targetFile, Expression expression, ArrayList paramNames, ref bool generateOptionalParameter )
        {
            if ( targetFile == null )
                return null;
            if ( expression == null )
                return null;
            if ( paramNames == null )
                return null;

            // An omitted argument shows up either as an element reference with no name or as an
            // EmptyArgumentExpression.
            if ( ( expression is ElementReferenceExpression && string.IsNullOrEmpty( expression.Name ) )
                || expression is EmptyArgumentExpression )
            {
                generateOptionalParameter = true;
            }

            bool isEnum;
            TypeReferenceExpression type = GetArgumentFullType( targetFile, expression, out isEnum );
            // A type that contains an anonymous type is replaced by the language's object type.
            if ( CodeRush.Source.ContainsAnonymousType( type ) )
                type = CodeRush.Language.GetObjectTypeReferenceExpression();

            // In C++, an array of char is rebuilt from a new char reference using the LeftBrace
            // reference kind.
            if ( type != null && ( CodeRush.Language.IsCPlusPlus && type.IsArrayType ) && type.Qualifier != null && type.Qualifier.Name == "char" )
            {
                TypeReferenceExpression innerType = new TypeReferenceExpression( "char" );
                type = new TypeReferenceExpression( innerType, TypeReferenceType.LeftBrace );
            }

            string paramName = GetParamName( paramNames, expression, isEnum );
            Param result = new Param( paramName );
            // GetParamType turns a null type into object, so every generated parameter has a type.
            result.MemberTypeReference = GetParamType( targetFile, type );
            SetParamDirection( result, expression );

            if ( generateOptionalParameter )
            {
                result.IsOptional = true;
                // Reference types default to null in the generated default value.
                result.DefaultValueExpression = StructuralParser.CodeAnalysis.DefaultValueGenerator.GetDefaultInitializerForType( type, StructuralParser.CodeAnalysis.InitialzeOptions.ReferenceAsNull );
            }

            _ParamsAdded++;

            return result;
        }

        /// <summary>
        /// Returns object when either input is null. Otherwise it returns the simplified name, or
        /// the full signature when UseFullTypeName finds that the short name is ambiguous at the
        /// active method.
        /// </summary>
        private static TypeReferenceExpression GetParamType( SourceFile targetFile, TypeReferenceExpression type )
        {
            if ( targetFile == null || type == null )
                return CodeRush.Language.GetObjectTypeReferenceExpression();

            string typeName = SimplifyTypeReference( targetFile, type );
            bool useFullTypeName = UseFullTypeName( type, typeName );
            if ( useFullTypeName )
                return new TypeReferenceExpression( type.FullSignature );
            return new TypeReferenceExpression( typeName );
        }

        /// <summary>
        /// Decides whether the short typeName could bind to a different type at the active method.
        /// A copy of the original reference is placed there to find its namespace, and the short
        /// name is resolved at the same place. Any resolved type in another namespace returns true:
        /// for A.B.Widget, a second Widget in C means the full name is used. Returns false when
        /// there is no active method.
        /// </summary>
        private static bool UseFullTypeName( TypeReferenceExpression type, string typeName )
        {
            if ( type == null )
                return false;

            LanguageElement location = CodeRush.Source.ActiveMethod;
            if ( location == null )
                return false;
            // Cloning means SetParent changes the parent of the copy rather than of the caller's
            // reference.
            TypeReferenceExpression typeReferenceCopy = type.Clone() as TypeReferenceExpression;
            typeReferenceCopy.SetParent( location );
            string fullNamespaceSignature = GetFullNamespaceSignature( typeReferenceCopy );
            TypeReferenceExpression typeReference = new TypeReferenceExpression( typeName );
            typeReference.SetParent( location );
            IElementCollection elements = ParserServices.SourceTreeResolver.ResolveTypes( typeReference, typeName, false );
            // When GetFullNamespaceSignature found no namespace (null), any resolved type that has
            // a parent namespace counts as different.
            foreach ( IElement loopVar in elements )
            {
                ITypeElement typeElement = loopVar as ITypeElement;
                if ( typeElement != null &&
                     typeElement.ParentNamespace != null &&
                     typeElement.ParentNamespace.FullName != fullNamespaceSignature )
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Walks the qualifier chain outward and returns the full signature of the first qualifier
        /// whose declaration is a namespace. For A.B.Widget it returns A.B when A.B resolves to a
        /// namespace; it returns null when no qualifier does.
        /// </summary>
        private static string GetFullNamespaceSignature( TypeReferenceExpression type )
        {
            if ( type == null )
                return null;

            TypeReferenceExpression prevType = type.Qualifier as TypeReferenceExpression;
            TypeReferenceExpression curType = type;
            while ( prevType != null )
            {
                IElement declaration = prevType.GetDeclaration();
                if ( declaration is INamespaceElement )
                    return prevType.FullSignature;

                curType = prevType;
                prevType = prevType.Qualifier as TypeReferenceExpression;
            }

            return null;
        }

        /// <summary>
        /// Returns baseName if it is unused; otherwise it appends the lowest unused number from 1
        /// upward, so with x and x1 taken, x gives x2. Entries are compared through ToString with
        /// ordinal equality, and null inputs give an empty string.
        /// </summary>
        static string GetUniqueName( string baseName, IList list )
        {
            if ( baseName == null )
                return string.Empty;
            if ( list == null )
                return string.Empty;

            int suffixNum = 0;
            string suffix = baseName;
            while ( true )
            {
                bool match = false;
                for ( int i = 0; i < list.Count; i++ )
                {
                    if ( list[ i ].ToString() == suffix )
                    {
                        match = true;
                        break;
                    }
                }

                if ( match )
                    suffixNum++;
                else
                    return suffix;

                suffix = baseName + suffixNum.ToString();
            }
        }

        /// <summary>
        /// Only an ArgumentDirectionExpression sets the direction; any other argument leaves the
        /// parameter's direction as constructed.
        /// </summary>
        static void SetParamDirection( Param param, Expression expression )
        {
            if ( param == null || expression == null )
                return;

            if ( expression is ArgumentDirectionExpression )
                param.Direction = ( ( ArgumentDirectionExpression )expression ).Direction;
        }

        /// <summary>
        /// Surrounds the name with field start and end commands, using the localized prompt.
        /// </summary>
        static string WrapInFieldTextCommand( string name )
        {
            return TextCommands.FieldStart( STR_EnterParameterName ) + name + TextCommands.FieldEnd();
        }

        static string WrapInLinkTextCommand( string name )
        {
            return TextCommands.MultiLink( name );
        }

        /// <summary>
        /// True when element is the very object held as the type of a new expression's ObjectType;
        /// the cast to object makes this a reference comparison.
        /// </summary>
        static bool IsObjectCreationTypeReference( LanguageElement parentElement, LanguageElement element )
        {
            ObjectCreationExpression objectCreation = parentElement as ObjectCreationExpression;
            return objectCreation != null && ( object )objectCreation.ObjectType == element;
        }
        // Getting information

        /// <summary>
        /// Returns the Object type.
        /// </summary>
        public static string GetObjectType()
        {
            TypeReferenceExpression objectTypeReference = CodeRush.Language.GetObjectTypeReferenceExpression();
            return CodeRush.Language.GenerateExpressionCode( objectTypeReference );
        }

        /// <summary>
        /// Returns the void type.
        /// </summary>
        public static string GetVoidType()
        {
            return CodeRush.Language.GetSimpleTypeName( "System.Void" );
        }

        /// <summary>
        /// Gives an implicitly typed lambda parameter a type. A resolved type element becomes a new
        /// reference, an element with a type gives that type, and anything else gives object; the
        /// result is simplified for fileNode.
        /// </summary>
        static TypeReferenceExpression GetLambdaImplicitParamType( SourceFile fileNode, Param param )
        {
            if ( param == null )
                return CodeRush.Language.GetObjectTypeReferenceExpression();

            IElement result = ParserServices.SourceTreeResolver.ResolveElementType( param );
            TypeReferenceExpression type;
            if ( result is ITypeElement )
            {
                type = SourceModelUtils.CreateTypeReference( result as ITypeElement );
                // The new reference is placed in the tree under the parameter before
                // simplification.
                type.SetParent( param );
            }
            else if ( result is IHasType && ( ( IHasType )result ).Type != null )
                type = ( ( IHasType )result ).Type.ToLanguageElement() as TypeReferenceExpression;
            else
                type = CodeRush.Language.GetObjectTypeReferenceExpression();

            return SourceModelUtils.SimplifyTypeReference( fileNode, type );
        }

        /// <summary>
        /// Builds a Func or Action reference from an anonymous method, with the parameter types in
        /// order and then the return type when there is one. (int a, string b) =&gt; a.ToString()
        /// gives a Func over int, string and string. On host versions before VS2008, the
        /// refactoring service's type name is used instead.
        /// </summary>
        static TypeReferenceExpression GetAnonymousMethodExpressionType( AnonymousMethodExpression exp )
        {
            if ( exp == null )
                return CodeRush.Language.GetObjectTypeReferenceExpression();

            if ( CodeRush.VSSettings.VersionLessThan( VisualStudioVersion.VS2008 ) )
                return SimplifyType( exp.FileNode, CodeRush.Refactoring.GetExpressionTypeName( exp ) );

            TypeReferenceExpressionCollection arguments = new TypeReferenceExpressionCollection();
            TypeReferenceExpression returnValueType;
            string delegateName = GetDelegateName( arguments, exp, out returnValueType );
            foreach ( LanguageElement loopVar in exp.Parameters )
            {
                Param param = loopVar as Param;
                if ( param != null )
                {
                    TypeReferenceExpression paramType = null;

                    // Implicitly typed parameters are resolved, and explicitly typed ones are
                    // cloned. A parameter with no type found is left out, which shortens the type
                    // argument list.
                    if ( param is LambdaImplicitlyTypedParam )
                        paramType = GetLambdaImplicitParamType( exp.FileNode, param );
                    else if ( param.MemberTypeReference != null )
                        paramType = param.MemberTypeReference.Clone() as TypeReferenceExpression;

                    if ( paramType != null )
                        arguments.Add( paramType );
                }
            }

            // The return type goes last, matching the Func convention.
            if ( returnValueType != null )
                arguments.Add( returnValueType );

            TypeReferenceExpression expType = new TypeReferenceExpression( delegateName, arguments, SourceRange.Empty );
            return expType;
        }

        /// <summary>
        /// Returns Func when DelegateReturnsValue finds a returned value and Action otherwise; the
        /// return type is handed back through the out parameter.
        /// </summary>
        static string GetDelegateName( TypeReferenceExpressionCollection arguments, AnonymousMethodExpression exp, out TypeReferenceExpression returnValueType )
        {
            returnValueType = null;
            string delegateName;
            bool returnsValue = DelegateReturnsValue( exp, out returnValueType );

            if ( returnsValue )
                delegateName = "Func";
            else
                delegateName = "Action";

            return delegateName;
        }

        /// <summary>
        /// Looks only at the last non-comment node of the body, and an empty body gives false. A
        /// lambda counts as returning a value whenever it has such a node, typed by that node's
        /// expression type. Any other anonymous method returns a value only when that node is a
        /// return statement, typed by the returned expression.
        /// </summary>
        static bool DelegateReturnsValue( AnonymousMethodExpression exp, out TypeReferenceExpression returnValueType )
        {
            returnValueType = null;
            LanguageElement lastChild = null;
            LanguageElementCollection codeNodes = GetCodeNodes( exp.Nodes );
            int count = codeNodes.Count;
            if ( count > 0 )
                lastChild = codeNodes[ count - 1 ];

            if ( lastChild == null )
                return false;

            if ( exp is LambdaExpression && lastChild != null )
            {
                string typeName = CodeRush.Refactoring.GetExpressionTypeName( lastChild as Expression );
                returnValueType = SimplifyType( exp.FileNode, typeName );
                return true;
            }

            if ( lastChild is Return )
            {
                Expression returnValueExpression = ( lastChild as Return ).Expression;
                string typeName = CodeRush.Refactoring.GetExpressionTypeName( returnValueExpression );
                returnValueType = SimplifyType( exp.FileNode, typeName );
                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies the nodes in order, dropping comments, so a trailing comment does not hide the
        /// last statement.
        /// </summary>
        private static LanguageElementCollection GetCodeNodes( NodeList nodeList )
        {
            LanguageElementCollection result = new LanguageElementCollection();
            if ( nodeList == null )
                return result;

            foreach ( LanguageElement loopVar in nodeList )
            {
                if ( !( loopVar is Comment ) )
                    result.Add( loopVar );
            }

            return result;
        }

        /// <summary>
        /// Gives the type of a method-group argument. With no declaration, or on host versions
        /// before VS2008, the resolver's expression type name is used. Otherwise the return type
        /// comes from the declaration or its IHasType type, and a void method with no type gives
        /// plain Action. With a return type, the result is a Func; without one, the argument is
        /// resolved like any other expression.
        /// </summary>
        static TypeReferenceExpression GetMethodGroupType( Expression exp, IElement declaration )
        {
            if ( exp == null )
                return CodeRush.Language.GetObjectTypeReferenceExpression();

            if ( declaration == null )
                return SimplifyType( exp.FileNode, CodeRush.Refactoring.GetExpressionTypeName( exp ) );

            if ( CodeRush.VSSettings.VersionLessThan( VisualStudioVersion.VS2008 ) )
                return SimplifyType( exp.FileNode, CodeRush.Refactoring.GetExpressionTypeName( exp ) );

            TypeReferenceExpressionCollection arguments = new TypeReferenceExpressionCollection();
            TypeReferenceExpression returnValueType = SourceModelUtils.CreateTypeReferenceExpression( declaration );
            if ( returnValueType == null && declaration is IHasType )
            {
                ITypeReferenceExpression declType = ( declaration as IHasType ).Type;
                if ( declType != null )
                    returnValueType = declType.ToLanguageElement() as TypeReferenceExpression;
                else
                {
                    IMethodElement methodElement = declaration as IMethodElement;
                    if ( methodElement != null && methodElement.MethodType == MethodTypeEnum.Void )
                        return new TypeReferenceExpression( "Action" );
                }
            }

            if ( returnValueType != null )
            {
                Method method = declaration.ToLanguageElement() as Method;
                if ( method != null )
                {
                    // Parameter types are added only when the declaration is a Method in the
                    // source tree, so int Parse(string s) gives a Func over string and int. Other
                    // declarations give a Func over the return type alone.
                    foreach ( Param param in method.Parameters )
                        arguments.Add( param.MemberTypeReference.Clone() as Expression );
                }
                arguments.Add( returnValueType );
            }
            else
            {
                bool isEnumElement = false;
                return ResolveArgumentType( exp.FileNode, exp, exp, ref isEnumElement );
            }

            TypeReferenceExpression expType = new TypeReferenceExpression( "Func", arguments, SourceRange.Empty );
            return expType;
        }

        /// <summary>
        /// An element reference counts as a method group only in languages without paren-less
        /// calls, and only when the resolver finds a method declaration. The first declaration
        /// found is returned through method.
        /// </summary>
        static bool IsMethodGroup( Expression exp, out IElement method )
        {
            method = null;

            ElementReferenceExpression elementReference = exp as ElementReferenceExpression;
            if ( elementReference == null )
                return false;

            if ( CodeRush.Language.SupportsParenslessCalls() )
                return false;

            IElementCollection methodDeclarations = ParserServices.SourceTreeResolver.FindMethodDeclarations( elementReference, null, false, false );
            if ( methodDeclarations == null || methodDeclarations.Count == 0 )
                return false;

            method = methodDeclarations[ 0 ] as IMethodElement;
            return method != null;
        }

        /// <summary>
        /// Method calls get no declaration lookup, so their type comes from the expression-type
        /// fallback in the overload below.
        /// </summary>
        private static TypeReferenceExpression ResolveArgumentType( SourceFile targetFile, Expression expression, Expression reference, ref bool isEnumElement )
        {
            IMemberElement element = null;

            if ( !( reference is MethodCallExpression ) )
                element = ParserServices.SourceTreeResolver.FindFirstDeclaration( reference ) as IMemberElement;
            return ResolveArgumentType( targetFile, expression, element, ref isEnumElement );
        }

        /// <summary>
        /// The type a parameter needs to take this argument. A ref or out argument is read
        /// through its direction; an anonymous method or lambda gives its delegate type, a method
        /// group its Func or Action, and anything else the type of what it refers to.
        /// </summary>
        static TypeReferenceExpression GetArgumentFullType( SourceFile targetFile, Expression expression, out bool isEnum )
        {
            isEnum = false;
            Expression reference = expression;
            ArgumentDirectionExpression direction = expression as ArgumentDirectionExpression;
            // A direction wrapper with no inner expression is kept as the reference.
            if ( direction != null && direction.Expression != null )
                reference = direction.Expression;

            AnonymousMethodExpression anonymousMethod = reference as AnonymousMethodExpression;
            if ( anonymousMethod != null )
                return GetAnonymousMethodExpressionType( anonymousMethod );

            IElement method;
            if ( IsMethodGroup( reference, out method ) )
                return GetMethodGroupType( reference, method );

            // A reference to an implicitly typed lambda parameter takes that parameter's inferred
            // type.
            LambdaImplicitlyTypedParam lambdaParam = reference.GetDeclaration( false ) as LambdaImplicitlyTypedParam;
            if ( lambdaParam != null )
                return GetLambdaImplicitParamType( targetFile, lambdaParam );

            return ResolveArgumentType( targetFile, expression, reference, ref isEnum );
        }

        /// <summary>
        /// The declaration's type; an enum value gives its enum type and sets isEnumElement. With
        /// no declaration the resolver's type of the expression is used, and object when that
        /// fails too.
        /// </summary>
        private static TypeReferenceExpression ResolveArgumentType( SourceFile targetFile, Expression expression, IMemberElement element, ref bool isEnumElement )
        {
            TypeReferenceExpression type = null;
            if ( element != null && element.ElementType == LanguageElementType.EnumElement && element.ParentType != null )
            {
                isEnumElement = true;
                // For an enum value, the type is the enum that declares it, so Color.Red gives
                // Color.
                type = SourceModelUtils.CreateTypeReference( element.ParentType );
            }
            else if ( element != null )
                type = SourceModelUtils.CreateTypeReferenceExpression( element );

            if ( type == null && expression != null )
            {
                IElement expressionType = CodeRush.Refactoring.GetExpressionType( expression );
                if ( expressionType != null )
                    type = SourceModelUtils.CreateTypeReferenceExpression( expressionType, true );
            }
            if ( type == null )
                return CodeRush.Language.GetObjectTypeReferenceExpression();
            // Simplifying for the target file shortens the name where that file's context allows
            // it.
            return SourceModelUtils.SimplifyTypeReference( targetFile, type );
        }

        /// <summary>
        /// Finds the delegate type a lambda argument is passed as. The lambda's parent must be a
        /// call with a source and arguments that resolves to exactly one method. Type inference
        /// then gives the parameter type at the lambda's position, and TypeInferenceHelper turns it
        /// into a delegate. Any failed step, including a call with more than one candidate method,
        /// gives null.
        /// </summary>
        private static IDelegateElement GetLambdaDelegate( IAnonymousMethodExpression lambda )
        {
            if ( lambda == null )
                return null;

            IWithSource parentMethodCall = lambda.Parent as IWithSource;
            if ( parentMethodCall == null )
                return null;

            IExpression source = parentMethodCall.Source;
            if ( source == null )
                return null;

            IWithArguments withArguments = lambda.Parent as IWithArguments;
            if ( withArguments == null || withArguments.Args == null )
                return null;

            IElementCollection methodDeclarations = ParserServices.SourceTreeResolver.FindMethodDeclarations( source, withArguments.Args, false, false );
            if ( methodDeclarations == null || methodDeclarations.Count != 1 )
                return null;

            TypeInferenceContext context = new TypeInferenceContext( ParserServices.SourceTreeResolver, methodDeclarations[ 0 ] as IMemberElement, withArguments.Args );
            ITypeReferenceExpression parameterTypeRef = context.GetParameterTypeForArgument( lambda );
            if ( parameterTypeRef == null )
                return null;

            return TypeInferenceHelper.GetLambdaDelegate( ParserServices.SourceTreeResolver, parameterTypeRef );
        }

        /// <summary>
        /// Returns the delegate's Type as a new type reference expression, or null when no delegate
        /// or type is found.
        /// </summary>
        private static Expression ResolveLambdaReturnType( IAnonymousMethodExpression lambda )
        {
            IDelegateElement lambdaDelegate = GetLambdaDelegate( lambda );
            if ( lambdaDelegate == null )
                return null;

            ITypeReferenceExpression typeRef = lambdaDelegate.Type;
            if ( typeRef == null )
                return null;

            return SourceModelUtils.CreateTypeReferenceExpression( typeRef );
        }

        /// <summary>
        /// Infers an implicit lambda parameter's type by position. The lambda is activated with the
        /// delegate's parameter types, and the parameter at the same index in the result is read.
        /// For (a, b) passed as a Func over int, string and bool, b gets string.
        /// </summary>
        private static IElement ResolveLambdaParamType( ILambdaImplicitlyTypedParam lambdaParam )
        {
            if ( lambdaParam == null )
                return null;

            IAnonymousMethodExpression lambda = lambdaParam.Parent as IAnonymousMethodExpression;
            if ( lambda == null || lambda.Parameters == null )
                return null;

            // A parameter not found in its lambda's list gives -1 and so null.
            int paramIndex = lambda.Parameters.IndexOf( lambdaParam );
            if ( paramIndex < 0 )
                return null;

            IDelegateElement lambdaDelegate = GetLambdaDelegate( lambda );
            if ( lambdaDelegate == null )
                return null;

            IAnonymousMethodExpression delegateLambda = TypeInferenceHelper.ActivateLambdaExpression( lambda, TypeInferenceHelper.GetParameterTypes( lambdaDelegate.Parameters ) ) as IAnonymousMethodExpression;
            if ( delegateLambda == null || delegateLambda.Parameters == null || delegateLambda.Parameters.Count <= paramIndex )
                return null;

            IHasType parameter = delegateLambda.Parameters[ paramIndex ];
            if ( parameter == null )
                return null;

            return parameter.Type;
        }

        /// <summary>
        /// Joins names up the chain of enclosing types with dots, so Inner nested in Outer gives
        /// Outer.Inner. It stops at the first parent that is not a type, so namespaces are not
        /// included.
        /// </summary>
        static string GetFullTypeName( IElement element )
        {
            if ( element == null )
                return null;

            if ( element.Parent != null && element.Parent is ITypeElement )
            {
                return string.Format( "{0}.{1}",
                                      GetFullTypeName( element.Parent ),
                                      element.Name );
            }
            return element.Name;
        }

        /// <summary>
        /// Returns the type of an assignment's target, tried in this order. A null side gives void,
        /// and a negated right side gives boolean. When the element lies in the left side and the
        /// right side is a new expression, the created type is used. After that come the declared
        /// variable type, the type the left side resolves to, and finally the resolver's type of
        /// the right side.
        /// </summary>
        public static string GetAssignmentType( Expression leftSide, Expression rightSide, bool insideLeftSide )
        {
            if ( leftSide == null || rightSide == null )
                return STR_Void;

            if ( rightSide is LogicalInversion )
                return CodeRush.Language.GetSimpleTypeName( STR_SystemBoolean );

            if ( insideLeftSide && rightSide is ObjectCreationExpression )
                return CodeRush.Language.GenerateExpressionCode( ( rightSide as ObjectCreationExpression ).ObjectType as Expression );

            string declarationType = GetAssignmentTypeFromDeclaration( leftSide );
            if ( !string.IsNullOrEmpty( declarationType ) )
                return declarationType;

            IElement declaration = leftSide.Resolve( ParserServices.SourceTreeResolver );
            if ( declaration != null )
            {
                TypeReferenceExpression type = SourceModelUtils.CreateTypeReferenceExpression( declaration );
                return SimplifyTypeReference( leftSide.FileNode, type );
            }

            return GetElementTypeFromResolver( rightSide );
        }

        /// <summary>
        /// Only a left side declared by a variable declaration statement gives a type here; calls
        /// are excluded from the start.
        /// </summary>
        private static string GetAssignmentTypeFromDeclaration( Expression leftSide )
        {
            if ( leftSide == null || leftSide is IMethodCallExpression )
                return null;
            IVariableDeclarationStatement variableDeclaration = leftSide.GetDeclaration() as IVariableDeclarationStatement;

            if ( variableDeclaration == null )
                return null;
            Variable variable = variableDeclaration.ToLanguageElement() as Variable;
            if ( variable == null )
                return null;
            return CodeRush.Language.GenerateExpressionCode( variable.MemberTypeReference as Expression );
        }

        /// <summary>
        /// Splits a relational operation or an assignment expression into its two sides; both stay
        /// null for any other parent.
        /// </summary>
        public static void GetRelationalLeftRightExpressions( LanguageElement parent, out Expression leftSide, out Expression rightSide )
        {
            leftSide = null;
            rightSide = null;
            if ( parent == null )
                return;

            if ( parent is RelationalOperation )
            {
                leftSide = ( parent as RelationalOperation ).LeftSide;
                rightSide = ( parent as RelationalOperation ).RightSide;
                return;
            }
            if ( parent is AssignmentExpression )
            {
                leftSide = ( parent as AssignmentExpression ).LeftSide;
                rightSide = ( parent as AssignmentExpression ).RightSide;
            }
        }

        /// <summary>
        /// Returns the expression that is forming part of this relational operator.
        /// (Returns the left of the equals if not the left, right if is left)
        /// </summary>
        public static Expression GetRelationalSecondExpression( LanguageElement element )
        {
            if ( element == null )
                return null;

            LanguageElement parent = element.Parent;
            Expression leftSide, rightSide;
            GetRelationalLeftRightExpressions( parent, out leftSide, out rightSide );

            if ( leftSide == null || rightSide == null )
                return null;

            // Ranges are compared, not references, so for x == y this returns x when called on y
            // and y when called on x.
            if ( leftSide.Range != element.Range )
                return leftSide;

            return rightSide;
        }

        /// <summary>
        /// Resolves the whole binary operator expression the element is an operand of and returns
        /// that type. Returns void when the parent is not a binary operator or nothing resolves.
        /// </summary>
        public static string GetElementTypeFromBinaryOperator( LanguageElement element )
        {
            if ( element == null )
                return STR_Void;

            BinaryOperatorExpression binaryOperator = element.Parent as BinaryOperatorExpression;
            if ( binaryOperator == null )
                return STR_Void;

            IElement declaration = ( ( Expression )binaryOperator ).Resolve( ParserServices.SourceTreeResolver );

            if ( declaration == null )
                return STR_Void;

            TypeReferenceExpression type = SourceModelUtils.CreateTypeReferenceExpression( declaration, true );

            if ( type == null )
                return STR_Void;

            return CodeRush.Language.GenerateExpressionCode( type );
        }

        /// <summary>
        /// Returns void inside any foreach. A variable initializer gives its declared type. An
        /// enclosing assignment statement, or the element itself as an assignment expression, goes
        /// to GetAssignmentType, which is told whether the element sits in the left side.
        /// </summary>
        public static string GetElementTypeFromAssignment( LanguageElement element )
        {
            if ( element == null )
                return STR_Void;

            // Any element within a foreach gets void here, leaving the other lookups in
            // GetElementType to decide.
            if ( element.GetParent( LanguageElementType.ForEach ) != null )
                return STR_Void;

            InitializedVariable variable = element.Parent as InitializedVariable;
            if ( variable != null )
                return CodeRush.Language.GenerateExpressionCode( variable.MemberTypeReference as Expression );

            Assignment parentAssignment = element.GetParent( LanguageElementType.Assignment ) as Assignment;
            if ( parentAssignment != null )
            {
                bool isLeftSide = parentAssignment.LeftSide.Range.Contains( element.Range );
                return GetAssignmentType( parentAssignment.LeftSide, parentAssignment.Expression, isLeftSide );
            }

            AssignmentExpression assignmentExpression = element as AssignmentExpression;
            if ( assignmentExpression != null )
            {
                bool isLeftSide = assignmentExpression.LeftSide.Range.Contains( element.Range );
                return GetAssignmentType( assignmentExpression.LeftSide, assignmentExpression.RightSide, isLeftSide );
            }

            return STR_Void;
        }

        /// <summary>
        /// For the expression of a return, this is the enclosing member's type: a generic type is
        /// generated in full, and any other is given as the member's type string. For the
        /// expression of a yield return, it is the first type argument of a generic member type, so
        /// IEnumerable&lt;int&gt; gives int. Otherwise the result is void.
        /// </summary>
        public static string GetElementTypeFromParentMember( LanguageElement element )
        {
            if ( element == null )
                return STR_Void;

            Return ret = element.GetParent( LanguageElementType.Return ) as Return;
            // GetParent finds any enclosing return, so the equality check limits this to the
            // return's own expression.
            if ( ret != null && ret.Expression == element )
            {
                Member parentMethod = element.GetParentMethodOrPropertyOrEvent() as Member;
                if ( parentMethod != null )
                {
                    TypeReferenceExpression methodTypeReference = parentMethod.MemberTypeReference;
                    if ( methodTypeReference != null && methodTypeReference.IsGeneric )
                        return CodeRush.Language.GenerateExpressionCode( methodTypeReference );

                    return parentMethod.MemberType;
                }
            }

            YieldReturn yieldRet = element.GetParent( LanguageElementType.YieldReturn ) as YieldReturn;
            if ( yieldRet != null && yieldRet.Expression == element )
            {
                Member parentMethod = element.GetParentMethodOrPropertyOrEvent() as Member;
                if ( parentMethod != null )
                {
                    TypeReferenceExpression methodTypeReference = parentMethod.MemberTypeReference;
                    if ( methodTypeReference != null && methodTypeReference.IsGeneric )
                        return CodeRush.Language.GenerateExpressionCode( methodTypeReference.TypeArguments[ 0 ] );
                }
            }
            return STR_Void;
        }

        /// <summary>
        /// Gives the expected type of a call argument from the called method's parameter. When the
        /// argument is wrapped by ref or out, is the type of a new expression, or is a binary
        /// operand, the wrapper's parent is taken as the call. The call's own declaration is used
        /// if it resolves; otherwise the first candidate from GetPossibleMethodDeclarations is
        /// used.
        /// </summary>
        public static string GetElementTypeFromParentMethodCall( LanguageElement element )
        {
            if ( element == null )
                return STR_Void;

            LanguageElement parent = element.Parent;

            // Check for definition element pattern - nodes inside the Method Definition
            if ( parent is ArgumentDirectionExpression )
                parent = parent.Parent;
            else if ( IsObjectCreationTypeReference( parent, element ) )
                parent = parent.Parent;
            else if ( parent is BinaryOperatorExpression )
                parent = parent.Parent;

            if ( parent == null )
                return STR_Void;

            if ( IsHasArguments( parent ) )
            {
                IMethodElement method = parent.GetDeclaration( false ) as IMethodElement;

                if ( method == null )
                {
                    IElementCollection methodDeclarations = GetPossibleMethodDeclarations( parent );

                    if ( methodDeclarations != null && methodDeclarations.Count > 0 )
                        method = methodDeclarations[ 0 ] as IMethodElement;
                }

                if ( method != null )
                    return GetArgumentTypeFromMethod( method, parent, element );
            }

            return STR_Void;
        }

        /// <summary>
        /// For one side of a comparison or assignment, returns the type of the other side. That is
        /// its declaration's type signature when it has one, and otherwise the resolver's type name
        /// in the language's simple form.
        /// </summary>
        public static string GetElementTypeFromRelationalOperation( LanguageElement element )
        {
            if ( element == null )
                return STR_Void;

            if ( !( element.Parent is RelationalOperation ) && !( element.Parent is AssignmentExpression ) )
                return STR_Void;

            Expression expression = GetRelationalSecondExpression( element );
            IHasType hasType = CodeRush.Source.GetDeclaration( expression ) as IHasType;
            if ( hasType != null && hasType.Type != null )
                return hasType.Type.FullSignature;

            string typeName = CodeRush.Refactoring.GetExpressionTypeName( expression );
            return CodeRush.Language.GetSimpleTypeName( typeName );
        }

        /// <summary>
        /// Takes the type from the refactoring service. A type reference is generated with
        /// namespaces stripped, and a generic's first type argument becomes an editable text field.
        /// Any other result is the type name, in simple form for built-in types, with namespaces
        /// stripped.
        /// </summary>
        public static string GetElementTypeFromResolver( LanguageElement element )
        {
            if ( element == null )
                return STR_Void;

            Expression expression = element as Expression;
            if ( expression == null )
                return STR_Void;

            IElement exprType = CodeRush.Refactoring.GetExpressionType( expression );
            if ( exprType is ITypeReferenceExpression )
            {
                TypeReferenceExpression typeReference = SourceModelUtils.CreateTypeReferenceExpression( exprType, true );
                if ( typeReference != null && typeReference.IsGeneric )
                {
                    TypeReferenceExpressionCollection typeArgs = typeReference.TypeArguments;
                    if ( typeArgs != null && typeArgs.Count > 0 )
                    {
                        TypeReferenceExpression existingTypeArg = typeArgs[ 0 ];
                        // The first type argument is replaced by a text field that holds its old
                        // name and prompts for a return type.
                        typeArgs[ 0 ] = new TypeReferenceExpression( TextCommands.Field( existingTypeArg.Name, "Enter a valid return type" ) );
                    }
                    typeReference.TypeArguments = typeArgs;
                }

                string typeRefName = CodeRush.Language.GenerateExpressionCode( typeReference );
                return CodeRush.Source.StripNamespace( typeRefName );
            }

            string typeName = CodeRush.Refactoring.GetExpressionTypeName( expression );
            if ( CodeRush.Language.IsBuiltInType( typeName ) )
                return CodeRush.Language.GetSimpleTypeName( typeName );

            return CodeRush.Source.StripNamespace( typeName );
        }

        /// <summary>
        /// Builds a Dictionary reference whose key is the first index argument's type name and
        /// whose value is returnTypeName, so map["a"] with int gives Dictionary&lt;string, int&gt;.
        /// Returns null when there are no index arguments or the key type name is null.
        /// </summary>
        private static TypeReferenceExpression GetDictionaryTypeReference( IndexerExpression indexerExpression, string returnTypeName )
        {
            if ( indexerExpression == null || indexerExpression.Arguments == null || indexerExpression.Arguments.Count == 0 )
                return null;

            TypeReferenceExpression result = new TypeReferenceExpression( "Dictionary" );
            string indexArgTypeName = CodeRush.Refactoring.GetExpressionTypeName( indexerExpression.Arguments[ 0 ] );
            if ( indexArgTypeName == null )
                return null;

            result.AddTypeArgument( new TypeReferenceExpression( indexArgTypeName ) );
            result.AddTypeArgument( new TypeReferenceExpression( returnTypeName ) );
            return result;
        }

        /// <summary>
        /// Returns true for any indexer with at least one argument, except a single int or untyped
        /// index whose returnTypeName ArraySpecifierShouldBeApplied accepts. So a[0] with int stays
        /// an array, and a["k"] becomes a dictionary. dictTypeReference can still be null when the
        /// index type name is not found.
        /// </summary>
        private static bool DictionaryShouldBeApplied( IndexerExpression indexerExpression, string returnTypeName, out TypeReferenceExpression dictTypeReference )
        {
            dictTypeReference = null;
            if ( indexerExpression == null )
                return false;
            if ( indexerExpression.Arguments == null || indexerExpression.Arguments.Count == 0 )
                return false;

            if ( indexerExpression.Arguments.Count == 1 )
            {
                Expression argument = indexerExpression.Arguments[ 0 ];
                IElement argumentType = CodeRush.Refactoring.GetExpressionType( argument );
                if ( argumentType == null || argumentType.FullName == "System.Int32" )
                {
                    if ( ArraySpecifierShouldBeApplied( returnTypeName ) )
                        return false;
                }
            }
            dictTypeReference = GetDictionaryTypeReference( indexerExpression, returnTypeName );
            return true;
        }

        /// <summary>
        /// For an element in a collection initializer, returns the parameter type of the first
        /// single-parameter Add found on the created type, with namespaces stripped. Any failed
        /// step, including the absence of such an Add, gives null.
        /// </summary>
        private static string GetTypeFromCollection( LanguageElement objectInitializerElement )
        {
            if ( objectInitializerElement == null )
                return null;
            ObjectCreationExpression objectCreationExpression = objectInitializerElement.Parent as ObjectCreationExpression;
            if ( objectCreationExpression == null )
                return null;
            TypeReferenceExpression objectType = objectCreationExpression.ObjectType;
            if ( objectType == null )
                return null;

            ITypeElement type = objectType.Resolve( ParserServices.SourceTreeResolver ) as ITypeElement;
            if ( type == null )
                return null;
            IMemberElementCollection methods = type.FindMembers( "Add", true );
            if ( methods == null )
                return null;

            foreach ( IMemberElement member in methods )
            {
                IMethodElement method = member as IMethodElement;
                if ( method != null && method.Parameters.Count == 1 )
                {
                    IParameterElement param = method.Parameters[ 0 ];
                    TypeReferenceExpression paramTypeExpression = SourceModelUtils.CreateTypeReferenceExpression( param.Type );
                    string paramTypeName = CodeRush.Language.GenerateExpressionCode( paramTypeExpression );
                    return CodeRush.Source.StripNamespace( paramTypeName );
                }
            }
            return null;
        }

        /// <summary>
        /// Outcome of the array-initializer lookup; Success means the out result holds a non-empty
        /// type name.
        /// </summary>
        private enum GetTypeResult
        {
            Success,
            Failure
        }

        /// <summary>
        /// For an element of an array initializer, returns the array's element type: the created
        /// base type, with one array level removed when it is itself an array. If that gives
        /// nothing and the array is returned, the element type of the returning member's type is
        /// used. So new int[] { x } gives int.
        /// </summary>
        private static GetTypeResult GetElementTypeFromArrayInitializerExpression( LanguageElement parent, out string result )
        {
            result = string.Empty;
            ArrayCreateExpression array = parent.Parent as ArrayCreateExpression;
            if ( array != null && array.BaseType != null )
            {
                bool isArrayType = false;
                TypeReferenceExpression typeRef = array.BaseType.Clone() as TypeReferenceExpression;
                if ( typeRef != null )
                {
                    if ( typeRef.IsArrayType )
                    {
                        isArrayType = true;
                        typeRef = typeRef.BaseType;
                    }

                    if ( typeRef != null )
                        result = CodeRush.Language.GenerateElement( typeRef as LanguageElement );
                }

                // The fallback through the returning member applies only when isArrayType was set,
                // because it takes the base type of the member's type.
                if ( string.IsNullOrEmpty( result ) )
                {
                    Return ret = ( ( LanguageElement )array ).Parent as Return;
                    if ( ret != null )
                    {
                        Member member = ( ( LanguageElement )ret ).GetParentMethodOrProperty() as Member;
                        if ( member != null && member.MemberTypeReference != null )
                        {
                            TypeReferenceExpression typeRef2 = member.MemberTypeReference.Clone() as TypeReferenceExpression;
                            if ( typeRef2 != null && isArrayType )
                            {
                                typeRef2 = typeRef2.BaseType;
                                if ( typeRef2 != null )
                                    result = CodeRush.Language.GenerateExpressionCode( typeRef2 );
                            }
                        }
                    }
                }
            }
            if ( !string.IsNullOrEmpty( result ) )
                return GetTypeResult.Success;

            return GetTypeResult.Failure;
        }

        /// <summary>
        /// Returns true for a type that has no indexed property, or for a name that finds no type
        /// but is built in. Returns false for an empty name, an unknown name that is not built in,
        /// and a type with an indexer.
        /// </summary>
        private static bool ArraySpecifierShouldBeApplied( string result )
        {
            if ( string.IsNullOrEmpty( result ) )
                return false;

            ITypeElement type = CodeRush.Source.FindType( result );
            if ( type == null )
                return CodeRush.Language.IsBuiltInType( result );

            IMemberElementCollection members = type.Members;
            foreach ( IMemberElement member in members )
            {
                IPropertyElement prop = member as IPropertyElement;
                if ( prop != null && prop.IsIndexed )
                    return false;
            }
            return true;
        }

        /// <summary>
        /// For an element reference inside a member initializer, returns the type the initializer
        /// resolves to, simplified for the file. Any other element, or one with no enclosing member
        /// initializer, gives void.
        /// </summary>
        private static string GetElementTypeFromMemberInitializerAssignment( LanguageElement element )
        {
            if ( element == null || !( element is ElementReferenceExpression ) )
                return STR_Void;

            MemberInitializerExpression mie = element.GetParent( LanguageElementType.MemberInitializerExpression ) as MemberInitializerExpression;

            if ( mie == null )
                return STR_Void;

            // The member initializer is resolved with a new SourceTreeResolver instance rather
            // than the shared one used elsewhere.
            IElement declaration = ( ( Expression )mie ).Resolve( new SourceTreeResolver() );
            if ( declaration == null )
                return STR_Void;

            TypeReferenceExpression type = SourceModelUtils.CreateTypeReferenceExpression( declaration );
            return SimplifyTypeReference( element.FileNode, type );
        }

        /// <summary>
        /// A type is known when it is neither empty nor void; object counts as known here.
        /// </summary>
        static bool IsKnownType( string type )
        {
            return !string.IsNullOrEmpty( type ) && type != STR_Void;
        }

        /// <summary>
        /// The type an element is expected to have, read from where it stands: a member initializer's own, an array or
        /// collection initializer, a member initializer, a call argument, a return, an assignment,
        /// a comparison or a binary operator, in that order; else the resolver's type of the
        /// element itself. Void when none gives a type.
        /// </summary>
        public static string GetElementType( LanguageElement element )
        {
            if ( element == null )
                return STR_Void;

            // A member initializer has its member's type, or, while that member is undeclared, its value's.
            MemberInitializerExpression memberInitializer = element as MemberInitializerExpression;
            if ( memberInitializer != null && memberInitializer.Value != null )
                return GetElementTypeFromResolver( CodeRush.Refactoring.GetExpressionType( memberInitializer ) == null ? memberInitializer.Value : memberInitializer );
            LanguageElement parent = element.Parent;
            string result;
            // A failed array lookup falls through to the other lookups instead of returning.
            if ( parent is ArrayInitializerExpression && GetElementTypeFromArrayInitializerExpression( parent, out result ) == GetTypeResult.Success )
                return result;
            if ( parent is ObjectInitializerExpression )
            {
                result = GetTypeFromCollection( parent );
                if ( IsKnownType( result ) )
                    return result;
            }

            // Each later lookup runs only when the earlier ones gave an empty string or void, so
            // the first context that yields a type wins; an argument that is also compared is
            // typed from the call.
            result = GetElementTypeFromMemberInitializerAssignment( element );
            if ( IsKnownType( result ) )
                return result;
            result = GetElementTypeFromParentMethodCall( element );
            if ( IsKnownType( result ) )
                return result;
            result = GetElementTypeFromParentMember( element );
            if ( IsKnownType( result ) )
                return result;
            result = GetElementTypeFromAssignment( element );
            if ( IsKnownType( result ) )
                return result;
            result = GetElementTypeFromRelationalOperation( element );
            if ( IsKnownType( result ) )
                return result;
            result = GetElementTypeFromBinaryOperator( element );
            if ( IsKnownType( result ) )
                return result;
            result = GetElementTypeFromResolver( element );
            // Anything the resolver leaves empty becomes void, so callers never get an empty
            // string.
            return IsKnownType( result ) ? result : STR_Void;
        }

        /// <summary>
        /// When lookDeeper is set and a reference's own type is void or object, other references
        /// with the same name in the enclosing method or accessor are typed in order, and the first
        /// more specific type is returned. So x passed elsewhere as an int argument types x as int.
        /// </summary>
        [EditorBrowsable( EditorBrowsableState.Never )]
        public static string GetElementType( LanguageElement element, bool lookDeeper )
        {
            string type = GetElementType( element );
            if ( lookDeeper && element is ElementReferenceExpression && IsObjectOrVoidType( type ) )
            {
                LanguageElement searchScope = element.GetParentMethodOrAccessor();
                LanguageElementCollection references = FindAllElementReferencesByName( searchScope, element.Name );
                foreach ( LanguageElement loopVar in references )
                {
                    // The element itself is skipped by comparing ranges.
                    if ( loopVar.Range != element.Range )
                    {
                        string loopVarType = GetElementType( loopVar );
                        if ( !string.IsNullOrEmpty( loopVarType ) && !IsObjectOrVoidType( loopVarType ) )
                            return loopVarType;
                    }
                }
            }
            return type;
        }

        /// <summary>
        /// Only attributes, object creations, and method or base-method invocations count, and only
        /// when they also implement IHasArguments.
        /// </summary>
        private static bool IsHasArguments( LanguageElement element )
        {
            LanguageElementType type = element.ElementType;
            if ( element is IHasArguments )
            {
                switch ( type )
                {
                    case LanguageElementType.Attribute:
                    case LanguageElementType.ObjectCreationExpression:
                    case LanguageElementType.MethodInvokeExpression:
                    case LanguageElementType.BaseMethodInvokeExpression:
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the type of the parameter at the element's argument position. The argument count
        /// must equal the parameter count, with one extra for an extension method's this parameter,
        /// which also shifts the index by one. For s.Foo(x) against Foo(this string s, int x), x
        /// maps from index 0 to parameter 1. When counts or position do not match, the result is
        /// empty.
        /// </summary>
        private static string GetArgumentTypeFromMethod( IMethodElement methodElement, LanguageElement methodCall, LanguageElement element )
        {
            if ( methodElement == null || methodCall == null )
                return string.Empty;

            ExpressionCollection parameters = ( methodCall as IHasArguments ).Arguments;
            int methodParamCount = methodElement.Parameters.Count;
            int parameterExpressionCount = parameters.Count;

            bool isExtensionMethod = methodElement.IsExtensionMethod();
            if ( isExtensionMethod )
                parameterExpressionCount++;

            if ( parameters != null && methodParamCount == parameterExpressionCount )
            {
                int targetIndex = -1;

                LanguageElement parent = element.Parent;

                // Check for definition element pattern - nodes inside the Method Definition
                if ( parent is ArgumentDirectionExpression || IsObjectCreationTypeReference( parent, element ) || parent is BinaryOperatorExpression )
                    targetIndex = parameters.IndexOf( element.Parent );
                else
                    targetIndex = parameters.IndexOf( element );

                if ( targetIndex >= 0 )
                {
                    if ( isExtensionMethod )
                        targetIndex++;

                    ITypeReferenceExpression paramType = methodElement.Parameters[ targetIndex ].Type;
                    // A type parameter of the method itself, or of its declaring type, is replaced
                    // through GetFromTypeParameter by the explicit type argument of the call.
                    if ( paramType.IsTypeParameter( methodElement ) )
                        return GetFromTypeParameter( element.FileNode, methodCall, methodElement, paramType );
                    else if ( paramType.IsTypeParameter( methodElement.ParentType ) )
                        return GetFromTypeParameter( element.FileNode, methodCall, methodElement.ParentType, paramType );

                    if ( paramType != null )
                    {
                        // A parameter type that resolves to a declaration is rebuilt from that
                        // declaration; otherwise it is simplified as written.
                        IElement declaration = paramType.Resolve( ParserServices.SourceTreeResolver );
                        if ( declaration != null )
                        {
                            TypeReferenceExpression typeRef = SourceModelUtils.CreateTypeReferenceExpression( declaration );
                            return SimplifyTypeReference( methodCall.FileNode, typeRef );
                        }
                    }

                    return SimplifyTypeReference( methodCall.FileNode, paramType );
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Built-in names are put in the language's simple form, and namespaces are stripped for
        /// the file before the name is wrapped in a new reference.
        /// </summary>
        private static TypeReferenceExpression SimplifyType( SourceFile sourceFile, string typeName )
        {
            string name;
            if ( CodeRush.Language.IsBuiltInType( typeName ) )
                name = CodeRush.Language.GetSimpleTypeName( typeName );
            else
                name = typeName;

            name = CodeRush.Source.StripNamespace( sourceFile, name );
            return new TypeReferenceExpression( name );
        }

        private static string SimplifyTypeReference( SourceFile sourceFile, ITypeReferenceExpression typeRef )
        {
            // Converts the interface reference to a concrete expression so that the overload below
            // can simplify it.
            TypeReferenceExpression typeReference = SourceModelUtils.CreateTypeReferenceExpression( typeRef );
            return SimplifyTypeReference( sourceFile, typeReference );
        }

        private static string SimplifyTypeReference( SourceFile sourceFile, TypeReferenceExpression typeRef )
        {
            // Simplifies for the file, generates language code, and strips any remaining namespace
            // from the text.
            TypeReferenceExpression simplifiedType = SourceModelUtils.SimplifyTypeReference( sourceFile, typeRef );
            string typeRefName = CodeRush.Language.GenerateExpressionCode( simplifiedType );
            return CodeRush.Source.StripNamespace( typeRefName );
        }

        /// <summary>
        /// Replaces a type parameter with the matching explicit type argument. The parameter's
        /// index among the generic element's type parameters picks the argument from the call, or
        /// from the created type of a new expression, so Foo&lt;int&gt;(x) with Foo&lt;T&gt;(T
        /// value) gives int. Any mismatch, including a call with no explicit type arguments or a
        /// different count, gives the parameter as written, such as T.
        /// </summary>
        private static string GetFromTypeParameter( SourceFile sourceFile, LanguageElement methodCall, IGenericElement genericElement, ITypeReferenceExpression paramType )
        {
            if ( methodCall == null || genericElement == null || paramType == null )
                return SimplifyTypeReference( sourceFile, paramType );

            ITypeParameter paramDeclaration = paramType.GetDeclaration( false ) as ITypeParameter;
            if ( paramDeclaration == null )
                return SimplifyTypeReference( sourceFile, paramType );

            ITypeParameterCollection typeParameters = genericElement.TypeParameters;
            if ( typeParameters == null || typeParameters.Count == 0 )
                return SimplifyTypeReference( sourceFile, paramType );

            int index = typeParameters.IndexOf( paramDeclaration );
            if ( index < 0 )
                return SimplifyTypeReference( sourceFile, paramType );

            IGenericExpression genericElementReference = methodCall as IGenericExpression;
            if ( genericElementReference == null )
            {
                IObjectCreationExpression objectCreation = methodCall as IObjectCreationExpression;
                if ( objectCreation != null )
                    genericElementReference = objectCreation.ObjectType;
            }

            if ( genericElementReference == null )
                return SimplifyTypeReference( sourceFile, paramType );

            ITypeReferenceExpressionCollection argList = genericElementReference.TypeArguments;
            if ( argList == null || argList.Count != typeParameters.Count )
                return SimplifyTypeReference( sourceFile, paramType );

            ITypeReferenceExpression argTypeRef = argList[ index ];
            return SimplifyTypeReference( sourceFile, argTypeRef );
        }

        /// <summary>
        /// Returns candidate declarations for a call. For a new expression, the created type's
        /// non-static constructors taking exactly as many parameters as there are arguments are
        /// returned if any exist. Otherwise, and for all other calls, the resolver searches for
        /// methods from the call's source and arguments.
        /// </summary>
        private static IElementCollection GetPossibleMethodDeclarations( LanguageElement methodCall )
        {
            if ( methodCall == null )
                return IElementCollection.Empty;

            IExpression element;

            // For a method invoke expression, the first child node stands for the called member.
            if ( methodCall.ElementType == LanguageElementType.MethodInvokeExpression )
                element = methodCall.Nodes[ 0 ] as IExpression;
            else
                element = methodCall as IExpression;

            ExpressionCollection withArguments = ( methodCall as IHasArguments ).Arguments;
            // Verify constructor
            if ( methodCall is IObjectCreationExpression )
            {
                ITypeReferenceExpression objectType = ( methodCall as IObjectCreationExpression ).ObjectType;
                if ( objectType != null )
                {

                    ITypeElement typeElem = objectType.Resolve( ParserServices.SourceTreeResolver ) as ITypeElement;
                    if ( typeElem != null )
                    {
                        IMemberElementCollection memberCollection = typeElem.FindMembers( typeElem.Name, ElementFilters.Constructor, false );
                        if ( memberCollection != null )
                        {
                            IElementCollection matchingConstructorCollection = new IElementCollection();
                            foreach ( IMethodElement constructorInstance in memberCollection )
                            {
                                if ( !constructorInstance.IsStatic && constructorInstance.Parameters.Count == withArguments.Count )
                                    matchingConstructorCollection.Add( constructorInstance );
                            }

                            if ( matchingConstructorCollection.Count > 0 )
                                return matchingConstructorCollection;
                        }
                    }
                }
            }

            ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
            // A method call expression is searched by its Source, and any other element by itself.
            return resolver.FindMethodDeclarations( element is IMethodCallExpression ? ( element as IMethodCallExpression ).Source : element, ( IExpressionCollection )withArguments, false, false );
        }

        /// <summary>
        /// Returns all distinct parameter types an argument could take across the candidate
        /// overloads, in candidate order, so an argument to Foo(int) and Foo(string) gives int and
        /// string. When candidates exist but none matches, the array is empty. When the parent is
        /// not a call or no candidate is found, the array holds the single GetElementType result.
        /// </summary>
        public static string[] GetElementTypes( LanguageElement element )
        {
            if ( element == null )
                return new string[] { STR_Void };

            LanguageElement parent = element.Parent;

            if ( parent == null )
                return new string[] { STR_Void };

            if ( IsHasArguments( parent ) )
            {
                List<string> paramTypes = new List<string>();

                IElementCollection methodDeclarations = GetPossibleMethodDeclarations( parent );

                if ( methodDeclarations != null && methodDeclarations.Count > 0 )
                {
                    foreach ( IElement obj in methodDeclarations )
                    {
                        IMethodElement method = obj as IMethodElement;
                        if ( method != null )
                        {
                            string paramType = GetArgumentTypeFromMethod( method, parent, element );
                            if ( !string.IsNullOrEmpty( paramType ) && !paramTypes.Contains( paramType ) )
                                paramTypes.Add( paramType );
                        }
                    }
                    return paramTypes.ToArray();
                }
            }
            return new string[] { GetElementType( element ) };
        }
    }
}
