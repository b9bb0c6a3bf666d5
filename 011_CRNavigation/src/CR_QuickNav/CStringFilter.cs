/*
 * Builds a case-insensitive wildcard matcher from a mask the user types and tests names against
 * it, next to a camel-case matcher built from the same mask. Init escapes regex metacharacters
 * except '*', turns each '*' into '(.*)' and compiles the result. IsFiltered then reports exact,
 * prefix, regex and camel-case matches through its out flags. Init must run before IsFiltered,
 * because the regex and the camel-case filter are only created there.
 */
using System;
using System.Text.RegularExpressions;

using DevExpress.CodeRush.Core;

namespace CR_QuickNav
{
  public class CStringFilter
  {
    #region Fields

    private string _FilterStr;
    private string _FilterMask;
    private Regex _RegEx;
    private CamelCaseFilter _CamelCaseFilter;

    #endregion
    
    #region Constructor
    
    public CStringFilter ()
    {
      _FilterStr = "*";
      _RegEx = null;
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Puts a backslash before each regex metacharacter but leaves '*' alone so it can become a
    /// wildcard; for example "a.b*" becomes "a\.b*". Null or empty text gives an empty string.
    /// </summary>
    private string ReduceNoise (string text)
    {
      string result = string.Empty;
      if (CodeRush.StrUtil.IsNullOrEmpty (text))
        return result;
      for (int i = 0; i < text.Length; i++){
        char ch = text[i];
        if (ch == '\\' || ch == '/' || ch == '+' || ch == '#' || ch == '?' || ch == '|' || 
          ch == '{' || ch == '}' || ch == '[' || ch == ']' || ch == '(' || ch == ')' ||
          ch == '^' || ch == '$' || ch == '.')
          result += "\\" + ch;
        else
          result += ch;
      }
      return result;
    }

    private static bool CanUseInUpperCaseMask (char ch)
    {
      return char.IsDigit (ch) || char.IsLetter (ch) && char.IsUpper (ch);
    }

    private string GetFirstUpperCaseLetter (string text)
    {
      if (CodeRush.StrUtil.IsNullOrEmpty (text))
        return string.Empty;

      for (int i = 0; i < text.Length; i++){
        char ch = text[i];
        if (CanUseInUpperCaseMask (ch))
          return ch.ToString ();
      }

      return string.Empty;
    }

    private bool GetMatchResult (string name, out MatchCollection matchColl)
    {
      matchColl = null;

      // Before Init the mask is unset, so this returns false for every name.
      if (CodeRush.StrUtil.IsNullOrEmpty (_FilterMask))
        return false;

      try{
        Match match = _RegEx.Match (name);
        if (match.Success)
          matchColl = _RegEx.Matches (name);
        return match.Success;
      }
      catch{
        matchColl = null;
        return false;
      }
    }

    #endregion Private methods

    #region Public methods

    /// <summary>
    /// Any failure, such as a pattern the Regex constructor rejects, returns false, and some fields
    /// may already have been updated. An empty mask becomes "*", so "" gives the pattern "(.*)",
    /// which matches every name. The camel-case filter gets the raw mask, not the escaped one.
    /// </summary>
    public bool Init (string mask)
    {
      try {
        _FilterStr = ReduceNoise(mask);
        if (_FilterStr == string.Empty)
          _FilterStr = "*";
        _FilterMask = _FilterStr.Replace("*", "(.*)");
        _FilterMask = _FilterMask.Trim();
        _CamelCaseFilter = new CamelCaseFilter(mask, true);
        _RegEx = new Regex(_FilterMask, RegexOptions.IgnoreCase);
        return true;
      } catch {
        return false;
      }
    }

    public bool IsFiltered (string text, string upperCaseLetters, out MatchCollection matchColl,
                            out bool hasEqualName, out bool nameStartsWithSameText, out bool hasNameMatch, 
                            out bool hasEqualUpperCase, out bool hasEqualUpperCaseFirstLetter, out bool hasUpperCaseMatch)
    {
      matchColl = null;
      hasEqualName = false;
      nameStartsWithSameText = false;
      hasNameMatch = false;
      hasEqualUpperCase = false;
      hasEqualUpperCaseFirstLetter = false;
      hasUpperCaseMatch = false;

      if (CodeRush.StrUtil.IsNullOrEmpty (text))
        return false;

      // Regex.Unescape undoes ReduceNoise, so the exact-name comparison sees the text as typed;
      // for example "a\.b" goes back to "a.b".
      string plainFilterStr = Regex.Unescape (_FilterStr);
      hasEqualName = string.Compare (text, plainFilterStr, StringComparison.CurrentCultureIgnoreCase) == 0;
      // This uses the unescaped filter string, but a mask containing '*' will almost never
      // match as a prefix.
      nameStartsWithSameText = text.StartsWith (plainFilterStr, StringComparison.InvariantCultureIgnoreCase);
      hasNameMatch = GetMatchResult (text, out matchColl);
      hasUpperCaseMatch = _CamelCaseFilter.Accept (upperCaseLetters, true, out hasEqualUpperCase, out hasEqualUpperCaseFirstLetter);
      // True when either the regex test or the camel-case test matched; both have already run, so
      // every out flag is set.
      return hasUpperCaseMatch | hasNameMatch;
    }

    public CamelCaseFilter CamelCaseFilter
    {
      get { return _CamelCaseFilter; }
    }

    #endregion
  }
}
