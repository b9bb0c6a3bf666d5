using System;
using System.Collections;

namespace DevExpress.CodeRush.Extensions
{
    /// <summary>
    /// A collection of options that require special handling in a smart paste operation.
    /// </summary>
	public class GetSmartPasteSuggestionsEventArgs : EventArgs
	{
        private string _ClipboardText;
		private ArrayList _Suggestions = new ArrayList();
        /// <summary>
        /// The clipboard text is stored as given, with no null check.
        /// </summary>
        public GetSmartPasteSuggestionsEventArgs(string clipboardText)
        {
            _ClipboardText = clipboardText;
        }
        /// <summary>
        /// Adds a smart paste option to this collection.
        /// </summary>
        /// <param name="suggestion">The text of this smart paste suggestion. It is recommended to start the suggestion with a prefix unique to your plugin (such as the name of your company).</param>
        /// <param name="format">If true, the clipboard will be surrounded with appropriate language tags when the smart paste is performed.</param>
        /// <param name="hint">A description of this suggestion that appears after the suggestion name in the Smart Paste menu.</param>
        public void AddSuggestion(string suggestion, bool format, string hint)
        {
            // This three-argument form passes an empty option page.
            AddSuggestion(suggestion, format, hint, string.Empty);
        }
        /// <summary>
        /// Adds a smart paste option to this collection.
        /// </summary>
        /// <param name="suggestion">The text of this smart paste suggestion. It is recommended to start the suggestion with a prefix unique to your plugin (such as the name of your company).</param>
        /// <param name="format">If true, the clipboard will be surrounded with appropriate language tags when the smart paste is performed.</param>
        /// <param name="hint">A description of this suggestion that appears after the suggestion name in the Smart Paste menu.</param>
        /// <param name="optionPage">The name of the options page you use to control this smart paste behavior. The "Customize..." context menu item in the Smart Paste menu will take the user to this options page.</param>
        public void AddSuggestion(string suggestion, bool format, string hint, string optionPage)
        {
        // Suggestions keep the order in which they were added. Duplicates are not filtered.
        _Suggestions.Add(new SmartPasteSuggestion(suggestion, format, hint, optionPage));
        }
        /// <summary>
        /// Retrieves all suggestions contained in this collection.
        /// </summary>
        /// <returns>All the smart paste suggestions in this collection.</returns>
        public SmartPasteSuggestion[] GetSuggestions()
        {
            // Returns a new array on each call, so changing it does not alter this collection. If
            // nothing was added, the array is empty.
            SmartPasteSuggestion[] suggestions = new SmartPasteSuggestion[_Suggestions.Count];
            _Suggestions.CopyTo(suggestions);
            return suggestions;
        }
        /// <summary>
        /// The text found in the clipboard when the Smart Paste command was executed.
        /// </summary>
        public string ClipboardText
        {
            get { return _ClipboardText; }
        }
	}
}
