using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeCleanup
{
    /// <summary>
    /// The code cleanup settings of one language: its rules in the order they run, whether the
    /// code is formatted afterwards and whether the cleanup asks before it changes the files.
    /// </summary>
    public class CodeCleanupSettings : IEnumerable<CodeCleanupRuleBase>
    {
        readonly List<CodeCleanupRuleBase> _Rules = new List<CodeCleanupRuleBase>();

        public CodeCleanupSettings(ParserLanguageID language)
        {
            Language = language;
        }

        public ParserLanguageID Language { get; private set; }
        public bool ApplyFormatting { get; set; }
        public bool EnableConfirmation { get; set; }

        internal List<CodeCleanupRuleBase> Rules
        {
            get { return _Rules; }
        }

        public IEnumerator<CodeCleanupRuleBase> GetEnumerator()
        {
            return _Rules.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
