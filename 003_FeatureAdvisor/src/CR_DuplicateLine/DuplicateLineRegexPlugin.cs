/*
 * Provides a CodeRush duplicate-line extension that rewrites a statement into a new line using
 * user-defined regex rules. For each GetDuplicateLine request with a non-empty statement, it first
 * tries the rules for the active language and, if none matches, the rules stored under the empty
 * language ID. Each enabled rule's match pattern is built from its options and aliases, anchored
 * to the whole statement and checked against the rule's context. The first hit writes the result,
 * hint text and description into the event args. The rule sets are reloaded from OptDuplicateLine
 * storage at startup and whenever that options page changes.
 */
namespace CR_DuplicateLine
{
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.Extensions;
    using DevExpress.CodeRush.PlugInCore;
    using System;
    using System.ComponentModel;
    using System.Text;
    using System.Text.RegularExpressions;

    public class DuplicateLineRegexPlugin : StandardPlugIn
    {
        private IContainer components = null;
        private DuplicateLineExtension extDuplicateLineRegex;
        private DuplicateLineLanguages _DuplicateLineRegexes = new DuplicateLineLanguages();

        public DuplicateLineRegexPlugin()
        {
            this.InitializeComponent();
        }

        private FindDuplicateLineResult FindDuplicateLine(DuplicateLineEventArgs ea, string languageID)
        {
            DuplicateLineRegexCollection regexCollection = this._DuplicateLineRegexes[languageID];
            // Runs on every lookup, before the scan, and receives the live collection held in
            // _DuplicateLineRegexes.
            OptDuplicateLine.AddOldItems(regexCollection, languageID);
            foreach (DuplicateLineRegex regex in regexCollection)
            {
                if (regex.Enabled)
                {
                    this.GetDuplicateLine(regex, ea);
                    // Stops at the first enabled rule that succeeds, so the order of the rules
                    // decides their priority.
                    if (ea.Found)
                    {
                        return FindDuplicateLineResult.Found;
                    }
                }
            }
            return FindDuplicateLineResult.NotFound;
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.extDuplicateLineRegex = new DuplicateLineExtension(this.components);
            ((ISupportInitialize) this.extDuplicateLineRegex).BeginInit();
            ((ISupportInitialize) this).BeginInit();
            this.extDuplicateLineRegex.ExtensionName = "Regex Handler";
            this.extDuplicateLineRegex.Register = true;
            this.extDuplicateLineRegex.GetDuplicateLine += new GetDuplicateLineEventHandler(this.extDuplicateLineRegex_GetDuplicateLine);
            base.OptionsChanged += new OptionsChangedEventHandler(this.DuplicateLineRegexPlugin_OptionsChanged);
            ((ISupportInitialize) this.extDuplicateLineRegex).EndInit();
            ((ISupportInitialize) this).EndInit();
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            this.LoadFromStorage();
        }

        private static string PreProcessMatch(DuplicateLineRegex aRegex, bool throwError)
        {
            if (aRegex == null)
            {
                return string.Empty;
            }
            string text = aRegex.MatchWith;
            if (aRegex.StripWhiteSpace)
            {
                // For example, MatchWith "a b" with StripWhiteSpace and StripComment set becomes
                // "%ws%a b%EndOfLineComment%" before the aliases are expanded.
                text = "%ws%" + text;
            }
            if (aRegex.StripComment)
            {
                text = text + "%EndOfLineComment%";
            }
            if (aRegex.OptionalWhiteSpace)
            {
                // The capturing group keeps each single space as its own element, so "a b" splits
                // into "a", " " and "b". It is then rebuilt as "a%ws‡1%b", with each space
                // replaced by an alias that carries its array index.
                string[] strArray = Regex.Split(text, "( )");
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < strArray.Length; i++)
                {
                    if (strArray[i] == " ")
                    {
                        builder.Append(string.Format("%ws‡{0}%", i));
                    }
                    else
                    {
                        builder.Append(strArray[i]);
                    }
                }
                return CodeRush.RegEx.ReplaceRegexAliases(builder.ToString(), throwError);
            }
            return CodeRush.RegEx.ReplaceRegexAliases(text, throwError);
        }

