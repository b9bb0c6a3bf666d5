/*
 * Extension helpers that attach metadata links to Roslyn syntax as annotations and read them back,
 * plus helpers that search a node's ancestors. Three annotation kinds are used: "NavLink", whose
 * data holds a target assembly full name and a navigation name; "DefinitionHandle", whose data
 * holds a metadata token; and "GenericParam", whose data holds an index. The WithNavAnnotation
 * overloads derive the assembly name and navigation name from metadata objects. They then either
 * add the annotation to the node itself or pass it to WithAnnotations, where an AnnotationBinder
 * visits the node and applies it to parts matching a target name or syntax kind. Roslyn nodes are
 * immutable, so every With* helper returns a new node that callers must keep.
 */
using Microsoft.CodeAnalysis;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Metadata;
using DevExpress.CodeRush.Metadata.Signatures;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Decompiler.Optimize;
using System.Reflection.Metadata.Ecma335;
using DevExpress.CodeRush.Metadata.Attributes;
using DevExpress.CodeRush.Platform.Extensions;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.CSharp;

namespace DevExpress.CodeRush.Decompiler.Syntax {
    public static class SyntaxExt {

        /// <summary>
        /// Casts each node to T, so a node of another type throws InvalidCastException; the
        /// collected list is appended to an empty SyntaxList.
        /// </summary>
        public static SyntaxList<T> ToSyntaxList<T>(this IEnumerable<SyntaxNode> nodes) where T : SyntaxNode {
            var list = new List<T>();
            foreach (var node in nodes)
                list.Add((T)node);
            return new SyntaxList<T>().AddRange(list);
        }

        /// <summary>
        /// Same casting rule as ToSyntaxList, producing an array in the input order.
        /// </summary>
        public static T[] ToArray<T>(this IEnumerable<SyntaxNode> nodes) where T : SyntaxNode {
            var list = new List<T>();
            foreach (var node in nodes)
                list.Add((T)node);
            return list.ToArray();
        }

        /// <summary>
        /// Takes the first "DefinitionHandle" annotation, converts its data string to an int
        /// metadata token and rebuilds a Handle from it; data that is not a decimal number makes
        /// Convert.ToInt32 throw FormatException.
        /// </summary>
        public static Handle? GetDefinitionHandle(this SyntaxNode node) {
            var annots = node.GetAnnotations("DefinitionHandle");
            if (annots == null)
                return null;
            // GetAnnotations normally yields an empty sequence rather than null, so this null
            // check is the one that reports an unannotated node.
            var annot = annots.FirstOrDefault();
            if (annot == null)
                return null;
            return MetadataTokens.Handle(Convert.ToInt32(annot.Data));
        }

        /// <summary>
        /// Returns null when the node carries no "NavLink" annotation; only the first one is used
        /// if several exist.
        /// </summary>
        public static SyntaxAnnotation GetNavAnnotation(this SyntaxNode node) {
            return node.GetAnnotations("NavLink").FirstOrDefault();
        }

        public static SyntaxAnnotation GetNavAnnotation(this SyntaxToken token) {
            return token.GetAnnotations("NavLink").FirstOrDefault();
        }

        /// <summary>
        /// A default SyntaxNodeOrToken is neither node nor token and yields null.
        /// </summary>
        public static SyntaxAnnotation GetNavAnnotation(this SyntaxNodeOrToken nodeOrtoken) {
            if (nodeOrtoken.IsNode)
                return nodeOrtoken.AsNode().GetAnnotations("NavLink").FirstOrDefault();
            if (nodeOrtoken.IsToken)
                return nodeOrtoken.AsToken().GetAnnotations("NavLink").FirstOrDefault();
            return null;
        }

        /// <summary>
        /// Returns the second CRLF-separated line of the data; for data "A\r\nB" the result is "B",
        /// and data with no CRLF throws IndexOutOfRangeException.
        /// </summary>
        public static string GetMetadataFullName(this SyntaxAnnotation annotation) {
            return annotation.Data.Split(new string[] { "\r\n" }, StringSplitOptions.None)[1];
        }

