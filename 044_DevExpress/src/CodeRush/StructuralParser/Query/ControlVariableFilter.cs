/*
 * Accepts QueryIdent elements whose first range starts strictly before the given border point. It
 * never skips children, so identifiers nested at any depth are tested.
 */
namespace DevExpress.CodeRush.StructuralParser.Query
{
	class ControlVariableFilter : IElementFilter
	{
		SourcePoint _IterationBorder;
		public ControlVariableFilter(SourcePoint iterationBorder)
		{
			_IterationBorder = iterationBorder;
		}
		public bool Apply(IElement element)
		{
			return element is QueryIdent && element.Ranges.Count > 0 && (SourcePoint)element.Ranges[0].Start < _IterationBorder;
		}
		public bool SkipChildren(IElement element)
		{
			return false;
		}
	}
}
