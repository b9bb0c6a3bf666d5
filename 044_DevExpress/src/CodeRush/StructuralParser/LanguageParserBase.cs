/*
 * Base class for per-language services. Each language supplies its parser, token rules, type-name
 * mapping, code generation and project support through the abstract members. The shared code here
 * turns comments into tokens and maps a token to a category name. It also replaces some default
 * values with a qualified member reference, such as an empty string with String.Empty.
 */
using System;
using System.CodeDom.Compiler;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
namespace DevExpress.CodeRush.StructuralParser
{
    public abstract class LanguageParserBase
    {
        protected abstract DevExpress.CodeRush.StructuralParser.ParserBase CreateParser();
        public abstract string GetSimpleTypeName(string fullName);
        public abstract string GetFullTypeName(string simpleName);
        public abstract bool IsStandardType(string typeName);
        public abstract bool CheckKeyword(string keyword);
        public abstract bool CheckNumber(string number);
        public abstract string GetContinueStatement();
        public abstract TokenCollection GetTokenCollection(string text);
        /// <summary>
        /// Reads the count once and dequeues that many tokens, so the queue is emptied into the
        /// collection; null tokens are dropped.
        /// </summary>
        private void AddTokens(TokenCollection collection, TokenQueueBase tokens)
        {
            if ((collection == null) || (tokens == null))
                return;
            int count = tokens.Count;
            for (int i = 0; i < count; i++)
            {
                Token token = tokens.Dequeue();
                if (token != null)
                    collection.Add(token);
            }
        }
        /// <summary>
        /// Returns one token type for XML documentation comments and another for all other
        /// comments; -1 for null.
        /// </summary>
        private int GetCommentType(Comment comment)
        {
            if (comment == null)
                return -1;
            if (comment is DevExpress.CodeRush.StructuralParser.XmlDocComment)
                return 153;
            else
                return 151;
        }
        /// <summary>
        /// Builds one token per comment from the comment's positions, lines, offsets and name, so
        /// comments sit in a token collection beside code tokens.
        /// </summary>
        protected void AddComments(TokenCollection collection, CommentCollection comments)
        {
            if ((collection == null) || (comments == null))
                return;
            int count = comments.Count;
            for (int i = 0; i < count; i++)
            {
                Comment comment = comments[i];
                if (comment != null)
                {
                    int type = GetCommentType(comment);
                    Token token = new Token(
                        comment.StartPos, comment.EndPos,
                        comment.StartLine, comment.StartOffset,
                        comment.EndLine, comment.EndOffset,
                        type, comment.Name);
                    collection.Add(token);
                }
            }
        }        
        /// <summary>
        /// Checks run in a fixed order and the first match wins. A keyword is reported as Keyword
        /// even though it would also pass the identifier test, and anything unmatched is Text.
        /// Keywords and identifiers are tested on the token text, the other kinds on the token
        /// type.
        /// </summary>
        public virtual string GetTokenCategory(Token token)
        {
            if (Tokens.IsKeyword(token.Value))
                return "Keyword";
            if (Tokens.IsDirective(token.Type))
                return "Preprocessor Keyword";
            if (Tokens.IsOperator(token.Type))
                return "Operator";
            if (Tokens.IsStringLiteral(token.Type))
                return "String";
            if (Tokens.IsNumber(token.Type))
                return "Number";
            if (Tokens.IsComment(token.Type))
                return "Comment";
            if (Tokens.IsXmlDocComment(token.Type))
            {
                // The category name depends on the host version: VS2005 or later gets one name,
                // earlier versions get the other.
                if (DevExpress.CodeRush.Common.VisualStudioManager.VersionAtLeast(ZenmeRix.Common.VisualStudioVersion.VS2005))
                    return "XML Doc Tag";
                else
                    return "XML Tag";
            }
            if (Tokens.IsIdentifier(token.Value))
                return "Identifier";
            return "Text";
        }
        public virtual ElementBuilder GetElementBuilder()
        {
            return ElementBuilderFactory.CreateElementBuilder();
        }
        public abstract Expression GetNullReferenceExpression();
        public abstract TypeReferenceExpression GetObjectTypeReferenceExpression();
        /// <summary>
        /// Builds qualifier.reference as an element reference with an empty source range; for
        /// example, String and Empty give String.Empty.
        /// </summary>
        protected virtual Expression GetQualifiedElementReferernce(string qualifier, string reference)
        {
            ElementReferenceExpression left = new ElementReferenceExpression(qualifier);
            QualifiedElementReference result = new QualifiedElementReference(left, reference, SourceRange.Empty);
            return result;
        }
        protected virtual Expression GetDefaultStringValue(PrimitiveExpression primitive)
        {
            // The cast requires a string value; GetDefaultValueExpression only calls this method
            // in that case. Example: "" becomes String.Empty, while "a" is returned unchanged.
            string value = (string)primitive.PrimitiveValue;
            if (value.Length == 0)
                return GetQualifiedElementReferernce("String", "Empty");
            return primitive;
        }
        protected virtual Expression GetDefaultCharValue(PrimitiveExpression primitive)
        {
            char value = (char)primitive.PrimitiveValue;
            if (value == char.MinValue)
                return GetQualifiedElementReferernce("Char", "MinValue");
            return primitive;
        }
        protected virtual Expression GetDefaultDateTimeValue(PrimitiveExpression primitive)
        {
            DateTime value = (DateTime)primitive.PrimitiveValue;
            if (value == DateTime.MinValue)
                return GetQualifiedElementReferernce("DateTime", "MinValue");
            return primitive;
        }
        /// <summary>
        /// Dispatches on the runtime type of the value. Values of other types, and a null value,
        /// come back as the same primitive.
        /// </summary>
        public virtual Expression GetDefaultValueExpression(PrimitiveExpression primitive)
        {
            if (primitive == null)
                return null;
            if (primitive.PrimitiveValue is string)
                return GetDefaultStringValue(primitive);
            else if (primitive.PrimitiveValue is char)
                return GetDefaultCharValue(primitive);
            else if (primitive.PrimitiveValue is System.DateTime)
                return GetDefaultDateTimeValue(primitive);
            return primitive;
        }
        public abstract DevExpress.CodeRush.StructuralParser.LanguageTokensBase Tokens { get; }
        /// <summary>
        /// Not cached: every read calls CreateParser.
        /// </summary>
        public DevExpress.CodeRush.StructuralParser.ParserBase Parser { get => CreateParser(); }
        public virtual bool SupportsMacroses { get => false; }
        public abstract CodeGen GetCodeGenerator();
        public abstract string GenerateImplementsCode(Interface element, Member member, bool isFirstImplements);
        public abstract void ImplementInterfaceForType(TypeDeclaration type, Interface newInterface);
        public abstract void InheritType(TypeDeclaration type, TypeDeclaration ancestor);
        public abstract string GenerateInheritsCode(TypeDeclaration type, TypeDeclaration ancestor);
        public abstract string MemberAccessOperator { get; }
        public abstract bool IsProjectSupported(EnvDTE.Project project);
        public abstract DevExpress.CodeRush.StructuralParser.ProjectLoaderBase CreateProjectLoader();
    }
}
