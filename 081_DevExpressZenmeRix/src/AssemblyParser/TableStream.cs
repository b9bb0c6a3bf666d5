/*
 * Reads the header of a metadata table stream and then answers lookups that need whole-table
 * scans: which type owns a method or field, a nested type's enclosing type, event and property
 * accessors, generic parameters and their constraints, interface implementations and custom
 * attributes. The constructor reads the versions, heap sizes, the valid-table mask and the row
 * counts, and the tables themselves are read only when Tables is first used. Each lookup first
 * calls a Set method that fills its dictionaries once, keyed by 1-based row id, and later calls
 * reuse them until CleanUp nulls every field. MethodDefHelper and MethodHeader turn a method
 * body's bytes into a header, instructions and exception handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.ZenmeRix.MetaData;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.AssemblyParser {
	/// <summary>
	/// SetMapping uses Parent as the dictionary key and Start as the first member row of that
	/// parent's run, which ends where the next row's Start begins.
	/// </summary>
	internal interface IMappingScheme {
		uint Parent { get; }
		uint Start { get; }
	}

	public interface ISchemeList {
		int Type { get; }
		int CountScheme { get; }
	}

	internal class TableStream {
		MetaData m_MetaData;
		ByteReader m_Reader;
		byte m_MajorVersion, m_MinorVersion, m_HeapSizes;
		/// <summary>
		/// One flag per bit of the 64-bit valid mask; only tables whose flag is set have a row
		/// count in m_Rows.
		/// </summary>
		bool[] m_Valid;
		/// <summary>
		/// Row counts in stream order, one per present table, so an index here is a position among
		/// present tables rather than a TableType value.
		/// </summary>
		uint[] m_Rows;
		TableContainer _Tables;
		TableRowsInfo m_RowsNumbers;
		/// <summary>
		/// Nested TypeDef row to enclosing TypeDef row, filled from the NestedClass table.
		/// </summary>
		Dictionary<uint, uint> _EnlclosingClasses;
		/// <summary>
		/// MethodDef row to owning TypeDef row, filled from the TypeDef MethodList ranges.
		/// </summary>
		Dictionary<uint, uint> _Methods;
		Dictionary<uint, uint> _Fields;
		Dictionary<uint, EventContainer> _Events;
		Dictionary<uint, PropertyContainer> _Property;
		Dictionary<uint, List<uint>> _TypeGenericArguments;
		Dictionary<uint, List<uint>> _MethodGenericArguments;
		/// <summary>
		/// MethodDef row to every association token and semantics flag that MethodSemantics records
		/// for it.
		/// </summary>
		Dictionary<uint, MethodSemanticsContainer> _MethodSemanticsForMethodDef;
		Dictionary<uint, List<uint>> _EventCustomAttributes;
		Dictionary<uint, List<uint>> _MethodCustomAttributes;
		Dictionary<uint, List<uint>> _ParamCustomAttributes;
		Dictionary<uint, List<uint>> _TypeCustomAttributes;
		Dictionary<uint, List<uint>> _FieldCustomAttributes;
		Dictionary<uint, List<uint>> _PropertyCustomAttributes;
		Dictionary<uint, List<uint>> _AssemblyCutomAttributes;
		Dictionary<uint, MappingContainer> _EventsTypeMapping;
		Dictionary<uint, MappingContainer> _PropertiesTypeMapping;
		Dictionary<uint, List<uint>> _InterfaceImpl;
		Dictionary<uint, List<uint>> _GenericParamConstraints;

		/// <summary>
		/// The reads must stay in this order because each one advances the shared reader; when the
		/// constructor ends, the reader sits just past the row counts, and that is the reader
		/// Tables later hands to TablesReader.ReadTables.
		/// </summary>
		internal TableStream(MetaData metaData) {
			if(metaData == null)
				throw new ArgumentNullException("metaData");
			this.m_MetaData = metaData;
			this.m_Reader = metaData.GetByteReaderForStream("#~");
			if(this.m_Reader == null)
				this.m_Reader = metaData.GetByteReaderForStream("#-");
			this.m_Reader.Skip(4);
			this.m_MajorVersion = this.m_Reader.ReadByte();
			this.m_MinorVersion = this.m_Reader.ReadByte();
			this.m_HeapSizes = this.m_Reader.ReadByte();
			this.m_Reader.Skip(1);
			// Each mask bit becomes one bool, and the number of true bits decides how many row
			// counts GetRows reads next.
			this.m_Valid = Bits.ToArray(this.m_Reader.ReadUInt64());
			// Skips the eight bytes that lie between the valid mask and the row counts.
			this.m_Reader.Skip(8);
			this.m_Rows = this.GetRows();
			this.m_RowsNumbers = TablesReader.CalculateRows(this.m_Valid, this.m_Rows);
		}

		/// <summary>
		/// Returns the half-open range [startRid, endRid) as row ids, or an empty array when endRid
		/// is not above startRid; for 3 and 6 it returns 3, 4 and 5.
		/// </summary>
		static uint[] GetMembers(uint startRid, uint endRid) {
			if(endRid <= startRid)
				return new uint[0];
			uint count = (endRid - startRid);
			uint[] res = new uint[count];
			for(uint i = 0; i < endRid - startRid; i++)
				res[i] = startRid + i;
			return res;
		}

		/// <summary>
		/// Builds the EventMap ranges on first use and returns null when the type row has no
		/// EventMap entry.
		/// </summary>
		internal MappingContainer GetEventsTypeMapping(uint rid) {
			SetEventsTypeMapping();
			if(!_EventsTypeMapping.ContainsKey(rid))
				return null;
			return _EventsTypeMapping[rid];
		}

		internal MappingContainer GetPropertiesTypeMapping(uint rid) {
			SetPropertiesTypeMapping();
			if(!_PropertiesTypeMapping.ContainsKey(rid))
				return null;
			return _PropertiesTypeMapping[rid];
		}

		/// <summary>
		/// Returns 0 when the NestedClass table does not list rid as a nested type.
		/// </summary>
		internal uint GetEnclosingClass(uint rid) {
			SetEnclosingClasses();
			if(!_EnlclosingClasses.ContainsKey(rid))
				return 0;
			uint parentRid = _EnlclosingClasses[rid];
			return parentRid;
		}

		/// <summary>
		/// Returns 0 when no TypeDef's method range covers the MethodDef row.
		/// </summary>
		internal uint GetMethodParentType(uint rid) {
			SetMethods();
			if(!_Methods.ContainsKey(rid))
				return 0;
			uint parentRid = _Methods[rid];
			return parentRid;
		}

		internal uint GetFieldParentType(uint rid) {
			SetFields();
			if(!_Fields.ContainsKey(rid))
				return 0;
			uint parentRid = _Fields[rid];
			return parentRid;
		}

		/// <summary>
		/// Returns the cached container, so later calls see the same object, or null when no
		/// MethodSemantics row names this event row.
		/// </summary>
		internal EventContainer EventAccessors(uint rid) {
			SetEventAndPropertyAccessors();
			if(!_Events.ContainsKey(rid))
				return null;
			EventContainer container = _Events[rid];
			return container;
		}

		/// <summary>
		/// Returns the cached list of GenericParam row ids owned by this TypeDef, or null when it
		/// owns none; the caller gets the cached list itself, so changing it changes later results.
		/// </summary>
		internal List<uint> TypeGenericArguments(uint rid) {
			SetGenericArguments();
			if(!_TypeGenericArguments.ContainsKey(rid))
				return null;
			List<uint> result = _TypeGenericArguments[rid];
			return result;
		}
		/// <summary>
		/// Values are GenericParamConstraint tokens, not bare row ids as in the other list lookups.
		/// </summary>
		internal List<uint> GetGenericParamConstraints(uint rid) {
			SetGenericParamConstraints();
			if(!_GenericParamConstraints.ContainsKey(rid))
				return null;
			List<uint> result = _GenericParamConstraints[rid];
			return result;
		}

		internal List<uint> MethodGenericArguments(uint rid) {
			SetGenericArguments();
			if(!_MethodGenericArguments.ContainsKey(rid))
				return null;
			List<uint> result = _MethodGenericArguments[rid];
			return result;
		}

		internal PropertyContainer PropertyAccessors(uint rid) {
			SetEventAndPropertyAccessors();
			if(!_Property.ContainsKey(rid))
				return null;
			PropertyContainer container = _Property[rid];
			return container;
		}

		/// <summary>
		/// The custom-attribute lookups return the shared MemoryHelper.EmptyUintList instead of
		/// null when nothing is attached.
		/// </summary>
		internal IList<uint> GetEventCustomAttributes(uint rid) {
			SetCustomAttributes();
			if(!_EventCustomAttributes.ContainsKey(rid))
				return DevExpress.ZenmeRix.MetaData.Internal.MemoryHelper.EmptyUintList;
			return _EventCustomAttributes[rid];
		}

		internal IList<uint> GetMethodCustomAttributes(uint rid) {
			SetCustomAttributes();
			if(!_MethodCustomAttributes.ContainsKey(rid))
				return DevExpress.ZenmeRix.MetaData.Internal.MemoryHelper.EmptyUintList;
			return _MethodCustomAttributes[rid];
		}

		internal IList<uint> GetFieldCustomAttributes(uint rid) {
			SetCustomAttributes();
			if(!_FieldCustomAttributes.ContainsKey(rid))
				return DevExpress.ZenmeRix.MetaData.Internal.MemoryHelper.EmptyUintList;
			return _FieldCustomAttributes[rid];
		}

		internal IList<uint> GetPropertyCustomAttributes(uint rid) {
			SetCustomAttributes();
			if(!_PropertyCustomAttributes.ContainsKey(rid))
				return DevExpress.ZenmeRix.MetaData.Internal.MemoryHelper.EmptyUintList;
			return _PropertyCustomAttributes[rid];
		}

		/// <summary>
		/// Values are InterfaceImpl row ids for the class row, in table order, or null when none
		/// name it.
		/// </summary>
		internal List<uint> GetInterfaceImpl(uint rid) {
			SetInterfaceImpl();
			if(!_InterfaceImpl.ContainsKey(rid))
				return null;
			return _InterfaceImpl[rid];
		}

		internal IList<uint> GetTypeCustomAttributes(uint rid) {
			SetCustomAttributes();
			if(!_TypeCustomAttributes.ContainsKey(rid))
				return DevExpress.ZenmeRix.MetaData.Internal.MemoryHelper.EmptyUintList;
			return _TypeCustomAttributes[rid];
		}

		internal IList<uint> GetParamCustomAttributes(uint rid) {
			SetCustomAttributes();
			if(!_ParamCustomAttributes.ContainsKey(rid))
				return DevExpress.ZenmeRix.MetaData.Internal.MemoryHelper.EmptyUintList;
			return _ParamCustomAttributes[rid];
		}

		internal IList<uint> GetAssemblyCustomAttributes(uint rid) {
			SetCustomAttributes();
			if(!_AssemblyCutomAttributes.ContainsKey(rid))
				return DevExpress.ZenmeRix.MetaData.Internal.MemoryHelper.EmptyUintList;
			return _AssemblyCutomAttributes[rid];
		}

		/// <summary>
		/// Covers every MethodSemantics row that names this method, whatever its flag, including
		/// flags that the event and property containers ignore.
		/// </summary>
		internal MethodSemanticsContainer MethodSemanticsForMethodDef(uint methodDefRid) {
			SetEventAndPropertyAccessors();
			if(!_MethodSemanticsForMethodDef.ContainsKey(methodDefRid))
				return null;
			MethodSemanticsContainer methodSemanticsContainer = _MethodSemanticsForMethodDef[methodDefRid];
			return methodSemanticsContainer;
		}

		/// <summary>
		/// Runs when any of the three maps is null, and then rebuilds all three together from the
		/// MethodSemantics rows in row order.
		/// </summary>
		private void SetEventAndPropertyAccessors() {
			if(_Events != null && _Property != null && _MethodSemanticsForMethodDef != null)
				return;
			_Events = new Dictionary<uint, EventContainer>();
			_Property = new Dictionary<uint, PropertyContainer>();
			_MethodSemanticsForMethodDef = new Dictionary<uint, MethodSemanticsContainer>();
			TableSchemeList list = Tables.GetTable(TableType.MethodSemantics);
			for(int i = 0, count = list.Count; i < count; i++) {
				MethodSemanticsScheme scheme = list[i] as MethodSemanticsScheme;
				ushort semantics = scheme.Semantics;
				uint method = (uint)(scheme.Method);
				uint association = (uint)(scheme.Association);
				// Type code 67 is what MetaDataToken.GetRefTypes receives to split the association
				// into a table index and a row id.
				const uint type = 67;
				AddEventOrPropertyAccessor(association, type, semantics, method);
			}
		}

		/// <summary>
		/// For each GenericParam row, splits the owner value and files the row's id under the
		/// owning type when the table index is 0, or under a method for any other index.
		/// </summary>
		private void SetGenericArguments() {
			if(_TypeGenericArguments != null && _MethodGenericArguments != null)
				return;
			_TypeGenericArguments = new Dictionary<uint, List<uint>>();
			_MethodGenericArguments = new Dictionary<uint, List<uint>>();
			TableSchemeList list = Tables.GetTable(TableType.GenericParam);
			for(int i = 0, count = list.Count; i < count; i++) {
				GenericParamScheme scheme = list[i] as GenericParamScheme;
				uint owner = scheme.Owner;
				uint type = 76;
				// Row ids are 1-based, so list position i is row i + 1.
				uint rid = (uint)(i + 1);
				AddGenericArgument(owner, type, rid);
			}
		}
		private void SetGenericParamConstraints() {
			if(_GenericParamConstraints != null)
				return;
			_GenericParamConstraints = new Dictionary<uint, List<uint>>();
			TableSchemeList list = Tables.GetTable(TableType.GenericParamConstraint);
			for(int i = 0, count = list.Count; i < count; i++) {
				GenericParamConstraintScheme scheme = list[i] as GenericParamConstraintScheme;
				uint owner = scheme.Owner;
				uint rid = (uint)(i + 1);
				// Stores a full token built from the row id with the 0x2C000000 prefix instead of
				// the bare row id.
				uint token = MetaDataToken.TokenFromRid(rid, 0x2C000000);
				AddListElement(owner, token, _GenericParamConstraints);
			}
		}
		private void SetEventsTypeMapping() {
			SetMapping(ref _EventsTypeMapping, TableType.EventMap);
		}

		private void SetPropertiesTypeMapping() {
			SetMapping(ref _PropertiesTypeMapping, TableType.PropertyMap);
		}

		/// <summary>
		/// End of the last map row's run: one past the last Property row for PropertyMap, and one
		/// past the last Event row for any other table type.
		/// </summary>
		private uint GetEndMapping(TableType tableType) {
			TableType table = tableType == TableType.PropertyMap ? TableType.Property : TableType.Event;
			int maxCount = Tables.GetNumberOfRows(table);
			uint result = (uint)(maxCount + 1);
			return result;
		}

		/// <summary>
		/// Dictionary.Add throws ArgumentException if the NestedClass table lists the same nested
		/// row twice.
		/// </summary>
		private void SetEnclosingClasses() {
			if(_EnlclosingClasses != null)
				return;
			_EnlclosingClasses = new Dictionary<uint, uint>();
			TableSchemeList list = Tables.GetTable(TableType.NestedClass);
			for(int i = 0, count = list.Count; i < count; i++) {
				NestedClassScheme scheme = list[i] as NestedClassScheme;
				uint nestedUint = scheme.NestedClass;
				uint enclosingUint = scheme.EnclosingClass;
				_EnlclosingClasses.Add(nestedUint, enclosingUint);
			}
		}

		/// <summary>
		/// Each map row's run ends where the next row's run starts, and the last run ends at
		/// GetEndMapping; with starts 1 and 4 and six Event rows, the first parent gets [1, 4) and
		/// the second [4, 7). The ref parameter lets this method fill whichever cache field is
		/// passed, and a repeated parent value makes Add throw.
		/// </summary>
		void SetMapping(ref Dictionary<uint, MappingContainer> mapping, TableType tableType) {
			if(mapping != null)
				return;
			mapping = new Dictionary<uint, MappingContainer>();
			TableSchemeList list = Tables.GetTable(tableType);
			int count = list.Count;
			int lastIndex = count - 1;
			for(int i = 0; i < count; i++) {
				IMappingScheme scheme = list[i] as IMappingScheme;
				uint parent = scheme.Parent;
				uint start = scheme.Start;
				uint end = 0;
				if(i != lastIndex) {
					scheme = list[i + 1] as IMappingScheme;
					end = scheme.Start;
				}
				else end = GetEndMapping(tableType);
				MappingContainer container = new MappingContainer(start, end);
				mapping.Add(parent, container);
			}
		}

		/// <summary>
		/// Each TypeDef owns the MethodDef rows from its MethodList up to the next TypeDef's
		/// MethodList, the last up to the MethodDef count + 1, and every end is clamped to that
		/// bound. With MethodList values 1, 1 and 3 and four methods, type 1 owns none, type 2 owns
		/// methods 1 and 2, and type 3 owns methods 3 and 4.
		/// </summary>
		private void SetMethods() {
			if(_Methods != null)
				return;
			_Methods = new Dictionary<uint, uint>();
			TableSchemeList list = Tables.GetTable(TableType.TypeDef);
			int count = list.Count;
			int lastIndex = count - 1;
			for(int i = 0; i < count; i++) {
				TypeDefScheme scheme = list[i] as TypeDefScheme;
				uint start = scheme.MethodList;
				uint end = 0;
				if(i != lastIndex) {
					scheme = list[i + 1] as TypeDefScheme;
					end = scheme.MethodList;
				}
				else end = (uint)(Tables.GetNumberOfRows(TableType.MethodDef) + 1);
				// The clamp keeps a MethodList that points past the table from producing rows that
				// do not exist.
				uint maxEnd = (uint)(Tables.GetNumberOfRows(TableType.MethodDef) + 1);
				if(end > maxEnd)
					end = maxEnd;
				uint parentRid = (uint)(i + 1);
				uint[] methods = GetMembers(start, end);
				SetMethodsParent(parentRid, methods);
			}
		}

		/// <summary>
		/// Same range walk as SetMethods, over FieldList and the Field table.
		/// </summary>
		private void SetFields() {
			if(_Fields != null)
				return;
			_Fields = new Dictionary<uint, uint>();
			TableSchemeList list = Tables.GetTable(TableType.TypeDef);
			int count = list.Count;
			int lastIndex = count - 1;
			for(int i = 0; i < count; i++) {
				TypeDefScheme scheme = list[i] as TypeDefScheme;
				uint start = scheme.FieldList;
				uint end = 0;
				if(i != lastIndex) {
					scheme = list[i + 1] as TypeDefScheme;
					end = scheme.FieldList;
				}
				else end = (uint)(Tables.GetNumberOfRows(TableType.Field) + 1);
				uint maxEnd = (uint)(Tables.GetNumberOfRows(TableType.Field) + 1);
				if(end > maxEnd)
					end = maxEnd;
				uint parentRid = (uint)(i + 1);
				uint[] fields = GetMembers(start, end);
				SetFieldsParent(parentRid, fields);
			}
		}

		/// <summary>
		/// Indexer assignment means that when ranges overlap, a later type replaces an earlier
		/// owner instead of throwing.
		/// </summary>
		private void SetMethodsParent(uint parentId, uint[] methods) {
			foreach(uint method in methods) {
				_Methods[method] = parentId;
			}
		}

		private void SetFieldsParent(uint parentId, uint[] fields) {
			foreach(uint field in fields) {
				_Fields[field] = parentId;
			}
		}

		/// <summary>
		/// Splits a coded value: the low bits, as many as MetaDataToken.GetBitOffset gives for the
		/// candidate tables of type, are the index into those tables, and the remaining high bits
		/// are the row id. With an offset of 5 and token 67, index is 67 &amp; 31 = 3 and rid is 67
		/// &gt;&gt; 5 = 2. When type has no candidate tables, both outputs stay 0.
		/// </summary>
		public static void GetRefTableProps(uint token, uint type, out int index, out uint rid) {
			index = 0;
			rid = 0;
			uint[] possibleTypes = MetaDataToken.GetRefTypes(type);
			if(possibleTypes == null || possibleTypes.Length == 0)
				return;
			int offset = MetaDataToken.GetBitOffset(possibleTypes);
			index = (int)(token & ~(-1 << offset));
			rid = token >> offset;
		}
		/// <summary>
		/// Runs when the method, param or type map is null, and then replaces all seven maps
		/// together from the CustomAttribute table.
		/// </summary>
		private void SetCustomAttributes() {
			if(_MethodCustomAttributes != null && _ParamCustomAttributes != null && _TypeCustomAttributes != null)
				return;
			_EventCustomAttributes = new Dictionary<uint, List<uint>>();
			_MethodCustomAttributes = new Dictionary<uint, List<uint>>();
			_ParamCustomAttributes = new Dictionary<uint, List<uint>>();
			_TypeCustomAttributes = new Dictionary<uint, List<uint>>();
			_FieldCustomAttributes = new Dictionary<uint, List<uint>>();
			_PropertyCustomAttributes = new Dictionary<uint, List<uint>>();
			_AssemblyCutomAttributes = new Dictionary<uint, List<uint>>();
			TableSchemeList list = Tables.GetTable(TableType.CustomAttribute);
			for(int i = 0, count = list.Count; i < count; i++) {
				CustomAttributeScheme scheme = list[i] as CustomAttributeScheme;
				uint owner = scheme.Parent;
				// Type code 75 selects the candidate table list that GetRefTableProps uses to
				// split each Parent value.
				uint type = 75;
				uint rid = (uint)(i + 1);
				AddCustomAttribute(owner, type, rid);
			}
		}
		private void SetInterfaceImpl() {
			if(_InterfaceImpl != null)
				return;
			_InterfaceImpl = new Dictionary<uint, List<uint>>();
			TableSchemeList list = Tables.GetTable(TableType.InterfaceImpl);
			for(int i = 0, count = list.Count; i < count; i++) {
				InterfaceImplScheme scheme = list[i] as InterfaceImplScheme;
				uint owner = scheme.Class;
				uint rid = (uint)(i + 1);
				AddListElement(owner, rid, _InterfaceImpl);
			}
		}

		/// <summary>
		/// Routes the attribute row to one map by the table index of its parent: 0 method, 1 field,
		/// 3 type, 4 param, 9 property, 10 event, 14 assembly. A parent with any other index is
		/// dropped and never appears in a lookup.
		/// </summary>
		private void AddCustomAttribute(uint token, uint type, uint customAttrRid) {
			int index = 0;
			uint rid = 0;
			GetRefTableProps(token, type, out index, out rid);
			switch(index) {
				case 0:
					AddMethodCustomAttribute(rid, customAttrRid);
					break;
				case 1:
					AddFieldCustomAttribute(rid, customAttrRid);
					break;
				case 3:
					AddTypeCustomAttribute(rid, customAttrRid);
					break;
				case 4:
					AddParamCustomAttribute(rid, customAttrRid);
					break;
				case 9:
					AddPropertyCustomAttribute(rid, customAttrRid);
					break;
				case 10:
					AddEventCustomAttribute(rid, customAttrRid);
					break;
				case 14:
					AddAssemblyCustomAttribute(rid, customAttrRid);
					break;
				default:
					break;
			}
		}
		/// <summary>
		/// Appends to the list for rid and creates that list on first use, so attributes keep
		/// CustomAttribute row order and duplicates are kept.
		/// </summary>
		void AddElement(uint rid, uint elementID, Dictionary<uint, List<uint>> list) {
			List<uint> eventCustomAttributes = null;
			if(list.ContainsKey(rid))
				eventCustomAttributes = list[rid];
			else {
				eventCustomAttributes = new List<uint>();
				list.Add(rid, eventCustomAttributes);
			}
			eventCustomAttributes.Add(elementID);
		}
		void AddEventCustomAttribute(uint rid, uint elementID) {
			AddElement(rid, elementID, _EventCustomAttributes);
		}

		void AddMethodCustomAttribute(uint rid, uint elementID) {
			AddElement(rid, elementID, _MethodCustomAttributes);
		}

		void AddParamCustomAttribute(uint rid, uint elementID) {
			AddElement(rid, elementID, _ParamCustomAttributes);
		}

		void AddTypeCustomAttribute(uint rid, uint elementID) {
			AddElement(rid, elementID, _TypeCustomAttributes);
		}

		void AddFieldCustomAttribute(uint rid, uint elementID) {
			AddElement(rid, elementID, _FieldCustomAttributes);
		}

		void AddPropertyCustomAttribute(uint rid, uint elementID) {
			AddElement(rid, elementID, _PropertyCustomAttributes);
		}

		void AddAssemblyCustomAttribute(uint rid, uint elementID) {
			AddElement(rid, elementID, _AssemblyCutomAttributes);
		}
		/// <summary>
		/// Table index 0 files the parameter under a type, and every other index files it under a
		/// method.
		/// </summary>
		private void AddGenericArgument(uint token, uint type, uint genericRid) {
			uint rid;
			int index;
			GetRefTableProps(token, type, out index, out rid);
			if(index == 0)
				AddTypeGeneric(rid, genericRid);
			else
				AddMethodGeneric(rid, genericRid);
		}

		void AddListElement(uint rid, uint elementRid, Dictionary<uint, List<uint>> ridElements) {
			List<uint> rids = null;
			if(ridElements.ContainsKey(rid))
				rids = ridElements[rid];
			else {
				rids = new List<uint>();
				ridElements.Add(rid, rids);
			}
			rids.Add(elementRid);
		}

		private void AddTypeGeneric(uint rid, uint genericRid) {
			AddListElement(rid, genericRid, _TypeGenericArguments);
		}

		private void AddMethodGeneric(uint rid, uint genericRid) {
			AddListElement(rid, genericRid, _MethodGenericArguments);
		}

		/// <summary>
		/// Creates the container on the first accessor for an event and fills one slot per flag: 8
		/// add, 16 remove, 32 raise. Any other flag leaves the container unchanged, and a second
		/// row with the same flag overwrites that slot.
		/// </summary>
		private void AddEventAcessor(uint rid, uint methodRid, ushort flag) {
			EventContainer container = null;
			if(_Events.ContainsKey(rid))
				container = _Events[rid];
			else {
				container = new EventContainer();
				_Events.Add(rid, container);
			}
			if(flag == 8)
				container.AddMethod = methodRid;
			else if(flag == 16)
				container.RemoveMethod = methodRid;
			else if(flag == 32)
				container.RaiseMethod = methodRid;
		}

		/// <summary>
		/// Flag 1 sets Setter and flag 2 sets Getter; any other flag only creates the empty
		/// container.
		/// </summary>
		private void AddPropertyAcessor(uint rid, uint methodRid, ushort flag) {
			PropertyContainer container = null;
			if(_Property.ContainsKey(rid))
				container = _Property[rid];
			else {
				container = new PropertyContainer();
				_Property.Add(rid, container);
			}
			if(flag == 1)
				container.Setter = methodRid;
			else if(flag == 2)
				container.Getter = methodRid;
		}

		/// <summary>
		/// After filing the accessor, rebuilds the association as a full token from the row id and
		/// the table chosen by index, so the per-method record holds tokens rather than bare row
		/// ids.
		/// </summary>
		void AddEventOrPropertyAccessor(uint token, uint type, ushort flag, uint methodRid) {
			uint rid;
			int index;
			GetRefTableProps(token, type, out index, out rid);
			if(index == 0)
				AddEventAcessor(rid, methodRid, flag);
			else
				AddPropertyAcessor(rid, methodRid, flag);
			uint[] token_types = MetaDataToken.GetRefTypes(type);
			uint cls = token_types[index];
			uint association = MetaDataToken.TokenFromRid(rid, cls);
			AddMethodSemantic(methodRid, flag, association);
		}

		/// <summary>
		/// Adds association and semantics to the method's container in step, one pair per
		/// MethodSemantics row.
		/// </summary>
		private void AddMethodSemantic(uint methodRowIndex, uint semantics, uint association) {
			MethodSemanticsContainer container = null;
			if(_MethodSemanticsForMethodDef.ContainsKey(methodRowIndex))
				container = _MethodSemanticsForMethodDef[methodRowIndex];
			else {
				container = new MethodSemanticsContainer();
				_MethodSemanticsForMethodDef.Add(methodRowIndex, container);
			}
			container.AddEventsOrProperties(association);
			container.AddSemantics(semantics);
		}

		/// <summary>
		/// Reads every table on first access, using the reader the constructor left past the row
		/// counts; each Set method goes through here, so the first lookup of any kind pays for the
		/// full read.
		/// </summary>
		internal TableContainer Tables {
			get {
				if(_Tables == null)
					_Tables = TablesReader.ReadTables(m_Reader, m_HeapSizes, m_RowsNumbers);
				return _Tables;
			}
		}

		public TableRowsInfo MetaDataInfo {
			get { return m_RowsNumbers; }
		}

		/// <summary>
		/// Reads one uint row count per true bit in m_Valid, in stream order, and returns null when
		/// no table is present.
		/// </summary>
		protected uint[] GetRows() {
			int numTables = GetNumberOfTables();
			if(numTables <= 0)
				return null;
			uint[] res = new uint[numTables];
			for(int i = 0; i < numTables; i++) {
				uint rows = this.m_Reader.ReadUInt32();
				res[i] = rows;
			}
			return res;
		}

		protected int GetNumberOfTables() {
			return GetNumberOfTrueBits(this.m_Valid);
		}

		protected int GetNumberOfTrueBits(bool[] mas) {
			if(mas == null)
				return 0;
			int count = mas.Length;
			if(count == 0)
				return 0;
			int i = 0;
			for(int index = 0; index < count; index++) {
				bool flag = mas[index];
				if(flag)
					i++;
			}
			return i;
		}

		/// <summary>
		/// Reading this loads all tables through Tables if they are not loaded yet.
		/// </summary>
		public bool HasAssembly {
			get {
				TableSchemeList list = Tables.GetTable(TableType.Assembly);
				if(list != null && list.Count != 0)
					return true;
				return false;
			}
		}

		public bool HasModule {
			get {
				TableSchemeList list = Tables.GetTable(TableType.Module);
				if(list != null && list.Count != 0)
					return true;
				return false;
			}
		}

		/// <summary>
		/// Drops every reference, including the reader and all caches, so they can be collected.
		/// </summary>
		public void CleanUp() {
			m_Reader = null;
			m_MetaData = null;
			m_Valid = null;
			m_Rows = null;
			_Tables = null;
			m_RowsNumbers = null;
			_EnlclosingClasses = null;
			_Methods = null;
			_Fields = null;
			_Events = null;
			_Property = null;
			_TypeGenericArguments = null;
			_MethodGenericArguments = null;
			_MethodSemanticsForMethodDef = null;
			_EventCustomAttributes = null;
			_MethodCustomAttributes = null;
			_ParamCustomAttributes = null;
			_TypeCustomAttributes = null;
			_FieldCustomAttributes = null;
			_PropertyCustomAttributes = null;
			_AssemblyCutomAttributes = null;
			_EventsTypeMapping = null;
			_PropertiesTypeMapping = null;
			_InterfaceImpl = null;
			_GenericParamConstraints = null;
		}
		internal byte MajorVersion { get { return m_MajorVersion; } }
		internal byte MinorVersion { get { return m_MinorVersion; } }
		internal uint[] Rows { get { return m_Rows; } }
		[EditorBrowsable(EditorBrowsableState.Never)]
		internal List<ISchemeList> AllSchemes {
			get {
				if(_Tables == null)
					return null;
				return _Tables.AllSchemes;
			}
		}
	}
	#region DefHelpers
	public class MethodDefHelper {
		/// <summary>
		/// The MethodHeader constructor advances the reader, so the position is reset to 0 before
		/// MethodDefScheme reads the same bytes from the start for the body and exception handlers;
		/// the body is then parsed into instructions.
		/// </summary>
		public static void ReadMethodDefScheme(byte[] bytes, int count, out MethodHeader header, out List<Instruction> instructions, out List<ExceptionHandlerData> exceptionHandlers) {
			ByteReader reader = new ByteReader(bytes, 0, count, null);
			header = new MethodHeader(reader);
			reader.SetPosition(0);
			MethodDefScheme scheme = new MethodDefScheme();
			scheme.ReadAnyMethod(scheme, reader);
			InstructionParser parser = new InstructionParser(scheme.MethodBody);
			instructions = parser.Parse();
			exceptionHandlers = scheme.ExceptionHandlers;
		}
	}
	#region MethodHeader
	/// <summary>
	/// Holds a 12-byte header. When both low bits of the first byte are set, it keeps the first 12
	/// bytes as given; for any other value of those bits, it builds 12 bytes from fixed leading
	/// bytes with the code size at offset 4. A first byte of 0x1A has low bits 2, so it takes the
	/// second path with size 0x1A &gt;&gt; 2 = 6.
	/// </summary>
	public struct MethodHeader {
		const byte CoreILMethod_TinyFormat = 0x2;
		const byte CoreILMethod_FatFormat = 0x3;
		byte[] _Data;
		internal MethodHeader(ByteReader reader) {
			byte headerType = reader.ReadByte();
			if((headerType & CoreILMethod_FatFormat) == CoreILMethod_FatFormat) {
				reader.SetPosition(0);
				_Data = reader.ReadBytes(12);
				return;
			}
			int methodSize = (headerType >> 2);
			_Data = new byte[12];
			_Data[0] = 19;
			_Data[1] = 48;
			_Data[2] = 0x08;
			Buffer.BlockCopy(BitConverter.GetBytes(methodSize), 0, _Data, 4, 4);
		}
		public byte[] Data { get { return _Data; } }
		/// <summary>
		/// Reads and writes the four bytes at offset 4 with BitConverter, so byte order follows the
		/// machine; the getter returns 0 for a default struct whose data is null.
		/// </summary>
		public int MethodSize {
			get {
				if(_Data == null)
					return 0;
				return BitConverter.ToInt32(_Data, 4);
			}
			set {
				byte[] valueBytes = BitConverter.GetBytes(value);
				Buffer.BlockCopy(valueBytes, 0, _Data, 4, 4);
			}
		}
	}
	#endregion MethodHeader
	#endregion
}