        /// <summary>
        /// Splits on each CR or LF separately, so "A\r\nB" gives ["A", "", "B"]; only element 0,
        /// "A", is used, so the separator style does not matter here.
        /// </summary>
        public static string GetTargetAssemblyFullName(this SyntaxAnnotation annotation) {
            return annotation.Data.Split(new char[] { '\r', '\n' })[0];
        }

        public static bool HasNavAnnotation(this SyntaxNode node) {
            return node.HasAnnotations("NavLink");
        }

        public static bool HasNavAnnotation(this SyntaxToken token) {
            return token.HasAnnotations("NavLink");
        }

        /// <summary>
        /// Dispatches by language, since C# and Visual Basic nodes keep their link info through
        /// separate helpers; other node types report false with a default info.
        /// </summary>
        public static bool HasNavAnnotation(this SyntaxNode node, out NavLinkInfo navLinkInfo) {
            if (node is CSharpSyntaxNode)
                return DevExpress.CodeRush.Decompiler.Syntax.CSharp.Extensions.HasNavAnnotation(node, out navLinkInfo);
            if (node is VisualBasicSyntaxNode)
                return DevExpress.CodeRush.Decompiler.Syntax.VisualBasic.Extensions.HasNavAnnotation(node, out navLinkInfo);
            navLinkInfo = default(NavLinkInfo);
            return false;
        }

        /// <summary>
        /// WithAdditionalAnnotations keeps existing annotations and adds the new one, returning a
        /// new token.
        /// </summary>
        public static SyntaxToken WithNavAnnotation(this SyntaxToken token, string assemblyFullName, string definitionName) {
            return token.WithAdditionalAnnotations(Annotations.NavLinkAnnotation(assemblyFullName, definitionName));
        }

        public static SyntaxNode WithNavAnnotation(this SyntaxNode node, string assemblyFullName, string definitionName) {
            return node.WithAdditionalAnnotations(Annotations.NavLinkAnnotation(assemblyFullName, definitionName));
        }

        public static SyntaxNode WithNavAnnotation(this SyntaxNode node, FieldDefinitionInfo fieldInfo) {
            return node.WithNavAnnotation(fieldInfo.Assembly.FullName, fieldInfo.GetNavName());
        }

        public static SyntaxNode WithNavAnnotation(this SyntaxNode node, IAssemblyItem assembly, TypeDefinition definition) {
            return node.WithNavAnnotation(assembly.FullName, MetadataPathBuilder.NavName(definition, assembly, Metadata.DisplayText.DisplayTextOptions.QualifyGenericArguments
                    | Metadata.DisplayText.DisplayTextOptions.UseTypeKeywords));
        }

        public static SyntaxNode WithNavAnnotation(this SyntaxNode node, IAssemblyItem assembly, PropertyDefinition definition) {
            return node.WithNavAnnotation(assembly.FullName, MetadataPathBuilder.NavName(definition, assembly, Metadata.DisplayText.DisplayTextOptions.QualifyGenericArguments
                    | Metadata.DisplayText.DisplayTextOptions.UseTypeKeywords));
        }

        /// <summary>
        /// The navigation name is computed before the loop, so it names the original, possibly
        /// nested, type; only the assembly comes from the outermost scope.
        /// </summary>
        public static SyntaxNode WithNavAnnotation(this SyntaxNode node, IAssemblyItem assembly, TypeReference reference) {
            var navName = MetadataPathBuilder.NavName(reference, assembly, Metadata.DisplayText.DisplayTextOptions.QualifyGenericArguments
                    | Metadata.DisplayText.DisplayTextOptions.UseTypeKeywords);
            // A nested type reference is scoped by its enclosing TypeReference, so this climbs to
            // the outermost one; for example, Outer.Inner moves to Outer, whose scope is an
            // assembly reference.
            while (reference.ResolutionScope.Kind == HandleKind.TypeReference)
                reference = assembly.Reader.GetTypeReference((TypeReferenceHandle)reference.ResolutionScope);
            // The explicit cast throws InvalidCastException if the outermost scope is not an
            // assembly reference, for example a module reference.
            return node.WithNavAnnotation(assembly.NameBuilder.Build((AssemblyReferenceHandle)reference.ResolutionScope, Metadata.DisplayText.DisplayTextOptions.IncludeAssemblyName), navName);
        }

