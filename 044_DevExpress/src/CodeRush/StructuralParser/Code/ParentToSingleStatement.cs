using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A statement whose body may be one statement written without delimiters (if, else, while,
	/// do, for, foreach, lock, using, fixed), unlike a block, a switch, a case or a try.
	/// </summary>
	[Serializable]
	public abstract class ParentToSingleStatement : ParentingStatement
	{
		protected ParentToSingleStatement()
		{
		}
	}
}
