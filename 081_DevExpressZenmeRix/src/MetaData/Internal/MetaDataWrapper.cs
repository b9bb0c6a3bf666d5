/*
 * Helpers that build dotted full names, turn lists of row ids into metadata tokens for a fixed
 * table, and create the info object that matches a row's class; further row classes follow. The
 * version-1 type def and method def rows report no generic arguments. The generic param, generic
 * param constraint, class layout and ImplMap rows each copy their scheme fields into private
 * fields in LoadData and expose them read-only. MetaDataMemberRow is the shared base for member
 * rows and, when the scope asks for it, forwards a loaded notification to ScopeManager chosen by
 * table number.
 */
using System;
using DevExpress.ZenmeRix.AssemblyParser;
using System.Collections;
using System.Collections.Generic;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;
using DevExpress.ZenmeRix.MetaData.Internal.Info;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData.Internal
{
    #region RowHelper

    internal static class RowHelper
    {
        /// <summary>
        /// A null or empty namespace returns name unchanged, even if name is null or empty, and an
        /// empty name returns the namespace; otherwise ("System", "String") gives "System.String".
        /// Only the joined result is interned; the early returns hand back the inputs as passed.
        /// </summary>
        internal static string CombainName(string namespaceName, string name)
        {
            if (namespaceName == null || namespaceName == string.Empty)
            {
                return name;
            }

            if (name == null || name == string.Empty)
            {
                return namespaceName;
            }

            string fullName = namespaceName + "." + name;
            fullName = ScopeManager.Strings.InternString(fullName);
            return fullName;
        }

        /// <summary>
        /// Each converter tags rids with one table number: here 0x2A, which the factory maps to
        /// generic param rows.
        /// </summary>
        internal static uint[] GenericArgumentsConvert(List<uint> genericArguments)
        {
            return RidsConvert(0x2A000000, genericArguments);
        }

        /// <summary>
        /// 0x2C is the generic param constraint table in the factory mapping.
        /// </summary>
        internal static uint[] GenericParamConstraintsConvert(List<uint> genericParamConstraints)
        {
            return RidsConvert(0x2C000000, genericParamConstraints);
        }

        /// <summary>
        /// 0x09 is the interface impl table in the factory mapping.
        /// </summary>
        internal static uint[] InterfaceImplConvert(List<uint> interfaces)
        {
            return RidsConvert(0x09000000, interfaces);
        }


        /// <summary>
        /// Rewrites the caller's list in place, turning each rid into a custom attribute (0x0C)
        /// token; a null list is left alone.
        /// </summary>
        internal static void CustomAttributesRidsConvert(IList<uint> methodsRids)
        {
            if (methodsRids == null)
            {
                return;
            }

            int count = methodsRids.Count;

            for (int i = 0; i < count; i++)
            {
                uint rid = methodsRids[i];
                methodsRids[i] = MetaDataToken.TokenFromRid(rid, 0x0C000000);
            }
        }

        /// <summary>
        /// Returns the shared empty array for null; otherwise it returns a new array in the same
        /// order, with each rid combined with mdt by TokenFromRid.
        /// </summary>
        static uint[] RidsConvert(uint mdt, List<uint> list)
        {
            if (list == null)
            {
                return MemoryHelper.EmptyUint32Array;
            }

            int count = list.Count;
            uint[] rids = new uint[count];

            for (int i = 0; i < count; i++)
            {
                uint rid = list[i];
                rids[i] = MetaDataToken.TokenFromRid(rid, mdt);
            }

            return rids;
        }

        /// <summary>
        /// Tests the row's class in a fixed order and returns the first match, or null for any
        /// other row class. Member refs and method specs are built from the token, and the other
        /// kinds from the row. Method and field rows find their owning type through their own
        /// Parent token, while property and event rows use parenTypeToken. methodOwner and
        /// typeOwner are passed on only to type spec infos.
        /// </summary>
        internal static IMetaDataInfo CreateInfo(MetaDataTableRow row, MetaDataScope scope, uint token, IMethodInfo methodOwner = null, 
                            ITypeInfo typeOwner = null, uint parenTypeToken = 0)
        {
            if (row is MetaDataMemberRefRow)
            {
                return new MemberRefInfo(scope, token, scope.Module);
            }
            
            if (row is MetaDataTypeRefRow)
            {
                return new TypeRefInfo(scope, row, scope.Module);
            }

            if (row is MetaDataTypeSpecRow)
            {
                var typeSpecInfo = new TypeSpecInfo(scope, row, scope.Module);
                typeSpecInfo.SetMethodOwner(methodOwner);
                // The as-cast passes null when typeOwner is not a TypeInfo.
                typeSpecInfo.SetOwner(typeOwner as TypeInfo);
                return typeSpecInfo;
            }

            if (row is MetaDataMethodSpecRow)
            {
                return new MethodSpecInfo(scope, token, scope.Module);
            }

            if (row is MetaDataTypeDefRow)
            {
                return TypeInfo.New(scope, row, scope.Module);
            }

            if (row is MetaDataMethodDefRow)
            {
                MetaDataMethodDefRow methodDefRow = (MetaDataMethodDefRow)row;
                // The parent token must resolve to a type def row or the cast throws; a null
                // result goes on to TypeInfo.New.
                MetaDataTypeDefRow parentRow = (MetaDataTypeDefRow)scope.GetRowByTokenForced(methodDefRow.Parent);
                // Reuses the TypeInfo already attached to the parent type row when there is one,
                // so members of one type share it; otherwise a new one is built.
                TypeInfo typeInfo = (parentRow != null && parentRow.ParentInfo != null) ? (parentRow.ParentInfo as TypeInfo) : TypeInfo.New(scope, parentRow, scope.Module);
                // An info already attached to the method row is returned as is; only if none is
                // attached is a new MethodInfo created under typeInfo.
                return methodDefRow.ParentInfo ?? MethodInfo.New(scope, row, typeInfo);
            }

            if (row is MetaDataFieldRow)
            {
                MetaDataFieldRow fieldDefRow = (MetaDataFieldRow)row;
                MetaDataTypeDefRow parentRow = (MetaDataTypeDefRow)scope.GetRowByTokenForced(fieldDefRow.Parent);
                TypeInfo typeInfo = (parentRow != null && parentRow.ParentInfo != null) ? (parentRow.ParentInfo as TypeInfo) : TypeInfo.New(scope, parentRow, scope.Module);
                // Same reuse rule as for methods: an attached info wins over a new FieldInfo.
                return fieldDefRow.ParentInfo ?? new FieldInfo(scope, fieldDefRow, typeInfo);
            }

            if (row is MetaDataPropertyRow)
            {
                MetaDataPropertyRow propertyDefRow = (MetaDataPropertyRow)row;
                // Property rows are resolved through the caller-supplied parent token, which
                // defaults to 0 when it is not passed.
                MetaDataTypeDefRow parentRow = (MetaDataTypeDefRow)scope.GetRowByTokenForced(parenTypeToken);
                TypeInfo typeInfo = (parentRow != null && parentRow.ParentInfo != null) ? (parentRow.ParentInfo as TypeInfo) : TypeInfo.New(scope, parentRow, scope.Module);
                // Unlike methods and fields, this makes a new PropertyInfo on every call.
                return new PropertyInfo(scope, propertyDefRow, typeInfo);
            }

            if (row is MetaDataEventRow)
            {
                MetaDataEventRow eventRow = (MetaDataEventRow)row;
                MetaDataTypeDefRow parentRow = (MetaDataTypeDefRow)scope.GetRowByTokenForced(parenTypeToken);
                TypeInfo typeInfo = (parentRow != null && parentRow.ParentInfo != null) ? (parentRow.ParentInfo as TypeInfo) : TypeInfo.New(scope, parentRow, scope.Module);
                // Events follow the property path, also creating a new EventInfo on each call.
                return new EventInfo(scope, eventRow, typeInfo);
            }

            return null;
        }
    }

    #endregion RowHelper
}

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows
{
    #region MetaDataMethodDefRow1

    /// <summary>
    /// Created by the version-1 factory; it reports no generic arguments.
    /// </summary>
    internal class MetaDataMethodDefRow1 : MetaDataMethodDefRow
    {
        public MetaDataMethodDefRow1(MetaDataTable table, int id, MetaDataScope scope, TableContainer tableContainer)
            : base(table, id, scope, tableContainer)
        {
        }

        public override uint[] GenericArguments
        {
            get
            {
                return MemoryHelper.EmptyUint32Array;
            }
        }
    }

    #endregion MetaDataMethodDefRow1

    #region MetaDataTypeDefRow1

    /// <summary>
    /// Version-1 type def row; its GenericArguments is always empty.
    /// </summary>
    internal class MetaDataTypeDefRow1 : MetaDataTypeDefRow
    {
        public MetaDataTypeDefRow1(MetaDataTable table, int id, MetaDataScope scope, TableContainer tableContainer)
            : base(table, id, scope, tableContainer)
        {
        }

        public override uint[] GenericArguments
        {
            get
            {
                return MemoryHelper.EmptyUint32Array;
            }
        }
    }

    #endregion MetaDataTypeDefRow1

    #region MetaDataGenericParamConstraintRow

    internal class MetaDataGenericParamConstraintRow : MetaDataTableRow
    {
        private uint m_Constraint;

        public MetaDataGenericParamConstraintRow(
            MetaDataTable table,
            int id,
            MetaDataScope scope,
            TableContainer tableContainer): base(table, id, scope, tableContainer)
        {
        }

        internal override void LoadData()
        {
            // Reads table 44 (0x2C), the table number that the factory maps to this class.
            GenericParamConstraintScheme rowData = GetRowData(44) as GenericParamConstraintScheme;
            uint constraint = rowData.Constraint;
            // The stored coded index is expanded to a full token by TokenFromCodedToken.
            m_Constraint = MetaDataToken.TokenFromCodedToken(constraint, 64);
        }

        public uint Constraint
        {
            get
            {
                return m_Constraint;
            }
        }
    }

    #endregion MetaDataGenericParamConstraintRow

    #region MetaDataGenericParamRow

    internal class MetaDataGenericParamRow : MetaDataTableRow
    {
        uint m_Flags;
        uint m_Index;
        string m_Name;
        uint m_Owner;
        uint[] m_GenericParamConstraints;

        public MetaDataGenericParamRow(MetaDataTable table, int id, MetaDataScope scope, TableContainer tableContainer)
            : base(table, id, scope, tableContainer)
        {
        }

        private void LoadGenericParamConstraints()
        {
            m_GenericParamConstraints = GetGenericParamConstraints();
        }

        /// <summary>
        /// Constraints are found through the table stream by this param's row id, then tagged as
        /// 0x2C tokens; a missing list gives an empty array.
        /// </summary>
        private uint[] GetGenericParamConstraints()
        {
            TableStream tableStream = Scope.MetaData.TableStream;
            List<uint> rids = tableStream.GetGenericParamConstraints((uint)ID);
            uint[] res = RowHelper.GenericParamConstraintsConvert(rids);
            return res;
        }

        /// <summary>
        /// Reads table 42 (0x2A). The scheme's Number becomes Index, the owner coded index becomes
        /// a full token and the name is interned; constraints are loaded last.
        /// </summary>
        internal override void LoadData()
        {
            GenericParamScheme rowData = GetRowData(42) as GenericParamScheme;
            m_Index = rowData.Number;
            m_Flags = rowData.Flags;

            uint owner = rowData.Owner;
            m_Owner = MetaDataToken.TokenFromCodedToken(owner, 76);

            uint nameIndex = rowData.NameIndex;
            m_Name = GetStringsHeapItem(nameIndex);
            LoadGenericParamConstraints();
        }

        public uint Flags
        {
            get
            {
                return m_Flags;
            }
        }

        public uint Index
        {
            get
            {
                return m_Index;
            }
        }

        public string Name
        {
            get
            {
                return m_Name;
            }
        }

        public uint Owner
        {
            get
            {
                return m_Owner;
            }
        }

        /// <summary>
        /// Null until LoadData runs; after that it is an empty array, not null, when there are no
        /// constraints.
        /// </summary>
        public uint[] GenericParamConstraints
        {
            get
            {
                return m_GenericParamConstraints;
            }
        }
    }

    #endregion MetaDataGenericParamRow

    #region MetaDataMemberRow

    /// <summary>
    /// Common base for member rows. Subclasses supply Parent, which CreateInfo resolves as their
    /// owning type row, and the two visibility load checks.
    /// </summary>
    internal abstract class MetaDataMemberRow : MetaDataTableRow, IVisibilityRow
    {
        public MetaDataMemberRow(MetaDataTable table, int id, MetaDataScope scope, TableContainer tableContainer)
            : base(table, id, scope, tableContainer)
        {
        }

        public abstract uint Parent { get; }

        public abstract bool LoadWithoutInternalData();
        public abstract bool LoadWithoutPrivateData();

        /// <summary>
        /// Does nothing when the scope turns this event off. Otherwise it picks the ScopeManager
        /// notification from the table number: 0x06 method, 0x14 event, 0x17 property, 0x04 field,
        /// and none for any other table.
        /// </summary>
        protected void RaiseMemberDefRowLoadedEvent(string name, uint visibility)
        {
            if (!this.Scope.RaiseMemberDefRowLoadedEvent)
            {
                return;
            }

            switch (Table.ID << 24)
            {
                case 0x06000000:
                    ScopeManager.OnMethodDefRowLoaded(this, name, visibility);
                    break;
                case 0x14000000:
                    ScopeManager.OnEventDefRowLoaded(this, name, visibility);
                    break;
                case 0x17000000:
                    ScopeManager.OnPropertyDefRowLoaded(this, name, visibility);
                    break;
                case 0x04000000:
                    ScopeManager.OnFieldDefRowLoaded(this, name, visibility);
                    break;
                default:
                    break;
            }
        }
    }

    #endregion MetaDataMemberRow

    #region MetaDataClassLayoutRow

    /// <summary>
    /// Reads table 15 (0x0F); unlike the owner fields of other rows here, Parent is stored as read,
    /// without conversion to a token.
    /// </summary>
    internal class MetaDataClassLayoutRow : MetaDataTableRow
    {
        private uint m_PackingSize;
        private uint m_ClassSize;
        private uint m_Parent;

        public MetaDataClassLayoutRow(MetaDataTable table, int id, MetaDataScope scope, TableContainer tableContainer)
            : base(table, id, scope, tableContainer)
        {
        }

        internal override void LoadData()
        {
            ClassLayoutScheme info = GetRowData(15) as ClassLayoutScheme;

            m_PackingSize = info.PackingSize;
            m_ClassSize = info.ClassSize;
            m_Parent = info.Parent;
        }

        public uint PackingSize
        {
            get
            {
                return m_PackingSize;
            }
        }

        public uint ClassSize
        {
            get
            {
                return m_ClassSize;
            }
        }

        public uint Parent
        {
            get
            {
                return m_Parent;
            }
        }
    }

    #endregion MetaDataClassLayoutRow

    #region MetaDataImplMapRow

    /// <summary>
    /// Reads table 28 (0x1C); ImportScope and MemberForwarded are kept as raw scheme values, and
    /// only the import name goes through the strings heap and interning.
    /// </summary>
    internal class MetaDataImplMapRow : MetaDataTableRow
    {
        private uint m_ImportScope;
        private uint m_MemberForwarded;
        private uint m_MappingFlags;
        private string m_ImportName;

        public MetaDataImplMapRow(MetaDataTable table, int id, MetaDataScope scope, TableContainer tableContainer)
            : base(table, id, scope, tableContainer)
        {
        }

        internal override void LoadData()
        {
            ImplMapScheme info = GetRowData(28) as ImplMapScheme;

            m_ImportScope = info.ImportScope;
            m_MemberForwarded = info.MemberForwarded;
            m_MappingFlags = info.MappingFlags;
            m_ImportName = GetStringsHeapItem(info.ImportNameIndex);
        }

        public uint ImportScope
        {
            get
            {
                return m_ImportScope;
            }
        }

        public uint MemberForwarded
        {
            get
            {
                return m_MemberForwarded;
            }
        }

        public uint MappingFlags
        {
            get
            {
                return m_MappingFlags;
            }
        }

        public string ImportName
        {
            get
            {
                return m_ImportName;
            }
        }
    }

    #endregion MetaDataImplMapRow
}
