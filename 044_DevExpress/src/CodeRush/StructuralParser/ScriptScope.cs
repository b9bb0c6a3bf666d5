/*
 * Builds a tree of scopes for a parsed script and indexes the local, context and property
 * declarations in each scope by the hash of their name. A scope built from an element walks that
 * element's children recursively. Each scope element found becomes a nested scope, which walks its
 * own subtree. SaveData and LoadData write and read the range, the hash keys and the nested scopes
 * in a fixed prefix order. A scope read from a stream keeps only hash lists and is marked
 * released, so a lookup for a name whose hash it holds asks ScriptScopeModel to reload the file's
 * data. MergeData moves the dictionaries and element of a freshly built tree into an existing one,
 * matching nested scopes by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.ComponentModel;
using DevExpress.CodeRush.Common;
using EnvDTE;
using DevExpress;
namespace DevExpress.CodeRush.StructuralParser {
	#region ScriptScope
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ScriptScope {
		/// <summary>
		/// True while this scope holds only hash lists and no elements. The stream constructor and
		/// RemoveLoadableData set it, and LoadData() keeps it true when the model reports that
		/// loading failed.
		/// </summary>
		bool _DataIsReleased = false;
		ScriptScope _Parent;
		IElement _ScopeElement;
		ProjectElement	_Project;
		TextRange	_Range;
		string _FilePath;
		/// <summary>
		/// Snapshots of the dictionary keys, filled by SetHashList or read from a stream. A
		/// released scope uses them to decide whether a name might be declared here. They stay null
		/// when the matching dictionary was empty.
		/// </summary>
		List<int> _ContextDeclarationsHash = null;
		List<int> _LocalDeclarationsHash = null;
		List<int> _PropertyDeclarationsHash = null;
		/// <summary>
		/// Keys are string.GetHashCode of the element name, so one bucket holds every element whose
		/// name shares that hash, and a lookup can return elements with a different name.
		/// </summary>
		Dictionary<int, List<IElement>> _ContextDeclarations;
		Dictionary<int, List<IElement>> _LocalDeclarations;
		Dictionary<int, List<IElement>> _PropertyDeclarations;
		List<ScriptScope> _NestedScopes;
		/// <summary>
		/// Indexes eagerly: the project comes from the element, or from its first file when the
		/// element has none.
		/// </summary>
		public ScriptScope(IElement element) {
			_ScopeElement = element;
			_Project = GetProject(_ScopeElement);
			_FilePath = GetFilePath(_ScopeElement);
			_Range = GetRange(_ScopeElement);
			ProcessChildren(element);
		}
		/// <summary>
		/// Reads the layout that SaveData writes. Nested scopes read here take this scope's file
		/// path and project.
		/// </summary>
		public ScriptScope(System.IO.BinaryReader reader, string filePath, ProjectElement project) {
			_DataIsReleased = true;
			_FilePath = filePath;
			_Project = project;
			_ScopeElement = null;
			LoadData(reader);
		}
		/// <summary>
		/// For HTML script definitions the range is the script's code range rather than the
		/// element's first range.
		/// </summary>
		TextRange GetRange(IElement scopeElement) {
			if (scopeElement == null) {
				return TextRange.Empty;
			}
			if (scopeElement is IHtmlScriptDefinition) {
				return (scopeElement as IHtmlScriptDefinition).CodeRange;
			}
			return scopeElement.FirstRange;
		}
		string GetFilePath(IElement element) {
			if (element == null || element.FirstFile == null) {
				return string.Empty;
			}
			return (element.FirstFile as IElement).Name;
		}
		ProjectElement GetProject(IElement element) {
			if (element == null) {
				return null;
			}
			if (element.Project != null) {
				return element.Project as ProjectElement;
			}
			if (element.FirstFile == null) {
				return null;
			}
			return (element.FirstFile as IElement).Project as ProjectElement;
		}
		/// <summary>
		/// A hash list is rebuilt only for a non-empty dictionary. Otherwise the earlier list
		/// stays, so hash lists read from a stream survive while the dictionaries are still null.
		/// </summary>
		void SetHashList() {
			if (_ContextDeclarations != null && _ContextDeclarations.Count > 0) {
				_ContextDeclarationsHash = new List<int>(_ContextDeclarations.Count);
			}
			if (_LocalDeclarations != null && _LocalDeclarations.Count > 0) {
				_LocalDeclarationsHash = new List<int>(_LocalDeclarations.Count);
			}
			if (_PropertyDeclarations != null && _PropertyDeclarations.Count > 0) {
				_PropertyDeclarationsHash = new List<int>(_PropertyDeclarations.Count);
			}
			SetHashList(_ContextDeclarations, _ContextDeclarationsHash);
			SetHashList(_LocalDeclarations, _LocalDeclarationsHash);
			SetHashList(_PropertyDeclarations, _PropertyDeclarationsHash);
		}
		/// <summary>
		/// The list is non-null here, because the caller allocated it for every non-empty
		/// dictionary.
		/// </summary>
		void SetHashList(Dictionary<int, List<IElement>> dictionary, List<int> list) {
			if (dictionary == null || dictionary.Count == 0) {
				return;
			}
			foreach( int hash in dictionary.Keys) {
				list.Add( hash);
			}
		}
		/// <summary>
		/// Empties each bucket but keeps the keys.
		/// </summary>
		void RemoveIElements(Dictionary<int, List<IElement>> dictionary) {
			if (dictionary == null) {
				return;
			}
			foreach( List<IElement> list in dictionary.Values) {
				list.Clear();
			}
		}
		void RemoveIElements() {
			RemoveIElements(_ContextDeclarations);
			RemoveIElements(_LocalDeclarations);
			RemoveIElements(_PropertyDeclarations);
			_ScopeElement = null;
		}
		/// <summary>
		/// A child is classified by the first check it passes, in the order local, context,
		/// property. Separately, a scope element also gets its own nested scope, and its subtree is
		/// skipped here because the nested constructor walks it. A scope element can therefore be
		/// registered both in this scope and as its own scope.
		/// </summary>
		void ProcessChildren(IElement element) {
			if (element == null) {
				return;
			}
			foreach( IElement child in element.Children) {
				if (ScriptScopeModel.IsLocalDeclaration(child)) {
					RegisterLocalDeclaration( child);
				}
				else if (ScriptScopeModel.IsContextDeclaration( child)) {
					RegisterContextDeclaration( child);
				}
				else if (ScriptScopeModel.IsProperty( child)) {
					RegisterProperty(child);
				}
				if (ScriptScopeModel.IsScopeElement( child)) {
					RegisterScope( child);
					continue;
				}
				ProcessChildren(child);
			}
		}
		void SetParent(ScriptScope scope) {
			_Parent = scope;
		}
		/// <summary>
		/// The nested scope finishes its whole walk before its parent is set, so it has no parent
		/// during construction.
		/// </summary>
		void RegisterScope(IElement element) {
			ScriptScope scope = new ScriptScope(element);
			if (_NestedScopes == null) {
				_NestedScopes = new List<ScriptScope>();
			}
			_NestedScopes.Add( scope);
			scope.SetParent( this);
		}
		/// <summary>
		/// Indexes the resolved element, not the raw child. Null or unnamed results are dropped,
		/// and an element already in its bucket (by Equals) is not added twice.
		/// </summary>
		void AddToDictionary(Dictionary<int, List<IElement>> dictionary, IElement element) {
			if (element == null) {
				return;
			}
			IElement usableElement = ScriptScopeModel.GetValuableElement( element);
			if (usableElement == null) {
				return;
			}
			string name = usableElement.Name;
			if (string.IsNullOrEmpty(name)) {
				return;
			}
			int hash = name.GetHashCode();
			List<IElement> list;
			if (!dictionary.TryGetValue(hash, out list)) {
				list = new List<IElement>();
				dictionary.Add( hash, list);
			}
			if (list.Contains(usableElement)) {
				return;
			}
			list.Add( usableElement);
		}
		void RegisterContextDeclaration(IElement child) {
			if (_ContextDeclarations == null) {
				_ContextDeclarations = new Dictionary<int, List<IElement>>();
			}
			// Context declarations are keyed by the assignment's left-side expression.
			IExpression leftSide = ScriptScopeModel.GetAssignmentLeftSide( child);
			AddToDictionary( _ContextDeclarations, leftSide);
		}
		void RegisterLocalDeclaration(IElement child) {
			if (_LocalDeclarations == null) {
				_LocalDeclarations = new Dictionary<int, List<IElement>>();
			}
			AddToDictionary( _LocalDeclarations, child);
		}
		void RegisterProperty(IElement child) {
			if (_PropertyDeclarations == null) {
				_PropertyDeclarations = new Dictionary<int, List<IElement>>();
			}
			AddToDictionary( _PropertyDeclarations, child);
		}
		/// <summary>
		/// Returns a new empty array, never null, when nothing matches. A hit returns a copy of the
		/// bucket and raises the file's usage priority.
		/// </summary>
		IElement[] GetCustomDeclarations(Dictionary<int, List<IElement>> list, string name) {
			if (list == null || string.IsNullOrEmpty(name)) {
				return new IElement[0];
			}
			int hash = name.GetHashCode();
			List<IElement> scopeDeclarationList ;
			if (!list.TryGetValue(hash, out scopeDeclarationList)) {
				return new IElement[0]; // We didn't find requested declaration
			}
			if ((scopeDeclarationList == null) || (scopeDeclarationList.Count == 0)) {
				return new IElement[0]; // We didn't find requested declaration
			}
			UpdateUsageData();
			return scopeDeclarationList.ToArray();
		}
		/// <summary>
		/// Empties the dictionary in place. The field that passed it then holds an empty dictionary
		/// rather than null.
		/// </summary>
		void ClearDeclarations(Dictionary<int, List<IElement>> declarations) {
			if (declarations == null) {
				return;
			}
			declarations.Clear();
			declarations = null;
		}
		void ClearNestedScopes() {
			if (_NestedScopes == null) {
				return;
			}
			foreach( ScriptScope scope in _NestedScopes) {
				if (scope == null) {
					continue;
				}
				scope.Clear();
			}
			_NestedScopes.Clear();
			_NestedScopes = null;
		}
		/// <summary>
		/// Four Int32 values: start line, start offset, end line, end offset.
		/// </summary>
		void SaveRange(System.IO.BinaryWriter writer, TextRange range) {
			writer.Write( range.Start.Line);
			writer.Write( range.Start.Offset);
			writer.Write( range.End.Line);
			writer.Write( range.End.Offset);
		}
		TextRange LoadRange(System.IO.BinaryReader reader) {
			int startLine = reader.ReadInt32();
			int startOffset = reader.ReadInt32();
			int endLine = reader.ReadInt32();
			int endOffset = reader.ReadInt32();
			return new TextRange(startLine, startOffset, endLine, endOffset);
		}
		/// <summary>
		/// Writes a count and then the hashes. A null list is written as zero, and LoadKeys turns
		/// zero back into null.
		/// </summary>
		void SaveKeys(System.IO.BinaryWriter writer, List<int> hashList) {
			int count = 0;
			if (hashList != null) {
				count = hashList.Count;
			}
			writer.Write(count);
			for( int index = 0; index < count; index++) {
				writer.Write(hashList[index]);
			}
		}
		List<int> LoadKeys(System.IO.BinaryReader reader) {
			int count = reader.ReadInt32();
			if (count <= 0) {
				return null;
			}
			List<int> hashList = new List<int>(count);
			for( int index = 0; index < count; index++) {
				hashList.Add( reader.ReadInt32());
			}
			return hashList;
		}
		/// <summary>
		/// Each nested scope writes its own range, keys and children before the next sibling, which
		/// gives depth-first order.
		/// </summary>
		void SaveNestedScopes(System.IO.BinaryWriter writer, List<ScriptScope> nestedScopes) {
			int count = 0;
			if (nestedScopes != null) {
				count = nestedScopes.Count;
			}
			writer.Write( count);
			for( int index = 0; index < count; index++) {
				ScriptScope nestedScope = nestedScopes[index];
				nestedScope.SaveData(writer);
			}
		}
		/// <summary>
		/// Each stream constructor consumes its whole subtree before the next sibling is read,
		/// which matches the write order.
		/// </summary>
		void LoadNestedScopes(System.IO.BinaryReader reader) {
			int count = reader.ReadInt32();
			if (count <= 0) {
				return;
			}
			_NestedScopes = new List<ScriptScope>(count);
			for( int index = 0; index < count; index++) {
				ScriptScope newScope = new ScriptScope(reader, this._FilePath, this._Project);
				_NestedScopes.Add(newScope);
				newScope.SetParent(this);
			}
		}
		/// <summary>
		/// Refreshes the hash lists first, so the keys written match the current dictionaries.
		/// </summary>
		internal void SaveData(System.IO.BinaryWriter writer) {
			SetHashList();
			SaveRange(writer, this.Range);
			SaveKeys(writer, _ContextDeclarationsHash);
			SaveKeys(writer, _LocalDeclarationsHash);
			SaveKeys(writer, _PropertyDeclarationsHash);
			SaveNestedScopes(writer, _NestedScopes);
		}
		/// <summary>
		/// The read order must match SaveData exactly. Any change to one needs the same change to
		/// the other.
		/// </summary>
		internal void LoadData(System.IO.BinaryReader reader) {
			_Range = LoadRange(reader);
			_ContextDeclarationsHash = LoadKeys(reader);
			_LocalDeclarationsHash = LoadKeys(reader);
			_PropertyDeclarationsHash = LoadKeys(reader);
			LoadNestedScopes(reader);
		}
		/// <summary>
		/// Takes the other scope's dictionaries, hash lists and element by reference. Range, file
		/// path, project and parent stay as they are.
		/// </summary>
		internal void MergeData(ScriptScope newScope) {
			if (newScope == null) {
				return;
			}
			this._ContextDeclarations = newScope._ContextDeclarations;
			this._ContextDeclarationsHash = newScope._ContextDeclarationsHash;
			this._LocalDeclarations = newScope._LocalDeclarations;
			this._LocalDeclarationsHash = newScope._LocalDeclarationsHash;
			this._PropertyDeclarations = newScope._PropertyDeclarations;
			this._PropertyDeclarationsHash = newScope._PropertyDeclarationsHash;
			this._ScopeElement = newScope._ScopeElement;
			this._DataIsReleased = newScope._DataIsReleased;
			MergeNestedScopes(newScope._NestedScopes);
		}
		/// <summary>
		/// If this scope has no nested scopes, it adopts the given list and reparents each scope.
		/// Otherwise scopes are paired by index and merged recursively, and a count mismatch
		/// throws.
		/// </summary>
		void MergeNestedScopes(List<ScriptScope> nestedScopes) {
			if (nestedScopes == null) {
				return;
			}
			if (this._NestedScopes == null) {
				this._NestedScopes = nestedScopes;
				foreach( ScriptScope scope in nestedScopes) {
					scope.SetParent( this);
				}
				return;
			}
			if (this._NestedScopes.Count != nestedScopes.Count) {
				throw new Exception("_NestedScopes count doesn't match");
			}
			for( int index = 0; index < _NestedScopes.Count; index++) {
				ScriptScope nestedScope = this._NestedScopes[index];
				ScriptScope source = nestedScopes[index];
				nestedScope.MergeData(source);
			}
		}
		internal ProjectElement Project { get { return _Project; } }
		/// <summary>
		/// Clears recursively through the nested scopes and then drops them. Hash lists and the
		/// released flag are left unchanged.
		/// </summary>
		public void Clear() {
			_ScopeElement = null;
			ClearDeclarations(_ContextDeclarations);
			ClearDeclarations(_LocalDeclarations);
			ClearDeclarations(_PropertyDeclarations);
			ClearNestedScopes();
		}
		/// <summary>
		/// The scope counts as loaded only when the model reports success.
		/// </summary>
		void LoadData() {
			_DataIsReleased = !ScriptScopeModel.Instance.LoadData(_FilePath, _Project);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RemoveLoadableData() {
			SetHashList();
			_DataIsReleased = true;
			_ScopeElement = null;
			ClearDeclarations(_ContextDeclarations);
			ClearDeclarations(_LocalDeclarations);
			ClearDeclarations(_PropertyDeclarations);
			if (_NestedScopes != null) {
				for( int index=0; index < _NestedScopes.Count; index++) {
					_NestedScopes[index].RemoveLoadableData();
				}
			}
		}
		/// <summary>
		/// Only runs when a project is known.
		/// </summary>
		void UpdateUsageData() {
			if (_Project != null) {
				_Project.UpdateScriptDataPriority(_FilePath);
			}
		}
		/// <summary>
		/// Reloads only a released scope, and only when the name's hash is in the list. For
		/// example, with released local hashes holding the hash of "x", looking up "x" triggers a
		/// reload, while "y" returns an empty array without loading.
		/// </summary>
		void LoadDataIfNeeded(List<int> hashList, string name) {
			if (_DataIsReleased == false) {
				return;
			}
			if (name == null) {
				return;
			}
			if ((hashList == null) || (hashList.Count == 0)) {
				return;
			}
			int hash = name.GetHashCode();
			if (hashList.Contains(hash)) {
				LoadData();
			}
		}
		public IElement[] GetLocalDeclarations(string name) {
			LoadDataIfNeeded(_LocalDeclarationsHash, name);
			return GetCustomDeclarations(_LocalDeclarations, name);
		}
		public IElement GetFirstLocalDeclaration(string name) {
			IElement[] elements = GetLocalDeclarations( name);
			if (elements == null || elements.Length == 0) {
				return null;
			}
			return elements[0];
		}
		public IElement[] GetContextDeclarations(string name) {
			LoadDataIfNeeded(_ContextDeclarationsHash, name);
			return GetCustomDeclarations(_ContextDeclarations, name);
		}
		public IElement[] GetPropertyDeclarations(string name) {
			LoadDataIfNeeded(_PropertyDeclarationsHash, name);
			return GetCustomDeclarations(_PropertyDeclarations, name);
		}
		/// <summary>
		/// Recurses upward: it returns the root ancestor, or null when this scope is itself the
		/// root.
		/// </summary>
		public ScriptScope GetTopParent() {
			ScriptScope parent = ParentScope;
			if (parent == null) {
				return null;
			}
			ScriptScope topParent = parent.GetTopParent();
			if (topParent != null) {
				return topParent;
			}
			return parent;
		}
		/// <summary>
		/// Reading this may trigger a reload, and it raises the file's usage priority even when the
		/// element is null.
		/// </summary>
		public IElement ScopeElement { get {
			if (_DataIsReleased) {
				LoadData();
			}
			UpdateUsageData();
			return _ScopeElement;
		}}
		public string FilePath { get { return _FilePath; }}
		public TextRange Range { get { return _Range; }}
		public ScriptScope ParentScope { get { return _Parent; }}
		public IEnumerable<ScriptScope> NestedScopes { get { return _NestedScopes; }}
		public bool DataIsReleased { get { return _DataIsReleased;}}
	}
	#endregion ScriptScope
}