        /// <summary>
        /// Primitive types link into the core library assembly, taken from GetMscorlibFullName,
        /// under the signature's full name.
        /// </summary>
        public static SyntaxNode WithNavAnnotation(this SyntaxNode node, IAssemblyItem assembly, DevExpress.CodeRush.Metadata.Signatures.IPrimitiveTypeSignature signature) {
            return node.WithNavAnnotation(assembly.GetMscorlibFullName(), signature.FullName);
        }

        /// <summary>
        /// Any exception raised while reading or adding the method's annotation leaves the node
        /// unchanged instead of propagating.
        /// </summary>
        internal static SyntaxNode WithNavAnnotation(this SyntaxNode node, BaseMethodInfo methodInfo) {
            try {
                return node.WithAdditionalAnnotations(methodInfo.NavAnnotation);
            }
            catch {
                return node;
            }
        }

        /// <summary>
        /// Same fallback as above, but the annotation goes through AnnotationBinder to parts
        /// matching targetName.
        /// </summary>
        internal static SyntaxNode WithNavAnnotation(this SyntaxNode node, string targetName, BaseMethodInfo methodInfo) {
            try {
                return node.WithAnnotations(targetName, methodInfo.NavAnnotation);
            }
            catch {
                return node;
            }
        }

        /// <summary>
        /// Always succeeds. The constructor path is appended only when no target name is given. A
        /// whole-attribute link therefore gets FullName plus ConstructorPath, and a named-argument
        /// link such as target "X" gets FullName alone.
        /// </summary>
        static bool TryImplicitAttributeAnnotation(string targetName, IAssemblyItem assembly, IImplicitAttributeInfo attributeInfo, out string assemblyFullName, out string metadataPath) {
            assemblyFullName = assembly.GetMscorlibFullName();
            var ctorPart = string.IsNullOrEmpty(targetName) ? attributeInfo.ConstructorPath : string.Empty;
            metadataPath = string.Format("{0}{1}", attributeInfo.FullName, ctorPart);
            return true;
        }

        /// <summary>
        /// Implicit attributes are linked first, with no dependency lookup. For other attributes,
        /// FirstDependency supplies both the handle and the assembly name. A nil handle leaves the
        /// node unchanged.
        /// </summary>
        public static SyntaxNode WithNavAnnotation(this SyntaxNode node, IAssemblyItem assembly, IAttributeInfo info) {
            string assemblyFullName;
            var implicitInfo = info as IImplicitAttributeInfo;
            if (implicitInfo != null) {
                string metadataPath;
                if (TryImplicitAttributeAnnotation(null, assembly, implicitInfo, out assemblyFullName, out metadataPath))
                    return node.WithNavAnnotation(assemblyFullName, metadataPath);
            }
            var handle = assembly.FirstDependency(info, out assemblyFullName);
            if (handle.IsNil)
                return node;
            switch (handle.Kind) {
                case HandleKind.MethodDefinition: {
                        var definition = assembly.Reader.GetMethodDefinition((MethodDefinitionHandle)handle);
                        return node.WithNavAnnotation(assemblyFullName, MetadataPathBuilder.NavName(definition, assembly, Metadata.DisplayText.DisplayTextOptions.QualifyGenericArguments
                    | Metadata.DisplayText.DisplayTextOptions.UseTypeKeywords));
                    }
                case HandleKind.MemberReference: {
                        var reference = assembly.Reader.GetMemberReference((MemberReferenceHandle)handle);
                        return node.WithNavAnnotation(assemblyFullName, MetadataPathBuilder.NavName(reference, assembly, Metadata.DisplayText.DisplayTextOptions.QualifyGenericArguments
                    | Metadata.DisplayText.DisplayTextOptions.UseTypeKeywords));
                    }
            }
            // Any handle kind other than a method definition or member reference ends here with an
            // exception.
            throw new Exception();
        }

