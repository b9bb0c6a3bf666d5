/*
 * Recursive-descent rules that turn C++ primary expressions, names, qualified names, operator
 * names and postfix chains into structural-parser expression nodes. PrimaryExpression and
 * PostfixExpression pick a branch by testing la.Type and StartOf sets. Names go to IdExpression,
 * which splits into UnqualifiedId and QualifiedId, and those rely on NestedNameSpecifier, Operator
 * and OperatorFunctionId. Several rules take a number from SetMacroNumber before consuming any
 * token and pass it with the finished node to AddExpressionMacroName. Template argument lists are
 * parsed while the shared _InTemplateArguments field is true, and operator names set the shared
 * _IsClassOperator field.
 */
namespace TelraTro.CppParser {
    using System;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.StructuralParser;
    using TelraTro.CppParser;
    using TelraTro.VariableParametrs;

    public partial class ParserCpp:  CppParserBase {

	/// <summary>
	/// Chooses among a literal, this, a plain identifier, a parenthesized expression and an
	/// id-expression. A plain identifier is taken here only when it is neither a
	/// nested-name-specifier nor a template-id, so forms such as "A::b" or "f&lt;int&gt;" are left
	/// for the later branches. When nothing matches, SynErr is reported and the null result is
	/// still passed to AddExpressionMacroName.
	/// </summary>
	void PrimaryExpression(out Expression result) {
		result = null; uint macroNumber = SetMacroNumber(); 
		if (StartOf(12)) {
			Literal(out result);
		} else if (la.Type == CPPSP.This) {
			Get();
			result = new ThisReferenceExpression(
						  tToken.Value, tToken.Range);
			result.SetRange(tToken.Range);
			 
		} else if ((la.Type == CPPSP.IDENTIFIER || la.Type == CPPSP.OwnIdentifier) && !IsNestedNameSpecifier() && !IsTemplateId()) {
			// Both identifier token kinds are consumed the same way and become an
			// ElementReferenceExpression whose name range and full range are both the identifier's
			// range.
			if (la.Type == CPPSP.IDENTIFIER) {
				Get();
			} else {
				Get();
			}
			result = new ElementReferenceExpression(tToken.Value, tToken.Range);
			result.NameRange = tToken.Range;
			result.SetRange(tToken.Range);
			 
		} else if (la.Type == CPPSP.LeftPAREN) {
			Get();
			// begin keeps the opening parenthesis, so the ParenthesizedExpression spans "("
			// through ")" rather than only the inner expression.
			Token begin = tToken;
			 Expression(out result);
			Expect(CPPSP.RightPAREN);
			ParenthesizedExpression paren = 
									      new ParenthesizedExpression(result);
			 paren.SetRange(GetRange(begin, tToken));
			result = paren;
			 
		} else if (StartOf(13)) {
			IdExpression(out result);
		} else SynErr(251);
		AddExpressionMacroName(result, macroNumber); 
	}

	/// <summary>
	/// Parses one assignment expression and then one more after each comma. A single operand is
	/// returned as it is, while several are gathered into one ComplexExpression. For example, "a =
	/// 1, b, c" gives a list of three whose range runs from the start of "a" to the end of "c".
	/// Whenever ShouldSkipBadToken accepts the next token, that token is consumed before, inside
	/// and after the comma loop.
	/// </summary>
	void Expression(out Expression result) {
		result = null; ComplexExpression listExpression = null;
		uint macroNumber = SetMacroNumber(); 
		UpdateFirstExpressionToken(la);
		
		AssignmentExpression(out result);
		if (ShouldSkipBadToken(la)) {
			Get();
		}
		
		while (la.Type == CPPSP.Comma) {
			if (ShouldSkipBadToken(la)) {
				Get();
			}
			
			ExpectWeak(CPPSP.Comma, 14);
			// The list is created lazily at a comma, seeded with the operand parsed so far, and
			// only when that operand is non-null; null operands are never added.
			if (listExpression == null && result != null) {
			  listExpression = new ComplexExpression();
			  listExpression.Expressions.Add(result); 
			  listExpression.AddDetailNode(result);
			  listExpression.SetRange(result.Range);
			}
			
			AssignmentExpression(out result);
			if (result != null && listExpression != null) {
			  listExpression.Expressions.Add(result);
			  listExpression.AddDetailNode(result);
			  // The list range grows from its own start to the end of each newly added operand.
			  listExpression.SetRange(GetRange(listExpression, result));
			}
			
		}
		// Only when a list was built does it replace the last operand as the result.
		if (listExpression != null) result = listExpression; 
		
		AddExpressionMacroName(result, macroNumber);
		
		if (ShouldSkipBadToken(la)) {
			Get();
		}
		
	}

