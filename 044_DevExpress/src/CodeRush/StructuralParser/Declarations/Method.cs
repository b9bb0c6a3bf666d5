using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A method, constructor, destructor or operator. Its parameters are detail nodes (Param), its
	/// body's statements are its nodes.
	/// </summary>
	[Serializable]
	public class Method : MemberWithParameters, IMethodElement
	{
		MethodTypeEnum _MethodType;
		bool _IsClassOperator;
		bool _IsAsynchronous;

		public Method()
		{
		}
		public Method(string name)
			: base(name)
		{
		}
		/// <summary>A method returning <paramref name="type"/>: a function, or a void method when the type is empty or void.</summary>
		public Method(string type, string name)
			: base(type, name)
		{
			_MethodType = IsVoidType(type) ? MethodTypeEnum.Void : MethodTypeEnum.Function;
		}

		static bool IsVoidType(string type)
		{
			return string.IsNullOrEmpty(type) || type == "void" || type == "System.Void" || type == "Void";
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Method; } }

		#region Kind
		public MethodTypeEnum MethodType { get { return _MethodType; } set { _MethodType = value; } }
		public bool IsConstructor
		{
			get { return _MethodType == MethodTypeEnum.Constructor; }
			set { _MethodType = value ? MethodTypeEnum.Constructor : MethodTypeEnum.Void; }
		}
		public bool IsDestructor { get { return _MethodType == MethodTypeEnum.Destructor || _MethodType == MethodTypeEnum.Finalizer; } }
		public bool IsClassOperator { get { return _IsClassOperator; } set { _IsClassOperator = value; } }
		public bool IsAsynchronous { get { return _IsAsynchronous; } set { _IsAsynchronous = value; } }
		/// <summary>A method has a body unless it is set otherwise (abstract, extern, interface members, partial declarations).</summary>
		protected override bool HasDelimitedBlockByDefault { get { return true; } }
		/// <summary>True when the first parameter is the extension's this parameter.</summary>
		public bool IsExtensionMethod
		{
			get
			{
				for (int i = 0; i < DetailNodeCount; i++)
					if (DetailNodes[i] is Param)
						return DetailNodes[i] is ExtensionMethodParam;
				return false;
			}
		}
		#endregion

		protected internal override bool HasSameDataAs(LanguageElement other)
		{
			Method method = (Method)other;
			return base.HasSameDataAs(other) && _MethodType == method._MethodType && _IsClassOperator == method._IsClassOperator
				&& _IsAsynchronous == method._IsAsynchronous;
		}

		#region IMethodElement
		bool IMethodElement.IsExtensionMethod() { return IsExtensionMethod; }
		bool IMethodElement.IsExtensionMethod(ISourceTreeResolver resolver) { return IsExtensionMethod; }
		ITypeReferenceExpression IHasType.Type { get { return MemberTypeReference; } }
		ITypeParameterCollection IGenericElement.TypeParameters { get { return TypeParameters; } }
		IGenericElement IGenericElement.GenericTemplate { get { return null; } }
		bool IGenericElement.IsActivatedGeneric { get { return false; } }
		#endregion
	}

	/// <summary>A method declared inside another member's body; its body's statements are its nodes.</summary>
	[Serializable]
	public class NestedMethod : Method
	{
		public NestedMethod()
		{
		}
		public NestedMethod(string name)
			: base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.NestedMethod; } }
	}
}
