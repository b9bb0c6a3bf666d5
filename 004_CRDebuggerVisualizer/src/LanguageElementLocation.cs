using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer
{
    /// <summary>
    /// Location that spans the whole range of the given element.
    /// </summary>
    class LanguageElementLocation : ElementLocation
    {
        /// <summary>
        /// Initializes a new instance of the LanguageElementLocation class.
        /// </summary>
        /// <param name="element"></param>
        public LanguageElementLocation(LanguageElement element)
            : base(element.Range)
        {
        }
    }
}
