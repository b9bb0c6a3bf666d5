/*
 * Parses C++ declarations into structural-parser nodes: declaration specifiers, declarators with
 * initializers, namespace definitions and aliases, using declarations and directives, linkage
 * specifications, function bodies and function try blocks. Each method is a recursive-descent step
 * that reads the lookahead token la and the last consumed token tToken, consumes tokens with Get
 * or Expect, and reports SynErr with its own code when no alternative matches. A CppDeclarator
 * passed by ref collects prefixes, ranges, names and flags as it moves through DeclSpecifier,
 * TypeSpecifier, Declarator and InitDeclarator, and InitDeclaratorList turns each declarator into
 * a variable node added to the current context. Pending attributes travel between methods through
 * the shared _Attributes field, and most methods take a macro number before reading and pass it to
 * AddExpressionMacroName with their result at the end.
 */
namespace TelraTro.CppParser
{
  using System;
  using System.Collections;
  using DevExpress.CodeRush.StructuralParser;
  using TelraTro.VariableParametrs;
  public partial class ParserCpp: CppParserBase
  {
    #region Private Methods
    
    /// <summary>
    /// Reads prefixes before the type, then the type through TypeSpecifier, then trailing prefixes.
    /// When a prefix was seen, whichVariable.RangeVariable is widened to start at RangePrefix. If
    /// IsConstructorOrDestructor is true the method returns with result still null and no type
    /// parsed.
    /// </summary>
    void DeclSpecifier(ref CppDeclarator whichVariable, out TypeReferenceExpression result) {
      // DeclSpecifierSeq  
      result = null;
      // Taken before any token of the sequence is consumed and handed to AddExpressionMacroName
      // once result is known; InitDeclarator, Declarator, TypeSpecifier and others follow the same
      // pattern.
      uint macroNumber = SetMacroNumber();

      while(StartOf(53)) {
        DeclSpecifierPrefix(ref whichVariable);
        }
      try
        {
        if (IsConstructorOrDestructor() )
          {
          return;
          }
        }
      finally
        {
        // The finally block runs on the early constructor or destructor return as well as on
        // fall-through, so the prefix range is merged into RangeVariable on both paths.
        if(whichVariable.IsPrefix) whichVariable.RangeVariable = GetRange(whichVariable.RangePrefix, whichVariable.RangeVariable);
        }
      TypeSpecifier(ref whichVariable, out result);
      // Repeated because TypeSpecifier overwrites RangeVariable with the type's own range, which
      // would otherwise drop the prefix.
      if(whichVariable.IsPrefix) whichVariable.RangeVariable = GetRange(whichVariable.RangePrefix, whichVariable.RangeVariable);
      AddExpressionMacroName(result,macroNumber);
      while (StartOf(53))
      {
        DeclSpecifierPrefix(ref whichVariable);
      }

    }

