/*
 * Holds cached results for one source file as plain read-write properties, with no checks, copying
 * or logic of its own.
 */
using System.Collections.Generic;
namespace DevExpress.CodeRush.StructuralParser {
	/// <summary>
	/// Each field keeps its default value, null for references and false for the flag, until a
	/// caller assigns it, because the constructor does nothing.
	/// </summary>
	public class SourceCacheData {
		/// <summary>
		/// The Hashtable is non-generic, so its keys and values come back as object and callers
		/// must cast them.
		/// </summary>
		System.Collections.Hashtable _FileReferenceHash;
		IElementCollection _Symbols;
		FriendAssemblies _FriendAssemblyNames;
		DevExpress.CodeRush.Common.Collections.XmlNamespaces _Xmlns;
		DevExpress.CodeRush.Common.Collections.XmlPrefixes _XmlnsPrefixes;
		TagPrefixInfoDictionary _TagPrefixes;
		bool _HasJavaScriptData;
		/// <summary>
		/// Kept separately from Symbols, and nothing in this class keeps the two collections in
		/// step.
		/// </summary>
		IElementCollection _ElementsHashSymbols;
		List<ScriptScope> _ScriptScopeList;
		public SourceCacheData() {
		}
		public System.Collections.Hashtable FileReferenceHash {
			get { return _FileReferenceHash; }
			set { this._FileReferenceHash = value; }
		}
		public IElementCollection Symbols {
			get { return _Symbols; }
			set { this._Symbols = value; }
		}
		public FriendAssemblies FriendAssemblyNames {
			get { return _FriendAssemblyNames; }
			set { this._FriendAssemblyNames = value; }
		}
		public DevExpress.CodeRush.Common.Collections.XmlNamespaces Xmlns {
			get { return _Xmlns; }
			set { this._Xmlns = value; }
		}
		public DevExpress.CodeRush.Common.Collections.XmlPrefixes XmlnsPrefixes {
			get { return _XmlnsPrefixes; }
			set { this._XmlnsPrefixes = value; }
		}
		public TagPrefixInfoDictionary TagPrefixes {
			get { return _TagPrefixes; }
			set { this._TagPrefixes = value; }
		}
		public bool HasJavaScriptData {
			get { return _HasJavaScriptData; }
			set { this._HasJavaScriptData = value; }
		}
		public IElementCollection ElementsHashSymbols {
			get { return _ElementsHashSymbols; }
			set { this._ElementsHashSymbols = value; }
		}
		public List<ScriptScope> ScriptScopeList {
			get { return _ScriptScopeList; }
			set { this._ScriptScopeList = value; }
		}
	}
}
