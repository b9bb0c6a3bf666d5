/*
 * Pairs a mnemonic name with the list variable it filled; GetCloned copies both fields into a new
 * pair.
 */
namespace CR_Templates
{
    class MnemonicPair
    {
        string _MnemonicName;
        string _ListName;
        /// <summary>
        /// Takes the mnemonic first and the list name second; DynamicTemplateContent passes its
        /// arguments in that order.
        /// </summary>
        public MnemonicPair(string mnemonicName, string listName)
        {
            _MnemonicName = mnemonicName;
            _ListName = listName;
        }

        public string ListName
        {
            get { return _ListName; }
        }

        public string MnemonicName
        {
            get { return _MnemonicName; }
        }

        public MnemonicPair GetCloned()
        {
            return new MnemonicPair(_MnemonicName, _ListName);
        }
    }
}