    /// <summary>
    /// Parses one declarator and its optional initializer and builds the variable node with
    /// CreatorVariable. variable stays null when the declarator yields no name, and callers skip
    /// such entries.
    /// </summary>
    void InitDeclarator(CppDeclarator variableEnum, TypeReferenceExpression type, out BaseVariable variable) {
      variable = null;

      Expression lDeclaratorName = null;
      Expression resultInitializer = null;
      TypeReferenceExpression clonedType = null;
      // The type is cloned because InitDeclaratorList passes the same type to every declarator of
      // a list; GetFullType then works on a per-declarator copy.
      if(type != null)
        clonedType =(TypeReferenceExpression)type.Clone();
      DevExpress.CodeRush.StructuralParser.Token startToken = la;
      // The same CppDeclarator is reused for every declarator in a list, so its nested list is
      // cleared before each one.
      variableEnum.ResetNestedList();

      uint macroNumber = SetMacroNumber();

      DevExpress.CodeRush.StructuralParser.SourceRange operatorRange = DevExpress.CodeRush.StructuralParser.SourceRange.Empty;
      DevExpress.CodeRush.StructuralParser.SourceRange endOfRange = DevExpress.CodeRush.StructuralParser.SourceRange.Empty; 

      Declarator(ref variableEnum, out lDeclaratorName);
      clonedType = GetFullType(variableEnum, clonedType);

      // Only token kinds 12 and 27 start an initializer; these are the two alternatives
      // Initializer accepts.
      if(la.Type == 12 || la.Type == 27) {
        Initializer(out resultInitializer, ref variableEnum, out operatorRange); 
      }
      if(variableEnum != null && lDeclaratorName != null) {
        if(la != null) {
          // Kinds 15 and 7 are the tokens that end a declarator in BlockDeclaration and separate
          // declarators in InitDeclaratorList; when one of them follows, the variable range runs
          // through it, otherwise it ends at the last consumed token.
          if(la.Type == 15 || la.Type == 7){
            endOfRange = la.Range;
          }
          else {
            endOfRange = tToken.Range;
          }
        }
        else {
           endOfRange = tToken.Range;
        }

        variable = CreatorVariable(variableEnum, clonedType, variableEnum.SecondNameType.Trim(), lDeclaratorName, resultInitializer, operatorRange);
        variable.SetRange(GetRange(startToken, endOfRange));
        // StorageClassRange is shared parser state, so it is merged into the first declarator that
        // sees it and then reset to Empty, which keeps later declarators in the same list from
        // taking it too.
        if (StorageClassRange != SourceRange.Empty)
        {
          variable.SetRange(SourceRange.Union(variable.Range, StorageClassRange));
          StorageClassRange = SourceRange.Empty;
        }
      }

      // Receives the original type rather than the clone, so the macro name is attached to the
      // shared specifier type.
      AddExpressionMacroName(type, macroNumber);
          
    }

    /// <summary>
    /// Two forms: a plain expression when the lookahead is in set 20, or a declaration form (type,
    /// declarator, token 27, assignment expression) when it is in set 16. In the declaration form
    /// result is the assignment expression, and only that form attaches the macro name.
    /// </summary>
    void Condition(out Expression result) {
      result = null;
      DevExpress.CodeRush.StructuralParser.TypeReferenceExpression lType = null;
      DevExpress.CodeRush.StructuralParser.Expression lDeclaratorName = null;
      CppDeclarator declaratorEnum = new CppDeclarator();
      uint macroNumber = SetMacroNumber();
      if(StartOf(20)) {
        Expression(out result);
      } else if (StartOf(16)) {
        TypeSpecifierSeq(out lType);
        Declarator(ref declaratorEnum, out lDeclaratorName);
        lType = GetFullType(declaratorEnum,lType);
        Expect(27);
        AssignmentExpression(out result);
        AddExpressionMacroName(result, macroNumber);
      } else SynErr(300);

    }

    /// <summary>
    /// Pending attributes are moved from _Attributes onto the declarator and the field is cleared
    /// while the declarator is parsed; afterwards the declarator's attributes are written back to
    /// _Attributes so the caller still finds them.
    /// </summary>
    void Declarator(ref CppDeclarator variableEnum, out Expression nameVariable) {
      nameVariable = null;
      ArrayList arrayCppDeclaratorExt = new ArrayList();


      if (_Attributes != null) {
        variableEnum.Attributes = _Attributes;
        _Attributes = null;
      }
      uint macroNumber = SetMacroNumber();
      // Pointer operators are gathered in source order into arrayCppDeclaratorExt and handed to
      // DirectDeclarator together with the name.
      while(StartOf(19)) {
        PtrOperator(ref arrayCppDeclaratorExt);
      }
      while(StartOf(53)) {
        DeclSpecifierPrefix(ref variableEnum);
      }
      DirectDeclarator(ref variableEnum, arrayCppDeclaratorExt, out nameVariable);
      _Attributes = variableEnum.Attributes;
      AddExpressionMacroName(nameVariable, macroNumber);
    }

