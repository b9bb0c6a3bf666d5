using System;
using System.Collections.Generic;

namespace CR_TrainingWindow
{
    class MaxNameBuilder
    {
        /// <summary>
        /// Returns the completions of typedPart, collected into a TemplateMaxName tree, or null
        /// when there are no template bits.
        /// </summary>
        public static List<string> GetMaxNames(string typedPart, TemplateBits templateBits)
        {
            TemplateMaxName  maxName = GetRoot(typedPart, templateBits);
            if (maxName == null)
                return null;

            return maxName.GetMaxNames(typedPart);
        }

        /// <summary>
        /// Walks the bits in order and keeps one element for each way the text so far can match. A
        /// dynamic bit forks one element per mnemonic. The walk stops early when no element can
        /// take the next bit, and returns what was built up to that point. Each element left at
        /// the end ends a name at its node.
        /// </summary>
        private static TemplateMaxName GetRoot(string typedPart, TemplateBits templateBits)
        {
            if (templateBits == null)
                return null;

            TemplateMaxName root = new TemplateMaxName();
            List<MaxNameElement> roots = new List<MaxNameElement>() { new MaxNameElement(typedPart, root) };
            foreach (TemplateBit tb in templateBits)
            {
                List<MaxNameElement> letters = new List<MaxNameElement>();
                foreach (var cParent in roots)
                {
                    List<MaxNameBuilder.MaxNameElement> childs = cParent.AddTemplateBit(tb);
                    if (childs != null)
                        letters.AddRange(childs);
                }

                if (letters.Count == 0)
                    break;

                roots.Clear();
                roots.AddRange(letters);
            }
            foreach (var end in roots)
                end.EndName();
            return root;
        }

        #region helpers
        /// <summary>
        /// One match path: the typed text not yet matched and the tree node reached so far.
        /// </summary>
        private class MaxNameElement
        {
            string typedPart;
            TemplateMaxName maxName;
            public MaxNameElement(string typedPart, TemplateMaxName maxName)
            {
                this.typedPart = typedPart;
                this.maxName = maxName;
            }
            
            public void EndName()
            {
                maxName.EndName();
            }

            public List<MaxNameElement> AddTemplateBit(TemplateBit tb)
            {
                if (tb.IsDynamic)
                    return AddDynamicPart(tb);
                return AddSolidPart(tb);
            }
            public List<MaxNameElement> AddDynamicPart(TemplateBit tb)
            {
                if (tb == null || tb.Mnemonics == null || tb.Mnemonics.Count == 0)
                    return null;

                List<MaxNameElement> childList = new List<MaxNameElement>();

                foreach (var mnemonic in tb.Mnemonics)
                {
                    MaxNameElement child = this.AddPart(typedPart, mnemonic.Mnemonic, tb.IsCaseSensitive);
                    if (child != null)
                        childList.Add(child);
                }
                return childList;
            }
            public List<MaxNameElement> AddSolidPart(TemplateBit tb)
            {
                if (tb == null)
                    return null;

                MaxNameElement child = this.AddPart(typedPart, tb.BitName, tb.IsCaseSensitive);
                if (child == null)
                    return null;

                return new List<MaxNameElement>() { child };
            }

            /// <summary>
            /// Characters of bitName that fall inside the typed text must match it. Characters past
            /// the typed text are added as child nodes. Example: typed "fo" against bit "for"
            /// matches f and o, adds r, and leaves nothing typed. Typed "forx" against "for" adds
            /// no nodes and leaves "x".
            /// </summary>
            private MaxNameElement AddPart(string typedPart, string bitName, bool isCaseSensitivity)
            {
                if (maxName == null || maxName.WasLocked)
                    return null;
                if (string.IsNullOrEmpty(bitName))
                    return null;

                // With no typed text left to match, the whole bit name is added as one template
                // name.
                if (string.IsNullOrEmpty(typedPart))
                {
                    var mn = maxName.AddTemplateName(bitName);
                    if (mn == null || mn.WasLocked)
                        return null;
                    return new MaxNameElement(typedPart, mn);
                }

                var newParent = maxName;
                for (int i = 0; i < bitName.Length; i++)
                {
                    if (i < typedPart.Length)
                    {
                        char ch1 = bitName[i];
                        char ch2 = typedPart[i];
                        if (!isCaseSensitivity)
                        {
                            ch1 = Char.ToLower(ch1);
                            ch2 = Char.ToLower(ch2);
                        }

                        if (ch1 != ch2)
                            return null;
                    }
                    else
                    {
                        // A locked node ends this path.
                        if (newParent == null || newParent.WasLocked)
                            return null;
                        newParent = newParent.AddChild(bitName[i]);
                    }
                }

                if (newParent == null || newParent.WasLocked)
                    return null;

                if (bitName.Length < typedPart.Length)
                    typedPart = typedPart.Substring(bitName.Length);
                else
                    typedPart = null;

                return new MaxNameElement(typedPart, newParent);
            }
        }
        #endregion
    }
}
