/*
 * Parses C++ and managed C++ declarations for a recursive-descent parser and builds
 * structural-parser nodes from them: parameter lists, variadic markers, exception specifications,
 * pointer and reference operators, abstract declarators, initializers, class keys, base clauses
 * and class member declarations. Each method branches on the type of the lookahead token `la`,
 * consumes tokens with `Get` or `Expect`, reads the token just consumed from `tToken`, and reports
 * unexpected input with `SynErr`. Nested constructs are handled by the methods calling one
 * another, sometimes recursively. The methods share parser fields: attributes pending in
 * `_Attributes`, the paired visibility stacks, and per-member tokens such as `_LiteralToken`,
 * `_InitOnlyToken`, `_VirtualToken` and `_StaticToken`. `MemberDeclaration` resets these tokens
 * and `MemberDeclaratorList` reads and then clears them, so they hold only for the member being
 * parsed.
 */
namespace TelraTro.CppParser
{
    using System;
    using System.Collections;
    using DevExpress.CodeRush.StructuralParser;
    using TelraTro.VariableParametrs;

    public partial class ParserCpp : CppParserBase
    {
        /// <summary>
        /// Parses a parameter list and then an optional trailing variadic marker, which is stored
        /// as a ParamArray `Param` named "...". Token 173 (the same value as 0xad) adds the marker
        /// directly. Token 7 may instead be followed by optional attributes and then the 0xad
        /// token; in that case a further parameter declaration may follow the marker.
        /// </summary>
        private void ParameterDeclarationClause(out LanguageElementCollection lCollection)
        {
            // The out argument of `ParameterDeclarationList` replaces this collection, so the
            // caller always receives the list's collection.
            lCollection = new LanguageElementCollection();
            ParameterDeclarationList(out lCollection);
            if ((la.Type == 7) || (la.Type == 173))
            {
                Param param;
                if (la.Type == 173)
                {
                    Get();
                    param = new Param("...");
                    param.Direction = ArgumentDirection.ParamArray;
                    param.SetRange(GetRange(tToken));
                    lCollection.Add(param);
                    // Returning here means nothing after a directly written marker is parsed by
                    // this method.
                    return;
                }
                Get();
                if (la.Type == 8)
                {
                    Attributes();
                }
                base.Expect(0xad);
                param = new Param("...");
                param.Direction = ArgumentDirection.ParamArray;
                param.SetRange(GetRange(tToken));
                lCollection.Add(param);
                // A declaration after the marker is added to the same collection after the "..."
                // element, so the marker does not have to be the last item.
                if (base.StartOf(0x43))
                {
                    ParameterDeclaration(ref lCollection);
                }
            }
        }

        /// <summary>
        /// Expects token 0x52 and then a group opened by 12 and closed by 13. Inside the group it
        /// reads zero or more exception types separated by token 7. Null entries are skipped, so an
        /// empty group yields an empty collection rather than null.
        /// </summary>
        private void ExceptionSpecification(out TypeReferenceExpressionCollection result)
        {
            TypeReferenceExpression lResult = null;
            result = new TypeReferenceExpressionCollection();
            base.Expect(0x52);
            base.Expect(12);
            if (base.StartOf(0x43))
            {
                this.ExceptionSpecificationParam(out lResult);
                if (lResult != null)
                {
                    result.Add(lResult);
                }
                while (la.Type == 7)
                {
                    Get();
                    this.ExceptionSpecificationParam(out lResult);
                    if (lResult != null)
                    {
                        result.Add(lResult);
                    }
                }
            }
            base.Expect(13);
        }

        /// <summary>
        /// Sets the pointer or reference kind on `declarator` from the current token. Token 0x13
        /// gives a pointer and may be preceded by 0x4c plus a class name in a 12…13 group, which
        /// becomes `BasedTarget` only when it parses to a `TypeReferenceExpression`. Token 0x16
        /// gives a reference. Token 0x1a gives a managed pointer and 0x15 a managed reference.
        /// </summary>
        private void PtrOperatorCore(ref PostfixDeclarator declarator)
        {
            Expression expression = null;
            if ((la.Type == 0x13) || (la.Type == 0x4c))
            {
                if (la.Type == 0x4c)
                {
                    Get();
                    base.Expect(12);
                    this.ClassName(out expression, true);
                    base.Expect(13);
                    if (expression is TypeReferenceExpression)
                    {
                        declarator.BasedTarget = expression as TypeReferenceExpression;
                    }
                }
                base.Expect(0x13);
                declarator.TypeValue = TypeReferenceType.Pointer;
            }
            else if (la.Type == 0x16)
            {
                Get();
                declarator.TypeValue = TypeReferenceType.Reference;
            }
            else if ((la.Type == 0x15) || (la.Type == 0x1a))
            {
                if (la.Type == 0x1a)
                {
                    Get();
                    declarator.TypeValue = TypeReferenceType.Pointer;
                }
                else
                {
                    Get();
                    declarator.TypeValue = TypeReferenceType.Reference;
                }
                declarator.IsManaged = true;
                // Any declaration-specifier prefixes after a managed pointer or reference are
                // consumed. Each one goes into a new local declarator that is then dropped, so
                // none of them is recorded on `declarator`.
                while (base.StartOf(0x35))
                {
                    CppDeclarator lDeclarator = null;
                    this.DeclSpecifierPrefix(ref lDeclarator);
                }
            }
            else
            {
                // On an unmatched token the error is reported without consuming anything, and
                // `declarator` keeps its previous `TypeValue`.
                base.SynErr(0x149);
            }
        }

