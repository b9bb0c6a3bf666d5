using System;
using System.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// The list that holds an element's child nodes or detail nodes, and the base of the typed
	/// element collections. NodeList.Empty is the shared list an element reports before it has
	/// any nodes; it is never written to by the element model.
	/// </summary>
	[Serializable]
	public partial class NodeList : ArrayList
	{
		static readonly NodeList _Empty = new NodeList();

		public NodeList()
		{
		}
		public NodeList(ICollection collection)
			: base(collection)
		{
		}

		public static NodeList Empty { get { return _Empty; } }

		/// <summary>A new list of the same kind holding clones of the elements.</summary>
		public NodeList DeepClone()
		{
			return DeepClone(ElementCloneOptions.Default);
		}
		public virtual NodeList DeepClone(ElementCloneOptions options)
		{
			NodeList result = CreateInstance();
			for (int i = 0; i < Count; i++)
				result.Add(CloneItem(this[i], options));
			return result;
		}
		static object CloneItem(object item, ElementCloneOptions options)
		{
			BaseElement element = item as BaseElement;
			if (element != null)
				return element.Clone(options);
			IElement other = item as IElement;
			if (other != null)
				return other.Clone(options);
			return item;
		}

		public ArrayList ToArrayList()
		{
			return new ArrayList(this);
		}
	}
}
