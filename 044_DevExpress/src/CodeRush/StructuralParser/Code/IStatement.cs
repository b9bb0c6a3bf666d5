using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A statement of either model.</summary>
	public interface IStatement : IElement
	{
		/// <summary>The statements of the statement's body, in order (none for a statement without one).</summary>
		IEnumerable<IElement> GetBlockChildren();
		/// <summary>True when the statement's body is a block in braces (or Visual Basic's block), not a single statement.</summary>
		bool HasDelimitedBlock { get; }
	}
}