        /// <summary>
        /// Builds an abstract declarator's type onto `result`. One form is a run of pointer
        /// operators, applied in one step by `GetTypeFromPtrOperator`, optionally followed by
        /// another abstract declarator. The other form is a direct abstract declarator starting
        /// with token 8 or 12. A const recorded as `prevDeclarator`'s backward base type is moved
        /// onto the pointer result, and the result's range is widened back to the const.
        /// </summary>
        private void AbstractDeclaratorCore(ref TypeReferenceExpression result, CppDeclarator prevDeclarator)
        {
            CppDeclarator lDeclarator = new CppDeclarator();
            ArrayList list = new ArrayList();
            // The macro number is taken before any tokens are consumed and is given to
            // `AddExpressionMacroName` together with the finished result at the end.
            uint num = base.SetMacroNumber();
            if (base.StartOf(0x13))
            {
                this.PtrOperator(ref list);
                result = this.GetTypeFromPtrOperator(result, list);
                if ((prevDeclarator.BackwardBaseType == CppDeclaratorType.Const) && (result != null))
                {
                    result.IsConst = true;
                    result.SetRange(GetRange(prevDeclarator.BackwardBaseTypeRange, result));
                }
                if (base.StartOf(0x19))
                {
                    this.AbstractDeclarator(ref result);
                }
            }
            else if ((la.Type == 8) || (la.Type == 12))
            {
                this.DirectAbstractDeclarator(ref result);
            }
            else
            {
                base.SynErr(330);
            }
            base.AddExpressionMacroName(result, num);
            if ((lDeclarator.ForwardBaseType == CppDeclaratorType.Const) && (result != null))
            {
                result.IsConst = true;
            }
        }

        /// <summary>
        /// Entry point that supplies a new `CppDeclarator` as the previous declarator, so no const
        /// from the caller's declarator reaches the result.
        /// </summary>
        private void AbstractDeclarator(ref TypeReferenceExpression result)
        {
            CppDeclarator prevDeclarator = new CppDeclarator();
            this.AbstractDeclaratorCore(ref result, prevDeclarator);
        }

