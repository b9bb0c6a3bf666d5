/*
 * Reads the metadata tables of one assembly, from a file path or a byte array, and serves rows,
 * types and related assemblies from them. Constructors record the options and the resolver. Load
 * builds one MetaDataTable per table and then loads rows, dropping non-public rows as the options
 * direct. While loading it records the rows that name the InternalsVisibleTo, XmlnsDefinition and
 * XmlnsPrefix attributes, so later lookups can tell those attributes apart. Token lookups, type
 * searches across referenced assemblies and core-type caches all go through DemandLoad first, and
 * Close or Reload drop the loaded state so the next demand rebuilds it.
 */
namespace DevExpress.ZenmeRix.MetaData.Internal {
    using DevExpress.CodeRush.Diagnostics;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Text;
    using DevExpress.CodeRush.Common.Collections;
    using DevExpress.ZenmeRix.AssemblyParser;
    using DevExpress.ZenmeRix.Common;
    using DevExpress.ZenmeRix.Diagnostics.MetaData;
    using DevExpress.ZenmeRix.MetaData.Internal.Info;
    using DevExpress.ZenmeRix.MetaData.Internal.Rows;
    using DevExpress.ZenmeRix.MetaData.Internal.Signatures;
    using DevExpress.ZenmeRix.MetaData.Interop;

    /// <summary>
    /// The scope has two states: Closed, the default, and Open. Load opens it only when metadata is
    /// available, and SyncClose returns it to Closed. Load and SyncClose both lock on this
    /// instance.
    /// </summary>
    internal class MetaDataScope : LODObject, IMetaDataScope {
        const string STR_Mscorlib = "mscorlib";
        const string STR_SystemArray = "System.Array";
        const string STR_WindowsBase = "WindowsBase";
        const string STR_InternalsVisibilityAttributeName = "System.Runtime.CompilerServices.InternalsVisibleToAttribute";
        const string STR_XmlDefinitionAttributeName = "System.Windows.Markup.XmlnsDefinitionAttribute";
        const string STR_XmlPrefixAttributeName = "System.Windows.Markup.XmlnsPrefixAttribute";

        /// <summary>
        /// m_Location, m_LastWriteTime and m_FileSize are the file stamp taken at construction;
        /// ReloadIfModified compares them with the file on disk and refreshes them after a reload.
        /// </summary>
        string m_Location;
        DateTime m_LastWriteTime;
        long m_FileSize;
        /// <summary>
        /// Starts as Closed, the enum's zero value. This is what lets the first Load read the file
        /// for path-based scopes.
        /// </summary>
        ScopeState m_State;
        MetaDataTable[] m_Tables;
        AssemblyInfo m_Assembly;
        ModuleInfo m_Module;
        ITypeInfo m_VoidType;
        ITypeInfo m_StringType;
        ITypeInfo m_ObjectType;
        ITypeInfo m_ArrayType;
        /// <summary>
        /// Keyed by primitive full name and filled by GetPrimitiveType. Release clears it, and it
        /// is created again on the next use.
        /// </summary>
        Hashtable m_PrimitiveTypes;
        IAssemblyInfo m_MscorlibAssembly;
        IAssemblyResolver m_AssemblyResolver;
        /// <summary>
        /// _HasAssembly and _HasModule are copied from the table stream by GetMetaData. SetAssembly
        /// and SetModule use them to pick row 1 or the nil token.
        /// </summary>
        bool _HasAssembly;
        bool _HasModule;
        MetaData _MetaData;
        Dictionary<uint, string> _InvisibleTypeNames;
        Dictionary<uint, string> _InvisibleMemberNames;
        /// <summary>
        /// Rows built on demand by GetRowByTokenForced for tokens whose table slot was nulled by
        /// visibility filtering, keyed by the full token.
        /// </summary>
        Dictionary<uint, MetaDataTableRow> _ForceLoadedRows;

        public MetaDataScope(string location, IAssemblyResolver assemblyResolver)
            : this(location, assemblyResolver, ScopeOptions.None) {
        }

