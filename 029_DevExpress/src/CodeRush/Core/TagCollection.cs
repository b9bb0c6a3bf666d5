using System.Collections;

namespace DevExpress.CodeRush.Core {
	/// <summary>The inner tags of a <see cref="Tag"/>, in the order they were added until sorted.</summary>
	public class TagCollection : CollectionBase {
		public int Add(Tag tag) {
			return List.Add(tag);
		}
		public Tag this[int index] {
			get { return (Tag)List[index]; }
		}
		/// <summary>Sorts the tags by their "name" attribute, then by their tag name.</summary>
		public void Sort() {
			InnerList.Sort();
		}
	}
}
