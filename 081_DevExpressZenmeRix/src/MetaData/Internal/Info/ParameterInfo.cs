/*
 * Describes one parameter by pairing a required signature with an optional Param row that is
 * attached later through SetParamToken. Facts read from the row (name, flags, custom attributes,
 * default value) fall back to an empty string, false, the nil token or null while no row is set.
 * The type always comes from the signature. Custom attributes are loaded on first request and then
 * cached.
 */
using System;
using System.Text;

using DevExpress.ZenmeRix.MetaData.Internal.Rows;
using DevExpress.ZenmeRix.MetaData.Interop;
using DevExpress.ZenmeRix.MetaData.Signatures;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info
{
	internal class ParameterInfo : BaseInfo, IParameterInfo {
		private IMemberInfo m_ParentMember;
		private IParameterSignature m_Signature;
		MetaDataParamRow m_Row;
		CustomAttributeInfo[] m_CustomAttributes;

		public ParameterInfo(MetaDataScope scope, IMemberInfo parentMember, IParameterSignature signature)
			: base(scope) {
			if(parentMember == null) throw new ArgumentNullException("parentMember");
			if(signature == null) throw new ArgumentNullException("signature");
			m_ParentMember = parentMember;
			m_Signature = signature;
		}

		/// <summary>
		/// Resolves each attribute token of the row through the scope's module and keeps the row's
		/// order. It is reached only through GetCustomAttributes, which has already checked that a
		/// row exists.
		/// </summary>
		void LoadCustomAttributes() {
			System.Collections.Generic.IList<uint> tokens = m_Row.CustomAttributes;
			int count = tokens.Count;
			m_CustomAttributes = new CustomAttributeInfo[count];

			for(int i = 0; i < count; i++) {
				m_CustomAttributes[i] = Scope.Module.GetCustomAttribute(tokens[i]);
			}
		}

		bool HasRow {
			get { return m_Row != null; }
		}

		/// <summary>
		/// A nil token detaches the row, so the parameter goes back to signature-only answers. Any
		/// other token is looked up as a Param row in this scope.
		/// </summary>
		internal void SetParamToken(uint token) {
			if(MetaDataToken.IsNilToken(token)) m_Row = null;
			else m_Row = (MetaDataParamRow)Scope.FindRowByToken(token);
		}

		internal uint Token {
			get {
				// With no row, this returns the ParamDef table's nil token, so callers such as
				// PropertyInfo can copy it straight into SetParamToken.
				if(!HasRow) return MetaDataToken.GetNilToken(MetaDataToken.mdtParamDef);
				else return m_Row.Token;
			}
		}

		internal IMemberInfo ParentMember {
			get { return m_ParentMember; }
		}

		public override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options)
		{
			// Unnamed parameters show only their signature; named ones show as "name : signature".
			if (Name != null && Name.Length > 0) {
				builder.Append(Name);
				builder.Append(" : ");
			}

			((IDisplayableItem)m_Signature).BuildDisplayText(builder,options);
		}

		public override String Name {
			get {
				if(HasRow) return m_Row.Name;
				else return String.Empty;
			}
		}

		public IAssemblyInfo Assembly {
			get { return Scope.Assembly; }
		}

		public IModuleInfo Module {
			get { return Scope.Module; }
		}

		public virtual ICustomAttributeInfo[] GetCustomAttributes(bool inherited) {
			if(HasRow) {
				if(m_CustomAttributes == null) LoadCustomAttributes();
				return m_CustomAttributes;
			}
			return MemoryHelper.EmptyCustomAttributeArray;
		}

		public virtual bool IsDefined(String attribute, bool inherited) {
			if(HasRow) {
				ICustomAttributeInfo[] attribs = GetCustomAttributes(inherited);
				foreach(ICustomAttributeInfo customAttrib in attribs) {
					// Attributes whose type did not resolve are matched by name; the others are
					// matched by the type's full name. Callers therefore pass full names such as
					// System.ParamArrayAttribute.
					if(customAttrib.Type == null) {
						if(customAttrib.Name == attribute) return true;
					}
					else {
						if(customAttrib.Type.FullName == attribute) return true;
					}
				}
			}
			return false;
		}

		public ITypeInfo Type {
			get { return m_Signature.Type; }
		}

		IMemberInfo IParameterInfo.ParentMember {
			get { return m_ParentMember; }
		}

		public virtual bool IsIn {
			get { return HasRow && CorParamAttr.IsPdIn(m_Row.Flags); }
		}

		public virtual bool IsOut {
			get { return HasRow && CorParamAttr.IsPdOut(m_Row.Flags); }
		}

		public virtual bool IsOptional {
			get { return HasRow && CorParamAttr.IsPdOptional(m_Row.Flags); }
		}

		public virtual bool IsParamArray {
			get { return HasRow && IsDefined("System.ParamArrayAttribute", false); }
		}

		public IParameterSignature Signature {
			get { return m_Signature; }
		}

		public Boolean IsDynamic {
			get { return IsDefined("System.Runtime.CompilerServices.DynamicAttribute", false); }
		}

		/// <summary>
		/// Reads the default value from the scope, keyed by the row ID. The lookup's result is not
		/// checked, so the value returned is whatever the scope writes to the out parameter.
		/// </summary>
		public Object Value {
			get {
				if(!HasRow) return null;
				object value;
				Scope.TryGetOptionalParameterValue(m_Row.ID, out value);
				return value;
			}
		}
	}
}
