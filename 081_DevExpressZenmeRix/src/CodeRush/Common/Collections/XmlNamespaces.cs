namespace DevExpress.CodeRush.Common.Collections {
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// A code namespace and the assembly that holds it, as an XAML xmlns maps to it.
	/// </summary>
	public class NamespaceInfo {
		public NamespaceInfo(string namespaceName, string assemblyName) {
			NamespaceName = namespaceName;
			AssemblyName = assemblyName;
		}
		public string NamespaceName { get; private set; }
		public string AssemblyName { get; private set; }
	}

	/// <summary>
	/// The xmlns definitions of an assembly (XmlnsDefinitionAttribute): each XML namespace maps to
	/// the list of code namespaces it stands for.
	/// </summary>
	public class XmlNamespaces : DictionaryBase {
		/// <summary>
		/// assemblyName may be null, meaning the assembly that declares the definition.
		/// </summary>
		public void Add(string xmlNamespace, string clrNamespace, string assemblyName) {
			Add(xmlNamespace, new NamespaceInfo(clrNamespace, assemblyName));
		}
		public void Add(string xmlNamespace, NamespaceInfo info) {
			IList<NamespaceInfo> infos = this[xmlNamespace];
			if(infos == null) {
				infos = new List<NamespaceInfo>();
				InnerHashtable[xmlNamespace] = infos;
			}
			infos.Add(info);
		}
		public IList<NamespaceInfo> this[string xmlNamespace] {
			get { return InnerHashtable[xmlNamespace] as IList<NamespaceInfo>; }
		}
		public void AddRange(string xmlNamespace, IEnumerable<NamespaceInfo> namespaces) {
			if(namespaces == null)
				return;
			foreach(NamespaceInfo info in namespaces)
				if(info != null)
					Add(xmlNamespace, info);
		}
		/// <summary>
		/// Merges the resolved definitions of another set into this one.
		/// </summary>
		public void Add(XmlNamespaces namespaces) {
			if(namespaces == null)
				return;
			foreach(DictionaryEntry entry in namespaces)
				AddRange(entry.Key as string, entry.Value as IList<NamespaceInfo>);
		}

		readonly List<NamespaceInfoUnresolved> _UnresolvedNamespaces = new List<NamespaceInfoUnresolved>();
		/// <summary>
		/// Definitions whose arguments are not literal strings (constants, concatenations); they are
		/// kept as the argument expressions until they can be evaluated.
		/// </summary>
		public List<NamespaceInfoUnresolved> UnresolvedNamespaces { get { return _UnresolvedNamespaces; } }
		public void AddUnresolved(object xmlNamespace, object namespaceName, object assemblyName) {
			_UnresolvedNamespaces.Add(new NamespaceInfoUnresolved(xmlNamespace, namespaceName, assemblyName));
		}
	}

	/// <summary>
	/// An xmlns definition held as its argument expressions, before they are evaluated.
	/// </summary>
	public class NamespaceInfoUnresolved {
		public NamespaceInfoUnresolved(object xmlNamespace, object namespaceName, object assemblyName) {
			XmlNamespace = xmlNamespace;
			NamespaceName = namespaceName;
			AssemblyName = assemblyName;
		}
		public object XmlNamespace { get; private set; }
		public object NamespaceName { get; private set; }
		public object AssemblyName { get; private set; }
	}

	/// <summary>
	/// The recommended prefixes of an assembly's XML namespaces (XmlnsPrefixAttribute), keyed by
	/// XML namespace.
	/// </summary>
	public class XmlPrefixes : DictionaryBase {
		public void Add(string xmlNamespace, string prefix) {
			IList<string> prefixes = this[xmlNamespace];
			if(prefixes == null) {
				prefixes = new List<string>();
				InnerHashtable[xmlNamespace] = prefixes;
			}
			prefixes.Add(prefix);
		}
		public IList<string> this[string xmlNamespace] {
			get { return InnerHashtable[xmlNamespace] as IList<string>; }
		}
		public void AddRange(string xmlNamespace, IEnumerable<string> prefixes) {
			if(prefixes == null)
				return;
			foreach(string prefix in prefixes)
				Add(xmlNamespace, prefix);
		}
		/// <summary>
		/// Merges the resolved prefixes of another set into this one.
		/// </summary>
		public void Add(XmlPrefixes prefixes) {
			if(prefixes == null)
				return;
			foreach(DictionaryEntry entry in prefixes)
				AddRange(entry.Key as string, entry.Value as IList<string>);
		}

		readonly List<UnresolvedPrefix> _UnresolvedPrefixes = new List<UnresolvedPrefix>();
		/// <summary>
		/// Prefixes whose arguments are not literal strings, kept as the argument expressions until
		/// they can be evaluated.
		/// </summary>
		public List<UnresolvedPrefix> UnresolvedPrefixes { get { return _UnresolvedPrefixes; } }
		public void AddUnresolved(object xmlNamespace, object prefix) {
			_UnresolvedPrefixes.Add(new UnresolvedPrefix(xmlNamespace, prefix));
		}

		public class UnresolvedPrefix {
			public UnresolvedPrefix(object xmlNamespace, object prefix) {
				XmlNamespace = xmlNamespace;
				Prefix = prefix;
			}
			public object XmlNamespace { get; private set; }
			public object Prefix { get; private set; }
		}
	}
}