        /// <summary>
        /// AnnotationBinder decides which parts of the node receive the annotations by matching
        /// TargetName while visiting the tree.
        /// </summary>
        public static SyntaxNode WithAnnotations(this SyntaxNode node, string targetName, params SyntaxAnnotation[] annotations) {
            return new AnnotationBinder(annotations) { TargetName = targetName }.Visit(node);
        }

        /// <summary>
        /// Only the assembly name comes from the implicit-attribute path; otherwise it comes from
        /// FirstDependency, whose returned handle is not used here.
        /// </summary>
        public static SyntaxNode WithNavAnnotation(this SyntaxNode node, string targetName, IAssemblyItem assembly, IAttributeInfo info) {
            string assemblyFullName;
            string metadataPath;
            var implicitInfo = info as IImplicitAttributeInfo;
            if (implicitInfo == null || !TryImplicitAttributeAnnotation(targetName, assembly, implicitInfo, out assemblyFullName, out metadataPath))
                assembly.FirstDependency(info, out assemblyFullName);
            // The link text has the form "{attribute full name}.{targetName} : {argument type}",
            // so it identifies the named argument together with its type.
            var argument = info.GetArgument(targetName);
            return node.WithAnnotations(targetName,
                Annotations.NavLinkAnnotation(assemblyFullName, String.Format("{0}.{1} : {2}", info.FullName, targetName, MetadataPathBuilder.NavName(argument.Type, assembly, Metadata.DisplayText.DisplayTextOptions.UseTypeKeywords))));
        }

        public static SyntaxNode WithNavAnnotation(this SyntaxNode node, string targetName, IAssemblyItem assembly, TypeDefinition definition) {
            return node.WithAnnotations(targetName, Annotations.NavLinkAnnotation(assembly, definition));
        }

        public static SyntaxNode WithNavAnnotation(this SyntaxNode node, string targetName, IAssemblyItem assembly, MethodDefinition definition) {
            return node.WithAnnotations(targetName, Annotations.NavLinkAnnotation(assembly, definition));
        }

        /// <summary>
        /// Uses the type's own name as the target, so the binder links the parts of the node named
        /// after the type.
        /// </summary>
        public static SyntaxNode WithNavAnnotation(this SyntaxNode node, TypeDefinitionInfo typeInfo) {
            return node.WithNavAnnotation(typeInfo.Name, typeInfo.Assembly, typeInfo.Definition);
        }

        public static SyntaxNode WithNavAnnotation(this SyntaxNode node, MethodDefinitionInfo definition) {
            return node.WithAnnotations(definition.Name, Annotations.NavLinkAnnotation(definition.Assembly, definition.Definition));
        }

        /// <summary>
        /// Climbs to the outermost resolution scope as in the untargeted overload, but passes that
        /// scope to NameBuilder.Build without casting it to an assembly reference.
        /// </summary>
        public static SyntaxNode WithNavAnnotation(this SyntaxNode node, string targetName, IAssemblyItem assembly, TypeReference reference) {
            var navName = MetadataPathBuilder.NavName(reference, assembly, Metadata.DisplayText.DisplayTextOptions.QualifyGenericArguments | Metadata.DisplayText.DisplayTextOptions.UseTypeKeywords);
            while (reference.ResolutionScope.Kind == HandleKind.TypeReference)
                reference = assembly.Reader.GetTypeReference((TypeReferenceHandle)reference.ResolutionScope);
            return node.WithAnnotations(targetName, new SyntaxAnnotation[] { 
                Annotations.NavLinkAnnotation(assembly.NameBuilder.Build(reference.ResolutionScope, Metadata.DisplayText.DisplayTextOptions.IncludeAssemblyName), navName) });
        }

