using System.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The files an element is declared in.</summary>
	public interface ISourceFileCollection : IEnumerable
	{
		int Count { get; }
		ISourceFile this[int index] { get; }
	}
}