        /// <summary>
        /// Parses declarator suffixes after a type. A 12…13 group either holds a parameter list,
        /// which turns `result` into a function pointer (an empty list still converts it), or a
        /// nested abstract declarator. A nested declarator is parsed into its own expression and
        /// put on the outside afterwards. A 8…9 group with a size expression wraps `result` in an
        /// Array type.
        /// </summary>
        private void DirectAbstractDeclarator(ref TypeReferenceExpression result)
        {
            Expression expression2 = null;
            TypeReferenceExpression expression3 = null;
            LanguageElementCollection parameters = null;
            ConstVolatileQualifier none = new ConstVolatileQualifier();
            TypeReferenceExpressionCollection exceptionsCollection = null;
            if (la.Type == 12)
            {
                Get();
                if (base.StartOf(0x45))
                {
                    if (base.StartOf(0x43))
                    {
                        this.ParameterDeclarationClause(out parameters);
                    }
                    result = this.ConvertToFunctionPointer(result, parameters);
                }
                else if (base.StartOf(0x19))
                {
                    // The nested declarator is built apart from `result` and starts from null. It
                    // is joined to `result` only after all following suffixes have been applied to
                    // `result`.
                    this.AbstractDeclarator(ref expression3);
                }
                else
                {
                    base.SynErr(0x14b);
                }
                base.Expect(13);
                if (result != null)
                {
                    result.SetRange(GetRange(result, tToken));
                }
                // After the group, an optional cv-qualifier (token 0x6b or 0x87) and an optional
                // exception specification are read before any further suffixes.
                if ((la.Type == 0x6b) || (la.Type == 0x87))
                {
                    this.CvQualifier(ref none);
                }
                if (la.Type == 0x52)
                {
                    this.ExceptionSpecification(out exceptionsCollection);
                }
                // Later suffixes recurse on the same `result`. The cv-qualifier is therefore
                // applied only after the whole chain to the right has been built.
                if ((la.Type == 8) || (la.Type == 12))
                {
                    this.DirectAbstractDeclarator(ref result);
                }
                base.SetConstVolatileQualifier(result as FunctionPointerTypeReference, none);
                // A nested declarator becomes the outer type with the suffix-built type as its
                // base. This is skipped when `result` ended as a function pointer, in which case
                // the nested expression is dropped.
                if ((expression3 != null) && !(result is FunctionPointerTypeReference))
                {
                    expression3.BaseType = result;
                    result = expression3;
                }
            }
            else if (la.Type == 8)
            {
                Get();
                DevExpress.CodeRush.StructuralParser.Token token = tToken;
                if (base.StartOf(20))
                {
                    this.ConstantExpression(out expression2);
                }
                base.Expect(9);
                // Brackets without a size expression leave `result` unchanged, so no Array type is
                // made for them.
                if (expression2 != null)
                {
                    ExpressionCollection collection = new ExpressionCollection();
                    collection.Add(expression2);
                    result = new TypeReferenceExpression(result, TypeReferenceType.Array, collection);
                    result.SetRange(GetRange(token, tToken));
                }
                // Each further bracket group wraps the previous result, so the first group written
                // is innermost. For example, groups with sizes 2 then 3 first give Array[2] of the
                // base type, then Array[3] of that.
                if ((la.Type == 8) || (la.Type == 12))
                {
                    this.DirectAbstractDeclarator(ref result);
                }
            }
            else
            {
                base.SynErr(0x14c);
            }
        }
        /// <summary>
        /// Parses parameter declarations separated by token 7 into a new collection. After each
        /// declaration, tokens outside follow-set 70 are skipped one by one with an error for each,
        /// so parsing can resume at a separator or at the end of the list.
        /// </summary>
        private void ParameterDeclarationList(out LanguageElementCollection lCollection)
        {
            lCollection = new LanguageElementCollection();
            this.ParameterDeclaration(ref lCollection);
            while (!base.StartOf(70))
            {
                base.SynErr(0x14d);
                Get();
            }
            while (la.Type == 7)
            {
                Get();
                this.ParameterDeclaration(ref lCollection);
                while (!base.StartOf(70))
                {
                    base.SynErr(0x14e);
                    Get();
                }
            }
        }
        /// <summary>
        /// Parses one parameter and adds it to `parametrsCollection`. It takes either the
        /// decl-specifier form (type, declarator and optional default value) or a variadic form
        /// that starts with token 0xad.
        /// </summary>
        private void ParameterDeclaration(ref LanguageElementCollection parametrsCollection)
        {
            Expression expression = null;
            Expression expression2 = null;
            TypeReferenceExpression expression3 = null;
            TypeReferenceExpression lResult = null;
            CppDeclarator decl = new CppDeclarator();
            Param element;

            if (base.StartOf(0x10))
            {
                if (la.Type == 8)
                {
                    this.Attributes();
                }
                this.DeclSpecifier(ref decl, out lResult);
                if (lResult != null)
                {
                    // The specifier type is cloned, and `GetFullType` and
                    // `ConvertToFunctionPointer` then build the parameter's full type from the
                    // clone.
                    expression3 = (TypeReferenceExpression)lResult.Clone();
                }
                else
                {
                    // With no specifier type the method returns after the specifiers, without
                    // reading a declarator or adding a parameter.
                    return;
                }
                this.Declarator(ref decl, out expression2);
                expression3 = this.GetFullType(decl, expression3);
                if (decl.IsFunction)
                {
                    expression3 = this.ConvertToFunctionPointer(decl, expression3);
                }
                // Token 0x1b introduces a default value. It is passed to `CreateParameter` and
                // falls inside the parameter's range, because that range ends at the last consumed
                // token.
                if (la.Type == 0x1b)
                {
                    Get();
                    this.AssignmentExpression(out expression);
                }
                // A declarator expression gives the parameter its trimmed name and name range.
                // Without one the parameter is unnamed and gets an empty name.
                if (expression2 != null)
                {
                    element = this.CreateParameter(decl, expression3, expression3.ToString(), expression2.Name.Trim(), expression, expression2);
                    element.NameRange = expression2.Range;
                }
                else
                {
                    element = this.CreateParameter(decl, expression3, expression3.ToString(), string.Empty, expression, null);
                }
                element.TypeRange = expression3.Range;
                parametrsCollection.Add(element);
                element.SetRange(GetRange(decl.RangeVariable, tToken.Range));
                // Attributes gathered by `Attributes()` are attached and then cleared, so they are
                // not applied again to the next parameter.
                if (this._Attributes != null)
                {
                    element.AttributeSections.AddRange(this._Attributes);
                    this._Attributes = null;
                }
            }
            else
            {
                // After the 0xad token, an optional declaration is parsed into a temporary
                // collection. Each `Param` in it is marked ParamArray, its range is widened to
                // start at the 0xad token, and it is added; other element kinds are dropped. If
                // nothing was declared, a bare "..." ParamArray parameter is added instead.
                if (la.Type == 0xad)
                {
                    Get();
                    LanguageElementCollection elements = new LanguageElementCollection();
                    DevExpress.CodeRush.StructuralParser.SourceRange range = tToken.Range;
                    if (base.StartOf(0x43))
                    {
                        this.ParameterDeclaration(ref elements);
                    }
                    if (elements.Count > 0)
                    {
                        for (int i = 0; i < elements.Count; i++)
                        {
                            if (elements[i] is Param)
                            {
                                (elements[i] as Param).Direction = ArgumentDirection.ParamArray;
                                (elements[i] as Param).SetRange(GetRange(range, elements[i]));
                                parametrsCollection.Add(elements[i]);
                            }
                        }
                    }
                    else
                    {
                        element = new Param("...");
                        element.Direction = ArgumentDirection.ParamArray;
                        element.SetRange(range);
                        if (this._Attributes != null)
                        {
                            element.AttributeSections.AddRange(this._Attributes);
                        }
                        parametrsCollection.Add(element);
                    }
                }
                else
                {
                    base.SynErr(0x14f);
                }
            }
        }
        /// <summary>
        /// Parses an initializer as either an assignment expression or a group opened by 10 and
        /// closed by 11. A trailing token 7 is allowed after the list inside the group. The result
        /// is null when the group is empty or the token is unexpected.
        /// </summary>
        private void InitializerClause(ref Expression lResult)
        {
            lResult = null;
            uint num = base.SetMacroNumber();
            if (base.StartOf(20))
            {
                this.AssignmentExpression(out lResult);
            }
            else if (la.Type == 10)
            {
                Get();
                DevExpress.CodeRush.StructuralParser.Token token = tToken;
                if (base.StartOf(0x25))
                {
                    this.InitializerList(ref lResult);
                    if (la.Type == 7)
                    {
                        Get();
                    }
                }
                base.Expect(11);
                // Only a non-empty group gets its range set to the outer tokens, its name range
                // copied from its internal range, and the macro number recorded. The
                // plain-expression form gets none of these here.
                if (lResult != null)
                {
                    lResult.SetRange(GetRange(token, tToken));
                    lResult.NameRange = lResult.InternalRange;
                    base.AddExpressionMacroName(lResult, num);
                }
            }
            else
            {
                base.SynErr(0x150);
            }
        }
        /// <summary>
        /// Maps the class-key token to its TypeDeclaration kind. For an unknown token an error is
        /// reported and a plain Class is used so parsing can continue.
        /// </summary>
        private void ClassKey(out TypeDeclaration result)
        {
            result = null;
            DevExpress.CodeRush.StructuralParser.Token oldToken = la;
            switch (la.Type)
            {
                case 0x39:
                    Get();
                    result = new Struct();
                    break;

                case 0x67:
                    Get();
                    result = new Class();
                    break;

                case 0x6e:
                    Get();
                    result = new Union();
                    break;

                case 0xd9:
                    Get();
                    result = new ValueClass();
                    break;

                case 0xda:
                    Get();
                    result = new ValueStruct();
                    break;

                case 0xdb:
                    Get();
                    result = new ManagedClass();
                    break;

                case 220:
                    Get();
                    result = new ManagedStruct();
                    break;

                case 0xdd:
                    Get();
                    result = new InterfaceStruct();
                    break;

                case 0xde:
                    Get();
                    result = new InterfaceClass();
                    break;

                default:
                    base.SynErr(0x151);
                    result = new Class();
                    break;
            }
            // A new `AccessSpecifiers` object is given to every type, including the fallback
            // `Class` created on error.
            AccessSpecifiers value = new AccessSpecifiers();
            result.SetAccessSpecifiers(value);
            // `oldToken` is the lookahead on entry. The range runs from it to the last consumed
            // token, unless both are the same token, in which case that token's own range is used.
            if (oldToken != tToken)
            {
                result.SetRange(GetRange(oldToken, tToken));
            }
            else
            {
                result.SetRange(tToken.Range);
            }
            // One null entry is pushed onto each visibility stack, which keeps the two stacks at
            // equal depth. The generic link is made last, after the range has been set.
            this._MemberVisibilities.Push(null);
            this._VisibilityTokens.Push(null);
            base.LinkGeneric(result);
        }

