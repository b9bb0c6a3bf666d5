/*
 * Parses statements into the structural tree. Statement skips tokens with a syntax error until one
 * can start a statement, then dispatches by predicate or lookahead kind to a specific rule;
 * compound and case bodies call back into Statement or StatementSeq, so parsing recurses through
 * nested blocks. Simple statements are built as nodes, given a source range from their first to
 * their last consumed token and attached with AddNode, while statements with bodies open their
 * node as the current Context with OpenContext, parse the body inside it and call CloseContext
 * around fixing ranges. Shared state includes la, tToken, Context, StorageClassRange and the
 * current member visibility.
 */
using System;
using DevExpress.ZenmeRix.Parser;
using DevExpress.CodeRush.StructuralParser;
using TelraTro.CppScanner;
using DevExpress.CodeRush.Common;

using System;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using System.Diagnostics;
using DevExpress.CodeRush.Core;
using TelraTro.CppParser;

using System;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using System.Diagnostics;

using System;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Parser;
using DevExpress.CodeRush.StructuralParser;
using TelraTro;

using System.Diagnostics;
using DevExpress.ZenmeRix.Parser;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using System.Xml.XPath;
using DevExpress.CodeRush.PlugInCore;
using System.Linq;
using TelraTro;
namespace TelraTro.CppParser {
    public partial class ParserCpp : CppParserBase {
        void Statement() {
            
            // Error recovery: each token outside set 43 is reported and skipped, so the dispatch
            // below starts at a token in that set.
            while (!(StartOf(43))) {SynErr(280); Get();}
            // The two predicate checks come before any lookahead-kind check, so input they accept
            // is taken as an expression statement, then as a label, before any keyword-driven
            // branch is tried.
            if (IsExpressionStatement() 
            )
            
              {
              ExpressionStatement();
            } else if (IsLabel()
            ) {
                LabeledStatement();
            } else if (la.Type == 10) {
                CompoundStatement();
            } else if (la.Type == 67 || la.Type == 100 || la.Type == 143) {
                SelectionStatement();
            } else if (la.Type == 84 || la.Type == 132 || la.Type == 139) {
                IterationStatement();
            } else if (StartOf(44)) {
                JumpStatement();
            } else if (StartOf(45)) {
                MemberVisibilityAccessSpecifier();
            } else if (StartOf(46)) {
                DeclarationStatement();
            } else if (la.Type == 64 || la.Type == 200) {
                InlineAssemblerStatement();
            } else if (la.Type == 90 || la.Type == 94) {
                TryBlock();
            } else if (la.Type == 210) {
                RaiseStatement();
            } else SynErr(281);
        }

        void ExpressionStatement() {
			DevExpress.CodeRush.StructuralParser.Expression e = null; 
			DevExpress.CodeRush.StructuralParser.Throw t = null;
			SourceRange curRange = SourceRange.Empty;
          
            // Recovery here uses set 47, separate from the set 43 check Statement made before
            // calling this method.
            while (!(StartOf(47))) {SynErr(282); Get();}
            if (StartOf(48)) {
                if (StartOf(20)) {
                    Expression(out e);
                }
                // The kind-15 terminator is optional; when it is absent, curRange below is the
                // range of whichever token was consumed last.
                if (la.Type == 15) {
                    Get();
                }
                curRange = tToken.Range; 
				// An expression statement without an expression becomes an EmptyStatement covering
				// just that last token.
				if(e == null)
				{
				    EmptyStatement e2 = new EmptyStatement(); 
				 	e2.SetRange(new SourceRange(curRange.Start, curRange.End)); 
				   	AddNode(e2);
				}
				else if(e is DevExpress.CodeRush.StructuralParser.AssignmentExpression)
				{
					Assignment an = Assignment.FromAssignmentExpression(e as DevExpress.CodeRush.StructuralParser.AssignmentExpression);
					an.SetRange(GetRange(e.Range, curRange));
					AddNode(an);
				}
				else if(e is MethodCallExpression)
				{
					MethodCall call = MethodCall.FromMethodCallExpression(e as MethodCallExpression);
					call.SetRange(GetRange(e.Range, curRange));
					AddNode(call);
				}
				else
				{
					DevExpress.CodeRush.StructuralParser.Statement es = DevExpress.CodeRush.StructuralParser.Statement.FromExpression(e);
					es.SetRange(GetRange(e, curRange));
					AddNode(es);
				}
            } else if (la.Type == 82) {
                ThrowExpression(out t);
                // Tokens up to the next kind-15 or kind-0 token are skipped with errors before the
                // kind-15 token is required.
                while (la.Type != 0 && la.Type != 15) {SynErr(283); Get();}
                Expect(15);
                // The range end is taken only when Expect really consumed a kind-15 token;
                // otherwise curRange stays SourceRange.Empty.
                if (tToken.Type == 15)
                	curRange = tToken.Range; 
				t.SetRange(GetRange(t, curRange));
				AddNode(t);
            } else SynErr(284);
        }

