using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Raises BeforeParse and AfterParse around the language service's full parses and the
    /// documents' incremental parses.
    /// </summary>
    public static partial class EventNexus
    {
        internal static void OnBeforeParse(string fileName, TextDocument textDocument)
        {
            FireHandler(CodeRushEventKey.BeforeParse, new BeforeParseEventArgs(fileName, textDocument));
        }
        internal static void OnBeforeParse(string fileName, TextDocument textDocument, SourceRange parseRange, LanguageElement parent, LanguageElement nodeBefore, LanguageElement nodeAfter, LanguageElementCollection deletedNodes)
        {
            FireHandler(CodeRushEventKey.BeforeParse, new BeforeParseEventArgs(fileName, textDocument, parseRange, parent, nodeBefore, nodeAfter, deletedNodes));
        }
        internal static void OnAfterParse(string fileName, TextDocument textDocument, LanguageElement parseResult, ErrorList errors)
        {
            FireHandler(CodeRushEventKey.AfterParse, new AfterParseEventArgs(fileName, textDocument, parseResult, errors));
        }
        internal static void OnAfterParse(string fileName, TextDocument textDocument, SourceRange parseRange, LanguageElement parent, LanguageElement nodeBefore, LanguageElement nodeAfter, LanguageElementCollection deletedNodes, LanguageElement parseResult, ErrorList errors, bool allChangesParsed)
        {
            FireHandler(CodeRushEventKey.AfterParse, new AfterParseEventArgs(fileName, textDocument, parseRange, parent, nodeBefore, nodeAfter, deletedNodes, parseResult, errors, allChangesParsed));
        }
    }
}
