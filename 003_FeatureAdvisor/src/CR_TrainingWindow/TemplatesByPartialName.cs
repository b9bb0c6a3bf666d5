/*
 * Builds up a partial template name one character at a time, together with the templates that name
 * leads to. AddTemplates copies in a dictionary's keys. HasSameTemplates checks only whether a
 * TemplateCharItem has the same template count.
 */
using System.Collections.Generic;
using System.Text;
using DevExpress.CodeRush.Core;

namespace CR_TrainingWindow
{
    public class TemplatesByPartialName
    {
        StringBuilder _PartialName;
        List<Template> _Templates;

        public TemplatesByPartialName(string partialName)
        {
            _PartialName = new StringBuilder();

            // A null or empty start leaves the builder empty, so GetName gives "" rather than
            // null.
            if (!string.IsNullOrEmpty(partialName))
            {
                _PartialName.Append(partialName);
            }
        }

        /// <summary>
        /// Compares counts only, so any two sets of three templates match; a null item gives false.
        /// </summary>
        internal bool HasSameTemplates(TemplateCharItem tci)
        {
            if (tci == null)
            {
                return false;
            }

            return (tci.TemplatesCount == TemplatesCount);
        }

        internal string GetName()
        {
            if (_PartialName == null)
            {
                return null;
            }

            return _PartialName.ToString();
        }

        /// <summary>
        /// Copies only the keys and ignores the values. Keys are appended across calls without
        /// removing duplicates. The list is created only when a non-null dictionary arrives.
        /// </summary>
        public void AddTemplates(Dictionary<Template, Template> templates)
        {
            if (templates == null)
            {
                return;
            }

            Dictionary<Template, Template>.KeyCollection keys = templates.Keys;
            if (keys == null)
            {
                return;
            }

            if (_Templates == null)
            {
                _Templates = new List<Template>();
            }

            foreach (Template template in keys)
            {
                _Templates.Add(template);
            }
        }

        public void AddChar(char ch)
        {
            _PartialName.Append(ch);
        }

        public List<Template> Templates
        {
            get { return _Templates; }
        }

        /// <summary>
        /// Zero when no templates were added, so callers need not check Templates for null.
        /// </summary>
        public int TemplatesCount
        {
            get
            {
                if (_Templates == null)
                {
                    return 0;
                }

                return _Templates.Count;
            }
        }
    }
}