        /// <summary>
        /// Clears `PrimaryAncestorType` and expects token 0x10. It then reads one or more base
        /// specifiers separated by token 7, each added to `result` by `BaseSpecifier`.
        /// </summary>
        private void BaseClause(TypeDeclaration result)
        {
            result.PrimaryAncestorType = null;
            base.Expect(0x10);
            this.BaseSpecifier(result);
            while (la.Type == 7)
            {
                Get();
                this.BaseSpecifier(result);
            }
        }

        /// <summary>
        /// Parses one class member. After optional attributes, a property or event method marker
        /// (0xc2/0xc6) and virtual/static prefixes, it dispatches on the lookahead. The branches
        /// are: an ordinary declaration, a property or event (0x61/0xb5), a delegate (0xb7/0xc4), a
        /// using declaration, a generic declaration, a template (optionally with 0xb9, which marks
        /// export), or an extern block that recursively parses members.
        /// </summary>
        private void MemberDeclaration()
        {
            DevExpress.CodeRush.StructuralParser.Token oldToken = la;
            TypeReferenceExpression expression = null;
            CppDeclarator decl = new CppDeclarator();
            Expression lResult = null;
            LanguageElementCollection templateParams = null;
            DevExpress.CodeRush.StructuralParser.Token token2 = null;
            DevExpress.CodeRush.StructuralParser.Token token3 = null;
            DevExpress.CodeRush.StructuralParser.CallingConventionSpecifier none = DevExpress.CodeRush.StructuralParser.CallingConventionSpecifier.None;
            // The method-type state and the literal and init-only tokens are reset first, so
            // nothing from the previous member carries over.
            this._MethodType = MethodType.Common;
            this._MethodTypeRange = DevExpress.CodeRush.StructuralParser.SourceRange.Empty;
            DevExpress.CodeRush.StructuralParser.Event parent = null;
            this._InitOnlyToken = null;
            this._LiteralToken = null;
            if (la.Type == 8)
            {
                Attributes();
            }
            if ((la.Type == 0xc2) || (la.Type == 0xc6))
            {
                if (la.Type == 0xc2)
                {
                    Get();
                    this._MethodType = MethodType.Property;
                }
                else
                {
                    Get();
                    this._MethodType = MethodType.Event;
                }
                this._MethodTypeRange = tToken.Range;
            }
            while ((la.Type == 0x7c) || (la.Type == 0x8e))
            {
                this.VirtualStaticInMemberDeclaration(decl);
            }
            if (this.IsFirstAlternativeOfMemberDeclaration())
            {
                if ((la.Type == 0xb2) || (la.Type == 0xb3))
                {
                    if (la.Type == 0xb2)
                    {
                        Get();
                        this._InitOnlyToken = tToken;
                    }
                    else
                    {
                        Get();
                        this._LiteralToken = tToken;
                    }
                }
                // Recovery: tokens outside follow-set 0x47 are skipped with an error for each
                // until the declaration can continue.
                while (!base.StartOf(0x47))
                {
                    base.SynErr(0x152);
                    Get();
                }
                while (base.StartOf(4))
                {
                    this.CallingConventionSpecifier(out token3, out none);
                }
                if (base.StartOf(0x10))
                {
                    this.DeclSpecifier(ref decl, out expression);
                }
                // When the specifiers form a qualified type and token 15 comes next, an
                // `AccessDeclaration` is added. Its range ends at the unconsumed lookahead, and it
                // gets a visibility only when a visibility token is current.
                if (((la.Type == 15) && (expression != null)) && (expression is QualifiedTypeReferenceExpression))
                {
                    AccessDeclaration element = new AccessDeclaration(expression);
                    if ((element != null) && (base.CurrentVisibilityToken != null))
                    {
                        element.Visibility = this.CurrentMemberVisibility;
                    }
                    element.SetRange(GetRange(expression, la));
                    this.AddNode(element);
                }
                if (base.StartOf(0x48))
                {
                    this.MemberDeclaratorList(decl, expression, ref none, ref token3);
                }
                // The terminating token 15 is required unless the last consumed token has type 11.
                // Type 11 closes the blocks passed to `ReadBlockEnd` in this file, so a member
                // ending in such a block needs no terminator.
                if (la.Type == 15 || tToken.Type != 11)
                    base.Expect(15);
            }
            else if ((la.Type == 0x61) || (la.Type == 0xb5))
            {
                // `token4` keeps the introducing keyword, so the event or property range starts
                // there.
                DevExpress.CodeRush.StructuralParser.Token token4 = la;
                if (la.Type == 0xb5)
                {
                    Get();
                    while ((la.Type == 0x7c) || (la.Type == 0x8e))
                    {
                        this.VirtualStaticInMemberDeclaration(decl);
                    }
                    if (base.StartOf(0x49))
                    {
                        this.EventType(out expression);
                        Identifier();
                        parent = new DevExpress.CodeRush.StructuralParser.Event(tToken.Value);
                        parent.NameRange = tToken.Range;
                        if (expression != null)
                        {
                            parent.AddDetailNode(expression);
                            parent.MemberTypeReference = expression;
                        }
                    }
                    else if (la.Type == 0xde)
                    {
                        Get();
                        Identifier();
                        parent = new DevExpress.CodeRush.StructuralParser.Event(tToken.Value);
                        parent.NameRange = tToken.Range;
                        parent.IsInterfaceEvent = true;
                    }
                    else
                    {
                        base.SynErr(0x153);
                    }
                    if ((parent != null) && (base.CurrentVisibilityToken != null))
                    {
                        parent.SetVisibility(this.CurrentMemberVisibility, base.CurrentVisibilityToken);
                    }
                    // The context is opened and the null visibility entries are pushed only when
                    // an event was created. The matching pops and `CloseContext` below use the
                    // same check, so they stay paired.
                    if (parent != null)
                    {
                        base.OpenContext(parent);
                        this.AddAttributes(parent);
                        this._MemberVisibilities.Push(null);
                        this._VisibilityTokens.Push(null);
                    }
                    // The event body is either an accessor block opened by 10 and closed by 11, or
                    // just token 15.
                    if (la.Type == 10)
                    {
                        Get();
                        base.ReadBlockStart(tToken.Range);
                        this.AccessorSpecification();
                        base.Expect(11);
                        base.ReadBlockEnd(tToken.Range);
                    }
                    else if (la.Type == 15)
                    {
                        Get();
                    }
                    else
                    {
                        base.SynErr(0x154);
                    }
                    if (parent != null)
                    {
                        parent.SetRange(GetRange(token4, tToken));
                        base.SetStaticVirtual(parent);
                        this._MemberVisibilities.Pop();
                        this._VisibilityTokens.Pop();
                        base.CloseContext();
                    }
                }
                else
                {
                    Get();
                    while ((la.Type == 0x7c) || (la.Type == 0x8e))
                    {
                        this.VirtualStaticInMemberDeclaration(decl);
                    }
                    this.TypeSpecifierSeq(out expression);
                    this.PropertyDeclarator(ref decl, out lResult);
                    expression = this.GetFullType(decl, expression);
                    Property property = null;
                    LanguageElementCollection indexes = null;
                    property = base.CreateProperty(expression, lResult, token4.Range);
                    // Token 8 introduces property indexes, which must then be followed by the
                    // accessor block. Without indexes, either the block or token 15 ends the
                    // property.
                    if ((la.Type == 8) || (la.Type == 10))
                    {
                        if (la.Type == 8)
                        {
                            this.PropertyIndexes(out indexes);
                            if (property != null)
                            {
                                property.SetParameters(indexes);
                            }
                        }
                        base.Expect(10);
                        base.ReadBlockStart(tToken.Range);
                        this.AccessorSpecification();
                        base.Expect(11);
                        base.ReadBlockEnd(tToken.Range);
                    }
                    else if (la.Type == 15)
                    {
                        Get();
                    }
                    else
                    {
                        base.SynErr(0x155);
                    }
                    // The visibility stacks are popped and the context closed only when
                    // `CreateProperty` returned a property; this method pushes nothing for it.
                    if (property != null)
                    {
                        property.SetRange(GetRange(property, tToken));
                        this.CheckPropertyForAbstract(property);
                        this._MemberVisibilities.Pop();
                        this._VisibilityTokens.Pop();
                        base.CloseContext();
                    }
                }
            }
            else if ((la.Type == 0xb7) || (la.Type == 0xc4))
            {
                // Both delegate keywords are handled the same way. `token5` records the keyword,
                // so the delegate's range runs from it to the terminating token 15.
                if (la.Type == 0xc4)
                {
                    Get();
                }
                else
                {
                    Get();
                }
                DevExpress.CodeRush.StructuralParser.Token token5 = tToken;
                this.TypeSpecifierSeq(out expression);
                this.Declarator(ref decl, out lResult);
                expression = this.GetFullType(decl, expression);
                base.Expect(15);
                this.GetDelegate(expression, lResult, decl, base.CurrentVisibilityToken, this.CurrentMemberVisibility, token5.Range, tToken.Range);
            }
            else if (la.Type == 0x74)
            {
                this.UsingDeclaration();
            }
            else if (la.Type == 0xb8)
            {
                this.GenericDeclaration();
            }
            else if ((la.Type == 0x47) || (la.Type == 0xb9))
            {
                if (la.Type == 0xb9)
                {
                    Get();
                    token2 = tToken;
                }
                base.Expect(0x47);
                // The template modifier's context stays open while the templated member is parsed
                // recursively, so that member is nested under it. The range is widened afterwards
                // to the member's last token, starting at the export token when one was present.
                TemplateModifier modifier = new TemplateModifier();
                base.OpenContext(modifier);
                modifier.SetRange(tToken.Range);
                base.Expect(30);
                this.TEMPLATEParameterList(out templateParams);
                base.Expect(0x1d);
                this.SetTemplateParameters(templateParams, modifier);
                this.MemberDeclaration();
                if (token2 != null)
                {
                    modifier.IsExport = true;
                    modifier.SetRange(GetRange(token2, tToken));
                }
                else
                {
                    modifier.SetRange(GetRange(modifier, tToken));
                }
                base.CloseContext();
            }
            else if (la.Type == 0x41)
            {
                // An extern declaration takes an optional token 5, skips tokens outside set 0x4a
                // with errors, and then contains either a braced run of members (setting
                // `HasBrackets`) or a single member.
                Get();
                ExternDeclaration externDeclaration = null;
                externDeclaration = new ExternDeclaration();
                externDeclaration.SetRange(tToken.Range);
                base.OpenContext(externDeclaration);
                if (la.Type == 5)
                {
                    Get();
                }
                while (!base.StartOf(0x4a))
                {
                    base.SynErr(0x156);
                    Get();
                }
                if (la.Type == 10)
                {
                    Get();
                    externDeclaration.HasBrackets = true;
                    while (base.StartOf(0x40))
                    {
                        this.MemberDeclaration();
                    }
                    base.Expect(11);
                }
                else if (base.StartOf(0x40))
                {
                    this.MemberDeclaration();
                }
                else
                {
                    base.SynErr(0x157);
                }
                externDeclaration.SetRange(GetRange(externDeclaration, tToken));
                base.CloseContext();
            }
            else
            {
                base.SynErr(0x158);
            }
            // If no branch consumed anything and `la` is neither null nor of type 0, one token is
            // consumed. This guarantees progress for callers that loop over members, such as the
            // extern block above.
            if (((la != null) && (la.Type != 0)) && (la == oldToken))
            {
                Get();
            }
        }

