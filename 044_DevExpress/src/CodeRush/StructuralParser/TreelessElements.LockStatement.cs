/*
 * Models a C# lock statement as one locked expression plus a list of body children. SetExpression
 * is the one path that stores the expression and makes this statement its parent. The constructor,
 * cloning, replacement and deserialization all go through it. The child list is created lazily by
 * AddChild, cloning or reading, and CodeChildren substitutes a shared empty collection while it is
 * null. Serialization writes the expression before the children, and ReadData reads them back in
 * that order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	using System.Linq;

	#region LiteLockStatement
	[
	Serializable
	]
	class LiteLockStatement : LiteStatement, ILockStatement {
		#region Members
		private LiteExpression _Expression;
		private IElementCollection _ChildrenList;
		#endregion

		public LiteLockStatement()
			: base() {
		}


		/// <summary>
		/// Passing null is allowed and leaves the statement without an expression.
		/// </summary>
		public LiteLockStatement(LiteExpression expression)
			: this() {
			SetExpression(expression);
		}
		#region Language Hierarchy

		#region ASTNode
		protected override void Accept(IElementVisitor visitor) {
			if (_Expression != null)
				visitor.Visit(_Expression);
			if (_ChildrenList != null)
				LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
		}
		protected override System.Collections.Generic.IEnumerable<IElement> GetAllChildren() {
			if (_Expression != null)
				yield return _Expression;
			if (_ChildrenList != null)
				foreach (IElement value in _ChildrenList)
					yield return value;
		}
		#endregion

		#region LiteElement methods
		/// <summary>
		/// A null source returns before any copying, and a source of another type contributes only
		/// base data. The expression is cloned and attached through SetExpression so its parent is
		/// this statement. The children list is deep-cloned and reparented with SetParent.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteLockStatement))
				return;
			LiteLockStatement lockStatement = (LiteLockStatement)source;
			#region _Expression
			if (lockStatement._Expression != null) {
				SetExpression(lockStatement._Expression.Clone(options) as LiteExpression);
			}
			#endregion
			#region _ChildrenList
			if (lockStatement._ChildrenList != null) {
				_ChildrenList = lockStatement._ChildrenList.DeepClone(options);
				SetParent(_ChildrenList);
			}
			#endregion
		}

		#endregion
		#region Children
		public override void AddChild(LiteElement element) {
			if (element == null)
				return;
			LiteElementHelper.AddElement(this, ChildrenList, element);
		}
		/// <summary>
		/// The expression is matched by reference, and the replacement is cast with as, so a
		/// replacement that is not a LiteExpression leaves the expression null; otherwise the body
		/// children are searched.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (_Expression == oldElement) {
				SetExpression(newElement as LiteExpression);
			} else if (LiteElementHelper.Contains(_ChildrenList, oldElement)) {
				LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
			}
		}
		#endregion

		#region SetProperties
		/// <summary>
		/// Null clears the expression without setting any parent link.
		/// </summary>
		public void SetExpression(LiteExpression expression) {
			_Expression = expression;
			if (_Expression != null)
				_Expression.SetParent(this);
		}
		#endregion

		#endregion
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteLockStatement result = new LiteLockStatement();
			result.CloneDataFrom(this, options);
			return result;
		}

		#region LiteElement overrides
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			// Casts the element read from the stream to LiteExpression and attaches it before the
			// children are read, matching WriteData's order.
			SetExpression((LiteExpression)LiteElement.Read(reader, FirstSourceFile));
			ReadElements<IElementCollection>(ref _ChildrenList, reader, FirstSourceFile);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			Write(writer, _Expression);
			Write(writer, _ChildrenList);
		}
		#endregion

		#region PrivateProperties
		private IElementCollection ChildrenList {
			get {
				if (_ChildrenList == null)
					_ChildrenList = new IElementCollection();
				return _ChildrenList;
			}
		}
		#endregion

		#region PublicProperties
		public override IElementCollection CodeChildren {
			get {
				if (_ChildrenList == null)
					return EmptyLiteElements.EmptyIElementCollection;
				return _ChildrenList;
			}
		}
		#region ILockStatement
		public IExpression Expression {
			get { return _Expression; }
		}
		#endregion
		public override LanguageElementType ElementType {
			get { return LanguageElementType.LockStatement; }
		}
		public override int ImageIndex {
			get { return 29; }
		}
		#endregion
	}
	#endregion
}
