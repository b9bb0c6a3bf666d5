using System;
using System.Collections.Generic;
using System.Text;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Visibilities
{
    /// <summary>
    /// The move of types to another namespace that move type to namespace and rename namespace to match folder
    /// structure share.
    /// </summary>
    public static class Helper
    {
        /// <summary>The name with each of its parts that is a keyword of the active language escaped (C#: @class).</summary>
        public static string EscapeNamespaceIfNeeded(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;
            string separator = CodeRush.Language.TypeAccessOperator;
            if (string.IsNullOrEmpty(separator))
                separator = ".";
            string[] parts = name.Split(new string[] { separator }, StringSplitOptions.None);
            for (int i = 0; i < parts.Length; i++)
                parts[i] = CodeRush.Language.EscapeIdentifierIfNeeded(parts[i]);
            return string.Join(separator, parts);
        }
        /// <summary>
        /// Whether the active type can't reach the namespace by a rename of its namespace's name: it stands outside
        /// any namespace, or in a namespace declared inside another one, so it is wrapped in a namespace of its own.
        /// </summary>
        public static bool ShouldWrapInNamespace(string nsName)
        {
            if (string.IsNullOrEmpty(nsName))
                return false;
            TypeDeclaration type = CodeRush.Source.ActiveType as TypeDeclaration;
            if (type == null)
                return false;
            return !CanRename(type.GetParentNamespace());
        }
        static bool CanRename(Namespace namespaceElement)
        {
            return namespaceElement != null && namespaceElement.Parent is SourceFile;
        }
        /// <summary>
        /// Moves the types to the namespace nsName. Where they alone fill a namespace declared at the file's top
        /// (needToMoveType false), that namespace takes the new name; else they leave where they stand for a
        /// namespace of that name: in their place when they stand outside any namespace, else after the outermost
        /// namespace that holds them. One undoable operation named by operation.
        /// </summary>
        public static void MoveToNamespace(TextDocument document, List<TypeDeclaration> types, LanguageElement parentElement, string nsName, string operation, bool needToMoveType)
        {
            if (document == null || types == null || types.Count == 0 || string.IsNullOrEmpty(nsName))
                return;
            Namespace namespaceElement = parentElement as Namespace;
            if (namespaceElement != null && !needToMoveType && CanRename(namespaceElement))
            {
                document.QueueReplace(namespaceElement.NameRange, nsName);
                document.ApplyQueuedEdits(operation);
                return;
            }
            StringBuilder code = new StringBuilder();
            foreach (TypeDeclaration type in types)
            {
                if (code.Length > 0)
                    code.Append(Environment.NewLine).Append(Environment.NewLine);
                code.Append(document.GetText(type.Range));
            }
            Namespace target = new Namespace(nsName);
            target.AddNode(new SnippetCodeStatement(code.ToString()));
            string block = CodeRush.StrUtil.RemoveLastLineTerminator(CodeRush.Language.GenerateElement(target));
            if (namespaceElement == null)
            {
                // Outside any namespace: the types' place takes the namespace holding them.
                document.QueueReplace(new SourceRange(types[0].Range.Start, types[types.Count - 1].Range.End), block);
            }
            else
            {
                LanguageElement outermost = namespaceElement;
                while (outermost.Parent is Namespace)
                    outermost = outermost.Parent;
                foreach (TypeDeclaration type in types)
                    document.QueueDelete(type.Range);
                document.QueueInsert(outermost.Range.End, Environment.NewLine + Environment.NewLine + block);
            }
            document.ApplyQueuedEdits(operation);
        }
    }
}
