/*
 * Offers paste suggestions produced by user-defined regular expression rules that are grouped by
 * language, and serves tutorial pages about those rules. LoadFromStorage builds the rule
 * collections for the empty key and the active language and hands them to a SmartPasteDoc. It runs
 * at start-up and again whenever this plug-in's options page changes. On paste, the enabled rules
 * for the active language are tried first, then the rules under the empty key. Each rule whose
 * context passes rewrites the clipboard text either as one block or line by line. The result is
 * added as a suggestion tagged with the options page name and the rule name.
 */
using System;

namespace CR_SmartPaste
{
    using System.Text;
    using System.Text.RegularExpressions;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.Extensions;
    using DevExpress.CodeRush.PlugInCore;

    public class SmartPasteRegexPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Rule collections keyed by language name; the paste handler also reads the empty-string
        /// key for every language.
        /// </summary>
        private SmartPasteLanguages _SmartPasteRegexes = new SmartPasteLanguages();
        /// <summary>
        /// Created by the first LoadFromStorage call; the event handlers use it without a null
        /// check.
        /// </summary>
        private SmartPasteDoc _Doc;

        #region IDE Generated Code

        // IDE-managed Components
        private DevExpress.CodeRush.Extensions.SmartPasteExtension extSmartPasteRegex;
        private DevExpress.CodeRush.Extensions.TutorialContentProvider cntAllSmartPastesDoc;
        private DevExpress.CodeRush.Extensions.TutorialContentProvider cntSmartPasteDoc;
        //IDE-managed Code
        private System.ComponentModel.IContainer components;

        public SmartPasteRegexPlugIn()
        {
            // This call is required by the class designer.
            InitializeComponent();

            // Do not add any initialization after the InitializeComponent call.
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            // 
            // extSmartPasteRegex
            // 
            this.extSmartPasteRegex = new DevExpress.CodeRush.Extensions.SmartPasteExtension(this.components);
            // 
            // cntAllSmartPastesDoc
            // 
            this.cntAllSmartPastesDoc = new DevExpress.CodeRush.Extensions.TutorialContentProvider();
            // 
            // cntSmartPasteDoc
            // 
            this.cntSmartPasteDoc = new DevExpress.CodeRush.Extensions.TutorialContentProvider();
            ((System.ComponentModel.ISupportInitialize)(this.extSmartPasteRegex)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cntAllSmartPastesDoc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cntSmartPasteDoc)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // extSmartPasteRegex
            // 
            this.extSmartPasteRegex.ExtensionName = "Regular Expressions";
            this.extSmartPasteRegex.Register = true;
            this.extSmartPasteRegex.GetSmartPasteSuggestions += new DevExpress.CodeRush.Extensions.GetSmartPasteSuggestionsHandler(this.extSmartPasteRegex_GetSmartPasteList);
            // 
            // cntAllSmartPastesDoc
            // 
            this.cntAllSmartPastesDoc.ContentName = "AllSmartPastesDoc";
            this.cntAllSmartPastesDoc.Register = true;
            this.cntAllSmartPastesDoc.GetContent += new DevExpress.CodeRush.Extensions.TutorialContentEventHandler(this.cntAllSmartPastesDoc_GetContent);
            // 
            // cntSmartPasteDoc
            // 
            this.cntSmartPasteDoc.ContentName = "SmartPasteDoc";
            this.cntSmartPasteDoc.Register = true;
            this.cntSmartPasteDoc.GetContent += new DevExpress.CodeRush.Extensions.TutorialContentEventHandler(this.cntSmartPasteDoc_GetContent);
            // 
            // SmartPasteRegexPlugIn
            // 
            this.DocumentLanguageChanged += new DevExpress.CodeRush.Core.DocumentLanguageChangedHandler(this.SmartPasteRegexPlugIn_DocumentLanguageChanged);
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.SmartPasteRegexPlugIn_OptionsChanged);
            ((System.ComponentModel.ISupportInitialize)(this.extSmartPasteRegex)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cntAllSmartPastesDoc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cntSmartPasteDoc)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        public override void InitializePlugIn()
        {
            // Note: do not call base
            this.LoadFromStorage();
        }

        private void cntAllSmartPastesDoc_GetContent(object sender, TutorialContentEventArgs e)
        {
            e.Result = _Doc.GetAllSmartPastesDoc();
        }

        private void cntSmartPasteDoc_GetContent(object sender, TutorialContentEventArgs e)
        {
            // The "smartpaste" parameter names the rule whose page is requested.
            string TemplateName = e.Params["smartpaste"];
            e.Result = _Doc.GetSmartPasteDoc(TemplateName);
        }

