/*
 * Models a function as a method element that also carries a return type reference. The type takes
 * part in visiting, child enumeration, cloning, child replacement and binary persistence. Every
 * assignment goes through SetType, which sets this element as the type's parent. ReadData reads
 * the type right after the base data, matching the order in WriteData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser.Helpers;

namespace DevExpress.CodeRush.StructuralParser
{
	[Serializable]
	class LiteFunctionElement : LiteMethodElement
	{
		private LiteTypeReferenceExpression _Type;
		public LiteFunctionElement() { }
		public LiteFunctionElement(string name, LiteTypeReferenceExpression type)
			: base(name)
		{
			SetType(type);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if (_Type != null)
				visitor.Visit(_Type);
		}
		private IEnumerable<IElement> GetBaseAllChildren() {
			return base.GetAllChildren();
		}
		/// <summary>
		/// The type is yielded before the base children, while Accept visits the base first and the
		/// type last.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Type != null)
				yield return _Type;
			foreach (IElement child in GetBaseAllChildren())
				yield return child;
		}

		protected void SetType(LiteTypeReferenceExpression type)
		{
			_Type = type;
			if (_Type != null)
				_Type.SetParent(this);
		}
		/// <summary>
		/// A null source copies nothing, and a source that is not a LiteFunctionElement copies only
		/// the base data. The type is cloned only when the source has one.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteFunctionElement))
				return;
			LiteFunctionElement sourceFunctionElement = (LiteFunctionElement)source;
			if (sourceFunctionElement._Type != null)
				SetType(sourceFunctionElement._Type.Clone(options) as LiteTypeReferenceExpression);
		}
		/// <summary>
		/// The type is matched by reference, and any other child is passed to the base class.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (_Type == oldElement)
				SetType(newElement as LiteTypeReferenceExpression);
			else
				base.ReplaceChild(oldElement, newElement);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteFunctionElement result = new LiteFunctionElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SetType((LiteTypeReferenceExpression)Read(reader, FirstFile as SourceFile));
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			Write(writer, _Type);
		}
		public override ITypeReferenceExpression Type
		{
			get { return _Type; }
		}
		public override MethodTypeEnum MethodType
		{
			get { return MethodTypeEnum.Function; }
		}
	}
}
