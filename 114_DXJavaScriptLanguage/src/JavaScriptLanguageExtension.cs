/*
 * Supplies the JavaScript-specific behaviour of a language service by overriding
 * LanguageParserBase. Factory methods hand out a new parser, code generator or link client on each
 * call, and token queries go through the static JavaScriptTokensHelper. Editing helpers compute
 * source ranges, points and caret context from the parsed element tree or raw text. The
 * type-system and project hooks return empty or neutral values. No state is kept between calls, so
 * the methods can be called in any order.
 */
using System;
using System.Collections;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.JavaScript;

namespace DX_JavaScriptLanguage {
    public class JavaScriptLanguageExtension : LanguageParserBase {
        public JavaScriptLanguageExtension()
            : base() {
        }
        /// <summary>
        /// Returns where a declared variable's text ends: after its initializer when there is one,
        /// otherwise after its name. For example, "a = 5" ends after 5 and a bare "a" ends after a.
        /// </summary>
        private SourcePoint GetVariableEndPoint(Variable variable) {
            InitializedVariable initVariable = variable as InitializedVariable;
            if (initVariable == null || initVariable.Expression == null)
                return variable.NameRange.End;
            return initVariable.Expression.Range.End;
        }
        #region ILanguageParser Members

        /// <summary>
        /// Both parser factories build a fresh JavaScriptParser on every call.
        /// </summary>
        public ParserBase GetParser() {
            return new JavaScriptParser();
        }

        protected override ParserBase CreateParser() {
            return new JavaScriptParser();
        }

        /// <summary>
        /// Only this generator gets brace settings loaded from the language service; the generators
        /// below wrap a default-constructed JavaScriptCodegen.
        /// </summary>
        public override CodeGen GetCodeGenerator() {
            return new JavaScriptCodegen(new CodeGenOptions(ParserServices.LanguageService.LoadBraceSettings(), ParserLanguageID.JavaScript));
        }

        public override ElementBuilder GetElementBuilder() {
            return ElementBuilderFactory.CreateElementBuilder();
        }

        public ExpressionCodeGenBase GetExpressionCodeGen() {
            return new JavaScriptExpressionCodeGen(new JavaScriptCodegen());
        }

        /// <summary>
        /// Checks run in order and the first match wins; members and statements share the member
        /// generator. Null, or any element outside the four kinds, yields null.
        /// </summary>
        public LanguageElementCodeGenBase GetLanguageElementCodeGenerator(LanguageElement element) {
            if (element == null)
                return null;
            if (element is Expression)
                return new JavaScriptExpressionCodeGen(new JavaScriptCodegen());
            if (element is Member)
                return new JavaScriptMemberCodeGen(new JavaScriptCodegen());
            if (element is Statement)
                return new JavaScriptMemberCodeGen(new JavaScriptCodegen());
            if (element is SupportElement)
                return new JavaScriptSupportElementCodeGen(new JavaScriptCodegen());
            return null;
        }

        /// <summary>
        /// Every visibility is reported as unsupported with an empty name, whatever is passed in.
        /// </summary>
        public void GetVisibility(MemberVisibility visibility, ref string name, ref bool supported) {
            name = String.Empty;
            supported = false;
        }

        public ITypeLinkClient GetTypeLinkClient() {
            return new JavaScriptTypeLinkClient();
        }

        public ILinkClient GetLinkClient() {
            return new JavaScriptLinkClient();
        }

        /// <summary>
        /// Adds the text to delete when a variable is removed. In "var a = 1, b, c = 3", removing a
        /// or b cuts from its name to the next name, taking the trailing ", ". Removing c cuts from
        /// the end of b to the end of "3", taking the leading separator. A standalone variable
        /// loses its whole range.
        /// </summary>
        public void GetVariableRemoveRanges(Variable variable, ArrayList ranges) {
            if (variable == null)
                return;
            if (!variable.IsInDeclarationList) {
                ranges.Add(variable.Range);
                return;
            }
            if (variable.IsStart || variable.IsMiddle) {
                Variable nextVariable = variable.NextVariable;
                ranges.Add(new SourceRange(variable.NameRange.Start, nextVariable.NameRange.Start));
            } else
                if (variable.IsEnd) {
                    Variable prevVariable = variable.PreviousVariable;
                    ranges.Add(new SourceRange(GetVariableEndPoint(prevVariable), GetVariableEndPoint(variable)));
                }
        }