        void LabeledStatement() {
			DevExpress.CodeRush.StructuralParser.Expression e = null; 
          
            if (StartOf(8)) {
                Identifier();
                Token curToken = tToken; 
				DevExpress.CodeRush.StructuralParser.Label lb = new DevExpress.CodeRush.StructuralParser.Label();
				// The name is read before Expect(16), while tToken is still the identifier.
				lb.Name = tToken.Value; 
                Expect(16);
                // The label's range runs from the identifier through the kind-16 token.
                lb.SetRange(GetRange(curToken, tToken)); 
				AddNode(lb);
            } else if (la.Type == 87) {
                Get();
                Token curToken = tToken; 
				DevExpress.CodeRush.StructuralParser.Case cs = new DevExpress.CodeRush.StructuralParser.Case();
				// The Case becomes the context before its constant expression and body are parsed,
				// so those statements are parsed while it is the current Context.
				OpenContext(cs); 
                ConstantExpression(out e);
				cs.Expression = e;
				cs.AddDetailNode(e); 
                Expect(16);
                // The case body has no braces of its own: statements are taken until one of the
                // two kinds that open this method's case branches, or kind 11, or kind 0 is
                // reached.
                while (la.Type != 87 && la.Type != 119 && la.Type != 11 && la.Type != 0) {
                    Statement();
                }
				// The range ends at the start of the lookahead, so the token that stopped the loop
				// is not part of this Case.
				cs.SetRange(new SourceRange(curToken.Range.Start, la.Range.Start)); 
				CloseContext(); 
            } else if (la.Type == 119) {
                Get();
                Token curToken = tToken; 
				DevExpress.CodeRush.StructuralParser.Case cs = new DevExpress.CodeRush.StructuralParser.Case();
				// The default branch differs only in setting IsDefault and parsing no expression.
				cs.IsDefault = true;
				OpenContext(cs);
                Expect(16);
                while (la.Type != 87 && la.Type != 119 && la.Type != 11 && la.Type != 0) {
                    Statement();
                }
				cs.SetRange(new SourceRange(curToken.Range.Start, la.Range.Start)); 
				CloseContext();
            } else SynErr(285);
        }

        void CompoundStatement() {
            DevExpress.CodeRush.StructuralParser.Block bk = null;
            
            while (la.Type != 0 && la.Type != 10) {SynErr(286); Get();}
            Expect(10);
            // A nested Block node is made only when Context is a DelimiterCapableBlock whose
            // BlockStart is already set, or Context is a Block or Case; && binds tighter than ||
            // here, and the is tests are false for null. Otherwise no Block is opened and the body
            // is parsed in the existing context.
            if (Context != null && Context is DelimiterCapableBlock && !(Context as DelimiterCapableBlock).BlockStart.IsEmpty ||
               (Context is DevExpress.CodeRush.StructuralParser.Block || Context is Case))
            {
				bk = new DevExpress.CodeRush.StructuralParser.Block();
				OpenContext(bk);
				bk.SetRange(tToken.Range); 
            }
            
			// This comes after any OpenContext, so the block start is read while the new Block, if
			// one was made, is the context.
			ReadBlockStart(tToken.Range);
            // This check likewise sees the new Block when one was opened, not the statement that
            // owns the braces.
            if (Context != null && Context is ParentingStatement) 
				(Context as ParentingStatement).HasBlock = true;
            
            // Tokens outside set 49 are skipped with errors; StatementSeq runs the same recovery
            // after each statement.
            while (!(StartOf(49))) {SynErr(287); Get();}
            StatementSeq();
            while (la.Type != 0 && la.Type != 11) {SynErr(288); Get();}
            Expect(11);
            ReadBlockEnd(tToken.Range);
            if(bk != null)
            {
				// The block's range is widened from the opening token to the closing token just
				// consumed, and only then is its context closed.
				bk.SetRange(GetRange(bk, tToken.Range));
				CloseContext();
            }
        }

