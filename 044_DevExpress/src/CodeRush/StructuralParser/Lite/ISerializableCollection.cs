using System.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A list of elements that the lite elements' binary cache writes and reads back as the same collection class.</summary>
	public interface ISerializableCollection : IList
	{
		CollectionType CollectionType { get; }
	}
}
