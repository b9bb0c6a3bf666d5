/*
 * Visual Basic side of the rename-namespace-to-match-folder refactoring: it builds VB syntax for
 * namespace names, Imports statements and rewritten type references, and answers structural
 * questions about namespace blocks and qualified names. CreateReferenceNode finds the fully
 * qualified form of a reference with GetFullQualifiedNode, resolves its type symbol, and then
 * picks a member-access, Implements-clause or qualified-name rewrite. Generated nodes carry
 * Formatter, Simplifier and import annotations so later formatting and simplification passes can
 * tidy and shorten them. GetNewUsingsOrImports and GetDefaultNamespace both read the project's VB
 * root namespace from its compilation options.
 */
using DevExpress.CodeAnalysis.Annotations;
using DevExpress.CodeAnalysis.Refactorings;
using DevExpress.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.FindSymbols;
using Microsoft.CodeAnalysis.Formatting;
using Microsoft.CodeAnalysis.Simplification;
using Microsoft.CodeAnalysis.VisualBasic;
using Microsoft.CodeAnalysis.VisualBasic.Syntax;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VisualBasicSyntaxFactory = Microsoft.CodeAnalysis.VisualBasic.SyntaxFactory;
using VisualBasicSyntaxFactoryUtil = DevExpress.CodeAnalysis.VisualBasic.SyntaxFactoryUtil;

namespace DevExpress.CodeAnalysis.Workspaces.Refactorings.RenameNamespaceToMatchFolderStructure {
    internal class RenameNamespaceToMatchFolderVisualBasicHelper : INamespaceToMatchFolderLanguageService {
        /// <summary>
        /// Builds a left-nested qualified name from the dotted text: "A.B.C" becomes
        /// QualifiedName(QualifiedName(A, B), C), which goes into a single Imports clause. Returns
        /// null for a null or empty name.
        /// </summary>
        public static ImportsStatementSyntax GenerateImportStatement(string namespaceName) {
            if(string.IsNullOrEmpty(namespaceName)) {
                return null;
            }
            var parts = namespaceName.Split('.');
            if(parts == null || parts.Length == 0) {
                return null;
            }
            NameSyntax name = VisualBasicSyntaxFactory.IdentifierName(parts[0]);
            for(int i = 1; i < parts.Length; i++) {
                name = VisualBasicSyntaxFactory.QualifiedName(name, VisualBasicSyntaxFactory.IdentifierName(parts[i]));
            }
            SimpleImportsClauseSyntax clause = VisualBasicSyntaxFactory.SimpleImportsClause(name);
            return VisualBasicSyntaxFactory.ImportsStatement().AddImportsClauses(clause).WithAdditionalAnnotations(Formatter.Annotation, WeakUsingOrImportAnnotation.Annotation);
        }

        /// <summary>
        /// Appends each name to the namespace expression as a chain of simple member accesses. For
        /// namespace N.S and names ["Outer", "Inner"] the result is N.S.Outer.Inner. The first
        /// access, N.S.Outer, gets the simplifier, add-import and formatter annotations and then
        /// becomes the inner expression of the next access. The whole chain gets one more
        /// Simplifier annotation. With no names, the namespace expression itself is returned with
        /// only that annotation.
        /// </summary>
        static ExpressionSyntax GenerateMemberAccess(ExpressionSyntax @namespace, string[] names) {
            ExpressionSyntax @base = @namespace;
            for(int i = 0; i < names.Length; i++) {
                IdentifierNameSyntax name = VisualBasicSyntaxFactory.IdentifierName(names[i]);
                @base = VisualBasicSyntaxFactory.MemberAccessExpression(Microsoft.CodeAnalysis.VisualBasic.SyntaxKind.SimpleMemberAccessExpression, @base, VisualBasicSyntaxFactory.Token(SyntaxKind.DotToken), name);
                if(i == 0) {
                    @base = @base.WithAdditionalAnnotations(Simplifier.Annotation, AddUsingOrImportAnnotations.Annotation, Formatter.Annotation);
                }
            }
            return @base.WithAdditionalAnnotations(Simplifier.Annotation);
        }

