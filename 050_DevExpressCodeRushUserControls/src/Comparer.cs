/*
 * Extracts the leading character, digits and capital letters of a name along with their positions,
 * and orders elements by how well their capitals match a typed set of capitals. UpperCaseCharInfo
 * does the extraction once, in its constructor. UpperCaseElementComparer ranks better matches as
 * greater and falls back to reversed name order.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.UserControls
{
    public class UpperCaseCharInfo
    {
        private string _Letters;
        private List<int> _Indexes;

        public UpperCaseCharInfo(string s)
        {
            _Letters = GetUpperCaseLetters(s, out _Indexes);
        }
        /// <summary>
        /// Keeps index 0 whatever it is, upper-casing it if it is lowercase, then keeps each digit
        /// and uppercase letter. For "getValue2" that gives "GV2" with indexes 0, 3 and 8; for
        /// "_fooBar" it gives "_B" with 0 and 4. Null or empty text yields an empty string and an
        /// empty list.
        /// </summary>
        private string GetUpperCaseLetters(string text, out List<int> indexes)
        {
            string result = string.Empty;
            indexes = new List<int>();
            if (string.IsNullOrEmpty(text))
                return result;
            for (int i = 0; i < text.Length; i++)
            {
                char letter = text[i];
                if (i == 0 && char.IsLower(letter))
                    letter = char.ToUpperInvariant(letter);
                if (i == 0 || char.IsDigit(letter) || (char.IsLetter(letter) && char.IsUpper(letter)))
                {
                    result += letter.ToString();
                    indexes.Add(i);
                }
            }
            return result;
        }
        public string Letters
        {
            get { return _Letters; }
        }
        public List<int> Indexes
        {
            get { return _Indexes; }
        }
    }
    public class UpperCaseElementComparer : IComparer, IComparer<IUpperCaseLettersElement>
    {
        private string _UpperCaseLetters;

        public UpperCaseElementComparer(string upperCaseLetters)
        {
            _UpperCaseLetters = upperCaseLetters;
        }

        /// <summary>
        /// Items with an upper-case match rank above those without. Among matched items, an exact
        /// letters match ranks higher, then a name whose first character equals the first typed
        /// letter. Remaining ties use res, which compares item2's name to item1's, so "Alpha"
        /// compares greater than "Beta". Either argument being null gives 0.
        /// </summary>
        public int Compare(IUpperCaseLettersElement item1, IUpperCaseLettersElement item2)
        {
            if (item1 == null || item2 == null)
                return 0;
            int res = string.Compare(item2.Name, item1.Name);
            if (item1.HasUpperCaseMatch && !item2.HasUpperCaseMatch)
                return 1;
            if (!item1.HasUpperCaseMatch && item2.HasUpperCaseMatch)
                return -1;
            if (item1.HasUpperCaseMatch && item2.HasUpperCaseMatch)
            {
                bool firstEquals = string.Compare(_UpperCaseLetters, item1.UpperCaseLetters) == 0;
                bool secondEquals = string.Compare(_UpperCaseLetters, item2.UpperCaseLetters) == 0;
                if (firstEquals && secondEquals)
                    return res;
                if (firstEquals && !secondEquals)
                    return 1;
                if (!firstEquals && secondEquals)
                    return -1;
                if (!string.IsNullOrEmpty(_UpperCaseLetters) && !string.IsNullOrEmpty(item1.Name) && !string.IsNullOrEmpty(item2.Name))
                {

                    bool first = !string.IsNullOrEmpty(item1.Name) && _UpperCaseLetters[0] == item1.Name[0];
                    bool second = !string.IsNullOrEmpty(item2.Name) && _UpperCaseLetters[0] == item2.Name[0];
                    if (first == second)
                        return res;
                    if (first && !second)
                        return 1;
                    return -1;
                }
                return res;
            }
            return res;
        }

        public int Compare(object x, object y)
        {
            // Arguments that do not implement IUpperCaseLettersElement become null and so compare
            // as equal.
            return Compare(x as IUpperCaseLettersElement, y as IUpperCaseLettersElement);
        }
    }
}
