/*
 * Runs regular expressions whose patterns and replacement strings may contain named aliases,
 * expanding each alias into regex text before the call reaches System.Text.RegularExpressions.
 * ReplaceRegexAliases makes up to four passes with a fresh AliasReplacer, one per alias
 * collection. Earlier passes keep aliases they cannot resolve so later passes can resolve them,
 * and the last pass either discards or throws. The handler attached to the replacer turns a
 * numbered alias into a named capture group. ReplaceRegexReplacement turns the same numbered alias
 * into a "${...}" back-reference to that group. Every match, replace and split call, and the
 * IsMatch calls once their inputs are non-empty, runs through ThreadHelper.WithTimeout with a
 * limit of 500.
 */
using System;
using System.Text.RegularExpressions;

using DevExpress.CodeRush.Common;


using DevExpress.CodeRush.Diagnostics.RegEx;

namespace DevExpress.CodeRush.Core
{
    public sealed class RegExServices : Service, IRegExEngine
    {
        /// <summary>
        /// The language-specific collections are never created here, so they stay null until
        /// assigned through their properties; ReplaceRegexAliases skips a null one.
        /// </summary>
        AliasCollection _Aliases, _AliasesLang, _SystemAliases, _SystemAliasesLang;
        /// <summary>
        /// Held in a field only while a ReplaceRegexAliases or ReplaceRegexReplacement call is
        /// running, so the event handlers can reach the active replacer's collection and
        /// delimiters; it is null at all other times.
        /// </summary>
        AliasReplacer _Replacer;

        /// <summary>
        /// Static engine that GetAliases and GetSystemAliases delegate to when it is set.
        /// </summary>
        internal static IRegExEngine Engine
        {
            get { return _Engine; }
            set
            {
                // The engine can be set only once while non-null. Assigning null is always
                // allowed, and a new engine can be set after that.
                if (_Engine != null && value != null)
                    throw new InvalidOperationException("RegExServices.Engine is already set.");
                _Engine = value;
            }
        }
        static IRegExEngine _Engine;
        internal RegExServices() { }
        /// <summary>
        /// Builds pattern text for one alias. A trailing index turns the expansion into a named
        /// group. For example, "Ident2" with expansion R gives "(?&lt;Ident2&gt;R)", and "Ident‡x"
        /// gives "(?&lt;CRInternalIdentx&gt;R)", which is the same group name that
        /// ehRegExReplaceHandler refers to.
        /// </summary>
        void ehRegExAliasHandler(string name, AliasReplaceOption option, out string value)
        {
            string AliasName = name;
            string sNamedGroup = "";
            string sXmlNamespace = "";

            // Chew off any trailing numbers;
            int iNumberingDelimiter = AliasName.IndexOf("‡");
            // Text after the ‡ delimiter is the index, and group names built from it get the
            // CRInternal prefix. Without the delimiter, any run of trailing digits becomes the
            // index instead.
            if (iNumberingDelimiter >= 0)
            {
                sNamedGroup = AliasName.Substring(iNumberingDelimiter + 1);
                AliasName = AliasName.Substring(0, iNumberingDelimiter);
                sXmlNamespace = "CRInternal";
            }
            else
                while (CodeRush.StrUtil.CharIn(AliasName[AliasName.Length - 1], '0', '9'))
                {
                    sNamedGroup = AliasName[AliasName.Length - 1].ToString() + sNamedGroup;
                    AliasName = AliasName.Substring(0, AliasName.Length - 1);
                }

            string sReplacement;

            // The alias is looked up without its index, so "Ident2" and "Ident3" both expand
            // through the alias "Ident".
            _Replacer.StandardAliasReplace(AliasName, option, out sReplacement);
            // An unresolved alias is written back with its delimiters under aroKeep so a later
            // pass with another collection can still resolve it. Under the other options the value
            // is null.
            if (sReplacement == null || sReplacement == "")
            {
                value = (option == AliasReplaceOption.aroKeep) ? _Replacer.Aliases.StartDelimiter + name + _Replacer.Aliases.EndDelimiter
                    : null;
                return;
            }
            // An alias with no index expands in place without a capture group.
            if (sNamedGroup == "")
                value = sReplacement;
            else
                value = @"(?<" + sXmlNamespace + AliasName + sNamedGroup + @">" + sReplacement + @")";
        }
        /// <summary>
        /// Turns a numbered alias in a replacement string into a back-reference, for example
        /// "Ident2" into "${Ident2}" and "Ident‡x" into "${CRInternalIdentx}". These match the
        /// group names that ehRegExAliasHandler gives the pattern.
        /// </summary>
        void ehRegExReplaceHandler(string name, AliasReplaceOption option, out string value)
        {
            string sAliasName = name;
            string sNamedGroup = "";

            int iNumberingDelimiter = sAliasName.IndexOf("‡");
            if (iNumberingDelimiter >= 0)
            {
                sNamedGroup = sAliasName.Substring(iNumberingDelimiter + 1);
                sAliasName = sAliasName.Substring(0, iNumberingDelimiter);
                value = "${CRInternal" + sAliasName + sNamedGroup + "}";
                return;
            }

            // Chew off any trailing numbers;
            while (CodeRush.StrUtil.CharIn(sAliasName[sAliasName.Length - 1], '0', '9'))
            {
                sNamedGroup = sAliasName[sAliasName.Length - 1].ToString() + sNamedGroup;
                sAliasName = sAliasName.Substring(0, sAliasName.Length - 1);
            }

            // A back-reference needs an index, because only indexed aliases create named groups in
            // the pattern.
            if (sNamedGroup == "")
                throw new AliasReplaceException("You can't have an un-indexed alias in a replacement string!");
            value = "${" + sAliasName + sNamedGroup + "}";
        }

