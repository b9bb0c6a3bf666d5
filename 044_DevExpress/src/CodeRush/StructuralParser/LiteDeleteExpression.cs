using System;
using System.Collections.Generic;
using System.IO;
using CR = DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser;
#pragma warning disable 1591,0168,0219,0252,0253,0414,0649,0693,0675
namespace DevExpress.CodeRush.StructuralParser {
	//@Comment: <__Comment category="Comment::SummaryComment::" ElemName="summary">Represents an expression that invokes method deletion.</__Comment>
	//--- DevExpress::CodeRush::StructuralParser::LiteDeleteExpression
	[Serializable]
	internal class LiteDeleteExpression : LiteExpression, IDeleteExpression, IExpression, IElement {
		/// <summary>
		/// The operand of the delete; may be null, and all members here check for that before using
		/// it.
		/// </summary>
		LiteExpression _Expression;
		public LiteDeleteExpression() {
		}
		//@Comments: <__Comment category="Comment::SummaryComment::" ElemName="summary">Initializes a new instance of the <b> DeleteExpression </b> class with the specified expression to delete.</__Comment>
		//@Comments: <__Comment category="Comment::ParameterComment" ParamName="expression">The expression to delete.</__Comment>
		public LiteDeleteExpression(LiteExpression expression) {
			SetExpression(expression);
		}
		//@Comments: <__Comment category="Comment::SummaryComment::" ElemName="summary">Accepts the specified visitor to visit this element and its children.</__Comment>
		//@Comments: <__Comment category="Comment::ParameterComment" ParamName="visitor">The visitor that visits this element and its children.</__Comment>
		protected override void Accept(IElementVisitor visitor) {
			if(_Expression != null)
				visitor.Visit(_Expression);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if(_Expression != null) yield return _Expression;
		}
		/// <summary>
		/// Keeps the operand's parent pointing back to this node; passing null only clears the
		/// field.
		/// </summary>
		protected void SetExpression(LiteExpression expression) {
			_Expression = expression;
			if(_Expression == null)
				return;
			_Expression.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null) return;
			base.CloneDataFrom(source, options);
			// Only a LiteDeleteExpression supplies an operand; any other source copies just the
			// base data.
			if(!(source is LiteDeleteExpression))
				return;
			LiteDeleteExpression deleteExpression = (LiteDeleteExpression)source;
			if(deleteExpression._Expression != null)
				SetExpression(deleteExpression._Expression.Clone(options) as LiteExpression);
		}
		//@Comments: <__Comment category="Comment::SummaryComment::" ElemName="summary">Serializes a language element.</__Comment>
		//@Comments: <__Comment category="Comment::ParameterComment" ParamName="writer">The <see cref="BinaryWriter"></see> to use for storing the language element.</__Comment>
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			// Field order here must match ReadData: base data first, then the operand.
			Write(writer, _Expression);
		}
		//@Comments: <__Comment category="Comment::SummaryComment::" ElemName="summary">Deserializes a language element.</__Comment>
		//@Comments: <__Comment category="Comment::ParameterComment" ParamName="reader">The <see cref="BinaryReader"></see> to use for restoring the language element.</__Comment>
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			// Passing the restored operand through SetExpression makes this node its parent again.
			SetExpression((LiteExpression)Read(reader, FirstSourceFile));
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// Matched by reference, not equality; a replacement that is not a LiteExpression
			// clears the operand.
			if((object)_Expression == (object)oldElement) {
				SetExpression(newElement as LiteExpression);
			}
		}
		//@Comments: <__Comment category="Comment::SummaryComment::" ElemName="summary">Creates a new object that is a copy of the current instance.</__Comment>
		//@Returns: <__Comment category="Comment::ReturnComment">A new object that is a copy of this instance.</__Comment>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteDeleteExpression deleteExpression = new LiteDeleteExpression();
			deleteExpression.CloneDataFrom(this, options);
			return deleteExpression;
		}
		//@Comments: <__Comment category="Comment::SummaryComment::" ElemName="summary">Translates source tree elements into its corresponding metadata counterparts.</__Comment>
		//@Comments: <__Comment category="Comment::ParameterComment" ParamName="resolver">An instance of the <see cref="(ISourceTreeResolver)" /> class.</__Comment>
		//@Comments: <__Comment category="Comment::ReturnsComment">The underlying <see cref="(IDeleteExpression)" /></__Comment>
		public override IElement Resolve(ISourceTreeResolver resolver) {
			// The resolver has no overload for a delete expression, so, like any such kind, it is
			// typed as an element.
			if(resolver == null)
				return null;
			return resolver.ResolveElementType(this);
		}
		public override LanguageElementType ElementType { 
			get {
				return LanguageElementType.DeleteExpression;
			}
		}
		public override int ImageIndex { 
			get {
				return 18;
			}
		}
		//@Comment: <__Comment category="Comment::SummaryComment::" ElemName="summary">Returns the <b> IExpression </b> associated with this <b>DeleteExpression</b>.</__Comment>
		//--- DevExpress::CodeRush::StructuralParser::LiteDeleteExpression.Expression
		public IExpression Expression { 
			get {
				return _Expression;
			}
		}
	}
}
