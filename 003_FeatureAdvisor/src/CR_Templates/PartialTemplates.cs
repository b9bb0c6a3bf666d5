/*
 * Builds a character trie over template names so that a typed prefix leads to the templates whose
 * keys continue it. The public constructor loads every template of a TemplateList into the root.
 * Each node keeps, in its own container, every template whose key passes through it, and its
 * children are keyed by the next character. Get walks the trie one character at a time through
 * GetByChar, which keeps a one-entry cache and a letter bitmap per node so that many lookups skip
 * the dictionary. Clear tears the whole tree down recursively.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;

namespace CR_Templates
{
    public class PartialTemplates
    {
        private TemplateContainerList _Templates;
        private char _Ch;
        private Dictionary<char, PartialTemplates> _InnerList;
        /// <summary>
        /// One bit per character code up to 'z' (122). Only the bits of ASCII letters that have a
        /// child node are set, so a letter with no child is rejected without touching the
        /// dictionary.
        /// </summary>
        private BitArray _AsciiCharsContains = new BitArray(123);
        private char _LastCheckedChar;
        /// <summary>
        /// Last successful lookup on this node. It stays null until a hit, so the default '\0' in
        /// _LastCheckedChar never returns a stale child.
        /// </summary>
        private PartialTemplates _LastTemplates;

        public PartialTemplates(TemplateList templates, LanguageDynamicLists languageDynamicLists)
        {
            _Templates = new TemplateContainerList();
            Load(templates, languageDynamicLists);
        }

        /// <summary>
        /// Child-node constructor: it records the edge character and seeds the container with the
        /// template that caused the node to be created.
        /// </summary>
        private PartialTemplates(char ch, Template template)
        {
            _Ch = ch;
            _Templates = new TemplateContainerList();
            AddTemplate(template);
        }

        public void Clear()
        {
            if (_InnerList != null)
            {
                foreach (PartialTemplates ctl in _InnerList.Values)
                {
                    if (ctl != null)
                    {
                        ctl.Clear();
                    }
                }
                _InnerList.Clear();

            }
            _AsciiCharsContains.SetAll(false);
            _InnerList = null;
            if(_Templates != null)
                _Templates.Clear();
            _Templates = null;
        }

        /// <summary>
        /// Returns the container of the node reached after the last character, that is, the
        /// templates whose stored key has templateName as a prefix. An empty name, or a root with
        /// no children, gives null rather than the root's own list. Characters are compared exactly
        /// as passed, while case-insensitive templates are stored under lowercase keys.
        /// </summary>
        public TemplateContainerList Get(string templateName)
        {
            if ((string.IsNullOrEmpty(templateName)) || (_InnerList == null))
            {
                return null;
            }

            PartialTemplates ctl = this;
            for (int i = 0; i < templateName.Length; ++i)
            {
                ctl = ctl.GetByChar(templateName[i]);
                if (ctl == null)
                {
                    return null;
                }
            }
            return ctl._Templates;
        }

        private void AddPartialTemplates(PartialTemplates ctl)
        {
            if (ctl == null)
            {
                return;
            }
            if (_InnerList == null)
            {
                _InnerList = new Dictionary<char, PartialTemplates>();
            }

            char ch = ctl._Ch;
            if (((ch >= 'a') && (ch <= 'z')) || ((ch >= 'A') && (ch <= 'Z')))
            {
                _AsciiCharsContains.Set((int)ch, true);
            }

            // Dictionary.Add throws on a repeated key. GetOrCreateChildList only gets here after
            // GetByChar found no child for this character.
            _InnerList.Add(ctl._Ch, ctl);
        }

        private PartialTemplates GetByChar(char ch)
        {
            if (_InnerList == null)
            {
                return null;
            }

            if ((ch == _LastCheckedChar) && (_LastTemplates != null))
            {
                return _LastTemplates;
            }

            bool isNotAscii = true;
            bool containsAscii = false;

            // Example: a child 'q' sets bit 113, so looking up 'Q' reads bit 81, finds it clear
            // and returns null at once. Digits and other non-letters skip the bitmap and go
            // straight to ContainsKey.
            if (((ch >= 'a') && (ch <= 'z')) || ((ch >= 'A') && (ch <= 'Z')))
            {
                isNotAscii = false;
                containsAscii = _AsciiCharsContains.Get((int)ch);
                if (containsAscii == false)
                {
                    return null;
                }
            }
            if ((isNotAscii == true || containsAscii == true) && _InnerList.ContainsKey(ch))
            {
                _LastCheckedChar = ch;
                _LastTemplates = _InnerList[ch];
                return _LastTemplates;
            }

            return null;
            
        }

        private PartialTemplates GetOrCreateChildList(char ch, Template template)
        {
            // Each step both moves down one level and records the template on that node, so every
            // prefix node of a key lists the template.
            PartialTemplates ctl = GetByChar(ch);
            if (ctl == null)
            {
                ctl = new PartialTemplates(ch, template);
                AddPartialTemplates(ctl);
            }
            else
            {
                ctl.AddTemplate(template);
            }
            return ctl;
        }

        private void AddTemplate(Template template)
        {
            // Repeats are ignored, so a template reached through several keys, such as a regex
            // template's dynamic names, appears only once per node.
            if (_Templates.ContainsKey(template))
            {
                return;
            }
            _Templates.Add(template);
        }

        private void Load(TemplateList list, LanguageDynamicLists languageDynamicLists)
        {
            if (list == null)
            {
                return;
            }
            int count = list.Count;
            for (int i = 0; i < count; ++i)
            {
                LoadTemplate(list[i], languageDynamicLists);
            }
        }

        private void LoadTemplate(Template template, LanguageDynamicLists languageDynamicLists)
        {
            if (IsIncorrectTemplate(template))
            {
                return;
            }

            // For a regex template, the whole content string is added first. Each dynamic name is
            // then added beneath the node where that content ends, so dynamic names extend the
            // content prefix.
            if (template.MatchType == TemplateMatchType.Regex)
            {
                DynamicTemplateContentList dynamicTemplateContentList = new DynamicTemplateContentList();
                string allTemplateContent = dynamicTemplateContentList.AddSourceTemplate(template, languageDynamicLists);
                PartialTemplates subLeaf = AddTemplate(this, allTemplateContent, template, true);
                foreach (DynamicTemplateContent dynamicTemplateContent in dynamicTemplateContentList)
                {
                    AddTemplate(subLeaf, dynamicTemplateContent.Name, template, true);
                }
            }
            else
            {
                AddTemplate(this, template.Name, template, false);
            }
        }

        private bool IsIncorrectTemplate(Template template)
        {
            // Null templates, empty names and names starting with '#' are never indexed.
            return (template == null) || (string.IsNullOrEmpty(template.Name)) || (template.Name[0] == '#');
        }

        private PartialTemplates AddTemplate(PartialTemplates ctl, string name, Template template, bool addWholeTemplate)
        {
            // An empty name returns this instance, which is the root when called from
            // LoadTemplate, so the dynamic names then attach at the root. A null name returns
            // null.
            if (name == string.Empty)
                return this;
            if (name == null)
                return null;
            int length = name.Length;
            if (addWholeTemplate == false)
            {
                // Plain templates drop their last character. Example: "fore" creates or extends
                // nodes f, fo and for, so Get("for") finds it but Get("fore") does not unless
                // another key continues past it.
                length--;
            }
            for (int i = 0; i < length; ++i)
            {
                char ch = name[i];
                // For case-insensitive templates every character is lowered. char.ToLower leaves
                // non-letters unchanged.
                if ((template.CaseSensitiveName == false) && char.IsLower(ch) == false)
                {
                    ch = char.ToLower(ch);
                }
                ctl = ctl.GetOrCreateChildList(ch, template);
            }
            return ctl;
        }
    }
}
