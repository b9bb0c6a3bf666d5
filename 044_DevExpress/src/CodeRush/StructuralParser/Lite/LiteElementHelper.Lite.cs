using System.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	sealed partial class LiteElementHelper
	{
		/// <summary>The typed form of AddElement: parents the element to <paramref name="parent"/> and adds it; any null argument makes it a no-op.</summary>
		public static void AddElement<T>(LiteElement parent, IList list, T element) where T : LiteElement
		{
			AddElement(parent, list, (LiteElement)element);
		}
	}
}
