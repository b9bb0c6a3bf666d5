/*
 * Holds one expansion of a template name while its ?list? placeholders are replaced by concrete
 * mnemonic names, and records which mnemonic filled which list variable. AddMnemonic both records
 * the pair and rewrites the name. GetCloned copies the pair list, so each expansion branch can
 * grow on its own without touching the others.
 */
using System.Collections.Generic;

namespace CR_Templates
{
    class DynamicTemplateContent
    {
        string _Name;
        /// <summary>
        /// Null until the first AddMnemonic, and kept in the order the pairs were added.
        /// </summary>
        List<MnemonicPair> _MnemonicPair;

        public DynamicTemplateContent(string name)
        {
            _Name = name;
        }

        public void AddMnemonic(string listVarName, string mnemonicName)
        {
            if (_MnemonicPair == null)
            {
                _MnemonicPair = new List<MnemonicPair>();
            }

            _MnemonicPair.Add(new MnemonicPair(mnemonicName, listVarName));

            // Replaces every occurrence of the placeholder: name "?Type?v" with listVarName "Type"
            // and mnemonic "i" becomes "iv".
            _Name = _Name.Replace("?" + listVarName + "?", mnemonicName);
        }

        /// <summary>
        /// Returns null both when there is no list and when the list is empty, so a clone never
        /// holds an empty list.
        /// </summary>
        List<MnemonicPair> GetClonedMnemonicPairs()
        {
            if (_MnemonicPair == null)
            {
                return null;
            }
            if (_MnemonicPair.Count == 0)
            {
                return null;
            }

            List<MnemonicPair> result = new List<MnemonicPair>();

            foreach (MnemonicPair item in _MnemonicPair)
            {
                result.Add(item.GetCloned());
            }

            return result;
        }

        public DynamicTemplateContent GetCloned()
        {
            DynamicTemplateContent cloned = new DynamicTemplateContent(Name);
            cloned._MnemonicPair = GetClonedMnemonicPairs();

            return cloned;
        }

        public string Name
        {
            get { return _Name; }
        }
    }
}
