/*
 * Exposes the active language extension, its parser and its case sensitivity, turns a language ID
 * into a file extension string, and passes interface-implementation, inheritance and
 * inheritance-argument requests on to the active extension. Each passing-on method reads
 * ActiveExtension into a local once, returns quietly when no extension is active, and calls the
 * extension only when its matching Supports flag is true.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics;
using EnvDTE;
using DevExpress.CodeRush.Common;
using Microsoft.Win32;

namespace DevExpress.CodeRush.Core
{
    public sealed partial class LanguageServices : Service
    {
        /// <summary>
        /// Returns the language extension of the active language.
        /// </summary>
        public LanguageExtensionBase ActiveExtension
        {
            get { return _ActiveExtension; }
        }

        /// <summary>
        /// Returns the parser of the active language.
        /// </summary>
        public ParserBase ActiveParser
        {
            get
            {
                // With no active extension there is no language ID to look up, so the parser is
                // null as well.
                if (_ActiveExtension == null)
                    return null;
                // The parser is looked up by language ID on each read rather than kept in a field.
                return GetParserFromLanguageID(_ActiveExtension.LanguageID);
            }
        }

        /// <summary>
        /// Returns true if the active language is case sensitive.
        /// </summary>
        public bool IsCaseSensitive
        {
            // No active extension counts as case-insensitive.
            get { return _ActiveExtension != null && _ActiveExtension.IsCaseSensitive; }
        }

        /// <summary>
        /// Converts a language ID into a file-name-safe extension.
        /// </summary>
        public string ToFileExt(string languageID)
        {
            // Null or empty input gives an empty string with no leading dot, unlike every other
            // path, which returns a dotted value.
            if (languageID == null || languageID.Length == 0)
                return string.Empty;

            string result = string.Empty;
            for (int i = 0; i < languageID.Length; i++)
            {
                char ch = languageID[i];
                // Characters that file names cannot hold become words, slashes are dropped, and
                // all other characters are kept. For example, "HTML/XML" becomes ".HTMLXML" and
                // "C/C++" becomes ".C++".
                if (ch == '?')
                    result += "Question";
                else if (ch == '"')
                    result += "Quote";
                else if (ch == '<')
                    result += "Less";
                else if (ch == '|')
                    result += "Pipe";
                else if (ch == '>')
                    result += "More";
                else if (ch == ':')
                    result += "Colon";
                else if (ch == '\\' || ch == '/')
                    continue;
                else if (ch == '.')
                    result += "Dot";
                else if (ch == '*')
                    result += "Star";
                else
                    result += ch.ToString();
            }
            // Reached when the ID held only slashes, as in "/", which gives ".Unknown".
            if (string.IsNullOrEmpty(result))
                result = "Unknown";
            return "." + result;
        }

        public void ImplementInterface(TypeDeclaration type, DevExpress.CodeRush.StructuralParser.Interface newInterface)
        {
            // Reading the property once means the null check and the call use the same extension.
            LanguageExtensionBase extension = ActiveExtension;
            if (extension == null)
                return;
            if (extension.SupportsImplementInterface)
                extension.OnImplementInterface(type, newInterface);
        }

        public void InheritType(TypeDeclaration type, TypeDeclaration ancestor)
        {
            LanguageExtensionBase extension = ActiveExtension;
            if (extension == null)
                return;
            if (extension.SupportsInheritType)
                extension.OnInheritType(type, ancestor);
        }

        public void GetTypeInheritanceArgs(TypeDeclaration type, string ancestorName, out SourcePoint insertionPoint, out string code)
        {
            // The out values are set before any early return, so callers get SourcePoint.Empty and
            // an empty string when no extension supplies them.
            insertionPoint = SourcePoint.Empty;
            code = string.Empty;
            LanguageExtensionBase extension = ActiveExtension;
            if (extension == null)
                return;
            if (extension.SupportsGetTypeInheritanceArgs)
                extension.OnGetTypeInheritanceArgs(type, ancestorName, out insertionPoint, out code);
        }
    }
}
