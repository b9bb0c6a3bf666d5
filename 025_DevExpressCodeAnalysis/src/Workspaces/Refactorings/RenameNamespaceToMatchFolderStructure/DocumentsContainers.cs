/*
 * Collects, for each document, the syntax nodes that a namespace rename has to touch, and then
 * turns them into edits on a code manager. The three nodes are using or import directives,
 * namespace declaration names, and qualified type references. Callers fill the map through the
 * three Add methods, and each of them creates a Container for a document the first time that
 * document is seen. After that, a single call to Visit queues the replacements and insertions for
 * every collected document. It then applies them all to the solution at once. So every node passed
 * in must belong to the solution given to Visit.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using DevExpress.CodeAnalysis.ChangeManager;

namespace DevExpress.CodeAnalysis.Workspaces.Refactorings.RenameNamespaceToMatchFolderStructure
{
    public class DocumentsContainers
    {
        /// <summary>
        /// Keyed by DocumentId, so nodes that different reference searches find in the same
        /// document all go into one Container.
        /// </summary>
        public Dictionary<DocumentId, Container> Containers;
        public DocumentsContainers()
        {
            Containers = new Dictionary<DocumentId, Container>();
        }

        /// <summary>
        /// A null directive is ignored before any lookup, so a reference with no enclosing
        /// directive does not create an empty Container for its document.
        /// </summary>
        public void AddUsingOrImport(Document document, SyntaxNode usingOrImport)
        {
            if (usingOrImport == null)
                return;
            Container container = null;
            DocumentId documentId = document.Id;
            if (Containers.ContainsKey(documentId))
                container = Containers[documentId];
            else
            {
                container = new Container(document);
                Containers.Add(documentId, container);
            }
            container.AddUsingOrImport(usingOrImport);
        }

        public void AddReferenceNode(Document document, SyntaxNode node)
        {
            // The reference is stored under its full qualified form from the language helper; when
            // the helper finds none (null), the reference is dropped.
            var fullQualifiedNode = NamespaceToMatchFolderLanguageService.GetLanguageHelper(document).GetFullQualifiedNode(node);
            if (fullQualifiedNode == null)
                return;
            DocumentId documentId = document.Id;
            Container container = null;
            if (Containers.ContainsKey(documentId))
                container = Containers[documentId];
            else
            {
                container = new Container(document);
                Containers.Add(documentId, container);
            }
            // Both the qualified form and the original node are kept; Visit later reads them back
            // as pairs through GetReferencesNodes.
            container.AddReferenceNode(fullQualifiedNode, node);
        }

        public void AddDeclarationNode(Document document, SyntaxNode node)
        {
            // Same get-or-create lookup as the other Add methods, but the node is stored without a
            // null check.
            Container container = null;
            DocumentId documentId = document.Id;
            if (Containers.ContainsKey(documentId))
                container = Containers[documentId];
            else
            {
                container = new Container(document);
                Containers.Add(documentId, container);
            }
            container.AddDeclarationNode(node);
        }

        /// <summary>
        /// Returns null without applying anything if the solution or either name is null. Each
        /// Replace and InsertAtStart returns the manager that the next call must use, so the
        /// variable is reassigned every time. No tree is changed until ApplyChanges, so every
        /// queued node still refers to the original trees.
        /// </summary>
        public async Task<Solution> Visit(Solution solution, string namespaceName, string declarationNamespaceName, ICodeManager codeManager)
        {
            if (solution == null || namespaceName == null || declarationNamespaceName == null)
                return null;
            foreach (DocumentId documentId in Containers.Keys)
            {
                Document document = solution.GetDocument(documentId);
                var ns = await document.GetSyntaxRootAsync().ConfigureAwait(false);
                Container container = Containers[documentId];
                INamespaceToMatchFolderLanguageService helper = NamespaceToMatchFolderLanguageService.GetLanguageHelper(document);
                // Existing directives are not removed here; they are only tagged with the weak
                // using/import annotation so the code manager can tell them apart later.
                foreach (SyntaxNode oldNode in container.usingsOrImports)
                    codeManager = codeManager.Replace(oldNode, oldNode.WithAdditionalAnnotations(DevExpress.CodeAnalysis.Annotations.WeakUsingOrImportAnnotation.Annotation), document);
                // Each collected namespace name is replaced by an identifier built from the
                // declaration namespace name.
                foreach (var node in container.declarationNodes)
                    codeManager = codeManager.Replace(node, helper.CreateNamespaceIdentifierNode(declarationNamespaceName), document);
                Dictionary<SyntaxNode, SyntaxNode> referencesNodes = container.GetReferencesNodes();
                foreach (SyntaxNode oldNode in referencesNodes.Keys)
                {
                    // Builds the replacement reference from the target namespace name and the
                    // value paired with the qualified node.
                    var newNode = helper.CreateReferenceNode(container.Document, namespaceName, referencesNodes[oldNode]);
                    codeManager = codeManager.Replace(oldNode, newNode, document);
                }
                // Directives for the namespaces recorded in this container are added at the top of
                // the document; a null result means nothing is added.
                IEnumerable<SyntaxNode> newUsings = helper.GetNewUsingsOrImports(container.GetNamespaceDeclarations(), document);
                if (newUsings != null)
                    codeManager = codeManager.InsertAtStart(newUsings, document);
                // The helper may return pairs where one node is replaced by a list of nodes; these
                // are queued last, after the renames for the same document.
                List<Tuple<SyntaxNode, List<SyntaxNode>>> pairs = helper.GetMembersForDeletion(document, container.declarationNodes, declarationNamespaceName);
                if (pairs != null)
                    foreach (var pair in pairs)
                        codeManager = codeManager.Replace(pair.Item1, pair.Item2, document);
            }
            // All queued edits for all documents are committed in one step, and the resulting
            // solution is returned.
            var result = await codeManager.ApplyChanges(solution).ConfigureAwait(false);
            return result;
        }
    }
}