	/// <summary>
	/// IsUnqualifiedId is tested first, so QualifiedId only sees input that IsUnqualifiedId rejects
	/// and StartOf(13) accepts; anything else is a syntax error with a null result.
	/// </summary>
	void IdExpression(out Expression result) {
		result = null; 
		if (IsUnqualifiedId()) {
			UnqualifiedId(out result);
		} else if (StartOf(13)) {
			QualifiedId(out result);
		} else SynErr(252);
	}

	/// <summary>
	/// Builds a reference for a plain identifier, a template-id with its type arguments, a
	/// destructor name, an operator or conversion-function name, or the ALLOCATE token. The
	/// operator and conversion branches also set _IsClassOperator as a side effect.
	/// </summary>
	void UnqualifiedId(out Expression result) {
		result = null; Expression unqualifiedId = null;
		System.Collections.ArrayList typeArguments = null;
		TypeReferenceExpression conversionTypeId = null;
		string operatorName = string.Empty;  
		uint macroNumber = SetMacroNumber();
		
		// An identifier with no template arguments ahead is a plain name, and its name range
		// equals its full range.
		if (!IsTemplateId() && IsIdentifier(la.Type)) {
			Identifier();
			SourceRange nameRange = tToken.Range;
			ElementReferenceExpression elementRef = 
				  new ElementReferenceExpression(tToken.Value, nameRange);
			elementRef.SetRange(nameRange);
			elementRef.NameRange = nameRange;
			result = elementRef;
			 
		} else if (StartOf(8)) {
			Identifier();
			SourceRange nameRange = tToken.Range;
			ElementReferenceExpression elementRef = 
				  new ElementReferenceExpression(tToken.Value, nameRange);
			elementRef.SetRange(nameRange);
			result = elementRef; 
			
			// The argument list between < and > is optional, so "f<>" leaves typeArguments null.
			// The final range is widened to the closing >.
			Expect(CPPSP.LessThan);
			// _InTemplateArguments is true only while the arguments are parsed and is cleared
			// after the closing >.
			_InTemplateArguments = true; 
			if (StartOf(11)) {
				TEMPLATEArgumentList(out typeArguments);
			}
			Expect(CPPSP.GreaterThan);
			_InTemplateArguments = false;
			SetTypeArguments(result as ReferenceExpressionBase, typeArguments);
			result.SetRange(GetRange(result, tToken));
			 
		} else if (la.Type == CPPSP.TILDE || la.Type == CPPSP.RegularTILDE) {
			if (la.Type == CPPSP.RegularTILDE) {
				Get();
			} else {
				Get();
			}
			Token tilde = tToken; 
			ClassName(out unqualifiedId, false);
			// The destructor name is the tilde's text joined to the class name, so "~" and "Foo"
			// give "~Foo". If ClassName yields null, result stays null.
			if (unqualifiedId != null) 
			{
			  string destructorName = tilde.Value + unqualifiedId.Name;
			  result = new ElementReferenceExpression(destructorName,
				    GetRange(tilde, unqualifiedId)); 
			} 
			 
		} else if (la.Type == CPPSP.OPERATOR) {
			Get();
			Token begin = tToken;
			// operatorRange is taken from the first token after the keyword, so NameRange points
			// at the operator symbol or conversion type rather than at "operator".
			SourceRange operatorRange = la.Range;
			
			if (StartOf(15)) {
				Operator(out operatorName);
				if (la.Type == CPPSP.LessThan) {
					Get();
					 _InTemplateArguments = true;
					if (StartOf(11)) {
						TEMPLATEArgumentList(out typeArguments);
					}
					Expect(CPPSP.GreaterThan);
					_InTemplateArguments = false;
				}
				// The name carries an "operator " prefix, so += gives "operator +=". The range
				// runs from the keyword through the last consumed token, including any template
				// arguments.
				result = new ElementReferenceExpression("operator " + operatorName);
				result.SetRange(GetRange(begin, tToken));
				SetTypeArguments(result as ReferenceExpressionBase, typeArguments);
				_IsClassOperator = true;
				 
			} else if (StartOf(16)) {
				 ConversionTypeId(out conversionTypeId);
				// For a conversion function the type reference itself becomes the result, with a
				// range widened back to the keyword. _IsConversionOperator is set only when
				// ContextIsTypeDeclarationOrSourceFile holds, while _IsClassOperator is set in
				// either case.
				if (ContextIsTypeDeclarationOrSourceFile()) {
					_IsConversionOperator = true;   
				}
				result = conversionTypeId;
				result.SetRange(GetRange(begin, conversionTypeId));
				_IsClassOperator = true;
				 
			} else SynErr(253);
			if (result != null) {
				 result.NameRange = operatorRange;   
			}
			 
		} else if (la.Type == CPPSP.ALLOCATE) {
			Get();
			// The ALLOCATE token becomes a reference named by its own text.
			result = new ElementReferenceExpression(tToken.Value);
			result.SetRange(tToken.Range); 
			 
		} else SynErr(254);
		AddExpressionMacroName(result, macroNumber); 
	}

