/*
 * Describes a property backed by a Property row, either found by token or passed in directly;
 * Clone uses the second form to bind the same row to another type. The accessor methods, the
 * parsed signature and the parameter list are each loaded on first access and then cached.
 * Parameters come from the signature and take their Param rows from the getter's parameters, or
 * from the setter's when there is no getter. Access, IsStatic and Visibility all depend only on
 * which accessors exist.
 */
using System;
using System.Collections.Generic;
using System.Text;

using DevExpress.ZenmeRix.MetaData.Internal.Rows;
using DevExpress.ZenmeRix.MetaData.Internal.Signatures;
using DevExpress.ZenmeRix.MetaData.Interop;
using DevExpress.ZenmeRix.MetaData.Signatures;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info
{
	internal class PropertyInfo : MemberInfo, IPropertyInfo {
		MetaDataPropertyRow m_Row;
		PropertySig m_Signature;
		ParameterInfo[] m_Parameters;
		MethodInfo m_GetMethod;
		MethodInfo m_SetMethod;

		public PropertyInfo(MetaDataScope scope, uint token, TypeInfo type)
			: base(scope, token, type) {
			m_Row = (MetaDataPropertyRow)Scope.FindRowByToken(Token);
			m_Row.ParentInfo = this;
		}

		public PropertyInfo(MetaDataScope scope, MetaDataTableRow row, TypeInfo type)
			: base(scope, row, type) {
			m_Row = (MetaDataPropertyRow)row;
			m_Row.ParentInfo = this;
		}

		void LoadGetMethod() {
			if(MetaDataToken.IsNilToken(m_Row.GetMethod)) return;
			m_GetMethod = ParentType.GetMethod(m_Row.GetMethod);
		}

		/// <summary>
		/// Accessor parameters are matched to signature parameters by position. The loop stops at
		/// the signature's count, so any extra accessor parameter, such as a setter's trailing
		/// value, is not visited.
		/// </summary>
		void LoadParameters() {
			IParameterSignature[] parameterSignatures = Signature.Parameters;
			int count = parameterSignatures.Length;
			m_Parameters = new ParameterInfo[count];

			for(int i = 0; i < count; i++) {
				m_Parameters[i] = new ParameterInfo(Scope, this, parameterSignatures[i]);
			}

			// Complete ParameterInfo with the ParamInfo row (if present).
			if(GetMethod != null) {
				ParameterInfo[] paramRows = GetMethod.Parameters;
				for(int i = 0, iMax = m_Parameters.Length; i < iMax; i++) {
					m_Parameters[i].SetParamToken(paramRows[i].Token);
				}
			}
			else if(SetMethod != null) {
				ParameterInfo[] paramRows = SetMethod.Parameters;
				for(int i = 0, iMax = m_Parameters.Length; i < iMax; i++) {
					m_Parameters[i].SetParamToken(paramRows[i].Token);
				}
			}
		}

		void LoadSetMethod() {
			if(MetaDataToken.IsNilToken(m_Row.SetMethod)) return;
			m_SetMethod = ParentType.GetMethod(m_Row.SetMethod);
		}

		/// <summary>
		/// Parses the row's blob with a parser taken from SignatureParser.New and handed back
		/// through Release. The early return keeps an already parsed signature from being replaced.
		/// </summary>
		void LoadSignature() {
			if(m_Signature != null) return;
			SignatureParser parser = SignatureParser.New(m_Row.Blob);
			m_Signature = parser.ReadPropertySig(this);
			SignatureParser.Release(parser);
		}

		protected override IList<uint> GetCustomAttributes() {
			return m_Row.CustomAttributes;
		}

		internal override MemberInfo Clone(TypeInfo type) {
			return new PropertyInfo(Scope, (MetaDataTableRow)m_Row, type);
		}

		/// <summary>
		/// Signature and parameter sizes are added only once they have been loaded, so the total
		/// grows as the lazy members are filled in.
		/// </summary>
		internal override int GetTotalMemory() {
			int size = base.GetTotalMemory();
			if(m_Signature != null) size += m_Signature.GetTotalMemory();
			if(m_Parameters != null) {
				foreach(ParameterInfo pInfo in m_Parameters) size += pInfo.GetTotalMemory();
			}
			return size;
		}

		internal MethodInfo GetMethod {
			get {
				// A nil token leaves the getter null without any lookup. A non-nil token whose
				// lookup returns null is looked up again on every call.
				if(m_GetMethod == null && !MetaDataToken.IsNilToken(m_Row.GetMethod)) LoadGetMethod();
				return m_GetMethod;
			}
		}

		internal MethodInfo SetMethod {
			get {
				// The same rule applies to the setter: a nil token means no lookup, and a failed
				// lookup is repeated on the next call.
				if(m_SetMethod == null && !MetaDataToken.IsNilToken(m_Row.SetMethod)) LoadSetMethod();
				return m_SetMethod;
			}
		}

		internal ParameterInfo[] Parameters {
			get {
				if(m_Parameters == null) LoadParameters();
				return m_Parameters;
			}
		}

		internal PropertySig Signature {
			get {
				if(m_Signature == null) LoadSignature();
				return m_Signature;
			}
		}

		public override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options)
		{
			// Append member name
			builder.Append(m_Row.Name);

			((IDisplayableItem)Signature).BuildDisplayText(builder,options);
		}

		public override String Name {
			get { return m_Row.Name; }
		}

		public ITypeInfo Type {
			get { return Signature.Type; }
		}

		IParameterInfo[] IPropertyInfo.Parameters {
			get { return Parameters; }
		}

		/// <summary>
		/// For example, a getter with no setter gives ReadOnly, and a setter with no getter gives
		/// WriteOnly.
		/// </summary>
		public PropertyAccess Access {
			get {
				if(GetMethod != null) {
					if(SetMethod != null) return PropertyAccess.ReadWrite;
					else return PropertyAccess.ReadOnly;
				}
				else {
					if(SetMethod != null) return PropertyAccess.WriteOnly;
					else return PropertyAccess.None;
				}
			}
		}

		public Boolean CanRead {
			get { return GetMethod != null; }
		}

		public Boolean CanWrite {
			get { return SetMethod != null; }
		}

		IMethodInfo IPropertyInfo.GetMethod {
			get { return GetMethod; }
		}

		IMethodInfo IPropertyInfo.SetMethod {
			get { return SetMethod; }
		}

		/// <summary>
		/// The property counts as static when either existing accessor is static.
		/// </summary>
		public Boolean IsStatic {
			get {
				return (GetMethod != null && GetMethod.IsStatic) ||
						(SetMethod != null && SetMethod.IsStatic);
			}
		}

		/// <summary>
		/// Relies on the enum's numeric order. If the setter's Visibility value is greater than the
		/// getter's, the setter's value wins. A property with no accessors gives NotReferenceable.
		/// </summary>
		public Visibility Visibility {
			get {
				// Return the highest visibility of the access methods...
				if(GetMethod != null) {
					Visibility v = GetMethod.Visibility;
					if(SetMethod != null && SetMethod.Visibility > v) v = SetMethod.Visibility;
					return v;
				}
				else if(SetMethod != null) return SetMethod.Visibility;
				else return MetaData.Visibility.NotReferenceable;
			}
		}

		IPropertySignature IPropertyInfo.Signature {
			get { return Signature; }
		}
	}
}
