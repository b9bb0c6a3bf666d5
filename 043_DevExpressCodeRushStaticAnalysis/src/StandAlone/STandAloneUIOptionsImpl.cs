/*
 * Implements ICodeIssueUIOptions with fixed answers: every flag reports true and neither skip
 * check ever excludes a file. A stand-alone run therefore checks the whole solution, including
 * designer-generated and XAML files.
 */
using DevExpress.CodeRush.StaticAnalysisTools;

namespace DevExpress.CodeRush.StaticAnalysisTools.StandAlone
{
    public class StandAloneUIOptionsImpl : ICodeIssueUIOptions
    {
        public bool IsEnabled { get { return true; } }
        public bool IsSolutionWide { get { return true; } }
        public bool ShowProjectBar { get { return true; } }
        public bool ShowRightMarginBar { get { return true; } }
        public bool ShowCodeFixHint { get { return true; } }
        public bool CheckDesignerGeneratedFiles { get { return true; } }
        public bool CheckXAMLFiles { get { return true; } }

        public bool SkipFileByMask(string fileName)
        {
            return false;
        }

        public bool SkipFileCheck(string fullName, string projectFullName)
        {
            return false;
        }
    }
}
