using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A method, constructor, destructor or operator. Its parameters are detail nodes (Param), its
	/// body's statements are its nodes.
	/// </summary>
	[Serializable]
	public partial class Method : MemberWithParameters, IMethodElement, IMethodElementModifier
	{
		MethodTypeEnum _MethodType;
		bool _IsClassOperator;
		bool _IsAsynchronous;
		bool _IsImplicitCast;
		bool _IsExplicitCast;
		bool _IsMemberFunctionConst;
		string _Lib;
		string _Alias;
		ConstructorInitializer _Initializer;
		OperatorType _OverloadsOperator;
		CallingConventionSpecifier _CallingConvention;

		/// <summary>The C++ calling convention or function specifier written on the method (__stdcall), None for none.</summary>
		public CallingConventionSpecifier CallingConvention { get { return _CallingConvention; } set { _CallingConvention = value; } }
		/// <summary>Whether a C++ constructor's initializer list (: a(1), b(2)) stands first among its nodes.</summary>
		public bool HasInitializer { get { return NodeCount > 0 && Nodes[0] is ConstructorInitializer; } }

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
		public bool IsDestructor
		{
			get { return _MethodType == MethodTypeEnum.Destructor || _MethodType == MethodTypeEnum.Finalizer; }
			set { _MethodType = value ? MethodTypeEnum.Destructor : MethodTypeEnum.Void; }
		}
		/// <summary>A C++/CLI finalizer (!Name()).</summary>
		public bool IsFinalizer
		{
			get { return _MethodType == MethodTypeEnum.Finalizer; }
			set { _MethodType = value ? MethodTypeEnum.Finalizer : MethodTypeEnum.Void; }
		}
		/// <summary>C++: the body is a function try block (void f() try { } catch (...) { }).</summary>
		public bool MethodHasTryBlock { get; set; }
		public bool IsClassOperator { get { return _IsClassOperator; } set { _IsClassOperator = value; } }
		public bool IsAsynchronous { get { return _IsAsynchronous; } set { _IsAsynchronous = value; } }
		/// <summary>The operator an operator method overloads (operator ==: ValueEquality).</summary>
		public OperatorType OverloadsOperator { get { return _OverloadsOperator; } set { _OverloadsOperator = value; } }
		public bool IsImplicitCast { get { return _IsImplicitCast; } set { _IsImplicitCast = value; } }
		public bool IsExplicitCast { get { return _IsExplicitCast; } set { _IsExplicitCast = value; } }
		/// <summary>True for a C++ member function declared const (int Get() const).</summary>
		public bool IsMemberFunctionConst { get { return _IsMemberFunctionConst; } set { _IsMemberFunctionConst = value; } }
		public bool IsWebMethod { get { return SourceModelUtils.IsWebMethod(this); } }
		/// <summary>The library of a Visual Basic Declare statement (Lib "user32"), or null.</summary>
		public string Lib { get { return _Lib; } set { _Lib = value; } }
		/// <summary>The entry point's name in that library (Alias "MessageBoxA"), or null.</summary>
		public string Alias { get { return _Alias; } set { _Alias = value; } }
		/// <summary>True for the InitializeComponent method a designer writes: no parameters, returns nothing.</summary>
		public bool IsInitializeComponent()
		{
			return Name == "InitializeComponent" && ParameterCount == 0 && IsVoidType(MemberType);
		}
		/// <summary>A method has a body unless it is set otherwise (abstract, extern, interface members, partial declarations).</summary>
		protected override bool HasDelimitedBlockByDefault { get { return true; } }
		/// <summary>
		/// The method's declaration without a body (its name, kind, visibility, type, type
		/// parameters and parameters, copied), as an interface or a header declares it.
		/// </summary>
		public MethodPrototype CreateMethodPrototype()
		{
			MethodPrototype result = new MethodPrototype();
			result.Name = Name;
			result.MethodType = MethodType;
			result.Visibility = Visibility;
			result.IsStatic = IsStatic;
			if (MemberTypeReference != null)
				result.MemberTypeReference = MemberTypeReference.Clone() as TypeReferenceExpression;
			if (GenericModifier != null)
				result.SetGenericModifier(GenericModifier.Clone() as GenericModifier);
			foreach (Param parameter in Parameters)
				result.AddParameter(parameter.Clone() as Param);
			return result;
		}
		/// <summary>True when the first parameter is the extension's this parameter.</summary>
		public bool IsExtensionMethod()
		{
			for (int i = 0; i < DetailNodeCount; i++)
				if (DetailNodes[i] is Param)
					return DetailNodes[i] is ExtensionMethodParam;
			return false;
		}
		#endregion

		/// <summary>A constructor's call of another constructor (: base(...), : this(...)); a detail node, or null.</summary>
		public ConstructorInitializer Initializer
		{
			get { return _Initializer; }
			set
			{
				if (_Initializer != null)
					RemoveDetailNode(_Initializer);
				_Initializer = value;
				if (value != null)
					AddDetailNode(value);
			}
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			Method method = source as Method;
			if (method != null)
				_Initializer = GetClonedReference(method, method._Initializer);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			if (oldElement == _Initializer)
				_Initializer = newElement as ConstructorInitializer;
		}

		protected internal override bool HasSameDataAs(LanguageElement other)
		{
			Method method = (Method)other;
			return base.HasSameDataAs(other) && _MethodType == method._MethodType && _IsClassOperator == method._IsClassOperator
				&& _IsAsynchronous == method._IsAsynchronous && _IsImplicitCast == method._IsImplicitCast && _IsExplicitCast == method._IsExplicitCast
				&& _IsMemberFunctionConst == method._IsMemberFunctionConst && _Lib == method._Lib && _Alias == method._Alias
				&& _OverloadsOperator == method._OverloadsOperator;
		}

		#region IMethodElement
		bool IMethodElement.IsExtensionMethod(ISourceTreeResolver resolver) { return IsExtensionMethod(); }
		ITypeReferenceExpression IHasType.Type { get { return MemberTypeReference; } }
		ITypeParameterCollection IGenericElement.TypeParameters { get { return TypeParameters; } }
		IGenericElement IGenericElement.GenericTemplate { get { return null; } }
		bool IGenericElement.IsActivatedGeneric { get { return false; } }
		IExpressionCollection IMethodElement.HandlesExpressions { get { return HandlesExpressions; } }
		IExpressionCollection IMethodElement.ImplementsExpressions { get { return ImplementsExpressions; } }
		IBaseVariable IMethodElement.ImplicitVariable { get { return ImplicitVariable; } }
		#endregion

		#region IMethodElementModifier (the metadata converter fills a decompiled method through it)
		void IMemberElementModifier.SetIsAbstract(bool isAbstract) { IsAbstract = isAbstract; }
		void IMemberElementModifier.SetIsSealed(bool isSealed) { IsSealed = isSealed; }
		void IMemberElementModifier.SetIsStatic(bool isStatic) { IsStatic = isStatic; }
		void IMemberElementModifier.SetIsExtern(bool isExtern) { IsExtern = isExtern; }
		void IMemberElementModifier.SetIsOverride(bool isOverride) { IsOverride = isOverride; }
		void IMemberElementModifier.SetIsReadOnly(bool isReadOnly) { IsReadOnly = isReadOnly; }
		void IMemberElementModifier.SetIsVirtual(bool isVirtual) { IsVirtual = isVirtual; }
		void IMemberElementModifier.SetVisibility(MemberVisibility visibility) { SetVisibility(visibility); }
		void IHasAttributesModifier.AddAttribute(IAttributeElement attribute)
		{
			AttributeSection section = new AttributeSection();
			section.AddAttribute(attribute as Attribute);
			AddAttributeSection(section);
		}
		void IHasAttributesModifier.RemoveAttribute(IAttributeElement attribute) { RemoveDetailNode(attribute.Parent as LanguageElement); }
		void IGenericElementModifier.AddTypeParameter(ITypeParameter typeParameter) { AddTypeParameter(typeParameter as TypeParameter); }
		void IWithParametersModifier.AddParameter(IParameterElement parameter) { AddParameter(parameter as Param); }
		void IWithParametersModifier.InsertParameter(int index, IParameterElement parameter) { InsertParameter(index, parameter as Param); }
		void IWithParametersModifier.RemoveParameter(IParameterElement parameter) { RemoveParameter(parameter as Param); }
		void IMethodElementModifier.SetIsClassOperator(bool isClassOperator) { IsClassOperator = isClassOperator; }
		void IMethodElementModifier.SetIsImplicitCast(bool isImplicitCast) { IsImplicitCast = isImplicitCast; }
		void IMethodElementModifier.SetIsExplicitCast(bool isExplicitCast) { IsExplicitCast = isExplicitCast; }
		#endregion
	}

	/// <summary>The C++ member initializer list of a constructor (: a(1), b(2)): each ConstructorInitializer is a detail node.</summary>
	[Serializable]
	public class ComplexConstructorInitializer : ConstructorInitializer
	{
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
