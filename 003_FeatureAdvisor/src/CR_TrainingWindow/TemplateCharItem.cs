/*
 * Indexes template names in a character tree. Each node maps a character to a child node and
 * records every template whose name passes through it. AddTemplateName inserts a name one
 * character per level, lowering the characters of case-insensitive templates. GetTemplateNames
 * walks a typed prefix and, for each possible next character, extends the suggestion for as long
 * as a single child keeps matching, collecting the templates and the growing name in a
 * TemplatesByPartialName.
 */
namespace CR_TrainingWindow
{
	using System;
    using System.Collections.Generic;
    using DevExpress.CodeRush.Core;

    /// <summary>
    /// Maps a character to its child node.
    /// </summary>
    public class TemplateCharItemCollection : Dictionary<char, TemplateCharItem>
    {
        public TemplateCharItemCollection() { }
    }

    public class TemplateCharItem
    {
        /// <summary>
        /// Used as a set: key and value are the same template, so each template is recorded once
        /// per node.
        /// </summary>
        Dictionary<Template, Template> _Templates;

        TemplateCharItemCollection _Children;
        /// <summary>
        /// Holds the child characters in insertion order for iteration, next to the dictionary used
        /// for lookup; AddChild always updates the two together.
        /// </summary>
        List<char> _ChildrenChars;

        void AddTemplate(Template template)
        {

            if (this._Templates == null)
            {
                this._Templates = new Dictionary<Template, Template>();
                this._Templates.Add(template, template);
                return;
            }

            if (this._Templates.ContainsKey(template))
                return;
            this._Templates.Add(template, template);
        }

        /// <summary>
        /// Returns the existing child for ch or a new one, and records template on it, so every
        /// node along a name's path lists that template.
        /// </summary>
        TemplateCharItem AddChild(char ch, Template template)
        {
            TemplateCharItem child = null;
            if (this._Children == null)
            {
                this._Children = new TemplateCharItemCollection();
                this._ChildrenChars = new List<char>();
                child = new TemplateCharItem();
                this._Children.Add(ch, child);
                this._ChildrenChars.Add(ch);
            }
            else
                if (this._Children.ContainsKey(ch))
                    child = this._Children[ch];
                else
                {
                    child = new TemplateCharItem();
                    this._Children.Add(ch, child);
                    this._ChildrenChars.Add(ch);
                }
            child.AddTemplate(template);
            return child;
        }

        /// <summary>
        /// Appends characters while exactly one child letter passes tpn.HasSameTemplates; a later
        /// match that differs from the first only by case is skipped. A second match with a
        /// different letter ends the walk without adding a character, and so does having no match
        /// at all.
        /// </summary>
        void GetMaxChildName(TemplatesByPartialName tpn)
        {
            if ((tpn == null) || (tpn.TemplatesCount == 0))
                return;
            if (!HasChildren())
                return;


            TemplateCharItem maxChild = null;
            char maxChildChar = ' ';

            foreach (char chi in this._ChildrenChars)
            {
                TemplateCharItem child = this._Children[chi];
                if (child == null)
                    continue;
                if (!tpn.HasSameTemplates(child))
                    continue;
                if (maxChild == null)
                {
                    maxChild = child;
                    maxChildChar = chi;
                }
                else
                    if (char.ToLower(maxChildChar) == char.ToLower(chi))
                        continue;
                    else
                        return; // this is the end of iterations              
            }
            if (maxChild == null)
                return;
            
            tpn.AddChar(maxChildChar);
            maxChild.GetMaxChildName(tpn);
        }

        internal bool HasChildren()
        {
            return (this._Children != null) && (this._Children.Count > 0) && (this._ChildrenChars != null) && (_ChildrenChars.Count > 0);
        }

        public List<TemplateCharItem> AddTemplateName(string templateName, Template template)
        {
            return AddTemplateName(templateName, template, null);
        }

        /// <summary>
        /// Passing charItems lets a name continue from several nodes at once. Each node gains one
        /// child per character, so the returned list, holding the nodes where the name ends, is as
        /// long as the starting list. Adding "fe" to a fresh root creates the f and e nodes,
        /// records template on both, and returns the e node. A null or empty name, or a null
        /// template, returns null.
        /// </summary>
        public List<TemplateCharItem> AddTemplateName(string templateName, Template template, List<TemplateCharItem> charItems)
        {
            if (string.IsNullOrEmpty(templateName) || template == null)
                return null;
            bool isCaseSensitive = template.CaseSensitiveName;
            List<TemplateCharItem> items;
            if (charItems == null)
            {
                items = new List<TemplateCharItem>();
                items.Add(this);
            }
            else
                items = charItems;

            for (int i = 0; i < templateName.Length; i++)
            {
                char ch = templateName[i];
                List<TemplateCharItem> newItems = new List<TemplateCharItem>();
                foreach (TemplateCharItem t in items)
                {
                    char ch2 = ch;
                    // Lowering keeps a case-insensitive name under one key per letter, while a
                    // case-sensitive name keeps its exact characters.
                    if (!isCaseSensitive)
                        ch2 = char.ToLower(ch);
                    TemplateCharItem newItem = t.AddChild(ch2, template);
                    if (newItem != null)
                        newItems.Add(newItem);
                }
                items = newItems;
            }
            return items;
        }

        /// <summary>
        /// Follows partialName exactly with no lowering, so its characters must match those stored
        /// when names were added. A missing step, or an end node with no children, returns null.
        /// </summary>
        public List<TemplatesByPartialName> GetTemplateNames(string partialName)
        {
            if (string.IsNullOrEmpty(partialName))
                return null;

            TemplateCharItem charItem = this;
            foreach (char ch in partialName)
            {
                if ((charItem == null) ||
                    (charItem._Children == null) || 
                    (!charItem._Children.ContainsKey(ch)))
                    return null;
                charItem = charItem._Children[ch];
            }
            if (charItem == null || ! charItem.HasChildren())
                return null;
            // final result
            List<TemplatesByPartialName> res = new List<TemplatesByPartialName>();
            // Builds one suggestion per next character, seeded with partialName plus that
            // character and the child's templates, then extended by GetMaxChildName.
            foreach (char ch1 in charItem._ChildrenChars)
            {
                TemplateCharItem child = charItem._Children[ch1];
                if (child != null)
                {
                    TemplatesByPartialName tpn = new TemplatesByPartialName(partialName);
                    tpn.AddTemplates(child._Templates);
                    tpn.AddChar(ch1);
                    child.GetMaxChildName(tpn);
                    res.Add(tpn);
                }
            }
            return res;
            
        }


        public int TemplatesCount
        {
            get
            {
                if (this._Templates == null)
                    return 0;
                else
                    return this._Templates.Count;
            }
        }
    }
}
