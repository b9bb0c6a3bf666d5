using System;
using System.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A run of elements standing together where one element is expected (the statements that
	/// replace one call, the declarations generated in one go): they are its child nodes, in order.
	/// </summary>
	[Serializable]
	public class ElementList : LanguageElement
	{
		public ElementList()
		{
		}
		/// <summary>A list that holds the elements and becomes their parent.</summary>
		public ElementList(ICollection elements)
			: this(elements, true)
		{
		}
		/// <summary>
		/// A list that holds the elements; with <paramref name="setParent"/> false they are only
		/// looked at through the list and keep the parent they have in their own tree.
		/// </summary>
		public ElementList(ICollection elements, bool setParent)
		{
			if (elements == null)
				return;
			foreach (object item in elements)
			{
				LanguageElement element = item as LanguageElement;
				if (element == null)
					continue;
				if (setParent)
					AddNode(element);
				else
					OwnNodes.Add(element);
			}
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.ElementList; } }
	}
}
