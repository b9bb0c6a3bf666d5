using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A statement of the full model. Its own parts (a condition, the returned value) are its
	/// detail nodes; the statements of its body, for statements that have one, are its child nodes.
	/// </summary>
	[Serializable]
	public partial class Statement : DelimiterCapableBlock, IStatement
	{
		Expression _SourceExpression;

		public Statement()
		{
		}

		/// <summary>
		/// The expression the statement stands for, where it was built from one (an assignment's
		/// AssignmentExpression, an increment standing alone); null otherwise.
		/// </summary>
		public Expression SourceExpression
		{
			get { return _SourceExpression; }
			set { _SourceExpression = value; }
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Statement; } }

		/// <summary>The statements of the body: the child nodes, in order.</summary>
		public IEnumerable<IElement> GetBlockChildren()
		{
			for (int i = 0; i < NodeCount; i++)
			{
				IElement child = Nodes[i] as IElement;
				if (child != null)
					yield return child;
			}
		}
	}
}