    /// <summary>
    /// The for-init part is either an expression or a declaration, and token kind 15 is required
    /// after either form.
    /// </summary>
    void ForInitStatement(out LanguageElement lResult) {
      DevExpress.CodeRush.StructuralParser.Expression lExpr = null;
      lResult = null;

      DevExpress.CodeRush.StructuralParser.TypeReferenceExpression lTypeResult = null;
      CppDeclarator variable = new CppDeclarator();
      ArrayList listVariable = new ArrayList();
      if(IsExpressionStatement() ) {
        // if there is only Expression
        Expression(out lExpr);
        lResult = lExpr;
      } else if (StartOf(16)) {
        // Attributes are read only when the lookahead is kind 8, the same kind that keeps the loop
        // in Attributes going.
        if (la.Type == 8) Attributes ();
        DeclSpecifier(ref variable, out lTypeResult);
        InitDeclaratorList(variable, lTypeResult, out listVariable);
        if (listVariable != null)
        {
          for (int i = 0; i < listVariable.Count; i++)
          {
            // InitDeclaratorList has already added each variable to Context with AddNode; it is
            // removed there and re-added as a For initializer, or as a detail node when the
            // context is not a For.
            Context.RemoveNode((LanguageElement)listVariable[i]);

            if (Context is For)
            {
              (Context as For).AddInitializer((LanguageElement)listVariable[i]); 
            }
            else AddDetailNode((LanguageElement)listVariable[i]);
          }
        }
      } else SynErr(301);
      Expect(15);
    }
    #region Specifiers
    /// <summary>
    /// Qualifiers of kind 107 or 135 before the type are stored as ForwardBaseType, and those after
    /// it as BackwardBaseType with their range. When HasType reports no type, an implicit "int"
    /// reference is created instead. The type name is also appended to whichVariable.FullName.
    /// </summary>
    void TypeSpecifier(ref CppDeclarator whichVariable, out TypeReferenceExpression result) {
      // Core block of TypeSpecifierSeq
      result = null;
      // st marks the first token of this call and later drives both the FullName text and
      // RangeVariable.
      DevExpress.CodeRush.StructuralParser.Token st = la;
      uint macroNumber = SetMacroNumber();
      ConstVolatileQualifier lCV = new ConstVolatileQualifier();

      if (la.Type == 107 || la.Type == 135) {
        CvQualifier(ref lCV);
        whichVariable.ForwardBaseType = SetDeclarator(lCV);
      }
      while (StartOf(53)) DeclSpecifierPrefix(ref whichVariable);
      
      if(HasType(whichVariable) ) {
        TypeSpecifierCore(out result, whichVariable);
      } else  
      {
        // With no type name, for example only qualifiers or prefixes, the range of the implicit
        // int is the prefix range, the qualifier range, or the span of both when both exist. When
        // neither exists it falls back to the starting token.
        result = new TypeReferenceExpression("int");
        if(whichVariable.RangePrefix != SourceRange.Empty || lCV.Range != SourceRange.Empty)
        {
          if(whichVariable.RangePrefix == SourceRange.Empty) result.SetRange( lCV.Range );
          else if(lCV.Range == SourceRange.Empty) result.SetRange( whichVariable.RangePrefix );
          else result.SetRange (GetRange(lCV.Range,whichVariable.RangePrefix));
        }
        else result.SetRange ( st.Range);
      }
      if(result != null ) {
        // When the type starts at st only its name is appended; otherwise st's text goes in front
        // of it. Starting from an empty FullName with a type named "int" that begins at st, the
        // result is " int" with a leading space.
        if(st.Range.Start == result.Range.Start) whichVariable.FullName = whichVariable.FullName + " " + result.Name.Trim();
        else whichVariable.FullName = whichVariable.FullName + " " + st.Value.Trim() + " " + result.Name.Trim();

        // With HasType set, RangeVariable and the type's own range both span from st to the end of
        // the type; otherwise RangeVariable is just the starting token.
        if(whichVariable.HasType)
        {
          whichVariable.RangeVariable = GetRange(st.Range, result.Range);
          result.SetRange(GetRange(st.Range, result.Range));
        }
        else {
          whichVariable.RangeVariable = st.Range;
        }
        // st moves to the lookahead so that BackwardBaseTypeRange below starts at the first
        // trailing qualifier token.
        st = la;
      }

      while (StartOf(53)) DeclSpecifierPrefix(ref whichVariable);
      if (la.Type == 107 || la.Type == 135) {
        CvQualifier(ref lCV);
            whichVariable.BackwardBaseType = SetDeclarator(lCV);
        whichVariable.BackwardBaseTypeRange = GetRange(st.Range, tToken.Range);
      }
      while (StartOf(53)) DeclSpecifierPrefix(ref whichVariable);
      AddExpressionMacroName(result, macroNumber);
    }
        #endregion Specifiers

