using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Base of the lite methods (procedure, function, constructor, destructor, finalizer, type
	/// initializer, accessors): parameters, type parameters, handles clauses and the method flags.
	/// The subclasses add the return type and tell the method kind.
	/// </summary>
	[Serializable]
	abstract class LiteMethodElement : LiteMemberElement, IMethodElement, IMethodElementModifier
	{
		LiteParameterElementCollection _ParameterList;
		LiteTypeParameterCollection _TypeParameterList;
		LiteExpressionCollection _HandlesList;
		LiteElement _ImplicitVariable;
		bool _IsAsynchronous;
		bool _IsMemberFunctionConst;
		bool _IsClassOperator;
		bool _IsImplicitCast;
		bool _IsExplicitCast;
		string _Lib;
		string _Alias;

		protected LiteMethodElement()
		{
		}
		protected LiteMethodElement(string name)
			: base(name)
		{
		}

		LiteParameterElementCollection ParameterList
		{
			get
			{
				if (_ParameterList == null)
					_ParameterList = new LiteParameterElementCollection();
				return _ParameterList;
			}
		}
		LiteTypeParameterCollection TypeParameterList
		{
			get
			{
				if (_TypeParameterList == null)
					_TypeParameterList = new LiteTypeParameterCollection();
				return _TypeParameterList;
			}
		}
		LiteExpressionCollection HandlesList
		{
			get
			{
				if (_HandlesList == null)
					_HandlesList = new LiteExpressionCollection();
				return _HandlesList;
			}
		}

		#region LiteElement overrides
		protected override IEnumerable<IElement> GetDescendantChildrenOverride()
		{
			if (_TypeParameterList != null)
				foreach (IElement parameter in _TypeParameterList)
					yield return parameter;
			if (_ParameterList != null)
				foreach (IElement parameter in _ParameterList)
					yield return parameter;
			if (_HandlesList != null)
				foreach (IElement handles in _HandlesList)
					yield return handles;
		}
		protected override void Accept(IElementVisitor visitor)
		{
			if (_TypeParameterList != null)
				LiteModelUtils.VisitNodeList(_TypeParameterList, visitor);
			if (_ParameterList != null)
				LiteModelUtils.VisitNodeList(_ParameterList, visitor);
			if (_HandlesList != null)
				LiteModelUtils.VisitNodeList(_HandlesList, visitor);
			base.Accept(visitor);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteMethodElement method = source as LiteMethodElement;
			if (method == null)
				return;
			if (method._ParameterList != null)
			{
				_ParameterList = method._ParameterList.DeepClone(options) as LiteParameterElementCollection;
				SetParent(_ParameterList);
			}
			if (method._TypeParameterList != null)
			{
				_TypeParameterList = method._TypeParameterList.DeepClone(options) as LiteTypeParameterCollection;
				SetParent(_TypeParameterList);
			}
			if (method._HandlesList != null)
			{
				_HandlesList = method._HandlesList.DeepClone(options) as LiteExpressionCollection;
				SetParent(_HandlesList);
			}
			if (method._ImplicitVariable != null)
				SetImplicitVariable(method._ImplicitVariable.Clone(options));
			_IsAsynchronous = method._IsAsynchronous;
			_IsMemberFunctionConst = method._IsMemberFunctionConst;
			_IsClassOperator = method._IsClassOperator;
			_IsImplicitCast = method._IsImplicitCast;
			_IsExplicitCast = method._IsExplicitCast;
			_Lib = method._Lib;
			_Alias = method._Alias;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (LiteElementHelper.Contains(_ParameterList, oldElement))
				LiteElementHelper.Replace(_ParameterList, oldElement, newElement);
			else if (LiteElementHelper.Contains(_TypeParameterList, oldElement))
				LiteElementHelper.Replace(_TypeParameterList, oldElement, newElement);
			else if (LiteElementHelper.Contains(_HandlesList, oldElement))
				LiteElementHelper.Replace(_HandlesList, oldElement, newElement);
			else
				base.ReplaceChild(oldElement, newElement);
		}
		/// <summary>Order: member data, parameters, type parameters, handles, implicit variable, flags, lib, alias.</summary>
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, _ParameterList);
			LiteElement.Write(writer, _TypeParameterList);
			LiteElement.Write(writer, _HandlesList);
			LiteElement.Write(writer, _ImplicitVariable);
			writer.Write(_IsAsynchronous);
			writer.Write(_IsMemberFunctionConst);
			writer.Write(_IsClassOperator);
			writer.Write(_IsImplicitCast);
			writer.Write(_IsExplicitCast);
			writer.Write(_Lib ?? string.Empty);
			writer.Write(_Alias ?? string.Empty);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SourceFile file = FirstFile as SourceFile;
			ReadElements(ref _ParameterList, reader, file);
			ReadElements(ref _TypeParameterList, reader, file);
			ReadElements(ref _HandlesList, reader, file);
			SetImplicitVariable(LiteElement.Read(reader, file));
			_IsAsynchronous = reader.ReadBoolean();
			_IsMemberFunctionConst = reader.ReadBoolean();
			_IsClassOperator = reader.ReadBoolean();
			_IsImplicitCast = reader.ReadBoolean();
			_IsExplicitCast = reader.ReadBoolean();
			_Lib = reader.ReadString();
			_Alias = reader.ReadString();
		}
		#endregion

		#region Building
		void SetImplicitVariable(LiteElement variable)
		{
			_ImplicitVariable = variable;
			if (_ImplicitVariable != null)
				_ImplicitVariable.SetParent(this);
		}
		public void AddParameter(LiteParameterElement parameter)
		{
			if (parameter == null)
				return;
			LiteElementHelper.AddElement(this, ParameterList, parameter);
		}
		public void AddParameters(LiteParameterElementCollection parameters)
		{
			if (parameters == null)
				return;
			LiteElementHelper.AddElements(this, ParameterList, parameters);
		}
		/// <summary>Replaces the parameters; null leaves the method without any.</summary>
		public void SetParameters(LiteParameterElementCollection parameters)
		{
			ParameterList.Clear();
			AddParameters(parameters);
		}
		public void RemoveParameter(LiteParameterElement parameter)
		{
			LiteElementHelper.RemoveElement(_ParameterList, parameter);
		}
		public void AddTypeParameter(LiteTypeParameterElement parameter)
		{
			if (parameter == null)
				return;
			LiteElementHelper.AddElement(this, TypeParameterList, parameter);
		}
		public void AddHandlesExpression(LiteExpression expression)
		{
			if (expression == null)
				return;
			LiteElementHelper.AddElement(this, HandlesList, expression);
		}
		#endregion

		#region IMethodElement
		public virtual MethodTypeEnum MethodType { get { return MethodTypeEnum.Void; } }
		public virtual bool IsConstructor { get { return false; } }
		public virtual bool IsDestructor { get { return false; } }
		public virtual bool IsTypeInitializer { get { return false; } }
		public virtual ITypeReferenceExpression Type { get { return null; } }
		/// <summary>A static method whose first parameter is marked this.</summary>
		public bool IsExtensionMethod()
		{
			return IsStatic && _ParameterList != null && _ParameterList.Count > 0 && _ParameterList[0] is LiteExtensionMethodParam;
		}
		public bool IsExtensionMethod(ISourceTreeResolver resolver)
		{
			return IsExtensionMethod();
		}
		public IParameterElementCollection Parameters
		{
			get { return _ParameterList == null ? EmptyLiteElements.EmptyIParameterElementCollection : _ParameterList; }
		}
		public IExpressionCollection HandlesExpressions
		{
			get { return _HandlesList == null ? EmptyLiteElements.EmptyIExpressionCollection : _HandlesList; }
		}
		public IExpressionCollection ImplementsExpressions { get { return Implements; } }
		public bool IsInitializeComponent()
		{
			return IsInitializeComponent(this);
		}
		/// <summary>True for the InitializeComponent method a designer writes: no parameters, returns nothing.</summary>
		internal static bool IsInitializeComponent(IMethodElement method)
		{
			return method.Name == "InitializeComponent" && method.Parameters.Count == 0 && !method.IsConstructor
				&& (method.Type == null || ElementFilters.IsVoidTypeRef(method.Type));
		}
		public ITypeParameterCollection TypeParameters
		{
			get
			{
				if (_TypeParameterList == null)
					return new LiteTypeParameterCollection();
				return _TypeParameterList;
			}
		}
		public bool IsGeneric { get { return _TypeParameterList != null && _TypeParameterList.Count > 0; } }
		public virtual IGenericElement GenericTemplate { get { return null; } }
		public virtual bool IsActivatedGeneric { get { return false; } }
		public bool HasImplicitVariable { get { return _ImplicitVariable != null; } }
		/// <summary>The variable a Visual Basic function assigns its result to, or null.</summary>
		public IBaseVariable ImplicitVariable
		{
			get { return _ImplicitVariable as IBaseVariable; }
			set { SetImplicitVariable(value as LiteElement); }
		}
		public bool IsAsynchronous
		{
			get { return _IsAsynchronous; }
			set { _IsAsynchronous = value; }
		}
		public bool IsMemberFunctionConst
		{
			get { return _IsMemberFunctionConst; }
			set { _IsMemberFunctionConst = value; }
		}
		public bool IsWebMethod
		{
			get { return SourceModelUtils.IsWebMethod(this); }
		}
		public bool IsClassOperator
		{
			get { return _IsClassOperator; }
			set { _IsClassOperator = value; }
		}
		public bool IsImplicitCast
		{
			get { return _IsImplicitCast; }
			set { _IsImplicitCast = value; }
		}
		public bool IsExplicitCast
		{
			get { return _IsExplicitCast; }
			set { _IsExplicitCast = value; }
		}
		/// <summary>The library of a Declare statement, or empty.</summary>
		public string Lib
		{
			get { return _Lib; }
			set { _Lib = value; }
		}
		/// <summary>The entry point alias of a Declare statement, or empty.</summary>
		public string Alias
		{
			get { return _Alias; }
			set { _Alias = value; }
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Method; } }
		public override int ImageIndex { get { return 29; } }
		#endregion

		#region IMethodElementModifier
		void IMethodElementModifier.SetIsClassOperator(bool isClassOperator)
		{
			IsClassOperator = isClassOperator;
		}
		void IMethodElementModifier.SetIsImplicitCast(bool isImplicitCast)
		{
			IsImplicitCast = isImplicitCast;
		}
		void IMethodElementModifier.SetIsExplicitCast(bool isExplicitCast)
		{
			IsExplicitCast = isExplicitCast;
		}
		void IGenericElementModifier.AddTypeParameter(ITypeParameter typeParameter)
		{
			AddTypeParameter(typeParameter as LiteTypeParameterElement);
		}
		void IWithParametersModifier.AddParameter(IParameterElement parameter)
		{
			AddParameter(parameter as LiteParameterElement);
		}
		void IWithParametersModifier.InsertParameter(int index, IParameterElement parameter)
		{
			LiteParameterElement liteParameter = parameter as LiteParameterElement;
			if (liteParameter != null)
				LiteElementHelper.InsertElement(this, ParameterList, index, liteParameter);
		}
		void IWithParametersModifier.RemoveParameter(IParameterElement parameter)
		{
			RemoveParameter(parameter as LiteParameterElement);
		}
		#endregion
	}
}
