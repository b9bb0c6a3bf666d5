namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
    using DevExpress.ZenmeRix.MetaData.Interop;
    using DevExpress.ZenmeRix.MetaData.Internal.Rows;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Text;
    using System.Configuration.Assemblies;

#pragma warning disable 612, 618
    internal class AssemblyInfo : RowBasedInfo, IAssemblyInfo {
        MetaDataAssemblyRow row;
        CultureInfo culture;
        FileInfo[] files;
        string fullName;
        ManifestResourceInfo[] manifestResources;
        ModuleInfo[] modules;
        TypeInfo[] exportedTypes;
        CustomAttributeInfo[] customAttributes;
        object LockFiles = new object();
        readonly string STR_ExtensionAttribute = "System.Runtime.CompilerServices.ExtensionAttribute";
        readonly string STR_DllImportAttribute = "System.Runtime.InteropServices.DllImportAttribute";

        public AssemblyInfo(MetaDataScope scope, uint token)
            : base(scope, token) {
            row = (MetaDataAssemblyRow)Scope.FindRowByToken(Token);
            row.ParentInfo = this;
        }
        void LoadCulture() {
            if (row.Culture == null) {
                culture = new CultureInfo(string.Empty);
                return;
            }
            culture = new CultureInfo(row.Culture);
        }
        void LoadFiles() {
            uint[] fileTokens = row.Files;
            int count = fileTokens.Length;
            files = new FileInfo[count];
            for(int i = 0; i < count; i++) {
                files[i] = new FileInfo(Scope, fileTokens[i], this);
            }
        }
        void LoadFullName() {
            fullName = string.Format("{0}, Version={1}, Culture={2}, PublicKeyToken={3}", row.Name, row.Version, FormatUtilities.FormatCulture(Culture), FormatUtilities.FormatPublicKeyToken(row.PublicKeyToken));
        }
        void LoadManifestResources() {
            uint[] manifestResourceTokens = row.ManifestResources;
            int count = manifestResourceTokens.Length;
            manifestResources = new ManifestResourceInfo[count];
            for(int i = 0; i < count; i++) {
                manifestResources[i] = new ManifestResourceInfo(Scope, manifestResourceTokens[i], this);
            }
        }
        void LoadModules() {
            ArrayList list = MemoryHelper.RequestArrayList();
            try {
                list.Add(Scope.Module);
                int count = Files.Length;
                for(int i = 0; i < count; i++) {
                    if(Files[i].IsMetaData) {
                        ModuleInfo module = (ModuleInfo)Files[i].Resolve();
                        list.Add(module);
                    }
                }
                ModuleInfo[] loaded = new ModuleInfo[list.Count];
                list.CopyTo(loaded);
                modules = loaded;
            } finally {
                MemoryHelper.ReleaseArrayList(list);
            }
        }
        void LoadCustomAttributes() {
            IList<uint> attributeTokens = row.CustomAttributes;
            int count = attributeTokens.Count;
            this.customAttributes = new CustomAttributeInfo[count];
            for(int i = 0; i < count; i++) {
                customAttributes[i] = Scope.Module.GetCustomAttribute(attributeTokens[i]);
            }
        }
        public void AddExportedTypeIfNeeded(MetaDataExportedTypeRow row, List<TypeInfo> types) {
            if(row == null || types == null) return;
            uint file = row.GetFile();
            string name = row.GetFullName();
            uint fileIndex = MetaDataToken.RidFromToken(file) - 1;
            if(Files.Length <= fileIndex) return;
            FileInfo fileInfo = Files[fileIndex];
            ModuleInfo module = GetModule(fileInfo.Name);
            if(module == null) return;
            TypeInfo type = module.Types[MetaDataToken.RidFromToken(row.TypeDef) - 1];
            if(type == null) return;
            if(type.FullName == name) {
                types.Add(type);
                return;
            }
            string[] names = name.Split(new Char[] { '+' });
            uint nextSearch = MetaDataToken.GetNilToken(0x02000000);
            uint searchIn = MetaDataToken.GetNilToken(0x02000000);
            for(int i = 0; i < names.Length; i++) {
                if(MetaDataToken.IsNilToken(nextSearch)) {
                    nextSearch = MetaDataToken.GetNilToken(0x02000000);
                    break;
                }

                searchIn = nextSearch;
            }
            if(MetaDataToken.IsNilToken(nextSearch)) return;
            type = module.Types[MetaDataToken.RidFromToken(nextSearch) - 1];
            if(type == null) return;
            types.Add(type);
        }
        public TypeInfo[] GetExportedTypes(MetaDataTableRow[] exportedRows) {
            List<TypeInfo> types = new List<TypeInfo>();
            if(exportedRows == null || exportedRows.Length == 0) return types.ToArray();
            for(int i = 0; i < exportedRows.Length; i++) {
                AddExportedTypeIfNeeded(exportedRows[i] as MetaDataExportedTypeRow, types);
            }
            return types.ToArray();
        }
        public TypeInfo[] GetExportedTypes(uint[] exportedTypes) {
            List<TypeInfo> types = new List<TypeInfo>();
            if(exportedTypes == null || exportedTypes.Length == 0) return types.ToArray();
            for(int i = 0; i < exportedTypes.Length; i++) {
                MetaDataExportedTypeRow exportedRow = (MetaDataExportedTypeRow)Scope.FindRowByToken(exportedTypes[i]);
                AddExportedTypeIfNeeded(exportedRow, types);
            }
            return types.ToArray();
        }
        void LoadExportedTypes() {
            exportedTypes = GetExportedTypes(row.ExportedTypes);
        }

        ITypeInfo[] GetFullExportedTypes() {
            List<ITypeInfo> types = new List<ITypeInfo>();
            types.AddRange(GetExportedTypes());
            types.AddRange(Scope.Module.GetTypes());
            return types.ToArray();
        }

        internal TypeInfo FindType(TypePredicate predicate) {
            foreach(ModuleInfo module in Modules) {
                TypeInfo type = module.FindType(predicate);
                if(type != null) return type;
            }
            return null;
        }
        internal TypeInfo[] FindAllTypes(TypePredicate predicate) {
            ArrayList types = MemoryHelper.RequestArrayList();
            try {
                foreach(IModuleInfo module in Modules) {
                    types.AddRange(module.FindAllTypes(predicate));
                }
                return (TypeInfo[])types.ToArray(typeof(TypeInfo));
            } finally {
                MemoryHelper.ReleaseArrayList(types);
            }
        }
        internal TypeInfo FindLastType(TypePredicate predicate) {
            ModuleInfo[] modules = Modules;
            for(int i = modules.Length - 1; i >= 0; i--) {
                TypeInfo type = modules[i].FindLastType(predicate);
                if(type != null) return type;
            }
            return null;
        }
        internal TypeInfo GetType(string name) {
            return GetType(name, null);
        }
        internal TypeInfo GetType(string name, TypeMatchOptions options) {
            foreach(ModuleInfo module in Modules) {
                TypeInfo type = module.GetType(name, options);
                if(type != null) return type;
            }
            return null;
        }
        internal TypeInfo[] GetTypes() {
            return GetTypes(null);
        }
        internal TypeInfo[] GetTypes(TypeMatchOptions options) {
            ArrayList types = MemoryHelper.RequestArrayList();
            try {

                foreach(IModuleInfo module in Modules) {
                    types.AddRange(module.GetTypes(options));
                }
                return (TypeInfo[])types.ToArray(typeof(TypeInfo));
            } finally {
                MemoryHelper.ReleaseArrayList(types);
            }
        }
        internal TypeInfo GetExportedType(string name) {
            TypeInfo[] array = GetExportedTypes();
            foreach(TypeInfo exportedType in array) {
                if(exportedType.FullName == name)
                    return exportedType;
            }
            return null;
        }
        internal TypeInfo[] GetExportedTypes() {
            if(exportedTypes == null)
                LoadExportedTypes();
            return exportedTypes;
        }
        internal ModuleInfo GetModule(string name) {
            foreach(ModuleInfo info in Modules) {
                if(info.Name == name)
                    return info;
            }
            return null;
        }
        internal override int GetTotalMemory() {
            int result = base.GetTotalMemory();
            if(Files != null) {
                foreach(FileInfo info in Files) {
                    result += info.GetTotalMemory();
                }
            }
            if(manifestResources != null) {
                foreach(ManifestResourceInfo info in manifestResources) {
                    result += info.GetTotalMemory();
                }
            }
            if(exportedTypes != null) {
                foreach(TypeInfo info in exportedTypes) {
                    result += info.GetTotalMemory();
                }
            }
            return result;
        }
        internal ModuleInfo[] Modules {
            get {
                if(modules == null) LoadModules();
                return modules;
            }
        }
        internal FileInfo[] Files {
            get {
                lock(LockFiles) {
                    if(files == null)
                        LoadFiles();
                    return files;
                }
            }
        }
        internal ManifestResourceInfo[] ManifestResources {
            get {
                if(manifestResources == null)
                    LoadManifestResources();
                return manifestResources;
            }
        }
        public override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
            if((options & DisplayTextOptions.UseFullAssemblyNames) == DisplayTextOptions.UseFullAssemblyNames) {
                builder.Append(FullName);
                return;
            }
            builder.Append(row.Name);
        }
        public override string Name {
            get { return row.Name; }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetModule(byte[] bytes, ScopeOptions options, IAssemblyResolver assemblyResolver, bool hasInternalVisibleAttribute) {
            if(bytes == null || modules != null) {
                return;
            }

            IMetaDataScope scope = ScopeManager.FromBytes(bytes, options, assemblyResolver, hasInternalVisibleAttribute);
            if(scope == null) {
                return;
            }

            modules = new ModuleInfo[] { scope.Module as ModuleInfo };
        }

        #region IAssemblyInfo
        ITypeInfo IAssemblyInfo.FindType(TypePredicate predicate) {
            return FindType(predicate);
        }
        ITypeInfo[] IAssemblyInfo.FindAllTypes(TypePredicate predicate) {
            return FindAllTypes(predicate);
        }
        ITypeInfo IAssemblyInfo.FindLastType(TypePredicate predicate) {
            return FindLastType(predicate);
        }
        ITypeInfo IAssemblyInfo.GetType(string name) {
            return GetType(name);
        }
        ITypeInfo IAssemblyInfo.GetType(string name, TypeMatchOptions options) {
            return GetType(name, options);
        }
        ITypeInfo[] IAssemblyInfo.GetTypes() {
            return GetTypes();
        }
        ITypeInfo[] IAssemblyInfo.GetTypes(TypeMatchOptions options) {
            return GetTypes(options);
        }
        ITypeInfo IAssemblyInfo.GetExportedType(string name) {
            ITypeInfo[] array = GetFullExportedTypes();
            foreach(ITypeInfo exportedType in array) {
                if(exportedType.FullName == name)
                    return exportedType;
            }
            return null;
        }
        ITypeInfo[] IAssemblyInfo.GetExportedTypes() {
            return GetFullExportedTypes();
        }
        IModuleInfo IAssemblyInfo.GetModule(string name) {
            return GetModule(name);
        }
        IAssemblyInfo IAssemblyInfo.Resolve() {
            return this;
        }
        public Version Version {
            get { return row.Version; }
        }
        public CultureInfo Culture {
            get {
                if(culture == null) LoadCulture();
                return culture;
            }
        }
        public byte[] PublicKeyToken {
            get { return row.PublicKeyToken; }
        }
        public string FullName {
            get {
                if(fullName == null)
                    LoadFullName();
                return fullName;
            }
        }
        public AssemblyHashAlgorithm HashAlgorithm {
            get { return (AssemblyHashAlgorithm)row.HashAlgorithm; }
        }
        public byte[] PublicKey {
            get { return row.PublicKey; }
        }
        IModuleInfo[] IAssemblyInfo.Modules {
            get { return Modules; }
        }
        IFileInfo[] IAssemblyInfo.Files {
            get { return Files; }
        }
        IManifestResourceInfo[] IAssemblyInfo.ManifestResources {
            get { return ManifestResources; }
        }
        bool IAssemblyInfo.IsUnresolved {
            get { return false; }
        }
        #endregion
        #region IAssemblyItem
        IAssemblyInfo IAssemblyItem.Assembly {
            get { return this; }
        }
        #endregion
        #region IAttributeSupporter
        public virtual ICustomAttributeInfo[] GetCustomAttributes(bool inherited) {
            if(this.customAttributes == null) {
                LoadCustomAttributes();
            }
            return this.customAttributes;
        }
        public virtual bool IsDefined(string attribute, bool inherited) {
            ICustomAttributeInfo[] customAttributes = GetCustomAttributes(inherited);
            foreach(ICustomAttributeInfo customAttribute in customAttributes) {
                ITypeInfo attributeType = customAttribute.Type;
                if(attributeType != null && attributeType.FullName == attribute) {
                    return true;
                }
            }
            return false;
        }
        #endregion

        public IMetaDataInfo FindInfoByToken(int token, ITypeInfo ownerType = null, int parentTypeToken = 0) {
            if(Scope == null || MetaDataToken.IsNilToken((uint)token)) return null;
            MetaDataTableRow row = null;
            try {
                row = Scope.GetRowByTokenForced((uint)token);
                if(row == null) return null;
            } catch(Exception) {
                return null;
            }
            if(row.ParentInfo != null) return row.ParentInfo;

            return RowHelper.CreateInfo(row, Scope, row.Token, null, ownerType, (uint)parentTypeToken);
        }

        public int GetToken(ref IMetaDataInfo info, bool refShouldBeResolved = true) {
            RowBasedInfo rInfo = info as RowBasedInfo;
            if(rInfo == null) {
                ITypeInfoProxyElement proxyInfo = info as ITypeInfoProxyElement;
                if(proxyInfo != null) {
                    rInfo = proxyInfo.RealType as RowBasedInfo;
                }
            }
            if(refShouldBeResolved) {
                MemberRefInfo memberRef = rInfo as MemberRefInfo;
                if(memberRef != null) {
                    info = rInfo = memberRef.GetMemberInfo() as RowBasedInfo;
                }
                TypeRefInfo typeRef = rInfo as TypeRefInfo;
                if(typeRef != null) {
                    info = rInfo = typeRef.Resolve() as RowBasedInfo;
                }
                TypeSpecInfo typeSpef = rInfo as TypeSpecInfo;
                if(typeSpef != null) {
                    info = rInfo = typeSpef.Resolve() as RowBasedInfo;
                }
            }
            if(rInfo == null) return 0;
            return (int)rInfo.Token;
        }

        public int GetMetaDataFlags(int token) {
            if(Scope == null || MetaDataToken.IsNilToken((uint)token)) return -1;
            MetaDataTableRow row = Scope.FindRowByToken((uint)token);
            if(row == null) return -1;
            MetaDataTypeDefRow typeRow = row as MetaDataTypeDefRow;
            if(typeRow != null) {
                return (int)typeRow.Flags;
            }
            MetaDataMethodDefRow methDef = row as MetaDataMethodDefRow;
            if(methDef != null) {
                return (int)methDef.Flags;
            }
            MetaDataFieldRow field = row as MetaDataFieldRow;
            if(field != null) {
                return (int)field.Flags;
            }
            MetaDataPropertyRow prop = row as MetaDataPropertyRow;
            if(prop != null) {
                uint accessorToken = prop.GetMethod;
                if(MetaDataToken.IsNilToken(accessorToken)) {
                    accessorToken = prop.SetMethod;
                }
                return GetMetaDataFlags((int)accessorToken);
            }
            MetaDataEventRow ev = row as MetaDataEventRow;
            if(ev != null) {
                uint accessorToken = ev.AddMethod;
                if(MetaDataToken.IsNilToken(accessorToken)) {
                    accessorToken = ev.AddMethod;
                }
                if(MetaDataToken.IsNilToken(accessorToken)) {
                    accessorToken = ev.RemoveMethod;
                }
                if(MetaDataToken.IsNilToken(accessorToken)) {
                    accessorToken = ev.FireMethod;
                }
                return GetMetaDataFlags((int)accessorToken);
            }
            return -1;
        }

        bool ParentTypesAreEqual(MemberRefInfo refInfo, IMemberInfo defInfo) {
            ITypeInfo defParentType = defInfo.ParentType;
            ITypeInfo refParentType = refInfo.Parent as ITypeInfo;
            if(defParentType == null || refParentType == null) return false;
            if(refParentType == defParentType) return true;
            return (refParentType is TypeRefInfo) && (refParentType.FullName == defParentType.FullName && refParentType.Resolve() == defParentType);
        }

        MetaDataTableRow FindTypeRef(ITypeInfo defInfo) {
            MetaDataTableRow[] rows = Scope.GetTable(MetaDataTableType.TypeRef).Rows;
            foreach(MetaDataTableRow row in rows) {
                MetaDataTypeRefRow typeRefRow = row as MetaDataTypeRefRow;
                if(typeRefRow == null) continue;
                if(typeRefRow.Name != defInfo.FullName) continue;
                return typeRefRow;
            }
            return null;
        }
        MetaDataTableRow FindMethodRef(IMethodInfo defInfo) {
            MetaDataTableRow[] rows = Scope.GetTable(MetaDataTableType.MemberRef).Rows;
            foreach(MetaDataTableRow row in rows) {
                MetaDataMemberRefRow memRefRow = row as MetaDataMemberRefRow;
                if(memRefRow == null) continue;
                if(memRefRow.Name != defInfo.Name) continue;
                MemberRefInfo memRefInfo = (memRefRow.ParentInfo ?? RowHelper.CreateInfo(memRefRow, Scope, memRefRow.Token, null, null, 0)) as MemberRefInfo;
                if(!MemberRefHelper.MethodCorrespondsToMethodRef(defInfo, memRefInfo)) continue;
                if(!ParentTypesAreEqual(memRefInfo, defInfo)) continue;
                return memRefRow;
            }
            return null;
        }
        MetaDataTableRow FindFieldRef(IFieldInfo defInfo) {
            MetaDataTableRow[] rows = Scope.GetTable(MetaDataTableType.MemberRef).Rows;
            foreach(MetaDataTableRow row in rows) {
                MetaDataMemberRefRow memRefRow = row as MetaDataMemberRefRow;
                if(memRefRow == null) continue;
                if(memRefRow.Name != defInfo.Name) continue;
                MemberRefInfo memRefInfo = (memRefRow.ParentInfo ?? RowHelper.CreateInfo(memRefRow, Scope, memRefRow.Token, null, null, 0)) as MemberRefInfo;
                if(!ParentTypesAreEqual(memRefInfo, defInfo)) continue;
                return memRefRow;
            }
            return null;
        }

        public int FindReferenceToken(IMetaDataInfo defInfo) {
            MetaDataTableRow row = null;
            if(defInfo is ITypeInfo) {
                row = FindTypeRef((ITypeInfo)defInfo);
            } else if(defInfo is IMethodInfo) {
                row = FindMethodRef((IMethodInfo)defInfo);
            } else if(defInfo is IFieldInfo) {
                row = FindFieldRef((IFieldInfo)defInfo);
            }

            if(row == null) return 0;
            return (int)row.Token;
        }

        IEnumerable<Instruction> GetMethodInstructions(MetaDataMethodDefRow methodRow) {
            if(methodRow == null) return null;
            try {
                if(methodRow.ParentInfo is IMethodInfo && ((IMethodInfo)methodRow.ParentInfo).Instructions != null) {
                    return ((IMethodInfo)methodRow.ParentInfo).Instructions;
                }
            } catch {
            }
            if(methodRow.MethodBody == null || methodRow.MethodBody.Length == 0) return null;

            try {
                InstructionParser reader = new InstructionParser(methodRow.MethodBody);
                reader.ParseArgument = false;
                List<Instruction> result = reader.Parse();
                return result;
            } catch {
                return null;
            }
        }
        public IEnumerable<KeyValuePair<int, IEnumerable<Instruction>>> EnumerateMethodsWithInstructions() {
            MetaDataTableRow[] methodRows = Scope.GetTable(MetaDataTableType.Method).Rows;
            foreach(MetaDataTableRow row in methodRows) {
                MetaDataMethodDefRow methodRow = row as MetaDataMethodDefRow;
                IEnumerable<Instruction> instructions = GetMethodInstructions(methodRow);
                if(instructions == null) continue;
                yield return new KeyValuePair<int, IEnumerable<Instruction>>((int)methodRow.Token, instructions);
            }
        }
        static uint TokenToRowIndex(uint rid, out uint tableID) {
            tableID = rid >> 24;
            return (rid & 0xffffff) - 1;
        }
        IEnumerable<MetaDataCustomAttributeRow> CustomAttributes(string fullname) {
            MetaDataTableRow[] methodRows = Scope.GetTable(MetaDataTableType.Method).Rows;
            MetaDataTableRow[] refRows = Scope.GetTable(MetaDataTableType.MemberRef).Rows;
            MetaDataTableRow[] typeDefRows = Scope.GetTable(MetaDataTableType.TypeDef).Rows;
            MetaDataTableRow[] typeRefRows = Scope.GetTable(MetaDataTableType.TypeRef).Rows;

            MetaDataTableRow[] rows = Scope.GetTable(MetaDataTableType.CustomAttribute).Rows;
            foreach(MetaDataTableRow row in rows) {
                MetaDataCustomAttributeRow attRow = row as MetaDataCustomAttributeRow;
                if(attRow == null) continue;
                uint tableID;

                uint index = TokenToRowIndex(attRow.Type, out tableID);
                uint parentToken = 0;
                if(tableID == (uint)MetaDataTableType.Method) {
                    MetaDataMethodDefRow row2 = methodRows[index] as MetaDataMethodDefRow;
                    parentToken = row2.Parent;
                } else if(tableID == (uint)MetaDataTableType.MemberRef) {
                    MetaDataMemberRefRow refRow = refRows[index] as MetaDataMemberRefRow;
                    parentToken = refRow.Parent;
                }
                if(parentToken == 0) continue;

                string fullName = null;
                index = TokenToRowIndex(parentToken, out tableID);
                if(tableID == (uint)MetaDataTableType.TypeDef) {
                    MetaDataTypeDefRow row2 = typeDefRows[index] as MetaDataTypeDefRow;
                    fullName = row2.Name;
                } else if(tableID == (uint)MetaDataTableType.TypeRef) {
                    MetaDataTypeRefRow row2 = typeRefRows[index] as MetaDataTypeRefRow;
                    fullName = row2.Name;
                }
                if(fullName != fullname) continue;
                yield return attRow;
            }
        }
        public IEnumerable<IMethodInfo> EnumerateExtensionMethods() {
            MetaDataTableRow[] methodRows = Scope.GetTable(MetaDataTableType.Method).Rows;

            foreach(MetaDataCustomAttributeRow attribute in CustomAttributes(STR_ExtensionAttribute)) {
                uint index, tableId;
                index = TokenToRowIndex(attribute.Parent, out tableId);

                if(tableId != (uint)MetaDataTableType.Method) continue;

                MetaDataMethodDefRow methodRow = methodRows[index] as MetaDataMethodDefRow;
                if(methodRow == null && methodRow.Parameters != null && methodRow.Parameters.Length != 0) continue;

                IMethodInfo method = (methodRow.ParentInfo ?? RowHelper.CreateInfo(methodRow, Scope, methodRow.Token, null, null, methodRow.Parent)) as IMethodInfo;
                if(method == null) continue;

                yield return method;
            }
        }
        public IEnumerable<IMethodInfo> EnumerateDllImports() {
            MetaDataTableRow[] methodRows = Scope.GetTable(MetaDataTableType.Method).Rows;

            foreach(MetaDataTableRow row in methodRows) {
                MetaDataMethodDefRow methodRow = row as MetaDataMethodDefRow;
                if(!CorMethodAttr.IsMdPinvokeImpl(methodRow.Flags)) continue;

                IMethodInfo method = (methodRow.ParentInfo ?? RowHelper.CreateInfo(methodRow, Scope, methodRow.Token, null, null, methodRow.Parent)) as IMethodInfo;
                if(method == null) continue;

                yield return method;
            }
        }
        public IEnumerable<IMethodInfo> EnumeratePossibleOverrides(IMethodInfo baseMethod) {
            MetaDataTableRow[] methodRows = Scope.GetTable(MetaDataTableType.Method).Rows;
            foreach(MetaDataTableRow row in methodRows) {
                MetaDataMethodDefRow methodRow = row as MetaDataMethodDefRow;
                if(methodRow == null) continue;
                if(methodRow.Name != baseMethod.Name) continue;
                if(methodRow.Parameters.Length != baseMethod.Parameters.Length) continue;
                IMethodInfo method = (methodRow.ParentInfo ?? RowHelper.CreateInfo(methodRow, Scope, methodRow.Token, null, null, methodRow.Parent)) as IMethodInfo;
                if(method == null) continue;

                yield return method;
            }
        }

        public IEnumerable<IMethodInfo> EnumerateAllMethods() {
            MetaDataTableRow[] methodRows = Scope.GetTable(MetaDataTableType.Method).Rows;
            foreach(MetaDataTableRow row in methodRows) {
                MetaDataMethodDefRow methodRow = row as MetaDataMethodDefRow;
                if(methodRow == null) continue;
                IMethodInfo method = (methodRow.ParentInfo ?? RowHelper.CreateInfo(methodRow, Scope, methodRow.Token, null, null, methodRow.Parent)) as IMethodInfo;
                if(method == null) continue;
                yield return method;
            }
        }

        public IEnumerable<IFieldInfo> EnumerateAllFields() {
            MetaDataTableRow[] fieldRows = Scope.GetTable(MetaDataTableType.Field).Rows;
            foreach(MetaDataTableRow row in fieldRows) {
                MetaDataFieldRow fieldRow = row as MetaDataFieldRow;
                if(fieldRow == null) continue;
                IFieldInfo field = (fieldRow.ParentInfo ?? RowHelper.CreateInfo(fieldRow, Scope, fieldRow.Token, null, null, fieldRow.Parent)) as IFieldInfo;
                if(field == null) continue;
                yield return field;
            }

        }
    }
#pragma warning restore 612, 618
}
