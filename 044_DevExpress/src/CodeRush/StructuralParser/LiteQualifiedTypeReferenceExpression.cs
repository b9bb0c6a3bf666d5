/*
 * Represents a type reference written with a qualifier in front of its name, and keeps that
 * qualifier as a child expression parented to this node. Each tree operation handles the base
 * class's data first and the qualifier second: visiting, child enumeration, cloning, and binary
 * writing and reading. WriteData and ReadData must keep that same order, or saved data would not
 * load back correctly. The qualifier is exposed as Source for any expression, but as BaseType only
 * when it is itself a type reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser
{
	[Serializable]
	class LiteQualifiedTypeReferenceExpression : LiteSimpleTypeReferenceExpression
	{
		/// <summary>
		/// Qualifier to the left of the name; null when the reference has none.
		/// </summary>
		private LiteExpression _BaseType;

		public LiteQualifiedTypeReferenceExpression()
			: base()
		{
		}
		public LiteQualifiedTypeReferenceExpression(string name, LiteTypeReferenceExpression baseType)
			: base(name)
		{
			SetBaseType(baseType);
		}
		/// <summary>
		/// Same effect as SetSource, but it accepts only type references; setting the parent keeps
		/// the child's back-link pointing at this node.
		/// </summary>
		protected void SetBaseType(LiteTypeReferenceExpression baseType)
		{
			_BaseType = baseType;
			if (_BaseType != null)
				_BaseType.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			// Base data is copied from any source, but the qualifier only from the same type, and
			// it is cloned rather than shared so the copy owns its own child.
			if (!(source is LiteQualifiedTypeReferenceExpression))
				return;
			LiteQualifiedTypeReferenceExpression exp = (LiteQualifiedTypeReferenceExpression)source;
			if (exp._BaseType != null)
				SetSource(exp._BaseType.Clone(options) as LiteExpression);
		}
		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
			if (_BaseType != null)
				visitor.Visit(_BaseType);
		}
		/// <summary>
		/// Lets the iterator below reach the base enumeration without using base inside the
		/// iterator block.
		/// </summary>
		private IEnumerable<IElement> GetBaseAllChildren()
		{
			return base.GetAllChildren();
		}

		protected override IEnumerable<IElement> GetAllChildren()
		{
			foreach (IElement element in GetBaseAllChildren())
				yield return element;
			if (_BaseType != null)
				yield return _BaseType;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			// Any expression may replace the qualifier, as SetSource allows.
			if (_BaseType == oldElement)
				SetSource(newElement as LiteExpression);
			else
				base.ReplaceChild(oldElement, newElement);
		}
		public void SetSource(LiteExpression source)
		{
			_BaseType = source;
			if (_BaseType != null)
				_BaseType.SetParent(this);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteQualifiedTypeReferenceExpression result = new LiteQualifiedTypeReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, _BaseType);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SetSource((LiteExpression)LiteElement.Read(reader, this.FirstSourceFile));
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.QualifiedTypeReferenceExpression; }
		}

		public override ITypeReferenceExpression BaseType
		{
			// Yields null when the qualifier is an expression that is not a type reference, even
			// though Source still returns it.
			get { return _BaseType as ITypeReferenceExpression; }
		}

		public override IExpression Source
		{
			get { return _BaseType; }
		}
	}
}
