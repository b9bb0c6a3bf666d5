/*
 * Wraps an XML literal node taken from an element, text or attribute as an expression, so the
 * extracted piece can be resolved and re-emitted outside the literal. The constructor records
 * which kind was given, takes the original's parent and the given range, and holds a clone of the
 * node as its child. Text and attribute pieces resolve to String, and QuoteValue rewrites their
 * code as a string literal built with vbCrLf, vbCr, vbLf and vbTab concatenations.
 */
#region ' Imports & References '
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
#endregion

namespace DevExpress.Refactor.Core{
    public class XmlLiteralExtraction : XmlExpression{
        private LanguageElement extractNode;
        private XmlLiteralExtractionType extractType;
        /// <summary>
        /// A null node leaves every field unset; a node of another type keeps extractType at the
        /// enum's default value.
        /// </summary>
        public XmlLiteralExtraction(LanguageElement node, SourceRange range){
            if (node == null){
                return;
            }
            this.extractNode = node;
            if(node is HtmlElement){
                this.extractType = XmlLiteralExtractionType.XmlNode;
            }else if(node is HtmlText){
                this.extractType = XmlLiteralExtractionType.XmlText;
            }else if(node is HtmlAttribute){
                this.extractType = XmlLiteralExtractionType.XmlAttribute;
            }
            // Taking the original node's parent gives resolution the source context, while the
            // child added below is a copy.
            this.SetParent(node.Parent);
            base.SetRange(range);
            LanguageElement child = node.Clone() as LanguageElement;
            AddNode(child);
        }
        /// <summary>
        /// Quotes are doubled first so the quote marks inserted by later replacements are not
        /// doubled. \r\n is handled before \r and \n so a CRLF becomes one vbCrLf, not vbCr plus
        /// vbLf. For example, a"b followed by CRLF and c becomes a""b" + vbCrLf + "c.
        /// </summary>
        private string PrepareString(string code) {
            if(String.IsNullOrEmpty(code)) {
                return code;
            }
            code = code.Replace("\"", "\"\"");
            code = code.Replace("\r\n", "\" + vbCrLf + \"");
            code = code.Replace("\r", "\" + vbCr + \"");
            code = code.Replace("\n", "\" + vbLf + \"");
            code = code.Replace("\t", "\" + vbTab + \"");
            return code;
        }
        private string GetStringLiteralCode(string code) {
            ILanguageService svc = ParserServices.LanguageService;
            string str = PrepareString(code);
            PrimitiveExpression primitiveExpression = new PrimitiveExpression(str);
            primitiveExpression.PrimitiveType = PrimitiveType.String;
            primitiveExpression.PrimitiveValue = str;
            return svc.GenerateElement(primitiveExpression);
        }
        /// <summary>
        /// Drops the first and last character whatever they are; null or empty gives "", and a
        /// single character is returned unchanged.
        /// </summary>
        private string RemoveQuotes(string code) {
            if(String.IsNullOrEmpty(code)) {
                return "";
            }
            if(code.Length<2) {
                return code;
            }
            return code.Substring(1, code.Length - 2);
        }
        private bool StartsWithQuote(string code) {
            if(String.IsNullOrEmpty(code)) {
                return false;
            }
            return code.StartsWith("'") || code.StartsWith("\"");
        }
        /// <summary>
        /// Text is quoted directly. An attribute has its surrounding quotes removed first when it
        /// has a quote type and its code starts with ' or ", so "x" becomes x before quoting. Any
        /// other node type is returned unchanged.
        /// </summary>
        private string GetPartialXmlLiteralCode(string code) {
            if(ExtractType==XmlLiteralExtractionType.XmlText) {
                return GetStringLiteralCode(code);
            }
            HtmlAttribute attr = ExtractNode as HtmlAttribute;
            if(attr==null) {
                return code;
            }
            string value = code;
            if(attr.AttributeQuoteType!=QuoteType.None && StartsWithQuote(code)) {
                value= RemoveQuotes(code);
            }
            return GetStringLiteralCode(value);
        }
        /// <summary>
        /// For any kind other than None the expression resolves as a String primitive.
        /// </summary>
        public override IElement Resolve(ISourceTreeResolver resolver){
            if (ExtractType == XmlLiteralExtractionType.None){
                return base.Resolve(resolver);
            }
            return resolver.Resolve(this, PrimitiveType.String);
        }
        /// <summary>
        /// Element extractions and None come back unchanged; only attribute and text code is
        /// rewritten.
        /// </summary>
        public string QuoteValue(string code){
            if (ExtractType == XmlLiteralExtractionType.None){
                return code;
            }
            if (IsPartialXmlLiteral(ExtractType)){
                return GetPartialXmlLiteralCode(code);
            }
            return code;
        }
        public static bool IsPartialXmlLiteral(LanguageElement node){
            return node is HtmlAttribute || node is HtmlText;
        }
        public static bool IsPartialXmlLiteral(XmlLiteralExtractionType type){
            return type == XmlLiteralExtractionType.XmlAttribute || type == XmlLiteralExtractionType.XmlText;
        }
        public XmlLiteralExtractionType ExtractType {
            get {
                return this.extractType;
            }
            set {
                this.extractType = value;
            }
        }
        public LanguageElement ExtractNode {
            get {
                return this.extractNode;
            }
            set {
                this.extractNode = value;
            }
        }
    }
}
