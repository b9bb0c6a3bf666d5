/*
 * Parses C++ exception handlers, finally clauses, exception declarations, exception-specification
 * parameters and bracketed attribute sections, and holds the entry routine that prepares the
 * preprocessor and runs the whole parse. Each routine branches on the lookahead token la, consumes
 * tokens with Get or Expect, and reports an unexpected token with a numbered SynErr. The handler
 * and finally routines open a new element as the current context before parsing its body and close
 * it afterwards. Each element's range starts at its first token and is later widened to the last
 * consumed token, tToken. Attribute parsing fills a CppAttributeSection with an optional target
 * and one or more attributes, each also added as a detail node.
 */
namespace TelraTro.CppParser {

using DevExpress.CodeRush.StructuralParser;
using TelraTro.CppScanner;
using TelraTro.CppCompileUnit;
using TelraTro.VariableParametrs;

///-------------------------------------------------------------------------------------------------
/// <summary> A parser cpp. </summary>
///-------------------------------------------------------------------------------------------------

  public partial class ParserCpp : CppParserBase {

/// <summary>
/// Two alternatives are chosen by the lookahead type: a Catch built from a parenthesised exception
/// declaration plus a compound statement, or an Except built from a parenthesised guard expression
/// plus a compound statement. Any other token reports SynErr 356 without consuming anything.
/// </summary>
void Handler() {
		Expression ruleExpressionResult = null;
		if (la.Type == 91) {
			Get();
			Catch c = new Catch();
			c.SetRange(tToken.Range);
			// The Catch is opened before the declaration and body are parsed and closed after
			// them, so the context brackets both.
			OpenContext(c);
			Expect(12);
			ExceptionDeclaration();
			Expect(13);
			CompoundStatement();
			
			CloseContext();
			// After the body is parsed, the range grows from the keyword token to the last
			// consumed token, so it covers the whole handler.
			c.SetRange(GetRange(c, tToken));
		} else if (la.Type == 59) {
			Get();
			Except except = new Except();
			except.SetRange(tToken.Range);
			OpenContext(except);
			Expect(12);
			Expression(out ruleExpressionResult);
			// A failed expression parse leaves the result null, and then no guard is stored on the
			// Except.
			if(ruleExpressionResult != null) {
				except.ExceptionExpression = ruleExpressionResult;
				AddDetailNode(ruleExpressionResult);
			}
			Expect(13);
			CompoundStatement();
			
			CloseContext();
			except.SetRange(GetRange(except, tToken));
		} else {
      SynErr(356);
    }
	}

/// <summary>
/// The leading keyword is accepted either as an identifier-start token or as type 77; after SynErr
/// 357 the Finally is still built, with its range starting at whatever tToken was last consumed.
/// </summary>
void FinallyClause() {
		if (StartOf(8)) {
			Identifier();
		} else if (la.Type == 77) {
			Get();
		} else {
      SynErr(357);
    }
		Finally f = new Finally();
		f.SetRange(tToken.Range);
		OpenContext(f);
		
		CompoundStatement();
		
		f.SetRange(GetRange(f, tToken));
		CloseContext();
	}

/// <summary>
/// With a type specifier sequence, a following named declarator produces a variable node, while an
/// abstract declarator adjusts t in place; token type 173 alone becomes an
/// ElementReferenceExpression.
/// </summary>
void ExceptionDeclaration() {
		Expression ex = null;
		TypeReferenceExpression t = null;
		CppDeclarator  declarator = new CppDeclarator(); 
		TypeReferenceExpression t_dublicat = null;
		if (StartOf(16)) {
			TypeSpecifierSeq(out t);
			if (StartOf(81)) {
				if (StartOf(55)) {
					// The declarator is applied to a clone, so t stays available as the start of
					// the variable's range in GetRange(t, tToken).
					t_dublicat = (TypeReferenceExpression)t.Clone();
					declarator.FullName = t_dublicat.Name;
				  Declarator(ref declarator, out ex);
					if(ex != null) {
					  t_dublicat = GetFullType(declarator, t_dublicat);
					  BaseVariable var = CreatorVariable(declarator, t_dublicat, declarator.FullName.Trim(), ex, null, SourceRange.Empty);
					  var.SetRange(GetRange(t, tToken));
					  // A pending storage-class range is merged into this variable and then reset
					  // to Empty, so it widens only one variable.
					  if (StorageClassRange != SourceRange.Empty) {
					      var.SetRange(SourceRange.Union(var.Range, StorageClassRange)); 
					      StorageClassRange = SourceRange.Empty;
					  }
					  var.NameRange = ex.NameRange;
					  AddDetailNode(var);
					}

				} else {
					AbstractDeclarator(ref t);
				}
			}
			// ex is still null on the abstract-declarator path or when the declarator yields no
			// expression, and then the type itself becomes the detail node.
			if(ex == null) {
				AddDetailNode(t);
			}
		} else if (la.Type == 173) {
			Get();
		  var elementReference = new ElementReferenceExpression(tToken.Value);
      elementReference.SetRange(tToken.Range);
      AddDetailNode(elementReference);
		} else {
      SynErr(358);
    }
	}

/// <summary>
/// result stays null when SynErr 359 is reported.
/// </summary>
void ExceptionSpecificationParam(out TypeReferenceExpression result) {
		result = null; 
		if (StartOf(16)) {
			TypeId(out result);
		} else if (la.Type == 173) {
			Get();
			result = new TypeReferenceExpression(tToken.Value, tToken.Range); 
		} else {
      SynErr(359);
    }
	}

/// <summary>
/// The range starts at the opening token before Expect(8) consumes it.
/// </summary>
void AttributeSection(out CppAttributeSection result) {
	result = new CppAttributeSection();
	result.SetRange(la.Range);
	Expect(8);
	// Error recovery: each token that cannot start a target or attribute list is reported and
	// skipped.
	while (!StartOf(82)) {
	  SynErr(360);
		Get();
	}
	if (StartOf(83)) {
		AttributeTargetSpecifier(result);
	}
	AttributeList(result);
	// Trailing junk is reported and skipped until type 0 or the closing type 9 that Expect then
	// requires.
	while (!(la.Type == 0 || la.Type == 9)) {
	SynErr(361); Get();
  }
	Expect(9);
	result.SetRange(GetRange(result, tToken));
}

/// <summary>
/// Exactly one token sets TargetType; an unknown token reports SynErr 362 without being consumed,
/// and the type-16 separator is still expected afterwards.
/// </summary>
void AttributeTargetSpecifier(CppAttributeSection section) {
		switch (la.Type) {
    case 225: {
			Get();
			section.TargetType = AttributeTargetType.Assembly;
 
			break;
		}
    case 103: {
			Get();
			section.TargetType = AttributeTargetType.Class;
 
			break;
		}
    case 226: {
			Get();
			section.TargetType = AttributeTargetType.Constructor;
 
			break;
		}
    case 183: {
			Get();
			section.TargetType = AttributeTargetType.Delegate;
 
			break;
		}
    case 55: {
			Get();
			section.TargetType = AttributeTargetType.Enum;
 
			break;
		}
    case 181: {
			Get();
			section.TargetType = AttributeTargetType.Event;
 
			break;
		}
    case 227: {
			Get();
			section.TargetType = AttributeTargetType.Field;
 
			break;
		}
    case 231: {
			Get();
			section.TargetType = AttributeTargetType.Return;
 
			break;
		}
    case 228: {
			Get();
			section.TargetType = AttributeTargetType.Method;
 
			break;
		}
    case 229: {
			Get();
			section.TargetType = AttributeTargetType.Module;
 
			break;
		}
    case 97: {
			Get();
			section.TargetType = AttributeTargetType.Property;
 
			break;
		}
    case 230: {
			Get();
			section.TargetType = AttributeTargetType.Param;
 
			break;
		}
    case 57: {
			Get();
			section.TargetType = AttributeTargetType.Struct;
 
			break;
		}
		default: {
      SynErr(362);
      break;
    }
		}
		Expect(16);
	}

/// <summary>
/// At least one attribute is parsed, then one more for each type-7 separator, and every attribute
/// goes into both AttributeCollection and the section's detail nodes.
/// </summary>
void AttributeList(CppAttributeSection section) {
			DevExpress.CodeRush.StructuralParser.Attribute result;
			Attribute(out result);
			section.AttributeCollection.Add(result); section.AddDetailNode(result); 
			while (la.Type == 7) {
				Get();
				Attribute(out result);
				section.AttributeCollection.Add(result); section.AddDetailNode(result); 
			}
	}


void Attribute(out DevExpress.CodeRush.StructuralParser.Attribute result) {
		Expression left = null; Expression right = null;
		result = new DevExpress.CodeRush.StructuralParser.Attribute();
		
		// For uuid, the value is read straight from the scanner with GetUUID and stored as a
		// string primitive, after which an empty pair of type 12 and 13 tokens is expected.
		if (la.Value == "uuid") {
			Identifier();
			result.Name = tToken.Value; 
			result.SetRange(tToken.Range);
			
			Token token = this.CppScanner.GetUUID();
			Expression ruleExpressionResult = GetPrimitiveForStringLiteral(token.Value, token.Range);
			result.AddDetailNode(ruleExpressionResult);
			
			Expect(12);
			Expect(13);
		} else if (StartOf(84)) {
			// A qualifier is copied only when the parsed name is a ReferenceExpressionBase.
			if (StartOf(13)) {
				IdExpression(out left);
				if(left != null)  {
				  result.Name   = left.Name;
				  ReferenceExpressionBase reb = left as ReferenceExpressionBase;
				  if(reb != null) {
				     var qualifier  = reb.Qualifier; 
				     result.Qualifier = qualifier; 
				  }
				  result.SetRange(left.Range);
				}
			} else {
				AttributeKeywordName();
				result.Name = tToken.Value; 
				result.SetRange(tToken.Range);
			}
			// The argument list is optional; a null argument is skipped, but parsing continues
			// after each type-7 separator.
			if (la.Type == 12) {
				Get();
				AssignmentExpression(out right);
				if (right != null && result != null) {
				     result.Arguments.Add(right);
				     result.AddDetailNode(right);
				}
				while (la.Type == 7) {
					Get();
					AssignmentExpression(out right);
					if (right != null && result != null) {
					     result.Arguments.Add(right);
					     result.AddDetailNode(right);
					}
				}
				Expect(13);
			}
			// On the SynErr 363 path this step is skipped, and the attribute is returned unnamed.
			result.SetRange(GetRange(result, tToken));
			 			 
		} else {
      SynErr(363);
    }
}

/// <summary>
/// Any token in the listed groups is consumed as an attribute name; any other token reports SynErr
/// 364 without being consumed.
/// </summary>
void AttributeKeywordName() {
		switch (la.Type) {
    case 54: case 55: case 56: case 57: case 58: case 59: case 60: case 61: case 62: case 63:
    case 64: case 65: case 66: case 67: case 68: case 69: case 70: case 71: case 72: case 73:
    case 74: case 75: case 76: case 77: case 78: case 79: case 80: case 81: case 82: case 83:
    case 84: case 85: case 86: case 87: case 88: case 89: case 90: case 91: case 92: case 93:
    case 94: case 95: case 96: case 97: case 98: case 99: case 100: case 101: case 102: case 103:
    case 104: case 105: case 106: case 107: case 108: case 109: case 110: case 111: case 112: case 113:
    case 114: case 115: case 116: case 117: case 118: case 119: case 120: case 121: case 122: case 123:
    case 124: case 125: case 126: case 127: case 128: case 129: case 130: case 131: case 132: case 133:
    case 134: case 135: case 136: case 137: case 138: case 139: case 140: case 141: case 142: case 143:
    case 144: case 145:
    case 164: case 169: case 171: case 172: case 174: case 175: case 176:
    case 178: case 179: case 180: case 181: case 182: case 183: case 184: case 185: case 186: case 187:
    case 188: case 189: case 190: case 191: case 192: case 193: case 194: case 195: case 196: case 197:
    case 198: case 199: case 200: case 201: case 202: case 203: case 204: case 205: case 206: case 207:
    case 208: case 209: case 210: case 211: {
			Get();
			break;
		}
    default: {
    SynErr(364);
    break;
    }
		}
	}

///-------------------------------------------------------------------------------------------------
/// <summary> Parse. </summary>
///
/// <param name="unit">    The unit. </param>
/// <param name="scanner"> The scanner. </param>
///-------------------------------------------------------------------------------------------------

private void Parse(CompileUnit unit, Scanner scanner) { 
	// The preprocessor shares the include stack, receives the root only when it is a SourceFile,
	// and while include files are parsed the scanner skips adding comments.
	this.scanner = scanner;
	_Preprocessor = new NewPreprocessor.NewCppPreprocessor(unit, _FileName);
	_Preprocessor.IncludeStack = IncludeFileStack;
	if (RootNode is SourceFile) 
	    _Preprocessor.CppSourceFile = RootNode  as SourceFile;
	if (_IncludeFilesParsing)
	    this.CppScanner.ShouldSkipCommentAdding = true;
	// la starts as an empty token, so it is non-null when the first Get runs.
	la = new CppToken(); 
	la.Value = "";
	Get();
	Parser();  
	BindComments(); 
	// Comments are bound after the full parse, and the open context is ended at the last token
	// before end of input is required.
	SetContextEnd(tToken.Range.End);
	Expect(0);
}
  }
}
