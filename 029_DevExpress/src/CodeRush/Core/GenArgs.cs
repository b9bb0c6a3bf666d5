namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// How CodeRush.Language.GenerateElement generates an element's code: in which language,
    /// keeping the user's formatting or not, with the indent worked out from the element's place,
    /// and the code generator's two switches for support elements and comments taken from tokens.
    /// </summary>
    public class GenArgs
    {
        public GenArgs(bool saveFormat)
        {
            SaveFormat = saveFormat;
        }

        public GenArgs(bool saveFormat, bool calculateIndent, string languageId)
        {
            SaveFormat = saveFormat;
            CalculateIndent = calculateIndent;
            LanguageId = languageId;
        }

        public bool SaveFormat { get; set; }
        public bool CalculateIndent { get; set; }
        public string LanguageId { get; set; }
        public bool GeneratingInSupportElement { get; set; }
        public bool GenCommentsFromToken { get; set; }

        /// <summary>
        /// True while no language is named, so nothing can be generated.
        /// </summary>
        public bool IsEmptyLanguage
        {
            get { return string.IsNullOrEmpty(LanguageId); }
        }
    }
}
