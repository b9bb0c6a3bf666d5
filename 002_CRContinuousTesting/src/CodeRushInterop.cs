using System;
using System.Collections.Generic;
using System.IO;
using CR_ContinuousTesting.CodeCoverage;
using CR_ContinuousTesting.Options;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Testing;
using DevExpress.CodeRush.StructuralParser;

namespace CR_ContinuousTesting
{
    /// <summary>
    /// The continuous testing engine's calls into the IDE, answered by the core: actions, documents and their
    /// tokens, the coverage tool window, the caret, the options page's storage, the solution's projects and the
    /// theme with the window's colours.
    /// </summary>
    public class CodeRushInterop : ICodeRushInterop
    {
        // made when the coverage window first asks for its colours
        ContinuousTestingFormatMap formatMap;
        TextClassificationFormatMap syntaxFormatMap;

        void EventNexus_VSThemeChanged(EventArgs ea)
        {
            if (formatMap != null)
                formatMap.SetTheme(IsDarkThemeActive());
            var handler = themeChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        EventHandler themeChanged;
        /// <summary>The core's theme change, listened to while someone listens here.</summary>
        public event EventHandler VSThemeChanged
        {
            add
            {
                if (themeChanged == null)
                    EventNexus.VSThemeChanged += EventNexus_VSThemeChanged;
                themeChanged += value;
            }
            remove
            {
                themeChanged -= value;
                if (themeChanged == null)
                    EventNexus.VSThemeChanged -= EventNexus_VSThemeChanged;
            }
        }

        public DevExpress.CodeRush.Core.Action GetAction(string actionName)
        {
            return CodeRush.Actions.Get(actionName);
        }
        /// <summary>The text of an open document as the editor holds it, else the file's text on disk.</summary>
        public string GetDocumentText(string filePath)
        {
            TextDocument document = CodeRush.Documents.GetTextDocument(filePath);
            if (document != null)
                return document.Text;
            return File.Exists(filePath) ? File.ReadAllText(filePath) : null;
        }
        public TokenCollection GetTokens(string text, string language)
        {
            return CodeRush.Language.GetTokens(text, language);
        }
        public string GetLanguageID(string fileExt)
        {
            return CodeRush.Language.GetLanguageID(fileExt);
        }
        public void ShowToolWindow(Guid guid)
        {
            CodeRush.ToolWindows.Show(guid);
        }
        public ICodeCoverageToolWindow GetPlugInControl(Guid guid)
        {
            return CodeRush.ToolWindows.GetPlugInControl(guid) as ICodeCoverageToolWindow;
        }
        public string GetActiveDocumentFullName()
        {
            return CodeRush.Documents.ActiveFileName;
        }
        public int GetCurrentCaretLine()
        {
            return CodeRush.Documents.ActiveTextDocument == null ? -1 : CodeRush.Caret.Line;
        }
        public DecoupledStorage GetOptionsStorage()
        {
            return OptContinuousTesting.Storage;
        }
        /// <summary>The assembly names of the solution's projects, as the profiler names the modules it loads.</summary>
        public string[] GetProjectNames()
        {
            return new List<string>(GetProjectPathes().Keys).ToArray();
        }
        /// <summary>Each project's assembly name, with the path of the assembly its build puts out.</summary>
        public Dictionary<string, string> GetProjectPathes()
        {
            var result = new Dictionary<string, string>();
            SolutionElement solution = CodeRush.Source.ActiveSolution;
            if (solution == null)
                return result;
            foreach (ProjectElement project in solution.AllProjects)
            {
                string name = string.IsNullOrEmpty(project.AssemblyName) ? project.Name : project.AssemblyName;
                string path = AssemblySearcher.FindByProjectName(project.Name);
                if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(path))
                    result[name] = path;
            }
            return result;
        }
        public bool IsDarkThemeActive()
        {
            return CodeRush.VSSettings != null && CodeRush.VSSettings.IsDarkThemeEnabled();
        }
        public IContinuousTestingFormatMap FormatMap
        {
            get
            {
                if (formatMap == null)
                {
                    formatMap = new ContinuousTestingFormatMap();
                    formatMap.SetTheme(IsDarkThemeActive());
                }
                return formatMap;
            }
        }
        public ITextClassificationFormatMap SyntaxFormatMap
        {
            get { return syntaxFormatMap ?? (syntaxFormatMap = new TextClassificationFormatMap()); }
        }
    }
}