    /// <summary>
    /// Each call starts a new collection in _Attributes and reads attribute sections while the
    /// lookahead is kind 8. _IsAttributeContext is true only while the sections are being parsed.
    /// </summary>
    void Attributes() {
      CppAttributeSection attributeSection = null;
      _Attributes = new LanguageElementCollection();
      _IsAttributeContext = true;

      AttributeSection(out attributeSection);
      _Attributes.Add(attributeSection);
      while (la.Type == 8) {
        AttributeSection(out attributeSection);
        _Attributes.Add(attributeSection);
      }
      _IsAttributeContext = false;
    }

    /// <summary>
    /// Builds one variable per declarator, adds each to the current context with its attributes,
    /// and returns them in order. Only the first variable's range is widened to cover the specifier
    /// range in RangeVariable.
    /// </summary>
    void InitDeclaratorList(CppDeclarator whichVariable, TypeReferenceExpression type, out ArrayList declarators) {
      BaseVariable variable = null;
      declarators = new ArrayList();
      Variable firstVariable = null;

      InitDeclarator(whichVariable, type, out variable);
      if (variable != null) {
        variable.SetRange(GetRange(whichVariable.RangeVariable, variable.Range));
        AddNode(variable);
        AddAttributes(variable);
        declarators.Add(variable);
        firstVariable = variable as Variable;
      }
      while (la.Type == 7) {
        Get();
        // Kind 107 or 135 tokens after a separator are consumed without being recorded; these are
        // the same kinds TypeSpecifier passes to CvQualifier.
        while (la.Type == 107 || la.Type == 135) {
          Get();
        }
        InitDeclarator(whichVariable, type, out variable);
        if (variable != null) {
          AddNode(variable);
          AddAttributes(variable);
          // For plain variables, each entry is linked both ways to the one before it in the list,
          // and each later Variable also gets the first one as its ancestor. With three
          // declarators the second and third both have the first as ancestor.
          if (whichVariable.Variable == CppDeclaratorType.Variable && declarators.Count > 0) {
            Variable previousVariable = (Variable)declarators[declarators.Count - 1];
            previousVariable.SetNextVariable((Variable)variable);
            ((Variable)variable).SetPreviousVariable(previousVariable);
          }
          declarators.Add(variable);
          if (variable is Variable && firstVariable != null) {
            (variable as Variable).SetAncestorVariable(firstVariable);
          }
        }
      }
    }

