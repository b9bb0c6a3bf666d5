/*
 * Small string and syntax-tree utilities used by the namespace-to-folder refactoring.
 */
using System.Collections.Generic;
using System.Linq;

using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis.Workspaces.Refactorings.RenameNamespaceToMatchFolderStructure
{
    public static class NamespaceToMatchFolderHelper
    {
        public const char namespaceNameDelimiter = '.';
        /// <summary>
        /// Returns the full name first, then each dot-separated prefix from the shortest up, or
        /// null for a null or empty name. For example, "A.B.C" gives "A.B.C", "A", "A.B". Because
        /// the loop stops at a dot in position 0, ".A" gives only ".A".
        /// </summary>
        public static List<string> GetAllNamespaces(string fullNamespaceName)
        {
            if (string.IsNullOrEmpty(fullNamespaceName))
                return null;
            var namespaces = new List<string> { fullNamespaceName };
            for (int i = 0; fullNamespaceName.Length > i; i++)
            {
                i = fullNamespaceName.IndexOf(namespaceNameDelimiter, i);
                if (i <= 0)
                    break;
                namespaces.Add(fullNamespaceName.Substring(0, i));
            }
            return namespaces;
        }

        /// <summary>
        /// Builds a nested type's dotted path from the inside out. For example, Inner nested in
        /// Outer first becomes Inner's minimally qualified display string, then "Outer.Inner" on
        /// the recursive call, which ends when ContainingType is null.
        /// </summary>
        public static string GetTypeName(ISymbol typeSymbol, string nestedTypeName = "")
        {
            if (typeSymbol == null)
                return nestedTypeName;
            if (string.IsNullOrEmpty(nestedTypeName))
                nestedTypeName = typeSymbol?.ToDisplayString(SymbolDisplayFormat.MinimallyQualifiedFormat);
            else
                nestedTypeName = string.Format("{0}.{1}", typeSymbol.Name, nestedTypeName);
            return GetTypeName(typeSymbol.ContainingType, nestedTypeName);
        }


        /// <summary>
        /// Climbs while the parent is a TNode and returns the highest node in that unbroken chain.
        /// It returns the node itself if that node is a TNode whose parent is not, and null if
        /// neither the node nor its parent is a TNode.
        /// </summary>
        public static TNode FindLastAncestor<TNode>(this SyntaxNode node) where TNode : SyntaxNode
        {
            while (node != null)
            {
                TNode tmp = GetParent(node, ascendOutOfTrivia: true) as TNode;
                if (tmp == null)
                    return node as TNode;
                node = tmp;
            }
            return node as TNode;
        }

        static SyntaxNode GetParent(SyntaxNode node, bool ascendOutOfTrivia = true)
        {
            var parent = node.Parent;
            // Lets the climb leave structured trivia, such as a documentation comment, by moving
            // to the token that owns the trivia.
            if (parent == null && ascendOutOfTrivia)
                parent = (node as IStructuredTriviaSyntax)?.ParentTrivia.Token.Parent;
            return parent;
        }

        /// <summary>
        /// Removes every whitespace character, not only leading and trailing ones, so "A . B"
        /// becomes "A.B"; names are compared in this form.
        /// </summary>
        public static string Trim(string str) => string.Join("", str.Where(c => !char.IsWhiteSpace(c)));
    }
}
