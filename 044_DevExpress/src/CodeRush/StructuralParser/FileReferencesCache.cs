/*
 * Builds and queries a per-file index that maps each name found in a parsed file to the line or
 * lines where it occurs, and holds a separate collection of lightweight elements for the same
 * file. Create walks the elements under the parsed file or under given root elements and turns
 * each into a name: CSS class names, id attribute values, member and type references, or a marker
 * for constructor initializers. It then records the start line of that element's range. Keys are
 * either the names or their hash codes, chosen at creation, and every lookup converts names the
 * same way. The lite elements can be released and are reloaded through ScriptScopeModel on next
 * access.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	using StringHash = System.Collections.Hashtable;

	[EditorBrowsable(EditorBrowsableState.Never)]
	public sealed class FileReferencesCache {
		/// <summary>
		/// Names indexed for a constructor initializer that targets this or base respectively,
		/// since such an initializer has no name of its own.
		/// </summary>
		public const string ThisTypeInitializerText = "$this$";
		public const string BaseTypeInitializerText = "$base$";
		/// <summary>
		/// Name key to line data; after OptimizeIndexesInformation each value is an int for one
		/// occurrence or an int[] for several.
		/// </summary>
		StringHash _Hash;
		ElementsHash _LiteElements;
		/// <summary>
		/// Set when the lite elements are dropped or were never built in memory; the LiteElements
		/// getter then reloads them.
		/// </summary>
		bool _DataIsReleased;
		ProjectElement _Project;
		string _FilePath;
		/// <summary>
		/// When false, keys are the names' hash codes instead of the strings, and lookups must
		/// convert names the same way, which the instance overload of GetStoringObject does.
		/// </summary>
		bool _StoreStrings = true;
		FileReferencesCache() {
			// Allows instantiation through Create static methods only.
		}
		/// <summary>
		/// Null passes through unchanged; otherwise returns the name itself or its boxed hash code,
		/// depending on storeStrings.
		/// </summary>
		static object GetStoringObject(string name, bool storeStrings) {
			if(name == null)
				return name;
			if(storeStrings)
				return name;
			return name.GetHashCode();
		}
		/// <summary>
		/// Same conversion as the static overload but using the mode stored at creation, so lookups
		/// match how the index was built.
		/// </summary>
		object GetStoringObject(string name) {
			if(name == null)
				return name;
			if(_StoreStrings)
				return name;
			return name.GetHashCode();
		}
		static string[] GetExternalNames(IElement node) {
			return LiteModelUtils.GetCssClassNamesFromAttribute(node);
		}
		/// <summary>
		/// Derives the single indexed name for an element. The listed reference, call and
		/// declaration kinds give their Name, and non-array type references give their name.
		/// Constructor initializers give one of the two marker constants, and HTML attributes give
		/// their value only when they are id attributes. Other kinds keep the empty string. With a
		/// project, a built-in type name is then replaced by its simple name before the result is
		/// cleaned up and interned.
		/// </summary>
		static string GetExternalName(StringHash builtInTypes, StringHash notBuiltInTypes, StringHash simpleNames, IElement node, ProjectElement project) {
			if(node == null)
				return null;
			string result = string.Empty;
			switch(node.ElementType) {
				case LanguageElementType.IdentifierExpression:
				case LanguageElementType.PropertyReferenceExpression:
				case LanguageElementType.UnresolvedTypeReferenceExpression:
				case LanguageElementType.ProcedureReference:
				case LanguageElementType.MethodReferenceExpression:
				case LanguageElementType.ElementReferenceExpression:
				case LanguageElementType.CLRCopyExpression:
				case LanguageElementType.CallExpression:
				case LanguageElementType.ForEachStatement:
				case LanguageElementType.ObjectCreateExpression:
				case LanguageElementType.SwitchStatement:
				case LanguageElementType.CastExpression:
				case LanguageElementType.CatchClause:
				case LanguageElementType.FriendlyNameReference:
				case LanguageElementType.QualifiedElementReference:
				case LanguageElementType.CppQualifiedElementReference:
				case LanguageElementType.QualifiedMethodReference:
				case LanguageElementType.QualifiedNestedReference:
				case LanguageElementType.NestedMethodReference:
				case LanguageElementType.MethodCallExpression:
				case LanguageElementType.MethodCall:
				case LanguageElementType.Attribute:
				case LanguageElementType.TypeOfExpression:
				case LanguageElementType.AttributeVariableInitializer:
				case LanguageElementType.AspxControlReference:
				case LanguageElementType.Method:
					result = node.Name;
					break;
				case LanguageElementType.TypeReferenceExpression: {
						ITypeReferenceExpression refExpression = (ITypeReferenceExpression)node;
						if(!refExpression.IsArrayType)
							result = refExpression.Name;
					};
					break;
				case LanguageElementType.ConstructorInitializer: {
						IConstructorInitializerElement memberReference = (IConstructorInitializerElement)node;
						if(memberReference.Target == InitializerTarget.This) {
							result = ThisTypeInitializerText;
						} else
							result = BaseTypeInitializerText;
					}
					break;
				case LanguageElementType.HtmlAttribute: {
						IHtmlAttribute htmlAttribute = (IHtmlAttribute)node;
						if(LiteModelUtils.IsIdHtmlAttribute(htmlAttribute))
							result = htmlAttribute.Value;
						break;
					}
			}
			// notBuiltInTypes remembers names already found not to be built in, and builtInTypes
			// maps a built-in name to its full type name, so IsBuiltInType runs at most once per
			// distinct name within one index build.
			if(project != null && result != null) {
				object objectNotBuilt = notBuiltInTypes[result];
				if(objectNotBuilt == null) { // Is Build In?
					object objectBuilt = builtInTypes[result];
					if(objectBuilt != null) {
						result = GetSimpleName(simpleNames, project, (string)objectBuilt);
					} else {
						if(project.IsBuiltInType(node, result)) { // adding built-in type to... set
							string fullName = project.GetFullTypeName(node, result);
							builtInTypes.Add(result, fullName);
							result = GetSimpleName(simpleNames, project, result);
						} else
							notBuiltInTypes.Add(result, result);
					}
				}
			}
			result = SourceModelUtils.CleanUpName(result);
			return GlobalStringStorage.Intern(result);
		}
		/// <summary>
		/// Caches LiteModelUtils.GetSimpleName results per name in simpleNames; a null result reads
		/// back as a miss and is computed again.
		/// </summary>
		static string GetSimpleName(StringHash simpleNames, ProjectElement project, string name) {
			object obj = simpleNames[name];
			if(obj == null) {
				obj = LiteModelUtils.GetSimpleName(project, name, true);
				simpleNames[name] = obj;
			}
			if(obj != null)
				return (string)obj;
			return null;
		}
		/// <summary>
		/// Uses the element's first range, falling back to its first name range when that is empty;
		/// only the start line of the result is kept.
		/// </summary>
		static TextRange GetRange(IElement element) {
			TextRange result = element.FirstRange;
			if(result.IsEmpty)
				result = element.FirstNameRange;
			return result;
		}
		/// <summary>
		/// Walks the node and all its descendants, skipping nulls and elements already visited.
		/// Each element's name, or each class name of a CSS class attribute, is recorded at the
		/// element's start line. The three type caches come from the caller and are shared across
		/// all roots of one build.
		/// </summary>
		static void BuildWordsIndex(StringHash table, StringHash builtInTypes, StringHash notBuiltInTypes, StringHash simpleNames, IElement node, bool storeStrings) {
			if(node == null)
				return;
			// project is null when the node's project is not a ProjectElement, and GetExternalName
			// then skips the built-in type step.
			ProjectElement project = node.Project as ProjectElement;
			IEnumerable<IElement> nodes = SourceModelUtils.GetAllChildrenEnumerator(node, new AllElementsFilter());
			StringHash hash = new StringHash();
			foreach(IElement element in nodes) {
				if(element == null)
					continue;
				if(hash.ContainsKey(element))
					continue;
				hash.Add(element, element);
				if(CanHaveSomeNames(element))
					AddNames(GetExternalNames(element), GetRange(element), table, storeStrings);
				else
					AddName(GetExternalName(builtInTypes, notBuiltInTypes, simpleNames, element, project), GetRange(element), table, storeStrings);
			}
		}
		static void AddNames(string[] names, TextRange range, StringHash table, bool storeStrings) {
			if(names == null || names.Length == 0 || table == null)
				return;
			foreach(string name in names)
				AddName(name, range, table, storeStrings);
		}
		static bool CanHaveSomeNames(IElement element) {
			return LiteModelUtils.IsCssClassHtmlAttribute(element);
		}
		static void AddName(string name, TextRange range, StringHash table, bool storeStrings) {
			if(String.IsNullOrEmpty(name) || table == null)
				return;
			object index = GetStoringObject(name, storeStrings);
			object item = table[index];
			if(item == null) {
				table.Add(index, range.Start.Line);
			} else {
				List<int> lines = item as List<int>;
				if(lines == null) {
					lines = new List<int>();
					lines.Add((int)item);
					table[index] = lines;
				}
				lines.Add(range.Start.Line);
			}
		}
		/// <summary>
		/// Each build starts with fresh type caches, so built-in decisions are not shared between
		/// separate indexes.
		/// </summary>
		static StringHash BuildWordsIndex(IElement scope, bool caseSensitive, bool storeStrings) {
			StringHash builtInTypesHash = new StringHash();
			StringHash notBuiltInTypes = new StringHash();
			StringHash simpleNames = new StringHash();
			StringHash result = HashtableUtils.CreateHashtable(caseSensitive);
			BuildWordsIndex(result, builtInTypesHash, notBuiltInTypes, simpleNames, scope, storeStrings);
			return result;
		}
		static StringHash BuildWordsIndex(IElementCollection rootElements, bool caseSensitive, bool storeStrings) {
			StringHash builtInTypesHash = new StringHash();
			StringHash notBuiltInTypes = new StringHash();
			StringHash simpleNames = new StringHash();
			StringHash result = HashtableUtils.CreateHashtable(caseSensitive);
			// A null or empty root collection yields an empty table rather than null.
			if(rootElements == null || rootElements.Count == 0)
				return result;
			foreach(IElement node in rootElements)
				BuildWordsIndex(result, builtInTypesHash, notBuiltInTypes, simpleNames, node, storeStrings);
			return result;
		}
		static bool IsGlobalAttributeSection(AttributeSection section) {
			return section != null && section.TargetNode == null;
		}
		static ElementsHash BuildLiteElements(SourceFile file) {
			return BuildLiteElements(file, file == null ? null : file.Children);
		}
		static ElementsHash BuildLiteElements(SourceFile file, IElementCollection elements) {
			return new ElementsHash(file, elements);
		}

		/// <summary>
		/// Uses the Hashtable keys as a set, so each line number is added once across all names.
		/// </summary>
		void CollectLines(StringHash cache, int[] lines) {
			if(cache == null || lines == null || lines.Length == 0)
				return;
			for(int i = 0; i < lines.Length; i++) {
				if(!cache.ContainsKey(lines[i]))
					cache.Add(lines[i], lines[i]);
			}
		}
		/// <summary>
		/// Finalizes value shapes after building: each List&lt;int&gt; becomes an int for one line
		/// or an int[] for several, which is what GetLines expects, while plain int values stay as
		/// they are. The [3, 7, 7] list from AddName becomes int[] {3, 7, 7}.
		/// </summary>
		static void OptimizeIndexesInformation(StringHash hash) {
			if(hash == null)
				return;
			// Keys are copied first because assigning values while enumerating the Hashtable's
			// Keys would invalidate the enumerator.
			object[] keys = new object[hash.Keys.Count];  //For Contract tool
			hash.Keys.CopyTo(keys, 0);

			foreach(object key in keys) {
				List<int> values = hash[key] as List<int>;
				if(values != null) {
					int[] lines = values.ToArray();
					if(lines == null || lines.Length == 0)
						hash[key] = null;
					else if(lines.Length == 1)
						hash[key] = lines[0];
					else
						hash[key] = lines;
				}
			}
		}
		/// <summary>
		/// Marks the data released, so the next LiteElements read reloads it through
		/// ScriptScopeModel.
		/// </summary>
		internal void RemoveLiteElements() {
			_DataIsReleased = true;
			_LiteElements = null;
		}
		/// <summary>
		/// Without explicit elements, the lite elements come from the proxy file's children; a null
		/// proxy passes a null collection to ElementsHash.
		/// </summary>
		internal void SetElementsHash(SourceFile proxy, IElementCollection elements) {
			if(elements == null)
				_LiteElements = BuildLiteElements(proxy);
			else
				_LiteElements = BuildLiteElements(proxy, elements);
		}
		public static FileReferencesCache Create(SourceFile proxy, SourceFile parsedFile, bool caseSensitive) {
			return Create(proxy, parsedFile, caseSensitive, true);
		}
		public static FileReferencesCache Create(SourceFile proxy, SourceFile parsedFile, IElementCollection rootElements, bool caseSensitive) {
			return Create(proxy, parsedFile, rootElements, caseSensitive, true);
		}
		/// <summary>
		/// Only clears this file's entry in ScriptScopeModel; the name index is kept.
		/// </summary>
		public void Clear() {
			ScriptScopeModel.Instance.Clear(_FilePath);
		}
		internal static FileReferencesCache Create(SourceFile proxy, SourceFile parsedFile, bool caseSensitive, bool storeStrings) {
			return Create(proxy, parsedFile, null, caseSensitive, storeStrings);
		}
		/// <summary>
		/// Main factory: indexes the whole parsed file when rootElements is null, otherwise only
		/// the given roots, then builds lite elements from the proxy and finally compacts the index
		/// values. File path and project are taken from proxy, so it must not be null.
		/// </summary>
		public static FileReferencesCache Create(SourceFile proxy, SourceFile parsedFile, IElementCollection rootElements, bool caseSensitive, bool storeStrings) {
			FileReferencesCache result = new FileReferencesCache();
			result._FilePath = proxy.FilePath;
			result._Project = proxy.Project as ProjectElement;
			result._StoreStrings = storeStrings;
			if(rootElements == null)
				result._Hash = BuildWordsIndex(parsedFile, caseSensitive, storeStrings);
			else
				result._Hash = BuildWordsIndex(rootElements, caseSensitive, storeStrings);
			result.SetElementsHash(proxy, rootElements);
			OptimizeIndexesInformation(result._Hash);
			return result;
		}
		/// <summary>
		/// Wraps a ready-made index as is, without OptimizeIndexesInformation, so its values must
		/// already be int or int[] for GetLines to read them.
		/// </summary>
		internal static FileReferencesCache Create(SourceFile proxy, IElementCollection liteElements, StringHash hash, bool storeStrings) {
			FileReferencesCache result = new FileReferencesCache();
			result._FilePath = proxy.FilePath;
			result._StoreStrings = storeStrings;
			result._Project = proxy.Project as ProjectElement;
			result._Hash = hash;
			result._LiteElements = BuildLiteElements(proxy, liteElements);
			return result;
		}
		/// <summary>
		/// Creates an entry with no lite elements in memory: it is marked released, and the script
		/// scopes are handed to ScriptScopeModel under the file path so LoadData can restore them
		/// later.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static FileReferencesCache Create(SourceFile proxy, StringHash hash, bool storeStrings, List<ScriptScope> scriptScopes) {
			FileReferencesCache result = new FileReferencesCache();
			result._FilePath = proxy.FilePath;
			result._Project = proxy.Project as ProjectElement;
			result._StoreStrings = storeStrings;
			result._Hash = hash;
			result._DataIsReleased = true;
			ScriptScopeModel.Instance.SetScriptScopes(result._FilePath, scriptScopes);
			return result;
		}
		/// <summary>
		/// The data stays marked released when ScriptScopeModel reports that loading failed.
		/// </summary>
		void LoadData() {
			_DataIsReleased = !ScriptScopeModel.Instance.LoadData(_FilePath, _Project);
		}
		public bool Contains(string name) {
			if(_Hash == null)
				return false;
			object t = _Hash[GetStoringObject(name)];
			return t != null;
		}
		/// <summary>
		/// True as soon as any one of the names is indexed; null or empty input gives false.
		/// </summary>
		public bool Contains(StringCollection names) {
			if(names == null || names.Count == 0)
				return false;
			for(int i = 0; i < names.Count; i++) {
				if(Contains(names[i]))
					return true;
			}
			return false;
		}
		/// <summary>
		/// Returns null for unknown names; a single stored line is wrapped in a new one-element
		/// array, while a stored int[] is returned directly, so changes to it change the index.
		/// </summary>
		public int[] GetLines(string name) {
			if(_Hash == null)
				return null;
			object t = _Hash[GetStoringObject(name)];
			if(t == null)
				return null;
			int[] lines = t as int[];
			if(lines != null)
				return lines;
			return new int[] { (int)t };
		}
		/// <summary>
		/// Merges the lines of all names without duplicates; the order follows the Hashtable keys
		/// and is not sorted. Returns null when no name has any line.
		/// </summary>
		public int[] GetLines(StringCollection names) {
			if(names == null || names.Count == 0)
				return null;
			StringHash cache = new StringHash();
			for(int i = 0; i < names.Count; i++) {
				int[] lines = GetLines(names[i]);
				CollectLines(cache, lines);
			}
			if(cache == null || cache.Count == 0)
				return null;
			int[] linesResult = new int[cache.Count];
			cache.Keys.CopyTo(linesResult, 0);
			return linesResult;
		}
		public IDictionaryEnumerator GetEnumerator() {
			return _Hash.GetEnumerator();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public StringHash Hash { get { return _Hash; } }
		/// <summary>
		/// Reloads released data first, then tells the project that this file's script data was
		/// used.
		/// </summary>
		public IElementCollection LiteElements {
			get {
				if(_DataIsReleased)
					LoadData();
				if(_Project != null)
					_Project.UpdateScriptDataPriority(_FilePath);
				return _LiteElements.Elements;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool DataIsReleased {
			get {
				return _DataIsReleased;
			}
		}
		/// <summary>
		/// Admits every element and never skips children, so the walk in BuildWordsIndex covers the
		/// whole subtree.
		/// </summary>
		class AllElementsFilter : IElementFilter {
			#region IElementFilter Members

			public bool Apply(IElement element) {
				return true;
			}
			public bool SkipChildren(IElement element) {
				return false;
			}

			#endregion
		}
	}
}