        void SelectionStatement() {
			DevExpress.CodeRush.StructuralParser.Expression e = null; 
			DevExpress.CodeRush.StructuralParser.Token curToken = null, curToken2 = null;
			BaseVariable condVar = null;
          
            if (la.Type == 100) {
                Get();
                // The keyword token anchors the whole statement's range, while the paren tokens
                // captured as curToken and curToken2 give the condition's parens range.
                Token curToken1 = tToken; 
                DevExpress.CodeRush.StructuralParser.If i = new DevExpress.CodeRush.StructuralParser.If();
                OpenContext(i);
                Expect(12);
                curToken = tToken; 
                // IsIfConditionExpression picks between a plain condition expression and a
                // declaration used as the condition; a declaration that yields null leaves the If
                // with neither.
                if (IsIfConditionExpression()) {
                    Condition(out e);
                	i.SetExpression(e); 
                } else {
                    VariableDeclaration(out condVar);
                    if(condVar != null)
                   		 i.SetCondition(condVar); 
                }
                while (la.Type != 0 && la.Type != 13) {SynErr(289); Get();}
                Expect(13);
                curToken2 = tToken; 
                Statement();
                // The If context is closed before its range is set; tToken is then the last token
                // of the body.
                CloseContext();
                i.SetRange(GetRange(curToken1, tToken));
                i.SetParensRange(curToken, curToken2);
                // An else part is parsed as a separate Else node after the If context is closed,
                // so it is not nested in the If, and its body is a full Statement that may itself
                // be another if.
                if (la.Type == 143) {
                    Get();
                    DevExpress.CodeRush.StructuralParser.Token cc = tToken; 
                    DevExpress.CodeRush.StructuralParser.Else e1 = new DevExpress.CodeRush.StructuralParser.Else();
                    OpenContext(e1);
                    Statement();
                    CloseContext(); 
                    e1.SetRange(GetRange(cc, tToken));
                }
            } else if (la.Type == 143) {
                Get();
                DevExpress.CodeRush.StructuralParser.Token cc = tToken;
                DevExpress.CodeRush.StructuralParser.Else e1 = new DevExpress.CodeRush.StructuralParser.Else();
                OpenContext(e1);
                Statement();
                CloseContext();
                e1.SetRange(GetRange(cc, tToken));
            } else if (la.Type == 67) {
                Get();
                DevExpress.CodeRush.StructuralParser.Token cc = tToken;
                DevExpress.CodeRush.StructuralParser.Switch sw = new DevExpress.CodeRush.StructuralParser.Switch();
                OpenContext(sw);
                Expect(12);
                curToken = tToken; 
                Condition(out e);
                sw.Expression = e;
                Expect(13);
                curToken2 = tToken; 
                Statement();
                // For the Switch the parens range is set before CloseContext and the full range
                // after it, once tToken is the body's last token.
                sw.SetParensRange(curToken, curToken2); 
                CloseContext(); 
                sw.SetRange(GetRange(cc, tToken));
            } else SynErr(290);
        }

