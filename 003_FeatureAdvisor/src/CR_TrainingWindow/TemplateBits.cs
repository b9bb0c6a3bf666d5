/*
 * Splits a template name into an ordered list of TemplateBit pieces. Text between a pair of '?'
 * characters is looked up as a mnemonic list name and becomes a dynamic bit; all other text
 * becomes literal bits.
 */
using System.Collections.Generic;
using System.Text;
using DevExpress.CodeRush.Core;

namespace CR_TrainingWindow
{
    class TemplateBits : List<TemplateBit>
    {
        static bool IsDynamicListChar(char ch)
        {
            return ch == '?';
        }

        /// <summary>
        /// For "n?Type?x" this yields a literal "n", a dynamic bit from looking up "Type" in list,
        /// and a literal "x". A lookup that returns null adds no bit, and templateName must not be
        /// null.
        /// </summary>
        public static TemplateBits GetTemplateBits(string templateName, bool isCaseSensitive, MnemonicLists list)
        {
            TemplateBits res = new TemplateBits();
            StringBuilder dynamicList = null;
            StringBuilder solidPart = null;
            for (int i = 0; i < templateName.Length; i++)
            {
                char ch = templateName[i];
                if (IsDynamicListChar(ch))
                {
                    if (dynamicList == null)
                    {
                        dynamicList = new StringBuilder();
                        // Literal text seen before an opening '?' is flushed here, so the bits
                        // keep the order of the name.
                        if (solidPart != null)
                        {
                            string str = solidPart.ToString();
                            if (!string.IsNullOrEmpty(str))
                                res.Add(new TemplateBit(str, isCaseSensitive));
                            solidPart = null;
                        }
                    }
                    else
                    {
                        MnemonicContainerCollection coll = MnemonicService.GetMnemonics(dynamicList.ToString(), list);
                        if (coll != null)
                            res.Add(new TemplateBit(coll, isCaseSensitive));
                        dynamicList = null;
                    }
                }
                else
                    if (dynamicList != null)
                        dynamicList.Append(ch);
                    else
                    {
                        if (solidPart == null)
                            solidPart = new StringBuilder();
                        solidPart.Append(ch);
                    }
            }
            // Only literal text is flushed at the end. Characters after an unpaired final '?' are
            // still in dynamicList and are dropped.
            if (solidPart != null)
            {
                string str = solidPart.ToString();
                if (!string.IsNullOrEmpty(str))
                    res.Add(new TemplateBit(str, isCaseSensitive));
            }
            return res;
        }
    }
}