        protected internal override void InitializeService(InitializeCause cause)
        {
            Log.Send("RegEx Services");

            // Only the general and system collections are created here; the language-specific ones
            // start out null.
            _Aliases = new AliasCollection();
            _SystemAliases = new AliasCollection();
        }
        protected internal override void FinalizeService(FinalizeCause cause)
        {
            _Aliases = null;
            _AliasesLang = null;
            _SystemAliases = null;
            _SystemAliasesLang = null;
            _Replacer = null;
        }
        protected internal override string Name
        {
            get
            {
                return "RegEx";
            }
        }

        #region IRegExEngine Members

        public AliasCollection Aliases
        {
            get { return _Aliases; }
            set { _Aliases = value; }
        }

        public AliasCollection AliasesLang
        {
            get { return _AliasesLang; }
            set { _AliasesLang = value; }
        }

        public AliasCollection SystemAliases
        {
            get { return _SystemAliases; }
            set { _SystemAliases = value; }
        }

        public AliasCollection SystemAliasesLang
        {
            get { return _SystemAliasesLang; }
            set { _SystemAliasesLang = value; }
        }

        public bool IsMatch(string input, string pattern, RegexOptions options)
        {
            // Null or empty input or pattern gives false without running a regex. The other
            // methods below have no such check.
            if (string.IsNullOrEmpty(input) || string.IsNullOrEmpty(pattern))
                return false;
            return ThreadHelper.WithTimeout<bool>(() => Regex.IsMatch(input, ReplaceRegexAliases(pattern), options), 500);
        }

        public bool IsMatch(string input, string pattern)
        {
            if (string.IsNullOrEmpty(input) || string.IsNullOrEmpty(pattern))
                return false;
            return ThreadHelper.WithTimeout<bool>(() => Regex.IsMatch(input, ReplaceRegexAliases(pattern)), 500);
        }

        public Match Match(string input, string pattern, RegexOptions options)
        {
            return ThreadHelper.WithTimeout<Match>(() => Regex.Match(input, ReplaceRegexAliases(pattern), options), 500);
        }

        public Match Match(string input, string pattern)
        {
            // Here the aliases are expanded before the timed call, so only the match itself runs
            // under the timeout. The other overloads expand the aliases inside the timed lambda.
            string regex = ReplaceRegexAliases(pattern);
            return ThreadHelper.WithTimeout<Match>(() => Regex.Match(input, regex), 500);
        }

        public MatchCollection Matches(string input, string pattern, RegexOptions options)
        {
            return ThreadHelper.WithTimeout<MatchCollection>(() => Regex.Matches(input, ReplaceRegexAliases(pattern), options), 500);
        }

        public MatchCollection Matches(string input, string pattern)
        {
            return ThreadHelper.WithTimeout<MatchCollection>(() => Regex.Matches(input, ReplaceRegexAliases(pattern)), 500);
        }

