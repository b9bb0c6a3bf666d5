using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
}