        /// <summary>
        /// Prefixes the existing qualified name's text with the namespace and re-parses it. For
        /// namespace App.Core and existing Old.IService this yields App.Core.Old.IService.
        /// </summary>
        static ExpressionSyntax GenerateQualifiedName(QualifiedNameSyntax existing, string name) {
            return VisualBasicSyntaxFactoryUtil.QualifiedName(string.Format("{0}.{1}", name, existing.ToString()), true);
        }

        /// <summary>
        /// Same layout as GenerateMemberAccess, but it produces a type name made of QualifiedName
        /// nodes, for positions where a type rather than an expression is expected.
        /// </summary>
        static ExpressionSyntax GenerateTypeExpression(NameSyntax @namespace, string[] names) {
            NameSyntax @base = @namespace;
            for(int i = 0; i < names.Length; i++) {
                IdentifierNameSyntax name = VisualBasicSyntaxFactory.IdentifierName(names[i]);
                @base = VisualBasicSyntaxFactory.QualifiedName(@base, name);
                if(i == 0) {
                    @base = @base.WithAdditionalAnnotations(Simplifier.Annotation, AddUsingOrImportAnnotations.Annotation, Formatter.Annotation);
                }
            }
            return @base.WithAdditionalAnnotations(Simplifier.Annotation);
        }

        /// <summary>
        /// Asks the semantic model for the bound symbol and falls back to the expression's type
        /// when nothing binds. A method symbol, such as a constructor call, is replaced by its
        /// containing type so the caller gets the type to requalify.
        /// </summary>
        ISymbol GetNamedTypeSymbol(Document document, SyntaxNode node) {
            var sym = document?.GetSemanticModelSync()?.GetSymbolInfo(node).Symbol ??
                document?.GetSemanticModelSync()?.GetExpressionType(node);
            if(sym == null) {
                return null;
            }
            var item = sym as IMethodSymbol;
            if(item != null) {
                return item.ContainingType;
            }
            return sym;
        }

        public override SyntaxNode CreateNamespaceIdentifierNode(string namespaceName) {
            return VisualBasicSyntaxFactory.ParseName(namespaceName).WithAdditionalAnnotations(Formatter.Annotation);
        }

        /// <summary>
        /// The type's name is split on dots and appended after the new namespace. References inside
        /// an Implements clause reuse the existing qualified text instead of the symbol's name. Any
        /// other reference is rewritten as a qualified type name.
        /// </summary>
        public override SyntaxNode CreateReferenceNode(Document document, string namespaceName, SyntaxNode node) {
            var langHelper = NamespaceToMatchFolderLanguageService.GetLanguageHelper(document);
            SyntaxNode fullQualifiedNode = langHelper.GetFullQualifiedNode(node);
            string expressionString = NamespaceToMatchFolderHelper.GetTypeName(GetNamedTypeSymbol(document, node), "");
            if(langHelper.IsMemberAccess(fullQualifiedNode)) {
                return GenerateMemberAccess(VisualBasicSyntaxFactory.ParseExpression(namespaceName), expressionString.Split('.'));
            } else if(fullQualifiedNode.GetParent<ImplementsClauseSyntax>() != null) {
                return GenerateQualifiedName(fullQualifiedNode as QualifiedNameSyntax, namespaceName);
            }
            return GenerateTypeExpression(VisualBasicSyntaxFactory.ParseName(namespaceName), expressionString.Split('.'));
        }

        /// <summary>
        /// Returns an empty string for every project. GetMembersForDeletion only collects members
        /// when the declaration namespace name is empty.
        /// </summary>
        public override string GetDeclarationDefaultNamespace(Project project, IProjectOperationsService projectService) {
            return string.Empty;
        }

        public override string GetDefaultNamespace(Project project, IProjectOperationsService projectService) {
            // Root namespace from the project's Visual Basic compilation options, the namespace VB
            // prepends to every declaration.
            return (project.CompilationOptions as VisualBasicCompilationOptions).RootNamespace;
        }

