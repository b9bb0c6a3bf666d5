/*
 * Collects the state of one C++ declarator: modifier tokens, name and type parts, parameter and
 * exception lists, source ranges and flags. Modifiers are kept as tokens, and each IsX property is
 * true exactly when its token is non-null. Most token setters keep the first token and ignore
 * later ones until ResetPrefix clears the fields. The Reset methods restore the defaults the
 * constructor starts from, which lets a used instance be returned to its initial state.
 */
namespace TelraTro.VariableParametrs {
	using DevExpress.CodeRush.StructuralParser;
	using System.Collections;

	public class CppDeclarator {
		public bool IsShortInitializer;
		public TypeReferenceExpression    _OnlyTypeReference;
		public bool ParseWithoutVarName;
		public ConstVolatileQualifier ConstVolatileQualifier;
		/// <summary>
		/// IsFunction and IsFunctionPointer exclude each other; their setters enforce this.
		/// </summary>
		private bool _IsFunction;
		private bool _IsFunctionPointer;
		/// <summary>
		/// A null token means the modifier is absent, and the matching IsX property tests exactly
		/// that.
		/// </summary>
		private Token _NewToken;
		private Token _AutoToken;
		private Token _RegisterToken;
		private Token _StaticToken;
		private Token _MutableToken;
		private Token _InlineToken;
		private Token _VirtualToken;
		private Token _ExplicitToken;
		private Token _FriendToken;
		private Token _TypeDefToken;
		private Token _AbstractToken;
		private Token _OverrideToken;
		private Token _SealedToken;
		public bool IsMemberFunctionConst;
		public bool IsNullBody;
		public bool IsOverriding;
		/// <summary>
		/// Created once per instance in the constructor; no Reset method touches it.
		/// </summary>
		public ArrayList OverrideList;
		public bool IsPrefix;
		public bool IsPostfix;
		public SourceRange	RangePrefix;
		public SourceRange	RangePostfix;
		/// <summary>
		/// These references start null: the constructor does not create them.
		/// </summary>
		public LanguageElementCollection        ParameterCollection;
		public TypeReferenceExpressionCollection ExceptionSpecification;
		public CppDeclaratorType Variable;
		public CppDeclaratorType ForwardBaseType;
		public CppDeclaratorType BackwardBaseType;
		public CppDeclaratorType ForwardMemberName;
		public SourceRange RangeVariable;
		public string FullName;
		public string SecondNameType;
		public ArrayList	NestedList;
		public ArrayList    FunctionPointerModifiers;
		public LanguageElementCollection        Attributes;
		public Token CallingToken;
		public CallingConventionSpecifier CallingSpecifier;
		public SourceRange ParamOpenRange = SourceRange.Empty;
		public SourceRange ParamCloseRange = SourceRange.Empty;
		public SourceRange ConstRange = SourceRange.Empty;
		public CppDeclaratorType MemberType = CppDeclaratorType.Variable;
		public SourceRange BackwardBaseTypeRange = SourceRange.Empty;
		/// <summary>
		/// HasType starts true and no Reset method changes it.
		/// </summary>
		public bool HasType = true;

		public bool IsNew {
			get { return ((_NewToken != null)); }
		}
		public bool IsAuto {
			get { return ((_AutoToken != null)); }
		}
		public bool IsRegister {
			get { return ((_RegisterToken != null)); }
		}
		public bool IsStatic {
			get { return ((_StaticToken != null)); }
		}
		public bool IsMutable {
			get { return ((_MutableToken != null)); }
		}
		public bool IsInline {
			get { return ((_InlineToken != null)); }
		}
		public bool IsVirtual {
			get { return ((_VirtualToken != null)); }
		}
		public bool IsExplicit {
			get { return ((_ExplicitToken != null)); }
		}
		public bool IsFriend {
			get { return ((_FriendToken != null)); }
		}
		public bool IsTypeDef {
			get { return ((_TypeDefToken != null)); }
		}
		public bool IsAbstract {
			get { return ((_AbstractToken != null)); }
		}
		public bool IsOverride {
			get { return ((_OverrideToken != null)); }
		}
		public bool IsSealed {
			get { return ((_SealedToken != null)); }
		}