        void IterationStatement() {
			DevExpress.CodeRush.StructuralParser.Expression e = null; 
			DevExpress.CodeRush.StructuralParser.Token curToken = null, curToken2 = null;
			// decl, tr, markedToken and dimensionInfo are used only by the ForEach branch.
			TelraTro.VariableParametrs.CppDeclarator decl = new TelraTro.VariableParametrs.CppDeclarator();
            DevExpress.CodeRush.StructuralParser.TypeReferenceExpression tr = null;
			DevExpress.CodeRush.StructuralParser.Token markedToken = new TelraTro.CppScanner.CppToken();
			DevExpress.CodeRush.StructuralParser.Expression dimensionInfo = null;
          
            if (la.Type == 139) {
                Get();
                DevExpress.CodeRush.StructuralParser.Token ct = tToken;
                DevExpress.CodeRush.StructuralParser.While w = new DevExpress.CodeRush.StructuralParser.While();
                OpenContext(w);
                Expect(12);
                curToken = tToken; 
                Condition(out e);
                w.SetCondition(e); 
                while (la.Type != 0 && la.Type != 13) {SynErr(291); Get();}
                Expect(13);
                curToken2 = tToken; 
                Statement();
                CloseContext();
                w.SetParensRange(curToken, curToken2); 
                w.SetRange(GetRange(ct, tToken));
            } else if (la.Type == 132) {
                Get();
                DevExpress.CodeRush.StructuralParser.Token ct = tToken;
                DevExpress.CodeRush.StructuralParser.Do dow = new DevExpress.CodeRush.StructuralParser.Do();
                OpenContext(dow);
                // The Do body comes first; its condition is parsed with Expression rather than
                // Condition, and the context is closed before the closing paren and kind-15 token
                // are read, though the range set afterwards still covers them.
                Statement();
                Expect(139);
                Expect(12);
                curToken = tToken; 
                Expression(out e);
                dow.SetCondition(e);
                CloseContext(); 
                Expect(13);
                curToken2 = tToken; 
                Expect(15);
                dow.SetRange(GetRange(ct, tToken));
                dow.SetParensRange(curToken, curToken2); 
                
            } else if (la.Type == 84) {
                Get();
                DevExpress.CodeRush.StructuralParser.Token ct = tToken;
                if (la.Type == 12) {
                    Get();
                    curToken = tToken; 
            // The For node is created only after the opening paren is read, so the keyword token
            // ct and paren token curToken are kept apart for the two ranges.
            DevExpress.CodeRush.StructuralParser.For f = new DevExpress.CodeRush.StructuralParser.For();
            OpenContext(f);
					LanguageElement initializer = null;
					
                    // Initializer, condition and incrementor are each optional, and a null result
                    // is simply not attached; the condition is tried only when the lookahead is in
                    // set 50, but the kind-15 token after it is required.
                    ForInitStatement(out initializer);
                    if(initializer != null)
						f.AddInitializer(initializer); 
                    if (StartOf(50)) {
                        Condition(out e);
                        if(e != null)
                        {
							f.Condition = e;
							f.AddDetailNode(e); 
                        }
                    }
                    Expect(15);
                    if (StartOf(20)) {
                        Expression(out e);
                        if(e != null)
							f.AddIncrementor(e); 
                    }
                    Expect(13);
                    curToken2 = tToken; 
                    Statement();
                    CloseContext();
                    f.SetRange(GetRange(ct, tToken));
                    f.SetParensRange(curToken, curToken2); 
                } else if (la.Type == 174) {
                    Get();
                    	BaseVariable bv = null;
                    	
                    DevExpress.CodeRush.StructuralParser.ForEach fe = new DevExpress.CodeRush.StructuralParser.ForEach();
                    OpenContext(fe);
                    Expect(12);
                    curToken = tToken; 
                    // markedToken records the first token of the loop variable's type so the
                    // variable's range can start there.
                    markedToken = la;
                    
                    TypeSpecifier(ref decl, out tr);
                    
                	// The type reference is cloned before Declarator runs, and GetFullType builds
                	// the variable's full type from that clone and the filled declarator.
                	DevExpress.CodeRush.StructuralParser.TypeReferenceExpression ct2 = (DevExpress.CodeRush.StructuralParser.TypeReferenceExpression)tr.Clone();
                    Declarator(ref decl, out dimensionInfo);
		            ct2 = GetFullType(decl, ct2); 
                    // A variable is created only when the declarator produced dimension
                    // information; its name is decl.SecondNameType with surrounding whitespace
                    // trimmed.
                    if(decl != null && dimensionInfo != null)
                    {	
                    bv = CreatorVariable(decl, ct2, decl.SecondNameType.Trim(), dimensionInfo, null, SourceRange.Empty);
		            bv.SetRange(GetRange(markedToken, tToken));
                
					// A pending storage-class range is merged into the variable's range and then
					// cleared so it cannot attach to a later declaration.
					if(StorageClassRange != SourceRange.Empty)
					{
						bv.SetRange(SourceRange.Union(bv.Range, StorageClassRange));
						StorageClassRange = SourceRange.Empty;
					}
                             
					// The name range comes from dimensionInfo rather than from the type tokens.
					bv.NameRange = dimensionInfo.NameRange; 
                    }
                    // The declared variable is the loop's variable (null if none was declared).
                    fe.LoopVariable = bv;
                    // A kind-216 token must follow the variable, then the collection is parsed as
                    // an AssignmentExpression.
                    Expect(216);
                    AssignmentExpression(out e);
                    fe.Expression = e; 
                    Expect(13);
                    curToken2 = tToken; 
                    Statement();
                    CloseContext();
                    fe.SetParensRange(curToken, curToken2); 
                    fe.SetRange(GetRange(ct, tToken)); 
                } else SynErr(292);
            } else SynErr(293);
        }