        /// <summary>
        /// A qualified-name ancestor wins over a member access. In a member-access chain, the loop
        /// walks down the left side until it reaches the access whose Name is the identifier. For
        /// A.B.C and identifier B, (A.B).C is skipped and A.B is returned. For identifier A the
        /// walk reaches A, which is not a member access, so A itself is returned. The walk also
        /// stops at an access that is not a simple member access.
        /// </summary>
        public override SyntaxNode GetFullQualifiedNode(SyntaxNode identifier) {
            var qualifiedName = NamespaceToMatchFolderHelper.FindLastAncestor<QualifiedNameSyntax>(identifier);
            if(qualifiedName != null) {
                return qualifiedName;
            }
            var memberAccess = NamespaceToMatchFolderHelper.FindLastAncestor<MemberAccessExpressionSyntax>(identifier);
            if(memberAccess != null) {
                while(memberAccess.IsKind(Microsoft.CodeAnalysis.VisualBasic.SyntaxKind.SimpleMemberAccessExpression) && memberAccess.Name != identifier) {
                    var expr = memberAccess.Expression;
                    memberAccess = expr as MemberAccessExpressionSyntax;
                    if(memberAccess == null) {
                        return expr;
                    }
                }
                return memberAccess;
            }
            return identifier;
        }

