using System;
using System.Collections;

namespace DevExpress.CodeRush.Core {
	/// <summary>A list of documents.</summary>
	public class DocumentCollection : CollectionBase {
		public int Add(Document document) {
			return List.Add(document);
		}
		public void Remove(Document document) {
			List.Remove(document);
		}
		public bool Contains(Document document) {
			return List.Contains(document);
		}
		/// <summary>Closes every document of the list, asking to save the changed ones.</summary>
		public void CloseAll() {
			foreach (Document document in new ArrayList(InnerList))
				if (document != null && !document.IsDisposed)
					document.Close();
		}
		public Document this[int index] {
			get { return (Document)List[index]; }
		}
	}

	/// <summary>A list of documents that can't be changed.</summary>
	public class ReadOnlyDocumentCollection : ReadOnlyCollectionBase {
		public ReadOnlyDocumentCollection(ICollection documents) {
			if (documents != null)
				InnerList.AddRange(documents);
		}
		public bool Contains(Document document) {
			return InnerList.Contains(document);
		}
		public Document this[int index] {
			get { return (Document)InnerList[index]; }
		}
	}
}
