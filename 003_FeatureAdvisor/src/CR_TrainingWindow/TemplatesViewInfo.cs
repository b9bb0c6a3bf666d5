/*
 * Turns the templates offered for the text typed so far into groups, one for each possible
 * continuation of that text. The constructor runs Load, which reads the typed part from the list
 * and builds a TemplateCharItem tree from every template through GetContinuations. It wraps each
 * resulting TemplatesByPartialName in a TemplateResultByName that uses the same mnemonic lists.
 * Results stays null for a null or empty list and is empty when no continuation is found.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;

namespace CR_TrainingWindow
{
    class TemplatesViewInfo
    {
        LiteTemplateList _Templates;
        MnemonicLists _Mnemonics;

        List<TemplateResultByName> _Results;

        public TemplatesViewInfo(LiteTemplateList templateList, MnemonicLists mnemonics)
        {
            _Templates = templateList;
            _Mnemonics = mnemonics;

            Load(templateList, mnemonics);
        }

        void Load(LiteTemplateList templateList, MnemonicLists mnemonics)
        {
            if (templateList == null || templateList.Count == 0)
            {
                return;
            }

            _Results = new List<TemplateResultByName>();

            string typedPart = GetTypedPart(templateList);

            List<TemplatesByPartialName> contigns = GetContinuations(templateList, typedPart, mnemonics);

            if (contigns == null)
            {
                return;
            }

            foreach (TemplatesByPartialName tpn in contigns)
            {
                if (tpn == null)
                {
                    continue;
                }

                // Each group's TemplateInfo objects are built from the group name, not from the
                // typed part read above.
                TemplateResultByName info = new TemplateResultByName(tpn.GetName());
                info.AddTemlates(tpn.Templates, mnemonics);

                _Results.Add(info);
            }
        }

        /// <summary>
        /// False for a null or empty list; true only when no template has a case-sensitive name.
        /// </summary>
        bool HasOnlyNotCaseSensitive(List<Template> templates)
        {
            if (templates == null || templates.Count == 0)
            {
                return false;
            }

            foreach (Template template in templates)
            {
                if (template.CaseSensitiveName)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Splits an input-word template into bits and adds each longest name that MaxNameBuilder
        /// builds from the typed text as a path in the tree. When the first bit is literal, its
        /// text is added once on its own, and the items returned for it are passed along with every
        /// later name. Any other template is added once under its MatchingName. An input-word
        /// template with no max names adds nothing.
        /// </summary>
        static void Load(TemplateCharItem root, Template template, string typedPart, MnemonicLists mnemonics)
        {
            if (template.MatchType == TemplateMatchType.InputWord)
            {
                TemplateBits templateBits = null;

                templateBits = TemplateBits.GetTemplateBits(template.Name, template.CaseSensitiveName, mnemonics);

                List<string> maxNames = MaxNameBuilder.GetMaxNames(typedPart, templateBits);


                if (maxNames == null || maxNames.Count == 0)
                {
                    return;
                }

                List<TemplateCharItem> firstItem = null;
                int prefixLength = 0;

                if (templateBits.Count != 0)
                {
                    TemplateBit prefix = templateBits[0];

                    if (!prefix.IsDynamic)
                    {
                        string bitName = prefix.BitName;
                        if (!string.IsNullOrEmpty(bitName))
                        {
                            prefixLength = bitName.Length;

                            firstItem = root.AddTemplateName(bitName, template);
                        }
                    }
                }


                for (int i = 0; i < maxNames.Count; i++)
                {
                    string name = maxNames[i];
                    if (prefixLength != 0)
                    {
                        // Drops as many leading characters as the literal first bit has, so prefix
                        // "fr" turns "frint" into "int". With no literal first bit, names are
                        // added whole and firstItem stays null.
                        name = name.Remove(0, prefixLength);
                    }

                    root.AddTemplateName(name, template, firstItem);
                }

                return;
            }

            root.AddTemplateName(template.MatchingName, template);
        }

        /// <summary>
        /// Returns null for a null list. Otherwise it queries the tree with the lowercased typed
        /// text and, when the typed text has capitals, queries again with the text as typed. "Fo"
        /// queries "fo" and then "Fo", while "fo" queries once. Groups from both queries are joined
        /// without merging, and typedPart must not be null.
        /// </summary>
        internal static List<TemplatesByPartialName> GetContinuations(List<Template> templateList, string typedPart, MnemonicLists mnemonics)
        {
            if (templateList == null)
            {
                return null;
            }

            TemplateCharItem root = new TemplateCharItem();

            foreach (Template template in templateList)
            {
                Load(root, template, typedPart, mnemonics);
            }

            List<TemplatesByPartialName> result;

            result = root.GetTemplateNames(typedPart.ToLower());

            if (typedPart != typedPart.ToLower())
            {
                List<TemplatesByPartialName> upstr = root.GetTemplateNames(typedPart);
                if (result != null && upstr != null)
                {
                    result.AddRange(upstr);
                }
                else if (result == null)
                {
                    result = upstr;
                }
            }

            return result;
        }


        public bool IsLoading
        {
            // False when there is no list; otherwise the list's own loading flag.
            get
            {
                if (_Templates == null)
                {
                    return false;
                }

                return _Templates.IsLoading;
            }
        }

        public bool HasOfferTemplates
        {
            // True only for a non-null, non-empty list, which is the same case in which Load
            // builds Results.
            get
            {
                return (_Templates != null && _Templates.Count != 0);
            }
        }

        public List<TemplateResultByName> Results
        {
            get { return _Results; }
        }

        string GetTypedPart(LiteTemplateList list)
        {
            if (list == null)
            {
                return string.Empty;
            }

            return list.PartialName;
        }

        public MnemonicLists Mnemonics
        {
            get { return _Mnemonics; }
        }

        public string TypedPart
        {
            // Read from the list on every call rather than stored; it is empty when there is no
            // list.
            get
            {
                if (_Templates == null)
                {
                    return string.Empty;
                }

                return _Templates.PartialName;
            }
        }
    }
}
