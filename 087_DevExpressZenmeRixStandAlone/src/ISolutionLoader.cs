/*
 * Produces a parsed SolutionElement from a path to a solution.
 */
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.ZenmeRix.StandAlone {
	public interface ISolutionLoader
	{
		SolutionElement LoadFrom(string path);
	}
}