	/// <summary>
	/// Handles an optional leading "::", an optional nested-name-specifier and an optional
	/// "template" keyword before the final unqualified name. GetElementReference combines the "::"
	/// token (null when absent), the qualifier and the name. After a leading "::", the input may
	/// instead be a bare identifier with optional template arguments, or an operator-function-id.
	/// </summary>
	void QualifiedId(out Expression result) {
		result = null;  Expression lhs = null; Expression name = null;
		System.Collections.ArrayList typeArguments = null;
		TemplateExpression templateExpression = null; 
		uint macroNumber = SetMacroNumber();
		
		if (StartOf(17)) {
			if (IsNestedNameSpecifier()) {
				NestedNameSpecifier(out lhs, false);
			}
			if (la.Type == CPPSP.TEMPLATE) {
				Get();
				templateExpression = new TemplateExpression();
				templateExpression.SetRange(tToken.Range);
				
			}
			UnqualifiedId(out name);
			// templateExpression is null unless a "template" keyword was consumed just before the
			// name.
			name = SetTemplateExpressionSource(templateExpression, name);
			result = GetElementReference(null, lhs, name);
			 
		} else if (la.Type == CPPSP.COLONCOLON) {
			Get();
			Token globalScopeToken = tToken;  
			if (StartOf(17)) {
				if (IsNestedNameSpecifier()) {
					NestedNameSpecifier(out lhs, false);
				}
				if (la.Type == CPPSP.TEMPLATE) {
					Get();
					templateExpression = new TemplateExpression();
					templateExpression.SetRange(tToken.Range);
					
				}
				UnqualifiedId(out name);
				name = SetTemplateExpressionSource(templateExpression, name);
				result = GetElementReference(globalScopeToken, lhs, name);
			} else if (StartOf(8)) {
				// With no template-id ahead and a COLON next, the identifier is taken alone;
				// otherwise optional template arguments follow. In both cases the range starts at
				// the "::" token.
				if (!IsTemplateId() && la.Type == CPPSP.COLON) {
					Identifier();
					result = new ElementReferenceExpression(tToken.Value);
					result.SetRange(GetRange(globalScopeToken, tToken));
					 
				} else {
					Identifier();
					result = new ElementReferenceExpression(tToken.Value);
					result.SetRange(GetRange(globalScopeToken, tToken));
					 
					if (la.Type == CPPSP.LessThan) {
						Get();
						 _InTemplateArguments = true;
						if (StartOf(11)) {
							TEMPLATEArgumentList(out typeArguments);
						}
						Expect(CPPSP.GreaterThan);
						_InTemplateArguments = false;
					}
					SetTypeArguments(result as ReferenceExpressionBase, typeArguments);
					result.SetRange(GetRange(result, tToken));
				}
				
			} else if (la.Type == CPPSP.OPERATOR) {
				OperatorFunctionId(out result);
			} else SynErr(255);
		} else SynErr(256);
		AddExpressionMacroName(result, macroNumber); 
	}