        private static string PreProcessReplace(string aReplace, bool aOptionalWhiteSpace, bool aPreserveWhiteSpace)
        {
            // Whitespace aliases are added to the replacement only when both options are set.
            // Otherwise the text goes straight to replacement-alias expansion.
            if (aOptionalWhiteSpace && aPreserveWhiteSpace)
            {
                string[] strArray = Regex.Split(aReplace, "( )");
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < strArray.Length; i++)
                {
                    if (strArray[i] == " ")
                    {
                        // A space that directly follows a backslash stays a literal space, and the
                        // backslash is dropped. For example, "x\ y" splits into "x\", " " and "y"
                        // and becomes "x y". Every other space becomes an indexed alias.
                        if (((i > 0) && (builder.Length > 0)) && (builder[builder.Length - 1] == '\\'))
                        {
                            builder.Remove(builder.Length - 1, 1);
                            builder.Append(" ");
                        }
                        else
                        {
                            builder.Append(string.Format("%ws‡{0}%", i));
                        }
                    }
                    else
                    {
                        builder.Append(strArray[i]);
                    }
                }
                return CodeRush.RegEx.ReplaceRegexReplacement(builder.ToString());
            }
            return CodeRush.RegEx.ReplaceRegexReplacement(aReplace);
        }

        private void DuplicateLineRegexPlugin_OptionsChanged(OptionsChangedEventArgs ea)
        {
            // Reloads only when the changed pages include OptDuplicateLine.
            if (ea.OptionsPages.Contains(typeof(OptDuplicateLine)))
            {
                this.LoadFromStorage();
            }
        }

        protected override void Dispose(bool aDisposing)
        {
            if (aDisposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(aDisposing);
        }

        private void extDuplicateLineRegex_GetDuplicateLine(object sender, DuplicateLineEventArgs ea)
        {
            if (!CodeRush.StrUtil.IsNullOrEmpty(ea.Statement))
            {
                // BeginCheck and EndCheck bracket every context check the rules make. The finally
                // block makes sure EndCheck runs even if building a pattern throws, since
                // PreProcessMatch is called with throwError set.
                CodeRush.Context.BeginCheck();
                try
                {
                    // Rules for the active language take precedence, and the set under the empty
                    // language ID serves as the fallback.
                    if (this.FindDuplicateLine(ea, CodeRush.Language.Active) != FindDuplicateLineResult.Found)
                    {
                        this.FindDuplicateLine(ea, string.Empty);
                    }
                }
                finally
                {
                    CodeRush.Context.EndCheck();
                }
            }
        }

        private void GetDuplicateLine(DuplicateLineRegex aRegex, DuplicateLineEventArgs ea)
        {
            // A context with parameters is tested later against the match. Otherwise the context
            // must hold before any matching is tried.
            bool flag = aRegex.Context.HasParams;
            if (!flag)
            {
                flag = aRegex.ContextMatches();
            }
            if (flag)
            {
                string str = PreProcessMatch(aRegex, true);
                // Anchoring makes the pattern match the whole statement rather than just part of
                // it.
                str = "^" + str + "$";
                string input = ea.Statement;
                Match match = CodeRush.RegEx.Match(input, str);
                if (match.Success)
                {
                    bool flag2 = true;
                    if (aRegex.Context.HasParams)
                    {
                        flag2 = aRegex.ContextMatches(match);
                    }
                    if (flag2)
                    {
                        string replacement = PreProcessReplace(aRegex.ReplaceWith, aRegex.OptionalWhiteSpace, aRegex.PreserveWhiteSpace);
                        // Replace uses the same anchored pattern, so the result is the entire
                        // statement rewritten.
                        ea.Result = CodeRush.RegEx.Replace(input, str, replacement);
                        ea.ActionHintText = aRegex.Name;
                        ea.Description = aRegex.Comment;
                        ea.Found = true;
                    }
                }
            }
        }

        private void LoadFromStorage()
        {
            // The using block disposes the storage object returned by OptDuplicateLine.Storage
            // once loading ends.
            using (OptDuplicateLine.Storage)
            {
                this._DuplicateLineRegexes.Clear();
                // Ensures entries for the two IDs that FindDuplicateLine asks for: the empty ID
                // and the active language.
                this._DuplicateLineRegexes.Ensure(string.Empty);
                this._DuplicateLineRegexes.Ensure(CodeRush.Language.Active);
            }
        }

        private enum FindDuplicateLineResult
        {
            Found = 0,
            NotFound = 1
        }
    }
}
