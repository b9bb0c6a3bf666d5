/*
 * Builds the Roslyn SyntaxAnnotation objects that tag generated syntax with metadata: declaration
 * names, navigation targets, parameter and local details, and metadata handles. Each annotation
 * pairs one of the kind constants below with a data string, or with no data for the marker kinds.
 * The extension overloads turn a metadata definition or member reference into a name through
 * MetadataPathBuilder, using the given assembly. They then pass that name to the string-based
 * factory for the same kind, so every overload of a kind produces the same data layout.
 */
namespace DevExpress.CodeRush.Decompiler.Syntax {
    using System.Reflection.Metadata;
    using System.Reflection.Metadata.Ecma335;
    using System.Text;
    using DevExpress.CodeRush.Metadata;
    using DevExpress.CodeRush.Metadata.DisplayText;
    using Microsoft.CodeAnalysis;

    public static class Annotations {
        /// <summary>
        /// Readers find an annotation by matching these kind strings, so changing one breaks every
        /// lookup by that kind.
        /// </summary>
        public const string NavLinkAnnotationKind = "NavLink";
        public const string GenericParamLinkMetadata = "Generic Parameter";
        public const string GenericParamAnnotation = "GenericParam";
        public const string DeclarationAnnotationKind = "DeclarationName";
        public const string ParameterNameAnnotationKind = "ParameterName";
        public const string ParameterArrayAnnotationKind = "ParameterArray";
        public const string LocalVariableAddressAnnotationKind = "LocalVariableAddress";
        public const string MethodReferenceAnnotationKind = "MethodReference";
        public const string DefinitionHandleAnnotationKind = "DefinitionHandle";

        /// <summary>
        /// The data is the name exactly as given. The typed overloads below produce it with
        /// MetadataPathBuilder.DeclarationName, so each declaration of one definition gets the same
        /// string.
        /// </summary>
        public static SyntaxAnnotation DeclarationAnnotation(string definitionName) {
            return new SyntaxAnnotation(DeclarationAnnotationKind, definitionName);
        }

        public static SyntaxAnnotation DeclarationAnnotation(this IAssemblyItem assembly, MethodDefinition definition) {
            return DeclarationAnnotation(MetadataPathBuilder.DeclarationName(definition, assembly));
        }

        public static SyntaxAnnotation DeclarationAnnotation(this IAssemblyItem assembly, PropertyDefinition definition) {
            return DeclarationAnnotation(MetadataPathBuilder.DeclarationName(definition, assembly));
        }

        public static SyntaxAnnotation DeclarationAnnotation(this IAssemblyItem assembly, FieldDefinition definition) {
            return DeclarationAnnotation(MetadataPathBuilder.DeclarationName(definition, assembly));
        }

        public static SyntaxAnnotation DeclarationAnnotation(this IAssemblyItem assembly, TypeDefinition definition) {
            return DeclarationAnnotation(MetadataPathBuilder.DeclarationName(definition, assembly));
        }

        /// <summary>
        /// The data has two lines: the assembly full name, the line break that AppendLine adds, and
        /// then the definition name.
        /// </summary>
        public static SyntaxAnnotation NavLinkAnnotation(string assemblyFullName, string definitionName) {
            var sb = new StringBuilder();
            sb.AppendLine(assemblyFullName);
            sb.Append(definitionName);
            return new SyntaxAnnotation(NavLinkAnnotationKind, sb.ToString());
        }

        /// <summary>
        /// Every nav-name overload passes the same flags, WithImplementedType and DisplayNamespace,
        /// so names built from definitions and from references use the same display options.
        /// </summary>
        public static SyntaxAnnotation NavLinkAnnotation(this IAssemblyItem assembly, MethodDefinition definition) {
            return NavLinkAnnotation(
                assembly.FullName,
                MetadataPathBuilder.NavName(
                    definition,
                    assembly,DisplayTextOptions.WithImplementedType | DisplayTextOptions.DisplayNamespace));
        }

        public static SyntaxAnnotation NavLinkAnnotation(this IAssemblyItem assembly, TypeDefinition definition) {
            return NavLinkAnnotation(
                assembly.FullName,
                MetadataPathBuilder.NavName(
                    definition, 
                    assembly, 
                    DisplayTextOptions.WithImplementedType | DisplayTextOptions.DisplayNamespace));
        }

        public static SyntaxAnnotation NavLinkAnnotation(this IAssemblyItem assembly, PropertyDefinition definition) {
            return NavLinkAnnotation(
                assembly.FullName,
                MetadataPathBuilder.NavName(
                    definition,
                    assembly,DisplayTextOptions.WithImplementedType | DisplayTextOptions.DisplayNamespace));
        }

        public static SyntaxAnnotation NavLinkAnnotation(this IAssemblyItem assembly, FieldDefinition definition) {
            return NavLinkAnnotation(
                assembly.FullName,
                MetadataPathBuilder.NavName(
                    definition,
                    assembly,DisplayTextOptions.WithImplementedType | DisplayTextOptions.DisplayNamespace));
        }

        /// <summary>
        /// The first line is the full name of the given assembly, which is the one the reference is
        /// read from, not the assembly that defines the member.
        /// </summary>
        public static SyntaxAnnotation NavLinkAnnotation(this IAssemblyItem assembly, MemberReference reference)
        {
            return NavLinkAnnotation(
                assembly.FullName,
                MetadataPathBuilder.NavName(
                    reference,
                    assembly,
                    DisplayTextOptions.WithImplementedType | DisplayTextOptions.DisplayNamespace));
        }

        public static SyntaxAnnotation LocalVariableAddressAnnotation(int address) {
            return new SyntaxAnnotation(LocalVariableAddressAnnotationKind, address.ToString());
        }

        public static SyntaxAnnotation ParameterNameAnnotation(string parameterName) {
            return new SyntaxAnnotation(ParameterNameAnnotationKind, parameterName);
        }

        /// <summary>
        /// This annotation and the MethodReference one below carry only their kind and no data, so
        /// they act as presence markers.
        /// </summary>
        public static SyntaxAnnotation ParameterArrayAnnotation() {
            return new SyntaxAnnotation(ParameterArrayAnnotationKind);
        }

        public static SyntaxAnnotation MethodReferenceAnnotation() {
            return new SyntaxAnnotation(MethodReferenceAnnotationKind);
        }

        /// <summary>
        /// MetadataTokens.GetToken returns the whole token, with the table number in the top byte
        /// and the row number in the low 24 bits. For method definition row 5 the token is
        /// 0x06000005, so the data is "100663301".
        /// </summary>
        public static SyntaxAnnotation DefinitionHandleAnnotation(Handle handle) {
            var rowId = MetadataTokens.GetToken(handle);
            return new SyntaxAnnotation(DefinitionHandleAnnotationKind, rowId.ToString());
        }
    }
}
