/*
 * Parses C++ member declarations, including managed-style properties, events, finalizers and
 * generic constraints, and builds code elements from them. The code covers accessor sections,
 * member declarators (which become methods, accessors, variables or bit fields), base-class lists,
 * constructor initializer entries, template and generic parameters, and constraint clauses. Each
 * routine checks the lookahead token la and consumes tokens with Get or Expect, so tToken is
 * always the last token consumed; input it does not expect goes to SynErr with a code specific to
 * that routine. MemberDeclarator opens each new method or accessor as the current Context while
 * its body is parsed, then closes it and widens its range using shared fields such as
 * StorageClassRange and _MethodTypeRange. ConstraintClause writes onto type parameters already
 * held in _GenericModifier, so generic parameters must be parsed before their constraint clauses.
 */
using System;
using System.Resources;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using TelraTro.VariableParametrs;
namespace TelraTro.CppParser
{
    public partial class ParserCpp : CppParserBase {
        /// <summary>
        /// Parses a chain of accessor entries by recursion. Each entry is either a visibility label
        /// followed by token type 16 or an accessor declaration, and the routine recurses while the
        /// lookahead is in set 75. An entry that matches neither start set reports error 346 and
        /// ends the chain.
        /// </summary>
        void AccessorSpecification() {
            if (base.StartOf(45)) {
                MemberVisibilityAccessSpecifier();
                base.Expect(16);
                if (base.StartOf(75)) {
                    AccessorSpecification();
                }
            } else if (base.StartOf(76)) {
                AccessorDeclaration();
                if (base.StartOf(75)) {
                    AccessorSpecification();
                }
            } else {
                SynErr(346);
            }
        }

        #region PropertyIndexes
        /// <summary>
        /// indexers is filled by PropertyIndexParameterList between the tokens of type 8 and 9, one
        /// parameter per type id in the list.
        /// </summary>
        void PropertyIndexes(out LanguageElementCollection indexers) {
            indexers = null;
            base.Expect(8);
            PropertyIndexParameterList(out indexers);
            base.Expect(9);
        }
        #endregion