    /// <summary>
    /// Chooses among a simple declaration (set 54), a namespace definition or alias (kind 63), a
    /// using declaration or directive (kind 116), a linkage specification (kind 65), and a kind 177
    /// form whose fixed token sequence is consumed without building a node.
    /// </summary>
    void BlockDeclaration() {
      DevExpress.CodeRush.StructuralParser.NamespaceReference usingNamespace = null;
      
      DevExpress.CodeRush.StructuralParser.TypeReferenceExpression forwardType = null;
      CppDeclarator variable = new CppDeclarator();
      ArrayList listVariable = new ArrayList();


      if(StartOf(54)) {
        // Handling of attribute
        if (la.Type == 8) Attributes ();
        // Handling of empty DeclSpecifier
        
        if(StartOf(16)) DeclSpecifier(ref variable, out forwardType);
        // Both the specifier and the declarator list are optional here; the declared nodes are
        // already added to the context inside InitDeclaratorList.
        if(StartOf(55)) InitDeclaratorList(variable, forwardType, out listVariable);
        Expect(15);
      } else if (la.Type == 63) {
        Get();
        DevExpress.CodeRush.StructuralParser.Token beginNamespace = tToken; 
        // a namespace that has no name is anonymous
        DevExpress.CodeRush.StructuralParser.Token lIdentNode = null;

        // When no identifier follows, lIdentNode stays null and the namespace is treated as
        // anonymous by GetNamespace.
        if(StartOf(8)) {
          Identifier();
          lIdentNode = tToken;
        }
        
        if (la.Type == 10) {
          Get();
          Namespace lNamespace = GetNamespace(lIdentNode);
          
          // The namespace is opened as the context before its declarations are read, so each
          // nested Declaration attaches to it; its range and registration come after CloseContext,
          // once the closing token is known.
          OpenContext(lNamespace);
          ReadBlockStart(tToken.Range);
          while(StartOf(2) ) {
            Declaration();
          }
          Expect(11);
          ReadBlockEnd(tToken.Range);

          CloseContext();
          lNamespace.SetRange(GetRange(beginNamespace, tToken));
          AddNamespaceToDeclaredList(lNamespace);
        } else if (la.Type == 27) {
          Get();
          // namespace B1 = B 
          string resultNameSpace = "";
          ElementReferenceExpression lNestedrResult = null;

          QualifiedNamespaceSpecifier(out resultNameSpace, out lNestedrResult );
          Expect(15);
          // Alias form: the qualified target name and its reference expression are recorded as
          // aliases for the new identifier before the reference node is built.
          SetAliases(resultNameSpace, lIdentNode, lNestedrResult);

          if(lIdentNode != null) {
            usingNamespace = GetNamespaceReference(lIdentNode, resultNameSpace, lNestedrResult);
          } else {
            usingNamespace = GetNamespaceReference(null, resultNameSpace, lNestedrResult);
          }
          usingNamespace.SetRange(GetRange(beginNamespace, tToken));
          AddNode(usingNamespace);
        } else 
          SynErr(302);
      } else if (la.Type == 116) {
        Get();
        DevExpress.CodeRush.StructuralParser.Token usingBeginToken = tToken;
        DevExpress.CodeRush.StructuralParser.Token lTypename = null;
        DevExpress.CodeRush.StructuralParser.Expression lNestedResult = null;
        DevExpress.CodeRush.StructuralParser.Expression lUnqResult= null;
        // Using declaration: an optional kind 106 token, an optional kind 170 token kept as
        // lTypename, an optional nested name specifier, then the unqualified name, all combined by
        // GetElementReference.
        if(StartOf(10)) {
          if (la.Type == 106) {
            Get();
          }
          if (la.Type == 170) {
            Get();
            lTypename = tToken;
          }
          if (IsNestedNameSpecifier() ) {
            NestedNameSpecifier(out lNestedResult, false);
          }
          UnqualifiedId(out lUnqResult);
          Expect(15);
          Expression lUsingExpr = GetElementReference(lTypename, lNestedResult, lUnqResult);
          DevExpress.CodeRush.StructuralParser.UsingDeclaration lUsingDecl = GetUsingDeclaration(lUsingExpr);

          lUsingDecl.SetRange(GetRange(usingBeginToken, tToken));
          AddNode(lUsingDecl);
        } else if (la.Type == 63) {
          // using directive
          Get();

          string resultNameSpaceUsing = "";
          ElementReferenceExpression lNestedResultUsing = null;
          QualifiedNamespaceSpecifier(out resultNameSpaceUsing, out lNestedResultUsing);
          Expect(15);
          ProcessUsingNamespaceDirective(resultNameSpaceUsing, lNestedResultUsing, usingBeginToken);
        } else SynErr(303);
      } else if (la.Type == 65) {
        LinkageSpecification();
      } else if (la.Type == 177) {
        Get();
        Expect(12);
        Expect(5);
        Expect(13);
        Expect(15);
      } else SynErr(304);
    }