	/// <summary>
	/// Produces the text of an overloadable operator. The forms are the new token's text,
	/// optionally followed by "[]"; "-&gt;", optionally followed by "*"; "()" or "[]"; or the token
	/// text of any symbol listed in the switch. When nothing matches, SynErr is reported and name
	/// stays empty.
	/// </summary>
	void Operator(out string name) {
		name = string.Empty; 
		 
		if (la.Type == CPPSP.NEW || la.Type == CPPSP.RegularNEW) {
			if (la.Type == CPPSP.NEW) {
				Get();
			} else {
				Get();
			}
			// The brackets must be empty, so "new" followed by "[" and "]" gives "new" + "[]" =
			// "new[]".
			name = tToken.Value; 
			if (la.Type == CPPSP.LeftBRACKET) {
				Get();
				Expect(CPPSP.RightBRACKET);
				name = name + "[]"; 
				 
			}
		} else if (la.Type == CPPSP.Arrow) {
			Get();
			name = tToken.Value; 
			// An arrow followed by DynamicSTAR gives the arrow's text plus "*", i.e. "->*".
			if (la.Type == CPPSP.DynamicSTAR) {
				Get();
				name = name + "*"; 
				 
			}
		} else {
			if (StartOf(18)) {
				// Each case only consumes its token, and the name is read from tToken's value
				// after the switch. A new operator therefore needs a case here and must also pass
				// StartOf(18) to reach the switch.
				switch (la.Type) {
				case CPPSP.PLUS: {
					Get();
					break;
				}
				case CPPSP.MINUS: {
					Get();
					break;
				}
				case CPPSP.STAR: {
					Get();
					break;
				}
				case CPPSP.SLASH: {
					Get();
					break;
				}
				case CPPSP.PERCENT: {
					Get();
					break;
				}
				case CPPSP.XOR: {
					Get();
					break;
				}
				case CPPSP.AND: {
					Get();
					break;
				}
				case CPPSP.OR: {
					Get();
					break;
				}
				case CPPSP.TILDE: {
					Get();
					break;
				}
				case CPPSP.NOT: {
					Get();
					break;
				}
				case CPPSP.LessThan: {
					Get();
					break;
				}
				case CPPSP.GreaterThan: {
					Get();
					break;
				}
				case CPPSP.ASSIGN: {
					Get();
					break;
				}
				case CPPSP.PlusASSIGN: {
					Get();
					break;
				}
				case CPPSP.MinusASSIGN: {
					Get();
					break;
				}
				case CPPSP.StarASSIGN: {
					Get();
					break;
				}
				case CPPSP.SlashASSIGN: {
					Get();
					break;
				}
				case CPPSP.PercentASSIGN: {
					Get();
					break;
				}
				case CPPSP.ANDASSIGN: {
					Get();
					break;
				}
				case CPPSP.ORASSIGN: {
					Get();
					break;
				}
				case CPPSP.XORASSIGN: {
					Get();
					break;
				}
				case CPPSP.Increment: {
					Get();
					break;
				}
				case CPPSP.Decrement: {
					Get();
					break;
				}
				case CPPSP.LogicalAND: {
					Get();
					break;
				}
				case CPPSP.LogicalOR: {
					Get();
					break;
				}
				case CPPSP.RightShift: {
					Get();
					break;
				}
				case CPPSP.LeftShift: {
					Get();
					break;
				}
				case CPPSP.RightShiftASSIGN: {
					Get();
					break;
				}
				case CPPSP.LeftShiftASSIGN: {
					Get();
					break;
				}
				case CPPSP.EQ: {
					Get();
					break;
				}
				case CPPSP.NEQ: {
					Get();
					break;
				}
				case CPPSP.LessThanEqualTo: {
					Get();
					break;
				}
				case CPPSP.GreaterThanEqualTo: {
					Get();
					break;
				}
				case CPPSP.Comma: {
					Get();
					break;
				}
				}
				name = tToken.Value; 
				 
			} else if (la.Type == CPPSP.LeftPAREN) {
				// Call and subscript operators are two tokens each, so their names are fixed
				// strings rather than a single token's value.
				Get();
				Expect(CPPSP.RightPAREN);
				name = "()";  
				 
			} else if (la.Type == CPPSP.LeftBRACKET) {
				Get();
				Expect(CPPSP.RightBRACKET);
				name = "[]"; 
				 
			} else SynErr(257);
		}
	}

