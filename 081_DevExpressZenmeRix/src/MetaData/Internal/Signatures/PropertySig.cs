/*
 * Parses a property signature blob. The blob holds the PROPERTY kind with its HASTHIS flag, the
 * parameter count, the type and the parameters. The property's type and modifiers are taken from
 * its return-type element. Parameters appear for indexed properties.
 */
using System;
using System.Text;
using DevExpress.ZenmeRix.MetaData.Signatures;
using DevExpress.ZenmeRix.MetaData.Interop;
namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
	internal class PropertySig : SignatureElement, IPropertySignature {
		private bool m_HasThis;
		private RetTypeElement m_ReturnType;
		private ParamElement[] m_Parameters;
		public PropertySig(IMetaDataScopeItem owner, SignatureParser parser) 
			: base(owner, parser) {
		}
		protected override void Parse(SignatureParser parser) {
			uint callingConvention = parser.ReadValue();
			// Only the kind bits are compared, so a byte with the HASTHIS flag set still passes.
			if (CorCallingConvention.GetCallingConvention(callingConvention) != CorCallingConvention.IMAGE_CEE_CS_CALLCONV_PROPERTY) {
				throw new InvalidOperationException("Not a valid property signature.");
			}
			m_HasThis = CorCallingConvention.HasThis(callingConvention);
			uint paramCount = parser.ReadValue();			
			m_ReturnType = parser.ReadRetType(Owner);
			m_Parameters = new ParamElement[paramCount];
			// Unlike method signatures, no vararg sentinel is checked here.
			for (int i = 0; i < paramCount; i++) {
				m_Parameters[i] = parser.ReadParam(Owner);
			}
		}
		protected override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
			// Brackets appear only for indexers: one parameter gives "[A] : T", while none gives "
			// : T" with a leading space.
			if (m_Parameters.Length > 0) {
				MethodSig.BuildParametersDisplayText(m_Parameters, builder, options, '[', ']');
			}
			builder.Append(" : ");
			((IDisplayableItem)m_ReturnType).BuildDisplayText(builder, options);
		}
		#region IPropertySignature Members
		public bool HasThis { get { return m_HasThis; } }
		// Returns the custom modifiers, if any, of the property.
		public ICustomModifier[] Modifiers { get { return m_ReturnType.Modifiers; } }
		/// <summary>
		/// The property's type is the type of its return element.
		/// </summary>
		public ITypeInfo Type { get { return m_ReturnType.Type; } }
		public IParameterSignature[] Parameters { get { return m_Parameters; } }
		#endregion
	}
}
