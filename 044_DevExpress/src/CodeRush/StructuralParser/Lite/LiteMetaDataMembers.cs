using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>An indexer read from metadata (a property with parameters, such as Item[int]).</summary>
	[Serializable]
	class LiteMetaDataIndexerPropertyElement : LiteMetaDataPropertyElement, IWithParametersModifier
	{
		LiteParameterElementCollection _ParameterList;

		public LiteMetaDataIndexerPropertyElement()
		{
		}
		public LiteMetaDataIndexerPropertyElement(string name, ITypeReferenceExpression type)
			: base(name, type)
		{
		}

		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if (_ParameterList != null)
				LiteModelUtils.VisitNodeList(_ParameterList, visitor);
		}
		IEnumerable<IElement> GetBaseAllChildren()
		{
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			foreach (IElement child in GetBaseAllChildren())
				yield return child;
			if (_ParameterList != null)
				foreach (IElement parameter in _ParameterList)
					yield return parameter;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteMetaDataIndexerPropertyElement indexer = source as LiteMetaDataIndexerPropertyElement;
			if (indexer == null || indexer._ParameterList == null)
				return;
			_ParameterList = indexer._ParameterList.DeepClone(options) as LiteParameterElementCollection;
			SetParent(_ParameterList);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (LiteElementHelper.Contains(_ParameterList, oldElement))
				LiteElementHelper.Replace(_ParameterList, oldElement, newElement);
			else
				base.ReplaceChild(oldElement, newElement);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteMetaDataIndexerPropertyElement result = new LiteMetaDataIndexerPropertyElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, _ParameterList);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			ReadElements(ref _ParameterList, reader);
		}
		void AddParameter(IParameterElement parameter)
		{
			LiteElement element = parameter as LiteElement;
			if (element == null)
				return;
			if (_ParameterList == null)
				_ParameterList = new LiteParameterElementCollection();
			LiteElementHelper.AddElement(this, _ParameterList, element);
		}

		public override bool IsIndexed { get { return true; } }
		public override IParameterElementCollection Parameters
		{
			get { return _ParameterList == null ? EmptyLiteElements.EmptyIParameterElementCollection : _ParameterList; }
			set
			{
				_ParameterList = null;
				LiteParameterElementCollection parameters = value as LiteParameterElementCollection;
				if (parameters != null)
					foreach (object parameter in parameters)
						AddParameter(parameter as IParameterElement);
			}
		}

		void IWithParametersModifier.AddParameter(IParameterElement parameter)
		{
			AddParameter(parameter);
		}
		void IWithParametersModifier.InsertParameter(int index, IParameterElement parameter)
		{
			LiteElement element = parameter as LiteElement;
			if (element == null)
				return;
			if (_ParameterList == null)
				_ParameterList = new LiteParameterElementCollection();
			LiteElementHelper.InsertElement(this, _ParameterList, index, element);
		}
		void IWithParametersModifier.RemoveParameter(IParameterElement parameter)
		{
			LiteElementHelper.RemoveElement(_ParameterList, parameter as LiteElement);
		}
	}

	/// <summary>A delegate type read from metadata: the return type and parameters of its Invoke method.</summary>
	[Serializable]
	class LiteMetaDataDelegateElement : LiteMetaDataTypeElement, IDelegateElement, IWithParametersModifier
	{
		ITypeReferenceExpression _Type;
		LiteParameterElementCollection _ParameterList;

		public LiteMetaDataDelegateElement()
		{
		}
		public LiteMetaDataDelegateElement(string name, ITypeReferenceExpression type)
			: base(name)
		{
			SetType(type);
		}

		void SetType(ITypeReferenceExpression type)
		{
			_Type = type;
			IElementModifier modifier = type as IElementModifier;
			if (modifier != null)
				modifier.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if (_Type != null)
				visitor.Visit(_Type);
			if (_ParameterList != null)
				LiteModelUtils.VisitNodeList(_ParameterList, visitor);
		}
		IEnumerable<IElement> GetBaseAllChildren()
		{
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			foreach (IElement child in GetBaseAllChildren())
				yield return child;
			if (_Type != null)
				yield return _Type;
			if (_ParameterList != null)
				foreach (IElement parameter in _ParameterList)
					yield return parameter;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteMetaDataDelegateElement @delegate = source as LiteMetaDataDelegateElement;
			if (@delegate == null)
				return;
			if (@delegate._Type != null)
				SetType(@delegate._Type.Clone(options) as ITypeReferenceExpression);
			if (@delegate._ParameterList != null)
			{
				_ParameterList = @delegate._ParameterList.DeepClone(options) as LiteParameterElementCollection;
				SetParent(_ParameterList);
			}
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement != null && oldElement == _Type)
				SetType(newElement as ITypeReferenceExpression);
			else if (LiteElementHelper.Contains(_ParameterList, oldElement))
				LiteElementHelper.Replace(_ParameterList, oldElement, newElement);
			else
				base.ReplaceChild(oldElement, newElement);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteMetaDataDelegateElement result = new LiteMetaDataDelegateElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>Order: type data, return type, parameters.</summary>
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteMetaDataElement.Write(writer, _Type as LiteMetaDataElement);
			LiteElement.Write(writer, _ParameterList);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SetType(LiteMetaDataElement.Read(reader) as ITypeReferenceExpression);
			ReadElements(ref _ParameterList, reader);
		}
		public void AddParameter(IParameterElement parameter)
		{
			LiteElement element = parameter as LiteElement;
			if (element == null)
				return;
			if (_ParameterList == null)
				_ParameterList = new LiteParameterElementCollection();
			LiteElementHelper.AddElement(this, _ParameterList, element);
		}

		public ITypeReferenceExpression Type { get { return _Type; } }
		/// <summary>The methods the metadata gives the delegate (Invoke, BeginInvoke, EndInvoke), read from its members.</summary>
		public IElementCollection DelegateMethods
		{
			get
			{
				IElementCollection result = new IElementCollection();
				foreach (IMemberElement member in Members)
					if (member is IMethodElement && !((IMethodElement)member).IsConstructor)
						result.Add(member);
				return result;
			}
		}
		public IParameterElementCollection Parameters
		{
			get { return _ParameterList == null ? EmptyLiteElements.EmptyIParameterElementCollection : _ParameterList; }
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Delegate; } }
		public override int ImageIndex { get { return 13; } }

		void IWithParametersModifier.InsertParameter(int index, IParameterElement parameter)
		{
			LiteElement element = parameter as LiteElement;
			if (element == null)
				return;
			if (_ParameterList == null)
				_ParameterList = new LiteParameterElementCollection();
			LiteElementHelper.InsertElement(this, _ParameterList, index, element);
		}
		void IWithParametersModifier.RemoveParameter(IParameterElement parameter)
		{
			LiteElementHelper.RemoveElement(_ParameterList, parameter as LiteElement);
		}
	}

	/// <summary>A generic type reference qualified by its declaring type or namespace (System.Collections.Generic.List&lt;int&gt;).</summary>
	[Serializable]
	class LiteMetaDataQualifiedGenericTypeReferenceExpression : LiteMetaDataQualifiedTypeReferenceExpression
	{
		LiteTypeReferenceExpressionCollection _TypeArgumentsList;

		public LiteMetaDataQualifiedGenericTypeReferenceExpression()
		{
		}
		public LiteMetaDataQualifiedGenericTypeReferenceExpression(string name, LiteMetaDataTypeReferenceExpression source)
			: base(name, source)
		{
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteMetaDataQualifiedGenericTypeReferenceExpression generic = source as LiteMetaDataQualifiedGenericTypeReferenceExpression;
			if (generic == null || generic._TypeArgumentsList == null)
				return;
			foreach (object argument in generic._TypeArgumentsList)
			{
				IElement element = argument as IElement;
				if (element != null)
					AddTypeArgument(element.Clone(options) as ITypeReferenceExpression);
			}
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (LiteElementHelper.Contains(_TypeArgumentsList, oldElement))
				LiteElementHelper.Replace(_TypeArgumentsList, oldElement, newElement);
			else
				base.ReplaceChild(oldElement, newElement);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteMetaDataQualifiedGenericTypeReferenceExpression result = new LiteMetaDataQualifiedGenericTypeReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>Order: qualified reference data, type arguments.</summary>
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, _TypeArgumentsList);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			ReadElements(ref _TypeArgumentsList, reader);
		}
		public override void AddTypeArgument(ITypeReferenceExpression argument)
		{
			LiteElement element = argument as LiteElement;
			if (element == null)
				return;
			if (_TypeArgumentsList == null)
				_TypeArgumentsList = new LiteTypeReferenceExpressionCollection();
			LiteElementHelper.AddElement(this, _TypeArgumentsList, element);
		}

		public override ITypeReferenceExpressionCollection TypeArguments
		{
			get { return _TypeArgumentsList == null ? EmptyLiteElements.EmptyITypeReferenceExpressionCollection : _TypeArgumentsList; }
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.QualifiedTypeReference; } }
	}
}
