/*
 * Models a unary operator expression as a light tree node with one operand, an operator kind, and
 * a prefix/postfix flag. Every path that stores the operand goes through SetUnaryExpression, which
 * also makes this node the operand's parent. Cloning, visiting and child enumeration deal only
 * with that single operand. Binary serialization writes base data, then the operand, then the
 * operator as one byte, and ReadData reads them back in that same order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	class LiteUnaryOperatorExpression : LiteOperatorExpression, IUnaryOperatorExpression {

		#region Fields

		private UnaryOperatorType _Operator;
		private LiteExpression _Expression;

		#endregion

		#region Constructors

		public LiteUnaryOperatorExpression() {}

		public LiteUnaryOperatorExpression(LiteExpression unaryExpression, bool isPostOperator, UnaryOperatorType typeOperator) {
			IsPostOperator = isPostOperator;
			_Operator = typeOperator;
			SetUnaryExpression(unaryExpression);
		}

		#endregion

		#region public properties
		public override LanguageElementType ElementType { get { return LanguageElementType.UnaryOperatorExpression; } }

		public override int ImageIndex { get { return 100; } }

		public IExpression Expression { get { return _Expression; } }

		[Obsolete("Use Expression instead"), EditorBrowsable(EditorBrowsableState.Never)]
		public IExpression UnaryExpression { get { return Expression; } }

		public bool IsPostOperator {
			// Kept as one bit of the inherited _Flags byte rather than in a field of its own.
			get { return LiteElementHelper.BitIsSet(_Flags, (byte)ElementFlags.IsPostOperator); }
			set { LiteElementHelper.ChangeBit(ref _Flags, (byte)ElementFlags.IsPostOperator, value); }
		}

		public UnaryOperatorType UnaryOperator { get { return _Operator; } set { _Operator = value; } }

		#endregion

		#region LiteElement
		protected override void Accept(IElementVisitor visitor) {
			if(_Expression != null) {
				visitor.Visit(_Expression);
			}
		}

		protected override System.Collections.Generic.IEnumerable<IElement> GetAllChildren() {
			if(_Expression != null) {
				yield return _Expression;
			}
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			// A source of another type still has its base data copied; only the unary-specific
			// state is skipped.
			if(!(source is LiteUnaryOperatorExpression))
				return;
			LiteUnaryOperatorExpression sourceElement = (LiteUnaryOperatorExpression)source;
			IsPostOperator = sourceElement.IsPostOperator;
			_Operator = sourceElement._Operator;
			// A null source operand leaves the clone's operand unset, which matches its state
			// after the parameterless constructor.
			if(sourceElement._Expression != null)
				SetUnaryExpression(sourceElement._Expression.Clone(options) as LiteExpression);
		}

		protected void SetUnaryExpression(LiteExpression unaryExpression) {
			_Expression = unaryExpression;
			if(_Expression == null)
				return;
			_Expression.SetParent(this);
		}

		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// Only the current operand can be replaced, and any other oldElement is ignored. A
			// newElement that is not a LiteExpression clears the operand, because the as cast
			// yields null.
			if(_Expression == oldElement)
				SetUnaryExpression(newElement as LiteExpression);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteUnaryOperatorExpression clone = new LiteUnaryOperatorExpression();
			clone.CloneDataFrom(this, options);
			return clone;
		}

		public override IElement Resolve(ISourceTreeResolver resolver) {
			if(resolver == null)
				return null;
			// The cast to the interface picks the resolver overload for unary operator
			// expressions.
			return resolver.Resolve((IUnaryOperatorExpression)this);
		}

		#endregion

		#region LiteStructuralElement

		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
			LiteElement.Write(writer, (LiteElement)_Expression);
			// The cast to byte keeps only the low eight bits, so operator values above 255 would
			// not survive a round trip.
			writer.Write((byte)_Operator);
		}

		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
			// Going through SetUnaryExpression makes this node the parent of the operand it just
			// read.
			SetUnaryExpression((LiteExpression)LiteElement.Read(reader, FirstSourceFile));
			_Operator = (UnaryOperatorType)reader.ReadByte();
		}

		#endregion

	}
}
