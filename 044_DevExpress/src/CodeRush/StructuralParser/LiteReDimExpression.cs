/*
 * Models a ReDim expression node that owns one target expression and an optional list of modifier
 * elements. Children are visited and enumerated with the expression first and the modifiers after.
 * Binary data is written and read in that same order, after the base data. The modifier collection
 * is created on first access through either Modifiers or ModifiersList, so neither returns null.
 * Resolve always yields null, so this node never resolves to anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
	[Serializable]
	class LiteReDimExpression : LiteExpression, IReDimExpression
	{
		private IElementCollection _Modifiers;
		private LiteExpression _Expression;

		public LiteReDimExpression()
			: base()
		{
		}
		/// <summary>
		/// Replacement is limited to this node's own children. An old element that is neither the
		/// expression nor a modifier is left in place, and nothing is passed to the base class.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (_Expression == oldElement)
				SetExpression(newElement as LiteExpression);
			else if (LiteElementHelper.Contains(ModifiersList, oldElement))
				LiteElementHelper.Replace(ModifiersList, oldElement, newElement);
		}

		/// <summary>
		/// Does not call the base Accept, so only the expression and the modifiers are visited.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
			if (_Expression != null)
				visitor.Visit(_Expression);
			if (_Modifiers != null)
				LiteModelUtils.VisitNodeList(_Modifiers, visitor);
		}

		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Expression != null)
				yield return _Expression;
			if (_Modifiers != null)
				foreach (IElement element in _Modifiers)
					yield return element;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteReDimExpression result = new LiteReDimExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteReDimExpression))
				return;
			LiteReDimExpression exp = (LiteReDimExpression)source;
			// An empty modifier list is not copied, which leaves the clone's list null until it is
			// first accessed.
			if (exp._Modifiers != null && exp._Modifiers.Count != 0)
			{
				_Modifiers = exp._Modifiers.DeepClone(options);
				if (_Modifiers != null)
					SetParent(_Modifiers);
			}
			if (exp._Expression != null)
			{
				// Cloned rather than shared, and set through SetExpression so that the copy
				// becomes its parent.
				LiteExpression expr = exp._Expression.Clone(options) as LiteExpression;
				SetExpression(expr);
			}
		}
		#region IReDimExpression Members

		public ICollection Modifiers
		{
			get
			{
				if (_Modifiers == null)
					_Modifiers = new LiteElementCollection();
				return _Modifiers;
			}
		}
		/// <summary>
		/// Null elements are ignored; any other element is added through LiteElementHelper with
		/// this node as the owner.
		/// </summary>
		public void AddModifier(LiteElement element)
		{
			if (element == null)
				return;
			LiteElementHelper.AddElement(this, ModifiersList, element);
		}
		public void RemoveModifier(LiteElement element)
		{
			LiteElementHelper.RemoveElement(ModifiersList, element);
		}
		#endregion

		#region IReDimExpression Members

		public LiteExpression Expression
		{
			get { return _Expression; }
			// Unlike SetExpression, this setter stores the value without setting its parent.
			set { _Expression = value; }

		}
		public void SetExpression(LiteExpression exp)
		{
			_Expression = exp;
			if (_Expression == null)
				return;
			_Expression.SetParent(this);
		}
		#endregion
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return null;
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, _Expression);
			LiteElement.Write(writer, _Modifiers);
		}
		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SetExpression((LiteExpression)LiteElement.Read(reader, FirstSourceFile));
			// Passes the backing field by reference so that ReadElements can assign the collection
			// it reads; this runs after the expression, in the same order as WriteData.
			this.ReadElements<IElementCollection>(ref _Modifiers, reader, FirstSourceFile);
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.ReDimExpression; }
		}
		public override int ImageIndex
		{
			get { return 58; }
		}

		#region IReDimExpression Members

		IExpression IReDimExpression.Expression
		{
			get { return _Expression; }
		}
		private IElementCollection ModifiersList
		{
			get
			{
				if (_Modifiers == null)
					_Modifiers = new LiteElementCollection();
				return _Modifiers;
			}
		}
		#endregion
	}
}