        #region MemberDeclarator
        /// <summary>
        /// Turns one declarator into the element returned in result. A function named get, set,
        /// add, raise or remove inside a Property or Event context becomes an accessor; any other
        /// function declarator becomes a method; everything else becomes a variable or a bit field.
        /// callingSpecifier and callingToken are passed by ref, so a calling convention read before
        /// this call carries into it and one found here is handed back to the caller.
        /// </summary>
        void MemberDeclarator(CppDeclarator variableEnum, TypeReferenceExpression type, out CodeElement result, ref CallingConventionSpecifier callingSpecifier, ref Token callingToken) {
            result = null;
            Expression expr1 = null;
            Expression expr2 = null;
            Expression expr4 = null;
            Token operatorToken = null;
            // Records the first token of the declaration; a variable's range later starts here.
            Token typeToken = la;
            BaseVariable variable = null;
            Method method = null;
            Accessor accessor = null;
            TypeReferenceExpression typeInsert = null;
            ConstructorInitializer constructorInit = null;
            SourceRange InitRange = SourceRange.Empty;

            // The type is cloned so that the later GetFullType calls work on a copy for this
            // declarator and not on the type object passed in.
            if (type != null) {
               typeInsert = ((TypeReferenceExpression)type.Clone());
            }
            // Bit fields take the separate branch near the end; all other declarators go through
            // the full Declarator path.
            if (!IsBitField()) {
                while (base.StartOf(4)) {
                    CallingConventionSpecifier(out callingToken, out callingSpecifier);
                }
                Declarator(ref variableEnum, out expr4);
                // A calling convention found inside the declarator is used only when none was read
                // before it, and in that case the full type is rebuilt from the declarator.
                if ((callingToken == null) && (variableEnum.CallingToken != null)) {
                        callingToken = variableEnum.CallingToken;
                        callingSpecifier = variableEnum.CallingSpecifier;
                        typeInsert = GetFullType(variableEnum, typeInsert);
                }
                // expr4 holds the declared name. Without it, no method, accessor or variable is
                // created for this declarator.
                if (expr4 != null) {
                    typeInsert = GetFullType(variableEnum, typeInsert);
                    if (IsFunctionDeclaration(variableEnum)) {
                        // Inside a property or event, only the five accessor names produce an
                        // accessor. Any other function name leaves both accessor and method null,
                        // so the branch at the null check below turns it into a variable instead.
                        if ((base.Context != null) && ((base.Context is Property) || (base.Context is Event))) {
                            if (expr4.Name == "get") {
                                accessor = GetAccessorGet(variableEnum, typeInsert, expr4);
                            }
                            if (expr4.Name == "set") {
                                accessor = GetAccessorSet(variableEnum, typeInsert, expr4);
                            }
                            if (expr4.Name == "add") {
                                accessor = GetAccessorAdd(variableEnum, typeInsert, expr4);
                            }
                            if (expr4.Name == "raise") {
                                accessor = GetAccessorRaise(variableEnum, typeInsert, expr4);
                            }
                            if (expr4.Name == "remove") {
                                accessor = GetAccessorRemove(variableEnum, typeInsert, expr4);
                            }
                            // The accessor becomes the context so that its body is parsed inside
                            // it; its range starts at the range of the declared type.
                            if (accessor != null) {
                                OpenContext(accessor);
                                accessor.SetRange(type.Range);
                                AddAttributes(accessor, variableEnum.Attributes);
                            }
                            // An accessor followed directly by token type 15 has no body and is
                            // marked as a prototype.
                            if ((accessor != null) && (accessor is PropertyAccessor) && (la != null) && (la.Type == 15)) {
                                ((accessor as PropertyAccessor)).IsPrototype = true;
                            }
                        } else {
                            // IsMethodPrototype decides between a declaration-only element and a
                            // method that will get a body.
                            if (!IsMethodPrototype()) {
                                method = GetMethod(variableEnum, typeInsert, expr4);
                            } else {
                                method = GetMethodPrototype(variableEnum, typeInsert, expr4);
                            }
                            method.CallingConvention = callingSpecifier;
                            Class contextClass = GetContextClass();
                            // A function named like its enclosing class and with no return type is
                            // a constructor; for example, Foo() inside class Foo. Its range is
                            // reset to the name, and the prefix ranges are merged back in below.
                            if ((expr4.Name != null) && (contextClass != null) && (expr4.Name == contextClass.Name) && (typeInsert == null)) {
                                method.IsConstructor = true;
                                method.SetRange(expr4.Range);
                            }
                            // A leading '~' marks a destructor and a leading '!' marks a
                            // finalizer. Both require a context, no return type and a method that
                            // is not a class operator, and both reset the range to the name in the
                            // same way as constructors.
                            if ((expr4.Name != null) && (base.Context != null) && (expr4.Name != string.Empty) && (expr4.Name.Length > 0) && (expr4.Name[0] == '~') && !method.IsClassOperator && (typeInsert == null)) {
                                method.IsDestructor = true;
                                method.SetRange(expr4.Range);
                            }
                            if ((expr4.Name != null) && (base.Context != null) && (expr4.Name != string.Empty) && (expr4.Name.Length > 0) && (expr4.Name[0] == '!') && !method.IsClassOperator && (typeInsert == null)) {
                                method.IsFinalizer = true;
                                method.SetRange(expr4.Range);
                            }
                            // A prototype's range is extended over the lookahead token of type 15.
                            if ((method is MethodPrototype) && (la.Type == 15)) {
                                method.SetRange(AdditionRange(method, la));
                            }
                            // When the method range's Bottom lies beyond the calling token's
                            // Bottom, the two ranges are merged so the method covers the calling
                            // convention.
                            if (callingToken != null) {
                                if (method.InternalRange.Bottom > callingToken.Range.Bottom) {
                                    method.SetRange(AdditionRange(callingToken, method));
                                }
                            }
                            // The method stays the context while its trailing modifiers, override
                            // list and body are parsed; it is closed again after the modifier and
                            // body branch below.
                            OpenContext(method);
                            AddAttributes(method, variableEnum.Attributes);
                            // A pending storage-class range is merged once and then cleared, so it
                            // cannot be applied to a later member.
                            if (StorageClassRange != SourceRange.Empty) {
                                if (method.InternalRange.Bottom > StorageClassRange.Bottom) {   
                                    method.SetRange(AdditionRange(StorageClassRange, method));
                                    StorageClassRange = SourceRange.Empty ;
                                }
                            }
                        }
                    }
                }
                // Neither a method nor an accessor was built, so the code parses an optional
                // initializer that starts with token type 12 or 27 and creates a variable from the
                // declarator.
                if ((method == null) && (accessor == null)) {
                    if ((la.Type == 12) || (la.Type == 27)) {
                        Initializer(out expr1, ref variableEnum, out InitRange);
                    }
                    if ((expr4 != null) && (method == null) && (accessor == null)) {
                        variable = CreatorVariable(variableEnum, typeInsert, variableEnum.FullName.Trim(), expr4, expr1, InitRange);
                        variable.NameRange = expr4.NameRange;
                        // A pending event marker turns this variable into an event, and resetting
                        // _MethodType limits the marker to this one variable.
                        if ((_MethodType == MethodType.Event) && (variable is Variable)) {
                            (variable as Variable).IsEvent = true;
                            _MethodType = MethodType.Common;
                        }
                    }
                } else if (base.StartOf(77)) {
                    // For a method or accessor, this parses function modifiers, then an optional
                    // override specifier, then a body, a function try block or nothing before
                    // token type 15.
                    if (base.StartOf(5)) {
                        while (base.StartOf(6)) {
                            FunctionModifier(ref variableEnum);
                        }
                        // Prefix flags are written once after the modifiers and again after the
                        // override specifier, so flags added by either step are carried onto the
                        // element.
                        if (accessor != null) {
                            WritePrefixFlags(variableEnum, accessor);
                        } else {
                            WritePrefixFlags(variableEnum, method);
                        }

                        if (la.Type == 27) {
                            OverrideSpecifier(ref variableEnum);
                            if (accessor != null) {
                                WritePrefixFlags(variableEnum, accessor);
                                AddOverridenList(accessor, variableEnum);
                            } else {
                                WritePrefixFlags(variableEnum, method);
                                AddOverridenList(method, variableEnum);
                            }
                        }

                        // Token type 16 begins a constructor initializer list, and the result is
                        // attached only when a method exists; FunctionBody is parsed whether or
                        // not an initializer list came first.
                        if ((la.Type == 10) || (la.Type == 16)) {
                            
                                if (la.Type == 16) {
                                    CtorInitializer(out constructorInit);
                                    if (constructorInit != null && method != null) {
                                         method.AddNode(constructorInit);
                                       
                                    }
                                }
                                    FunctionBody();

                        } else if ((la.Type == 90) || (la.Type == 94)) {
                            FunctionTryBlock();
                        } else if (la.Type != 15) {
                            SynErr(347);
                        }
                    }
                } else {
                    SynErr(348);
                }
            } else if (base.StartOf(78)) {
                // Bit field: an optional name, token type 16, then a constant expression for the
                // width, which GetBitField combines with the type into a variable.
                if (base.StartOf(8)) {
                    Identifier();
                    operatorToken = tToken;
                }
                base.Expect(16);
                ConstantExpression(out expr2);
                variable = GetBitField(variableEnum, typeInsert, variableEnum.FullName.Trim(), operatorToken, expr2);
            } else {
                SynErr(349);
            }
            // The default visibility is public inside a Struct context and private otherwise; a
            // current visibility token, when set, replaces that default through SetVisibility.
            if (variable != null) {
                variable.SetRange((SourceRange)GetRange (typeToken, la)) ;
                result = variable;
                if ((base.Context != null) && (base.Context is Struct)) {
                    variable.Visibility = MemberVisibility.Public;
                } else {
                    variable.Visibility = MemberVisibility.Private;
                }
                if ((variable != null) && (CurrentVisibilityToken != null)) {
                    variable.SetVisibility(CurrentMemberVisibility, CurrentVisibilityToken);
                }
            }
            // CloseContext pairs with the OpenContext above. The range then extends to the
            // lookahead when it is token type 15, and to the last consumed token otherwise.
            if (method != null) {
                CloseContext();
                if (la.Type == 15) {
                    method.SetRange(AdditionRange(method, la));
                }
                else
                {
                    method.SetRange(AdditionRange(method, tToken));
                }
                // After the range is final, generic links, static and virtual keyword ranges, and
                // visibility are applied, with the same Struct-public, otherwise-private default
                // used for variables.
                LinkGeneric(method);
                SetStaticVirtualRanges(method, variableEnum);
                result = method;
                if ((base.Context != null) && (base.Context is Struct)) {
                    method.Visibility = MemberVisibility.Public;
                } else {
                    method.Visibility = MemberVisibility.Private;
                }
                if ((method != null) && (CurrentVisibilityToken != null)) {
                    method.SetVisibility(CurrentMemberVisibility, CurrentVisibilityToken);
                }

                // The method-type keyword range and the declarator prefix range are each merged
                // only when the method range does not already contain them. _MethodTypeRange is
                // then cleared so that it applies to this method alone.
                if (!_MethodTypeRange.IsEmpty) {
                    if (!method.Range.Contains(_MethodTypeRange)) {
                        method.SetRange(AdditionRange(_MethodTypeRange, method));
                    }
                }
                if (!variableEnum.RangePrefix.IsEmpty) {
                    if (!method.Range.Contains(variableEnum.RangePrefix)) {
                        method.SetRange(AdditionRange(variableEnum.RangePrefix, method));
                    }
                }
                _MethodTypeRange = SourceRange.Empty;
            }
            // Accessors follow the method steps, but their range always starts at the declared
            // type, and a current visibility label is assigned directly instead of through
            // SetVisibility.
            if (accessor != null) {
                CloseContext();
                if (la.Type == 15) {
                    accessor.SetRange(GetRange(type, la));
                } else {
                    accessor.SetRange(GetRange(type, tToken));
                }
                result = accessor;
                SetStaticVirtualRanges(accessor, variableEnum);
                if (base.Context is Struct) {
                    accessor.Visibility = MemberVisibility.Public;
                } else {
                    accessor.Visibility = MemberVisibility.Private;
                }
                if (CurrentVisibilityToken != null) {
                    accessor.Visibility = CurrentMemberVisibility;
                }

            }
            // The class-operator flag is cleared on every exit from the normal path, so it cannot
            // leak into the next declarator.
            _IsClassOperator = false;
        }
        #endregion

