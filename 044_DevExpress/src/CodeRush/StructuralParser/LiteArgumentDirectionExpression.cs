/*
 * Models an argument that carries a direction modifier around a single child expression, as one
 * node of a lightweight syntax tree. The constructor, ReplaceChild, CloneDataFrom and ReadData all
 * store the child through SetExpression, so the child's parent is always set to this node.
 * Visiting and child enumeration produce the child only when it is non-null. WriteData and
 * ReadData must keep the same order: base data first, then the direction as an Int32, then the
 * child element.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;

#endregion

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	class LiteArgumentDirectionExpression : LiteExpression, IArgumentDirectionExpression {
		#region Fields
		ArgumentDirection _Direction;
		LiteExpression _Expression;
		#endregion
		#region Constructor(s)
		/// <summary>
		/// Used by Clone, which then fills the empty node through CloneDataFrom.
		/// </summary>
		public LiteArgumentDirectionExpression() {
		}
		public LiteArgumentDirectionExpression(ArgumentDirection direction, LiteExpression expression) {
			this._Direction = direction;
			SetExpression(expression);
		}
		#endregion
		/// <summary>
		/// Only the single child is matched, by reference; any other oldElement leaves the node
		/// unchanged, and a newElement that is not a LiteExpression becomes null through the as
		/// cast, which clears the child.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if(this._Expression == oldElement)
				SetExpression((newElement as LiteExpression));
		}
		#region Overriden Members
		protected override void Accept(IElementVisitor visitor) {
			if(_Expression != null)
				visitor.Visit(_Expression);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if(_Expression != null)
				yield return _Expression;
		}
		#region SetExpression
		/// <summary>
		/// A null expression just clears the field; a non-null one is also re-parented to this
		/// node.
		/// </summary>
		protected void SetExpression(LiteExpression expression) {
			this._Expression = expression;
			if(this._Expression == null)
				return;
			this._Expression.SetParent(this);
		}
		#endregion
		#region CloneDataFrom
		/// <summary>
		/// Base data is copied first; a source of another type contributes only that base data. The
		/// child is cloned with the same options, so the copy gets its own subtree rather than
		/// sharing the source's child.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			if(!(source is LiteArgumentDirectionExpression))
				return;
			LiteArgumentDirectionExpression typedSource = (LiteArgumentDirectionExpression)source;
			this._Direction = typedSource._Direction;
			if(typedSource._Expression != null)
				SetExpression(typedSource._Expression.Clone(options) as LiteExpression);
		}
		#endregion
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteArgumentDirectionExpression lite = new LiteArgumentDirectionExpression();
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
		#region WriteData
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			writer.Write((int)this._Direction);
			Write(writer, this._Expression);
		}
		#endregion
		#region ReadData
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			// The Int32 is narrowed to a byte before the enum cast, so only its low byte survives;
			// for example, a stored 0x101 is read back as 1.
			this._Direction = (ArgumentDirection)((byte)reader.ReadInt32());
			// The child is read against this node's first source file and must come after the
			// direction, matching WriteData.
			SetExpression((LiteExpression)LiteElement.Read(reader, this.FirstSourceFile));
		}
		#endregion
		#endregion
		#region IArgumentDirectionExpression Members
		public ArgumentDirection Direction { get { return _Direction; } }
		public IExpression Expression { get { return _Expression; } }
		#endregion
		#region IElement Members
		public override LanguageElementType ElementType { get { return LanguageElementType.ArgumentDirectionExpression; } }
		#endregion
		#region ICodeElement Members
		public override int ImageIndex { get { return 98; } }
		#endregion
	}
}