        /// <summary>
        /// Records a virtual (0x7c) or static (0x8e) prefix. The parser fields keep only the most
        /// recent of the two, because each clears the other. On `decl` each is set on its own, so
        /// static then virtual leaves `_StaticToken` null but `decl` holding both tokens.
        /// </summary>
        private void VirtualStaticInMemberDeclaration(CppDeclarator decl)
        {
            if (la.Type == 0x7c)
            {
                Get();
                this._VirtualToken = tToken;
                this._StaticToken = null;
                if (decl != null)
                {
                    decl.VirtualToken = tToken;
                }
            }
            else if (la.Type == 0x8e)
            {
                Get();
                this._VirtualToken = null;
                this._StaticToken = tToken;
                if (decl != null)
                {
                    decl.StaticToken = tToken;
                }
            }
            else
            {
                base.SynErr(0x159);
            }
        }
        /// <summary>
        /// Parses the declarators of one member declaration and adds each resulting `BaseVariable`.
        /// Only the first one gets its range widened over the specifiers, storage class, literal
        /// and init-only tokens, along with static/virtual ranges. Later ones are linked to the
        /// previous variable and all get the first variable as ancestor. The shared member tokens
        /// are cleared at the end.
        /// </summary>
        private void MemberDeclaratorList(CppDeclarator whichVariable, TypeReferenceExpression type, ref CallingConventionSpecifier callingSpecifier, ref DevExpress.CodeRush.StructuralParser.Token callingToken)
        {
            CodeElement element = null;
            ArrayList list = new ArrayList();
            Variable lastVariable = null;
            this.MemberDeclarator(whichVariable, type, out element, ref callingSpecifier, ref callingToken);
            if ((element != null) && (element is BaseVariable))
            {
                element.SetRange(GetRange(whichVariable.RangeVariable, element.Range));
                this.AddNode(element);
                // The range is widened to include the pending storage-class range only when that
                // range starts after the parent's start and ends before this element. The pending
                // range is then emptied so it is applied once.
                if ((this.StorageClassRange != DevExpress.CodeRush.StructuralParser.SourceRange.Empty) && (element.Parent.Range.Start < this.StorageClassRange.Start))
                {
                    if (element.InternalRange.Bottom > this.StorageClassRange.Bottom)
                    {
                        element.SetRange(GetRange(base.StorageClassRange, element));
                        base.StorageClassRange = DevExpress.CodeRush.StructuralParser.SourceRange.Empty;
                    }
                }
                this.AddAttributes(element);
                this.SetStaticVirtualRanges(element, whichVariable);
                list.Add(element);
                lastVariable = element as Variable;
                if (this._LiteralToken != null)
                {
                    (element as BaseVariable).IsLiteral = true;
                    element.SetRange(AdditionRange(this._LiteralToken, element));
                }
                if (this._InitOnlyToken != null)
                {
                    (element as BaseVariable).IsInitOnly = true;
                    element.SetRange(AdditionRange(this._InitOnlyToken, element));
                }
            }
            while (la.Type == 7)
            {
                Get();
                this.MemberDeclarator(whichVariable, type, out element, ref callingSpecifier, ref callingToken);
                if ((element != null) && (element is BaseVariable))
                {
                    // Next/previous links are made only when the declarator kind is Variable. In
                    // that case each new element is joined to the last element in the list.
                    if ((whichVariable.Variable == CppDeclaratorType.Variable) && (list.Count > 0))
                    {
                        Variable variable = (Variable)list[list.Count - 1];
                        variable.SetNextVariable((Variable)element);
                        ((Variable)element).SetPreviousVariable(variable);
                    }
                    this.AddNode(element);
                    this.AddAttributes(element);
                    list.Add(element);
                    // `lastVariable` is set only from the first declarator. For example, in a
                    // declaration with three names, both the second and third variables get the
                    // first as their ancestor.
                    if ((lastVariable != null) && (element is Variable))
                    {
                        (element as Variable).SetAncestorVariable(lastVariable);
                    }
                    if (this._LiteralToken != null)
                    {
                        (element as BaseVariable).IsLiteral = true;
                    }
                    if (this._InitOnlyToken != null)
                    {
                        (element as BaseVariable).IsInitOnly = true;
                    }
                }
            }
            // Clearing the shared tokens here keeps literal, init-only, virtual or static from
            // applying to the next member.
            this._VirtualToken = null;
            this._LiteralToken = null;
            this._InitOnlyToken = null;
            this._StaticToken = null;
        }
        /// <summary>
        /// Parses an event's type. It skips an optional token 170, reads an optional nested-name
        /// qualifier and an optional 0x47 token that begins a template expression, then reads the
        /// type name. A following 0x1a wraps the result in a managed pointer.
        /// </summary>
        private void EventType(out TypeReferenceExpression result)
        {
            Expression expression;
            Expression lResult = null;
            Expression expression3 = null;
            result = null;
            TemplateExpression expression4 = null;
            if (la.Type == 170)
            {
                Get();
            }
            if (base.IsNestedNameSpecifier())
            {
                this.NestedNameSpecifier(out expression3, true);
            }
            if (la.Type == 0x47)
            {
                Get();
                expression4 = new TemplateExpression();
                expression4.SetRange(tToken.Range);
            }
            this.TypeName(out lResult, true);
            expression = this.SetTemplateExpressionSource(expression4, lResult);
            // The cast assumes that `SetTemplateExpressionSource` returned a
            // `TypeReferenceExpression`; any other kind of expression would throw here.
            result = (TypeReferenceExpression)expression;
            if (expression3 != null)
            {
                result.Qualifier = expression3;
            }
            if (la.Type == 0x1a)
            {
                TypeReferenceExpression typeStart = result;
                Get();
                PostfixDeclarator declarator = new PostfixDeclarator();
                declarator.TypeValue = TypeReferenceType.Pointer;
                declarator.IsManaged = true;
                ArrayList list = new ArrayList();
                list.Add(declarator);
                result = this.GetTypeFromPtrOperator(result, list);
                // The range spans from the start of the type to the pointer token.
                result.SetRange(GetRange(typeStart, tToken));
            }
        }
    }
}
