/*
 * Turns an XML documentation fragment into a flat list of Roslyn SymbolDisplayPart values for
 * display. Visit walks the tree depth first, sending text nodes to AddText and each cref attribute
 * to AddTypeRef. AddText splits text on whitespace and hands the words to AppendString. Whitespace
 * is not emitted directly; it sets the pendingSpace flag, and AddSpaceIfNeeded turns that flag
 * into at most one Space part. The instance keeps the list and the flag between calls, so call
 * Clear before reusing it, and read the output with GetResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.CodeAnalysis;
using System.Xml.Linq;

namespace DevExpress.CodeRush.IntelliRush
{
    public class XmlDocVisitor
    {
        /// <summary>
        /// Set when whitespace is seen in text and cleared by AppendString or AddSpaceIfNeeded, so
        /// a run of whitespace becomes at most one Space part.
        /// </summary>
        bool pendingSpace;
        List<SymbolDisplayPart> list = new List<SymbolDisplayPart>();
        /// <summary>
        /// When set, every cref becomes one part of this kind and is not split into namespace and
        /// name.
        /// </summary>
        public SymbolDisplayPartKind? TypeKind{ get; set; }
        /// <summary>
        /// When set, all plain words are emitted with this kind instead of Text.
        /// </summary>
        public SymbolDisplayPartKind? TextKind { get; set; }
        public bool ShowFullyQualifiedPathToTypes { get; set; }

        /// <summary>
        /// Resets the output and all three settings to their defaults, but leaves pendingSpace as
        /// it is.
        /// </summary>
        public void Clear()
        {
            list.Clear();
            TypeKind = null;
            TextKind = null;
            ShowFullyQualifiedPathToTypes = false;
        }

        internal IEnumerable<SymbolDisplayPart> GetResult()
        {
            // Returns a copy, so later visits do not change a result that was already returned.
            return list.ToArray();
        }

        public void Visit(XNode node)
        {
            if (node == null)
                return;
            // Both elements and documents are containers. A container with no child nodes falls
            // through to AddText, where the cast gives null and nothing is added.
            XContainer container = node as XContainer;
            if (container != null && container.Nodes().Any())
            {
                foreach (XNode child in container.Nodes())
                {
                    Visit(child);
                }
            }
            else
                AddText(node as XText);
            // The cref is handled after the children, so for an element with both text and a cref,
            // the type reference comes after the text.
            XElement element = node as XElement;
            if (element != null)
            {
                XAttribute cref = element.Attribute("cref");
                if (cref != null && !String.IsNullOrEmpty(cref.Value))
                    AddTypeRef(cref.Value);
            }
        }

        private void AddText(XText text)
        {
            if (text == null)
                return;
            if (text.Value == null)
                return;
            
            string value = text.Value;
            StringBuilder buffer = new StringBuilder();
            for (int i = 0; i < value.Length; i++)
            {
                char c = value[i];
                // Only space, tab, CR and LF split words. Other whitespace characters stay inside
                // a word.
                if (c == ' ' || c == '\t' || c == '\r' || c == '\n')
                {
                    if (buffer.Length > 0)
                    {
                        AppendString(buffer.ToString());
                        buffer.Clear();
                    }
                    pendingSpace = true;
                }
                else
                    buffer.Append(c);
            }
            if (buffer.Length > 0)
            {
                AppendString(buffer.ToString());
                buffer.Clear();
            }
        }

        private void AppendString(string text)
        {
            if (pendingSpace)
            {
                pendingSpace = false;
                // Punctuation after whitespace gets no leading space. For "foo , bar" the parts
                // are "foo", ",", Space, "bar".
                if (!IsAllPunctuation(text))
                    AddSpaceIfNeeded();
            }
            SymbolDisplayPartKind kind = TextKind.HasValue ? TextKind.Value : SymbolDisplayPartKind.Text;
            list.Add(new SymbolDisplayPart(kind, null, text));
        }

        private static bool IsAllPunctuation(string text)
        {
            for (int i = 0; i < text.Length; i++)
            {
                char c =  text[i];
                // The underscore is Unicode connector punctuation, so it is excluded here. A word
                // such as "_" therefore still gets a leading space.
                if (!char.IsPunctuation(c) || c== '_')
                    return false;
            }
            return true;
        }

        public void AddTypeRef(string part)
        {
            // Before splitting, "T:System.String" becomes "System.String". A reference that is
            // empty after trimming adds nothing, not even a space.
            part = TrimTypeRef(part);
            if (String.IsNullOrEmpty(part))
                return;
            AddSpaceIfNeeded();
            if (!TypeKind.HasValue)
            {
                int index = part.LastIndexOf('.');
                // A split needs a dot that is neither the first nor the last character.
                // "System.String" gives "System." and "String". ".Foo", "Foo." and "Foo" are each
                // emitted whole as one ClassName.
                if (index > 0 && index + 1 < part.Length)
                {
                    string namespaceOrType = part.Substring(0, index + 1);
                    string name = part.Substring(index + 1, part.Length - index - 1);
                    // The namespace part keeps its trailing dot, so the two parts read
                    // "System.String" when shown together.
                    if (ShowFullyQualifiedPathToTypes)
                    {
                        list.Add(new SymbolDisplayPart(SymbolDisplayPartKind.NamespaceName, null, namespaceOrType));
                    }
                    list.Add(new SymbolDisplayPart(SymbolDisplayPartKind.ClassName, null, name));

                }
                else
                    list.Add(new SymbolDisplayPart(SymbolDisplayPartKind.ClassName, null, part));
            }
            else
                list.Add(new SymbolDisplayPart(TypeKind.Value, null, part));
        }

        private static string TrimTypeRef(string cref)
        {
            if (String.IsNullOrEmpty(cref))
                return cref;
            cref = cref.Trim();
            if (cref.StartsWith("T:"))
                cref = cref.Remove(0, 2);
            return cref;
        }

        /// <summary>
        /// Adds a Space only after a part that does not already end in a space or a line break. It
        /// never adds one at the start of the list.
        /// </summary>
        private void AddSpaceIfNeeded()
        {
            try
            {
                if (!list.Any())
                    return;
                SymbolDisplayPart last = list.Last();
                if (last.Kind == SymbolDisplayPartKind.Space || last.Kind == SymbolDisplayPartKind.LineBreak || last.ToString() == null)
                    return;
                string text = last.ToString();
                if (text.EndsWith(" ") || text.EndsWith("\n"))
                    return;
                list.Add(SymbolDisplayParts.Space);
            }
            finally
            {
                // Runs on every path, including the early returns, so a pending space is used up
                // at most once.
                pendingSpace = false;
            }
        }
    }
}
