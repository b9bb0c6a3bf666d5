namespace DevExpress.CodeRush.Extensions
{
    /// <summary>
    /// Privides information about a single smart paste suggestion.
    /// </summary>
	public struct SmartPasteSuggestion
	{
        /// <summary>
        /// The text of this smart paste suggestion.
        /// </summary>
        public readonly string Suggestion;
        /// <summary>
        /// A description of this suggestion that appears after the suggestion name in the Smart Paste menu.
        /// </summary>
        public readonly string Hint;
        /// <summary>
        /// If true, the clipboard will be surrounded with appropriate language tags when the smart paste is performed.
        /// </summary>
        public readonly bool Format;
        /// <summary>
        /// The name of the options page you use to control this smart paste behavior. The "Customize..." context menu item in the Smart Paste menu will take the user to this options page.
        /// </summary>
        public readonly string OptionPage;
        /// <summary>
        /// Initializes a new instance of a SmartPasteSuggestion structure.
        /// </summary>
        /// <param name="suggestion">The text of this smart paste suggestion.</param>
        /// <param name="format">If true, the clipboard will be surrounded with appropriate language tags when the smart paste is performed.</param>
        /// <param name="hint">A description of this suggestion that appears after the suggestion name in the Smart Paste menu.</param>
        public SmartPasteSuggestion(string suggestion, bool format, string hint) :
            this(suggestion, format, hint, string.Empty)
        {
        }
        /// <summary>
        /// Initializes a new instance of a SmartPasteSuggestion structure.
        /// </summary>
        /// <param name="suggestion">The text of this smart paste suggestion.</param>
        /// <param name="format">If true, the clipboard will be surrounded with appropriate language tags when the smart paste is performed.</param>
        /// <param name="hint">A description of this suggestion that appears after the suggestion name in the Smart Paste menu.</param>
        /// <param name="optionPage">The name of the options page you use to control this smart paste behavior. The "Customize..." context menu item in the Smart Paste menu will take the user to this options page.</param>
        public SmartPasteSuggestion(string suggestion, bool format, string hint, string optionPage)
        {
            // Fields are readonly, so a suggestion cannot change after construction. Values are
            // stored exactly as given, including null.
            Suggestion = suggestion;
            Format = format;
            // A default-constructed struct leaves Hint and OptionPage null and Format false. The
            // three-argument constructor gives an empty OptionPage instead.
            Hint = hint;
            OptionPage = optionPage;
        }
	}
}
