/*
 * Loads an Event row in one of three modes chosen by the caller. LoadWithoutInternalData and
 * LoadWithoutPrivateData behave the same here: they fetch the accessor methods from the table
 * stream only if GetAccessorsIfVisible reports them visible. Otherwise they return false without
 * loading the name, type or attributes. LoadData loads everything and takes the accessors
 * unconditionally, and each successful path ends by raising the member-loaded event with the name
 * and a zero flags value.
 */
using System;
using System.Collections.Generic;
using DevExpress.ZenmeRix.MetaData.Internal.Signatures;
using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
    internal class MetaDataEventRow : MetaDataMemberRow, IVisibilityRow {
        #region Private fields
        string m_Name;
        uint m_Type;
        uint m_AddMethod;
        uint m_RemoveMethod;
        uint m_FireMethod;
        IList<uint> m_CustomAttributes;
        #endregion
        public MetaDataEventRow(MetaDataTable table, int id, MetaDataScope scope, TableContainer tableContainer)
            : base(table, id, scope, tableContainer) {
        }
        public override bool LoadWithoutInternalData() {
            EventContainer accessors = GetEventAccessors();
            m_AddMethod = 0; m_RemoveMethod = 0; m_FireMethod = 0;
            // A false result leaves the core fields unset and the member-loaded event unraised, so
            // the row stays without a name.
            if(!accessors.GetAccessorsIfVisible(out m_AddMethod, out m_RemoveMethod, out m_FireMethod, Scope))
                return false;
            LoadCore();
            RaiseMemberDefRowLoadedEvent(m_Name, 0);
            return true;
        }
        public override bool LoadWithoutPrivateData() {
            EventContainer accessors = GetEventAccessors();
            m_AddMethod = 0; m_RemoveMethod = 0; m_FireMethod = 0;
            if(!accessors.GetAccessorsIfVisible(out m_AddMethod, out m_RemoveMethod, out m_FireMethod, Scope))
                return false;
            LoadCore();
            RaiseMemberDefRowLoadedEvent(m_Name, 0);
            return true;
        }
        /// <summary>
        /// Unlike the filtered loads, core data is read before the accessors, and no visibility
        /// check can stop the load.
        /// </summary>
        internal override void LoadData() {
            LoadCore();
            EventContainer accessors = GetEventAccessors();
            m_AddMethod = 0; m_RemoveMethod = 0; m_FireMethod = 0;
            accessors.GetAccessors(out m_AddMethod, out m_RemoveMethod, out m_FireMethod);
            RaiseMemberDefRowLoadedEvent(m_Name, 0);
        }
        /// <summary>
        /// Reads the name, the event type as a TypeDefOrRef coded token, and the custom attributes;
        /// it must run before RaiseMemberDefRowLoadedEvent so that m_Name is set.
        /// </summary>
        void LoadCore() {
            EventScheme _Event = GetRowData(TableType.Event) as EventScheme;
            uint nameIndex = _Event.NameIndex;
            m_Name = GetStringsHeapItem(nameIndex);
            uint eventType = _Event.EventType;
            m_Type = MetaDataToken.TokenFromCodedToken(eventType, TableColumnType.iTypeDefOrRef);
            LoadCustomAttributes();
        }
        EventContainer GetEventAccessors() {
            TableStream tableStream = Scope.MetaData.TableStream;
            // The row's ID serves as the event rid for the accessor lookup.
            return tableStream.EventAccessors((uint)ID);
        }
        void LoadCustomAttributes() {
            m_CustomAttributes = GetCustomAttributes();
            RowHelper.CustomAttributesRidsConvert(m_CustomAttributes);
        }
        IList<uint> GetCustomAttributes() {
            TableStream tableStream = Scope.MetaData.TableStream;
            return tableStream.GetEventCustomAttributes((uint)ID);
        }

        #region Public properties
        public string Name {
            get { return m_Name; }
        }
        public uint Type {
            get { return m_Type; }
        }
        /// <summary>
        /// Events report no parent here; the value is always 0.
        /// </summary>
        public override uint Parent  {
            get { return 0; }
        }
        public uint AddMethod {
            get { return m_AddMethod; }
        }
        public uint RemoveMethod {
            get { return m_RemoveMethod; }
        }
        public uint FireMethod {
            get { return m_FireMethod; }
        }
        public IList<uint> CustomAttributes {
            get { return m_CustomAttributes; }
        }
        #endregion
    }
}
