/*
 * Base element for expressions that carry generic type arguments. It keeps an optional list of
 * type-reference children plus an integer arity, and passes both through visiting, child
 * enumeration, cloning, child replacement and binary serialization. The list is created lazily on
 * the first add, and readers get a shared empty collection instead of null. WriteData and ReadData
 * must keep the same order: base data, then the argument list, then the arity.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CR = DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser;
#pragma warning disable 1591,0168,0219,0252,0253,0414,0649,0693,0675
namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	internal abstract class LiteGenericExpression : LiteExpression, IGenericExpression {
		/// <summary>
		/// Stays null until an argument is added; IsGeneric and TypeArguments both treat null as
		/// having no arguments.
		/// </summary>
		LiteTypeReferenceExpressionCollection _TypeArgumentsList;
		/// <summary>
		/// Kept apart from the list count and never derived from it; cloning and serialization
		/// carry it as its own value.
		/// </summary>
		int _TypeArity;
		protected override void Accept(IElementVisitor visitor) {
			if(_TypeArgumentsList != null)
				LiteModelUtils.VisitNodeList(_TypeArgumentsList, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if(_TypeArgumentsList != null) foreach(IElement item in _TypeArgumentsList) yield return item;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null) return;
			base.CloneDataFrom(source, options);
			if(!(source is LiteGenericExpression))
				return;
			LiteGenericExpression genericExpression = (LiteGenericExpression)source;
			if(genericExpression._TypeArgumentsList != null) {
				// A deep clone, so the copy shares no argument elements with the source.
				_TypeArgumentsList = genericExpression._TypeArgumentsList.DeepClone(options) as LiteTypeReferenceExpressionCollection;
				SetParent(_TypeArgumentsList);
			}
			// The arity is copied even when the source has no argument list.
			_TypeArity = genericExpression.TypeArity;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// Only a child that is one of the type arguments is replaced; any other oldElement is
			// ignored.
			if(LiteElementHelper.Contains(_TypeArgumentsList, oldElement)) {
				LiteElementHelper.Replace(_TypeArgumentsList, oldElement, newElement);
			}
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			Write(writer,_TypeArgumentsList);
			// The arity is written after the list, and ReadData reads it back in that same order.
			writer.Write(_TypeArity);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			ReadElements(ref _TypeArgumentsList, reader, FirstSourceFile);
			_TypeArity = reader.ReadInt32();
		}
		public void AddTypeArgument(LiteTypeReferenceExpression argument) {
			// A null argument is dropped silently; going through TypeArgumentsList creates the
			// list on the first add.
			if(argument == null) return;
			LiteElementHelper.AddElement(this, TypeArgumentsList, argument);
		}
		//@Comment: <__Comment category="Comment::SummaryComment::" ElemName="summary">Removes an argument from the generic <b>List</b>.</__Comment>
		//@Comments: <__Comment category="Comment::ParameterComment" ParamName="argument">Denotes the target argument.</__Comment>
		public void RemoveTypeArgument(LiteTypeReferenceExpression argument) {
			// Uses the field rather than the lazy property, so removing never creates a list.
			LiteElementHelper.RemoveElement(_TypeArgumentsList,argument);
		}
		private LiteTypeReferenceExpressionCollection TypeArgumentsList {
			get {
				if(_TypeArgumentsList == null)
					_TypeArgumentsList = new LiteTypeReferenceExpressionCollection();
				return _TypeArgumentsList;
			}
		}
		public bool IsGeneric { 
			get {
				// A list that exists but is empty still counts as not generic, for example after
				// its only argument is removed.
				return _TypeArgumentsList != null && _TypeArgumentsList.Count > 0;
			}
		}
		//@Comment: <__Comment category="Comment::SummaryComment::" ElemName="summary">Returns the <b> ITypeReferenceExpressionCollection</b> containing the Generic Type Arguments for this <b>GenericExpression</b>.</__Comment>
		//--- DevExpress::CodeRush::StructuralParser::LiteGenericExpression.TypeArguments
		public virtual ITypeReferenceExpressionCollection TypeArguments {
			get {
				if(_TypeArgumentsList == null)
					return EmptyLiteElements.EmptyITypeReferenceExpressionCollection;
				return _TypeArgumentsList;
			}
		}
		//--- DevExpress::CodeRush::StructuralParser::LiteGenericExpression.TypeArity
		public int TypeArity { 
			get {
				return _TypeArity;
			}
			set {
				_TypeArity = value;
			}
		}
		//@Comment: <__Comment category="Comment::DevExpress::CodeRush::PrivateComment" PrivateField="59386">DeserializationFactory needs a constructor with no params.</__Comment>
		//--- LiteGenericExpression()
		protected LiteGenericExpression() {
		}
	}
}
