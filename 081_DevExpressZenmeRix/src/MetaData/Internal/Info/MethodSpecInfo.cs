/*
 * Represents one generic method instantiation, reading its metadata row for the method it
 * instantiates and a signature blob holding the type arguments. The target is found lazily: a
 * method definition row yields a method info directly, while a member reference row is resolved
 * through its reference info. Almost every method-info member forwards to that resolved method and
 * falls back to a neutral value (false, null, zero or an empty result) when none is found. Generic
 * parameter lookups are passed to the owning type or method set from outside, and only then to the
 * parsed signature.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using DevExpress.ZenmeRix.MetaData;
using DevExpress.ZenmeRix.MetaData.Internal;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;
using DevExpress.ZenmeRix.MetaData.Signatures;
using DevExpress.ZenmeRix.MetaData.Internal.Signatures;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info {

	internal class MethodSpecInfo : ModuleItem, IMethodSpecInfo, IGenericResolver {

		/// <summary>
		/// Filled on first access of Parameters, either shared from the resolved method or built
		/// from the member reference signature.
		/// </summary>
		IParameterInfo[] m_Parameters;
		MetaDataMethodSpecRow m_Row;
		IMemberRefInfo m_MethodRef;
		IMethodInfo m_Method;
		MethodSpecSig m_Signature;
		/// <summary>
		/// Owner and method owner are set only through SetOwner and SetMethodOwner and serve as the
		/// first two resolvers for generic parameter indexes.
		/// </summary>
		TypeInfo m_Owner;
		IMethodInfo m_MethodOwner;

		public MethodSpecInfo( MetaDataScope scope, uint token, ModuleInfo module ) : base( scope, token, module ) {
			// Setting ParentInfo links the row back to this object, so later lookups on the same
			// row can reuse it rather than create a second info.
			m_Row = (MetaDataMethodSpecRow)Scope.FindRowByToken( Token );
			m_Row.ParentInfo = this;
		}

		public MethodSpecInfo( MetaDataScope scope, MetaDataTableRow row, ModuleInfo module ) : base( scope, row, module ) {
			m_Row = (MetaDataMethodSpecRow)row;
			m_Row.ParentInfo = this;
		}

		void LoadMethodRef() {
		}

		void LoadMethod() {
			// The row's Method column is a token that points at either a method definition or a
			// member reference row; any other row kind leaves both fields null.
			MetaDataTableRow methodRow = Scope.GetRowByTokenForced( m_Row.Method );
			if( methodRow == null ) {
				return;
			}
			MetaDataMethodDefRow methodDefRow = methodRow as MetaDataMethodDefRow;
			if( methodDefRow != null ) {
				// An info already attached to the row is reused; a new one is created only when
				// the row has none.
				m_Method = methodDefRow.ParentInfo as IMethodInfo;
				if( m_Method == null ) {
					m_Method = RowHelper.CreateInfo( methodDefRow, Scope, methodDefRow.Token, null, null, 0 ) as IMethodInfo;
				}
				return;
			}
			MetaDataMemberRefRow memberRefRow = methodRow as MetaDataMemberRefRow;
			if( memberRefRow == null ) {
				return;
			}
			// The reference info is reused or created the same way, then asked for the member it
			// resolves to; if that is not a method, m_Method stays null while m_MethodRef is still
			// set, and later members fall back to the reference.
			m_MethodRef = methodRow.ParentInfo == null ? RowHelper.CreateInfo( methodRow, Scope, methodRow.Token, null, null, 0 ) as IMemberRefInfo : methodRow.ParentInfo as IMemberRefInfo;
			if( m_MethodRef != null ) {
				m_Method = m_MethodRef.GetMemberInfo() as IMethodInfo;
			}
		}

		void LoadSignature() {
			// The parser is handed this instance while it reads the instantiation blob and is
			// released only after the signature has been read from it.
			SignatureParser parser = SignatureParser.New( m_Row.Blob );
			m_Signature = parser.ReadMethodSpecSig( this );
			SignatureParser.Release( parser );
		}

		void LoadParameters() {
			// Going through the Method property triggers LoadMethod when needed, so Parameters can
			// be read before Method.
			if( Method != null ) {
				m_Parameters = m_Method.Parameters;
				return;
			}
			if( m_MethodRef == null ) {
				return;
			}
			IMethodSignature methodSignature = m_MethodRef.Signature as IMethodSignature;
			if( methodSignature == null ) {
				return;
			}
			IParameterSignature[] parameters = methodSignature.Parameters;
			int nParams = parameters.Length;
			// Without a resolved method, parameters are rebuilt from the reference signature, one
			// ParameterInfo per parameter signature, each owned by this instance.
			m_Parameters = new ParameterInfo[nParams];
			for( int i = 0; i < nParams; i++ ) {
				m_Parameters[i] = new ParameterInfo( Scope, this, parameters[i] );
			}
		}

		internal void SetOwner( TypeInfo owner ) {
			m_Owner = owner;
		}

		internal void SetMethodOwner( IMethodInfo methodOwner ) {
			m_MethodOwner = methodOwner;
		}


		#region IMtehodInfo

		/// <summary>
		/// A null result is not stored, so each access while the method is unresolved runs
		/// LoadMethod again.
		/// </summary>
		public IMethodInfo Method {
			get {
				if( m_Method == null ) {
					LoadMethod();
				}
				return m_Method;
			}
		}

		public IMemberRefInfo MethodRef {
			get {
				// MethodRef stays null when the row points at a method definition, so this getter
				// reruns LoadMethod on each call in that case.
				if( m_MethodRef == null ) {
					LoadMethod();
				}
				return m_MethodRef;
			}
		}

		/// <summary>
		/// This is the instantiation signature holding the type arguments, distinct from
		/// IMethodInfo.Signature, which returns the instantiated method's own signature.
		/// </summary>
		MethodSpecSig Signature {
			get {
				if( m_Signature == null ) {
					LoadSignature();
				}
				return m_Signature;
			}
		}

		internal TypeInfo Owner {
			get { return m_Owner; }
		}

		internal IMethodInfo MethodOwner {
			get { return m_MethodOwner; }
		}


		/// <summary>
		/// With no resolved method there are no attributes to report, so null is returned instead
		/// of an empty array.
		/// </summary>
		public ICustomAttributeInfo[] GetCustomAttributes( bool inherited ) {
			if( Method == null ) {
				return null;
			}
			return Method.GetCustomAttributes( inherited );
		}

		public bool IsDefined( string attribute, bool inherited ) {
			if( Method == null ) {
				return false;
			}
			return Method.IsDefined( attribute, inherited );
		}

		#endregion


		#region MemberInfo
		public override void BuildDisplayText( StringBuilder builder, DisplayTextOptions options ) {
		}

		public override string Name {
			[DebuggerNonUserCode]
			get {
				// The name comes from the resolved method first, then from the member reference,
				// and is empty when neither loads.
				if( Method != null ) {
					return Method.Name;
				}
				if( MethodRef != null ) {
					return MethodRef.Name;
				}
				return string.Empty;
			}
		}

		public byte[] MethodBody {
			[DebuggerNonUserCode]
			get {
				if( Method == null ) {
					// A fresh empty array, not null, is returned when no method was resolved.
					return new byte[0];
				}
				return Method.MethodBody;
			}
		}

		public Visibility Visibility {
			[DebuggerNonUserCode]
			get {
				if( Method == null ) {
					// An unresolved method reports NotReferenceable as its visibility.
					return Visibility.NotReferenceable;
				}
				return Method.Visibility;
			}
		}

		public ITypeInfo ReturnType {
			get {
				if( Method != null ) {
					return Method.ReturnType;
				}
				// Without a resolved method, the return type is read from the member reference
				// signature; null is returned when the reference, its method signature or its
				// return type signature is missing.
				if( MethodRef == null ) {
					return null;
				}
				IMethodSignature methodSignature = MethodRef.Signature as IMethodSignature;
				if( methodSignature == null ) {
					return null;
				}
				IReturnTypeSignature returnTypeSignature = methodSignature.ReturnType;
				if( returnTypeSignature == null ) {
					return null;
				}
				return returnTypeSignature.Type;
			}
		}

		public IParameterInfo[] Parameters {
			get {
				if( m_Parameters == null ) {
					LoadParameters();
				}
				return m_Parameters;
			}
		}

		public bool IsStatic {
			[DebuggerNonUserCode]
			get {
				if( Method == null ) {
					return false;
				}
				return Method.IsStatic;
			}
		}

		public bool IsPInvokeImpl {
			[DebuggerNonUserCode]
			get {
				if( Method == null ) {
					return false;
				}
				return Method.IsPInvokeImpl;
			}
		}

		public bool IsExternMethodImpl {
			[DebuggerNonUserCode]
			get {
				if( Method == null ) {
					return false;
				}
				return Method.IsExternMethodImpl;
			}
		}

		public bool IsExtern {
			[DebuggerNonUserCode]
			get {
				if( Method == null ) {
					return false;
				}
				return Method.IsExtern;
			}
		}

		public bool IsFinal {
			[DebuggerNonUserCode]
			get {
				if( Method == null ) {
					return false;
				}
				return Method.IsFinal;
			}
		}

		public bool IsVirtual {
			[DebuggerNonUserCode]
			get {
				if( Method == null ) {
					return false;
				}
				return Method.IsVirtual;
			}
		}

		public bool IsNewSlot {
			[DebuggerNonUserCode]
			get {
				if( Method == null ) {
					return false;
				}
				return Method.IsNewSlot;
			}
		}

		public bool IsHideBySig {
			[DebuggerNonUserCode]
			get {
				if( Method == null ) {
					return false;
				}
				return Method.IsHideBySig;
			}
		}

		public bool IsAbstract {
			[DebuggerNonUserCode]
			get {
				if( Method == null ) {
					return false;
				}
				return Method.IsAbstract;
			}
		}

		public bool IsConstructor {
			get {
				if( Method == null ) {
					return false;
				}
				return Method.IsConstructor;
			}
		}

		public bool IsTypeInitializer {
			get {
				if( Method == null ) {
					return false;
				}
				return Method.IsTypeInitializer;
			}
		}

		public bool IsExtensionMethod {
			get {
				if( Method == null ) {
					return false;
				}
				return Method.IsExtensionMethod;
			}
		}

		public ITypeInfo ExtensionType {
			get {
				if( Method == null ) {
					return null;
				}
				return Method.ExtensionType;
			}
		}

		public IPropertyInfo[] Properties {
			get {
				if( Method == null ) {
					return null;
				}
				return Method.Properties;
			}
		}

		public bool IsPropertyGetter {
			get {
				if( Method == null ) {
					return false;
				}
				return Method.IsPropertyGetter;
			}
		}

		public bool IsPropertySetter {
			get {
				if( Method == null ) {
					return false;
				}
				return Method.IsPropertySetter;
			}
		}

		public IEventInfo[] Events {
			get {
				if( Method == null ) {
					return null;
				}
				return Method.Events;
			}
		}

		public bool IsEventAddOn {
			get {
				if( Method == null ) {
					return false;
				}
				return Method.IsEventAddOn;
			}
		}

		public bool IsEventRemoveOn {
			get {
				if( Method == null ) {
					return false;
				}
				return Method.IsEventRemoveOn;
			}
		}

		public bool IsEventFire {
			get {
				if( Method == null ) {
					return false;
				}
				return Method.IsEventFire;
			}
		}

		#endregion

		#region IMethodInfo
		/// <summary>
		/// Implemented explicitly so it does not clash with the private Signature property of type
		/// MethodSpecSig.
		/// </summary>
		IMethodSignature IMethodInfo.Signature {
			get {
				if( Method == null ) {
					return null;
				}
				return Method.Signature;
			}
		}

		/// <summary>
		/// Zero is returned when there is no resolved method to supply a code address.
		/// </summary>
		public int CodeRVA {
			[DebuggerNonUserCode]
			get {
				if( Method == null ) {
					return 0;
				}
				return Method.CodeRVA;
			}
		}

		public List<IMetaDataSignature> LocalVariables {
			get {
				if( Method == null ) {
					return null;
				}
				return Method.LocalVariables;
			}
		}

		public List<Instruction> Instructions {
			get {
				if( Method == null ) {
					return null;
				}
				return Method.Instructions;
			}
		}

		public List<ExceptionHandlerData> Handlers {
			get {
				if( Method == null ) {
					return null;
				}
				return Method.Handlers;
			}
		}

		#endregion

		#region IGenericsSupporter

		/// <summary>
		/// IsGeneric and HasGenericParameters are always true, because a MethodSpec exists only to
		/// instantiate a generic method. An instantiation is never a generic definition.
		/// </summary>
		public bool IsGeneric {
			get { return true; }
		}

		public bool IsGenericDefinition {
			get { return false; }
		}

		public bool HasGenericParameters {
			get {
				return true;
			}
		}

		/// <summary>
		/// The type arguments come from the parsed instantiation blob, not from the method being
		/// instantiated.
		/// </summary>
		public ITypeInfo[] GenericArguments {
			get {
				if( Signature == null ) {
					return null;
				}
				return Signature.GenericArguments;
			}
		}

		public int GenericArgumentsCount {
			get {
				// A missing signature or argument array counts as zero arguments, so callers need
				// no null check.
				ITypeInfo[] args = GenericArguments;
				if( args == null ) {
					return 0;
				}
				return args.Length;
			}
		}

		#endregion

		#region Item
		object IMethodInfo.Token {
			// The token is read from the metadata row, so it does not depend on the target method
			// resolving.
			get { return m_Row.Token; }
		}

		public ITypeInfo ParentType {
			get {
				// The declaring type is taken from the member reference's parent first and from
				// the resolved method's ParentType only when there is no reference.
				if( MethodRef != null ) {
					return MethodRef.Parent as ITypeInfo;
				}
				if( Method != null ) {
					return Method.ParentType;
				}
				return null;
			}
		}
		
		#endregion

		#region IDynamicSupporter

		public bool IsDynamic {
			get {
				if( Method == null ) {
					return false;
				}
				return Method.IsDynamic;
			}
		}

		/// <summary>
		/// An unresolved method reports an empty import scope rather than null.
		/// </summary>
		public string GetImportScope() {
			if( Method == null ) {
				return string.Empty;
			}
			return Method.GetImportScope();
		}

		public CustomAttributeArgument[] GetImportAttributeArguments() {
			if( Method == null ) {
				return null;
			}
			return Method.GetImportAttributeArguments();
		}

		public CustomAttributeArgument[] GetMethodImplAttributeArguments() {
			if( Method == null ) {
				return null;
			}
			return Method.GetMethodImplAttributeArguments();
		}
		#endregion

		#region Generics Resolver
		ITypeInfo IGenericResolver.GetGenericParameter( int index ) {
			// Resolvers are tried in order: owning type, then owning method if it implements
			// IGenericResolver, then the parsed signature; the first non-null one answers the
			// lookup, and null is returned when none is available.
			IGenericResolver genericResolver = Owner;
			if( genericResolver == null ) {
				genericResolver = MethodOwner as IGenericResolver;
			}
			if( genericResolver == null ) {
				genericResolver = Signature as IGenericResolver;
			}
			if( genericResolver == null ) {
				return null;
			}
			return genericResolver.GetGenericParameter( index );
		}
		#endregion
	}
}
