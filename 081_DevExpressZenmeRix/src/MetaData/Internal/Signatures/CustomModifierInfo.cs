/*
 * Reads one custom modifier from a signature blob and renders it as modopt(...) or modreq(...).
 * Parse takes the kind code and then a type token. The token becomes a type only when Type is
 * first read, and the display text relies on that lookup.
 */
using System;
using System.Text;
using DevExpress.ZenmeRix.MetaData.Interop;
using DevExpress.ZenmeRix.MetaData.Signatures;

namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
	internal class CustomModifierInfo : SignatureElement, ICustomModifier {
		CustomModifierKind m_Kind;
		uint m_Token;
		ITypeInfo m_Type;
		public CustomModifierInfo(IMetaDataScopeItem owner, SignatureParser parser) : base(owner, parser) { }
		protected override void Parse(SignatureParser parser) {
			uint token = parser.ReadValue();
			switch(token) {
				case 0x1F: // ELEMENT_TYPE_CMOD_REQD
					m_Kind = CustomModifierKind.Required;
					break;
				case 0x20: // ELEMENT_TYPE_CMOD_OPT
					m_Kind = CustomModifierKind.Optional;
					break;
				default:
					// Any other leading value throws, so Parse must only run when a custom
					// modifier comes next in the blob.
					throw new InvalidOperationException("Next element in signature is not a custom modifier.");
			}
			// The token that follows the kind code names the modifier type and is kept raw until
			// Type is read.
			m_Token = parser.ReadToken();
		}
		protected override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
			switch(m_Kind) {
				case CustomModifierKind.Optional:
					builder.Append("modopt");
					break;
				case CustomModifierKind.Required:
					builder.Append("modreq");
					break;
			}
			builder.Append('(');
			// With QualifyNames the assembly name comes first in brackets, giving text like
			// modopt([Asm]Name) when FullNames is off.
			if((options & DisplayTextOptions.QualifyNames) == DisplayTextOptions.QualifyNames) {
				builder.Append('[');
				builder.Append(Type.Assembly.Name);
				builder.Append(']');
			}
			if((options & DisplayTextOptions.FullNames) == DisplayTextOptions.FullNames)
				builder.Append(Type.FullName);
			else
				builder.Append(Type.Name);
			builder.Append(')');
		}
		public uint Token { get { return m_Token; } }
		public CustomModifierKind Kind { get { return m_Kind; } }
		/// <summary>
		/// The token is resolved through the scope's module on first access and cached. A null
		/// result is not cached, so the lookup is repeated on the next read.
		/// </summary>
		public ITypeInfo Type { get { if(m_Type == null) m_Type = Scope.Module.GetType(m_Token); return m_Type; } }
	}
}
