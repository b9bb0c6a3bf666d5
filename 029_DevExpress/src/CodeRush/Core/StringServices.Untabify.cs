namespace DevExpress.CodeRush.Core
{
    public sealed partial class StringServices
    {
        /// <summary>
        /// The line with every tab written as the spaces up to the next tab stop (tabs every
        /// tabSize columns), so its length is the width it takes on screen.
        /// </summary>
        public string UntabifyLine(string line, int tabSize)
        {
            if (string.IsNullOrEmpty(line) || line.IndexOf('\t') < 0)
                return line;
            if (tabSize <= 0)
                tabSize = 4;
            System.Text.StringBuilder result = new System.Text.StringBuilder(line.Length + tabSize * 2);
            foreach (char c in line)
            {
                if (c == '\t')
                    result.Append(' ', tabSize - result.Length % tabSize);
                else
                    result.Append(c);
            }
            return result.ToString();
        }
    }
}