        private void extSmartPasteRegex_GetSmartPasteList(object sender, GetSmartPasteSuggestionsEventArgs e)
        {
            // Paired with EndCheck in the finally block, so the check bracket is closed even if a
            // rule throws.
            CodeRush.Context.BeginCheck();
            try
            {
                string Language = CodeRush.Language.Active;
                SmartPasteRegexCollection RegexCollection = _SmartPasteRegexes[Language];
                optSmartPaste.AddOldItems(RegexCollection, Language);
                for (int i = 0; i < RegexCollection.Count; i++)
                {
                    SmartPasteRegex Regex = RegexCollection[i];
                    if (Regex.Enabled)
                        this.GetSmartPaste(Regex, e.ClipboardText, e);
                }

                // The empty key holds rules that apply whatever the active language is.
                Language = "";
                RegexCollection = _SmartPasteRegexes[Language];
                optSmartPaste.AddOldItems(RegexCollection, Language);
                for (int i = 0; i < RegexCollection.Count; i++)
                {
                    SmartPasteRegex Regex = RegexCollection[i];
                    if (Regex.Enabled)
                        this.GetSmartPaste(Regex, e.ClipboardText, e);
                }
            }
            finally
            {
                CodeRush.Context.EndCheck();
            }
        }

        private void SmartPasteRegexPlugIn_DocumentLanguageChanged(DevExpress.CodeRush.Core.DocumentLanguageChangedEventArgs ea)
        {
            _Doc.Language = ea.NewLanguage;
        }

        private void SmartPasteRegexPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
        {
            // Reloads only when the changed pages include this plug-in's options page.
            if (ea.OptionsPages.Contains(typeof(optSmartPaste)))
                this.LoadFromStorage();
        }

        private string GetHint(string aHint)
        {
            return String.Format("Paste {0}", aHint);
        }

        /// <summary>
        /// Adds at most one suggestion per call. Any ArgumentException from Match, which happens on
        /// a bad pattern, ends the rule with no suggestion.
        /// </summary>
        private void GetSmartPaste(SmartPasteRegex aRegex, string aText, GetSmartPasteSuggestionsEventArgs ea)
        {
            // A context with parameters needs a match result, so its check is postponed until a
            // match exists. Otherwise the context is tested here, before any matching.
            bool ContextMatches = aRegex.Context.HasParams;
            if (!ContextMatches)
                ContextMatches = aRegex.ContextMatches();
            if (ContextMatches)
            {
                string Match = this.PreProcessMatch(aRegex.MatchWith, aRegex.OptionalWhiteSpace);
                // Anchors the pattern so it has to cover the whole text or line, with leading
                // whitespace allowed; "foo" becomes "^\s*foo$".
                if (!aRegex.AllowPartialLine)
                    Match = "^\\s*" + Match + "$";
                if (aRegex.MultiLine)
                {
                    // Multiline Regex
                    System.Text.RegularExpressions.Match M;
                    try
                    {
                        M = CodeRush.RegEx.Match(aText, Match);
                    }
                    catch (System.ArgumentException)
                    {
                        // bad expression
                        return;
                    }
                    if (M.Success)
                    {
                        // Matching text block, see if it matches the context 
                        bool IsMatch = true;
                        if (aRegex.Context.HasParams)
                            IsMatch = aRegex.ContextMatches(M);
                        if (IsMatch)
                        {
                            string Replace = this.PreProcessReplace(aRegex.ReplaceWith, aRegex.OptionalWhiteSpace, aRegex.PreserveWhiteSpace);
                            // The suggestion id is the options page full name, a comma and the
                            // rule name.
                            ea.AddSuggestion(CodeRush.RegEx.Replace(aText, Match, Replace),
                                             aRegex.FormatAfterPaste,
                                             this.GetHint(aRegex.Name),
                                             CodeRush.Options.GetFullName(typeof(optSmartPaste)) + "," + aRegex.Name);
                        }
                    }
                }
                else
                {
                    // Singleline Regex
                    bool Modified = false;
                    StringBuilder Sb = new StringBuilder();
                    string[] lines = CodeRush.StrUtil.SplitLines(aText);
                    int Matches = 0;
                    // Each line is matched on its own and rebuilt into Sb. Matches counts lines
                    // that are blank or were replaced.
                    for (int i = 0; i < lines.Length; i++)
                    {
                        // Match each line
                        if (lines[i].Trim() == "")
                        {
                            Sb.Append(lines[i]);
                            Matches++;
                        }
                        else
                        {
                            System.Text.RegularExpressions.Match M;
                            try
                            {
                                M = CodeRush.RegEx.Match(lines[i], Match);
                            }
                            catch (System.ArgumentException)
                            {
                                // bad expression
                                return;
                            }
                            if (M.Success)
                            {
                                bool IsMatch = true;
                                if (aRegex.Context.HasParams)
                                    IsMatch = aRegex.ContextMatches(M);
                                if (IsMatch)
                                {
                                    string Replace = this.PreProcessReplace(aRegex.ReplaceWith, aRegex.OptionalWhiteSpace, aRegex.PreserveWhiteSpace);
                                    Sb.Append(CodeRush.RegEx.Replace(lines[i], Match, Replace));
                                    Modified = true;
                                    Matches++;
                                }
                            }
                            else
                                Sb.Append(lines[i]);
                        }
                        // Lines are rejoined with CRLF, and a break follows the last line only if
                        // the original text ended with CR or LF.
                        if ((i < (lines.Length - 1)) || (CodeRush.StrUtil.CharIn(aText[aText.Length - 1], "\r\n")))
                            Sb.Append("\r\n");
                    }
                    // For 3 lines (one blank, two replaced), Matches is 3 and Modified is true, so
                    // the suggestion is added. If one non-blank line fails, Matches is 2 and
                    // nothing is added.
                    if (Modified && (Matches == lines.Length))
                    {
                        ea.AddSuggestion(Sb.ToString(),
                                         aRegex.FormatAfterPaste,
                                         this.GetHint(aRegex.Name),
                                         CodeRush.Options.GetFullName(typeof(optSmartPaste)) + "," + aRegex.Name);
                    }
                }
            }
        }

