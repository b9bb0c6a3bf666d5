/*
 * Indexes template names by the non-alphanumeric characters inside them, so that typing such a
 * character can quickly tell whether a template name continues the text to the left of the caret.
 * The constructor walks a TemplateList once. Each prefix of a name that ends just before a special
 * character is stored under that character, paired with the full template. HasMatch looks up the
 * pairs for the typed character and keeps those whose prefix matches the left text. It prepares
 * each such prefix for expansion and returns true on the first full template whose context
 * matches. The index is filled only during construction.
 */
using System;
using System.Collections;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Common;

namespace CR_Templates
{
    /// <summary>
    /// This class contains a collection of partial template names
    ///     in a manner that lends itself to fast searching.
    /// </summary>
    public class PartialMatchTemplates
    {
        #region Private data
        /// <summary>
        /// Maps a special character to an ArrayList of TemplatePair entries. It stays null when no
        /// name has a special character after its first position, and HasMatch checks for that
        /// before searching.
        /// </summary>
        Hashtable _SpecialCharHash = null;
        #endregion
        #region Constructor
        public PartialMatchTemplates(TemplateList list)
        {
            LoadTemplates(list);
        }
        #endregion
        #region Private methods
        private void LoadTemplates(TemplateList list)
        {
            // A null list leaves the index null, so HasMatch then returns false.
            if (list == null)
                return;

            int templateCount = list.Count;
            for (int i = 0; i < templateCount; i++)
            {
                Template template = list[i];
                AddTemplate(template);
            }
        }

        private void AddTemplate(Template template)
        {
            // add template to _SpecialCharHash
            if (template == null) return;
            string templateName = template.Name;
            if (templateName == null || templateName.Length == 0) return;
            // Holds the characters seen so far; the current character is appended only after the
            // check, so a stored prefix never includes its own special character. Example: "a.b.c"
            // stores "a" and "a.b" under '.'.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            int count = templateName.Length;
            for (int i = 0; i < count; i++)
            {
                char ch = templateName[i];
                if (IsSpecialChar(ch))
                {
                    string name = sb.ToString();
                    // A special character at position zero gives an empty prefix and is not
                    // indexed.
                    if (name.Length > 0)
                        AddSpecialCharHash(ch, name, template);
                }
                sb.Append(ch);
            }
        }

        private void AddSpecialCharHash(char ch, string item, Template target)
        {
            if (_SpecialCharHash == null)
                _SpecialCharHash = new Hashtable();

            ArrayList list = null;
            // The list is created on first use of a character. The same prefix coming from
            // different templates adds separate pairs rather than replacing one.
            if (_SpecialCharHash.Contains(ch))
            {
                list = _SpecialCharHash[ch] as ArrayList;
            }
            else
            {
                list = new ArrayList();
                _SpecialCharHash.Add(ch, list);
            }
            // The prefix is wrapped in a new Template so NameMatches can test it later; the full
            // template is kept as the value.
            TemplatePair pair = new TemplatePair(new Template(item), target);
            list.Add(pair);
        }

        private ArrayList GetMatchingPairs(char ch, string left)
        {
            ArrayList list = new ArrayList();

            // The caller must ensure the table exists, as HasMatch does. A character that was
            // never indexed makes the Hashtable indexer return null, which yields an empty result.
            ArrayList pairList = _SpecialCharHash[ch] as ArrayList;
            if (pairList == null || pairList.Count == 0)
            {
                return list;
            }

            int count = pairList.Count;
            for (int i = 0; i < count; i++)
            {
                TemplatePair pair = pairList[i] as TemplatePair;
                Template template = pair.Key as Template;
                if (template != null && template.NameMatches(left))
                    list.Add(pair);
            }

            return list;
        }
        
        /// <summary>
        /// Check if the template has a context that is compatible
        ///     with the text specified to the left of carat.
        /// </summary>
        private bool CheckTemplateContext(Template template)
        {
            if (template == null) return false;
            TemplateDataCollection items = template.Items;
            int itemCount = items.Count;
            // The availability-checking flag is set only while contexts are tested. It is restored
            // in finally, even when the loop returns early or ContextMatches throws.
            bool oldValue = CodeRush.Templates.CheckingAvailability;
            CodeRush.Templates.CheckingAvailability = true;
            try
            {
                for (int i = 0; i < itemCount; i++)
                {
                    if (items[i].ContextMatches())
                        return true;
                }
            }
            finally { CodeRush.Templates.CheckingAvailability = oldValue; }

            // Also reached for a template with no items.
            return false;
        }

        /// <summary>
        /// Key holds the prefix template built from a name fragment; Value holds the full template
        /// that the fragment came from.
        /// </summary>
        private class TemplatePair
        {
            #region Private data
            private Template _Key;
            private Template _Value;
            #endregion
            #region Constructor
            public TemplatePair(Template key, Template value)
            {
                this._Key = key;
                this._Value = value;
            }
            #endregion
            #region Public properties
            public Template Key
            {
	            get { return this._Key;	}
	            set { this._Key = value; }
            }
            public Template Value
            {
	            get { return this._Value;	}
	            set { this._Value = value; }
            }
            #endregion
        }
        #endregion

        #region Public methods
        /// <summary>
        /// A character that is not a letter or digit counts as special, except '?', '/' and '\\',
        /// which never do. For example '.', '(' and a space are special.
        /// </summary>
        public static bool IsSpecialChar(char ch)
        {
            if (ch == '?' || ch == '/' || ch == '\\') return false;
            if (Char.IsLetterOrDigit(ch)) return false;
            return true;
        }

        /// <summary>
        ///     Determine if there are any matches for the expansion prefix
        ///     specified by the text to the left of carat passed in "left".
        /// </summary>
        /// <remarks>
        ///     PrepareForExpansion is only called on templates that
        ///     already exist in the special list of templates,
        ///     which allows their names to be "delay loaded" and
        ///     not fetched until actually needed.
        /// </remarks>
        public bool HasMatch(char ch, string left)
        {
            // Empty left text cannot match any prefix, so the lookup is skipped.
            if (left == null || left.Length == 0) return false;
            if (_SpecialCharHash == null) return false;

            ArrayList pairList = GetMatchingPairs(ch, left);
            if (pairList == null || pairList.Count == 0)
            {
                return false;
            }

            int count = pairList.Count;
            for (int i = 0; i < count; i++)
            {
                TemplatePair pair = pairList[i] as TemplatePair;
                if (pair != null)
                {
                    Template expTemplate = pair.Value as Template;
                    if (expTemplate != null)
                    {
                        Template keyTemplate = pair.Key as Template;
                        if (keyTemplate != null)
                        {
                            // The prefix is prepared before its full template's context is tested.
                            // The first full template whose context matches ends the search.
                            keyTemplate.PrepareForExpansion();
                            if (CheckTemplateContext(expTemplate))
                                return true;
                        }
                    }
                }
            }
            return false;
        }
        #endregion
    }
}
