/*
 * Turns arbitrary strings into valid XAML names containing only letters, digits and underscores
 * and starting with a letter or underscore. IsXamlNameCorrect checks a name and builds a corrected
 * one when needed. CheckXamlName returns either the original or the corrected name.
 */
using System.Text;

namespace DevExpress.XamlTools.Utilities
{
    internal class XamlHelper
    {
        /// <summary>
        ///     Return correct XAML name
        ///         - XAML name can't be started by numeric number
        ///         - XAML name can't contain '-', '.', etc.
        /// </summary>
        internal static string CheckXamlName(ref string originalName)
        {
            string correctedName;

            // originalName is passed by ref but neither method reassigns it, so the caller's
            // string stays the same, and null or empty input comes back unchanged.
            if (IsXamlNameCorrect(ref originalName, out correctedName))
                return originalName;
            else
                return correctedName;
        }

        /// <summary>
        /// Returns true with correctedName null when no change is needed, null and empty included;
        /// otherwise returns false with correctedName set.
        /// </summary>
        internal static bool IsXamlNameCorrect(ref string originalName, out string correctedName)
        {
            bool nameIsAlreadyCorrect;

            if (string.IsNullOrEmpty(originalName))
            {
                correctedName = null;
                return true;
            }

            //// Search for incorrect char
            nameIsAlreadyCorrect = true;
            char currentChar;
            for (int i = 0; i < originalName.Length; ++i)
            {
                currentChar = originalName[i];
                // char.IsLetterOrDigit accepts Unicode letters and digits, not only ASCII.
                if (!char.IsLetterOrDigit(currentChar) && currentChar != '_')
                {
                    nameIsAlreadyCorrect = false;
                    break;
                }
            }

            if (!nameIsAlreadyCorrect)
            {
                //// Fix incorrect chars
                StringBuilder builder = new StringBuilder(originalName.Length);
                // A leading non-letter gets an extra underscore in front, and every invalid
                // character, the first included, becomes an underscore. For example, "1-a" becomes
                // "_1_a" and "-a" becomes "__a".
                if(!char.IsLetter(originalName[0]) && originalName[0] != '_')
                {
                    builder.Append('_');
                }

                for (int i = 0; i < originalName.Length; ++i)
                {
                    currentChar = originalName[i];
                    if (char.IsLetterOrDigit(currentChar) || currentChar == '_')
                        builder.Append(currentChar);
                    else
                        builder.Append('_');
                }

                correctedName = builder.ToString();
                return false;
            }
            else
            {
                //// Prefix name - only for names with correct chars
                if (!char.IsLetter(originalName[0]) && originalName[0] != '_')
                {
                    correctedName = "_" + originalName;
                    return false;
                }
            }

            correctedName = null;
            return true;
        }
    }
}