    /// <summary>
    /// Maps one calling-convention token to its enum value; kinds 73 and 202 both give Stdcall, and
    /// 208 and 209 both give Clrcall. callingToken is the lookahead before consumption. On an
    /// unknown kind no token is consumed and the specifier stays None.
    /// </summary>
    void CallingConventionSpecifier(out DevExpress.CodeRush.StructuralParser.Token callingToken, out DevExpress.CodeRush.StructuralParser.CallingConventionSpecifier callingSpecifier) {
      callingToken = la;
      callingSpecifier = DevExpress.CodeRush.StructuralParser.CallingConventionSpecifier.None;
      switch(la.Type) {
      case 144: {
        Get();
        callingSpecifier = DevExpress.CodeRush.StructuralParser.CallingConventionSpecifier.Cdecl;
        break;
        }
      case 95: {
        Get();
        callingSpecifier = DevExpress.CodeRush.StructuralParser.CallingConventionSpecifier.Naked;
        break;
        }
      case 73:
      case 202: {
        Get();
        callingSpecifier = DevExpress.CodeRush.StructuralParser.CallingConventionSpecifier.Stdcall;
        break;
        }
      case 203: {
        Get();
        callingSpecifier = DevExpress.CodeRush.StructuralParser.CallingConventionSpecifier.CdeclModOpt;
        break;
        }
      case 204: {
        Get();
        callingSpecifier = DevExpress.CodeRush.StructuralParser.CallingConventionSpecifier.ThiscallModOpt;
        break;
        }
      case 205: {
        Get();
        callingSpecifier = DevExpress.CodeRush.StructuralParser.CallingConventionSpecifier.PascalModOpt;
        break;
        }
      case 206: {
        Get();
        callingSpecifier = DevExpress.CodeRush.StructuralParser.CallingConventionSpecifier.CcallModOpt;
        break;
        }
      case 207: {
        Get();
        callingSpecifier = DevExpress.CodeRush.StructuralParser.CallingConventionSpecifier.Fastcall;
        break;
        }
      case 208:
      case 209: {
        Get();
        callingSpecifier = DevExpress.CodeRush.StructuralParser.CallingConventionSpecifier.Clrcall;
        break;
        }

      case 186: {
        Get();
        callingSpecifier = DevExpress.CodeRush.StructuralParser.CallingConventionSpecifier.Managed;
        break;
        }
      case 104: {
        Get();
        callingSpecifier = DevExpress.CodeRush.StructuralParser.CallingConventionSpecifier.Unmanaged;
        break;
        }
      case 88: {
        Get();
        callingSpecifier = DevExpress.CodeRush.StructuralParser.CallingConventionSpecifier.Thiscall;
        break;
        }
      default:  
        SynErr(305);
        break;
      }
    }

    /// <summary>
    /// Kind 27 form: operatorRange is that token and the clause after it is the result. Kind 12
    /// form: a parenthesized list becomes a ShortInitializeExpression spanning both parentheses,
    /// with arguments added in order, and the declarator is flagged IsShortInitializer;
    /// operatorRange stays Empty there.
    /// </summary>
    void Initializer(out Expression afterEqualToken, ref CppDeclarator declorator, out DevExpress.CodeRush.StructuralParser.SourceRange operatorRange) {
      afterEqualToken = null;

      uint macroNumber = SetMacroNumber();

      operatorRange = DevExpress.CodeRush.StructuralParser.SourceRange.Empty;

      DevExpress.CodeRush.StructuralParser.Token lParenToken = null;
      DevExpress.CodeRush.StructuralParser.Token rParenToken = null;
      ExpressionCollection lExpressionListResult = null;
      
      if(la.Type == 27) {
        Get();
        operatorRange = tToken.Range;
        InitializerClause(ref afterEqualToken);
        AddExpressionMacroName(afterEqualToken, macroNumber);
      } else if (la.Type == 12) {
        Get();
        lParenToken = tToken;
        ExpressionList(out lExpressionListResult);
        Expect(13);
        rParenToken = tToken;
        ShortInitializeExpression shortInitializer = new ShortInitializeExpression();
        afterEqualToken = shortInitializer;
        shortInitializer.SetRange(GetRange(lParenToken, rParenToken));
        shortInitializer.SetParensRange(shortInitializer.Range);
        if (lExpressionListResult != null)
        {
          for (int i = 0; i < lExpressionListResult.Count; i++)
          {
            shortInitializer.AddArgument(lExpressionListResult[i]);
          }
        }
        declorator.IsShortInitializer = true;
      } else SynErr(306);
    }

    /// <summary>
    /// Stores the consumed modifier token in its slot on the declarator, with kinds 171 and 189
    /// both going to AbstractToken. IsPostfix is set only when a modifier was consumed; on error
    /// nothing is consumed.
    /// </summary>
    void FunctionModifier(ref CppDeclarator whichMethod) {
      bool isModifier = false;

      if (la.Type == 171 || la.Type == 189) {
        Get();
        whichMethod.AbstractToken = tToken;
        isModifier = true;
      } else if (la.Type == 66) {
        Get();
        whichMethod.NewToken = tToken;
        isModifier = true;
      } else if (la.Type == 180) {
        Get();
        whichMethod.OverrideToken = tToken;
        isModifier = true;
      } else if (la.Type == 172) {
        Get();
        whichMethod.SealedToken = tToken;
        isModifier = true;
      } else SynErr(307);

      if (isModifier) whichMethod.IsPostfix = true;
    }

