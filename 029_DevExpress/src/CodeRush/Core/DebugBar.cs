/*
 * Declares a toolbar hidden from editor completion whose only override names it "CodeRush Debug".
 */
using DevExpress.CodeRush.StructuralParser;
using System.Diagnostics;
using System.ComponentModel;

namespace DevExpress.CodeRush.Core
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class DebugBar : ToolbarBase
	{
		protected override string Name
		{
			get { return "CodeRush Debug"; }
		}
	}
}
