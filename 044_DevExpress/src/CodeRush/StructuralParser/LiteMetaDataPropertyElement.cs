/*
 * Models a property in the lite metadata tree: a type reference, optional get and set accessor
 * methods and an initializer expression, added to the member data. Each Set helper stores a child
 * and makes this property its parent. The public setters, ReadData and CloneDataFrom all reach
 * children through these helpers. Children are visited and enumerated after the base children, in
 * the order type, getter, setter, initializer, which is also the serialization order. Parameters
 * are always empty, and the parameter modifier methods do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser
{
	[Serializable]
	internal class LiteMetaDataPropertyElement : LiteMetaDataMemberElement,
	                                             IPropertyElementModifier
	{
		/// <summary>
		/// Typed as an interface, so SetType reparents it only when the value also implements
		/// IElementModifier.
		/// </summary>
		private ITypeReferenceExpression _Type;
		private LiteMetaDataMethodElement _GetMethod;
		private LiteMetaDataMethodElement _SetMethod;
		private LiteMetaDataExpression _Initializer;

		public LiteMetaDataPropertyElement()
		{
		}

		public LiteMetaDataPropertyElement(string name, ITypeReferenceExpression type)
			: base(name)
		{
			SetType(type);
		}

		#region Overrides

		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if (_Type != null)
				visitor.Visit(_Type);
			if (_GetMethod != null)
				visitor.Visit(_GetMethod);
			if (_SetMethod != null)
				visitor.Visit(_SetMethod);
			if (_Initializer != null)
				visitor.Visit(_Initializer);
		}

		/// <summary>
		/// Wraps the base call so the iterator below does not use base inside its yield body.
		/// </summary>
		private IEnumerable<IElement> GetBaseAllChildren()
		{
			return base.GetAllChildren();
		}

		protected override IEnumerable<IElement> GetAllChildren()
		{
			foreach (IElement childElement in GetBaseAllChildren())
				yield return childElement;
			if (_Type != null)
				yield return _Type;
			if (_GetMethod != null)
				yield return _GetMethod;
			if (_SetMethod != null)
				yield return _SetMethod;
			if (_Initializer != null)
				yield return _Initializer;
		}

		/// <summary>
		/// Storing null clears the getter without changing the old getter's parent; SetSetMethod
		/// behaves the same.
		/// </summary>
		protected void SetGetMethod(LiteMetaDataMethodElement method)
		{
			_GetMethod = method;
			if (_GetMethod != null)
				_GetMethod.SetParent(this);
		}

		protected void SetSetMethod(LiteMetaDataMethodElement method)
		{
			_SetMethod = method;
			if (_SetMethod != null)
				_SetMethod.SetParent(this);
		}

		/// <summary>
		/// A type that does not implement IElementModifier is stored but keeps whatever parent it
		/// had.
		/// </summary>
		protected void SetType(ITypeReferenceExpression type)
		{
			_Type = type;
			IElementModifier modifier = _Type as IElementModifier;
			if (modifier != null)
				modifier.SetParent(this);
		}

		protected void SetInitializer(LiteMetaDataExpression initializer)
		{
			_Initializer = initializer;
			if (_Initializer != null)
				_Initializer.SetParent(this);
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteMetaDataPropertyElement))
				return;
			LiteMetaDataPropertyElement sourcePropertyElement = (LiteMetaDataPropertyElement) source;
			// Each child is cloned with the same options and attached through its Set helper, so
			// the copy owns new children; a clone of the wrong type becomes null through the as
			// cast.
			if (sourcePropertyElement._Type != null)
				SetType(sourcePropertyElement._Type.Clone(options) as ITypeReferenceExpression);
			if (sourcePropertyElement._Initializer != null)
				SetInitializer(sourcePropertyElement._Initializer.Clone(options) as LiteMetaDataExpression);
			if (sourcePropertyElement._GetMethod != null)
				SetGetMethod(sourcePropertyElement._GetMethod.Clone(options) as LiteMetaDataMethodElement);
			if (sourcePropertyElement._SetMethod != null)
				SetSetMethod(sourcePropertyElement._SetMethod.Clone(options) as LiteMetaDataMethodElement);
		}

		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			// Checks run in the order type, getter, setter, initializer and stop at the first
			// match; an element that is none of these goes to the base class.
			if (_Type == oldElement)
			{
				SetType(newElement as ITypeReferenceExpression);
				return;
			}
			if (_GetMethod == oldElement)
			{
				SetGetMethod(newElement as LiteMetaDataMethodElement);
				return;
			}
			if (_SetMethod == oldElement)
			{
				SetSetMethod(newElement as LiteMetaDataMethodElement);
				return;
			}
			if (_Initializer == oldElement)
			{
				SetInitializer(newElement as LiteMetaDataExpression);
				return;
			}
			base.ReplaceChild(oldElement, newElement);
		}

		#endregion

		#region ICloneableElement implementation

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteMetaDataPropertyElement result = new LiteMetaDataPropertyElement();
			result.CloneDataFrom(this, options);
			return result;
		}

		#endregion

		#region IPropertyElement Members

		/// <summary>
		/// Virtual so subclasses can report indexed properties; here it is always false.
		/// </summary>
		public virtual bool IsIndexed
		{
			get { return false; }
		}

		public override bool IsExplicitInterfaceMember
		{
			get { return false; }
		}

		public bool IsAutoImplemented
		{
			get { return false; }
		}

		public ITypeReferenceExpression Type
		{
			get { return _Type; }
			set { SetType(value); }
		}

		public LiteMetaDataExpression Initializer
		{
			get { return _Initializer; }
			set { SetInitializer(value); }
		}

		public IMethodElement GetMethod
		{
			get { return _GetMethod; }
			// An IMethodElement that is not a LiteMetaDataMethodElement is stored as null.
			set { SetGetMethod(value as LiteMetaDataMethodElement); }
		}

		public IMethodElement SetMethod
		{
			get { return _SetMethod; }
			set { SetSetMethod(value as LiteMetaDataMethodElement); }
		}

		/// <summary>
		/// Always the shared empty collection; the setter discards its value, like the no-op
		/// parameter modifier methods below.
		/// </summary>
		public virtual IParameterElementCollection Parameters
		{
			get { return EmptyLiteElements.EmptyIParameterElementCollection; }
			set { }
		}

		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Property; }
		}

		public override int ImageIndex
		{
			get { return 34; }
		}

		#endregion

		#region IPropertyElementModifier Members

		#region IPropertyElement
		IExpression IPropertyElement.Initializer
		{
			get { return _Initializer; }
		}
		#endregion

		void IWithParametersModifier.AddParameter(IParameterElement parameter)
		{
		}

		void IWithParametersModifier.RemoveParameter(IParameterElement parameter)
		{
		}

		void IWithParametersModifier.InsertParameter(int index, IParameterElement parameter)
		{
		}

		void IPropertyElementModifier.SetGetMethod(IMethodElement method)
		{
			// Routes through the public property, so the same LiteMetaDataMethodElement cast
			// applies.
			GetMethod = method;
		}

		void IPropertyElementModifier.SetSetMethod(IMethodElement method)
		{
			SetMethod = method;
		}

		#endregion

		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			// _Type is cast to LiteMetaDataElement for Write, and ReadData must read these four
			// children back in exactly this order.
			Write(writer, (LiteMetaDataElement)_Type);
			Write(writer, _GetMethod);
			Write(writer, _SetMethod);
			Write(writer, _Initializer);
		}

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			// Assigning through the properties reparents each read child to this property.
			Type = (ITypeReferenceExpression)Read(reader);
			GetMethod = (LiteMetaDataMethodElement)Read(reader);
			SetMethod = (LiteMetaDataMethodElement)Read(reader);
			Initializer = (LiteMetaDataExpression)Read(reader);
		}
	}
}