	/// <summary>
	/// Reads a type-specifier sequence and then collects every following pointer operator while
	/// StartOf(19) matches. GetTypeFromPtrOperator wraps the base type with all collected
	/// operators, in the order they appeared.
	/// </summary>
	void ConversionTypeId(out TypeReferenceExpression result) {
		result = null;
		System.Collections.ArrayList typeReferences = new
				  System.Collections.ArrayList();
		 
		
		TypeSpecifierSeq(out result);
		while (StartOf(19)) {
			PtrOperator(ref typeReferences);
		}
		result = GetTypeFromPtrOperator(result, typeReferences);
		
		 
	}

	/// <summary>
	/// Requires the OPERATOR keyword, then reads the operator symbol and optional template
	/// arguments. The reference is named by the operator text alone, for example "+" for "operator
	/// +". Its range runs from the keyword to the last token, and _IsClassOperator is set.
	/// </summary>
	void OperatorFunctionId(out Expression result) {
		System.Collections.ArrayList typeArguments = null;
		string operatorName = string.Empty;
		result = null; 
		
		Expect(CPPSP.OPERATOR);
		Token begin = tToken; 
		Operator(out operatorName);
		if (la.Type == CPPSP.LessThan) {
			Get();
			 _InTemplateArguments = true; 
			if (StartOf(11)) {
				TEMPLATEArgumentList(out typeArguments);
			}
			Expect(CPPSP.GreaterThan);
			 _InTemplateArguments = false; 
		}
		result = new ElementReferenceExpression(operatorName);
		result.SetRange(GetRange(begin, tToken));
		SetTypeArguments(result as ReferenceExpressionBase, typeArguments); 
		_IsClassOperator = true;
		
		 
	}

	/// <summary>
	/// Folds "A::B::C::" left to right into a chain in which each new node holds the previous one
	/// as its qualifier. A comes first, then B qualified by A, then C qualified by the A::B node,
	/// and each range runs from the start of the chain to the current name.
	/// shouldReturnTypeReference chooses QualifiedNestedTypeReference over
	/// QualifiedNestedReference, and a DynamicSTAR after any "::" is consumed without adding a
	/// node.
	/// </summary>
	void NestedNameSpecifier(out Expression result, bool shouldReturnTypeReference) {
		result = null;  Token templateToken = null;
		Expression nestedName = null, lhs = null; 
		uint macroNumber = SetMacroNumber();
		
		ClassOrNamespaceName(out nestedName, shouldReturnTypeReference);
		Expect(CPPSP.COLONCOLON);
		if (la.Type == CPPSP.DynamicSTAR) {
			Get();
		}
		if (nestedName != null) {
			// A first segment named "__super" becomes a BaseReferenceExpression instead of a
			// qualified reference.
			if (nestedName.Name != "__super") {
				if (!shouldReturnTypeReference) {
					result = new QualifiedNestedReference(null, nestedName.Name, nestedName.Range);
				}
				else {
					result = new QualifiedNestedTypeReference(null, nestedName.Name, nestedName.Range);
				}
				// Type arguments on the name, such as the <int> in "vector<int>::", are copied
				// onto the new qualifier node.
				CopyTypeArguments(nestedName as ReferenceExpressionBase, result as ReferenceExpressionBase);
				result.SetRange(nestedName.Range);
			} 
			else {
				result = new BaseReferenceExpression(nestedName.Name, nestedName.Range);
				result.NameRange = nestedName.NameRange;
				result.SetRange(nestedName.Range);
			}
		}
		while (IsNestedNameSpecifier()) {
			templateToken = null;
			if (la.Type == CPPSP.TEMPLATE) {
				Get();
				templateToken = tToken;
			}
			ClassOrNamespaceName(out nestedName, shouldReturnTypeReference);
			Expect(CPPSP.COLONCOLON);
			if (la.Type == CPPSP.DynamicSTAR) {
				Get();
			}
			 lhs = result;
			if (nestedName != null) {
				// A "template" keyword before a segment is kept in its name text. For example,
				// "A::template B<T>::" yields a segment named "template B" whose range starts at
				// the keyword.
				if (templateToken != null) {
					nestedName.Name = "template " + nestedName.Name;
					nestedName.SetRange(GetRange(templateToken, nestedName));
				}
				if (!shouldReturnTypeReference) {
					// Only the non-type form adds lhs as a child node; the type form receives lhs
					// through its constructor as a TypeReferenceExpression.
					result = new QualifiedNestedReference(lhs, nestedName.Name, nestedName.Range);
					result.AddNode(lhs);
				} else {
					result = new QualifiedNestedTypeReference(lhs as TypeReferenceExpression, nestedName.Name, nestedName.Range);                                     
				}
				if (result is ReferenceExpressionBase) {
					(result as ReferenceExpressionBase).NameQualifier = lhs;
				}
				CopyTypeArguments(nestedName as ReferenceExpressionBase, result as ReferenceExpressionBase);
				result.SetRange(GetRange(lhs, nestedName));
			}
		}
		AddExpressionMacroName(result, macroNumber); 
	}

