// Stand-in for the IDE (it can't run here): the user presses keys in an open solution once the IDE has parsed it, as
// the refactorings that change a member's callers are offered only then (162's Reorder Parameters).
using DevExpress.CodeRush.Core;

namespace IdeHost
{
	public partial class Ide
	{
		/// <summary>Runs what is posted to the shell's thread until the open solution is parsed.</summary>
		void WaitForParse()
		{
			WaitFor(() => !_Dte.SolutionObject.get_IsOpen() || CodeRush.Source.ActiveSolution == null || CodeRush.Source.ActiveSolution.IsParsed);
		}
	}
}
