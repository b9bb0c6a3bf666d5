/*
 * Common base for members declared on a type. It keeps the declaring TypeInfo, takes the module
 * from it, and builds the member's custom attribute list on first request from the attribute
 * tokens a subclass supplies. Attribute checks, including the dynamic marker, are name comparisons
 * over that list.
 */
using DevExpress.ZenmeRix.MetaData.Interop;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;
using System;
using System.Collections.Generic;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {
	internal abstract class MemberInfo : ModuleItem, IMemberInfo, IDynamicSupporter {
		public const String STR_SystemRuntimeCompilerServicesDynamicAttribute = "System.Runtime.CompilerServices.DynamicAttribute";
		#region for derived classes
		/// <summary>
		/// Left null until first requested; it is protected so subclasses can reach it.
		/// </summary>
		protected CustomAttributeInfo[] m_CustomAttributes;
		#endregion

		TypeInfo m_ParentType;

		/// <summary>
		/// Derived classes build a new info over the same row bound to another declaring type, as
		/// EventInfo and FieldInfo do.
		/// </summary>
		internal abstract MemberInfo Clone(TypeInfo type);

		public MemberInfo(MetaDataScope scope, uint token, TypeInfo type) : base(scope, token, type.Module) {
			if (type == null)
				throw new ArgumentNullException("type");
			m_ParentType = type;
		}
		public MemberInfo(MetaDataScope scope, MetaDataTableRow row, TypeInfo type) : base(scope, row, type.Module) {
			if (type == null)
				throw new System.ArgumentNullException("type");
			m_ParentType = type;
		}
		/// <summary>
		/// Members without attributes keep this empty default, which yields an empty but still
		/// cached array.
		/// </summary>
		protected virtual IList<uint> GetCustomAttributes() {
			return MemoryHelper.EmptyUintList;
		}
		/// <summary>
		/// Creates one CustomAttributeInfo per token, obtained from the module, in the order of the
		/// token list.
		/// </summary>
		protected void LoadCustomAttributes() {
			IList<uint> customAttributes = this.GetCustomAttributes();
			int count = customAttributes.Count;
			m_CustomAttributes = new CustomAttributeInfo[count];
			for (int i = 0; i < count; i++)
				m_CustomAttributes[i] = Module.GetCustomAttribute(customAttributes[i]);
		}

		#region IMemberInfo members
		public ICustomAttributeInfo[] GetCustomAttributes(bool inherited) {
			if (m_CustomAttributes == null)
				LoadCustomAttributes();
			return m_CustomAttributes;
		}
		/// <summary>
		/// Compares each attribute's Name with ordinal string equality, so the full name must match
		/// exactly, for instance System.ObsoleteAttribute. The inherited flag is passed on, but
		/// GetCustomAttributes does not use it.
		/// </summary>
		public bool IsDefined(string attribute, bool inherited) {
			ICustomAttributeInfo[] attributes = this.GetCustomAttributes(inherited);
			foreach (ICustomAttributeInfo attributeInfo in attributes)
				if (attributeInfo.Name == attribute) return true;
			return false;
		}
		internal TypeInfo ParentType { get { return m_ParentType; } }
		ITypeInfo IMemberInfo.ParentType { get { return m_ParentType; } }
		#endregion

		public virtual bool IsDynamic { get { return IsDefined(STR_SystemRuntimeCompilerServicesDynamicAttribute, false); } }
	}
}
