/*
 * Fetches the sample code shown for a formatting rule. It picks the "On" sample when the rule is
 * enabled and the "Off" sample otherwise, reading from the Code Samples options storage after
 * setting its language ID.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting;

namespace DorbeVia.Formatting
{
    internal class CodeSamples
    {
        private const string STR_SamplesFile = @"Editor\Code Formatting\Code Samples";
        private const string STR_OffCode = "Off";
        private const string STR_OnCode = "On";
        private static string GetSampleCode(string languageId, string ruleName, string codeType)
        {
            using (DecoupledStorage storage = CodeRush.Options.GetStorage(STR_SamplesFile))
            {
                storage.LanguageID = languageId;
                // A missing entry yields an empty string.
                return storage.ReadString(ruleName, codeType, string.Empty);
            }
        }
        public static string GetCode(string languageId, BaseFormattingRule rule)
        {
            if (rule.Enabled)
                return GetSampleCode(languageId, rule.Name, STR_OnCode);
            else
                return GetSampleCode(languageId, rule.Name, STR_OffCode);
        }
    }
}
