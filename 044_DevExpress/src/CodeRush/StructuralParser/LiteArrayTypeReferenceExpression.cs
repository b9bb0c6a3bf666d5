/*
 * Models an array type reference: an element (base) type, an optional list of bound expressions
 * and a rank. The rank is stored independently of the bounds, so a node built with rank 2 and no
 * bounds reports Rank 2 and an empty ArrayBounds. Unlike the other node types here, SetBaseType
 * ignores null, so neither a null replacement nor a null read can clear an existing base type.
 * Serialization writes the base type, then the bounds, then the rank as a UInt16, and ReadData
 * reads them back in the same order.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;

#endregion

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	class LiteArrayTypeReferenceExpression : LiteTypeReferenceExpression {
		#region Fields
		LiteTypeReferenceExpression _BaseType;
		LiteExpressionCollection _ArrayBoundsList;
		ushort _Rank;
		#endregion
		#region Constructor(s)
		public LiteArrayTypeReferenceExpression() {
		}
		public LiteArrayTypeReferenceExpression(LiteTypeReferenceExpression baseType, ushort rank) {
			this._Rank = rank;
			SetBaseType(baseType);
		}
		/// <summary>
		/// Bounds are attached before the base type; each bound gets this node as its parent.
		/// </summary>
		public LiteArrayTypeReferenceExpression(LiteTypeReferenceExpression baseType, ushort rank, LiteExpression[] bounds) {
			this._Rank = rank;
			SetBounds(bounds);
			SetBaseType(baseType);
		}
		#endregion
		/// <summary>
		/// A newElement that is not a LiteTypeReferenceExpression becomes null through the as cast;
		/// SetBaseType then returns early, so the old base type stays in place. Only members of the
		/// bounds list are otherwise replaced.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if(this._BaseType == oldElement) {
				SetBaseType(newElement as LiteTypeReferenceExpression);
				return;
			}
			if(LiteElementHelper.Contains(this._ArrayBoundsList, oldElement))
				LiteElementHelper.Replace(this._ArrayBoundsList, oldElement, newElement);
		}
		#region Overriden Members
		protected override void Accept(IElementVisitor visitor) {
			if(_BaseType != null)
				visitor.Visit(_BaseType);
			if(this._ArrayBoundsList != null)
				LiteModelUtils.VisitNodeList(this._ArrayBoundsList, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if(_BaseType != null)
				yield return _BaseType;
			if(this._ArrayBoundsList != null)
				foreach(IElement element in this._ArrayBoundsList)
					yield return element;
		}
		#region SetBounds
		/// <summary>
		/// A null or empty array adds nothing and leaves the list uncreated. Otherwise, every bound
		/// is appended and then re-parented to this node.
		/// </summary>
		protected void SetBounds(LiteExpression[] bounds) {
			if(bounds == null || bounds.Length == 0)
				return;
			ArrayBoundsList.AddRange(bounds);
			for(int i = 0; i < bounds.Length; i++)
				bounds[i].SetParent(this);
		}
		#endregion
		#region SetBaseType
		/// <summary>
		/// Null is ignored, so the field keeps its previous value instead of being cleared.
		/// </summary>
		protected void SetBaseType(LiteTypeReferenceExpression baseType) {
			if(baseType == null)
				return;
			this._BaseType = baseType;
			this._BaseType.SetParent(this);
		}
		#endregion
		#region CloneDataFrom
		/// <summary>
		/// The rank is copied as a plain value, while the base type and the bounds list are cloned
		/// with the same options so the copy owns its own children.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			if(!(source is LiteArrayTypeReferenceExpression))
				return;
			LiteArrayTypeReferenceExpression typedSource = (LiteArrayTypeReferenceExpression)source;
			this._Rank = typedSource._Rank;
			if(typedSource._BaseType != null)
				SetBaseType(typedSource._BaseType.Clone(options) as LiteTypeReferenceExpression);
			if(typedSource._ArrayBoundsList != null) {
				this._ArrayBoundsList = typedSource._ArrayBoundsList.DeepClone(options) as LiteExpressionCollection;
				this.SetParent(this._ArrayBoundsList);
			}
		}
		#endregion
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteArrayTypeReferenceExpression lite = new LiteArrayTypeReferenceExpression();
			lite.CloneDataFrom(this, options);
			return lite;
		}
		#region Resolve
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if(resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		#endregion
		#region AddTypeArgument
		/// <summary>
		/// Overridden with an empty body, so any type argument passed to an array type reference is
		/// discarded.
		/// </summary>
		public override void AddTypeArgument(ITypeReferenceExpression argument) {
		}
		#endregion
		#region WriteData
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			Write(writer, this._BaseType);
			Write(writer, this._ArrayBoundsList);
			// The rank is written last as two bytes and read back with ReadUInt16 at the end of
			// ReadData.
			writer.Write(this._Rank);
		}
		#endregion
		#region ReadData
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			SetBaseType((LiteTypeReferenceExpression)LiteElement.Read(reader, this.FirstSourceFile));
			this.ReadElements(ref _ArrayBoundsList, reader, this.FirstSourceFile);
			this._Rank = reader.ReadUInt16();
		}
		#endregion
		#endregion
		/// <summary>
		/// Lazily creates the bounds list; only SetBounds uses it, so the ArrayBounds getter never
		/// allocates.
		/// </summary>
		LiteExpressionCollection ArrayBoundsList {
			get {
				if(this._ArrayBoundsList == null)
					this._ArrayBoundsList = new LiteExpressionCollection();
				return this._ArrayBoundsList;
			}
		}
		#region ITypeReferenceExpression Members
		public override ITypeReferenceExpression BaseType { get { return _BaseType; } }
		public override int Rank { get { return _Rank; } }
		public override IExpressionCollection ArrayBounds { get { return (this._ArrayBoundsList != null) ? this._ArrayBoundsList : EmptyLiteElements.EmptyIExpressionCollection; } }
		public override bool IsArrayType { get { return true; } }
		public override TypeReferenceType TypeReferenceType { get { return TypeReferenceType.Array; } }
		/// <summary>
		/// With a base type, the range is the union of the base type's first range and this node's
		/// first name range, covering both the element type and this node's own name. Without a
		/// base type, it is just this node's first name range.
		/// </summary>
		public override TextRange FirstRange {
			get {
				if(BaseType != null)
					return TextRange.Union(BaseType.FirstRange, this.FirstNameRange);
				return this.FirstNameRange;
			}
		}
		#endregion
	}
}