        /// <summary>
        /// Only the file stamp is read here; the file contents are parsed later in Load, because
        /// the state is Closed and the location is set. FileInfo.Length throws if the file does not
        /// exist.
        /// </summary>
        public MetaDataScope(string location, IAssemblyResolver assemblyResolver, ScopeOptions options) {
            LoadScopeOptions(options);
            m_Location = location;
            System.IO.FileInfo fInfo = new System.IO.FileInfo(m_Location);
            m_LastWriteTime = fInfo.LastWriteTime;
            m_FileSize = fInfo.Length;
            SetAssemblyResolver(assemblyResolver);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public MetaDataScope(IList<byte> bytes, IAssemblyResolver assemblyResolver, ScopeOptions options, bool hasInternalVisibilityAttr) {
            LoadScopeOptions(options);
            _MetaData = GetMetaData(bytes);
            _HasInternalVisibilityAttribute = hasInternalVisibilityAttr;
            DemandLoad();

            SetAssemblyResolver(assemblyResolver);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public MetaDataScope(byte[] bytes) {
            _MetaData = GetMetaData(bytes);
        }

        /// <summary>
        /// True by default, but LoadScopeOptions overwrites it. So only the byte[]-only constructor
        /// keeps the true value.
        /// </summary>
        bool _LoadImplAttributeArguments = true;

        /// <summary>
        /// Each flag is true exactly when its bit is set. For example, LoadInternalElements |
        /// LoadPrivateElements sends every table through FullRowsLoad in LoadRows.
        /// </summary>
        void LoadScopeOptions(ScopeOptions options) {
            _IsAssemblyReferencesLoaded = (options & ScopeOptions.LoadAssemblyReferences) == ScopeOptions.LoadAssemblyReferences;
            _LoadInternalMembers = (options & ScopeOptions.LoadInternalElements) == ScopeOptions.LoadInternalElements;
            _LoadPrivateMembers = (options & ScopeOptions.LoadPrivateElements) == ScopeOptions.LoadPrivateElements;
            _LoadMethodBodies = (options & ScopeOptions.LoadMethodBodies) == ScopeOptions.LoadMethodBodies;
            _SkipInstructionArgumentsParsing = (options & ScopeOptions.SkipInstructionArgumentsParsing) == ScopeOptions.SkipInstructionArgumentsParsing;
            _LoadImplAttributeArguments = (options & ScopeOptions.LoadImplAttributeArguments) == ScopeOptions.LoadImplAttributeArguments;
            _SkipLoadingTypeDefCore = (options & ScopeOptions.SkipLoadingTypeDefCore) == ScopeOptions.SkipLoadingTypeDefCore;
            _RaiseTypeDefRowLoadedEvent = (options & ScopeOptions.RaiseTypeDefRowLoadedEvent) == ScopeOptions.RaiseTypeDefRowLoadedEvent;
            _RaiseMemberDefRowLoadedEvent = (options & ScopeOptions.RaiseMemberDefRowLoadedEvent) == ScopeOptions.RaiseMemberDefRowLoadedEvent;
        }

        /// <summary>
        /// Sets the static LoadMethodsOption fields only for the time of the parse. The finally
        /// block restores Load and clears MetaData, even on the early null return or on an
        /// exception. Null or empty input returns null and leaves _HasAssembly and _HasModule
        /// unchanged.
        /// </summary>
        MetaData GetMetaData(IList<byte> fileData) {
            bool prevLoad = LoadMethodsOption.Load;
            try {
                LoadMethodsOption.Load = LoadMethodBodies;
                if (fileData == null || fileData.Count == 0)
                    return null;
                MetaData mInfo = MetaData.FromBytes(fileData);
                LoadMethodsOption.MetaData = mInfo;
                _HasAssembly = mInfo.TableStream.HasAssembly;
                _HasModule = mInfo.TableStream.HasModule;
                return mInfo;
            }
            finally {
                LoadMethodsOption.Load = prevLoad;
                LoadMethodsOption.MetaData = null;
            }
        }

        /// <summary>
        /// mInfo is only tested for null. The rows come from m_Tables, which Load has already
        /// sized, and tables are processed in index order.
        /// </summary>
        void LoadRows(MetaData mInfo) {
            if (mInfo == null)
                return;
            int c = m_Tables.Length;
            for (int i = 0; i < c; i++) {
                MetaDataTable table = m_Tables[i];
                LoadRows(table);
            }
        }

        List<string> _FriendAssembliesNames = new List<string>();
        List<Rows.MetaDataCustomAttributeRow> _XmlNamespaceAttributeRows = new List<Rows.MetaDataCustomAttributeRow>();
        List<Rows.MetaDataCustomAttributeRow> _XmlPrefixAttributeRows = new List<Rows.MetaDataCustomAttributeRow>();

        /// <summary>
        /// Null, empty and duplicate names are ignored, so FriendAssemblyNames holds each name
        /// once, in the order first added.
        /// </summary>
        public void AddFriendAssemblyName(string name) {
            if (string.IsNullOrEmpty(name) || _FriendAssembliesNames.Contains(name))
                return;
            _FriendAssembliesNames.Add(name);
        }

        public void AddXmlNamespace(Rows.MetaDataCustomAttributeRow attributeRow) {
            if (attributeRow == null)
                return;
            _XmlNamespaceAttributeRows.Add(attributeRow);
        }
        public void AddXmlPrefix(Rows.MetaDataCustomAttributeRow attributeRow) {
            if (attributeRow == null)
                return;
            _XmlPrefixAttributeRows.Add(attributeRow);
        }

        public string[] FriendAssemblyNames {
            get { return _FriendAssembliesNames.ToArray(); }
        }

        /// <summary>
        /// Rebuilt on every get from the stored attribute rows. A row counts only when its first
        /// two arguments are non-empty strings. The third argument is used only when there are
        /// exactly three, so a row with four arguments is added with a null third value.
        /// </summary>
        public XmlNamespaces XmlNamespaces {
            get {
                XmlNamespaces result = new XmlNamespaces();

                foreach (Rows.MetaDataCustomAttributeRow attributeRow in _XmlNamespaceAttributeRows) {
                    if (attributeRow == null)
                        continue;
                    CustomAttributeArgument[] args = attributeRow.Arguments;
                    if (args == null || args.Length < 2)
                        continue;
                    string prefix = args[0].Value as string;
                    string uri = args[1].Value as string;
                    if (string.IsNullOrEmpty(prefix) || string.IsNullOrEmpty(uri))
                        continue;
                    string uriClr = args.Length == 3 ? args[2].Value as string : null;
                    result.Add(prefix, uri, uriClr);
                }

                return result;
            }
        }

        /// <summary>
        /// Stricter than XmlNamespaces: a row is skipped unless it has exactly two arguments, and
        /// both must be non-empty strings.
        /// </summary>
        public XmlPrefixes XmlPrefixes {
            get {
                XmlPrefixes result = new XmlPrefixes();

                foreach (Rows.MetaDataCustomAttributeRow attributeRow in _XmlPrefixAttributeRows) {
                    if (attributeRow == null)
                        continue;
                    CustomAttributeArgument[] args = attributeRow.Arguments;
                    if (args == null || args.Length != 2)
                        continue;
                    string prefix = args[0].Value as string;
                    string uri = args[1].Value as string;

                    if (string.IsNullOrEmpty(prefix) || string.IsNullOrEmpty(uri))
                        continue;

                    result.Add(prefix, uri);
                }
                return result;
            }
        }

        internal bool IsInvisibleType(uint rid) {
            return InvisibleTypeNames.ContainsKey(rid);
        }
        /// <summary>
        /// Searches the values rather than the keys, so the cost grows with the number of recorded
        /// types.
        /// </summary>
        public bool IsInvisibleType(string name) {
            return InvisibleTypeNames.ContainsValue(name);
        }
        internal bool IsInvisibleMember(uint rid) {
            return InvisibleMemberNames.ContainsKey(rid);
        }
        internal string GetAttributeNameFromInvisibleType(uint typeToken) {
            if (!InvisibleTypeNames.ContainsKey(typeToken))
                return null;
            return InvisibleTypeNames[typeToken];
        }
        internal void AddInvisibleType(uint id, string fullName) {
            InvisibleTypeNames[id] = fullName;
        }
        /// <summary>
        /// The token is split with GetRefTableProps using the coded kind 66u. Only a TypeDef result
        /// is looked up, and its rid is then used as the key into InvisibleMemberNames.
        /// </summary>
        internal string GetAttributeNameFromInvisibleMember(uint token) {
            int tableId;
            uint rid;
            TableStream.GetRefTableProps(token, 66u, out tableId, out rid);
            if (tableId != (int)MetaDataTableType.TypeDef)
                return null;
            if (!InvisibleMemberNames.ContainsKey(rid))
                return null;
            return InvisibleMemberNames[rid];
        }
        /// <summary>
        /// A member whose parent is a recorded invisible type takes that type's name. Otherwise the
        /// member is stored with null, so IsInvisibleMember returns true for it while
        /// GetAttributeNameFromInvisibleMember returns null.
        /// </summary>
        internal void AddInvisibleMember(uint id, uint parentId) {
            if (InvisibleTypeNames.ContainsKey(parentId)) {
                string attributeName = InvisibleTypeNames[parentId];
                InvisibleMemberNames[id] = attributeName;
            } else {
                InvisibleMemberNames[id] = null;
            }
        }

        /// <summary>
        /// Internal and private both on loads every row. Internal only filters private rows.
        /// Internal off filters internal rows and ignores the private flag altogether.
        /// </summary>
        void LoadRows(MetaDataTable table) {
            if (_LoadInternalMembers) {
                if (_LoadPrivateMembers) {
                    FullRowsLoad(table);
                } else {
                    LoadWithoutPrivates(table);
                }
            } else {
                LoadWithoutInternalVisibilities(table);
            }
        }

        /// <summary>
        /// Only the five tables that carry visibility are filtered. TypeRef goes through
        /// FullRowsLoad here, so TypeRefsLoad does not run and the InternalsVisibleTo rows are not
        /// recorded in this mode.
        /// </summary>
        void LoadWithoutPrivates(MetaDataTable table) {
            switch (table.ID) {
                case (int)MetaDataTableType.TypeDef:
                case (int)MetaDataTableType.Method:
                case (int)MetaDataTableType.Property:
                case (int)MetaDataTableType.Field:
                case (int)MetaDataTableType.Event:
                    LoadWithoutPrivateVisibilities(table);
                    return;
            }
            FullRowsLoad(table);
        }

        /// <summary>
        /// The TypeRef scan can set _HasInternalVisibilityAttribute. Because LoadRows walks tables
        /// in index order, that change only affects the tables listed below if TypeRef is reached
        /// before them. When the flag is set, internal rows are kept and only private rows are
        /// dropped.
        /// </summary>
        void LoadWithoutInternalVisibilities(MetaDataTable table) {
            switch (table.ID) {
                case (int)MetaDataTableType.TypeRef:
                    TypeRefsLoad(table);
                    break;
                case (int)MetaDataTableType.TypeDef:
                case (int)MetaDataTableType.Method:
                case (int)MetaDataTableType.Property:
                case (int)MetaDataTableType.Field:
                case (int)MetaDataTableType.Event:
                    if (!_HasInternalVisibilityAttribute)
                        LoadTableWithoutInternalVisiblity(table);
                    else
                        LoadWithoutPrivateVisibilities(table);
                    break;
                default:
                    FullRowsLoad(table);
                    break;
            }
        }

        /// <summary>
        /// A rejected row's slot is set to null. FindRowByToken then returns null for it, and
        /// GetRowByTokenForced rebuilds it when asked. Rows that are kept are passed to
        /// ProcessTypeDef.
        /// </summary>
        void LoadWithoutPrivateVisibilities(MetaDataTable table) {
            MetaDataTableRow[] rows = table.Rows;
            int c = rows.Length;
            int tTableId = table.ID;
            for (int i = 0; i < c; i++) {
                IVisibilityRow vr = rows[i] as IVisibilityRow;
                if (!vr.LoadWithoutPrivateData())
                    rows[i] = null;
                else
                    ProcessTypeDef(tTableId, vr);
            }
        }

        /// <summary>
        /// Works the same way as LoadWithoutPrivateVisibilities, but uses the internal-visibility
        /// test to decide which rows are nulled.
        /// </summary>
        void LoadTableWithoutInternalVisiblity(MetaDataTable table) {
            MetaDataTableRow[] rows = table.Rows;
            int c = rows.Length;
            int tTableId = table.ID;
            for (int i = 0; i < c; i++) {
                IVisibilityRow vr = rows[i] as IVisibilityRow;
                if (!vr.LoadWithoutInternalData())
                    rows[i] = null;
                else
                    ProcessTypeDef(tTableId, vr);
            }
        }

        /// <summary>
        /// Records the TypeDef IDs of the two XAML attribute types when this assembly defines them
        /// itself. The IDs go into the same lists that TypeRefsLoad fills with TypeRef IDs.
        /// </summary>
        void ProcessTypeDef(int tableId, IVisibilityRow visRow) {
            if (tableId != (int)MetaDataTableType.TypeDef)
                return;
            var typeDef = visRow as MetaDataTypeDefRow;
            if (typeDef == null)
                return;

            string name = typeDef.Name;

            if (name == STR_XmlDefinitionAttributeName)
                _RowXmlNamespacesNumbers.Add((uint)typeDef.ID);
            else if (name == STR_XmlPrefixAttributeName)
                _RowXmlPrefixesNumbers.Add((uint)typeDef.ID);
         }

        List<uint> _RowInternalsVisibleNumbers = new List<uint>();
        List<uint> _RowXmlNamespacesNumbers = new List<uint>();
        List<uint> _RowXmlPrefixesNumbers = new List<uint>();

        List<uint> _XmlnsDefinitionAttributeRefsOrDefs = new List<uint>();
        List<uint> _XmlnsPrefixAttributeRefsOrDefs = new List<uint>();
 
        List<uint> _RowInternalsVisibleNumbersFromMemberRef = new List<uint>();

        /// <summary>
        /// Records rid only when typeRefRid was recorded as an InternalsVisibleTo type reference.
        /// IsInternalVisibileToAttribute later checks against these recorded rids.
        /// </summary>
        public void AddInternalsVisibleNumberRow(uint typeRefRid, uint rid) {
            if (!_RowInternalsVisibleNumbers.Contains(typeRefRid))
                return;
            _RowInternalsVisibleNumbersFromMemberRef.Add(rid);
        }

        /// <summary>
        /// Works the same way for XmlnsDefinition: rid is kept only if typeRefRid is among the
        /// recorded XmlnsDefinition TypeRef or TypeDef IDs.
        /// </summary>
        public void AddXmlNamespaceNumberRow(uint typeRefRid, uint rid){
            if (!_RowXmlNamespacesNumbers.Contains(typeRefRid))
                return;
            _XmlnsDefinitionAttributeRefsOrDefs.Add(rid);
        }

        public void AddXmlPrefixNumberRow(uint typeRefRid, uint rid) {
            if (!_RowXmlPrefixesNumbers.Contains(typeRefRid))
                return;
            _XmlnsPrefixAttributeRefsOrDefs.Add(rid);
        }

        public bool IsInternalVisibileToAttribute(uint rid) {
            return _RowInternalsVisibleNumbersFromMemberRef.Contains(rid);
        }
        public bool IsXmlnsDefinitionAttribute(uint rid){
            return _XmlnsDefinitionAttributeRefsOrDefs.Contains(rid);
        }
        public bool IsXmlnsPrefixAttribute(uint rid) {
            return _XmlnsPrefixAttributeRefsOrDefs.Contains(rid);
        }

        /// <summary>
        /// Every TypeRef row is loaded and none is removed. Each name is compared with the three
        /// attribute names, and a match on InternalsVisibleTo also sets
        /// _HasInternalVisibilityAttribute.
        /// </summary>
        void TypeRefsLoad(MetaDataTable table) {
            MetaDataTableRow[] rows = table.Rows;
            int c = rows.Length;
            for (uint i = 0; i < c; i++) {
                var typeRef = rows[i] as MetaDataTypeRefRow;
                typeRef.LoadData();
                string name = typeRef.Name;
                if (name == STR_InternalsVisibilityAttributeName) {
                    _RowInternalsVisibleNumbers.Add((uint)typeRef.ID);
                    _HasInternalVisibilityAttribute = true;
                } else if (name == STR_XmlDefinitionAttributeName) {
                    _RowXmlNamespacesNumbers.Add((uint)typeRef.ID);
                } else if (name == STR_XmlPrefixAttributeName) {
                    _RowXmlPrefixesNumbers.Add((uint)typeRef.ID);
                }
            }
        }

        /// <summary>
        /// Loads every row in the table, with no filtering.
        /// </summary>
        void FullRowsLoad(MetaDataTable table) {
            MetaDataTableRow[] rows = table.Rows;
            int c = rows.Length;
            for (int i = 0; i < c; i++) {
                MetaDataTableRow row = rows[i];
                row.LoadData();
            }
        }

        delegate void SyncDelegate();

        /// <summary>
        /// MarkUnloaded runs even when the scope is not Open; only an Open scope goes on to close.
        /// With release, a byte-based scope loses its _MetaData. Its next Load then finds no
        /// location and no metadata, builds zero tables, and the scope stays Closed.
        /// </summary>
        void SyncClose(bool release) {
            MarkUnloaded();
            if (m_State != ScopeState.Open)
                return;

            m_State = ScopeState.Closed;
            if (release) {
                m_Tables = null;
                _InvisibleTypeNames = null;
                _InvisibleMemberNames = null;
                _ForceLoadedRows = null;
                m_Assembly = null;
                m_Module = null;

                if (_MetaData != null)
                    _MetaData.CleanUp();
                _MetaData = null;

                m_VoidType = null;

                if (m_PrimitiveTypes != null)
                    m_PrimitiveTypes.Clear();
                m_PrimitiveTypes = null;

                m_ObjectType = null;
                m_StringType = null;
                m_ArrayType = null;

                TypedByRefElement.Clear();
            }

            // ScopeManager is notified only for a scope that was actually Open.
            ScopeManager.OnScopeClosed(this);
        }

        IList<byte> ReadLocation() {
            return GetAssemblyBytes(m_Location);
        }

        /// <summary>
        /// A null resolver is replaced by a DefaultAssemblyResolver, so m_AssemblyResolver is never
        /// null once this has run.
        /// </summary>
        void SetAssemblyResolver(IAssemblyResolver assemblyResolver) {
            m_AssemblyResolver = assemblyResolver;
            if (m_AssemblyResolver == null)
                m_AssemblyResolver = new DefaultAssemblyResolver();
        }

        /// <summary>
        /// The assembly is taken from row 1 when the Assembly table is present. Otherwise the nil
        /// token leaves m_Assembly untouched rather than setting it to null.
        /// </summary>
        void SetAssembly() {
            uint assemblyToken;
            if (_HasAssembly)
                assemblyToken = MetaDataToken.TokenFromRid(1, MetaDataToken.mdtAssembly);
            else
                assemblyToken = MetaDataToken.TokenFromRid(0, MetaDataToken.mdtAssembly);
            if (!MetaDataToken.IsNilToken(assemblyToken))
                m_Assembly = new AssemblyInfo(this, assemblyToken);
        }

        /// <summary>
        /// The Module table is table type zero. A row 1 token builds the module, linked to whatever
        /// m_Assembly holds at that moment, which is why SetAssembly runs first.
        /// </summary>
        void SetModule() {
            uint moduleToken;
            if (_HasModule)
                moduleToken = MetaDataToken.TokenFromRid(1, 0);
            else
                moduleToken = MetaDataToken.TokenFromRid(0, 0);
            if (!MetaDataToken.IsNilToken(moduleToken))
                m_Module = new ModuleInfo(this, moduleToken, m_Assembly);
         }

        /// <summary>
        /// The file is re-read only when the scope is Closed and has a location. Byte-based scopes
        /// reuse the _MetaData parsed in their constructor. Each table gets its row count from the
        /// table stream. Rows are loaded and the scope is marked Open only when metadata exists,
        /// but SetAssembly and SetModule run either way.
        /// </summary>
        protected override void Load() {
            lock (this) {
                if ((m_State == ScopeState.Closed) && !string.IsNullOrEmpty(m_Location)) {
                    IList<byte> fileData = ReadLocation();
                    _MetaData = GetMetaData(fileData);
                    LogBase<Log>.SendMsg("MetaData read: '{0}'", m_Location);
                }
                TableRowsInfo mdtInfo = _MetaData != null ? _MetaData.TableStream.MetaDataInfo : null;
                int tablesLength = mdtInfo != null ? mdtInfo.Count : 0;
                m_Tables = new MetaDataTable[tablesLength];
                for (int i = 0; i < tablesLength; i++) {
                    TableInfo tableInfo = mdtInfo[i];
                    int tableRowsCount = (int)(tableInfo.RowsCount);
                    m_Tables[i] = new MetaDataTable(this, i, tableRowsCount);
                }
                if (_MetaData != null) {
                    LoadRows(_MetaData);
                    m_State = ScopeState.Open;
                    ScopeManager.OnScopeOpened(this);
                }
                SetAssembly();
                SetModule();
            }
        }

        /// <summary>
        /// After loading, and only when reference loading is on, each unresolved reference of the
        /// module is resolved and force-loaded in turn. Any exception is swallowed, so one failing
        /// reference does not stop the rest. This reads m_Module, so it depends on SetModule having
        /// produced a module.
        /// </summary>
        public void ForceLoad() {
            if (m_State != ScopeState.Open)
                DemandLoad();
            if (_IsAssemblyReferencesLoaded) {
                foreach (AssemblyReferenceInfo assRef in m_Module.AssemblyReferences) {
                    if (assRef.Resolved)
                        continue;
                    try {
                        MetaDataScope scope = assRef.Resolve().Scope;
                        scope.ForceLoad();
                    } catch { }
                }
            }
        }

        protected override void OnLoaded() {
            ScopeManager.OnScopeLoaded(this);
        }

        /// <summary>
        /// Only the reference-loading and internal flags are passed on. For example, a scope with
        /// LoadAssemblyReferences | LoadInternalElements | LoadPrivateElements asks for
        /// LoadAssemblyReferences | LoadInternalElements, without private rows. partial chooses
        /// ResolvePartial over Resolve.
        /// </summary>
        internal IAssemblyInfo ResolveAssembly(IAssemblyReferenceInfo reference, bool partial) {
            ScopeOptions opt = ScopeOptions.None;
            if (IsAssemblyReferencesLoaded)
                opt = ScopeOptions.LoadAssemblyReferences;
            if (LoadInternalMembers)
                opt |= ScopeOptions.LoadInternalElements;

            if (!partial)
                return m_AssemblyResolver.Resolve(reference, opt);
            return m_AssemblyResolver.ResolvePartial(reference, opt);
        }

        internal AssemblyInfo Assembly {
            get {
                DemandLoad();
                return m_Assembly;
            }
        }

        internal ModuleInfo Module {
            get {
                DemandLoad();
                return m_Module;
            }
        }

        public MetaDataTable[] Tables {
            get {
                DemandLoad();
                return m_Tables;
            }
        }

        /// <summary>
        /// A row present in its table is returned as is. A slot nulled by filtering is rebuilt
        /// through MetaDataTableRowFactory, loaded, and cached under the full token, so repeated
        /// calls return the same instance. Invalid tokens throw in FindRowByTokenInternal.
        /// </summary>
        public MetaDataTableRow GetRowByTokenForced(uint token) {
            MetaDataTable t;
            int rid;
            MetaDataTableRow row = FindRowByTokenInternal(token, out t, out rid);
            if (row != null)
                return row;
            if (t == null)
                return null;
            if (ForceLoadedRows.TryGetValue(token, out row))
                return row;
            row = MetaDataTableRowFactory.NewRow(t, rid, this, MetaData.TableStream.Tables);

            row.LoadData();
            ForceLoadedRows.Add(token, row);
            return row;
        }

        /// <summary>
        /// The table index is the token's top byte. For example, 0x02000005 gives table 2 and a
        /// masked token of 5.
        /// </summary>
        internal MetaDataTableRow FindRowByTokenInternal(uint token, out MetaDataTable lTable, out int lRowID) {
            int tableId = (int)(MetaDataToken.TypeFromToken(token) >> 24);
            return FindRowByTokenInternal(token & 0x00ffffff, tableId, out lTable, out lRowID);
        }

        /// <summary>
        /// Reading Tables triggers DemandLoad before the bounds check. Rids are 1-based, so rid 5
        /// maps to Rows[4]. A nil rid, or a rid beyond the row count, throws ArgumentException. A
        /// filtered row returns null.
        /// </summary>
        internal MetaDataTableRow FindRowByTokenInternal(uint token, int lTableIndex, out MetaDataTable lTable, out int lRowID) {
            if (lTableIndex < 0 || lTableIndex >= Tables.Length)
                throw new ArgumentException("Token does not contain a valid table ID.", "token");
            lTable = m_Tables[lTableIndex];
            lRowID = (int)MetaDataToken.RidFromToken(token);
            if (lRowID == 0)
                throw new ArgumentException("Token is nil", "token");
            if (lRowID > lTable.Rows.Length)
                throw new ArgumentException("Token does not contain a valid row ID.", "token");
            return lTable.Rows[lRowID - 1];
        }

        public MetaDataTableRow FindRowByToken(uint token) {
            MetaDataTable t;
            int rid;
            return FindRowByTokenInternal(token, out t, out rid);
        }

        /// <summary>
        /// tableIndex replaces the table byte of the token. Only the token's rid part is used.
        /// </summary>
        public MetaDataTableRow FindRowByToken(uint token, int tableIndex) {
            MetaDataTable t;
            int rid;
            return FindRowByTokenInternal(token, tableIndex, out t, out rid);
        }

        /// <summary>
        /// The enum value is used directly as the index into the table array.
        /// </summary>
        public MetaDataTable GetTable(MetaDataTableType type) {
            return Tables[(int)type];
        }

        /// <summary>
        /// This assembly is used when the name matches. Otherwise references are searched when
        /// reference loading is on, or always for mscorlib. The first reference with a matching
        /// name that resolves decides the result, even if that is null. A name match that does not
        /// resolve moves on to the next reference.
        /// </summary>
        public TypeInfo SearchForType(string typeName, string assemblyName) {
            if (Assembly != null && Assembly.Name == assemblyName)
                return Assembly.GetType(typeName);
            if (_IsAssemblyReferencesLoaded || assemblyName == STR_Mscorlib) {
                AssemblyReferenceInfo[] refs = Module.AssemblyReferences;
                for (int i = 0; i < refs.Length; i++) {
                    if (refs[i].Name == assemblyName) {
                        AssemblyInfo assm = refs[i].Resolve();
                        if (assm != null)
                            return assm.GetType(typeName);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// This assembly comes first. Each reference is then tried with strict and, failing that,
        /// partial resolution, but only when reference loading is on. The first non-null type wins.
        /// </summary>
        public TypeInfo SearchForType(string typeName) {
            if (Assembly == null)
                return null;
            TypeInfo res = Assembly.GetType(typeName);
            if (res != null)
                return res;
            if (_IsAssemblyReferencesLoaded) {
                AssemblyReferenceInfo[] refs = Module.AssemblyReferences;
                foreach (AssemblyReferenceInfo assemblyRef in refs) {
                    if (assemblyRef == null)
                        continue;
                    IAssemblyInfo assm = ResolveAssembly(assemblyRef, false);
                    if (assm == null)
                        assm = ResolveAssembly(assemblyRef, true);
                    if (assm != null)
                        res = assm.GetType(typeName) as TypeInfo;
                    if (res != null)
                        return res;
                }
            }
            return null;
        }

        /// <summary>
        /// With QualifyNames | FullNames, and when the assembly is loaded, the result is '[', the
        /// assembly's display text, ']' and then fullName. Without FullNames, name is appended
        /// instead.
        /// </summary>
        public void BuildCoreTypeDisplayText(StringBuilder builder, DisplayTextOptions options, string fullName, string name) {
            if ((options & DisplayTextOptions.QualifyNames) == DisplayTextOptions.QualifyNames) {
                AssemblyInfo assm = Assembly;
                if (assm != null) {
                    builder.Append('[');
                    assm.BuildDisplayText(builder, options);
                    builder.Append(']');
                }
            }
            if ((options & DisplayTextOptions.FullNames) == DisplayTextOptions.FullNames) {
                builder.Append(fullName);
            } else {
                builder.Append(name);
            }
        }

        /// <summary>
        /// Returns null for a missing file. Otherwise the file is read in 4096-byte chunks, and
        /// chunk k is copied at offset k * 4096 into a buffer sized to the file length. The loop
        /// stops after the first read shorter than 4096. For example, a 10000-byte file takes reads
        /// of 4096, 4096 and 1808.
        /// </summary>
        public static IList<byte> GetAssemblyBytes(string assemblyPath) {
            if (!File.Exists(assemblyPath))
                return null;
            BufferedByteArray fileData=null;
            using (Stream s = File.Open(assemblyPath, FileMode.Open, FileAccess.Read, FileShare.Read)){
                int length = (int)s.Length;
                fileData = new BufferedByteArray(length);
                byte[] bytes = new byte[4096];
                int read = 4096;
                int k = 0;
                while (read == 4096){
                    read = s.Read(bytes, 0, 4096);
                    for (int j = 0; j < read; j++)
                        fileData[j + k * 4096] = bytes[j];
                    k++;
                }
                return fileData;
            }
        }

        IMetaDataTable IMetaDataScope.GetTable(MetaDataTableType type) {
            return GetTable(type);
        }

        /// <summary>
        /// Closes without release, so _MetaData survives, then drops the tables and lookup caches.
        /// The next DemandLoad finds the scope Closed and re-reads the file. The cached core types,
        /// primitive types and WPF flag are not cleared here.
        /// </summary>
        public void Reload() {
            Close();
            m_Tables = null;
            _InvisibleTypeNames = null;
            _ForceLoadedRows = null;
            _InvisibleMemberNames = null;
            m_Assembly = null;
            m_Module = null;
            ScopeManager.OnScopeUnloaded(this);
        }

        /// <summary>
        /// Always false for byte-based scopes. Times are compared through ToString, so a change
        /// below that format's resolution, with the same length, counts as unmodified. The stamp is
        /// refreshed only after a reload.
        /// </summary>
        public bool ReloadIfModified() {
            if (m_Location == null)
                return false;
            System.IO.FileInfo fInfo = new System.IO.FileInfo(m_Location);
            if (m_LastWriteTime.ToString() == fInfo.LastWriteTime.ToString() && m_FileSize == fInfo.Length)
                return false;
            Reload();
            m_LastWriteTime = fInfo.LastWriteTime;
            m_FileSize = fInfo.Length;
            return true;
        }

        public void Close() {
            Close(false);
        }

        /// <summary>
        /// Locks on the same object as Load, so a close cannot interleave with a load.
        /// </summary>
        public void Close(bool release) {
            lock (this) {
                SyncClose(release);
            }
        }

        /// <summary>
        /// Created lazily because Reload and Close(true) set the backing fields to null. The next
        /// use starts from an empty dictionary.
        /// </summary>
        Dictionary<uint, string> InvisibleTypeNames {
            get {
                if (_InvisibleTypeNames == null)
                    _InvisibleTypeNames = new Dictionary<uint, string>();
                return _InvisibleTypeNames;
            }
        }

        Dictionary<uint, string> InvisibleMemberNames {
            get {
                if (_InvisibleMemberNames == null)
                    _InvisibleMemberNames = new Dictionary<uint, string>();
                return _InvisibleMemberNames;
            }
        }

        Dictionary<uint, MetaDataTableRow> ForceLoadedRows {
            get {
                if (_ForceLoadedRows == null)
                    _ForceLoadedRows = new Dictionary<uint, MetaDataTableRow>();
                return _ForceLoadedRows;
            }
        }

        ITypeInfo IMetaDataScope.FindType(string typeName, string assemblyName) {
            return SearchForType(typeName, assemblyName);
        }

        ITypeInfo IMetaDataScope.FindType(string typeName) {
            return SearchForType(typeName);
        }

        enum ScopeState {
            Closed,
            Open
        }

        public string Location {
            get { return m_Location; }
        }

        public int TotalMemory {
            get { return GetTotalMemory(); }
        }

        #region IMetaDataScope Members

        /// <summary>
        /// Like the public members, these explicit implementations call DemandLoad before reading
        /// the fields.
        /// </summary>
        IAssemblyInfo IMetaDataScope.Assembly {
            get {
                DemandLoad();
                return m_Assembly;
            }
        }

        IModuleInfo IMetaDataScope.Module {
            get {
                DemandLoad();
                return m_Module;
            }
        }

        IMetaDataTable[] IMetaDataScope.Tables {
            get {
                DemandLoad();
                return m_Tables;
            }
        }

        #endregion

        /// <summary>
        /// Does not call DemandLoad. For a path-based scope it stays null until Load has run.
        /// </summary>
        public MetaData MetaData {
            get { return _MetaData; }
        }

        bool _IsAssemblyReferencesLoaded;
        bool _LoadInternalMembers;
        bool _LoadPrivateMembers;
        /// <summary>
        /// These setters change behaviour after construction. LoadInternalMembers and
        /// LoadPrivateMembers take effect on the next Load, and all three are read again by
        /// ResolveAssembly, ForceLoad or SearchForType.
        /// </summary>
        public bool IsAssemblyReferencesLoaded {
            get { return _IsAssemblyReferencesLoaded; }
            set { _IsAssemblyReferencesLoaded = value; }
        }
        public bool LoadInternalMembers {
            get { return _LoadInternalMembers; }
            set { _LoadInternalMembers = value; }
        }
        public bool LoadPrivateMembers{
            get { return _LoadPrivateMembers; }
            set { _LoadPrivateMembers = value; }
        }

        /// <summary>
        /// Set by the byte constructor or by TypeRefsLoad, and never reset by Close or Reload.
        /// </summary>
        bool _HasInternalVisibilityAttribute;
        public bool HasInternalVisibilityAttribute {
            get { return _HasInternalVisibilityAttribute; }
        }

        bool _LoadMethodBodies;
        public bool LoadMethodBodies {
            get { return _LoadMethodBodies; }
        }

        bool _SkipInstructionArgumentsParsing;
        public bool SkipInstructionArgumentsParsing {
            get { return _SkipInstructionArgumentsParsing; }
        }

        public bool LoadImplAttributeArguments {
            get { return _LoadImplAttributeArguments; }
        }

        bool _SkipLoadingTypeDefCore;
        public bool SkipLoadingTypeDefCore {
            get { return _SkipLoadingTypeDefCore; }
        }

        bool _RaiseTypeDefRowLoadedEvent;
        public bool RaiseTypeDefRowLoadedEvent {
            get { return _RaiseTypeDefRowLoadedEvent; }
        }

        bool _RaiseMemberDefRowLoadedEvent;
        public bool RaiseMemberDefRowLoadedEvent {
            get { return _RaiseMemberDefRowLoadedEvent; }
        }

		/// <summary>
		/// An unknown element type throws InvalidOperationException. The result is looked up in
		/// mscorlib first and then through every reference. A null result is stored but reads back
		/// as a miss, so it is searched again on the next call.
		/// </summary>
		public ITypeInfo GetPrimitiveType(uint elementType) {
			string fullName = PrimitiveTypeElement.GetPrimitiveTypeFullName(elementType);
			if (fullName == null)
				throw new InvalidOperationException("Invalid primitive element type");
			if (m_PrimitiveTypes == null)
				m_PrimitiveTypes = new Hashtable();
			ITypeInfo ti = m_PrimitiveTypes[fullName] as ITypeInfo;
			if (ti == null) {
				ti = SearchForType(fullName, STR_Mscorlib);
				if (ti == null)
					ti = SearchForType(fullName);
				m_PrimitiveTypes[fullName] = ti;
			}
			return ti;
		}

        /// <summary>
        /// VoidType, StringType, ObjectType and ArrayType share one pattern. Each tries the
        /// mscorlib reference, then the general search, and caches only a non-null result, so a
        /// missing type is searched again on every get.
        /// </summary>
        public ITypeInfo VoidType {
            get {
                if (m_VoidType == null)
                    m_VoidType = this.SearchForType("System.Void", STR_Mscorlib);
                if (m_VoidType == null)
                    m_VoidType = SearchForType("System.Void");
                return m_VoidType;
            }
        }
        public ITypeInfo StringType {
            get {
                if (m_StringType == null)
                    m_StringType = this.SearchForType("System.String", STR_Mscorlib);
                if (m_StringType == null)
                    m_StringType = SearchForType("System.String");
                return m_StringType;
            }
        }
        public ITypeInfo ObjectType {
            get {
                if (m_ObjectType == null)
                    m_ObjectType = this.SearchForType("System.Object", STR_Mscorlib);
                if (m_ObjectType == null)
                    m_ObjectType = SearchForType("System.Object");
                return m_ObjectType;
            }
        }
        public ITypeInfo ArrayType {
            get {
                if (m_ArrayType == null)
                    m_ArrayType = this.SearchForType(STR_SystemArray, STR_Mscorlib);
                if (m_ArrayType == null)
                    m_ArrayType = SearchForType(STR_SystemArray);
                return m_ArrayType;
            }
        }

        /// <summary>
        /// Only the first reference named mscorlib matters. It returns the resolved assembly or an
        /// UnresolvedAssemblyInfo placeholder. Null comes back only when no such reference exists.
        /// </summary>
        IAssemblyInfo GetMscorlibAssembly() {
            foreach (AssemblyReferenceInfo asmRef in Module.AssemblyReferences) {
                if (asmRef == null || asmRef.Name != STR_Mscorlib)
                    continue;
                IAssemblyInfo ati = asmRef.Resolve();
                if (ati != null)
                    return ati;
                else
                    return new UnresolvedAssemblyInfo(asmRef);
            }
            return null;
        }

        /// <summary>
        /// A null result is not cached, so GetMscorlibAssembly runs again on the next get.
        /// </summary>
        public IAssemblyInfo MscorlibAssembly {
            get {
                if (m_MscorlibAssembly == null)
                    m_MscorlibAssembly = GetMscorlibAssembly();
                return m_MscorlibAssembly;
            }
        }

        /// <summary>
        /// Compares names exactly and is case-sensitive. A scope without a module returns false.
        /// </summary>
        public bool IsAssemblyReferenced(string name) {
            if (Module == null || Module.AssemblyReferences == null)
                return false;
            foreach (AssemblyReferenceInfo assmInfo in Module.AssemblyReferences) {
                if (assmInfo != null && assmInfo.Name == name)
                    return true;
            }
            return false;
        }

        bool? _IsWPFScope;

        /// <summary>
        /// Computed once: true when this assembly is WindowsBase or references it. The value is
        /// then kept for the life of the object, including across Reload.
        /// </summary>
        internal bool IsWPFScope {
            get {
                if(!_IsWPFScope.HasValue){
                    _IsWPFScope = Assembly.Name == STR_WindowsBase || IsAssemblyReferenced(STR_WindowsBase);
                }
                    
                return _IsWPFScope.Value;
            }
        }

        /// <summary>
        /// Holds constant values for fields and default values for optional parameters, keyed by
        /// rid. Close and Reload never clear it.
        /// </summary>
        ElementConstantIndex _ElementConstantIndex = new ElementConstantIndex();

        public void AddConstantFieldValue(int rid, object value) {
            _ElementConstantIndex.AddConstantFieldValue(rid, value);
        }
        public bool TryGetConstantFieldValue(int rid, out object value) {
            return _ElementConstantIndex.TryGetConstantFieldValue(rid, out value);
        }

        public void AddOptionalParameterValue(int rid, object value) {
            _ElementConstantIndex.AddOptionalParameterValue(rid, value);
        }
        public bool TryGetOptionalParameterValue(int rid, out object value) {
            return _ElementConstantIndex.TryGetOptionalParameterValue(rid, out value);
        }
    }
}