        #region OverriddenNameList
        /// <summary>
        /// Marks the declarator as overriding and collects one or more id expressions, one more for
        /// each token of type 7, into its override list.
        /// </summary>
        void OverriddenNameList(ref CppDeclarator whichOverride) {
            Expression expr1 = null;
            IdExpression(out expr1);
            whichOverride.IsOverriding = true;
            whichOverride.OverrideList.Add(expr1);
            while (la.Type == 7) {
                Get();
                IdExpression(out expr1);
                whichOverride.OverrideList.Add(expr1);
            }
        }
        #endregion

        #region PropertyIndexParameterList
        /// <summary>
        /// Always returns a new collection, with one indexer parameter created from each type id in
        /// the list.
        /// </summary>
        void PropertyIndexParameterList(out LanguageElementCollection indexers) {
            TypeReferenceExpression expr = null;
            indexers = new LanguageElementCollection();
            TypeId(out expr);
            CreatePropertyIndexerParam(expr, indexers);

            while (la.Type == 7) {
                Get();
                TypeId(out expr);
                CreatePropertyIndexerParam(expr, indexers);
            }
        }
        #endregion

        #region AccessorDeclaration
        /// <summary>
        /// Parses one member inside an accessor section: optional attributes, repeated static or
        /// virtual keywords, calling conventions, decl specifiers and a declarator list. The
        /// calling convention is passed by ref so that MemberDeclaratorList can hand it to each of
        /// its declarators.
        /// </summary>
        void AccessorDeclaration() {
            TypeReferenceExpression expr1 = null;
            CppDeclarator variableEnum = new CppDeclarator();
            Token operatorToken = null;
            CallingConventionSpecifier callingConv = 0;

            if (la.Type == 8) {
                Attributes();
            }
            while ((la.Type == 124) || (la.Type == 142)) {
                VirtualStaticInMemberDeclaration(variableEnum);
            }
            while (base.StartOf(4)) {
                CallingConventionSpecifier(out operatorToken, out callingConv);
            }
            if (base.StartOf(16)) {
                DeclSpecifier(ref variableEnum, out expr1);
            }
            if (base.StartOf(72)) {
                MemberDeclaratorList(variableEnum, expr1, ref callingConv, ref operatorToken);
            }
            // A lookahead of token type 15 is always consumed. When it is absent, it is still
            // required unless the last consumed token was type 11.
            if (la.Type == 15 || tToken.Type != 11)
                base.Expect(15);
        }
        #endregion