	/// <summary>
	/// First reads one base expression: typeid, a special cast, a primary expression, a functional
	/// cast on a simple type, or a ClassPostfixExpression constructor-style call. It then loops
	/// over postfix operators, each wrapping the expression built so far in a new node. For
	/// example, "a.b(1)[2]" becomes a QualifiedElementReference for a.b, then a method call on it,
	/// then an IndexerExpression over that call.
	/// </summary>
	void PostfixExpression(out Expression result) {
		result = null;
		 
		TypeReferenceExpression typeReference = null; 
		Expression nonTypeExpression = null;
		ExpressionCollection arguments = null; 
		Expression postfixExpression = null; 
		Expression unqualifiedId = null;
		Expression className = null;
		TemplateExpression templateExpression = null;
		SourceRange methodCallParenthesesRange = SourceRange.Empty;
		uint macroNumber = SetMacroNumber();
		bool isMulOperator = false;
		
		
		if (la.Type == CPPSP.TYPEID || la.Type == CPPSP.TYPEIDEXT) {
			if (la.Type == CPPSP.TYPEID) {
				Get();
			} else {
				Get();
			}
			// typeid accepts either an expression or a type-id, and whether typeReference is
			// non-null decides which one the TypeOfExpression wraps.
			Token begin = tToken; 
			Expect(CPPSP.LeftPAREN);
			if (StartOf(20)) {
				Expression(out result);
			} else if (StartOf(16)) {
				TypeId(out typeReference);
			} else SynErr(258);
			Expect(CPPSP.RightPAREN);
			if (typeReference != null) {
				result = new TypeOfExpression(typeReference);
			}
			else {
				result = new TypeOfExpression(result);
			}
			result.SetRange(GetRange(begin, tToken)); 
			
		} else if (IsSpecialCastExpression()) {
			
			// The cast node is created empty from its keyword and receives the <type> and the
			// (expression) only after both are parsed. Its range runs from the keyword to the
			// closing parenthesis.
			switch (la.Type) {
			case CPPSP.TryCast: {
				Get();
				result = new TryCastExpression(); 
				break;
			}
			case CPPSP.FailSafeCast: {
				Get();
				result = new SafeCastExpression(); 
				break;
			}
			case CPPSP.STATIC_CAST: {
				Get();
				result = new StaticCastExpression(); 
				break;
			}
			case CPPSP.DYNAMIC_CAST: {
				Get();
				result = new DynamicCastExpression(); 
				break;
			}
			case CPPSP.REINTERPRET_CAST: {
				Get();
				result = new ReinterpretCastExpression(); 
				break;
			}
			case CPPSP.CONST_CAST: {
				Get();
				result = new ConstCastExpression(); 
				break;
			}
			default: SynErr(259); break;
			}
			Token begin = tToken; 
			Expect(CPPSP.LessThan);
			TypeId(out typeReference);
			Expect(CPPSP.GreaterThan);
			Expect(CPPSP.LeftPAREN);
			Expression(out nonTypeExpression);
			Expect(CPPSP.RightPAREN);
			(result as TypeCastExpression).SetTypeReference(typeReference);
			(result as TypeCastExpression).SetTarget(nonTypeExpression);
			result.SetRange(GetRange(begin, tToken)); 
			
		} else if (StartOf(21)) {
			PrimaryExpression(out result);
		} else if (StartOf(22)) {
			// A simple type followed by an argument list, such as "int(x)", is built as a method
			// call on the type reference.
			SimpleTypeSpecifier(out typeReference); 
			MethodCallParams(out methodCallParenthesesRange, out arguments); 
			result = GetMethodCallExpression(typeReference, arguments, tToken, methodCallParenthesesRange); 
			
		} else if (la.Type == CPPSP.ClassPostfixExpression) {
			Get();
			Token begin = tToken;  Token globalScopeToken = null;
			
			// An optional "::", nested-name-specifier and "template" keyword may come before the
			// class name, and GetElementReference joins them. The argument list then turns the
			// result into a method call whose range starts at the ClassPostfixExpression token.
			if (la.Type == CPPSP.COLONCOLON) {
				Get();
				globalScopeToken = tToken; 
			}
			if (IsNestedNameSpecifier()) {
				NestedNameSpecifier(out postfixExpression, false);
			}
			if (la.Type == CPPSP.TEMPLATE) {
				Get();
				templateExpression = new TemplateExpression();
				templateExpression.SetRange(tToken.Range);
				
			}
			ClassName(out className, false);
			className = SetTemplateExpressionSource(templateExpression, className);
			className = GetElementReference(globalScopeToken, postfixExpression, className); 
			MethodCallParams(out methodCallParenthesesRange, out arguments); 
			result = GetMethodCallExpression(className, arguments, tToken, methodCallParenthesesRange); 
			result.SetRange(GetRange(begin, tToken));
			 
		} else SynErr(260);
		// From here postfixExpression holds the node that the next postfix operator wraps.
		postfixExpression = result; 
		
		while (StartOf(23)) {
			switch (la.Type) {
			case CPPSP.LeftBRACKET: {
				if (arguments != null) {
					 arguments.Clear(); 
				}
				Get();
				ExpressionList(out arguments);
				Expect(CPPSP.RightBRACKET);
				// The indexer spans from the start of the indexed expression to the closing
				// bracket, and each listed argument is added both as a detail node and to
				// Arguments.
				IndexerExpression indexer = new IndexerExpression(postfixExpression);
				indexer.SetRange(GetRange(postfixExpression, tToken));
				 indexer.Arguments = new ExpressionCollection();
				for (int i = 0; i < arguments.Count; i++) {
				  indexer.AddDetailNode(arguments[i]);
				  indexer.Arguments.Add(arguments[i]);
				}
				postfixExpression = indexer;
				 
				break;
			}
			case CPPSP.LeftPAREN: {
				if (arguments != null) {
					 arguments.Clear(); 
				}
				isMulOperator = false;
				MethodCallParams(out methodCallParenthesesRange, out arguments);
				postfixExpression = GetMethodCallExpression(postfixExpression, arguments, tToken, methodCallParenthesesRange);
				 
				break;
			}
			case CPPSP.RegularDOT:
			case CPPSP.Dot: {
				if (la.Type == CPPSP.Dot) {
					Get();
				} else if (la.Type == CPPSP.RegularDOT) {
					Get();
					// Only the RegularDOT form sets isMulOperator. The flag is copied onto the
					// member reference and then reset, and a call in the chain also clears it.
					isMulOperator = true; 
				} else SynErr(261);
				templateExpression = null;
				if (StartOf(13)) {
					if (la.Type == CPPSP.TEMPLATE) {
						Get();
						templateExpression = new TemplateExpression();
						templateExpression.SetRange(tToken.Range);
						
					}
					IdExpression(out unqualifiedId);
				} else if (StartOf(24)) {
					PseudoDestructorName(out unqualifiedId);
				} else SynErr(262);
				unqualifiedId = SetTemplateExpressionSource(templateExpression, unqualifiedId);
				QualifiedElementReference qualifiedElement = null;
				if (unqualifiedId != null) {
				    // The member reference keeps the parsed id's name, name range and
				    // NameQualifier, and its range runs from the start of the object expression to
				    // the end of the member.
				    qualifiedElement = new QualifiedElementReference(postfixExpression, 
						unqualifiedId.Name, unqualifiedId.NameRange);
				    qualifiedElement.NameQualifier = (unqualifiedId as ReferenceExpressionBase).NameQualifier; 
				    qualifiedElement.SetRange(GetRange(postfixExpression, unqualifiedId));
					qualifiedElement.AddNode(GetUnderlyingExpression(postfixExpression, unqualifiedId as ReferenceExpressionBase));                 
				    qualifiedElement.IsMulOperator = isMulOperator;
	      			isMulOperator = false;
				}
				postfixExpression = qualifiedElement;
				 
				break;
			}
			case CPPSP.Arrow:
			case CPPSP.RegularARROW: {
				if (la.Type == CPPSP.Arrow) {
					Get();
				} else if (la.Type == CPPSP.RegularARROW) {
					Get();
					isMulOperator = true; 
				} else SynErr(263);
				templateExpression = null;
				if (StartOf(13)) {
					if (la.Type == CPPSP.TEMPLATE) {
						Get();
						templateExpression = new TemplateExpression();
						templateExpression.SetRange(tToken.Range);
						
					}
					IdExpression(out unqualifiedId);
				} else if (StartOf(24)) {
					PseudoDestructorName(out unqualifiedId);
				} else SynErr(264);
				unqualifiedId = SetTemplateExpressionSource(templateExpression, unqualifiedId);
				PointerElementReference pointerElement = null;
				if (unqualifiedId != null) {
				    // This is built the same way as the "." member access, but produces a
				    // PointerElementReference, and the RegularARROW form sets isMulOperator.
				    pointerElement = new PointerElementReference(postfixExpression, 
						unqualifiedId.Name, unqualifiedId.NameRange);
				    pointerElement.NameQualifier = (unqualifiedId as ReferenceExpressionBase).NameQualifier;
				    pointerElement.SetRange(GetRange(postfixExpression, unqualifiedId)); 
					pointerElement.AddNode(GetUnderlyingExpression(postfixExpression, unqualifiedId as ReferenceExpressionBase));                    
				    pointerElement.IsMulOperator = isMulOperator;
				    isMulOperator = false;
				}
				postfixExpression = pointerElement;
				 
				break;
			}
			case CPPSP.Increment: {
				Get();
				// Postfix ++ wraps the operand, is named by the token text and spans from the
				// operand to the operator; the operand is passed to SetElementReferenceModified.
				UnaryIncrement unaryIncrement = new UnaryIncrement(postfixExpression, true);
				unaryIncrement.Name = tToken.Value;
				unaryIncrement.SetRange(GetRange(postfixExpression, tToken));
				
				SetElementReferenceModified(postfixExpression);
				postfixExpression = unaryIncrement;
				 
				break;
			}
			case CPPSP.Decrement: {
				Get();
				UnaryDecrement unaryDecrement = new UnaryDecrement(postfixExpression, true);
				unaryDecrement.Name = tToken.Value;
				unaryDecrement.SetRange(GetRange(postfixExpression, tToken));
				
				SetElementReferenceModified(postfixExpression);
				postfixExpression = unaryDecrement;
				 
				break;
			}
			}
		}
		result = postfixExpression;
		AddExpressionMacroName(result, macroNumber); 
	}

	/// <summary>
	/// Reads a type specifier into a fresh declarator and lets AbstractDeclaratorCore extend the
	/// result when StartOf(25) matches. The result is marked IsConst when the declarator's
	/// ForwardBaseType is Const.
	/// </summary>
	void TypeId(out TypeReferenceExpression result) {
		result = null;
		CppDeclarator declarator = new CppDeclarator();
		
		TypeSpecifier(ref declarator, out result);
		if (StartOf(25)) {
			AbstractDeclaratorCore(ref result, declarator);
		}
		// The null check covers a TypeSpecifier call that produced no type.
		if (declarator.ForwardBaseType == CppDeclaratorType.Const && result != null) {
		    result.IsConst = true;
		}
		 
	}



} 
} // end