        /// <summary>
        /// True for a bare MyBase and for a member access made directly on MyBase, such as
        /// MyBase.Foo.
        /// </summary>
        public override bool IsBaseExpression(SyntaxNode node) {
            if(node is MyBaseExpressionSyntax) {
                return true;
            }
            var memberAccess = node as MemberAccessExpressionSyntax;
            if(memberAccess != null && memberAccess.Expression is MyBaseExpressionSyntax) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Accepts either a namespace statement or a whole namespace block. Any other node yields
        /// null.
        /// </summary>
        public override SyntaxNode GetName(SyntaxNode namespaceDecalarationSyntax) {
            var ns = namespaceDecalarationSyntax is NamespaceStatementSyntax ? (NamespaceStatementSyntax) namespaceDecalarationSyntax : namespaceDecalarationSyntax is NamespaceBlockSyntax ? ((NamespaceBlockSyntax) namespaceDecalarationSyntax).NamespaceStatement : null;
            return ns?.Name;
        }

        /// <summary>
        /// Name of the nearest namespace block enclosing the declaration at the location, or null
        /// when the declaration is not inside a namespace block.
        /// </summary>
        public async override Task<SyntaxNode> GetNamespaceIdentifierReference(Solution solution, Location location) {
            DeclarationStatementSyntax node = await location.GetNode<DeclarationStatementSyntax>(solution).ConfigureAwait(false);
            return node?.FirstAncestorOrSelf<NamespaceBlockSyntax>()?.NamespaceStatement?.Name;
        }

        /// <summary>
        /// When the node is the left part of its qualified parent, the parent extends past it and
        /// the node itself is returned. When it is the rightmost part, the parent is returned. In
        /// A.B, A gives A and B gives A.B. A parent that is neither kind gives null.
        /// </summary>
        public override SyntaxNode GetQualifiedParentOrSelf(SyntaxNode node) {
            if(node is QualifiedNameSyntax || node is MemberAccessExpressionSyntax) {
                return node;
            }
            var parent = (node.Parent as QualifiedNameSyntax) ?? (SyntaxNode)(node.Parent as MemberAccessExpressionSyntax);
            if(parent == null) {
                return null;
            }
            if(parent.Span.End > node.Span.End) {
                return node;
            }
            return parent;
        }

        public async override Task<SyntaxNode> GetTypeReference(ReferenceLocation location) {
            return await location.GetNode<IdentifierNameSyntax>(location.Document?.Project?.Solution, true).ConfigureAwait(false);
        }

        public override bool IsMemberAccess(SyntaxNode fullQualifiedNode) {
            return fullQualifiedNode is MemberAccessExpressionSyntax;
        }

        /// <summary>
        /// Namespaces are located as NamespaceBlockSyntax nodes, not as their opening statements.
        /// </summary>
        public override Type NamespaceType {
            get { return typeof(NamespaceBlockSyntax); }
        }

        /// <summary>
        /// DeclarationStatementSyntax is the broad base of VB declaration statements, so type
        /// declarations are located through that base type.
        /// </summary>
        public override Type TypeDeclarationType {
            get { return typeof(DeclarationStatementSyntax); }
        }

        public override async Task<SyntaxNode> GetUsingsOrImports(ReferenceLocation location) {
            return await location.GetNode<ImportsStatementSyntax>(location.Document?.Project?.Solution, false).ConfigureAwait(false);
        }

        /// <summary>
        /// Reads the non-public IsPartial property of Roslyn's internal VB source type symbol by
        /// reflection. Symbols that are not of that type, a missing type or property, or any other
        /// exception all give false.
        /// </summary>
        public override bool IsPartial(ISymbol sym) {
            var type = sym as ITypeSymbol;
            if (type == null) {
                return false;
            }
            try {
                var isPartial = typeof(Microsoft.CodeAnalysis.VisualBasicExtensions)?.Assembly?.GetType("Microsoft.CodeAnalysis.VisualBasic.Symbols.SourceMemberContainerTypeSymbol")?.GetProperty("IsPartial", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(type) as bool?;
                return isPartial ?? false;
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Depth-first search over every descendant. The node passed in is not itself counted, even
        /// if it is a namespace block.
        /// </summary>
        public override bool HasNestedNamespace(SyntaxNode node) {
            if (node == null) {
                return false;
            }
            foreach(var child in node.ChildNodes()) {
                if (child is NamespaceBlockSyntax) {
                    return true;
                }
                if (HasNestedNamespace(child)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The search starts at the parent so the namespace itself is not counted, only an
        /// enclosing namespace block.
        /// </summary>
        public override bool HasParentNamespace(SyntaxNode ns) {
            return ns?.Parent?.FirstAncestorOrSelf<NamespaceBlockSyntax>() != null;
        }

        /// <summary>
        /// Returns null when no names are given. The result is a deferred Select/SelectMany, so
        /// namespaces are expanded only when the caller enumerates it. The root namespace is read
        /// once, before enumeration.
        /// </summary>
        public override IEnumerable<SyntaxNode> GetNewUsingsOrImports(IEnumerable<string> namespaceNames, Document document) {
            IEnumerable<ImportsStatementSyntax> statements = null;
            if (namespaceNames == null) {
                return statements;
            }
            string rootNamespace = (document?.Project?.CompilationOptions as VisualBasicCompilationOptions)?.RootNamespace ?? string.Empty;
            statements = namespaceNames.Select(n => {
                var names = NamespaceToMatchFolderHelper.GetAllNamespaces(n);
                // A name for which no namespaces are found contributes no imports.
                if (names == null) {
                    return new List<ImportsStatementSyntax>();
                }
                List<ImportsStatementSyntax> statements_ = new List<ImportsStatementSyntax>();
                foreach(var name in names) {
                    // Every generated import is prefixed with the project root namespace. With
                    // root namespace App and a name Data.Models, this gives Imports
                    // App.Data.Models. When there is no root namespace, the name is used as is.
                    statements_.Add(GenerateImportStatement(string.IsNullOrEmpty(rootNamespace) ? name : rootNamespace + "." + name));
                }
                return statements_;
            }).SelectMany(n => n);
            return statements;
        }

        /// <summary>
        /// Looks only at top-level members of the compilation unit, and only when the declaration
        /// namespace name is empty. Each top-level namespace block whose name node is in
        /// declarationNodes is paired with its members, annotated for formatting. Nested namespaces
        /// are not visited, and the list is empty when nothing matches.
        /// </summary>
        public override List<Tuple<SyntaxNode, List<SyntaxNode>>> GetMembersForDeletion(Document document, HashSet<SyntaxNode> declarationNodes, string declarationNamespaceName) {
            CompilationUnitSyntax compilationUnitSyntax = document.GetSyntaxRootSync() as CompilationUnitSyntax;
            List<Tuple<SyntaxNode, List<SyntaxNode>>> list_ = new List<Tuple<SyntaxNode, List<SyntaxNode>>>();
            foreach (var member in compilationUnitSyntax.Members) {
                if (string.IsNullOrEmpty(declarationNamespaceName)) {
                    var ns = member as NamespaceBlockSyntax;
                    List<SyntaxNode> nodes = new List<SyntaxNode>();
                    if (ns != null && declarationNodes.Contains(ns.NamespaceStatement.Name)) {
                        foreach (var statement in ns.Members) {
                            nodes.Add(statement.WithAdditionalAnnotations(Formatter.Annotation));
                        }
                        list_.Add(Tuple.Create<SyntaxNode, List<SyntaxNode>>(ns, nodes));
                    }
                }
            }
            return list_;
        }
    }
}