        #region BaseSpecifier
        /// <summary>
        /// Parses one base-class entry and attaches it to result: the first entry becomes the
        /// primary ancestor and later entries become secondary ancestors. The virtual token and the
        /// access specifier may appear in either order and give the same IsVirtual and
        /// AncestorVisibility values.
        /// </summary>
        void BaseSpecifier(TypeDeclaration result) {
            Expression expr1 = null;
            Expression expr2 = null;
            AncestorVisibilityType ancestorType = 0;
            bool isVirtual = false;
            Token StartRange = la;
            if (base.StartOf(79)) {
                if (la.Type == 124) {
                    Get();
                    isVirtual = true;
                    if (base.StartOf(45)) {
                        AccessSpecifier(out ancestorType);
                    }
                } else {
                    AccessSpecifier(out ancestorType);
                    if (la.Type == 124) {
                        Get();
                        isVirtual = true;
                    }
                }
            }
            // An optional leading token of type 170 is consumed and otherwise ignored.
            if (la.Type == 170) {
                Get();
            }
            if (IsNestedNameSpecifier()) {
                NestedNameSpecifier(out expr2, true);
            }
            ClassName(out expr1, true);
            if (expr1 != null) {
                AncestorTypeReference ancestorTypeReference = new AncestorTypeReference(expr1.Name);
               
                CopyTypeArguments(expr1 as ReferenceExpressionBase, ancestorTypeReference);
                // A qualifier that is a type reference becomes the base type; any other qualifier
                // is kept both as a detail node and as Qualifier.
                if (expr2 != null) {
                    if (expr2 is TypeReferenceExpression) {
                        ancestorTypeReference.SetBaseTypeAfterCreation(expr2 as TypeReferenceExpression);
                    } else {
                        ancestorTypeReference.AddDetailNode(expr2);
                        ancestorTypeReference.Qualifier = expr2;
                    }
                }
                ancestorTypeReference.NameRange = expr1.Range;
                ancestorTypeReference.AncestorVisibility = ancestorType;
                ancestorTypeReference.IsVirtual = isVirtual;
                ancestorTypeReference.SetRange(GetRange(StartRange, tToken));
                // The primary ancestor is set only while none is set yet, and for a Class every
                // base name is also added to Implements.
                if (!(result.PrimaryAncestorType is AncestorTypeReference)) {
                    result.PrimaryAncestorType = ancestorTypeReference;
                } else {
                    result.AddSecondaryAncestorType(ancestorTypeReference);
                }
                if (result is Class) {
                    (result as Class).Implements.Add(ancestorTypeReference.Name);
                }
            }
        }
        #endregion

