/*
 * Wraps the active editor selection in parentheses, brackets or a negated parenthesized
 * expression, once the feature system allows the embedding to run. Each public embedding method
 * funnels into EmbededExecuteCore. That method checks incremental search and CanExecuteEmbeding,
 * picks the two-part or one-part EmbedLineFragment overload by whether a right part was given, and
 * then shows an action hint at the caret. EmbedingFeature is the small descriptor handed to
 * CodeRush.Feature.CanExecuteFeature, carrying name, description, options page and a fixed scope.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;

namespace CR_Embedding
{
   public class EmbedEngine
    {
        /// <summary>
        /// Shorthand used by EmbededExecuteCore; passing an empty options name means no options
        /// page is attached to the feature.
        /// </summary>
        static bool CanExecuteEmbeding(string name, string caption)
        {
            return CanExecuteEmbeding(name, caption, string.Empty);
        }

       public static bool CanExecuteEmbeding(string name, string caption, string optionsName)
        {
            // Without a name or caption there is nothing to identify the feature, so it is refused
            // before any editor state is read.
            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(caption))
                return false;

            var textView = CodeRush.TextViews.Active;
            // Box (column) selections are refused; the check is skipped when no view is active.
            if (textView != null && textView.Selection.Mode == TextSelectionMode.Box)
                return false;

            // Only a non-empty name is qualified: for example "Paren" becomes the full options
            // name of OptEmbedding, a comma, then "Paren". An empty value stays empty.
            if (!string.IsNullOrEmpty(optionsName))
                optionsName = CodeRush.Options.GetFullName(typeof(OptEmbedding)) + "," + optionsName;

            if (CodeRush.ThirdPartyExtensions.IsQuickFindFocused)
                return false;

            EmbedingFeature feature = new EmbedingFeature(name, caption, optionsName);
            return CodeRush.Feature.CanExecuteFeature(feature);
        }

        static void EmbededExecuteCore(ExecuteEventArgs ea, Action action, ActionHint actionHint, string left, string right, string description, string text, bool setCaretAfter)
        {
            if (CodeRush.Editor.IncrementalSearchActive)
            {
                // Leaving Handled false lets the keystroke go on to its normal handler instead of
                // being consumed here.
                ea.Handled = false;
                return;
            }
            if (!CanExecuteEmbeding(action.ActionName, action.Description))
            {
                ea.Handled = false;
                return;
            }

            // A null right part means left already holds the whole replacement text, as built by
            // EmbededNotParenthesis.
            if (right == null)
                EmbedLineFragment(left, description, setCaretAfter);
            else
                EmbedLineFragment(left, right, description, setCaretAfter);

            // The hint is set only after embedding was attempted, so refused calls show none.
            actionHint.Text = text;
            actionHint.PointToCaret();
        }

        static void EmbedLineFragment(string left, string right, string description, bool setCaretAfter)
        {
            TextDocument textDocument = CodeRush.Documents.ActiveTextDocument;
            // With no active text document nothing is embedded, but EmbededExecuteCore still shows
            // the hint afterwards.
            if (textDocument == null)
                return;
            textDocument.EmbedLineFragmentSelection(left, right, description, CodeRush.CodeStyle.FormatSingleLineEmbedding, setCaretAfter);
        }

        static void EmbedLineFragment(string text, string description, bool setCaretAfter)
        {
            TextDocument textDocument = CodeRush.Documents.ActiveTextDocument;
            if (textDocument == null)
                return;
            textDocument.EmbedLineFragmentSelection(text, description, CodeRush.CodeStyle.FormatSingleLineEmbedding, setCaretAfter);
        }

        public static void EmbededParenthesis(ExecuteEventArgs ea, Action action, ActionHint actionHint, bool setCaretAfter)
        {
            EmbededExecuteCore(ea, action, actionHint, "(", ")", "Embed: parentheses", "Embed: parentheses", setCaretAfter);
        }

        public static void EmbededBrackets(ExecuteEventArgs ea, Action action, ActionHint actionHint, bool setCaretAfter)
        {
            EmbededExecuteCore(ea, action, actionHint, "[", "]", "Embed: brackets", "Embed: brackets", setCaretAfter);
        }

        public static void EmbededNotParenthesis(ExecuteEventArgs ea, Action action, ActionHint actionHint, bool setCaretAfter)
        {
            TextView textView = CodeRush.TextViews.Active;
            // With no view or no selection this returns without touching ea, so Handled stays as
            // the caller left it.
            if (textView == null)
                return;

            if (!textView.Selection.Exists)
                return;

            string text = textView.Selection.Text;
            // The selected text is wrapped as a snippet inside parentheses inside a logical
            // inversion, so the active language's generator writes the negation in that language's
            // syntax.
            LogicalInversion logicalInversion = new LogicalInversion(new ParenthesizedExpression(new SnippetExpression(text)));
            text = CodeRush.Language.GenerateElement(logicalInversion);

            EmbededExecuteCore(ea, action, actionHint, text, null, "Embed: not-parentheses", "Embed: not-parentheses", setCaretAfter);
        }
    }

    public class EmbedingFeature : IFeatureWithScope
    {
        /// <summary>
        /// Values are stored as given; the null and empty checks happen in CanExecuteEmbeding
        /// before construction.
        /// </summary>
        public EmbedingFeature(string name, string description, string optionPage)
        {
            _Name = name;
            _Description = description;
            _OptionPage = optionPage;
        }

        public string Scope
        {
            // Every instance reports this same scope, grouping all embeddings under one name.
            get { return "Embeddings"; }
        }

        #region IFeature Members

        public IActionControls Controls
        {
            get { return null; }
            set { }
        }

        public string Description
        {
            get { return _Description; }
        }

        public FeatureProduct FeatureProduct
        {
            get { return FeatureProduct.CodeRush; }
        }

        public string Name
        {
            get { return _Name; }
        }

        public string OptionsPage
        {
            get { return _OptionPage; }
        }

        #endregion

        string _Description;
        string _Name;
        string _OptionPage;
    }
}