        /// <summary>
        /// With optional whitespace on, splitting on the captured group "( )" keeps each single
        /// space as its own element. Each space is swapped for a %ws‡i% alias token, where i is its
        /// index in the split array, before aliases are expanded. For "a b" the split is ["a", " ",
        /// "b"], giving "a%ws‡1%b".
        /// </summary>
        private string PreProcessMatch(string match, bool optionsWhiteSpace)
        {
            if (optionsWhiteSpace)
            {
                string[] matches = System.Text.RegularExpressions.Regex.Split(match, "( )");
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < matches.Length; i++)
                {
                    if (matches[i] == " ")
                        sb.Append(String.Format("%ws‡{0}%", i));
                    else
                        sb.Append(matches[i]);
                }
                return CodeRush.RegEx.ReplaceRegexAliases(sb.ToString());
            }
            else
                return CodeRush.RegEx.ReplaceRegexAliases(match);
        }

        /// <summary>
        /// Rewrites spaces only when optional and preserved whitespace are both on. A space
        /// preceded by a backslash becomes a plain space and the backslash is dropped, so "x\ y"
        /// gives "x y". Other spaces become %ws‡i% tokens, numbered by split index as in
        /// PreProcessMatch.
        /// </summary>
        private string PreProcessReplace(string aReplace, bool aOptionalWhiteSpace, bool aPreserveWhiteSpace)
        {
            if (aOptionalWhiteSpace && aPreserveWhiteSpace)
            {
                string[] Matches = System.Text.RegularExpressions.Regex.Split(aReplace, "( )");
                StringBuilder Sb = new StringBuilder();
                for (int i = 0; i < Matches.Length; i++)
                {
                    if (Matches[i] == " ")
                    {
                        if ((i > 0) && (Sb.Length > 0) && (Sb[Sb.Length - 1] == '\\'))
                        {
                            Sb.Remove(Sb.Length - 1, 1);
                            Sb.Append(" ");
                        }
                        else
                            Sb.Append(String.Format("%ws‡{0}%", i));
                    }
                    else
                        Sb.Append(Matches[i]);
                }
                return CodeRush.RegEx.ReplaceRegexReplacement(Sb.ToString());
            }
            else
                return CodeRush.RegEx.ReplaceRegexReplacement(aReplace);
        }

        private void LoadFromStorage()
        {
            // After clearing, Ensure is called for the two keys the paste handler reads: the empty
            // key and the active language.
            _SmartPasteRegexes.Clear();
            _SmartPasteRegexes.Ensure(string.Empty);
            _SmartPasteRegexes.Ensure(CodeRush.Language.Active);
            // The same doc object is kept across reloads; only its collection reference is
            // replaced.
            if (_Doc == null)
                _Doc = new SmartPasteDoc(_SmartPasteRegexes);
            else
                _Doc.SmartPasteRegexes = _SmartPasteRegexes;
        }
    }
}
