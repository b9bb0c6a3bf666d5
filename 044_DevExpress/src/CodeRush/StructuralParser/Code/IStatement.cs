using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A statement of either model.</summary>
	public interface IStatement : IElement
	{
		/// <summary>The statements of the statement's body, in order (none for a statement without one).</summary>
		IEnumerable<IElement> GetBlockChildren();
	}
}
