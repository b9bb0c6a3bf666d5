using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>An indexed property (this[int i] / Default Property Item(i)): a property with parameters.</summary>
	[Serializable]
	class LiteIndexerPropertyElement : LitePropertyElement, IWithParametersModifier
	{
		LiteParameterElementCollection _ParameterList;

		public LiteIndexerPropertyElement()
		{
		}
		public LiteIndexerPropertyElement(string name, LiteTypeReferenceExpression type)
			: base(name, type)
		{
		}

		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if (_ParameterList != null)
				LiteModelUtils.VisitNodeList(_ParameterList, visitor);
		}
		protected override IEnumerable<IElement> GetDescendantChildrenOverride()
		{
			if (_ParameterList != null)
				foreach (IElement parameter in _ParameterList)
					yield return parameter;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteIndexerPropertyElement indexer = source as LiteIndexerPropertyElement;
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
			LiteIndexerPropertyElement result = new LiteIndexerPropertyElement();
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
			ReadElements(ref _ParameterList, reader, FirstFile as SourceFile);
		}
		public void AddParameters(LiteParameterElementCollection parameters)
		{
			if (parameters == null)
				return;
			if (_ParameterList == null)
				_ParameterList = new LiteParameterElementCollection();
			LiteElementHelper.AddElements(this, _ParameterList, parameters);
		}

		public override bool IsIndexed { get { return true; } }
		/// <summary>The index parameters; setting replaces them (a value that is no lite parameter list clears them).</summary>
		public override IParameterElementCollection Parameters
		{
			get { return _ParameterList == null ? EmptyLiteElements.EmptyIParameterElementCollection : _ParameterList; }
			set
			{
				_ParameterList = null;
				AddParameters(value as LiteParameterElementCollection);
			}
		}

		void IWithParametersModifier.AddParameter(IParameterElement parameter)
		{
			LiteElement element = parameter as LiteElement;
			if (element == null)
				return;
			if (_ParameterList == null)
				_ParameterList = new LiteParameterElementCollection();
			LiteElementHelper.AddElement(this, _ParameterList, element);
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

	/// <summary>
	/// An event: its handler type, its parameters (Visual Basic events declare them), the add,
	/// remove and raise accessors, an initializer, and the implicit delegate type and backing
	/// field a Visual Basic event declares.
	/// </summary>
	[Serializable]
	class LiteEventElement : LiteMemberElement, IEventElement, IEventElementModifier, IWithParametersModifier
	{
		LiteTypeReferenceExpression _Type;
		LiteParameterElementCollection _ParameterList;
		LiteMethodElement _AddMethod;
		LiteMethodElement _RemoveMethod;
		LiteMethodElement _RaiseMethod;
		LiteExpression _Initializer;
		IElementCollection _ImplicitElements;

		public LiteEventElement()
		{
		}
		public LiteEventElement(string name, LiteTypeReferenceExpression type)
			: base(name)
		{
			SetPart(ref _Type, type);
		}

		void SetPart<T>(ref T field, T value) where T : LiteElement
		{
			field = value;
			if (field != null)
				field.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			foreach (IElement part in OwnParts())
				visitor.Visit(part);
		}
		/// <summary>Type, parameters, accessors, initializer and implicit elements, in that order.</summary>
		IEnumerable<IElement> OwnParts()
		{
			if (_Type != null)
				yield return _Type;
			if (_ParameterList != null)
				foreach (IElement parameter in _ParameterList)
					yield return parameter;
			if (_AddMethod != null)
				yield return _AddMethod;
			if (_RemoveMethod != null)
				yield return _RemoveMethod;
			if (_RaiseMethod != null)
				yield return _RaiseMethod;
			if (_Initializer != null)
				yield return _Initializer;
			if (_ImplicitElements != null)
				foreach (IElement element in _ImplicitElements)
					yield return element;
		}
		protected override IEnumerable<IElement> GetDescendantChildrenOverride()
		{
			return OwnParts();
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteEventElement @event = source as LiteEventElement;
			if (@event == null)
				return;
			if (@event._Type != null)
				SetPart(ref _Type, @event._Type.Clone(options) as LiteTypeReferenceExpression);
			if (@event._ParameterList != null)
			{
				_ParameterList = @event._ParameterList.DeepClone(options) as LiteParameterElementCollection;
				SetParent(_ParameterList);
			}
			if (@event._AddMethod != null)
				SetPart(ref _AddMethod, @event._AddMethod.Clone(options) as LiteMethodElement);
			if (@event._RemoveMethod != null)
				SetPart(ref _RemoveMethod, @event._RemoveMethod.Clone(options) as LiteMethodElement);
			if (@event._RaiseMethod != null)
				SetPart(ref _RaiseMethod, @event._RaiseMethod.Clone(options) as LiteMethodElement);
			if (@event._Initializer != null)
				SetPart(ref _Initializer, @event._Initializer.Clone(options) as LiteExpression);
			if (@event._ImplicitElements != null)
			{
				_ImplicitElements = @event._ImplicitElements.DeepClone(options);
				SetParent(_ImplicitElements);
			}
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement == null)
				return;
			if (oldElement == _Type)
				SetPart(ref _Type, newElement as LiteTypeReferenceExpression);
			else if (oldElement == _AddMethod)
				SetPart(ref _AddMethod, newElement as LiteMethodElement);
			else if (oldElement == _RemoveMethod)
				SetPart(ref _RemoveMethod, newElement as LiteMethodElement);
			else if (oldElement == _RaiseMethod)
				SetPart(ref _RaiseMethod, newElement as LiteMethodElement);
			else if (oldElement == _Initializer)
				SetPart(ref _Initializer, newElement as LiteExpression);
			else if (LiteElementHelper.Contains(_ParameterList, oldElement))
				LiteElementHelper.Replace(_ParameterList, oldElement, newElement);
			else if (LiteElementHelper.Contains(_ImplicitElements, oldElement))
				LiteElementHelper.Replace(_ImplicitElements, oldElement, newElement);
			else
				base.ReplaceChild(oldElement, newElement);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteEventElement result = new LiteEventElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>Order: member data, type, parameters, add, remove, raise, initializer, implicit elements.</summary>
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, _Type);
			LiteElement.Write(writer, _ParameterList);
			LiteElement.Write(writer, _AddMethod);
			LiteElement.Write(writer, _RemoveMethod);
			LiteElement.Write(writer, _RaiseMethod);
			LiteElement.Write(writer, _Initializer);
			LiteElement.Write(writer, _ImplicitElements);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SourceFile file = FirstFile as SourceFile;
			SetPart(ref _Type, LiteElement.Read(reader, file) as LiteTypeReferenceExpression);
			ReadElements(ref _ParameterList, reader, file);
			SetPart(ref _AddMethod, LiteElement.Read(reader, file) as LiteMethodElement);
			SetPart(ref _RemoveMethod, LiteElement.Read(reader, file) as LiteMethodElement);
			SetPart(ref _RaiseMethod, LiteElement.Read(reader, file) as LiteMethodElement);
			SetPart(ref _Initializer, LiteElement.Read(reader, file) as LiteExpression);
			ReadElements(ref _ImplicitElements, reader, file);
		}
		/// <summary>Replaces the parameters; null leaves the event without any.</summary>
		public void SetParameters(LiteParameterElementCollection parameters)
		{
			_ParameterList = null;
			if (parameters == null)
				return;
			_ParameterList = new LiteParameterElementCollection();
			LiteElementHelper.AddElements(this, _ParameterList, parameters);
		}
		/// <summary>Adds an element the event declares implicitly (its delegate type, its backing field).</summary>
		public void AddImplicitElement(IElement element)
		{
			LiteElement liteElement = element as LiteElement;
			if (liteElement == null)
				return;
			if (_ImplicitElements == null)
				_ImplicitElements = new IElementCollection();
			LiteElementHelper.AddElement(this, _ImplicitElements, liteElement);
		}

		public ITypeReferenceExpression Type { get { return _Type; } }
		public IParameterElementCollection Parameters
		{
			get { return _ParameterList == null ? EmptyLiteElements.EmptyIParameterElementCollection : _ParameterList; }
		}
		public IMethodElement AddMethod
		{
			get { return _AddMethod; }
			set { SetPart(ref _AddMethod, value as LiteMethodElement); }
		}
		public IMethodElement RemoveMethod
		{
			get { return _RemoveMethod; }
			set { SetPart(ref _RemoveMethod, value as LiteMethodElement); }
		}
		public IMethodElement RaiseMethod
		{
			get { return _RaiseMethod; }
			set { SetPart(ref _RaiseMethod, value as LiteMethodElement); }
		}
		public IExpression Initializer
		{
			get { return _Initializer; }
			set { SetPart(ref _Initializer, value as LiteExpression); }
		}
		public IElementCollection ImplicitElements
		{
			get { return _ImplicitElements == null ? EmptyLiteElements.EmptyIElementCollection : _ImplicitElements; }
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Event; } }
		public override int ImageIndex { get { return 17; } }

		void IEventElementModifier.SetAddMethod(IMethodElement method)
		{
			AddMethod = method;
		}
		void IEventElementModifier.SetRemoveMethod(IMethodElement method)
		{
			RemoveMethod = method;
		}
		void IWithParametersModifier.AddParameter(IParameterElement parameter)
		{
			LiteElement element = parameter as LiteElement;
			if (element == null)
				return;
			if (_ParameterList == null)
				_ParameterList = new LiteParameterElementCollection();
			LiteElementHelper.AddElement(this, _ParameterList, element);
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

	/// <summary>
	/// A delegate type: a type with a return type and parameters, and the Invoke (BeginInvoke,
	/// EndInvoke) methods it declares.
	/// </summary>
	[Serializable]
	class LiteDelegateElement : LiteTypeElement, IDelegateElement, IWithParametersModifier
	{
		LiteTypeReferenceExpression _Type;
		LiteParameterElementCollection _ParameterList;
		IElementCollection _DelegateMethods;

		public LiteDelegateElement()
		{
		}
		public LiteDelegateElement(string name, LiteTypeReferenceExpression type)
			: base(name)
		{
			SetType(type);
		}

		void SetType(LiteTypeReferenceExpression type)
		{
			_Type = type;
			if (_Type != null)
				_Type.SetParent(this);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if (_Type != null)
				visitor.Visit(_Type);
			if (_ParameterList != null)
				LiteModelUtils.VisitNodeList(_ParameterList, visitor);
			if (_DelegateMethods != null)
				LiteModelUtils.VisitNodeList(_DelegateMethods, visitor);
		}
		protected override IEnumerable<IElement> GetDescendantChildrenOverride()
		{
			if (_Type != null)
				yield return _Type;
			if (_ParameterList != null)
				foreach (IElement parameter in _ParameterList)
					yield return parameter;
			if (_DelegateMethods != null)
				foreach (IElement method in _DelegateMethods)
					yield return method;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LiteDelegateElement @delegate = source as LiteDelegateElement;
			if (@delegate == null)
				return;
			if (@delegate._Type != null)
				SetType(@delegate._Type.Clone(options) as LiteTypeReferenceExpression);
			if (@delegate._ParameterList != null)
			{
				_ParameterList = @delegate._ParameterList.DeepClone(options) as LiteParameterElementCollection;
				SetParent(_ParameterList);
			}
			if (@delegate._DelegateMethods != null)
			{
				_DelegateMethods = @delegate._DelegateMethods.DeepClone(options);
				SetParent(_DelegateMethods);
			}
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (oldElement != null && oldElement == _Type)
				SetType(newElement as LiteTypeReferenceExpression);
			else if (LiteElementHelper.Contains(_ParameterList, oldElement))
				LiteElementHelper.Replace(_ParameterList, oldElement, newElement);
			else if (LiteElementHelper.Contains(_DelegateMethods, oldElement))
				LiteElementHelper.Replace(_DelegateMethods, oldElement, newElement);
			else
				base.ReplaceChild(oldElement, newElement);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteDelegateElement result = new LiteDelegateElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>Order: type data, return type, parameters, delegate methods.</summary>
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, _Type);
			LiteElement.Write(writer, _ParameterList);
			LiteElement.Write(writer, _DelegateMethods);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SourceFile file = FirstFile as SourceFile;
			SetType(LiteElement.Read(reader, file) as LiteTypeReferenceExpression);
			ReadElements(ref _ParameterList, reader, file);
			ReadElements(ref _DelegateMethods, reader, file);
		}
		public void AddParameters(LiteParameterElementCollection parameters)
		{
			if (parameters == null)
				return;
			if (_ParameterList == null)
				_ParameterList = new LiteParameterElementCollection();
			LiteElementHelper.AddElements(this, _ParameterList, parameters);
		}
		/// <summary>Adds a method the delegate declares (Invoke, BeginInvoke, EndInvoke).</summary>
		public void AddDelegateMethod(IElementModifier method)
		{
			LiteElement element = method as LiteElement;
			if (element == null)
				return;
			if (_DelegateMethods == null)
				_DelegateMethods = new IElementCollection();
			LiteElementHelper.AddElement(this, _DelegateMethods, element);
		}

		public ITypeReferenceExpression Type { get { return _Type; } }
		public IParameterElementCollection Parameters
		{
			get { return _ParameterList == null ? EmptyLiteElements.EmptyIParameterElementCollection : _ParameterList; }
		}
		public IElementCollection DelegateMethods
		{
			get { return _DelegateMethods == null ? EmptyLiteElements.EmptyIElementCollection : _DelegateMethods; }
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Delegate; } }
		public override int ImageIndex { get { return 13; } }

		void IWithParametersModifier.AddParameter(IParameterElement parameter)
		{
			LiteElement element = parameter as LiteElement;
			if (element == null)
				return;
			if (_ParameterList == null)
				_ParameterList = new LiteParameterElementCollection();
			LiteElementHelper.AddElement(this, _ParameterList, element);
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
}
