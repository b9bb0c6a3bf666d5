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
	public class XmlNamespaces : Hashtable {
		/// <summary>
		/// assemblyName may be null, meaning the assembly that declares the definition.
		/// </summary>
		public void Add(string xmlNamespace, string clrNamespace, string assemblyName) {
			IList<NamespaceInfo> infos = this[xmlNamespace];
			if(infos == null) {
				infos = new List<NamespaceInfo>();
				base[xmlNamespace] = infos;
			}
			infos.Add(new NamespaceInfo(clrNamespace, assemblyName));
		}
		public IList<NamespaceInfo> this[string xmlNamespace] {
			get { return base[xmlNamespace] as IList<NamespaceInfo>; }
		}
	}

	/// <summary>
	/// The recommended prefixes of an assembly's XML namespaces (XmlnsPrefixAttribute), keyed by
	/// XML namespace.
	/// </summary>
	public class XmlPrefixes : Hashtable {
		public void Add(string xmlNamespace, string prefix) {
			IList<string> prefixes = this[xmlNamespace];
			if(prefixes == null) {
				prefixes = new List<string>();
				base[xmlNamespace] = prefixes;
			}
			prefixes.Add(prefix);
		}
		public IList<string> this[string xmlNamespace] {
			get { return base[xmlNamespace] as IList<string>; }
		}
	}
}