        void JumpStatement() {
			DevExpress.CodeRush.StructuralParser.Expression rexpr = null;
          
            // Each of the four jump forms builds its node from the keyword token through the
            // required kind-15 token and attaches it with AddNode.
            if (la.Type == 83) {
                Get();
                Token curToken = tToken; 
                DevExpress.CodeRush.StructuralParser.Break br = new DevExpress.CodeRush.StructuralParser.Break(); 
                Expect(15);
                br.SetRange(GetRange(curToken, tToken));
				AddNode(br);
            } else if (la.Type == 114) {
                Get();
                Token curToken = tToken; 
                DevExpress.CodeRush.StructuralParser.Continue co = new DevExpress.CodeRush.StructuralParser.Continue();
                Expect(15);
                co.SetRange(GetRange(curToken, tToken));
                AddNode(co);
            } else if (la.Type == 118) {
                Get();
                Token curToken = tToken; 
                DevExpress.CodeRush.StructuralParser.Return r = new DevExpress.CodeRush.StructuralParser.Return();
                // After the return keyword, tokens outside set 51 are skipped with errors before
                // the optional value.
                while (!(StartOf(51))) {SynErr(294); Get();}
                if (StartOf(20)) {
                    Expression(out rexpr);
                    r.Expression = rexpr;
                	r.AddDetailNode(rexpr); 
                }
                Expect(15);
                r.SetRange(GetRange(curToken, tToken));
                AddNode(r); 
            } else if (la.Type == 96) {
                Get();
                Token curToken = tToken;
                DevExpress.CodeRush.StructuralParser.Goto g = new DevExpress.CodeRush.StructuralParser.Goto();
                // The goto target is stored as the identifier's text and range only; it is not
                // linked to any Label node here.
                Identifier();
                g.Label = tToken.Value;
                g.LabelRange = tToken.Range; 
                Expect(15);
                g.SetRange(GetRange(curToken, tToken));
                AddNode(g);
            } else SynErr(295);
        }

        void MemberVisibilityAccessSpecifier() {
						MemberVisibilitySpecifier decl = new MemberVisibilitySpecifier(); 
          
            // Four keyword kinds map to Private, Public, Protected and Internal; on a syntax error
            // MemberVisibility keeps its default and tToken is still the previously consumed
            // token.
            if (la.Type == 93) {
                Get();
                decl.MemberVisibility = MemberVisibility.Private;
            } else if (la.Type == 109) {
                Get();
                decl.MemberVisibility = MemberVisibility.Public;
            } else if (la.Type == 101) {
                Get();
                decl.MemberVisibility = MemberVisibility.Protected;
            } else if (la.Type == 182) {
                Get();
                decl.MemberVisibility = MemberVisibility.Internal;
            } else SynErr(296);
            // Only inside a type declaration does the specifier also update the parser's current
            // visibility and visibility token.
            if (Context is DevExpress.CodeRush.StructuralParser.TypeDeclaration)
            {
                CurrentVisibilityToken = tToken;
                CurrentMemberVisibility = decl.MemberVisibility;
            }
            decl.Name = tToken.Value; 
            // A following kind-16 token is included in the range but is not consumed here.
            if (la.Type == 16) {
                decl.SetRange(GetRange(tToken, la));
            } else {
                decl.SetRange(tToken.Range);
            }
            AddNode(decl); 
        }

        void DeclarationStatement() {
            BlockDeclaration();
        }