        public string Replace(string input, string pattern, MatchEvaluator evaluator, RegexOptions options)
        {
            return ThreadHelper.WithTimeout<string>(() => Regex.Replace(input, ReplaceRegexAliases(pattern), evaluator, options), 500);
        }

        public string Replace(string input, string pattern, string replacement, RegexOptions options)
        {
            return ThreadHelper.WithTimeout<string>(() => Regex.Replace(input, ReplaceRegexAliases(pattern), replacement, options), 500);
        }

        public string Replace(string input, string pattern, MatchEvaluator evaluator)
        {
            return ThreadHelper.WithTimeout<string>(() => Regex.Replace(input, ReplaceRegexAliases(pattern), evaluator), 500);
        }

        public string Replace(string input, string pattern, string replacement)
        {
            return ThreadHelper.WithTimeout<string>(() => Regex.Replace(input, ReplaceRegexAliases(pattern), replacement), 500);
        }

        /// <summary>
        /// The passes run in a fixed order: language aliases, then system language aliases, then
        /// general aliases, then system aliases. Each pass works on the previous pass's output, so
        /// a name found in an earlier collection is expanded before any later collection sees it.
        /// </summary>
        public string ReplaceRegexAliases(string text, bool throwError)
        {
            // A new replacer is made for each call and the handler is attached to it once, so
            // handlers are never stacked across calls.
            _Replacer = new AliasReplacer();
            try
            {
                _Replacer.GetAliasText += new AliasReplaceEventHandler(ehRegExAliasHandler);
                string sResult = text;
                if (_AliasesLang != null)
                {
                    _Replacer.Aliases = _AliasesLang;
                    sResult = _Replacer.ReplaceAliases(sResult, AliasReplaceOption.aroKeep);
                }

                if (_SystemAliasesLang != null)
                {
                    _Replacer.Aliases = _SystemAliasesLang;
                    sResult = _Replacer.ReplaceAliases(sResult, AliasReplaceOption.aroKeep);
                }

                // The general collection is used even if it was set to null through the Aliases
                // property.
                _Replacer.Aliases = _Aliases;
                sResult = _Replacer.ReplaceAliases(sResult, AliasReplaceOption.aroKeep);

                _Replacer.Aliases = _SystemAliases;

                // Only this final pass drops or reports aliases that are still unresolved. With
                // throwError false, leftover aliases are discarded from the pattern.
                if (throwError)
                    sResult = _Replacer.ReplaceAliases(sResult, AliasReplaceOption.aroThrowException);
                else
                    sResult = _Replacer.ReplaceAliases(sResult, AliasReplaceOption.aroDiscard);

                return sResult;
            }
            finally
            {
                // Clearing the field in finally means the handlers never see a stale replacer,
                // even after an exception.
                _Replacer = null;
            }
        }

        public string ReplaceRegexAliases(string text)
        {
            return ReplaceRegexAliases(text, false);
        }

        /// <summary>
        /// Only the general aliases are used here, and the handler makes each alias into a group
        /// back-reference rather than pattern text.
        /// </summary>
        public string ReplaceRegexReplacement(string text)
        {
            _Replacer = new AliasReplacer();
            try
            {
                _Replacer.GetAliasText += new AliasReplaceEventHandler(ehRegExReplaceHandler);
                _Replacer.Aliases = _Aliases;
                string sResult = _Replacer.ReplaceAliases(text);
                return sResult;
            }
            finally
            {
                _Replacer = null;
            }
        }

        public string[] Split(string input, string pattern)
        {
            return ThreadHelper.WithTimeout<string[]>(() => Regex.Split(input, ReplaceRegexAliases(pattern)), 500);
        }

        #endregion

        #region IRegExEngine Members


        /// <summary>
        /// Without an engine the caller gets a new empty collection rather than null.
        /// </summary>
        public AliasCollection GetAliases(string language)
        {
            if (_Engine != null)
                return _Engine.GetAliases(language);
            return new AliasCollection();
        }

        public AliasCollection GetSystemAliases(string language)
        {
            if (_Engine != null)
                return _Engine.GetSystemAliases(language);
            return new AliasCollection();
        }

        #endregion
    }
}
