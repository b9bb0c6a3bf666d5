/*
 * Sorting rule that orders enum members by the numeric value of their initializer. ParseNumber
 * turns the initializer text into a sign flag and a ulong magnitude. CanCompare admits only
 * elements whose text parses, and CompareInternal compares the sign first, then the magnitude.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core.CodeCleanup.OrganizeMembers;
using DevExpress.CodeRush.StructuralParser;
namespace CR_CodeCleanup.Rules.OrganizeMembers.Sorting
{
    public class SortingEnumElementsByInitializerValue : SortingRule
    {
        public SortingEnumElementsByInitializerValue()
            : base()
        {
        }

        private const string STR_EnumElementsByInitializerValue = "Enum elements by initializer value";

        private bool ParseNumber(string s, out bool minus, out ulong l)
        {
            minus = false;
            s = s.ToLower();

            int start = 0;
            int end = s.Length - 1;

            // Strip an integer suffix; after lowercasing, only u, l and ul are recognized.
            if(s.EndsWith("ul")) end -= 2;
            else if (s.EndsWith("u") || s.EndsWith("l")) end--;

            if (s.StartsWith("-"))
            {
                start = 1;
                minus = true;
            }

            // Hex digits are accumulated by hand. Example: 0x1Fu lowercases to 0x1fu, drops the u,
            // and gives 1*16 + 15 = 31.
            if ((s.Length > start + 2) && (s.Substring(start, 2) == "0x"))
            {
                start += 2;
                l = 0;
                for (int i = start; i <= end; i++)
                {
                    int c = s[i] - '0';
                    if (c > 9)
                        c = ((s[i] >= 'a') && (s[i] <= 'f')) ? s[i] - 'a' + 10 : 16;
                    if ((c < 0) || (c >= 16))
                        return false;
                    l = l * 16 + (ulong)c;
                }
                return true;
            }

            return ulong.TryParse(s.Substring(start, end - start + 1), out l);
        }
        protected override int CompareInternal(LanguageElement x, LanguageElement y)
        {
            EnumElement firstElement = (EnumElement)x;
            EnumElement secondElement = (EnumElement)y;
            bool minus;
            ulong firstUlong, secondUlong;
            ParseNumber(firstElement.FirstDetail.ToString(), out minus, out firstUlong);
            bool minus2;
            ParseNumber(secondElement.FirstDetail.ToString(), out minus2, out secondUlong);

            
            // true compares above false, so negating puts a negative value before a non-negative
            // one.
            int res = (-(minus.CompareTo(minus2)));
            if (res != 0) return res;

            // Both have the same sign, and for negatives the magnitude order flips. Example: -5 vs
            // -2 gives 5.CompareTo(2) * -1 = -1, so -5 comes first.
            return firstUlong.CompareTo(secondUlong) * (minus?-1:1);
        }

        protected override bool CanCompare(LanguageElement element)
        {
            bool minus;
            ulong u;
            return (element is EnumElement) && (element.FirstDetail != null) && ParseNumber(element.FirstDetail.ToString(), out minus, out u);
        }

        public override string Name
        {
            get { return STR_EnumElementsByInitializerValue; }
        }

        public override List<CriteriaScope> Scopes { get { return _Scopes; } }

        private List<CriteriaScope> _Scopes = new List<CriteriaScope>() {CriteriaScope.Enums};

    }
}
