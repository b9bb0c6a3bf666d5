using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A structured exception handler (__except (filter) { ... }) after a __try: the filter is
	/// ExceptionExpression, the body its nodes.
	/// </summary>
	[Serializable]
	public class Except : ParentingStatement
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.Except; } }
		public override bool CompletesPrevious { get { return true; } }
		public Expression ExceptionExpression { get; set; }
	}
}
