namespace TelraTro.CppParser {
using System;
using System.Collections;
using DevExpress.CodeRush.StructuralParser;

using DevExpress.CodeRush.Core;

using TelraTro.VariableParametrs;


using DevExpress.CodeRush.PlugInCore;

public partial class ParserCpp : CppParserBase {
public ParserCpp() {
	this.parserErrors = new CppParserErrors();
	this.set = this.CreateSetArray();
	this.maxTokens = 232;
}

/// <summary>
/// Linear scan of Tokens.Keywords, so the cost grows with the keyword count; an unknown kind
/// returns false.
/// </summary>
protected override bool IsKeyword(int type){
			foreach (int keyWord in Tokens.Keywords) {
				if (keyWord == type) return true;
			}
			return false;
		}
protected override void Get () {
		for (;;) {

			// Each pass shifts the lookahead into tToken, so after Get returns, tToken is the
			// token just consumed and la is the next one.
			this.tToken = this.la;

			this.la = this.scanner.Scan ();
			this.SkipLineTerminators ();

			// Kinds up to 232 are grammar tokens and end the loop; errDist counts tokens read
			// since the last error.
			if (this.la.Type <= 232) { ++this.errDist; break; }
			this.HandlePragmas ();

			this.la = this.tToken;
		}

		// Directives are only expanded once a SourceFile root exists, because the directive node
		// must hang under that root.
		if (IsPreprocessorDirective (this.la) && this.RootNode != null) {
			CompilerDirective compilerDirective = ((SourceFile) this.RootNode).CompilerDirectiveRootNode;
			if (compilerDirective == null) {
				compilerDirective = new CompilerDirective ();
				compilerDirective.SetParent (this.RootNode);
			}
			if (compilerDirective.Parent == null)
				compilerDirective.SetParent (this.RootNode);

			this.la = this._Preprocessor.PreProcess (this.CppScanner, this.la, compilerDirective);
		}

		// Macro replacement runs after preprocessing, so a token produced by a directive can
		// itself be replaced; line terminators are skipped again because replacement and context
		// checks may bring them back into la.
		this.ReplaceMacro (ref this.la, true);
		this.SkipLineTerminators ();
		this.CheckForContextTokens ();
		this.SkipLineTerminators ();
	}
	
protected override void HandlePragmas() {}

void Parser() {
		// Leading tokens that cannot start a declaration are reported and skipped one by one
		// before parsing begins.
		while (!this.StartOf (1)) {SynErr (233); this.Get ();}
		this.TranslationUnit();
		// Anything left after the translation unit is consumed up to end of input (kind 0) without
		// further diagnostics.
		while (this.la.Type != 0) {
		this.Get();
		}

	}

void TranslationUnit() {
		// Kind 11 closes a brace block; outside the top-level language context this returns so the
		// caller can Expect the closing token.
		if (this.la.Type == 11 && base.Context.ElementType != LanguageElementType.Language) return; 
		this.Declaration();
		if (this.la.Type == 11 && base.Context.ElementType != LanguageElementType.Language) return; 
		while (!this.StartOf(1)) {SynErr (234); this.Get ();}
		while (this.StartOf(2)) {
			this.Declaration();
		if (this.la.Type == 11 && base.Context.ElementType != LanguageElementType.Language) return; 
			while (!this.StartOf(1)) {SynErr (235); this.Get ();}
		}
	}

/// <summary>
/// One declaration: an empty declaration, inline assembler, template, generic, linkage
/// specification, variable or function declaration, namespace, or using. Results are attached
/// through AddNode or by opening a context, not returned.
/// </summary>
void Declaration() {
		Expression expression = null;
		Expression bodyExpress = null;
		BaseVariable variable = null;
		NamespaceReference nsRef = null;
		Expression previousexpress = null;
		CppDeclarator decl = new CppDeclarator ();
		TypeReferenceExpression beginTypeSpec = null;
		Method function = null;
		TypeReferenceExpression nextTypeSpec = null;
		Token token = null;
		ConstructorInitializer constructorInit = null;
		LanguageElementCollection collection = null;
		Token externToken = null;
        Token callingToken = null;
        // These hold the last calling convention read; if none appears before or after the type,
        // the one recorded in the declarator is used instead.
        CallingConventionSpecifier callingSpecifier = 0;
		ArrayList variableList = null;
		Variable ancestorVariable = null;
		SourceRange textRange = SourceRange.Empty;

		switch (this.la.Type) {
		case 15: {
			this.Get ();
			break;
		}
		case 177: {
			this.Get ();
			AssemblerStatement assembler = new AssemblerStatement () {
				StatementType = AssemblerStatementType.InlineAssembler
			};
			assembler.SetRange (this.tToken.Range);
			// The assembler text is taken from the kind-5 token, the kind Literal treats as a
			// string literal, between kinds 12 and 13, and the statement must end with kind 15.
			this.Expect (12);
			this.Expect (5);
			assembler.AssemblerCode = this.tToken.Value;
			this.Expect (13);
			this.Expect (15);
			assembler.SetRange (this.GetRange((object) assembler, this.tToken));
			this.AddNode (assembler);
			return ;
		}
		// Kind 185 is optional before kind 71; when present, the template is marked IsExport and
		// its range starts at that token.
		case 71: case 185: {
			if (this.la.Type == 185) {
				this.Get ();
				externToken = this.tToken;
			}
			this.Expect (71);

			TemplateModifier templateModifier = new TemplateModifier();

			// The template context stays open while the templated declaration is parsed, so that
			// declaration becomes a child of the modifier.
			this.OpenContext (templateModifier);

			templateModifier.SetRange (this.tToken.Range);
			
			// The first branch also reads the empty list of "template <>", so the later branch
			// that tests kind 30 is never reached.
			if (this.la.Type == 30) {
				this.Get ();
				// An immediate closing kind 29 means an empty parameter list, so an empty
				// collection is stored instead of parsing parameters.
				if (this.la.Type != 29)
					this.TEMPLATEParameterList(out collection);
				else
					collection = new LanguageElementCollection ();
				this.Expect (29);

				this.SetTemplateParameters (collection, templateModifier);

				this.Declaration();
			} else if (this.StartOf(2)) {
				this.Declaration();
			} else if (this.la.Type == 30) {
				this.Get ();
				this.Expect (29);

				collection = new LanguageElementCollection ();
				this.SetTemplateParameters (collection, templateModifier);

				this.Declaration();
			} else {
				this.SynErr (245);
			}

			// The final range covers everything up to the last token the nested declaration
			// consumed.
			if (externToken != null) {
				templateModifier.IsExport = true;
				templateModifier.SetRange (this.GetRange (externToken, this.tToken));
			}
			else {
				templateModifier.SetRange (this.GetRange (templateModifier, this.tToken));
			}
            
			this.CloseContext ();

			break;
		}
		case 184: {
			this.GenericDeclaration ();
			break;
		}
		case 65: {
			this.LinkageSpecification();
			break;
		}
		case 6: case 8: case 55: case 56: case 57: case 62: case 72: case 73: case 80: case 81: case 88: case 93: case 95: case 97: case 98: case 99:
		case 103: case 104: case 106: case 107: case 108: case 109: case 110: case 112: case 113: case 122: case 123: case 124: case 127:
		case 131: case 135: case 136: case 137: case 142: case 144: case 145: case 169: case 170: case 171: case 172: case 175: case 176: case 180: case 182: case 183:
		case 186: case 187: case 189: case 192: case 196: case 197: case 201: case 202: case 203: case 204: case 205: case 206: case 207: case 208: case 209:
		case 212: case 213: case 217: case 218: case 219: case 220: case 221: case 222: {

			// Tokens that cannot begin a declaration specifier are reported and skipped before
			// attributes and specifiers are read.
			while (!this.StartOf(3)) {SynErr (236); this.Get ();}
			if (this.la.Type == 8) {
				this.Attributes();
			}
			// Attributes followed only by kind 15 or end of input have no declaration to attach
			// to, so AddAttributes receives null and the terminator is consumed.
			if (this.la.Type == 15 || this.la.Type == 0) {
				this.AddAttributes(null);
				this.Get ();
				return;
			}
			while (this.StartOf(4)) {
				this.CallingConventionSpecifier(out callingToken, out callingSpecifier);
			}

			// nextTypeSpec is kept untouched, and each declarator gets its own clone, because
			// GetFullType folds declarator parts into the type it is given.
			this.DeclSpecifier(ref decl, out nextTypeSpec);
			if (nextTypeSpec != null)
				beginTypeSpec = (TypeReferenceExpression)nextTypeSpec.Clone();

			while (this.StartOf(4)) {
				this.CallingConventionSpecifier(out callingToken, out callingSpecifier);
			}

			// A declarator is optional here, so a bare type declaration leaves bodyExpress null
			// and creates no variable or method.
			if (this.StartOf(55))
				this.Declarator(ref decl, out bodyExpress);

			if (callingToken == null && decl.CallingToken != null) {
				callingToken = decl.CallingToken;
				callingSpecifier = decl.CallingSpecifier;
			}

			// Without a type specifier, as for constructors, the variable range starts at the
			// declarator unless it is a prefix form.
			if (!(beginTypeSpec == null))
				beginTypeSpec = this.GetFullType (decl, beginTypeSpec);
			else if ((bodyExpress != null) && !decl.IsPrefix)
				decl.RangeVariable = bodyExpress.Range;
			// Variables and declarator lists take this branch; functions go on to modifiers and a
			// body or kind 15.
			if (!IsFunctionDeclaration(decl)) {

				// Kinds 12 and 27 both start an initializer; textRange receives its source span
				// for CreatorVariable.
				if (this.la.Type == 12 || this.la.Type == 27) {
					this.Initializer(out expression, ref decl, out textRange);
				}

				if (bodyExpress != null) {
					if (variableList == null)
						variableList = new ArrayList ();
					variable = CreatorVariable (decl, beginTypeSpec, decl.SecondNameType.Trim (), bodyExpress, expression, textRange);
					variable.NameRange = bodyExpress.NameRange;

					// The range runs to la, the token after the declarator and initializer, such
					// as the separating comma or the terminator.
					variable.SetRange(this.GetRange(decl.RangeVariable, this.la.Range));

					// The storage class range is merged once and then cleared so later declarators
					// in the list do not inherit it.
					if (this.StorageClassRange != SourceRange.Empty) {
						variable.SetRange (SourceRange.Union (variable.Range, this.StorageClassRange));
						this.StorageClassRange = SourceRange.Empty;
					}

					AddNode (variable);
					this.AddAttributes (variable);

					variableList.Add (variable);

					// The first declared variable becomes the ancestor that every later declarator
					// in the same list points back to.
					ancestorVariable = variable as Variable;
				}

				// Kind 7 separates further declarators sharing the same specifiers, as in "int a =
				// 1, *b;".
				while (this.la.Type == 7) {
					this.Get ();

					// The token starting this declarator anchors its range, so each later
					// variable's range begins after the comma rather than at the type.
					token = this.la;

					if (nextTypeSpec != null)
						beginTypeSpec = (TypeReferenceExpression) nextTypeSpec.Clone ();

					this.Declarator(ref decl, out bodyExpress);
					beginTypeSpec = GetFullType(decl, beginTypeSpec);

					if (this.la.Type == 12 || this.la.Type == 27) {
						this.Initializer(out expression, ref decl, out textRange);
					}

					if (bodyExpress != null) {
						if (variableList == null)
							variableList = new ArrayList ();
						variable = CreatorVariable (decl, beginTypeSpec, decl.SecondNameType.Trim (), bodyExpress, expression, textRange);
						variable.NameRange = bodyExpress.NameRange;
						variable.SetRange (this.GetRange (token.Range, this.la.Range));

						if (this.StorageClassRange != SourceRange.Empty) {
							variable.SetRange (SourceRange.Union (variable.Range, this.StorageClassRange));
							this.StorageClassRange = SourceRange.Empty;
						}

						AddNode (variable);
						this.AddAttributes (variable);

                        // Plain variables are chained in declaration order: for "int a, b, c" a
                        // links to b and b links to c, in both directions.
                        if (decl.Variable == TelraTro.VariableParametrs.CppDeclaratorType.Variable && variableList.Count > 0)
                        {
                            Variable previousVariable = (Variable)variableList[variableList.Count - 1];
                            previousVariable.SetNextVariable((Variable)variable);
                            ((Variable)variable).SetPreviousVariable(previousVariable);
                        }
						variableList.Add (variable);

						if (variable is Variable && ancestorVariable != null)
							(variable as Variable).SetAncestorVariable (ancestorVariable);
					}
				}

				// Anything before the terminator is reported and skipped, then kind 15 is
				// required.
				while (this.la.Type != 0 && this.la.Type != 15) {SynErr (237); this.Get ();}
				this.Expect (15);
			} else if (this.StartOf(5)) {
				if (this.StartOf(6)) {
					this.FunctionModifier(ref decl);
					while (this.StartOf(6)) {
						this.FunctionModifier(ref decl);
					}

				}
				// Kind 27 after the modifiers introduces an override specifier such as a pure "=
				// 0" form.
				if (this.la.Type == 27) {
					this.OverrideSpecifier(ref decl);
				}
				if (bodyExpress != null) {

					// IsMethodPrototype decides whether a full method or a prototype node is built
					// for this definition.
					if (!IsMethodPrototype())
						function = this.GetMethod (decl, beginTypeSpec, bodyExpress);
					else
						function = this.GetMethodPrototype (decl, beginTypeSpec, bodyExpress);

					function.CallingConvention = callingSpecifier;

					// A name starting with '~' marks a destructor and one starting with '!' marks
					// a C++/CLI finalizer; both clear IsConstructor.
					if (bodyExpress.Name != null && bodyExpress.Name != string.Empty &&
						bodyExpress.Name[0] == '~') {
						function.IsConstructor = false;
						function.IsDestructor = true;
					}

					if (bodyExpress.Name != null && bodyExpress.Name != string.Empty &&
						bodyExpress.Name[0] == '!')
					{
						function.IsConstructor = false;
						function.IsFinalizer = true;
					}

					// The method context is opened before the body is parsed, so statements and
					// the constructor initializer nest under it.
					this.OpenContext(function);

					this.AddAttributes(function, decl.Attributes);

					// The method range is widened to include a calling convention token only when
					// the method's internal range ends after it.
					if (callingToken != null) {
						if (function.InternalRange.Bottom > callingToken.Range.Bottom)
							function.SetRange(this.AdditionRange (callingToken, function));
					}

					if (this.StorageClassRange != SourceRange.Empty) {
						if (function.InternalRange.Bottom > this.StorageClassRange.Bottom) {
							function.SetRange (this.AdditionRange (this.StorageClassRange, function));
							this.StorageClassRange = SourceRange.Empty;
						}
					}

					this.LinkGeneric(function);
				}
				// Kind 16 introduces a constructor initializer list before the body starting with
				// kind 10; kinds 90 and 94 start a function try block.
				if (this.la.Type == 10 || this.la.Type == 16) {
					if (this.la.Type == 16) {
						this.CtorInitializer(out constructorInit);
						if (constructorInit != null) {
						function.AddNode(constructorInit);
						}
					}

					this.FunctionBody();
				} else if (this.la.Type == 90 || this.la.Type == 94) {
					this.FunctionTryBlock();
				} else {SynErr (238);}
				if (this.la.Type == 15) {
					this.Get ();
				}

				// A method context exists only when bodyExpress produced a method, so this check
				// keeps the enclosing context from being closed.
				if (this.Context is Method) {
					this.CloseContext();
				}
			} else if (this.la.Type == 15) {
				while (this.la.Type != 0 && this.la.Type != 15) {SynErr (239); this.Get ();}
				this.Get ();
				
				if (bodyExpress != null) {
					function = this.GetMethodPrototype(decl, beginTypeSpec, bodyExpress);

					function.CallingConvention = callingSpecifier;

					this.AddNode (function);

					this.AddAttributes (function, decl.Attributes);

					// The prototype ends at the kind-15 token that was just consumed.
					function.SetEnd (this.tToken.Range);

					// The range is moved back to a calling convention token only when that token
					// starts before the prototype.
					if (callingToken != null && function.InternalRange.Start > callingToken.Range.Start) {
						function.SetRange (this.GetRange(callingToken, function));
					}

					if (this.StorageClassRange != SourceRange.Empty) {
						function.SetRange (SourceRange.Union (function.Range, this.StorageClassRange));
						this.StorageClassRange = SourceRange.Empty;
					}

					this.LinkGeneric(function);
				}
				
			} else {SynErr (240);}
			// Both function forms end at the last consumed token, which may be a trailing kind 15
			// after a body.
			if (function != null)
				function.SetEnd(this.tToken.Range);

			break;
		}
		// Namespace definition or alias; the optional identifier is the namespace name or the
		// alias being defined.
		case 63: {
			this.Get ();
			Token startToken = this.tToken;
			Token alias = null;

			while (!this.StartOf(7)) {SynErr (241); this.Get ();}
			if (this.StartOf(8)) {
				this.Identifier();
				alias = this.tToken;
			}
			// For "namespace N { ... }" nested declarations are read until kind 11 closes the
			// block, and the range spans from the namespace keyword to it.
			if (this.la.Type == 10) {
				this.Get ();
				Namespace ns = this.GetNamespace(alias);

				this.OpenContext(ns);

				this.ReadBlockStart(this.tToken.Range);

				while (this.StartOf(2)) {
					this.Declaration();
				}
				this.Expect (11);

				this.ReadBlockEnd(this.tToken.Range);
				this.CloseContext();

				ns.SetRange(this.GetRange(startToken, this.tToken));

				AddNamespaceToDeclaredList (ns);

			} else if (this.la.Type == 27) {
				this.Get ();
				String alias2 = "";
				ElementReferenceExpression qualifiedNamespace = null;

				this.QualifiedNamespaceSpecifier(out alias2, out qualifiedNamespace);
				this.Expect (15);

				this.SetAliases(alias2, alias, qualifiedNamespace);
			
				if (alias != null) {
					nsRef = this.GetNamespaceReference(alias, alias2, qualifiedNamespace);
				} else {
					nsRef = this.GetNamespaceReference(null, alias2, qualifiedNamespace);
				}
				nsRef.SetRange(this.GetRange(startToken, this.tToken));
				this.AddNode (nsRef);
			} else {SynErr (242);}
			break;
		}
		// Using declaration or using namespace directive, chosen by whether kind 63 follows.
		case 116: {
			this.Get ();
			Token token2 = this.tToken;
			Token typeOrNamespaceToken = null;
			Expression unqualifiedId = null;
			while (!this.StartOf(9)) {SynErr (243); this.Get ();}
			// An optional kind 170 token is kept and passed to GetElementReference along with any
			// nested name qualifier.
			if (this.StartOf(10)) {

				if (this.la.Type == 106) {
					this.Get ();
				}
				if (this.la.Type == 170) {
					this.Get ();
					typeOrNamespaceToken = this.tToken;
				}
				if (this.IsNestedNameSpecifier()) {
					this.NestedNameSpecifier(out bodyExpress, false);
				}
				this.UnqualifiedId(out unqualifiedId);
				this.Expect (15);
				previousexpress = this.GetElementReference (typeOrNamespaceToken, bodyExpress, unqualifiedId);
				UsingDeclaration usingDeclaration = this.GetUsingDeclaration(previousexpress);
				usingDeclaration.SetRange(this.GetRange(token2, this.tToken));
				this.AddNode (usingDeclaration);
			} else if (this.la.Type == 63) {
				this.Get ();
				String firstName = "";
				ElementReferenceExpression qualifiedNamespace = null;

				this.QualifiedNamespaceSpecifier(out firstName, out qualifiedNamespace);
				// The directive is processed before its terminating kind 15 is required.
				this.ProcessUsingNamespaceDirective (firstName, qualifiedNamespace, token2);
				this.Expect (15);
			} else {SynErr (244);}
			break;
		}
		default: SynErr (246); break;
		}
	
}

/// <summary>
/// Builds a primitive expression for the literal in la; on an unknown kind SynErr is reported and
/// result stays null. The macro number is taken before the token is consumed and applied to the
/// result at the end.
/// </summary>
void Literal(out Expression result) {
		result = null;

		string strValue = string.Empty;
		SourceRange range = SourceRange.Empty;

		uint macroNumber = SetMacroNumber ();

		switch (this.la.Type) {
		case 2: {
			this.Get ();

			PrimitiveType unattachedType = PrimitiveType.Integer;

			bool isUnsigned = false;
			bool isInt64 = false;

			// Suffixes are found anywhere in the token text: "10ULL" contains "U" and "LL" and
			// becomes UInt64, "7u" becomes UInteger, "5i64" becomes Int64, and "42" stays Integer.
			if (tToken.Value.IndexOf ("u") != -1 || tToken.Value.IndexOf ("U") != -1)
				isUnsigned = true;

			if (tToken.Value.IndexOf ("ll") != -1 || tToken.Value.IndexOf ("LL") != -1 || tToken.Value.IndexOf ("i64") != -1)
				isInt64 = true;

			if (isInt64) {
				if (isUnsigned)
					unattachedType = PrimitiveType.UInt64;
				else
					unattachedType = PrimitiveType.Int64;
			} else {
				if (isUnsigned)
					unattachedType = PrimitiveType.UInteger;
				else
					unattachedType = PrimitiveType.Integer;
			}

			result = GetPrimitiveExpression (this.tToken, unattachedType);
			break;
		}
		case 4: {
			this.Get ();
			result = GetPrimitiveExpression (this.tToken, PrimitiveType.Char);
			break;
		}
		case 3: {
			this.Get ();
			PrimitiveType previousexpress = PrimitiveType.Double;

			// An 'f' or 'F' anywhere in the text selects Float, so "2.0f" is Float and "1.5e3"
			// stays Double.
			if (tToken.Value.IndexOf ("f") != -1 || tToken.Value.IndexOf ("F") != -1)
				previousexpress = PrimitiveType.Float;

			result = GetPrimitiveExpression (this.tToken, previousexpress);

			break;
		}
		case 5: {
			this.Get ();
			AddTextString(tToken);

			strValue += this.tToken.Value;
			range = this.tToken.Range;

			// Adjacent string tokens are joined into one literal: two tokens give one value built
			// from both texts and one range spanning both.
			while (this.la.Type == 5) {
				this.Get ();
				AddTextString (tToken);

				strValue += this.tToken.Value;
				range = this.GetRange (range, this.tToken);
			}

			result = GetPrimitiveForStringLiteral (strValue, range);

			break;
		}
		// Kinds 86 and 69 build Boolean primitives whose value is set explicitly to true and
		// false.
		case 86: {
			this.Get ();

			PrimitiveExpression primitive = (PrimitiveExpression)GetPrimitiveExpression (this.tToken, PrimitiveType.Boolean);

			primitive.PrimitiveValue = true;

			result = primitive;

			break;
		}
		case 69: {
			this.Get ();

			PrimitiveExpression primitive = (PrimitiveExpression)GetPrimitiveExpression (this.tToken, PrimitiveType.Boolean);

			primitive.PrimitiveValue = false;

			result = primitive;

			break;
		}
		// Kind 145 yields a primitive of type Void.
		case 145: {
			this.Get ();

			result = GetPrimitiveExpression (tToken, PrimitiveType.Void);

			break;
		}
		default: SynErr (247); break;
		}

		AddExpressionMacroName (result, macroNumber);
	}

/// <summary>
/// Reads a class name and, when it is preceded by kind 192, marks a type reference as a handle
/// pointer and starts its range at that token.
/// </summary>
void TypeName(out Expression result, bool shouldReturnTypeReference) {
		result = null;

		Token refTypeToken = null;
		uint macroNumber = SetMacroNumber ();

		if (this.la.Type == 192) {
			this.Get ();
			refTypeToken = this.tToken;
		}
		this.ClassName(out result, shouldReturnTypeReference);
			
		if (result is TypeReferenceExpression) {
			if (refTypeToken != null) {
				((TypeReferenceExpression)result).GCType = GCReferenceType.HandlePointer;
				result.SetRange (this.GetRange(refTypeToken, result));
			}
		}

		AddExpressionMacroName (result, macroNumber);
	}

/// <summary>
/// Produces a type reference when shouldReturnTypeReference is set and an element reference
/// otherwise, with optional template arguments between kinds 30 and 29.
/// </summary>
void ClassName(out Expression result, bool shouldReturnTypeReference) {
		result = null;
		ArrayList  arguments = null;
		SourceRange nameRange;

		uint macroNumber = SetMacroNumber ();

		if (!IsTemplateId()) {
			this.Identifier();
			nameRange = this.tToken.Range;
				
			if (shouldReturnTypeReference)
				result = new TypeReferenceExpression (tToken.Value);
			else
				result = new ElementReferenceExpression (tToken.Value);

			result.SetRange (nameRange);
			result.NameRange = nameRange;

		} else if (this.StartOf(8)) {
			this.Identifier();

			if (shouldReturnTypeReference)
				result = new TypeReferenceExpression (tToken.Value);
			else
				result = new ElementReferenceExpression (tToken.Value);

			nameRange = this.tToken.Range;

			result.SetRange (nameRange);
			result.NameRange = nameRange;

			// The flag is raised only while the argument list is parsed and cleared once the
			// closing kind 29 is expected.
			this.Expect (30);
			this._InTemplateArguments = true;
			// An empty list such as "Name<>" leaves arguments null for SetTypeArguments; the range
			// is then extended to the closing token.
			if (this.StartOf(11)) {
				this.TEMPLATEArgumentList(out arguments);
			}
			this.Expect (29);
			this._InTemplateArguments = false;

			this.SetTypeArguments (result as ReferenceExpressionBase, arguments);
			result.SetRange (this.GetRange(result, this.tToken));

		} else {SynErr (248);}

		AddExpressionMacroName (result, macroNumber);
	}

/// <summary>
/// Accepts any of these token kinds as an identifier; callers read the name from tToken. On any
/// other kind the error is reported and nothing is consumed.
/// </summary>
void Identifier() {
		switch (this.la.Type) {
		case 6: {
			this.Get ();
			break;
		}
		case 171: {
			this.Get ();
			break;
		}
		case 183: {
			this.Get ();
			break;
		}
		case 175: {
			this.Get ();
			break;
		}
		case 182: {
			this.Get ();
			break;
		}
		case 145: {
			this.Get ();
			break;
		}
		case 97: {
			this.Get ();
			break;
		}
		case 180: {
			this.Get ();
			break;
		}
		case 172: {
			this.Get ();
			break;
		}
		case 201: {
			this.Get ();
			break;
		}
		default: SynErr (249); break;
		}
	}

/// <summary>
/// Always returns a list; arguments that parse to null are left out, so the list can be shorter
/// than the number of comma-separated entries.
/// </summary>
void TEMPLATEArgumentList(out ArrayList arguments) {
		Expression argument = null;

		arguments = new ArrayList();
		this.TEMPLATEArgument(out argument);
		if (argument != null)
			arguments.Add (argument);

		while (this.la.Type == 7) {
			this.Get ();
			this.TEMPLATEArgument(out argument);
			if (argument != null)
				arguments.Add (argument);
		}
	}

/// <summary>
/// Names matching StartOf(8) go through ClassName; kind 119 always gives an element reference
/// whatever the flag says, and anything else reports an error and leaves result null.
/// </summary>
void ClassOrNamespaceName(out Expression result, bool shouldReturnTypeReference) {
		result = null;
		uint macroNumber = SetMacroNumber ();

		if (this.StartOf(8)) {
			this.ClassName(out result, shouldReturnTypeReference);
		} else if (this.la.Type == 119) {
			this.Get ();
			result = new ElementReferenceExpression (tToken.Value);

			SourceRange nameRange = this.tToken.Range;
			result.NameRange = nameRange;
			result.SetRange(nameRange);

		} else {SynErr (250);}

		AddExpressionMacroName (result, macroNumber);
	}

} // end ParserCpp
} // end namespace
