/*
 * Loads one MethodDef metadata row in one of three modes. LoadData always loads.
 * LoadWithoutPrivateData and LoadWithoutInternalData first test the low three flag bits and the
 * parent type's visibility, then record a rejected method with the scope as an invisible member
 * and skip it; a static constructor (.cctor) is still loaded. Every mode that loads goes through
 * LoadCore, which reads the name, signature blob and optional body, then fills semantics,
 * parameters and custom attributes and registers number rows. GetParent must run before LoadCore,
 * because LoadCore builds the parent token from m_ParentID.
 */
using System;
using System.Collections.Generic;

using DevExpress.ZenmeRix.AssemblyParser;
using DevExpress.ZenmeRix.MetaData.Interop;

namespace DevExpress.ZenmeRix.MetaData.Internal.Rows {
	internal abstract class MetaDataMethodDefRow : MetaDataMemberRow, IVisibilityRow {
		string m_Name;
		uint m_Flags;
		uint m_ImplFlags;
		byte[] m_Blob;
		uint m_ReturnType;
		uint[] m_Parameters;
		uint m_Parent;
		uint m_CodeRVA;
		List<uint> m_EventsOrProperties;
		List<uint> m_SemanticsFlags;
		IList<uint> m_CustomAttributes;
		byte[] _MethodBody;
		uint _LocalVariablesToken;
		List<ExceptionHandlerData> _ExceptionHanlders;
		uint m_ParentID;
		public MetaDataMethodDefRow(MetaDataTable table, int id, MetaDataScope scope, TableContainer tableContainer)
			: base(table, id, scope, tableContainer) {
		}
		void LoadMethodSemantics() {
			MethodSemanticsContainer item = GetMethodSemantics();
			if(item == null) {
				m_SemanticsFlags = new List<uint>();
				return;
			}
			item.GetMethodSemanticsValues(out m_SemanticsFlags, out m_EventsOrProperties);
		}
		MethodSemanticsContainer GetMethodSemantics() {
			TableStream stream = Scope.MetaData.TableStream;
			return stream.MethodSemanticsForMethodDef((uint)ID);
		}
		/// <summary>
		/// The parameter range runs from this row's ParamList to the next MethodDef row's
		/// ParamList, or to the Param table end for the last row. If the first Param row has
		/// Sequence 0, it describes the return value: it moves to m_ReturnType and is cut from the
		/// array. With rids 5, 6 and 7 and rid 5 at sequence 0, ReturnType is the token for 5 and
		/// Parameters holds 6 and 7. Otherwise ReturnType stays 0.
		/// </summary>
		void LoadParameters() {
			uint endIndex = 0;
			MethodDefScheme methodDef = GetRowData(TableType.MethodDef) as MethodDefScheme;
			uint startIndex = methodDef.ParamList;
			methodDef = GetNextRowData(TableType.MethodDef) as MethodDefScheme;
			if(methodDef == null)
				endIndex = GetRowDataEndIndex(TableType.Param);
			else
				endIndex = methodDef.ParamList;
			m_Parameters = MetaDataToken.TokensFromRids(0x08000000, startIndex, endIndex);
			if(m_Parameters == null) {
				m_Parameters = MemoryHelper.EmptyUint32Array;
				return;
			}
			if(m_Parameters.Length == 0)
				return;
			uint rt = m_Parameters[0];
			int rid = (int)MetaDataToken.RidFromToken(rt);
			// A zero rid or a missing Param row leaves every token in Parameters.
			if(rid == 0)
				return;
			ParamScheme param = GetRowData(TableType.Param, rid) as ParamScheme;
			if(param == null)
				return;
			uint sequenceIndex = param.Sequence;
			if(sequenceIndex == 0) {
				m_ReturnType = m_Parameters[0];
				int length = m_Parameters.Length - 1;
				uint[] ap = new uint[length];
				Array.Copy(m_Parameters, 1, ap, 0, length);
				m_Parameters = ap;
			}
		}
		void LoadCustomAttributes() {
			m_CustomAttributes = GetCustomAttributes();
			RowHelper.CustomAttributesRidsConvert(m_CustomAttributes);
		}
		IList<uint> GetCustomAttributes() {
			TableStream stream = Scope.MetaData.TableStream;
			return stream.GetMethodCustomAttributes((uint)ID);
		}
		public override bool LoadWithoutPrivateData() {
			MethodDefScheme methodDef = GetRowData(TableType.MethodDef) as MethodDefScheme;
			m_Flags = methodDef.Flags;
			m_ImplFlags = methodDef.ImplFlags;
			uint visibility = 7 & m_Flags;
			m_ParentID = GetParent();
			// Visibility 0 or 1, or a parent type the scope already marked invisible, makes the
			// method invisible in this mode.
			if(Scope.IsInvisibleType(m_ParentID) || visibility == 0 || visibility == 1) {
				Scope.AddInvisibleMember((uint)ID, m_ParentID);
				uint nameIndex = methodDef.NameIndex;
				// A static constructor is still loaded even when invisible, and the method returns
				// true for it.
				if(GetStringsHeapItem(nameIndex) != ".cctor")
					return false;
			}
			LoadCore(methodDef);
			RaiseMemberDefRowLoadedEvent(m_Name, visibility);
			return true;
		}
		public override bool LoadWithoutInternalData() {
			MethodDefScheme methodDef = GetRowData(TableType.MethodDef) as MethodDefScheme;
			m_ParentID = GetParent();
			m_Flags = methodDef.Flags;
			m_ImplFlags = methodDef.ImplFlags;
			uint visibility = 7 & m_Flags;
			// Only visibility values 4, 5 and 6 are kept in this mode; every other value is
			// recorded as an invisible member.
			if(Scope.IsInvisibleType(m_ParentID) || 
				(visibility != 4 && visibility != 5 && visibility != 6)) {
				Scope.AddInvisibleMember((uint)ID, m_ParentID);
				uint nameIndex = methodDef.NameIndex;
				if(GetStringsHeapItem(nameIndex) != ".cctor")
					return false;
			}
			LoadCore(methodDef);
			RaiseMemberDefRowLoadedEvent(m_Name, visibility);
			return true;
		}
		internal override void LoadData() {
			MethodDefScheme methodDef = GetRowData(TableType.MethodDef) as MethodDefScheme;
			m_ParentID = GetParent();
			m_Flags = methodDef.Flags;
			m_ImplFlags = methodDef.ImplFlags;
			LoadCore(methodDef);
			RaiseMemberDefRowLoadedEvent(m_Name, 7 & m_Flags);
		}
		void LoadCore(MethodDefScheme data) {
			m_CodeRVA = data.Rva;
			uint nameIndex = data.NameIndex;
			m_Name = GetStringsHeapItem(nameIndex);
			uint sigIndex = data.Signature;
			m_Blob = GetBlobHeapItem(sigIndex);
			m_Parent = MetaDataToken.TokenFromRid(m_ParentID, 0x02000000);
			// Body, local-variable token and exception handlers stay unset unless the scope asks
			// for bodies or the method is a static constructor.
			if(Scope.LoadMethodBodies || m_Name == ".cctor")
				LoadMethodBody(data);
			LoadMethodSemantics();
			LoadParameters();
			LoadCustomAttributes();
			// Runs last because it reads m_Parent, which is set above.
			AddRidToNumberRowsIfNeeded();
		}
		private void LoadMethodBody(MethodDefScheme data) {
			_MethodBody = data.MethodBody;
			_LocalVariablesToken = data.LocalVariablesToken;
			_ExceptionHanlders = data.ExceptionHandlers;
		}
		void AddRidToNumberRowsIfNeeded() {
			uint tableType = MetaDataToken.TypeFromToken(m_Parent);
			if (tableType == 0x02000000) {
				uint parentRid = MetaDataToken.RidFromToken(m_Parent);
				Scope.AddXmlNamespaceNumberRow(parentRid, (uint)ID);
				Scope.AddXmlPrefixNumberRow(parentRid, (uint)ID);
			}
		}
		uint GetParent() {
			TableStream stream = Scope.MetaData.TableStream;
			return stream.GetMethodParentType((uint)ID);
		}
		/// <summary>
		/// m_EventsOrProperties and m_SemanticsFlags are parallel lists: the flags at the first
		/// index whose token matches are returned, or 0 when no entry matches.
		/// </summary>
		public uint GetSemanticsFlags(uint token) {
			for(int i = 0; i < m_EventsOrProperties.Count; i++) {
				if(m_EventsOrProperties[i] == token)
					return m_SemanticsFlags[i];
			}
			return 0;
		}
		public string Name { get { return m_Name; } }
		public uint Flags { get { return m_Flags; } }
		public uint ImplFlags { get { return m_ImplFlags; } }
		public byte[] Blob { get { return m_Blob; } }
		public uint ReturnType { get { return m_ReturnType; } }
		public uint[] Parameters { get { return m_Parameters; } }
		public override uint Parent { get { return m_Parent; } }
		public uint CodeRVA { get { return m_CodeRVA; } }
		public IList<uint> CustomAttributes { get { return m_CustomAttributes; } }
		public List<uint> EventsOrProperties { get { return m_EventsOrProperties; } }
		public List<uint> SemanticsFlags { get { return m_SemanticsFlags; } }
		public uint LocalVariablesToken { get { return _LocalVariablesToken; } }
		public byte[] MethodBody { get { return _MethodBody; } }
		public List<ExceptionHandlerData> ExceptionHandlers { get { return _ExceptionHanlders; } }
		public abstract uint[] GenericArguments { get; }
	}
}
