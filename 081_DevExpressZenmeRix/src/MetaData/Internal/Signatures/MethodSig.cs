/*
 * Reads a method signature blob and renders it as "(parameters) : return type". The blob holds a
 * calling-convention byte, an optional generic parameter count, the parameter count, the return
 * type and then each parameter. The base class holds the shared state and display logic, and two
 * nested subclasses supply Parse: one ignores the generic flag and one honours it. Instances come
 * only from New, which picks the subclass from the major framework version.
 */
using System;
using System.Text;
using DevExpress.ZenmeRix.MetaData.Signatures;
using DevExpress.ZenmeRix.MetaData.Interop;
namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
	internal abstract class MethodSig : SignatureElement, IMethodSignature {
		private bool m_HasThis;
		private bool m_ExplicitThis;
		private CallingConvention m_CallingConvention;
		private RetTypeElement m_ReturnType;
		/// <summary>
		/// One slot per declared parameter; a vararg sentinel is consumed and never takes a slot of
		/// its own.
		/// </summary>
		private ParamElement[] m_Parameters;
		/// <summary>
		/// Private, so the nested subclasses created through New are the only way to build an
		/// instance.
		/// </summary>
		private MethodSig(IMetaDataScopeItem owner, SignatureParser parser)
			: base(owner, parser) {
		}
		/// <summary>
		/// Maps the kind part of the convention to the public enum. Any other kind, such as a
		/// property signature, yields Invalid, which Parse turns into an exception.
		/// </summary>
		private CallingConvention ConvertCallingConvention(uint value) {
			switch (value) {
				case CorCallingConvention.IMAGE_CEE_CS_CALLCONV_DEFAULT:
					return CallingConvention.Default;
				case CorCallingConvention.IMAGE_CEE_CS_CALLCONV_VARARG:
					return CallingConvention.VarArg;
				case CorCallingConvention.IMAGE_CEE_CS_CALLCONV_C:
					return CallingConvention.C;
				case CorCallingConvention.IMAGE_CEE_CS_CALLCONV_STDCALL:
					return CallingConvention.StdCall;
				case CorCallingConvention.IMAGE_CEE_CS_CALLCONV_THISCALL:
					return CallingConvention.ThisCall;
				case CorCallingConvention.IMAGE_CEE_CS_CALLCONV_FASTCALL:
					return CallingConvention.FastCall;
				default:
					return CallingConvention.Invalid;
			}
		}
		/// <summary>
		/// Writes the parameters in parentheses, then " : " and the return type. For example, two
		/// parameters give "(A, B) : R", where each part is written by its own element.
		/// </summary>
		protected override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options) {
			BuildParametersDisplayText(m_Parameters, builder, options, '(', ')');
			builder.Append(" : ");
			((IDisplayableItem)m_ReturnType).BuildDisplayText(builder, options);
		}
		/// <summary>
		/// Also used by PropertySig, which passes square brackets. A null or empty array still
		/// writes both brackets, as "()". The first item is written before the loop, so no
		/// separator appears before it.
		/// </summary>
		public static void BuildParametersDisplayText(ParamElement[] parameters, StringBuilder builder, DisplayTextOptions options, char openParen, char closeParen) {
			builder.Append(openParen);
			if (parameters != null && parameters.Length > 0) {
				((IDisplayableItem)parameters[0]).BuildDisplayText(builder, options);
				for (int i = 1; i < parameters.Length; i++) {
					builder.Append(", ");
					((IDisplayableItem)parameters[i]).BuildDisplayText(builder, options);
				}
			}
			builder.Append(closeParen);
		}
		#region Public Members
		public bool HasThis { get { return m_HasThis; } }
		public bool ExplicitThis { get { return m_ExplicitThis; } }
		public CallingConvention CallingConvention { get { return m_CallingConvention; } }
		public IReturnTypeSignature ReturnType { get { return m_ReturnType; } }
		public IParameterSignature[] Parameters { get { return m_Parameters; } }
		#region Version Dependent Members
		/// <summary>
		/// Abstract because only the 2.0-and-higher parser looks at the generic flag.
		/// </summary>
		public abstract bool IsGeneric { get; }
		public abstract bool HasGenericParameters { get; }
		#region .NET 1.x
		/// <summary>
		/// Chosen for major framework version 1. It never inspects the generic flag and never reads
		/// a generic parameter count.
		/// </summary>
		private class MethodSig1 : MethodSig {
			public MethodSig1(IMetaDataScopeItem owner, SignatureParser parser) 
				: base(owner, parser) {
			}
			protected override void Parse(SignatureParser parser) {
				// either 0x00 (DEFAULT), 0x01 (C), 0x02 (STDCALL), 0x03 (THISCALL), or 0x04 (FASTCALL)
				// ORed with 0x20 if it's an instance method (has "this" pointer), 
				// ORed with 0x40 if it needs an explicit "this" pointer parameter (the 
				// actual type is object - it's not really a parameter at all)
				uint callingConvention = parser.ReadValue();
				// The kind is separated from the flag bits before mapping, so an instance method
				// carrying 0x20 still maps to its base convention.
				m_CallingConvention = ConvertCallingConvention(CorCallingConvention.GetCallingConvention(callingConvention));
				if (m_CallingConvention == CallingConvention.Invalid) {
					throw new InvalidOperationException("Not a valid method signature.");
				}

				m_HasThis = CorCallingConvention.HasThis(callingConvention);
				m_ExplicitThis = CorCallingConvention.ExplicitThis(callingConvention);
				uint paramCount = parser.ReadValue();
				m_ReturnType = parser.ReadRetType(Owner);
				bool isVarArg = m_CallingConvention == CallingConvention.VarArg;
				m_Parameters = new ParamElement[paramCount];
				// A sentinel marks where the variable part of a vararg call begins. It is
				// consumed, and the same slot then receives the real parameter, so paramCount
				// excludes it. For example, a count of 3 with P, SENTINEL, P, P yields three
				// elements.
				for (int i = 0; i < paramCount; i++) {
					uint nextToken = parser.PeekValue();
					if (nextToken == CorElementType.SENTINEL) {
						// Outside VARARG a sentinel is rejected rather than skipped.
						if (!isVarArg) {
							throw new InvalidOperationException("Sentinal element encountered but is not valid in a method signature without the VARARG calling convention.");
						}
						parser.ReadValue();
					}
					m_Parameters[i] = parser.ReadParam(Owner);
				}
			}
			#region Version Dependent Members
			#region .NET 1.x
			public override bool IsGeneric { get { return false; } }
			public override bool HasGenericParameters { get { return false; } }
			#endregion
			#region .NET 2.0 and higher
			#endregion
			#endregion
		}
		#endregion
		#region .NET 2.0 and higher
		/// <summary>
		/// Chosen for major version 2 and for every major version other than 1.
		/// </summary>
		private class MethodSig2 : MethodSig {
			private bool m_IsGeneric;
			private uint m_GenericParamCount;
			public MethodSig2(IMetaDataScopeItem owner, SignatureParser parser)
				: base(owner, parser) {
			}
			protected override void Parse(SignatureParser parser) {
				// either 0x00 (DEFAULT), 0x01 (C), 0x02 (STDCALL), 0x03 (THISCALL), or 0x04 (FASTCALL)
				// ORed with 0x20 if it's an instance method (has "this" pointer), 
				// ORed with 0x40 if it needs an explicit "this" pointer parameter (the 
				// actual type is object - it's not really a parameter at all)
				uint callingConvention = parser.ReadValue();
				m_CallingConvention = ConvertCallingConvention(CorCallingConvention.GetCallingConvention(callingConvention));
				if (m_CallingConvention == CallingConvention.Invalid) {
					throw new InvalidOperationException("Not a valid method signature.");
				}

				m_HasThis = CorCallingConvention.HasThis(callingConvention);
				m_ExplicitThis = CorCallingConvention.ExplicitThis(callingConvention);
				// When the generic flag is set, the generic parameter count sits between the
				// convention byte and the parameter count. Reading it here keeps the following
				// reads aligned.
				m_IsGeneric = CorCallingConvention.Generic(callingConvention);
				if (m_IsGeneric) {
					m_GenericParamCount = parser.ReadValue();
				}
				uint paramCount = parser.ReadValue();
				m_ReturnType = parser.ReadRetType(Owner);
				bool isVarArg = m_CallingConvention == CallingConvention.VarArg;
				m_Parameters = new ParamElement[paramCount];
				for (int i = 0; i < paramCount; i++) {
					uint nextToken = parser.PeekValue();
					if (nextToken == CorElementType.SENTINEL) {
						if (!isVarArg) {
							throw new InvalidOperationException("Sentinal element encountered but is not valid in a method signature without the VARARG calling convention.");
						}
						parser.ReadValue();
					}
					m_Parameters[i] = parser.ReadParam(Owner);
				}
			}
			#region Version Dependent Members
			#region .NET 1.x
			public override bool IsGeneric { get { return m_IsGeneric; } }
			public uint GenericParamCount { get { return m_GenericParamCount; } }
			public override bool HasGenericParameters { get { return false; } }
			#endregion
			#region .NET 2.0 and higher
			#endregion
			#endregion
		}
		#endregion
		private static MethodSig CreateNewMethodSig(IMetaDataScopeItem owner, SignatureParser parser) {
			// Version 1 selects MethodSig1; 2 and all other major versions fall through to
			// MethodSig2.
			switch (ScopeManager.FrameworkVersion.Major) {
				case 1:
					return new MethodSig1(owner, parser);
				case 2:
				default:
					return new MethodSig2(owner, parser);
			}
		}
		/// <summary>
		/// The only way to obtain a method signature from outside this class.
		/// </summary>
		public static MethodSig New(IMetaDataScopeItem owner, SignatureParser parser) {
			return CreateNewMethodSig(owner, parser);
		}
		#endregion
		#endregion
	}
}