        public SourceRange GetCollapsibleRange(LanguageElement element) {
            return SourceRange.Empty;
        }

        public bool IsCollapsible(LanguageElement element) {
            return false;
        }

        /// <summary>
        /// Turns a keyword into a usable identifier by prefixing an underscore, so "for" becomes
        /// "_for"; other text is returned unchanged.
        /// </summary>
        public string GetIdentifierFromKeyword(string keyword) {
            if (JavaScriptTokensHelper.IsKeyword(keyword))
                return "_" + keyword;
            return keyword;
        }

        public string GetEscapedString(string value, bool isVerbatim) {
            return value;
        }

        public SourcePoint GetCodeBlockStart(LanguageElement element) {
            SourcePoint result = SourcePoint.Empty;
            if (element == null)
                return result;
            result = element.Range.Start;
            if (element is DelimiterCapableBlock) {
                DelimiterCapableBlock member = (DelimiterCapableBlock)element;
                if (member.BlockStart.Start.Line == member.BlockEnd.Start.Line)
                    result = new SourcePoint(member.BlockStart.Start.Line, member.BlockStart.Start.Offset + 1);
                else
                    result = new SourcePoint(member.BlockStart.Start.Line + 1, 1);
            }
            return result;
        }

        public CaretLocation GetCaretLocation(string leftText, string rightText, LanguageElement activeElement) {
            CaretLocation caretLocation = CaretLocation.Code;
            // After trimming, blank or empty text returns Code without scanning.
            leftText = leftText.Trim();
            char currentChar = '-';
            char previousChar = '-';
            char prevPreviousChar = '-';
            char stringQuote = '\"';
            bool isVerbatim = false;
            bool isEscaped = false;
            bool isString = false;
            bool isMultilineComment = false;
            if (leftText.Length == 0)
                return caretLocation;

            for (int i = 0; i < leftText.Length; i++) {
                currentChar = leftText[i];
                if (isMultilineComment) {
                    if (previousChar == '*' && currentChar == '/') {
                        isMultilineComment = false;
                        caretLocation = CaretLocation.Code;
                        // Clearing the closing '/' keeps it from pairing with a following '/' or
                        // '*' as a new comment opener.
                        currentChar = '-';
                    }
                } else {
                    // The escaped character is skipped without updating previousChar, so an
                    // escaped quote cannot end the string.
                    if (isEscaped) {
                        isEscaped = false;
                        continue;
                    }
                    if (isString) {
                        if (currentChar == stringQuote) {
                            isString = false;
                            caretLocation = CaretLocation.Code;
                        } else
                            if (currentChar == '\\' && !isVerbatim) {
                                isEscaped = true;
                            }
                    } else if (currentChar == '/') {
                        if (previousChar == '/') {
                            caretLocation = CaretLocation.Comment;
                            if (prevPreviousChar == '/') {
                                caretLocation = CaretLocation.Doc;
                                break;
                            }
                        }
                    } else
                        if (caretLocation == CaretLocation.Comment) {
                            break;
                        } else
                            switch (currentChar) {
                                case '\"':
                                case '\'':
                                    if (!Char.IsLetter(previousChar)) {
                                        isString = true;
                                        stringQuote = currentChar;
                                        isVerbatim = previousChar == '@';
                                        caretLocation = CaretLocation.String;
                                    }
                                    break;
                                case '*':
                                    if (previousChar == '/') {
                                        caretLocation = CaretLocation.BlockComment;
                                        currentChar = '-';
                                        isMultilineComment = true;
                                    }
                                    break;
                            }
                }
                prevPreviousChar = previousChar;
                previousChar = currentChar;
            }
            return caretLocation;
        }