		/// <summary>
		/// Each call sets separate fields, so their order does not matter. IsFunction is assigned
		/// false through its property, which leaves IsFunctionPointer at its default false.
		/// IsShortInitializer keeps the default false, because ResetShortInitializer is not called.
		/// </summary>
		public CppDeclarator() {
			ResetSecondNameType();
			IsFunction = false;
			IsNullBody = false;
			IsOverriding = false;
			ResetPrefix();
			OverrideList = new ArrayList();
			ResetFullName();
			ResetVariableType();
			ResetNestedList();
		}

		public void ResetShortInitializer() {
			IsShortInitializer = false;
		}

		public void ResetSecondNameType() {
			SecondNameType = string.Empty;
		}

		/// <summary>
		/// Creates the list on the first call and clears it on later calls, so a reference taken
		/// earlier sees the list emptied rather than replaced.
		/// </summary>
		public void ResetNestedList() {
			if(NestedList == null) {
				NestedList = new ArrayList();
				return;
			}
			NestedList.Clear();
		}

		/// <summary>
		/// The set-once tokens below are cleared through their fields, because their properties
		/// ignore null once a token is set.
		/// </summary>
		public void ResetPrefix() {
			_NewToken = null;
			_AutoToken = null;
			_RegisterToken = null;
			_StaticToken = null;
			_MutableToken = null;
			// Inline, Explicit, Friend and Abstract have plain setters, so assigning null through
			// the property also clears them.
			InlineToken = null;
			_VirtualToken = null;
			ExplicitToken = null;
			FriendToken = null;
			_TypeDefToken = null;
			AbstractToken = null;
			_OverrideToken = null;
			_SealedToken = null;
		}

		public void ResetFullName() {
			FullName = string.Empty;
		}

		/// <summary>
		/// Returns the declarator to a plain variable with no base-type information: Variable and
		/// MemberType both go back to Variable.
		/// </summary>
		public void ResetVariableType() {
			Variable = CppDeclaratorType.Variable;
			MemberType = CppDeclaratorType.Variable;
			ForwardBaseType = CppDeclaratorType.None;
			BackwardBaseType = CppDeclaratorType.None;
			BackwardBaseTypeRange = SourceRange.Empty;
		}

		public Token ExplicitToken {
			get { return _ExplicitToken; }
			set { _ExplicitToken = value; }
		}
		public Token FriendToken {
			get { return _FriendToken; }
			set { _FriendToken = value; }
		}
		public Token InlineToken {
			get { return _InlineToken; }
			set { _InlineToken = value; }
		}
		public Token AbstractToken {
			get { return _AbstractToken; }
			set { _AbstractToken = value; }
		}
		/// <summary>
		/// Setting true clears IsFunctionPointer, while setting false leaves it unchanged. Both can
		/// be false, but through these setters they are never both true.
		/// </summary>
		public bool IsFunction {
			get { return _IsFunction; }
			set {
				_IsFunction = value;
				if(_IsFunction)
					_IsFunctionPointer = false;
			}
		}
		public bool IsFunctionPointer {
			get { return _IsFunctionPointer; }
			set {
				_IsFunctionPointer = value;
				if(_IsFunctionPointer)
					_IsFunction = false;
			}
		}
		/// <summary>
		/// This setter and those below it are set-once: while a token is stored, any later value,
		/// including null, is ignored, and only ResetPrefix clears the field. For example,
		/// StaticToken = a followed by StaticToken = b keeps a.
		/// </summary>
		public Token MutableToken {
			get { return _MutableToken; }
			set { if(_MutableToken == null) _MutableToken = value; }
		}
		public Token NewToken {
			get { return _NewToken; }
			set { if(_NewToken == null) _NewToken = value; }
		}
		public Token OverrideToken {
			get { return _OverrideToken; }
			set { if(_OverrideToken == null) _OverrideToken = value; }
		}
		public Token RegisterToken {
			get { return _RegisterToken; }
			set { if(_RegisterToken == null) _RegisterToken = value; }
		}
		public Token SealedToken {
			get { return _SealedToken; }
			set { if(_SealedToken == null) _SealedToken = value; }
		}
		public Token StaticToken {
			get { return _StaticToken; }
			set { if(_StaticToken == null) _StaticToken = value; }
		}
		public Token TypeDefToken {
			get { return _TypeDefToken; }
			set { if(_TypeDefToken == null) _TypeDefToken = value; }
		}
		public Token VirtualToken {
			get { return _VirtualToken; }
			set { if(_VirtualToken == null) _VirtualToken = value; }
		}
		public Token AutoToken {
			get { return _AutoToken; }
			set { if(_AutoToken == null) _AutoToken = value; }
		}

	}
}
