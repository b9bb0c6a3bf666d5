/*
 * Parses a field signature blob: a calling convention value that must mark a field, any custom
 * modifiers, then the field type. Display text writes the modifiers, each followed by a space,
 * only when IncludeCustomModifiers is set, and then the type.
 */
using System;
using System.Text;
using DevExpress.ZenmeRix.MetaData.Interop;
using DevExpress.ZenmeRix.MetaData.Signatures;

namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
	internal class FieldSig : SignatureElement, IFieldSignature {
		CustomModifierInfo[] m_Modifiers;
		TypeElement m_Type;
		public FieldSig(IMetaDataScopeItem owner, SignatureParser parser) : base(owner, parser) { }
		protected override void Parse(SignatureParser parser) {
			uint flags = parser.ReadValue();
			// Only the calling-convention part of the flags is compared, so a blob that is not a
			// field signature is rejected before anything else is read.
			if(CorCallingConvention.GetCallingConvention(flags) != CorCallingConvention.FIELD)
				throw new InvalidOperationException("Not a valid field signature.");
			// Modifiers precede the type in the blob, so this order of reads is required.
			m_Modifiers = parser.ReadCustomMods(Owner);
			m_Type = parser.ReadType(Owner);
		}
		protected override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
			if((options & DisplayTextOptions.IncludeCustomModifiers) == DisplayTextOptions.IncludeCustomModifiers)
				foreach(CustomModifierInfo modifier in m_Modifiers) {
					((IDisplayableItem)modifier).BuildDisplayText(builder, options);
					builder.Append(' ');
				}
			((IDisplayableItem)m_Type).BuildDisplayText(builder, options);
		}
		/// <summary>
		/// Returns the internal array itself rather than a copy.
		/// </summary>
		public ICustomModifier[] Modifiers { get { return m_Modifiers; } }
		public ITypeInfo Type { get { return m_Type; } }
	}
}