    /// <summary>
    /// After token 27, either a list of overridden names follows, or a kind 2 token that marks the
    /// declarator IsNullBody.
    /// </summary>
    void OverrideSpecifier(ref CppDeclarator whichOverride) {
      Expect(27);
      if(StartOf(13)) {
        OverriddenNameList(ref whichOverride);
      } else if (la.Type == 2) {
        Get();
        whichOverride.IsNullBody = true;
      } else SynErr(308);
    }

    /// <summary>
    /// Collects each member initializer as a detail node of one ComplexConstructorInitializer. Name
    /// joins the first initializer's Name, then the text of each separator and the next Name. Only
    /// the first initializer's range is widened back to the colon token, and NameRange takes that
    /// range.
    /// </summary>
    void CtorInitializer(out ConstructorInitializer lComplex) {
      // public: A(int aVal, char cVal, FAR double *pdVal) : iDummyVariable(aVal, cVal, *pdVal) {};
      // public: A() : B(), D(a){};

      ConstructorInitializer lConstructorInitializer = null;
      lComplex= new ComplexConstructorInitializer();
      lComplex.SetRange(la.Range);
      DevExpress.CodeRush.StructuralParser.Token lColonToken = null;
      string lResultName = string.Empty;
      
      Expect(16);
      lColonToken = tToken;
      MemInitializer(out lConstructorInitializer);
      if(lConstructorInitializer != null) {
        lConstructorInitializer.SetRange(GetRange(lColonToken.Range,lConstructorInitializer.Range));
        lComplex.NameRange = lConstructorInitializer.Range;
        (lComplex as ComplexConstructorInitializer).AddDetailNode(lConstructorInitializer);
      }

      if(lConstructorInitializer != null) lResultName += lConstructorInitializer.Name;
      while(la.Type == 7) {
        
        Get();
        lResultName += tToken.Value;
        MemInitializer(out lConstructorInitializer);
        if (lConstructorInitializer != null)
        {
            (lComplex as ComplexConstructorInitializer).AddDetailNode(lConstructorInitializer);
        }
        if (lConstructorInitializer != null) lResultName += lConstructorInitializer.Name;
      }
      lComplex.Name = lResultName;
      // The range first set from la before Expect(16) is extended to the last consumed token,
      // covering the whole initializer list.
      lComplex.SetRange(GetRange(lComplex,tToken));
    }

    void FunctionBody() {
      DevExpress.CodeRush.StructuralParser.Token lbeginToken = la;
      DevExpress.CodeRush.StructuralParser.Token startToken = null, endToken = null;
      
      // While include files are parsed inside a method, the body between kinds 10 and 11 is
      // skipped rather than parsed, and the method range is extended to a following kind 15 token
      // when there is one.
      if(_IncludeFilesParsing == true && Context != null && (Context is Method) ) {
        Expect(10);
        ReadBlockStart(tToken.Range);

        startToken = la;
        SkipMethodBody();
        endToken = tToken;
       
        Expect(11);
        ReadBlockEnd(tToken.Range);
        if(Context != null && _Reader != null) {
          if (la.Type == 15) Context.SetRange(GetRange(Context, la) );
          else Context.SetRange(GetRange(Context, tToken) );
        }
      }
      else {
        if (la.Type == 10) CompoundStatement();
        else SynErr(309);
      }
    }

