/*
 * Supplies code analysis with the solution already open in CodeRush, returning it directly and
 * reporting no progress.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;

namespace CR_DuplicateCodeUI
{
    public class CodeRushActiveSolutionInfo : DevExpress.CodeRush.StructuralParser.CodeAnalysis.ISolutionInfo
    {
        public SolutionElement Load(ITaskProgress progress)
        {
            return CodeRush.Source.ActiveSolution;
        }
    }
}
