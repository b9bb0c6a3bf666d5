using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StaticAnalysisTools;

namespace CR_CodeIssueUI
{
}
