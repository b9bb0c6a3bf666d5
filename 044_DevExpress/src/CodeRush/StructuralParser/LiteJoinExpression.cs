/*
 * Models a query join clause as a node holding one optional "in" expression and two lazily created
 * expression lists, one for the join side and one for the equals side. The Add and Set methods
 * attach children and make this node their parent, while the private list properties create a
 * collection only on the first add, so an empty clause keeps both list fields null. Cloning,
 * visiting, child enumeration, replacement and binary reading and writing all walk the same three
 * fields, and ReadData must consume them in the order WriteData emits them: in, join, equals.
 */
using System;
using System.Collections.Generic;
using System.IO;
namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Represents a "Join" within the source tree.
	/// </summary>
	[Serializable]
	class LiteJoinExpression : LiteQueryExpressionBase, IJoinExpression
	{
		/// <summary>
		/// Null until SetInExpression, cloning or reading supplies one; InExpression exposes it
		/// unchanged, so callers may see null.
		/// </summary>
		private LiteInExpression _InExpression;
		private LiteExpressionCollection _JoinExpressions;
		private LiteExpressionCollection _EqualsExpressions;

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			// When the source is some other element type, only its base data is copied.
			if(!(source is LiteJoinExpression))
				return;
			LiteJoinExpression joinExpression = (LiteJoinExpression) source;
			if(joinExpression._InExpression != null)
				this.SetInExpression(joinExpression._InExpression.Clone(options) as LiteInExpression);
			if(joinExpression._EqualsExpressions != null)
			{
				this._EqualsExpressions = joinExpression._EqualsExpressions.DeepClone(options) as LiteExpressionCollection;
				this.SetParent(_EqualsExpressions);
			}
			if(joinExpression._JoinExpressions != null)
			{
				this._JoinExpressions = joinExpression._JoinExpressions.DeepClone(options) as LiteExpressionCollection;
				this.SetParent(_JoinExpressions);
			}
		}

		protected override void Accept(IElementVisitor visitor)
		{
			// Children are visited in the order in, equals, join, which differs from the in, join,
			// equals order used for serialization.
			if(_InExpression != null)
				visitor.Visit(_InExpression);
			if(_EqualsExpressions != null)
				LiteModelUtils.VisitNodeList(_EqualsExpressions, visitor);
			if(_JoinExpressions != null)
				LiteModelUtils.VisitNodeList(_JoinExpressions, visitor);
		}

		/// <summary>
		/// Lazily yields the same children in the same order as Accept, skipping any part that is
		/// still null.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if(_InExpression != null)
				yield return _InExpression;
			if(_EqualsExpressions != null)
			{
				foreach(IElement element in _EqualsExpressions)
					yield return element;
			}
			if(_JoinExpressions != null)
			{
				foreach(IElement element in _JoinExpressions)
					yield return element;
			}
		}

		public void SetInExpression(LiteInExpression expression)
		{
			_InExpression = expression;
			// Passing null clears the "in" expression and sets no parent.
			if(_InExpression == null)
				return;
			_InExpression.SetParent(this);
		}

		public void AddJoinExpression(LiteExpression expression)
		{
			if(expression == null)
				return;
			// JoinExpressionsList creates the collection on first use, so the first added
			// expression is what makes the field non-null.
			JoinExpressionsList.Add(expression);
			expression.SetParent(this);
		}

		public void AddEqualsExpression(LiteExpression expression)
		{
			if(expression == null)
				return;
			EqualsExpressionsList.Add(expression);
			expression.SetParent(this);
		}

		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteJoinExpression clone = new LiteJoinExpression();
			clone.CloneDataFrom(this, options);
			return clone;
		}

		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			return null;
		}

		/// <summary>
		/// Searches the in expression, then the equals list, then the join list, and replaces only
		/// at the first match; an element found in none of them is ignored. If the old element is
		/// the in expression and newElement is not a LiteInExpression, the "as" cast yields null
		/// and the in expression is cleared.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if(_InExpression == oldElement)
			{
				this.SetInExpression(newElement as LiteInExpression);
				return;
			}
			if(LiteElementHelper.Contains(_EqualsExpressions, oldElement))
			{
				LiteElementHelper.Replace(_EqualsExpressions, oldElement, newElement);
				return;
			}
			if(LiteElementHelper.Contains(_JoinExpressions, oldElement))
				LiteElementHelper.Replace(_JoinExpressions, oldElement, newElement);
		}

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			// The cast throws if the stream holds an element of another type at this position.
			this.SetInExpression((LiteInExpression)LiteElement.Read(reader, this.FirstSourceFile));
			// Join is read before equals, the same order WriteData writes them.
			this.ReadElements(ref _JoinExpressions, reader, this.FirstSourceFile);
			this.ReadElements(ref _EqualsExpressions, reader, this.FirstSourceFile);
		}

		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			LiteElement.Write(writer, this._InExpression);
			LiteElement.Write(writer, this._JoinExpressions);
			LiteElement.Write(writer, this._EqualsExpressions);
		}

		private LiteExpressionCollection EqualsExpressionsList
		{
			get
			{
				if(_EqualsExpressions == null)
					_EqualsExpressions = new LiteExpressionCollection();
				return _EqualsExpressions;
			}
		}

		private LiteExpressionCollection JoinExpressionsList
		{
			get
			{
				if(_JoinExpressions == null)
					_JoinExpressions = new LiteExpressionCollection();
				return _JoinExpressions;
			}
		}

		#region IJoinExpression Members

		public IInExpression InExpression
		{
			get
			{
				return _InExpression;
			}
		}

		/// <summary>
		/// With no equals list, the shared empty collection is returned and no field is assigned,
		/// so reading this property never allocates.
		/// </summary>
		public IExpressionCollection EqualsExpressions
		{
			get
			{
				if(_EqualsExpressions == null)
					return EmptyLiteElements.EmptyIExpressionCollection;
				return _EqualsExpressions;
			}
		}

		public IExpressionCollection JoinExpressions
		{
			get
			{
				if(_JoinExpressions == null)
					return EmptyLiteElements.EmptyIExpressionCollection;
				return _JoinExpressions;
			}
		}

		#endregion

		#region IExpression Members

		/// <summary>
		/// Implements abstract IExpression.ElementType property
		/// </summary>
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.JoinExpression; }
		}

		#endregion

		#region IElement Members

		public override int ImageIndex
		{
			get { return (int)ElementImageIndex.QueryExpression; }
		}

		#endregion
	}
}
