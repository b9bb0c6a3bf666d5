/*
 * Turns a wildcard filter such as "F*I.cs" and a date range into regular expressions, then tests
 * paths against them. Init must build the masks before IsFiltered uses them, and the constructor
 * does this with "*.*" and an unbounded range. A path passes when its name matches either the
 * case-insensitive name mask or the case-sensitive capital-letter mask, its extension matches the
 * extension mask, and its access time lies in the range. The match collections found along the way
 * are handed back through out parameters.
 */
using System;
using System.Text.RegularExpressions;
using DevExpress.CodeRush.Core;

namespace CR_RecentFiles
{
    public class FileItemFilter
    {
        string _FilterStr;
        string _NameMask;
        string _NameUpperCaseMask;
        string _ExtMask;
        string _DefaultExt = "*";
        DateTime _StartDate;
        DateTime _EndDate;

        public FileItemFilter()
        {
            Init();
        }

        /// <summary>
        /// Puts a backslash before regex metacharacters so they match literally, and leaves '*'
        /// alone for the callers to turn into a wildcard. For example, "a.b" becomes "a\.b".
        /// </summary>
        string ReduceNoise(string text)
        {
            using (SharedStringBuilder ssb = CodeRush.StrUtil.GetSharedStringBuilder())
            {
                for (int i = 0; i < text.Length; i++)
                {
                    char c = text[i];
                    if (c == '\\' || c == '/' || c == '+' || c == '#' || c == '?' || c == '|' || c == '{' || c == '}' || c == '[' || c == ']' || c == '(' || c == ')' || c == '^' || c == '$' || c == '.')
                    {
                        ssb.Append('\\');
                        ssb.Append(c);
                    }
                    else
                        ssb.Append(c);
                }
                return ssb.ToString();
            }
        }

        /// <summary>
        /// An empty extension falls back to DefaultExt. The default "*" becomes "(.*)", which
        /// matches any extension, even an empty one.
        /// </summary>
        string GetExtMask(string extension)
        {
            if (extension == null || extension == string.Empty)
                extension = _DefaultExt;

            return ReduceNoise(extension).Replace("*", "(.*)");
        }

        string GetNameMask(string fileName)
        {
            return ReduceNoise(fileName).Replace("*", "(.*)");
        }

        /// <summary>
        /// Builds a subsequence pattern only when the text is all capitals and digits. "FI" becomes
        /// ".*F.*I", which matches "FileItem" case-sensitively. Any other text gives an empty mask,
        /// which never matches.
        /// </summary>
        string GetNameUpperCaseMask(string fileName)
        {
            string text = ReduceNoise(fileName);
            if (!CanUseUpperCaseFilter(text))
                return string.Empty;

            string result = string.Empty;
            for (int i = 0; i < text.Length; i++)
            {
                result += string.Format(".*{0}", text[i]);
            }
            return result;
        }

        /// <summary>
        /// The masks are not anchored, so a match anywhere in the name counts: the mask "Item"
        /// accepts "FileItem". An empty mask fails and leaves the collection null, and on success
        /// every match is collected.
        /// </summary>
        bool GetMutchResult(string name, string mask, RegexOptions options, out MatchCollection matchColl)
        {
            matchColl = null;
            if (CodeRush.StrUtil.IsNullOrEmpty(mask))
                return false;

            Regex regEx = new Regex(mask, options);
            Match match = regEx.Match(name);
            if (match.Success)
                matchColl = regEx.Matches(name);
            return match.Success;
        }

        bool GetUpperCaseNameMatchResult(string name, out MatchCollection upperCaseNameMatchColl)
        {
            return GetMutchResult(name, _NameUpperCaseMask, RegexOptions.None, out upperCaseNameMatchColl);
        }

        bool GetNameMatchResult(string name, out MatchCollection nameMatchColl)
        {
            return GetMutchResult(name, _NameMask, RegexOptions.IgnoreCase, out nameMatchColl);
        }

        /// <summary>
        /// Both tests run before the OR, so both match collections are filled even when the first
        /// test already passes.
        /// </summary>
        bool GetNameFilterResult(string fullName, out MatchCollection nameMatchColl, out MatchCollection upperCaseNameMatchColl)
        {
            string name = System.IO.Path.GetFileNameWithoutExtension(fullName);
            bool b = GetUpperCaseNameMatchResult(name, out upperCaseNameMatchColl);
            bool a = GetNameMatchResult(name, out nameMatchColl);
            return b || a;
        }

