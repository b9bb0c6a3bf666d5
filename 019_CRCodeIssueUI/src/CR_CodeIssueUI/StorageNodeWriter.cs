using DevExpress.CodeRush.Common;

namespace CR_CodeIssueUI
{
}
