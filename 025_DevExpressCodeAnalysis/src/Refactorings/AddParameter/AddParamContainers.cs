/*
 * Gathers, per document, the syntax nodes and settings found for an add-parameter refactoring.
 * Each method takes a DocumentId, gets that document's Container through GetContainer and either
 * forwards the node and ParamInfo to it or sets one of its properties. Containers are made on
 * first use, so callers need no setup, and the public Containers dictionary lets later code walk
 * the results document by document.
 */
using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.VisualBasic;

namespace DevExpress.CodeAnalysis.Refactorings.AddParameter
{
    class AddParamContainers
    {
        public Dictionary<DocumentId, Container> Containers;

        public AddParamContainers()
        {
            Containers = new Dictionary<DocumentId, Container>();
        }

        /// <summary>
        /// Returns the container for id, creating and storing an empty one the first time that id
        /// appears, so repeated calls for one document all share the same container.
        /// </summary>
        Container GetContainer(DocumentId id)
        {
            Container c = null;
            if (!Containers.TryGetValue(id, out c))
            {
                c = new Container();
                Containers.Add(id, c);
            }
            return c;
        }

        internal void AddMethodDeclaration(DocumentId id,SyntaxNode method, ParamInfo info)
        {
            this.GetContainer(id).AddDeclaration(method, info);
        }

        public void AddParameters(DocumentId id, SyntaxNode node, ParamInfo info)
        {
            this.GetContainer(id).AddParameter(node, info);
        }

        public void AddArgument(DocumentId id, SyntaxNode node, ParamInfo info)
        {
            GetContainer(id).AddArgument(node, info);
        }

        public void AddMethodGroup(DocumentId id, SyntaxNode node, ParamInfo info)
        {
            GetContainer(id).AddMethodGroup(node, info);
        }

        /// <summary>
        /// Overwrites any default constructor already set for this document, so only the last call
        /// per document survives; the same holds for the original method and field info setters.
        /// </summary>
        public void SetDefaultConstructor(DocumentId id, SyntaxNode node, ParamInfo info)
        {
            GetContainer(id).DefaultConstructor = new ConstructorInfo(info, node);
        }

        public void SetOriginalMethod(DocumentId id, IMethodSymbol method)
        {
            GetContainer(id).OriginalMethod = method;
        }

        public void SetFieldInfo(DocumentId id, ITypeSymbol type, string fieldName, ParamInfo paramInfo)
        {
            // Formats the type with namespaces and containing types but without the global::
            // prefix, keeping type parameters, writing special types as keywords such as int, and
            // writing nullable types as Nullable<T> rather than T?.
            var typeName = type.ToDisplayString(
                    new SymbolDisplayFormat(
                        globalNamespaceStyle: SymbolDisplayGlobalNamespaceStyle.Omitted,
                        typeQualificationStyle: SymbolDisplayTypeQualificationStyle.NameAndContainingTypesAndNamespaces,
                        genericsOptions:
                        SymbolDisplayGenericsOptions.IncludeTypeParameters,
                        memberOptions:
                        SymbolDisplayMemberOptions.IncludeContainingType |
                        SymbolDisplayMemberOptions.IncludeParameters,
                        delegateStyle: SymbolDisplayDelegateStyle.NameOnly,
                        extensionMethodStyle: SymbolDisplayExtensionMethodStyle.StaticMethod,
                        parameterOptions: SymbolDisplayParameterOptions.IncludeType |
                    SymbolDisplayParameterOptions.IncludeParamsRefOut,
                        propertyStyle: SymbolDisplayPropertyStyle.NameOnly,
                        localOptions: SymbolDisplayLocalOptions.None,
                        kindOptions: SymbolDisplayKindOptions.None,
                        miscellaneousOptions: SymbolDisplayMiscellaneousOptions.UseSpecialTypes |
                    SymbolDisplayMiscellaneousOptions.ExpandNullable));
            // The field info stores the formatted type name string, not the type symbol itself.
            GetContainer(id).FieldInfo = new FieldInfo(typeName, fieldName, paramInfo);
        }
    }
}
