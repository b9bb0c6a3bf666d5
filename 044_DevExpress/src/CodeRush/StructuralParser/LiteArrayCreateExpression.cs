/*
 * Models an array creation expression with up to three kinds of children: a base type reference,
 * an ordered list of dimension expressions and an optional initializer. The two single children
 * are attached through SetBaseType and SetInitializer, which set their parent to this node. The
 * dimension list is created lazily by the private DimensionsList property when the first dimension
 * is added. Accept and GetAllChildren both walk the children in the same order (base type,
 * dimensions, initializer), and WriteData and ReadData must serialize them in that order as well.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

#endregion

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	class LiteArrayCreateExpression : LiteExpression, IArrayCreateExpression {
		#region Fields
		LiteTypeReferenceExpression _BaseType;
		/// <summary>
		/// Stays null until a dimension is added or a list is cloned or read; the public Dimensions
		/// property substitutes a shared empty collection, so callers never receive null.
		/// </summary>
		LiteExpressionCollection _DimensionsList;
		LiteArrayInitializerExpression _Initializer;
		#endregion
		#region Constructor(s)
		public LiteArrayCreateExpression() {
		}
		public LiteArrayCreateExpression(LiteTypeReferenceExpression baseType, LiteArrayInitializerExpression initializer) {
			SetBaseType(baseType);
			SetInitializer(initializer);
		}
		#endregion
		/// <summary>
		/// Checks the base type, then the dimension list, then the initializer, and stops at the
		/// first match; if nothing matches, the node is unchanged. For the base type and the
		/// initializer, a newElement of the wrong type becomes null through the as cast.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if(this._BaseType == oldElement) {
				SetBaseType(newElement as LiteTypeReferenceExpression);
				return;
			}
			if(LiteElementHelper.Contains(this._DimensionsList, oldElement)) {
				LiteElementHelper.Replace(this._DimensionsList, oldElement, newElement);
				return;
			}
			if(this._Initializer == oldElement)
				SetInitializer(newElement as LiteArrayInitializerExpression);
		}
		
		#region Overriden Members
		protected override void Accept(IElementVisitor visitor) {
			if(_BaseType != null)
				visitor.Visit(_BaseType);
			if(this._DimensionsList != null)
				LiteModelUtils.VisitNodeList(this._DimensionsList, visitor);
			if(_Initializer != null)
				visitor.Visit(_Initializer);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if(_BaseType != null)
				yield return _BaseType;
			if(this._DimensionsList != null)
				foreach(IElement element in this._DimensionsList)
					yield return element;
			if(_Initializer != null)
				yield return _Initializer;
		}
		#region SetBaseType
		protected void SetBaseType(LiteTypeReferenceExpression baseType) {
			this._BaseType = baseType;
			if(this._BaseType == null)
				return;
			this._BaseType.SetParent(this);
		}
		#endregion
		#region SetInitializer
		protected void SetInitializer(LiteArrayInitializerExpression initializer) {
			this._Initializer = initializer;
			if(this._Initializer == null)
				return;
			this._Initializer.SetParent(this);
		}
		#endregion
		#region CloneDataFrom
		/// <summary>
		/// Base data is copied first, then the base type and initializer are cloned with the same
		/// options, and finally the dimension list is deep-cloned, so the copy shares no children
		/// with the source.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			if(!(source is LiteArrayCreateExpression))
				return;
			LiteArrayCreateExpression typedSource = (LiteArrayCreateExpression)source;
			if(typedSource._BaseType != null)
				SetBaseType(typedSource._BaseType.Clone(options) as LiteTypeReferenceExpression);
			if(typedSource._Initializer != null)
				SetInitializer(typedSource._Initializer.Clone(options) as LiteArrayInitializerExpression);
			if(typedSource._DimensionsList != null) {
				this._DimensionsList = typedSource._DimensionsList.DeepClone(options) as LiteExpressionCollection;
				this.SetParent(this._DimensionsList);
			}
		}
		#endregion
		#region Resolve
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if(resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		#endregion
		#region WriteData
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			Write(writer, this._BaseType);
			Write(writer, this._DimensionsList);
			Write(writer, this._Initializer);
		}
		#endregion
		#region ReadData
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			SetBaseType((LiteTypeReferenceExpression)LiteElement.Read(reader, this.FirstSourceFile));
			// The field is passed by ref so the call can assign the list it reads.
			this.ReadElements(ref _DimensionsList, reader, this.FirstSourceFile);
			SetInitializer((LiteArrayInitializerExpression)LiteElement.Read(reader, this.FirstSourceFile));
		}
		#endregion
		#endregion
		#region AddDimension/RemoveDimension
		/// <summary>
		/// Creates the collection on first access; only AddDimension goes through here, so reading
		/// Dimensions never allocates.
		/// </summary>
		LiteExpressionCollection DimensionsList {
			get {
				if(this._DimensionsList == null)
					this._DimensionsList = new LiteExpressionCollection();
				return this._DimensionsList;
			}
		}
		public void AddDimension(LiteExpression dimension) {
			// Null dimensions are ignored rather than added.
			if(dimension == null)
				return;
			LiteElementHelper.AddElement(this, DimensionsList, dimension);
		}
		/// <summary>
		/// Uses the field, not DimensionsList, so removing from a node that never had dimensions
		/// does not create an empty list.
		/// </summary>
		public void RemoveDimension(LiteExpression dimension) {
			LiteElementHelper.RemoveElement(this._DimensionsList, dimension);
		}
		#endregion
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			// Copying logic lives entirely in CloneDataFrom; Clone only supplies a fresh, empty
			// instance of the same type.
			LiteArrayCreateExpression lite = new LiteArrayCreateExpression();
			lite.CloneDataFrom(this, options);
			return lite;
		}
		#region IArrayCreateExpression Members
		public ITypeReferenceExpression BaseType { get { return _BaseType; } }
		public IExpressionCollection Dimensions { get { return (this._DimensionsList != null) ? this._DimensionsList : EmptyLiteElements.EmptyIExpressionCollection; } }
		public IArrayInitializerExpression Initializer { get { return _Initializer; } }
		#endregion
		#region IElement Members
		public override LanguageElementType ElementType { get { return LanguageElementType.ArrayCreateExpression; } }
		#endregion
		#region ICodeElement Members
		public override int ImageIndex { get { return 103; } }
		#endregion
	}
}