    /// <summary>
    /// Consumes kind 94 or 90, an optional constructor initializer, then marks the method as having
    /// a try block and parses the body inside a new Try context, which also holds the constructor
    /// initializer.
    /// </summary>
    void FunctionTryBlock() {
      // FunctionTryBlock is one of Context
      ConstructorInitializer lChildContext = null;
      
      if (la.Type == 94) {
        Get();
      } else if (la.Type == 90) {
        Get();
      } else SynErr(310);
      if (la.Type == 16) {
        CtorInitializer(out lChildContext);
      }

      if(Context is Method)
        (Context as Method).MethodHasTryBlock = true; 

      Try tryContext = new Try();
      OpenContext(tryContext);
      // tToken is the try token, or the last token of the constructor initializer when one was
      // read, so the Try range starts there.
      tryContext.SetRange(tToken.Range);

      if (lChildContext != null) AddNode(lChildContext);
      FunctionBody();
      CloseContext();
      tryContext.SetRange(GetRange(tryContext,tToken));

      // Handlers and the finally clause are parsed after CloseContext, so they run with the
      // context that was active before the Try was opened.
      while (la.Type == 59 ||la.Type == 91) {
        Handler();
      }
      if (la.Type == 6 && la.Value=="finally" || la.Type == 77) {
        FinallyClause();
      }
    }
    /// <summary>
    /// Builds a reference for the last identifier, qualified when a nested name specifier came
    /// first, and a text name made by walking the qualifier through each node's first child.
    /// </summary>
    void QualifiedNamespaceSpecifier(out string name, out ElementReferenceExpression expression) {
      DevExpress.CodeRush.StructuralParser.Expression lNestedResult = null;
      name = "";
      expression = null;
      
      DevExpress.CodeRush.StructuralParser.Token lStartToken = la;
      if (la.Type == 170) {
        Get();
      }
      if (IsNestedNameSpecifier() ) {
        NestedNameSpecifier(out lNestedResult, false);
      }
      Identifier();
      if(lNestedResult != null) {
        expression = new QualifiedElementReference(tToken.Value);
      }
      else {
        expression = new ElementReferenceExpression(tToken.Value);
      }
      expression.NameRange = tToken.Range;
      expression.SetRange(GetRange(lStartToken, tToken));
      if (lNestedResult != null) {
        expression.Qualifier = lNestedResult;
      }
      
       while(lNestedResult != null) {
        // Each step puts the current name and "::" in front of what has been built so far. A
        // qualifier named A whose first node is named B, followed by identifier C, gives B::A::C.
        name = lNestedResult.Name + "::" + name;
        if (lNestedResult.Nodes.Count > 0) lNestedResult = (lNestedResult.Nodes[0] as Expression);  
        else lNestedResult = null;
      }

      // A non-empty name always ends in "::" here, so the identifier is appended directly.
      if(name != "") name += tToken.Value;
      else name = tToken.Value;
      

    }
    #region Template
    /// <summary>
    /// Reads at least one template parameter into a new collection, plus one more for each kind 7
    /// separator.
    /// </summary>
    void TEMPLATEParameterList(out LanguageElementCollection result) {
      result= new LanguageElementCollection();


      TEMPLATEParameter(ref result);
      while (la.Type == 7) {
        Get();
        TEMPLATEParameter(ref result);
      }
    }
    #endregion Template

    #region Linkage
    /// <summary>
    /// Opens an ExternDeclaration as the context, skips an optional kind 5 token, then reads either
    /// a braced block of declarations or a single declaration. Its range runs to the last consumed
    /// token before the context is closed.
    /// </summary>
    void LinkageSpecification() {
      ExternDeclaration externDeclareResult = null;
      Expect(65);
      
        externDeclareResult = new ExternDeclaration();
        externDeclareResult.SetRange(tToken.Range);

        OpenContext(externDeclareResult);
        if (la.Type == 5) {
          Get();
        }
        // Recovery: each token outside set 56 is reported with code 311 and consumed until the
        // lookahead fits.
        while(!StartOf(56) ) {
          SynErr(311);
          Get();
        }
      if (la.Type == 10) {
        Get();
        externDeclareResult.HasBrackets = true;

        while(StartOf(2) ) {
          Declaration();
        }

        Expect(11);
      } else if (StartOf(2)) {
        Declaration();
          // For the single-declaration form, each access-specified child is marked IsExtern, and
          // the first Member child's range is widened to start at the extern declaration.
          for (int i=0;i<externDeclareResult.NodeCount;i++)
          {
              if (externDeclareResult.Nodes[i] is AccessSpecifiedElement) (externDeclareResult.Nodes[i] as AccessSpecifiedElement).IsExtern = true;
          }
          for (int i = 0; i < externDeclareResult.NodeCount; i++)
          {
              if (externDeclareResult.Nodes[i] is Member)
              {
                  (externDeclareResult.Nodes[i] as Member).SetRange(GetRange(externDeclareResult, externDeclareResult.Nodes[i]));
                  break;
              }
          }
      } else SynErr(312);
      externDeclareResult.SetRange(GetRange(externDeclareResult, tToken));
      CloseContext();
    }
    #endregion Linkage
    #endregion Private Methods
  }
}
