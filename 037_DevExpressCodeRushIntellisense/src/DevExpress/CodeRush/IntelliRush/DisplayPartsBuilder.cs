using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DevExpress.CodeAnalysis.XmlDocumentation;
using DevExpress.CodeRush.Intellisense;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.IntelliRush {
    /// <summary>
    /// The display parts of a method (its caller is 061's TextPartsService): its short signature,
    /// and for a call hint its header, signature, summary and exceptions, the last two read from the method's XML
    /// documentation (its source comment, else the XML file beside its assembly) through XmlDocVisitor.
    /// </summary>
    public class DisplayPartsBuilder {
        readonly IXmlDocumentationService xmlDocumentationService;
        readonly IWorkspaceState workspaceState;
        readonly XmlDocVisitor visitor = new XmlDocVisitor();

        public DisplayPartsBuilder(IXmlDocumentationService xmlDocumentationService, IWorkspaceState workspaceState) {
            this.xmlDocumentationService = xmlDocumentationService;
            this.workspaceState = workspaceState;
        }

        static SymbolDisplayFormat GetFormat(bool showFullyQualifiedPathToTypes) {
            return new SymbolDisplayFormat(
                typeQualificationStyle: showFullyQualifiedPathToTypes ? SymbolDisplayTypeQualificationStyle.NameAndContainingTypesAndNamespaces : SymbolDisplayTypeQualificationStyle.NameOnly,
                genericsOptions: SymbolDisplayGenericsOptions.IncludeTypeParameters,
                memberOptions: SymbolDisplayMemberOptions.IncludeParameters | SymbolDisplayMemberOptions.IncludeType | SymbolDisplayMemberOptions.IncludeRef,
                extensionMethodStyle: SymbolDisplayExtensionMethodStyle.Default,
                parameterOptions: SymbolDisplayParameterOptions.IncludeType | SymbolDisplayParameterOptions.IncludeName | SymbolDisplayParameterOptions.IncludeParamsRefOut
                    | SymbolDisplayParameterOptions.IncludeDefaultValue | SymbolDisplayParameterOptions.IncludeOptionalBrackets | SymbolDisplayParameterOptions.IncludeExtensionThis,
                miscellaneousOptions: SymbolDisplayMiscellaneousOptions.UseSpecialTypes | SymbolDisplayMiscellaneousOptions.EscapeKeywordIdentifiers);
        }
        /// <summary>An extension method is shown as called on its receiver: the reduced form, without its first parameter.</summary>
        static IMethodSymbol GetShownMethod(IMethodSymbol method, bool isExtensionMethod) {
            if (isExtensionMethod && method.IsExtensionMethod && method.ReducedFrom == null && method.Parameters.Length > 0)
                return method.ReduceExtensionMethod(method.Parameters[0].Type) ?? method;
            return method;
        }
        public IEnumerable<SymbolDisplayPart> BuildShortForm(IMethodSymbol method, bool isExtensionMethod, bool showFullyQualifiedPathToTypes) {
            if (method == null)
                return Enumerable.Empty<SymbolDisplayPart>();
            return GetShownMethod(method, isExtensionMethod).ToDisplayParts(GetFormat(showFullyQualifiedPathToTypes));
        }
        public void BuildCallHintDescriptorParts(IMethodSymbol method, bool showFullyQualifiedPathToTypes, bool isExtensionMethod,
            out IEnumerable<SymbolDisplayPart> adornmentPart, out IEnumerable<SymbolDisplayPart> signaturePart, out IEnumerable<SymbolDisplayPart> descriptionPart,
            out IEnumerable<SymbolDisplayPart> exceptionsHeader, out IEnumerable<IEnumerable<SymbolDisplayPart>> exceptions) {
            var adornment = new List<SymbolDisplayPart>();
            if (method != null && isExtensionMethod && method.IsExtensionMethod)
                adornment.Add(new SymbolDisplayPart(SymbolDisplayPartKind.Text, null, "(extension)"));
            adornmentPart = adornment;
            signaturePart = BuildShortForm(method, isExtensionMethod, showFullyQualifiedPathToTypes);
            descriptionPart = Enumerable.Empty<SymbolDisplayPart>();
            exceptionsHeader = Enumerable.Empty<SymbolDisplayPart>();
            exceptions = Enumerable.Empty<IEnumerable<SymbolDisplayPart>>();
            XElement doc = GetDocumentation(method);
            if (doc == null)
                return;
            descriptionPart = VisitElement(doc.Element("summary"), showFullyQualifiedPathToTypes);
            List<IEnumerable<SymbolDisplayPart>> exceptionParts = doc.Elements("exception").Select(e => VisitElement(e, showFullyQualifiedPathToTypes)).ToList();
            exceptions = exceptionParts;
            if (exceptionParts.Count > 0)
                exceptionsHeader = new[] { new SymbolDisplayPart(SymbolDisplayPartKind.Text, null, "Exceptions:") };
        }
        IEnumerable<SymbolDisplayPart> VisitElement(XElement element, bool showFullyQualifiedPathToTypes) {
            if (element == null)
                return Enumerable.Empty<SymbolDisplayPart>();
            visitor.Clear();
            visitor.ShowFullyQualifiedPathToTypes = showFullyQualifiedPathToTypes;
            visitor.Visit(element);
            return visitor.GetResult();
        }
        /// <summary>The method's own comment (the original definition's for a reduced or constructed method); null when it has none.</summary>
        XElement GetDocumentation(IMethodSymbol method) {
            if (method == null)
                return null;
            IMethodSymbol definition = (method.ReducedFrom ?? method).OriginalDefinition;
            string xml = definition.GetDocumentationCommentXml();
            if (string.IsNullOrWhiteSpace(xml) && xmlDocumentationService != null) {
                string assemblyPath = GetAssemblyFilePath(definition.ContainingAssembly);
                string id = definition.GetDocumentationCommentId();
                if (assemblyPath != null && id != null)
                    xml = xmlDocumentationService.GetXmlDocComment(id, assemblyPath);
            }
            if (string.IsNullOrWhiteSpace(xml))
                return null;
            try {
                // A source comment comes as <member name="...">...</member>, one read from the XML file as the member's content alone.
                XElement root = XElement.Parse("<doc>" + xml + "</doc>");
                return root.Element("member") ?? root;
            }
            catch (System.Xml.XmlException) {
                return null;
            }
        }
        string GetAssemblyFilePath(IAssemblySymbol assembly) {
            Compilation compilation = workspaceState?.SemanticModel?.Compilation;
            if (assembly == null || compilation == null)
                return null;
            return (compilation.GetMetadataReference(assembly) as PortableExecutableReference)?.FilePath;
        }
    }
    /// <summary>The editor's classification names of Roslyn's display part kinds (the names of the classifications Roslyn registers).</summary>
    public static class SymbolDisplayPartKindExtensions {
        public static string ToClassificationTypeName(this SymbolDisplayPartKind kind) {
            switch (kind) {
                case SymbolDisplayPartKind.Keyword: return "keyword";
                case SymbolDisplayPartKind.ClassName: return "class name";
                case SymbolDisplayPartKind.RecordClassName: return "record class name";
                case SymbolDisplayPartKind.StructName: return "struct name";
                case SymbolDisplayPartKind.RecordStructName: return "record struct name";
                case SymbolDisplayPartKind.InterfaceName: return "interface name";
                case SymbolDisplayPartKind.EnumName: return "enum name";
                case SymbolDisplayPartKind.DelegateName: return "delegate name";
                case SymbolDisplayPartKind.TypeParameterName: return "type parameter name";
                case SymbolDisplayPartKind.ModuleName: return "module name";
                case SymbolDisplayPartKind.NamespaceName: return "namespace name";
                case SymbolDisplayPartKind.MethodName: return "method name";
                case SymbolDisplayPartKind.ExtensionMethodName: return "extension method name";
                case SymbolDisplayPartKind.PropertyName: return "property name";
                case SymbolDisplayPartKind.FieldName: return "field name";
                case SymbolDisplayPartKind.EventName: return "event name";
                case SymbolDisplayPartKind.ParameterName: return "parameter name";
                case SymbolDisplayPartKind.LocalName: return "local name";
                case SymbolDisplayPartKind.EnumMemberName: return "enum member name";
                case SymbolDisplayPartKind.ConstantName: return "constant name";
                case SymbolDisplayPartKind.LabelName: return "label name";
                case SymbolDisplayPartKind.Operator: return "operator";
                case SymbolDisplayPartKind.Punctuation: return "punctuation";
                case SymbolDisplayPartKind.StringLiteral: return "string";
                case SymbolDisplayPartKind.NumericLiteral: return "number";
                case SymbolDisplayPartKind.Space:
                case SymbolDisplayPartKind.LineBreak: return "whitespace";
                default: return "text";
            }
        }
    }
}