        #region AccessSpecifier
        /// <summary>
        /// Maps one access token, or two, onto AncestorVisibilityType, where a second token refines
        /// the first; for example, Protected followed by the Public token gives ProtectedPublic.
        /// When no access token starts the input, result stays 0 and error 350 is reported.
        /// </summary>
        void AccessSpecifier(out AncestorVisibilityType result) {
            result = 0;
            if (la.Type == 93) {
                Get();
                result = AncestorVisibilityType.Private;
                if (la.Type == 101) {
                    Get();
                    result = AncestorVisibilityType.PrivateProtected;
                }
            } else if (la.Type == 109) {
                Get();
                result = AncestorVisibilityType.Public;
                if (la.Type == 101) {
                    Get();
                    result = AncestorVisibilityType.PublicProtected;
                }
            } else if (la.Type == 101) {
                Get();
                result = AncestorVisibilityType.Protected;
                if (la.Type == 109) {
                    Get();
                    result = AncestorVisibilityType.ProtectedPublic;
                } else if (la.Type == 93) {
                    Get();
                    result = AncestorVisibilityType.ProtectedPrivate;
                }
            } else if (la.Type == 182) {
                Get();
                result = AncestorVisibilityType.Internal;
            } else {
                SynErr(350);
            }
        }
        #endregion

