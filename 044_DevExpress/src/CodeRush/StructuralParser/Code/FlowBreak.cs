using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A statement that leaves the normal flow (break, continue, goto, return, throw, exit); a
	/// return or throw carries its value as the statement's expression.
	/// </summary>
	[Serializable]
	public abstract partial class FlowBreak : SingleExpressionStatement
	{
		protected FlowBreak()
		{
		}
		protected FlowBreak(Expression expression)
			: base(expression)
		{
		}
	}
}