        bool GetExtFilterResult(string fileName, out MatchCollection extMatchCol)
        {
            string ext = System.IO.Path.GetExtension(fileName);
            ext = ext.Replace(".", "");
            return GetMutchResult(ext, _ExtMask, RegexOptions.IgnoreCase, out extMatchCol);
        }

        bool GetDateFilterResult(DateTime accessTime)
        {
            bool result = false;
            try
            {
                result = (accessTime >= _StartDate && accessTime <= _EndDate);
            }
            catch { }
            return result;
        }

        public void Init()
        {
            Init("*.*", DateTime.MinValue, DateTime.MaxValue);
        }

        /// <summary>
        /// Splits at the first dot, so "a.b.c" gives the extension mask "b\.c". The text before the
        /// dot is the name wildcard, and an empty name means "*". Without a dot the whole string is
        /// the name and DefaultExt supplies the extension. An empty string becomes "*." plus
        /// DefaultExt, and a null string fails at the length check.
        /// </summary>
        public void Init(string filterStr)
        {
            _FilterStr = filterStr;
            if (FilterStr.Length == 0)
                _FilterStr = "*." + DefaultExt;

            int dotPos = _FilterStr.IndexOf(".");
            if (dotPos > -1)
            {
                _ExtMask = _FilterStr.Substring(dotPos + 1, FilterStr.Length - dotPos - 1);
                _ExtMask = GetExtMask(_ExtMask);

                string fileName = FilterStr.Substring(0, dotPos);
                if (fileName.Length == 0)
                    fileName = "*";
                _NameMask = GetNameMask(fileName);
                _NameUpperCaseMask = GetNameUpperCaseMask(fileName);
            }
            else
            {
                _ExtMask = GetExtMask(DefaultExt);
                _NameMask = GetNameMask(FilterStr);
                _NameUpperCaseMask = GetNameUpperCaseMask(FilterStr);
            }
        }

        /// <summary>
        /// An end date not within a day of DateTime.MaxValue is moved one day later, so an end
        /// given as midnight still admits access times during that day. The guard keeps AddDays
        /// from overflowing past MaxValue.
        /// </summary>
        public void Init(DateTime startDate, DateTime endDate)
        {
            _StartDate = startDate;
            _EndDate = endDate;
            if (_EndDate < DateTime.MaxValue.AddDays(-1))
                _EndDate = _EndDate.AddDays(1);
        }

        public void Init(string filterStr, DateTime startDate, DateTime endDate)
        {
            Init(filterStr);
            Init(startDate, endDate);
        }

        /// <summary>
        /// Returns true when the file passes every filter. The outs start as null because the
        /// &amp;&amp; chain short-circuits: when the name test fails, the extension and date tests
        /// are skipped and extMatchColl stays null.
        /// </summary>
        public bool IsFiltered(string fileName, DateTime accessTime, out MatchCollection nameMatchColl, out MatchCollection upperNameMatchColl, out MatchCollection extMatchColl)
        {
            upperNameMatchColl = null;
            nameMatchColl = null;
            extMatchColl = null;
            return GetNameFilterResult(fileName, out nameMatchColl, out upperNameMatchColl) && GetExtFilterResult(fileName, out extMatchColl) && GetDateFilterResult(accessTime);
        }

        /// <summary>
        /// True only when every character is a digit or an uppercase letter. Null or empty text
        /// gives false, and so does "F*I" because of the '*'.
        /// </summary>
        public static bool CanUseUpperCaseFilter(string text)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(text))
            {
                return false;
            }
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (!char.IsDigit(c) && (!char.IsLetter(c) || !char.IsUpper(c)))
                    return false;
            }
            return true;
        }

        public string FilterStr
        {
            get { return _FilterStr; }
        }

        public string FilterNameStr
        {
            get { return _NameMask; }
        }

        public string FilterExtStr
        {
            get { return _ExtMask; }
        }

        /// <summary>
        /// Changing this affects only later Init calls, and masks already built keep their old
        /// extension.
        /// </summary>
        public string DefaultExt
        {
            get { return _DefaultExt; }
            set { _DefaultExt = value; }
        }
    }
}