        #region MemInitializer
        /// <summary>
        /// Parses one entry of a constructor initializer list: an optional prefix token, an
        /// optional nested qualifier, a class name and a parenthesized argument list. Name is built
        /// by joining, with no separators, the class name, the opening token's text, each trimmed
        /// argument name and the closing token's text; for example, Base with arguments a and b
        /// gives Base, then the opening text, then ab, then the closing text.
        /// </summary>
        void MemInitializer(out ConstructorInitializer initConstrucor) {
            Expression expr2 = null;
            ExpressionCollection exprList = null;
            initConstrucor = null;
            string s = string.Empty;
            Expression nameExpr = null;
            Token prefix = null;
            SourceRange parensRange = SourceRange.Empty;
            SourceRange start = la.Range;
            if (la.Type == 170) {
                Get();
                prefix = tToken;
            }
            if (IsNestedNameSpecifier()) {
                NestedNameSpecifier(out expr2, false);
            }
            ClassName(out nameExpr, false);
            // initConstrucor is created only when a class name was parsed. The statements after
            // the parentheses skip it when it is null.
            if (nameExpr != null) {
                ElementReferenceExpression idRef = GetElementReference(prefix, expr2, nameExpr) as ElementReferenceExpression;
                initConstrucor = new ConstructorInitializer();
                initConstrucor.NameRange = idRef.NameRange;
                initConstrucor.AddNode(idRef);
                s = idRef.Name;
            }
            // The parentheses are consumed even when no name was parsed, so the token stream stays
            // in step. parensRange runs from the opening token to the closing token.
            base.Expect(12);
            parensRange.Start = tToken.Range.Start;
            s = s + tToken.Value;
            if (base.StartOf(20)) {
                ExpressionList(out exprList);
                if (exprList != null) {
                    for (int i = 0; i < exprList.Count; i++) {
                        if (exprList[i] != null && initConstrucor != null) {
                            initConstrucor.AddDetailNode(exprList[i]);
                            if (exprList[i].Name != null) {
                                s = s + exprList[i].Name.Trim();
                            }
                        }
                    }
                }
            }
            base.Expect(13);
            parensRange.End = tToken.Range.End;
            if (initConstrucor == null) {
                return;
            }
            s = s + tToken.Value;
            if (exprList != null) {
                initConstrucor.Arguments = exprList;
            }
            initConstrucor.ParensRange = parensRange;
            // The entry's range runs from its first token to the closing token.
            initConstrucor.SetRange(GetRange(start, tToken.Range));
            initConstrucor.Name = s;
        }
        #endregion

        #region TEMPLATEParameter

        /// <summary>
        /// Appends to the caller's collection. The three type-parameter start tokens yield one
        /// parameter from TypeParameter; otherwise every element of a parameter declaration is
        /// copied over from the scratch collection tmp.
        /// </summary>
        void TEMPLATEParameter(ref LanguageElementCollection result) {
            LanguageElementCollection tmp = new LanguageElementCollection();
            TemplateParameter expr2 = null;
            if ((la.Type == 71) || (la.Type == 103) || (la.Type == 106)) {
                TypeParameter(out expr2);
                if (expr2 != null) {
                    result.Add(expr2);
                }
            } else {
                if (base.StartOf(67)) {
                    ParameterDeclaration(ref tmp);
                    if (tmp != null){
                        for (int i = 0; i < tmp.Count; i++) {
                            result.Add(tmp[i]);
                        }
                    }
                } else {
                    SynErr(351);
                }
            }
        }
        #endregion

