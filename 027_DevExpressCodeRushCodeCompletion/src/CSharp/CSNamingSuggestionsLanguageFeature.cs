using System;
using System.Linq;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.CSharp.LanguageSyntax;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.CodeCompletion.NamingSuggestions.CSharp {
    /// <summary>
    /// C# rules for where suggestions appear (after the type of a local, field, parameter or property, or
    /// while its name is typed) and which type and declaration kind drive them, for the syntax of the
    /// project's language version.
    /// </summary>
    public class CSNamingSuggestionsLanguageFeature : INamingSuggestionsLanguageFeature, ILanguageFeature {
        readonly ICSharpSyntaxService syntaxService;

        public CSNamingSuggestionsLanguageFeature(ICSharpSyntaxService syntaxService) {
            this.syntaxService = syntaxService;
        }

        public string Language { get { return LanguageNames.CSharp; } }

        /// <summary>The declaration's type and the identifier it names, for the declarations that get suggestions.</summary>
        static bool TryGetDeclaration(NamingSuggestionsContext context, out TypeSyntax type, out SyntaxToken identifier, out DeclarationType declarationType) {
            type = null;
            identifier = default(SyntaxToken);
            declarationType = DeclarationType.Local;
            // A type with no name after it yet ("MemoryStream |") parses as an unfinished statement or member.
            SyntaxToken left = context.Root.FindToken(context.Span.Start);
            if (left.SpanStart >= context.Span.Start)
                left = left.GetPreviousToken();
            if (left.Parent?.AncestorsAndSelf().OfType<TypeSyntax>().LastOrDefault() is TypeSyntax typed && typed.GetLastToken() == left) {
                if (typed.Parent is ExpressionStatementSyntax statement && statement.SemicolonToken.IsMissing) {
                    type = typed;
                    return true;
                }
                if (typed.Parent is IncompleteMemberSyntax) {
                    type = typed;
                    declarationType = DeclarationType.Field;
                    return true;
                }
            }
            SyntaxNode node = context.Node;
            foreach (SyntaxNode current in node.AncestorsAndSelf()) {
                if (current is VariableDeclaratorSyntax declarator && declarator.Parent is VariableDeclarationSyntax declaration) {
                    type = declaration.Type;
                    identifier = declarator.Identifier;
                    bool isConst = declaration.Parent is LocalDeclarationStatementSyntax local ? local.IsConst : (declaration.Parent as FieldDeclarationSyntax)?.Modifiers.Any(SyntaxKind.ConstKeyword) == true;
                    if (declaration.Parent is FieldDeclarationSyntax)
                        declarationType = isConst ? DeclarationType.Constant : DeclarationType.Field;
                    else
                        declarationType = isConst ? DeclarationType.LocalConstant : DeclarationType.Local;
                    return true;
                }
                if (current is ParameterSyntax parameter && parameter.Type != null) {
                    type = parameter.Type;
                    identifier = parameter.Identifier;
                    declarationType = DeclarationType.Parameter;
                    return true;
                }
                if (current is PropertyDeclarationSyntax property) {
                    type = property.Type;
                    identifier = property.Identifier;
                    declarationType = DeclarationType.Property;
                    return true;
                }
                if (current is StatementSyntax || current is MemberDeclarationSyntax)
                    return false;
            }
            return false;
        }

        /// <summary>The caret is between the declaration's type and its name (or where its name goes), not in the type.</summary>
        static bool IsAfterType(TypeSyntax type, SyntaxToken identifier, TextSpan span) {
            if (type == null || span.Start <= type.Span.End)
                return false;
            return identifier.IsDefault() || identifier.IsMissing || span.Start <= identifier.Span.End;
        }

        public bool IsAvailable(NamingSuggestionsContext context, TriggerType triggerType) {
            if (!TryGetDeclaration(context, out TypeSyntax type, out SyntaxToken identifier, out _))
                return false;
            if (!IsAfterType(type, identifier, context.Span))
                return false;
            if (triggerType == TriggerType.TypeChar)
                return !identifier.IsMissing && identifier.Span.IntersectsWith(context.Span) || identifier.Span.End == context.Span.Start;
            return true;
        }

        /// <summary>
        /// The declared type, resolved by the semantic model (var gives the initializer's type); null for
        /// unresolved, error or void types.
        /// </summary>
        public NamingSuggestionsTypeContext GetTypeContext(NamingSuggestionsContext context) {
            if (!TryGetDeclaration(context, out TypeSyntax type, out _, out DeclarationType declarationType))
                return null;
            ITypeSymbol typeSymbol = context.Semantic?.GetTypeInfo(type).Type;
            // A type not yet followed by a name is bound as an expression: its symbol is the type.
            if (!NamingSuggestionsUtils.IsValidSymbol(typeSymbol))
                typeSymbol = context.Semantic?.GetSymbolExt(type) as ITypeSymbol;
            if (!NamingSuggestionsUtils.IsValidSymbol(typeSymbol))
                return null;
            string typeName = type.ToString();
            if (String.IsNullOrEmpty(typeName))
                return null;
            return new NamingSuggestionsTypeContext(typeSymbol, typeName, declarationType, Language);
        }

        public SyntaxToken GetValidIdentifierToken(NamingSuggestionsContext context) {
            if (context.Root == null)
                return default(SyntaxToken);
            SyntaxToken token = context.Root.FindToken(context.Span.Start);
            if (!token.IsMissing && token.IsKind(SyntaxKind.IdentifierToken))
                return token;
            return default(SyntaxToken);
        }
    }
}
