using System;
using System.Collections.Generic;
using System.IO;
using CR = DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser;
#pragma warning disable 1591,0168,0219,0252,0253,0414,0649,0693,0675
namespace DevExpress.CodeRush.StructuralParser {
	//@Comment: <__Comment category="Comment::SummaryComment::" ElemName="summary">Defines a default value of a value type (such as an <see cref="(IIntegerTypeReferenceExpression)" />) or null of a reference type (such as a <see cref="(IClassClassTypeReferenceExpression)" />).</__Comment>
	//--- DevExpress::CodeRush::StructuralParser::LiteDefaultValueExpression
	[Serializable]
	internal class LiteDefaultValueExpression : LiteExpression, IDefaultValueExpression, IExpression, IElement {
		/// <summary>
		/// The single child node; it may be null, and every visitor, enumerator, clone and
		/// serializer here checks for that.
		/// </summary>
		LiteTypeReferenceExpression _TypeReference;
		public LiteDefaultValueExpression() {
		}
		//@Comments: <__Comment category="Comment::SummaryComment::" ElemName="summary">Initializes a new instance of the <b> DefaultValueExpression </b> class with the specified type reference.</__Comment>
		//@Comments: <__Comment category="Comment::ParameterComment" ParamName="typeReference">
		//<b> ITypeReferenceExpression </b> object that represents the type to retrieve the default value for.</__Comment>
		public LiteDefaultValueExpression(LiteTypeReferenceExpression typeReference) {
			SetTypeReference(typeReference);
		}
		/// <summary>
		/// Matches by reference identity, so an element that only compares equal is not replaced. A
		/// new element of another type becomes null through the "as" cast.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if((object)_TypeReference == (object)oldElement) {
				SetTypeReference(newElement as LiteTypeReferenceExpression);
			}
		}
		//@Comments: <__Comment category="Comment::SummaryComment::" ElemName="summary">Accepts the specified visitor to visit all child <see cref="(IElement)" />s of this <b> Element </b>.</__Comment>
		//@Comments: <__Comment category="Comment::ParameterComment" ParamName="visitor">A visitor that visits this element and its descendants.</__Comment>
		protected override void Accept(IElementVisitor visitor) {
			if(_TypeReference != null)
				visitor.Visit(_TypeReference);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if(_TypeReference != null) yield return _TypeReference;
		}
		/// <summary>
		/// All assignments of the child pass through here so the child's parent always points back
		/// to this node; a null value only clears the field.
		/// </summary>
		protected void SetTypeReference(LiteTypeReferenceExpression typeReference) {
			_TypeReference = typeReference;
			if(_TypeReference == null)
				return;
			_TypeReference.SetParent(this);
		}
		/// <summary>
		/// A source of another node type contributes only the base data, and a null child in the
		/// source leaves this node's child untouched.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null) return;
			base.CloneDataFrom(source, options);
			if(!(source is LiteDefaultValueExpression))
				return;
			LiteDefaultValueExpression defaultValueExpression = (LiteDefaultValueExpression)source;
			if(defaultValueExpression._TypeReference != null)
				SetTypeReference(defaultValueExpression._TypeReference.Clone(options) as LiteTypeReferenceExpression);
		}
		//@Comments: <__Comment category="Comment::SummaryComment::" ElemName="summary">Creates a new object that is a copy of the current instance.</__Comment>
		//@Returns: <__Comment category="Comment::ReturnComment">A new object that is a copy of this instance.</__Comment>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			// Built with the empty constructor and filled by CloneDataFrom, so cloning the child
			// and setting its parent happen in one place.
			LiteDefaultValueExpression defaultValueExpression = new LiteDefaultValueExpression();
			defaultValueExpression.CloneDataFrom(this, options);
			return defaultValueExpression;
		}
		//@Comments: <__Comment category="Comment::SummaryComment::" ElemName="summary">Translates source tree elements into its corresponding metadata counterparts.</__Comment>
		//@Comments: <__Comment category="Comment::ParameterComment" ParamName="resolver">An instance of the <see cref="(ISourceTreeResolver)" /> class.</__Comment>
		//@Comments: <__Comment category="Comment::ReturnsComment">The underlying <see cref="(IDefaultValueExpression)" /></__Comment>
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if(resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		//@Comments: <__Comment category="Comment::SummaryComment::" ElemName="summary">Serializes a language element.</__Comment>
		//@Comments: <__Comment category="Comment::ParameterComment" ParamName="writer">The <see cref="BinaryWriter"></see> to use for storing the language element.</__Comment>
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			// The child is written after the base data; ReadData must read in this same order or
			// the stream falls out of step.
			Write(writer, _TypeReference);
		}
		//@Comments: <__Comment category="Comment::SummaryComment::" ElemName="summary">Deserializes a language element.</__Comment>
		//@Comments: <__Comment category="Comment::ParameterComment" ParamName="reader">The <see cref="BinaryReader"></see> to use for restoring the language element.</__Comment>
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			// Reading goes through SetTypeReference so the restored child gets this node as its
			// parent.
			SetTypeReference((LiteTypeReferenceExpression)Read(reader, FirstSourceFile));
		}
		public override LanguageElementType ElementType { 
			get {
				return LanguageElementType.DefaultValueExpression;
			}
		}
		public override int ImageIndex { 
			get {
				return 58;
			}
		}
		//@Comment: <__Comment category="Comment::SummaryComment::" ElemName="summary">A TypeReferenceExpression object representing the type to get the default value for.</__Comment>
		//--- DevExpress::CodeRush::StructuralParser::LiteDefaultValueExpression.TypeReference
		public ITypeReferenceExpression TypeReference { 
			get {
				return _TypeReference;
			}
		}
	}
}
