namespace Refactor_DecomposeParameters
{
    /// <summary>
    /// Helper class for formatting purposes.
    /// </summary>
    public class FormatArgs
    {
        /// <summary>
        /// The string with proper indent for generating code.
        /// </summary>
        private string _Indent;
        /// <summary>
        /// Creates an instance of FormatArgs class.
        /// </summary>
        /// <param name="indent">Indent for formatting the code.</param> 
        public FormatArgs(string indent)
        {
            // Stored as given; no check is made for null or empty.
            _Indent = indent;
        }
        /// <summary>
        /// The string with indent for formatting.
        /// </summary>
        public string Indent
        {
            get { return _Indent; }
        }
    }
}
