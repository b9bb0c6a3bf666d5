using System;

namespace DevExpress.CodeRush.Core
{
    public sealed partial class LanguageServices
    {
        /// <summary>
        /// The text of one indent level that the IDE's text editor options give the language: a tab
        /// where the editor inserts tabs, else as many spaces as its indent size; null where the IDE
        /// has no such page (the generator then keeps its own).
        /// </summary>
        static string GetEditorIndentString(string languageID)
        {
            if (string.IsNullOrEmpty(languageID) || CodeRush.VSSettings == null || CodeRush.ApplicationObject == null)
                return null;
            try
            {
                TextEditorLanguageSettings settings = CodeRush.VSSettings.TextEditor[languageID];
                return settings.InsertTabs ? "\t" : new string(' ', settings.IndentSize);
            }
            catch (Exception)
            {
                // A language the editor keeps no settings for has no such page.
                return null;
            }
        }
    }
}