        #region TypeParameter

        /// <summary>
        /// The leading token chooses a class, named or nested template parameter. Each kind has an
        /// optional name and an optional default after token type 27, and the range spans from the
        /// first token to the last consumed one.
        /// </summary>
        void TypeParameter(out TemplateParameter result) {
            result = null;
            Token location = la;
            Expression expr = null;
            TypeReferenceExpression type = null;
            LanguageElementCollection parameters = null;
            string prefix = string.Empty;
            if (la.Type == 103) {
                Get();
                if (base.StartOf(8)) {
                    Identifier();
                    prefix = tToken.Value;
                }
                if (la.Type == 27) {
                    Get();
                    TypeId(out type);
                }
                result = new ClassTemplateParameter(prefix, type);
            } else {
                if (la.Type == 106) {
                    Get();
                    if (base.StartOf(8)) {
                        Identifier();
                        prefix = tToken.Value;
                    }
                    if (la.Type == 27) {
                        Get();
                        TypeId(out type);
                    }
                    result = new NamedTemplateParameter(prefix, type);
                } else {
                    // The nested form reads an inner parameter list between tokens 30 and 29 and
                    // then requires token 103 before its name; its default is an id expression,
                    // and SetTemplateParameters links the inner parameters to the new element.
                    if (la.Type == 71) {
                        Get();
                        base.Expect(30);
                        TEMPLATEParameterList(out parameters);
                        base.Expect(29);
                        base.Expect(103);
                        if (base.StartOf(8)) {
                            Identifier();
                            prefix = tToken.Value;
                        }
                        if (la.Type == 27) {
                            Get();
                            IdExpression(out expr);
                        }
                        result = new NestedTemplateParameter(prefix, expr, parameters);
                        SetTemplateParameters(parameters, result);
                    } else {
                        SynErr(352);
                    }
                }
            }
            result.SetRange(GetRange(location, tToken));
        }
        #endregion

        #region TEMPLATEArgument
        /// <summary>
        /// Tries an assignment expression first, then a type id with leading storage-class
        /// qualifiers, then an id expression. The first form that matches wins, so input that fits
        /// more than one form is read as an expression.
        /// </summary>
        void TEMPLATEArgument(out Expression result) {
            result = null;
            TypeReferenceExpression typeexpr = null;
            ArrayStorageClassQualifier sc = ArrayStorageClassQualifier.None;
                if (IsAssignmentExpression()) {
                AssignmentExpression(out result);
            } else if (base.StartOf(80)) {
                // Qualifiers collected before the type are stored on it as ArrayStorageClass; the
                // value stays None when there are none.
                while (base.StartOf(33)) {
                    ParamStartSpecifier(ref sc);
                }
                TypeId(out typeexpr);
                result = typeexpr;
                if (typeexpr != null) {
                    typeexpr.ArrayStorageClass = sc;
                }
            } else if (base.StartOf(13)) {
                IdExpression(out result);
            } else {
                SynErr(353);
            }
        }
        #endregion

        #region GenericParameterList
        /// <summary>
        /// Always returns a collection, with one generic parameter for each item separated by token
        /// type 7; null results are skipped.
        /// </summary>
        void GenericParameterList(out TypeParameterCollection result) {
            TypeParameter expr4 = null;
            result = new TypeParameterCollection();
            GenericParameter(out expr4);
            if (expr4 != null) {
                result.Add(expr4);
            }
            while (la.Type == 7) {
                Get();
                GenericParameter(out expr4);
                if (expr4 != null) {
                    result.Add(expr4);
                }
            }
        }
        #endregion

        #region ConstraintClause

