/*
 * Represents a method call as a tree node that owns a source expression and an optional list of
 * argument expressions. Every path that installs the source goes through SetSource, which gives
 * the child its parent link. The argument list is created lazily on the first added argument.
 * Visiting and child enumeration both take the source first and then the arguments in list order.
 * Cloning copies both children, and ReadData must read fields in the same order that WriteData
 * writes them.
 */
namespace DevExpress.CodeRush.StructuralParser {
	using System;
	using System.ComponentModel;
	using System.IO;
	using System.Collections.Generic;

	[Serializable]
	internal class LiteMethodCallExpression : LiteExpression, IMethodCallExpression {
		LiteExpression _Source;
		LiteExpressionCollection _ArgumentsList;

		public LiteMethodCallExpression() : base() {
		}
		public LiteMethodCallExpression(LiteExpression source) : base() {
			SetSource(source);
		}
		protected override void Accept(IElementVisitor visitor) {
			if (_Source != null)
				visitor.Visit(_Source);
			if (_ArgumentsList != null)
				LiteModelUtils.VisitNodeList(_ArgumentsList, visitor);
		}

		protected override IEnumerable<IElement> GetAllChildren() {
			if(_Source != null)
				yield return _Source;
			if(_ArgumentsList != null)
				foreach(IElement item in _ArgumentsList)
					yield return item;
		}

		/// <summary>
		/// Assigns the source and points its parent at this node. A null value clears the source
		/// without error.
		/// </summary>
		protected void SetSource(LiteExpression source) {
			_Source = source;
			if(_Source == null)
				return;
			_Source.SetParent(this);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteMethodCallExpression))
				return;
			LiteMethodCallExpression methodCallSource = (LiteMethodCallExpression)source;
			if (methodCallSource._Source != null)
				SetSource(methodCallSource._Source.Clone(options) as LiteExpression);
			if (methodCallSource._ArgumentsList != null) {
				_ArgumentsList = ((NodeList)methodCallSource._ArgumentsList).DeepClone(options) as LiteExpressionCollection;
				SetParent(_ArgumentsList);
			}
		}
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if (resolver == null)
				return null;
			return resolver.Resolve((IMethodCallExpression)this);
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			// The source is checked first. An element that is neither the source nor in the
			// argument list is left alone.
			if(_Source == oldElement) {
				SetSource(newElement as LiteExpression);
				return;
			}
			if(LiteElementHelper.Contains(_ArgumentsList, oldElement))
				LiteElementHelper.Replace(_ArgumentsList, oldElement, newElement);
		}
		public void AddArgument(LiteExpression argument) {
			// Null arguments are ignored, and ArgumentsList creates the collection on first use.
			if(argument == null)
				return;
			LiteElementHelper.AddElement(this, ArgumentsList, argument);
		}
		public void RemoveArgument(LiteExpression argument) {
			LiteElementHelper.RemoveElement(_ArgumentsList, argument);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteMethodCallExpression result = new LiteMethodCallExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
			// The source is written before the arguments and ReadData reads them back in this
			// order, so the two methods must change together.
			LiteElement.Write(writer, _Source);
			LiteElement.Write(writer, _ArgumentsList);
		}
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
			SetSource((LiteExpression)LiteElement.Read(reader, FirstSourceFile));
			ReadElements(ref _ArgumentsList, reader, FirstSourceFile);
		}
		LiteExpressionCollection ArgumentsList {
			get {
				if(_ArgumentsList == null)
					_ArgumentsList = new LiteExpressionCollection();
				return _ArgumentsList;
			}
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.MethodCallExpression; }
		}
		public override int ImageIndex {
			get { return 93; }
		}
		public IExpression Source {
			get { return _Source; }
		}
		public override string Name {
			get {
				// The call's name is the source expression's name, or empty when there is no
				// source. Assignments have no effect.
				if(Source != null)
					return Source.Name;
				return string.Empty;
			}
			set { }
		}
		public bool IsGeneric {
			get { return TypeArguments != null && TypeArguments.Count > 0; }
		}
		public ITypeReferenceExpressionCollection TypeArguments {
			get {
				// Type arguments come only from a LiteGenericExpression source. For example, such
				// a source with one type argument gives Count 1 and IsGeneric true, while any
				// other source gives the shared empty collection.
				if(Source != null && Source is LiteGenericExpression)
					return (Source as LiteGenericExpression).TypeArguments;
				return EmptyLiteElements.EmptyITypeReferenceExpressionCollection;
			}
		}
		public int TypeArity { get { return 0; } }
		public IExpressionCollection Arguments {
			get {
				// Returns the shared empty collection instead of null when no argument was added,
				// so callers can enumerate without a null check.
				if(_ArgumentsList == null)
					return EmptyLiteElements.EmptyIExpressionCollection;
				return _ArgumentsList;
			}
		}
		IExpressionCollection IWithArguments.Args { get { return Arguments; } }
	}
}