        void InlineAssemblerStatement() {
            
			string code = string.Empty;
			AssemblerStatement assembler = new AssemblerStatement();
			bool blockType = false;
			// The AssemblerStatement is opened as the context before any code is read and closed
			// at the end.
			OpenContext(assembler); 
            if (la.Type == 64) {
                Get();
                assembler.StatementType = AssemblerStatementType.Old;
            } else if (la.Type == 200) {
                Get();
                assembler.StatementType = AssemblerStatementType.New;
            } else SynErr(297);
            assembler.SetRange(tToken.Range); 
            // The block form is read by GetAssemblerCodeString; otherwise the code is the
            // lookahead's text plus the rest of its line taken from the scanner.
            if (la.Type == 10) {
                code = GetAssemblerCodeString();
            } else {
                code = la.Value + CppScanner.GetSingleLineAssemblerCodeString();
                // The single-line range stays on la's line and is widened past la by the extra
                // text: with la.Value "mov" (3 chars), code "mov eax, 1" (10 chars) and la ending
                // at offset 8, the range ends at offset 8 + 10 - 3 = 15.
                SourceRange r =new SourceRange(la.Range.Start.Line, la.Range.Start.Offset, la.Range.Start.Line, la.Range.End.Offset + code.Length - la.Value.Length);
             	assembler.SetRange(AdditionRange(assembler, r));
				// la is consumed only after its value and range have been used.
				Get();
            }
            assembler.AssemblerCode = code;
			// If a kind-10 token follows, it is read as a block start and a kind-11 token is then
			// required.
			if (la.Type == 10) {
			Get();
			ReadBlockStart(tToken.Range); 
			blockType = true;
			}
			if(blockType)
			{
			Expect(11); 
			ReadBlockEnd(tToken.Range);
			}
			// In either form the statement's range is finally stretched to the last consumed
			// token.
			assembler.SetRange(SourceRange.Union(assembler.Range, tToken.Range));
			CloseContext();
			
        }

        void TryBlock() {
            if (la.Type == 94) {
                Get();
            } else if (la.Type == 90) {
                Get();
            } else SynErr(298);
            // The Try context covers only the compound body; it is closed before any handler or
            // finally clause is parsed, so those are built outside it.
            DevExpress.CodeRush.StructuralParser.Try t = new DevExpress.CodeRush.StructuralParser.Try();
            OpenContext(t);
            t.SetRange(tToken.Range); 
            CompoundStatement();
            CloseContext(); 
            // The range starts at the keyword and is widened to the last token of the body.
            t.SetRange(GetRange(t, tToken));
            while (la.Type == 59 || la.Type == 91) {
                Handler();
            }
            // A finally clause is recognized either by kind 77 or by a kind-6 token whose text is
            // "finally".
            if (la.Type == 6 && la.Value == "finally" || la.Type == 77) {
                FinallyClause();
            }
        }

        void RaiseStatement() {
			// The start range is taken from la before Expect consumes the keyword, so the event's
			// range begins at the keyword.
			SourceRange statement_start = la.Range; DevExpress.CodeRush.StructuralParser.Expression arg; 
             
            Expect(210);
            Expression(out arg);
            Expect(15);
            // No node is added when the argument failed to parse, though its tokens were still
            // consumed.
            if(arg != null)
            {
				DevExpress.CodeRush.StructuralParser.RaiseEvent evt = new DevExpress.CodeRush.StructuralParser.RaiseEvent(arg);
				evt.SetRange(GetRange(statement_start, tToken));
				AddNode(evt);
            }
        }

        void StatementSeq() {
            // Statements are parsed while the lookahead is in set 52; after each one, tokens
            // outside set 49 are skipped with errors.
            while (StartOf(52)) {
                Statement();
                while (!(StartOf(49))) {SynErr(299); Get();}
            }
        }

        void ThrowExpression(out DevExpress.CodeRush.StructuralParser.Throw result) {
			DevExpress.CodeRush.StructuralParser.Expression tl = null; result = null; 
             
            Expect(82);
            result = new DevExpress.CodeRush.StructuralParser.Throw();
            // The Throw first covers only the keyword; the operand is optional, and only a parsed
            // operand widens the range and is attached as the expression.
            result.SetRange(tToken.Range); 
            if (StartOf(20)) {
                AssignmentExpression(out tl);
            }
            if(tl != null)
            {
				result.SetRange(GetRange(result, tToken)); 
				result.Expression = tl;
				result.AddDetailNode(tl);
            }
        }

        void VariableDeclaration(out DevExpress.CodeRush.StructuralParser.BaseVariable var) {
			
			var = null; Token curToken; DevExpress.CodeRush.StructuralParser.TypeReferenceExpression typeRef = null;
            TelraTro.VariableParametrs.CppDeclarator decl = new TelraTro.VariableParametrs.CppDeclarator();
            // The first token is captured before DeclSpecifier so the range can run from it to the
            // lookahead after the declarator.
            curToken = la;
			
            DeclSpecifier(ref decl, out typeRef);
            // InitDeclarator receives decl as filled by DeclSpecifier together with typeRef, and
            // returns the variable, which may be null.
            InitDeclarator(decl, typeRef, out var); 
            if(var != null && curToken != null)
            var.SetRange(GetRange(curToken, la));
            
        }
    }
}