        /// <summary>
        /// Stores the parsed constraints on the first type parameter in _GenericModifier whose name
        /// matches the identifier. Nothing is stored when there is no modifier, no constraints, an
        /// empty name or no matching parameter, and a later clause for the same name replaces the
        /// constraints of an earlier one.
        /// </summary>
        void ConstraintClause() {
            TypeParameterConstraintCollection constraints = null;
            string id = string.Empty;
            base.Expect(223);
            Identifier();
            id = tToken.Value;
            base.Expect(16);
            ConstraintItemList(out constraints);
            if ((_GenericModifier != null) && (constraints != null) && (id != string.Empty)) {
                for (int i = 0; i < _GenericModifier.TypeParameters.Count; i++) {
                    if (_GenericModifier.TypeParameters[i].Name == id) {
                        _GenericModifier.TypeParameters[i].Constraints = constraints;
                        break;
                    }
                }
            }
        }
        #endregion
        #region GenericParameter

        /// <summary>
        /// Reads optional attributes, a kind token and a name. The range first covers the kind
        /// token and is then widened through the name, and any attribute sections held in the
        /// shared _Attributes field are attached.
        /// </summary>
        void GenericParameter(out TypeParameter result) {
            result = null;
            if (la.Type == 8) {
                Attributes();
            }
            if (la.Type == 103) {
                Get();
                result = new ClassTypeParameter();
            } else {
                if (la.Type == 106) {
                    Get();
                    result = new TypenameTypeParameter();
                } else {
                    SynErr(354);
                }
            }

            if (result != null) {
                result.SetRange(tToken.Range);
            }
            // The identifier is parsed even after error 354, so the parser still moves past the
            // name.
            Identifier();
            if (result != null) {
                result.Name = tToken.Value;
                result.NameRange = tToken.Range;
                result.SetRange(GetRange(result, tToken));
                if (_Attributes != null) {
                    result.AttributeSections.AddRange(_Attributes);
                }
            }
        }
        #endregion
        #region ConstraintItemList
        /// <summary>
        /// Collects one constraint for each item, with items separated by token type 7.
        /// </summary>
        void ConstraintItemList(out TypeParameterConstraintCollection result) {
            TypeParameterConstraint expr = null;
            result = new TypeParameterConstraintCollection();
            ConstraintItem(out expr);
            result.Add(expr);
            while (la.Type == 7) {
                Get();
                ConstraintItem(out expr);
                result.Add(expr);
            }
        }
        #endregion


        #region ConstraintItem

        /// <summary>
        /// Input that is neither a stand-alone class modifier nor token 175 is parsed as a type
        /// constraint whose range is the type's range. Otherwise the token chooses a class, struct,
        /// value class, value struct or gcnew() constraint; the gcnew() form requires two more
        /// tokens and spans from its first token to the last.
        /// </summary>
        void ConstraintItem(out TypeParameterConstraint result) {
            result = null;
            TypeReferenceExpression expr1 = null;
            Token StartLocation = la;
            if (!IsStandAloneClassModifier() && la.Type != 175) {
                if (true) {
                    TypeId(out expr1);
                    if (expr1 != null) {
                        result = new NamedTypeParameterConstraint(expr1);
                        result.SetRange(expr1.Range);
                    }
                }
            } else {
                if (la.Type == 219) {
                    Get();
                    result = new ClassTypeParameterConstraint(tToken.Value, tToken.Range);
                } else {
                    if (la.Type == 220) {
                        Get();
                        result = new StructTypeParameterConstraint(tToken.Value, tToken.Range);
                    } else {
                        if (la.Type == 217) {
                            Get();
                            result = new ValueClassTypeParameterConstraint(tToken.Value, tToken.Range);
                        } else {
                            if (la.Type == 218) {
                                Get();
                                result = new ValueStructTypeParameterConstraint(tToken.Value, tToken.Range);
                            } else {
                                if (la.Type == 175) {
                                    Get();
                                    base.Expect(12);
                                    base.Expect(13);
                                    result = new NewTypeParameterConstraint("gcnew()", GetRange(StartLocation, tToken));
                                } else {
                                    SynErr(355);
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
        
    }
}
