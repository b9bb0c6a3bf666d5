/*
 * Reports a hint for a class that lacks some of the constructors its ancestor offers, as listed by
 * SourceModelUtils.GetMissingConstructors. The hint is given only when the inherited error check
 * does not already fire for the same class.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI
{
	public class CanImplementBaseTypeConstructorsSearcher : BaseTypeConstructorsAreNotImplementedSearcher
	{
		protected override bool TypeIsAppropriate(ITypeElement type)
		{
			return type as IClassElement != null;
		}
		protected override bool TypeHasIssue(ITypeElement type)
		{
			// Skipping classes the base check flags keeps one class from getting both the error
			// and this hint.
			if (base.TypeHasIssue(type))
			{
				return false;
			}
			if (type == null)
			{
				return false;
			}
			IElementCollection missingConstructors = SourceModelUtils.GetMissingConstructors(type, false);
			if (missingConstructors == null || missingConstructors.Count == 0)
			{
				return false;
			}
			return true;
		}
		protected override string IssueMessage
		{
			get
			{
				return "Can implement base type constructors";
			}
		}
		protected override CodeIssueType IssueType
		{
			get
			{
				return CodeIssueType.Hint;
			}
		}
	}
}
