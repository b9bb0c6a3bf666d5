/*
 * Decides, for Visual Basic code at the caret, whether naming suggestions apply and what
 * declaration is being named. Availability has two modes. The whitespace mode checks that the
 * caret sits in whitespace after the text where a name would come next. The typing mode checks
 * that the caret is on an identifier of a declaration. GetTypeContext maps the same caret node to
 * a declaration kind and type, and GetValidIdentifierToken returns the identifier token at the
 * caret.
 */
using System;
using System.Linq;
using DevExpress.CodeAnalysis;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using DevExpress.CodeAnalysis.VisualBasic;

namespace DevExpress.CodeRush.CodeCompletion.NamingSuggestions.VisualBasic {
    [ExportLanguageFeature]
    public class VBNamingSuggestionsLanguageFeature : INamingSuggestionsLanguageFeature, ILanguageFeature {
        public string Language { get { return Microsoft.CodeAnalysis.LanguageNames.VisualBasic; } }
        /// <summary>
        /// FirstOrDefault yields a default trivia of kind None when nothing intersects, which gives
        /// false. TextSpan intersection counts touching ends, so an empty caret span at the end of
        /// a space still matches.
        /// </summary>
        bool HasWhitespace(SyntaxTriviaList trivias, TextSpan span) {
            return trivias.FirstOrDefault(t => t.Span.IntersectsWith(span)).IsKind(SyntaxKind.WhitespaceTrivia);
        }
        /// <summary>
        /// True only when the token exists and the whitespace after it reaches the caret, as in
        /// "Dim |".
        /// </summary>
        bool IsAvailableOnToken(SyntaxToken token, TextSpan span) {
            if (token.IsDefault())
                return false;
            if (HasWhitespace(token.TrailingTrivia, span))
                return true;
            return false;
        }
        /// <summary>
        /// The caret must not be inside the initializer, and whitespace must follow the token that
        /// precedes the declarator, such as Dim or another modifier.
        /// </summary>
        bool IsAvailableOnDeclarator(VariableDeclaratorSyntax declarator, TextSpan span) {
            if (declarator == null)
                return false;
            if (!declarator.Names.Any())
                return false;
            if (declarator.Initializer != null)
                if (declarator.Initializer.Span.IntersectsWith(span))
                    return false;
            // This takes the declarator's first token, so the whitespace check applies to the
            // token just before the whole declarator.
            var lastToken = declarator.DescendantTokens().FirstOrDefault();
            if (lastToken.IsDefault())
                return false;
            return IsAvailableOnToken(lastToken.GetPreviousToken(), span);
        }
        /// <summary>
        /// Picks the first parameter whose span touches the caret, or null for a missing or empty
        /// list.
        /// </summary>
        ParameterSyntax GetParameter(ParameterListSyntax paramList, TextSpan span) {
            if (paramList == null)
                return null;
            if (!paramList.Parameters.Any())
                return null;
            return paramList.Parameters.FirstOrDefault(p => p.Span.IntersectsWith(span));
        }
        /// <summary>
        /// Missing nodes, which the parser inserts for absent syntax, never count as intersecting.
        /// </summary>
        bool IntersectWithSpan(SyntaxNode node, TextSpan span) {
            if (node == null)
                return false;
            if (node.IsMissing)
                return false;
            return node.Span.IntersectsWith(span);
        }
        /// <summary>
        /// Suggests only when the caret is outside the parameter's As clause and default value, and
        /// whitespace follows the parameter's last present token, as in "ByVal |".
        /// </summary>
        bool IsAvailableOnParamList(ParameterListSyntax paramList, TextSpan span) {
            var param = GetParameter(paramList, span);
            if (param == null)
                return false;
            if (IntersectWithSpan(param.AsClause, span))
                return false;
            if (IntersectWithSpan(param.Default, span))
                return false;
            var token = param.DescendantTokens().LastOrDefault(t => !t.IsMissing);
            if (token.IsDefault())
                return false;
            return IsAvailableOnToken(token, span);
        }
        bool IsAvaliableForIdentifier(SyntaxToken x) {
            if (x.IsMissing)
                return false;
            if (x.Kind() == SyntaxKind.None)
                return false;
            return true;
        }
        /// <summary>
        /// Lambda parameters yield a default token, so a lambda header's parameter list gets no
        /// suggestions.
        /// </summary>
        SyntaxToken GetModifiedIdentifierToken(ModifiedIdentifierSyntax ident) {
            var result = default(SyntaxToken);
            if (ident == null)
                return result;
            var param = ident.Parent as ParameterSyntax;
            if (param != null)
                if (param.Parent is ParameterListSyntax paramList && paramList.Parent is LambdaHeaderSyntax)
                    return result;
            return ident.Identifier;
        }
        /// <summary>
        /// Looks for an identifier being typed at the caret: a modified identifier (directly or
        /// among a declarator's names), a property statement's name, or a plain identifier name. A
        /// plain identifier is rejected inside a Using statement, inside its declarator's
        /// initializer, or when it binds to a type.
        /// </summary>
        SyntaxToken GetIdentifierToken(NamingSuggestionsContext context) {
            var result = default(SyntaxToken);
            var node = context.Node;
            if (node == null)
                return result;
            if (!node.Span.IntersectsWith(context.Span))
                return result;
            var ident = node as ModifiedIdentifierSyntax;
            if (ident == null) {
                if (node is VariableDeclaratorSyntax declarator) {
                    ident = declarator.Names.FirstOrDefault(n => n.Span.IntersectsWith(context.Span));
                }
            }
            if (ident != null)
                return GetModifiedIdentifierToken(ident);
            if (node is PropertyStatementSyntax propertyStatement)
                return propertyStatement.Identifier;
            if (node is IdentifierNameSyntax identName) {
                if (identName.GetParent<UsingStatementSyntax>() != null)
                    return result;
                var declarator = identName.GetParent<VariableDeclaratorSyntax>();
                if (declarator != null)
                    if (declarator.Initializer != null)
                        if (declarator.Initializer.Contains(identName))
                            return result;
                if (context.Semantic.GetSymbolInfo(identName).Symbol is ITypeSymbol)
                    return result;
                return identName.Identifier;
            }
            return result;
        }
        bool IsAvailableOnTypeChar(NamingSuggestionsContext context) {
            var x = GetIdentifierToken(context);
            if (x.IsDefault())
                return false;
            return IsAvaliableForIdentifier(x);
        }
        bool IsAvailableOnWhitespace(NamingSuggestionsContext context) {
            var node = context.Node;
            if (node == null)
                return false;
            var span = context.Span;
            var declarator = node as VariableDeclaratorSyntax;
            if (declarator != null)
                return IsAvailableOnDeclarator(declarator, span);
            var paramList = node as ParameterListSyntax;
            if (paramList != null)
                return IsAvailableOnParamList(paramList, span);
            // Covers a partly typed member, which GetTypeContext treats as a field. Skipped tokens
            // in the member's trailing trivia turn the suggestion off.
            var incompleteMember = node.GetParentOrSelf<IncompleteMemberSyntax>();
            if (incompleteMember != null)
                if (!incompleteMember.GetTrailingTrivia().Any(t => t.IsKind(SyntaxKind.SkippedTokensTrivia))) {
                    var x = incompleteMember.DescendantTokens().LastOrDefault(t => !t.IsMissing);
                    if (!x.IsDefault())
                        return IsAvailableOnToken(x, span);
                }
            return false;
        }        
        /// <summary>
        /// Resolves the written type through the semantic model and keeps its source text, for
        /// example "List(Of String)", as TypeName. Returns null for unusable symbols or empty text.
        /// </summary>
        NamingSuggestionsTypeContext CreateTypeContext(TypeSyntax type, SemanticModel semantic, DeclarationType declarationType) {
            if (semantic == null || type == null)
                return null;
            var typeSymbol = semantic.GetTypeInfo(type).Type;
            if (!NamingSuggestionsUtils.IsValidSymbol(typeSymbol))
                return null;
            string typeName = type.ToString();
            if (String.IsNullOrEmpty(typeName))
                return null;
            return new NamingSuggestionsTypeContext(typeSymbol, typeName, declarationType, Language);
        }
        bool IsIdentifierToken(SyntaxToken token) {
            return !token.IsMissing && token.IsKind(SyntaxKind.IdentifierToken);
        }
        /// <summary>
        /// Any trigger other than Whitespace or TypeChar accepts either mode, and the whitespace
        /// mode is checked first.
        /// </summary>
        public bool IsAvailable(NamingSuggestionsContext context, TriggerType triggerType) {
            if (triggerType == TriggerType.Whitespace)
                return IsAvailableOnWhitespace(context);
            if (triggerType == TriggerType.TypeChar)
                return IsAvailableOnTypeChar(context);
            return IsAvailableOnWhitespace(context) || IsAvailableOnTypeChar(context);
        }
        /// <summary>
        /// Checks cases in a fixed order: a catch variable, a property with an As clause, a
        /// variable declarator at or around the caret, a parameter with an As clause, then an
        /// incomplete member. Declarations without a written type get a null symbol with the "var"
        /// name.
        /// </summary>
        public NamingSuggestionsTypeContext GetTypeContext(NamingSuggestionsContext context) {
            var node = context.Node;
            if (node == null)
                return null;
            var identName = node as IdentifierNameSyntax;
            if (identName != null) {
                var catchStatement = identName.Parent as CatchStatementSyntax;
                if (catchStatement != null) {
                    // A catch clause without As, as in "Catch ex", still gives a Local context
                    // named "var".
                    var type = catchStatement.AsClause?.Type;
                    if (type == null)
                        return new NamingSuggestionsTypeContext(null, NamingSuggestionsUtils.STR_SpecialVarTypeName, DeclarationType.Local, Language);
                    return CreateTypeContext(type, context.Semantic, DeclarationType.Local);
                }
            }
            var propertyStatement = node as PropertyStatementSyntax;
            // A property without an As clause falls through to the later checks.
            if (propertyStatement != null)
                if (propertyStatement.AsClause != null)
                    return CreateTypeContext(propertyStatement.GetReturnType(), context.Semantic, DeclarationType.Property);
            var declarator = node.GetParentOrSelf<VariableDeclaratorSyntax>();
            if (declarator != null) {
                // Only a declarator whose parent is a field declaration is a Field. Any other
                // parent, such as a local Dim statement, gives Local.
                var declarationType = declarator.Parent.IsKind(SyntaxKind.FieldDeclaration) ? DeclarationType.Field : DeclarationType.Local;
                var type = declarator.GetAsClauseType();
                if (type == null)
                    return new NamingSuggestionsTypeContext(null, NamingSuggestionsUtils.STR_SpecialVarTypeName, declarationType, Language);
                return CreateTypeContext(type, context.Semantic, declarationType);
            }
            // A parameter without an As clause falls through, so unlike a variable it gets no
            // "var" context.
            var parameter = node.GetParentOrSelf<ParameterSyntax>();
            if (parameter != null) {
                var type = parameter.AsClause?.Type;
                if (type != null)
                    return CreateTypeContext(type, context.Semantic, DeclarationType.Parameter);
            }
            var incompleteField = node as IncompleteMemberSyntax;
            if (incompleteField != null)
                return new NamingSuggestionsTypeContext(null, NamingSuggestionsUtils.STR_SpecialVarTypeName, DeclarationType.Field, Language);
            return null;
        }
        /// <summary>
        /// Finds the token at the caret position in the syntax root. It returns that token only if
        /// it is a present identifier, and otherwise a default token.
        /// </summary>
        public SyntaxToken GetValidIdentifierToken(NamingSuggestionsContext context) {
            var result = default(SyntaxToken);
            if (context.Root == null)
                return result;
            var token = context.Root.FindToken(context.Span.Start);
            if (IsIdentifierToken(token))
                return token;
            return result;
        }
    }
}
