using System.Collections.Generic;

namespace DevExpress.CodeRush.Core
{
    public sealed partial class StringServices
    {
        /// <summary>
        /// Takes the parenthesized parameters off "Name(parameters)", leaving the name in text; empty when there are none.
        /// </summary>
        public string GetParameters(ref string text)
        {
            string parameters;
            SeparateParams(ref text, out parameters);
            return parameters;
        }

        /// <summary>
        /// Sets the template variables of a parameter list, "name=value,name2=value2" (a comma inside quotes or
        /// parentheses belongs to the value; quotes around a value are dropped). A part with no '=' is skipped.
        /// </summary>
        public void SetVariables(string parameters)
        {
            if (string.IsNullOrEmpty(parameters))
                return;
            foreach (string part in SplitTopLevel(parameters))
            {
                int equals = part.IndexOf('=');
                if (equals <= 0)
                    continue;
                string name = part.Substring(0, equals).Trim();
                string value = part.Substring(equals + 1).Trim();
                if (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"')
                    value = value.Substring(1, value.Length - 2);
                if (name.Length > 0)
                    CodeRush.TextExpansions.Variables.Set(name, value);
            }
        }

        static List<string> SplitTopLevel(string text)
        {
            List<string> result = new List<string>();
            int depth = 0, start = 0;
            bool inQuotes = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '"')
                    inQuotes = !inQuotes;
                else if (inQuotes)
                    continue;
                else if (c == '(')
                    depth++;
                else if (c == ')' && depth > 0)
                    depth--;
                else if (c == ',' && depth == 0)
                {
                    result.Add(text.Substring(start, i - start));
                    start = i + 1;
                }
            }
            result.Add(text.Substring(start));
            return result;
        }
    }
}