        /// <summary>
        /// Selects the annotated parts by a numeric syntax kind instead of by name.
        /// </summary>
        public static SyntaxNode WithAnnotations(this SyntaxNode node, ushort syntaxKind, params SyntaxAnnotation[] annotations) {
            return new AnnotationBinder(annotations) { SyntaxKind = syntaxKind }.Visit(node);
        }

        /// <summary>
        /// Stores the index as a decimal string; GetGenericIndexFromAnnotation parses it back.
        /// </summary>
        public static SyntaxNode WithGenericParamAnnotation(this SyntaxNode node, int index) {
            return node.WithAdditionalAnnotations(new SyntaxAnnotation("GenericParam", index.ToString()));
        }

        public static bool HasGenericParamAnnotation(this SyntaxNode node) {
            return node.HasAnnotations("GenericParam");
        }

        public static int GetGenericIndexFromAnnotation(this SyntaxNode node) {
            // With no "GenericParam" annotation, FirstOrDefault yields null and reading Data
            // throws NullReferenceException, so check HasGenericParamAnnotation first.
            return int.Parse(node.GetAnnotations("GenericParam").FirstOrDefault().Data);
        }

        /// <summary>
        /// For a node, this returns every annotated node and token in its tree. For a token, it
        /// returns a sequence built from the token only when the token itself is annotated.
        /// Otherwise, and for a default value, it returns an empty sequence.
        /// </summary>
        public static IEnumerable<SyntaxNodeOrToken> GetNavAnnotatedNodesOrTokens(this SyntaxNodeOrToken nodeOrtoken) {
            if (nodeOrtoken.IsNode) {
                return nodeOrtoken.AsNode().GetAnnotatedNodesAndTokens("NavLink");
            }
            if (nodeOrtoken.IsToken) {
                if (nodeOrtoken.AsToken().HasNavAnnotation())
                    return nodeOrtoken.Enumerate();
            }
            return Enumerable.Empty<SyntaxNodeOrToken>();
        }

        /// <summary>
        /// Checks the token's direct parent first, then continues from that parent upward; a token
        /// with no parent makes the node overload dereference null.
        /// </summary>
        public static bool IsParentedBy<T>(this SyntaxToken token, out T parent) where T : SyntaxNode {
            if (token.Parent is T) {
                parent = (T)token.Parent;
                return true;
            }
            else
                return IsParentedBy(token.Parent, out parent);
        }

        /// <summary>
        /// The search starts at Parent, so the node itself never matches. The nearest matching
        /// ancestor is returned, and default(T) is returned when none exists.
        /// </summary>
        public static bool IsParentedBy<T>(this SyntaxNode node, out T parent) where T : SyntaxNode {
            var currentParent = node.Parent;
            while (currentParent != null) {
                if (currentParent is T) {
                    parent = (T)currentParent;
                    return true;
                }
                currentParent = currentParent.Parent;
            }
            parent = default(T);
            return false;
        }

        /// <summary>
        /// Delegates to the node or token overload; a default value finds nothing.
        /// </summary>
        public static bool IsParentedBy<T>(this SyntaxNodeOrToken node, out T parent) where T : SyntaxNode {
            if (node.IsNode)
                return node.AsNode().IsParentedBy(out parent);
            if (node.IsToken)
                return node.AsToken().IsParentedBy(out parent);
            parent = default(T);
            return false;
        }

        /// <summary>
        /// Compares by reference, so only an ancestor that is this exact instance counts; an
        /// equivalent node from another tree does not match, and the node itself is not its own
        /// parent.
        /// </summary>
        public static bool IsParentedBy(this SyntaxNode node, SyntaxNode parent) {
            var currentParent = node.Parent;
            while (currentParent != null) {
                if (currentParent == parent)
                    return true;
                currentParent = currentParent.Parent;
            }
            return false;
        }

    }
}
