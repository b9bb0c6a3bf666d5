/*
 * Loads one TypeDef metadata row in three modes. LoadData always loads. LoadWithoutPrivateData and
 * LoadWithoutInternalData test the low three flag bits and walk the chain of enclosing types; a
 * rejected type is recorded with the scope under its combined name and the method returns false.
 * Loading runs LoadCore, which, unless the scope skips it, fills token arrays for interfaces,
 * fields, methods, properties and events plus custom attributes. Each load then sets the name,
 * base type and enclosing class and raises the type-loaded event with the dotted names of any
 * enclosing types.
 */
using System;
using System.Collections.Generic;

using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
	internal abstract class MetaDataTypeDefRow : MetaDataTableRow, IVisibilityRow {
		string m_Name;
		uint m_Flags;
		uint m_Extends;
		uint m_EnclosingClass;
		uint[] m_Interfaces;
		uint[] m_Fields;
		uint[] m_Methods;
		uint[] m_Properties;
		uint[] m_Events;
		IList<uint> m_CustomAttributes;
		public MetaDataTypeDefRow(MetaDataTable table, int id, MetaDataScope scope, TableContainer tableContainer)
			: base(table, id, scope, tableContainer) {
		}
		void LoadInterfaces() {
			List<uint> interfaces = GetInterfaces();
			m_Interfaces = RowHelper.InterfaceImplConvert(interfaces);
		}
		List<uint> GetInterfaces() {
			TableStream stream = Scope.MetaData.TableStream;
			return stream.GetInterfaceImpl((uint)ID);
		}
		/// <summary>
		/// Fields run from this row's FieldList to the next TypeDef row's FieldList, or to the
		/// Field table end for the last type. A null result becomes the empty array.
		/// </summary>
		void LoadFields() {
			uint endIndex = 0;
			TypeDefScheme typeDef = GetRowData(TableType.TypeDef) as TypeDefScheme;
			uint startIndex = typeDef.FieldList;
			typeDef = GetNextRowData(TableType.TypeDef) as TypeDefScheme;
			if(typeDef == null)
				endIndex = GetRowDataEndIndex(TableType.Field);
			else
				endIndex = typeDef.FieldList;
			m_Fields = MetaDataToken.TokensFromRids(0x04000000, startIndex, endIndex);
			if(m_Fields == null)
				m_Fields = MemoryHelper.EmptyUint32Array;
		}
		/// <summary>
		/// Same range rule as LoadFields, applied to MethodList and the MethodDef table.
		/// </summary>
		void LoadMethods() {
			uint endIndex = 0;
			TypeDefScheme typeDef = GetRowData(TableType.TypeDef) as TypeDefScheme;
			uint startIndex = typeDef.MethodList;
			typeDef = GetNextRowData(TableType.TypeDef) as TypeDefScheme;
			if(typeDef == null)
				endIndex = GetRowDataEndIndex(TableType.MethodDef);
			else
				endIndex = typeDef.MethodList;
			m_Methods = MetaDataToken.TokensFromRids(0x06000000, startIndex, endIndex);
			if(m_Methods == null)
				m_Methods = MemoryHelper.EmptyUint32Array;
		}
		/// <summary>
		/// Property and event ranges come from a separate mapping supplied by the table stream, not
		/// from the next row. With no mapping, the array is empty.
		/// </summary>
		void LoadProperties() {
			MappingContainer mapping = GetPropertiesMapping();
			if(mapping == null) {
				m_Properties = MemoryHelper.EmptyUint32Array;
				return;
			}
			uint startIndex = mapping.Start;
			uint endIndex = mapping.End;
			m_Properties = MetaDataToken.TokensFromRids(0x17000000, startIndex, endIndex);
		}
		MappingContainer GetPropertiesMapping() {
			TableStream stream = Scope.MetaData.TableStream;
			return stream.GetPropertiesTypeMapping((uint)ID);
		}
		void LoadEvents() {
			MappingContainer mapping = GetEventsMapping();
			if(mapping == null) {
				m_Events = MemoryHelper.EmptyUint32Array;
				return;
			}
			uint startIndex = mapping.Start;
			uint endIndex = mapping.End;
			m_Events = MetaDataToken.TokensFromRids(0x14000000, startIndex, endIndex);
		}
		MappingContainer GetEventsMapping() {
			TableStream stream = Scope.MetaData.TableStream;
			return stream.GetEventsTypeMapping((uint)ID);
		}
		void LoadCustomAttributes() {
			m_CustomAttributes = GetCustomAttributes();
			RowHelper.CustomAttributesRidsConvert(m_CustomAttributes);
		}
		IList<uint> GetCustomAttributes() {
			TableStream stream = Scope.MetaData.TableStream;
			return stream.GetTypeCustomAttributes((uint)ID);
		}
		uint GetEnclosingClass() {
			TableStream stream = Scope.MetaData.TableStream;
			uint rid = stream.GetEnclosingClass((uint)ID);
			return MetaDataToken.TokenFromRid(rid, 0x02000000);
		}
		/// <summary>
		/// Sets m_EnclosingClass as a side effect. The filtered load paths rely on this, because
		/// only LoadData calls GetEnclosingClass. A top-level type, whose enclosing rid is 0,
		/// counts as visible here.
		/// </summary>
		bool IsNestedVisible(uint visibility) {
			TableStream stream = Scope.MetaData.TableStream;
			uint parentClass = stream.GetEnclosingClass((uint)ID);
			m_EnclosingClass = MetaDataToken.TokenFromRid(parentClass, 0x02000000);
			if(parentClass == 0)
				return true;
			return ParentIsVisible(stream, parentClass);
		}
		bool IsNestedVisibleForPrivate(uint visibility) {
			TableStream stream = Scope.MetaData.TableStream;
			uint parentClass = stream.GetEnclosingClass((uint)ID);
			m_EnclosingClass = MetaDataToken.TokenFromRid(parentClass, 0x02000000);
			if(parentClass == 0)
				return true;
			return ParentIsVisibleForPrivate(stream, parentClass);
		}
		/// <summary>
		/// Walks outward through the enclosing types. Any ancestor with visibility 0, 3, 5 or 6
		/// hides the type, and reaching a type with no enclosing class means every ancestor passed.
		/// For C nested in B nested in top-level A, it checks B, then A, then stops when A's
		/// enclosing rid is 0.
		/// </summary>
		bool ParentIsVisible(TableStream tables, uint parentClass) {
			TypeDefScheme typeDef = GetRowData(TableType.TypeDef, (int)parentClass) as TypeDefScheme;
			uint visibility = typeDef.TypeAttributesMask & 7;
			switch(visibility) {
				case 0:
				case 3:
				case 5:
				case 6:
					return false;
				default:
					uint pc = tables.GetEnclosingClass(parentClass);
					if(pc == 0)
						return true;
					return ParentIsVisible(tables, pc);
			}
		}
		/// <summary>
		/// Looser variant of ParentIsVisible: only an ancestor with visibility 3 hides the type.
		/// </summary>
		bool ParentIsVisibleForPrivate(TableStream tables, uint parentClass) {
			TypeDefScheme typeDef = GetRowData(TableType.TypeDef, (int)parentClass) as TypeDefScheme;
			uint visibility = typeDef.TypeAttributesMask & 7;
			if(visibility == 3)
				return false;
			else {
				uint pc = tables.GetEnclosingClass(parentClass);
				if(pc == 0)
					return true;
				return ParentIsVisibleForPrivate(tables, pc);
			}
		}
		public bool LoadWithoutPrivateData() {
			TypeDefScheme typeDef = GetRowData(TableType.TypeDef) as TypeDefScheme;
			m_Flags = typeDef.TypeAttributesMask;
			uint visibility = 7 & m_Flags;
			uint typeNameIndex = typeDef.TypeNameIndex;
			string typeName = GetStringsHeapItem(typeNameIndex);
			uint namespaceIndex = typeDef.TypeNamespaceIndex;
			string namespaceName = GetStringsHeapItem(namespaceIndex);
			// In this mode only visibility 3 rejects the type directly; other values still depend
			// on the enclosing chain.
			if(visibility == 3) {
				string sn = RowHelper.CombainName(namespaceName, typeName);
				Scope.AddInvisibleType((uint)ID, sn);
				return false;
			}
			else if(!IsNestedVisibleForPrivate(visibility)) {
				string fullName = RowHelper.CombainName(namespaceName, typeName);
				Scope.AddInvisibleType((uint)ID, fullName);
				return false;
			}
			// LoadCore runs before m_Name and m_Extends are set on this path, so a
			// LoadAdditionalData override would still see them unset.
			LoadCore();
			m_Name = RowHelper.CombainName(namespaceName, typeName);
			uint extendIndex = typeDef.Extends;
			m_Extends = GetExtends(extendIndex);
			RaiseTypeDefRowLoadedEvent(typeName, namespaceName, visibility);
			return true;
		}
		/// <summary>
		/// Builds the dotted chain of enclosing type names, outermost first. For C inside B inside
		/// A, the call for B's token recurses to A and returns A's Name + '.' + B's Name. Returns
		/// null for a nil token or when the token does not resolve to a TypeDef row.
		/// </summary>
		string GetParentTypeName(uint enclosingClass) {
			MetaDataTypeDefRow parentTypeRow = (MetaDataToken.IsNilToken(enclosingClass)) ? null : Scope.GetRowByTokenForced(enclosingClass) as MetaDataTypeDefRow;
			string parentTypeName = null;
			if(parentTypeRow != null) {
				parentTypeName = parentTypeRow.Name;
				if(!MetaDataToken.IsNilToken(parentTypeRow.EnclosingClass)) {
					string grandparentTypeName = GetParentTypeName(parentTypeRow.EnclosingClass);
					parentTypeName = grandparentTypeName + '.' + parentTypeName;
				}
			}
			return parentTypeName;
		}
		void RaiseTypeDefRowLoadedEvent(string typeName, string namespaceName, uint visibility) {
			// Skips the parent-name walk entirely when the scope does not want the event.
			if(Scope.RaiseTypeDefRowLoadedEvent) {
				string parentTypeName = GetParentTypeName(m_EnclosingClass);
				ScopeManager.OnTypeDefRowLoaded(this, typeName, namespaceName, parentTypeName, visibility);
			}
		}
		public bool LoadWithoutInternalData() {
			TypeDefScheme typeDef = GetRowData(TableType.TypeDef) as TypeDefScheme;
			m_Flags = typeDef.TypeAttributesMask;
			uint visibility = 7 & m_Flags;
			uint typeNameIndex = typeDef.TypeNameIndex;
			string typeName = GetStringsHeapItem(typeNameIndex);
			uint namespaceIndex = typeDef.TypeNamespaceIndex;
			string namespaceName = GetStringsHeapItem(namespaceIndex);
			// Visibility 0, 3, 5 and 6 are rejected outright in this mode, the same values
			// ParentIsVisible rejects in ancestors. Other values go on to the enclosing-chain
			// check.
			switch(visibility) {
				case 0:
				case 3:
				case 5:
				case 6:
					string sn = RowHelper.CombainName(namespaceName, typeName);
					Scope.AddInvisibleType((uint)ID, sn);
					return false;
				default:
					if(!IsNestedVisible(visibility)) {
						string fullName = RowHelper.CombainName(namespaceName, typeName);
						Scope.AddInvisibleType((uint)ID, fullName);
						return false;
					}
					break;
			}
			LoadCore();
			m_Name = RowHelper.CombainName(namespaceName, typeName);
			uint extendIndex = typeDef.Extends;
			m_Extends = GetExtends(extendIndex);
			RaiseTypeDefRowLoadedEvent(typeName, namespaceName, visibility);
			return true;
		}
		/// <summary>
		/// Unlike the filtered modes, this path never rejects the type. It sets m_EnclosingClass
		/// through GetEnclosingClass before raising the event, which reads that field.
		/// </summary>
		internal sealed override void LoadData() {
			LoadCore();
			TypeDefScheme typeDef = GetRowData(TableType.TypeDef) as TypeDefScheme;
			m_Flags = typeDef.TypeAttributesMask;
			uint typeNameIndex = typeDef.TypeNameIndex;
			string typeName = GetStringsHeapItem(typeNameIndex);
			uint namespaceIndex = typeDef.TypeNamespaceIndex;
			string namespaceName = GetStringsHeapItem(namespaceIndex);
			m_Name = RowHelper.CombainName(namespaceName, typeName);
			uint extendIndex = typeDef.Extends;
			m_Extends = GetExtends(extendIndex);
			m_EnclosingClass = GetEnclosingClass();
			RaiseTypeDefRowLoadedEvent(typeName, namespaceName, 7 & m_Flags);
		}
		void LoadCore() {
			// When the scope skips core loading, the token arrays and CustomAttributes stay null
			// rather than empty.
			if(Scope.SkipLoadingTypeDefCore)
				return;
			LoadInterfaces();
			LoadFields();
			LoadMethods();
			LoadProperties();
			LoadEvents();
			LoadCustomAttributes();
			LoadAdditionalData();
		}
		/// <summary>
		/// A zero coded index yields a token with type bits 0x01000000 and a zero row part instead
		/// of 0; other values are decoded with TokenFromCodedToken.
		/// </summary>
		uint GetExtends(uint token) {
			if(token == 0)
				return 0x01000000;
			return MetaDataToken.TokenFromCodedToken(token, 0x40);
		}
		/// <summary>
		/// Hook called last by LoadCore, so it is skipped whenever SkipLoadingTypeDefCore is set;
		/// the base version does nothing.
		/// </summary>
		protected virtual void LoadAdditionalData() {
		}
		public string Name { get { return m_Name; } }
		public uint Flags { get { return m_Flags; } }
		public uint Extends { get { return m_Extends; } }
		public uint EnclosingClass { get { return m_EnclosingClass; } }
		public uint[] Interfaces { get { return m_Interfaces; } }
		public uint[] Fields { get { return m_Fields; } }
		public uint[] Methods { get { return m_Methods; } }
		public uint[] Properties { get { return m_Properties; } }
		public uint[] Events { get { return m_Events; } }
		public IList<uint> CustomAttributes { get { return m_CustomAttributes; } }
		public abstract uint[] GenericArguments { get; }
	}
}