        /// <summary>
        /// Describes braces to wrap around a parenting statement's body when it has none, such as
        /// an if with a single statement. The outputs are cleared first, so every early return
        /// leaves an empty block description.
        /// </summary>
        public void CheckBlockNecessity(LanguageElement element, BlockInformationArgs ea) {
            ea.BlockStartTag = String.Empty;
            ea.BlockEndTag = String.Empty;
            ea.BlockStartPoint = SourcePoint.Empty;
            ea.BlockEndPoint = SourcePoint.Empty;
            ParentingStatement parent = element as ParentingStatement;
            // Non-parenting elements, bodies already in a block and empty bodies need no braces;
            // Case statements are also skipped.
            if (parent == null || parent.HasBlock || parent.NodeCount == 0)
                return;
            if (parent is Case)
                return;
            SourceRange range = SourceModelUtils.GetBlockDelimitersRange(parent);
            if (range.IsEmpty)
                return;
            ea.BlockStartTag = "{";
            ea.BlockEndTag = "}";
            ea.BlockStartPoint = range.Start;
            ea.BlockEndPoint = range.End;
        }

        public XmlCodeGenBase GetXmlCodeGen() {
            return new JavaScriptXmlCodeGen(new JavaScriptCodegen());
        }

        /// <summary>
        /// A null reference is expressed as the primitive undefined.
        /// </summary>
        public override Expression GetNullReferenceExpression() {
            return new PrimitiveExpression(null) { PrimitiveType = PrimitiveType.Undefined };
        }

        public bool IsExtensionMethod(IMethodElement method) {
            return false;
        }

        /// <summary>
        /// Categorizing, tokenizing and the keyword and number checks all use the same helper as
        /// GetIdentifierFromKeyword.
        /// </summary>
        public override string GetTokenCategory(Token token) {
            return JavaScriptTokensHelper.GetTokenCategory(token);
        }

        public override TokenCollection GetTokenCollection(string text) {
            return JavaScriptTokensHelper.GetTokens(text);
        }

        public override bool CheckKeyword(string keyword) {
            return JavaScriptTokensHelper.IsKeyword(keyword);
        }

        public override bool CheckNumber(string number) {
            return JavaScriptTokensHelper.IsNumber(number);
        }

        public override ProjectLoaderBase CreateProjectLoader() {
            return null;
        }
        /// <summary>
        /// The inheritance, interface, type-name and project hooks from here on produce nothing: an
        /// empty string, an unchanged name, null, false or no action.
        /// </summary>
        public override string GenerateImplementsCode(Interface element, Member member, bool isFirstImplements) {
            return "";
        }

        public override string GenerateInheritsCode(TypeDeclaration type, TypeDeclaration ancestor) {
            return "";
        }

        public override string GetFullTypeName(string simpleName) {
            return simpleName;
        }

        public override TypeReferenceExpression GetObjectTypeReferenceExpression() {
            return null;
        }

        public override string GetSimpleTypeName(string fullName) {
            return fullName;
        }

        public override void ImplementInterfaceForType(TypeDeclaration type, Interface newInterface) {
        }

        public override void InheritType(TypeDeclaration type, TypeDeclaration ancestor) {
        }

        public override bool IsProjectSupported(EnvDTE.Project project) {
            return false;
        }

        public override bool IsStandardType(string typeName) {
            return false;
        }

        public override string MemberAccessOperator {
            get { return "."; }
        }

        public override LanguageTokensBase Tokens {
            // Every read throws; token work in this class goes through the methods above instead.
            get { throw new Exception("The method or operation is not implemented."); }
        }

        public override string GetContinueStatement() {
            return "continue";
        }

        #endregion
    }
}
