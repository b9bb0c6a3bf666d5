/*
 * Wraps the IDE calls the plug-in needs: actions, document text and tokens, language IDs, tool
 * windows, the active document and caret, options storage, project names and paths, theme state,
 * and the coverage and syntax format maps.
 */
using CR_ContinuousTesting.CodeCoverage;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using System;
using System.Collections.Generic;
namespace CR_ContinuousTesting
{
    public interface ICodeRushInterop
    {
        DevExpress.CodeRush.Core.Action GetAction(string actionName);
        string GetDocumentText(string filePath);
        TokenCollection GetTokens(string text, string language);
        string GetLanguageID(string fileExt);
        void ShowToolWindow(Guid guid);
        ICodeCoverageToolWindow GetPlugInControl(Guid guid);

        string GetActiveDocumentFullName();
        /// <summary>
        /// The coverage engine treats -1 from this call as no caret line available.
        /// </summary>
        int GetCurrentCaretLine();

        DecoupledStorage GetOptionsStorage();
        string[] GetProjectNames();
        Dictionary<string, string> GetProjectPathes();

        bool IsDarkThemeActive();
        event EventHandler VSThemeChanged;

        IContinuousTestingFormatMap FormatMap { get; }
        ITextClassificationFormatMap SyntaxFormatMap { get; }
    }
}
