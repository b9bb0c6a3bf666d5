using System;
using System.Collections.Generic;
using System.IO;
using CR = DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser;
#pragma warning disable 1591,0168,0219,0252,0253,0414,0649,0693,0675
namespace DevExpress.CodeRush.StructuralParser {
	//@Comment: <__Comment category="Comment::SummaryComment::" ElemName="summary">Represents an expression for use of current class<see cref="(IUsage.Element)"/> in an array indexer role or as an anonymous array initializer.</__Comment>
	//--- DevExpress::CodeRush::StructuralParser::LiteIndexerExpression
	[Serializable]
	internal class LiteIndexerExpression : LiteExpression, IIndexerExpression, IExpression, IElement, IWithSource, IWithArguments {
		/// <summary>
		/// The indexed expression; may be null, and it is visited and enumerated before the
		/// arguments.
		/// </summary>
		LiteExpression _Source;
		/// <summary>
		/// Created lazily by ArgumentsList; null means no arguments have ever been added.
		/// </summary>
		LiteExpressionCollection _ArgumentsList;
		bool _IsExclamationOperator = false;
		public LiteIndexerExpression() {
		}
		//@Comments: <__Comment category="Comment::ParameterComment" ParamName="source"><b> Source </b> of the <b>IndexerExpression</b></__Comment>
		public LiteIndexerExpression(LiteExpression source) {
			SetSource(source);
		}
		//@Comments: <__Comment category="Comment::SummaryComment::" ElemName="summary">Accepts the specified visitor to visit this element and its children.</__Comment>
		//@Comments: <__Comment category="Comment::ParameterComment" ParamName="visitor">The visitor that visits this element and its children.</__Comment>
		protected override void Accept(IElementVisitor visitor) {
			// Visit order is the source first, then each argument, the same order GetAllChildren
			// yields.
			if(_Source != null) {
				visitor.Visit(_Source);
			}
			if(_ArgumentsList != null) {
				LiteModelUtils.VisitNodeList(_ArgumentsList, visitor);
			}
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if(_Source != null) yield return _Source;
			if(_ArgumentsList != null) foreach(IElement item in _ArgumentsList) yield return item;
		}
		protected void SetSource(LiteExpression source) {
			_Source = source;
			if(_Source == null)
				return; 
			_Source.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null) return;
			base.CloneDataFrom(source, options);
			if(!(source is LiteIndexerExpression))
				return;
			LiteIndexerExpression indexerExpression = (LiteIndexerExpression)source;
			// The flag is copied before the children, and even when the source has no source
			// expression or arguments.
			_IsExclamationOperator = indexerExpression._IsExclamationOperator;
			if(indexerExpression._Source != null)
				SetSource(indexerExpression._Source.Clone(options) as LiteExpression);
			if(indexerExpression._ArgumentsList != null) {
				_ArgumentsList = indexerExpression._ArgumentsList.DeepClone(options) as LiteExpressionCollection;
				// The cloned argument list takes this node as parent so each argument's parent
				// chain reaches here.
				SetParent(_ArgumentsList);
			}
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if((object)_Source == (object)oldElement) {
				SetSource(newElement as LiteExpression);
				// Return here so an element that is the source is not also searched for in the
				// argument list.
				return;
			}
			if(LiteElementHelper.Contains(_ArgumentsList, oldElement)) {
				LiteElementHelper.Replace(_ArgumentsList, oldElement, newElement);
			}
		}
		public void AddArgument(LiteExpression argument) {
			// Null arguments are skipped; ArgumentsList creates the collection when it is first
			// needed.
			if(argument == null) return;
			LiteElementHelper.AddElement(this, ArgumentsList, argument);
		}
		public void RemoveArgument(LiteExpression argument) {
			// Works on the field, so removing from a node with no arguments does not create a
			// list.
			LiteElementHelper.RemoveElement(_ArgumentsList,argument);
		}
		//@Comments: <__Comment category="Comment::SummaryComment::" ElemName="summary">Creates a copy of this element.</__Comment>
		//@Returns: <__Comment category="Comment::ReturnComment">A copy of this element.</__Comment>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteIndexerExpression indexerExpression = new LiteIndexerExpression();
			indexerExpression.CloneDataFrom(this, options);
			return indexerExpression;
		}
		//@Comments: <__Comment category="Comment::SummaryComment::" ElemName="summary">Translates source tree elements into its corresponding metadata counterparts.</__Comment>
		//@Comments: <__Comment category="Comment::ParameterComment" ParamName="resolver">An instance of the <see cref="(ISourceTreeResolver)" /> class.</__Comment>
		//@Comments: <__Comment category="Comment::ReturnsComment">The underlying <b>IndexerExpression</b></__Comment>
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if(resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		//@Comments: <__Comment category="Comment::SummaryComment::" ElemName="summary">Serializes a language element.</__Comment>
		//@Comments: <__Comment category="Comment::ParameterComment" ParamName="writer">The <see cref="BinaryWriter"></see> to use for storing the language element.</__Comment>
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			// Stream order is flag, source, arguments; ReadData must read in exactly this order.
			writer.Write(_IsExclamationOperator);
			Write(writer, _Source);
			// Uses the lazy getter, so writing always stores a list, even an empty one, and
			// creates it on the node as a side effect.
			Write(writer, ArgumentsList);
		}
		//@Comments: <__Comment category="Comment::SummaryComment::" ElemName="summary">Deserializes a language element.</__Comment>
		//@Comments: <__Comment category="Comment::ParameterComment" ParamName="reader">The <see cref="BinaryReader"></see> to use for restoring the language element.</__Comment>
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			_IsExclamationOperator = reader.ReadBoolean();
			SetSource((LiteExpression)Read(reader, FirstSourceFile));
			// Reads into the field in place, filling the argument collection from the stream.
			ReadElements(ref _ArgumentsList, reader, FirstSourceFile);
		}
		private LiteExpressionCollection ArgumentsList {
			get {
				if(_ArgumentsList == null)
					_ArgumentsList = new LiteExpressionCollection();
				return _ArgumentsList;
			}
		}
		public override LanguageElementType ElementType { 
			get {
				return LanguageElementType.IndexerExpression;
			}
		}
		public override int ImageIndex { 
			get {
				return 101;
			}
		}
		//@Comment: <__Comment category="Comment::SummaryComment::" ElemName="summary">Returns the arguments to the Indexer Expression.</__Comment>
		//--- DevExpress::CodeRush::StructuralParser::LiteIndexerExpression.Arguments
		public IExpressionCollection Arguments { 
			get {
				// A node with no list returns a shared empty collection, never null, so callers
				// need no null check.
				if(_ArgumentsList == null)
					return EmptyLiteElements.EmptyIExpressionCollection;
				return _ArgumentsList;
			}
		}
		//@Comment: <__Comment category="Comment::SummaryComment::" ElemName="summary">In Construct IIndexAccessExpression: source[argument1,...], where 'argument(s)' is index field, which must be of type convertible to Int.</__Comment>
		//--- DevExpress::CodeRush::StructuralParser::LiteIndexerExpression.Source
		public IExpression Source { 
			get {
				return _Source;
			}
		}
		//@Comment: <__Comment category="Comment::DevExpress::CodeRush::PrivateComment" PrivateField="62195">Convenience alias for a class implementing IIndexerExpression</__Comment>
		//--- IWithArguments.Args
		IExpressionCollection IWithArguments.Args { 
			get {
				return Arguments;
			}
		}
		//@Comment: <__Comment category="Comment::SummaryComment::" ElemName="summary">Specifies an exclamation operator was used.
		//</__Comment>
		//--- DevExpress::CodeRush::StructuralParser::LiteIndexerExpression.IsExclamationOperator
		public bool IsExclamationOperator { 
			get {
				return _IsExclamationOperator;
			}
			set {
				_IsExclamationOperator = value;
			}
		}
		//@Comment: <__Comment category="Comment::SummaryComment::" ElemName="summary">Specifies an exclamation operator was used.
		//</__Comment>
		//--- DevExpress::CodeRush::StructuralParser::LiteIndexerExpression.IsExclamationOperator
		bool IIndexerExpression.IsExclamationOperator { 
			get {
				return IsExclamationOperator;
			}
		}
	}
}
