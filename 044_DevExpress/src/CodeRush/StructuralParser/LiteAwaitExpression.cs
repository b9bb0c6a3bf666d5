/*
 * Holds the single operand of an await expression and keeps it parented to this node. Every path
 * that sets the operand goes through the SourceExpression setter, which calls SetParent on
 * non-null values: the constructor, cloning, binary reading and ReplaceChild. The operand is the
 * only child shown to visitors and to GetAllChildren. Binary data is written and read in the same
 * order, base data first and then the operand.
 */
using System.Collections.Generic;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
	class LiteAwaitExpression : LiteExpression, IAwaitExpression
	{
		private LiteExpression _SourceExpression;
		public LiteAwaitExpression() : base()
		{
		}

		public LiteAwaitExpression(LiteExpression sourceExpression):this()
		{
			SourceExpression = sourceExpression;
		}

		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteAwaitExpression awaitExpression = new LiteAwaitExpression();
			awaitExpression.CloneDataFrom(this, options); // NOTE: protected virtual CloneDataFrom method implementations also clone embedded elements.
			return awaitExpression;
		}

		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;

			return resolver.Resolve(this);
		}
		public override void WriteData(BinaryWriter writer)
		{
			base.WriteData(writer);
			Write(writer, _SourceExpression);
		}

		public override void ReadData(BinaryReader reader)
		{
			base.ReadData(reader);
			SourceExpression = (LiteExpression)Read(reader, FirstSourceFile);
		}

		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			// Only a reference match on the current operand is replaced; a new element that is not
			// a LiteExpression sets the operand to null.
			if (oldElement == _SourceExpression)
				SourceExpression = newElement as LiteExpression;
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;

			base.CloneDataFrom(source, options);
			LiteAwaitExpression awaitExp = source as LiteAwaitExpression;
			if (awaitExp != null)
			{
				// A null source operand is not copied, so any operand already on this element is
				// kept.
				if (awaitExp._SourceExpression != null)
					SourceExpression = awaitExp._SourceExpression.Clone(options) as LiteExpression;
			}
		}

		protected override void Accept(IElementVisitor visitor)
		{
			if (_SourceExpression != null)
			{
				visitor.Visit(_SourceExpression);
			}
		}

		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_SourceExpression != null)
				yield return _SourceExpression;
		}

		public override LanguageElementType ElementType
		{
			get
			{
				return LanguageElementType.AwaitExpression;
			}
		}

		public override int ImageIndex
		{
			get
			{
				return 0;
			}
		}
		
		public LiteExpression SourceExpression
		{
			get
			{
				return _SourceExpression;
			}
			set
			{
				_SourceExpression = value;
				if (_SourceExpression == null)
					return;
				_SourceExpression.SetParent(this);
			}
		}
		
		IExpression IAwaitExpression.SourceExpression
		{
			get
			{
				return _SourceExpression;
			}
		}
	}
}
