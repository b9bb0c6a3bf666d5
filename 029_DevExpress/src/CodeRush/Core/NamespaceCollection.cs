using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// The parts of one namespace, named by its full name (Location), as they are declared across
	/// files.
	/// </summary>
	public class NamespaceCollection : IEnumerable {
		readonly string _Name;
		readonly List<Namespace> _Namespaces = new List<Namespace>();

		public NamespaceCollection(string name) {
			_Name = name;
		}
		public void Add(Namespace nameSpace) {
			if (nameSpace != null && !_Namespaces.Contains(nameSpace))
				_Namespaces.Add(nameSpace);
		}
		public string Name { get { return _Name; } }
		public int Count { get { return _Namespaces.Count; } }
		public Namespace this[int index] { get { return _Namespaces[index]; } }
		public IEnumerator GetEnumerator() {
			return _Namespaces.GetEnumerator();
		}
	}

	/// <summary>
	/// The namespaces declared in one document, whatever their names; a name's parts are gathered
	/// from it into a NamespaceCollection.
	/// </summary>
	public class MixedNamespaceCollection : IEnumerable {
		readonly List<Namespace> _Namespaces = new List<Namespace>();

		public void Add(Namespace nameSpace) {
			_Namespaces.Add(nameSpace);
		}
		public void Clear() {
			_Namespaces.Clear();
		}
		/// <summary>
		/// Adds to the collection every namespace of this document whose full name is namespaceName.
		/// </summary>
		public void CollectNamespaces(string namespaceName, NamespaceCollection namespaceCollection) {
			if (namespaceCollection == null)
				return;
			foreach (Namespace nameSpace in _Namespaces)
				if (nameSpace.Location == namespaceName)
					namespaceCollection.Add(nameSpace);
		}
		public NamespaceCollection GetNamespaces(string namespaceName) {
			NamespaceCollection result = new NamespaceCollection(namespaceName);
			CollectNamespaces(namespaceName, result);
			return result;
		}
		public int Count { get { return _Namespaces.Count; } }
		public IEnumerator GetEnumerator() {
			return _Namespaces.GetEnumerator();
		}
	}
}
