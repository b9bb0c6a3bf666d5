using System.Windows.Forms;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;

using DevExpress.Refactor.Core;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Extensions;

namespace Refactor_CreateOverload
{
	public partial class CreateOverloadRefactoringPlugIn : DevExpress.CodeRush.PlugInCore.StandardPlugIn
	{
	}
}
