/*
 * Builds a case-insensitive regex from a user's wildcard mask and pairs it with a camel-case
 * filter, so a name passes when either one accepts it. Init must run before IsFiltered: the
 * constructor sets only the filter string and leaves the regex and camel-case filter unset. In the
 * mask every regex metacharacter is escaped except '*', which becomes "(.*)".
 */
namespace CR_DecompilerUI
{
    using DevExpress.CodeRush.Core;
    using System;
    using System.Text.RegularExpressions;

    public class CStringFilter
    {
        private CamelCaseFilter _CamelCaseFilter;
        private string _FilterMask;
        private string _FilterStr;
        private Regex _Reg;

        public CStringFilter()
        {
            this._FilterStr = "*";
        }

        /// <summary>
        /// Accepts digits and upper-case letters; lower-case letters, spaces and punctuation fail.
        /// </summary>
        private static bool CanUseInUpperCaseMask(char ch)
        {
            return (char.IsDigit(ch) || (char.IsLetter(ch) && char.IsUpper(ch)));
        }

        /// <summary>
        /// Returns the text unchanged when every character passes CanUseInUpperCaseMask, and an
        /// empty string otherwise or on null or empty input: "ABC1" stays, "AbC" gives "".
        /// </summary>
        private string GetNameUpperCaseMask(string text)
        {
            string str = string.Empty;
            if (string.IsNullOrEmpty(text))
            {
                return str;
            }
            for (int i = 0; i < text.Length; i++)
            {
                if (!CanUseInUpperCaseMask(text[i]))
                {
                    return string.Empty;
                }
            }
            return text;
        }

        private bool GetMatchResult(string name, out MatchCollection matchColl)
        {
            return this.GetMatchResult(name, this._FilterMask, out matchColl);
        }

        /// <summary>
        /// The mask is only checked for being non-empty; the match itself runs through the regex
        /// Init built. Any exception yields false with a null match set.
        /// </summary>
        private bool GetMatchResult(string name, string mask, out MatchCollection matchColl)
        {
            matchColl = null;
            if (string.IsNullOrEmpty(mask))
            {
                return false;
            }
            try
            {
                Match match = this._Reg.Match(name);
                if (match.Success)
                {
                    matchColl = this._Reg.Matches(name);
                }
                return match.Success;
            }
            catch
            {
                matchColl = null;
                return false;
            }
        }

        public bool Init(string mask)
        {
            try
            {
                // Example: "Foo.Bar*" becomes "Foo\.Bar*" here and "Foo\.Bar(.*)" below; the
                // pattern is unanchored, so it can match anywhere in a name.
                this._FilterStr = this.ReduceNoise(mask);
                if (this._FilterStr == string.Empty)
                {
                    this._FilterStr = "*";
                }
                this._FilterMask = this._FilterStr.Replace("*", "(.*)");
                this._FilterMask = this._FilterMask.Trim();
                // The camel-case filter gets the raw mask, not the escaped one. If the Regex
                // constructor throws, the fields set above keep their new values and false is
                // returned.
                this._CamelCaseFilter = new CamelCaseFilter(mask, false);
                this._Reg = new Regex(this._FilterMask, RegexOptions.IgnoreCase);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool IsFiltered(string text, string upperCaseLetters, out MatchCollection matchColl, out bool hasUpperCaseMatch)
        {
            matchColl = null;
            hasUpperCaseMatch = false;
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            hasUpperCaseMatch = this._CamelCaseFilter.Accept(upperCaseLetters, false);
            bool flag = this.GetMatchResult(text, out matchColl);
            // The non-short-circuit "|" makes the regex test run even when the camel-case test
            // already passed, so matchColl is filled whenever the regex matches.
            return (hasUpperCaseMatch | flag);
        }

        private string ReduceNoise(string text)
        {
            string str = string.Empty;
            if (string.IsNullOrEmpty(text))
            {
                return str;
            }
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                // '*' is left out of this set so it survives as the wildcard that Init expands.
                if (((ch == '\\') || (ch == '/')) || ((ch == '+') || (ch == '#')) || (((ch == '?') || (ch == '|')) || (((ch == '{') || (ch == '}')) || ((ch == '[') || (ch == ']')))) || ((((ch == '(') || (ch == ')')) || (ch == '^')) || (ch == '$')) || (ch == '.'))
                {
                    str = str + '\\' + ch;
                }
                else
                {
                    str = str + ch;
                }
            }
            return str;
        }

        public CamelCaseFilter CamelCaseFilter
        {
            get
            {
                return this._CamelCaseFilter;
            }
        }
    }
}
