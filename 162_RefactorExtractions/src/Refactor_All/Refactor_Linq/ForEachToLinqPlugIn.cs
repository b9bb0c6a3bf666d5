/*
 * Builds the ForEach to Linq refactoring provider when the plug-in is constructed and keeps it in
 * a field.
 */
using DevExpress.CodeRush.PlugInCore;

namespace Refactor_All.Refactor_Linq
{
    public sealed class ForEachToLinqPlugIn : StandardPlugIn
    {
		#region Members

		private ForEachToLinqRefactoring _ForEachToLinqRefactoring;

		#endregion

		public ForEachToLinqPlugIn()
        {
            _ForEachToLinqRefactoring = new ForEachToLinqRefactoring();
        }

    }
}
