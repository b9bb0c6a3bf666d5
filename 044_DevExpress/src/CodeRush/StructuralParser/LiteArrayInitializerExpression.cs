/*
 * Models an array initializer as an ordered list of initializer expressions, which is the node's
 * only kind of child. The list is created lazily by the private InitializersList property when the
 * first initializer is added. Until then, the public Initializers property returns a shared empty
 * collection. Adding, removing and replacing entries go through LiteElementHelper, and cloning
 * deep-copies the whole list. Serialization writes the base data followed by the list, and
 * ReadData reads them back in the same order.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

#endregion

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	class LiteArrayInitializerExpression : LiteExpression, IArrayInitializerExpression {
		#region Fields
		/// <summary>
		/// Null until an initializer is added or a list is cloned or read.
		/// </summary>
		LiteExpressionCollection _InitializersList;
		#endregion
		#region Constructor(s)
		public LiteArrayInitializerExpression() {
		}
		#endregion
		/// <summary>
		/// Only AddInitializer uses this, so a list is allocated only when something is actually
		/// added.
		/// </summary>
		LiteExpressionCollection InitializersList {
			get {
				if(this._InitializersList == null)
					this._InitializersList = new LiteExpressionCollection();
				return this._InitializersList;
			}
		}
		/// <summary>
		/// Only members of the initializer list can be replaced; any other oldElement leaves the
		/// node unchanged.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if(LiteElementHelper.Contains(this._InitializersList, oldElement))
				LiteElementHelper.Replace(this._InitializersList, oldElement, newElement);
		}

		#region Overriden Members
		protected override void Accept(IElementVisitor visitor) {
			if(this._InitializersList != null)
				LiteModelUtils.VisitNodeList(this._InitializersList, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if(this._InitializersList != null)
				foreach(IElement element in this._InitializersList)
					yield return element;
		}
		#region CloneDataFrom
		/// <summary>
		/// Base data is copied first; a source of another type contributes nothing more. The list
		/// is deep-cloned with the same options, so the copy's entries are separate from the
		/// source's.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			if(!(source is LiteArrayInitializerExpression))
				return;
			LiteArrayInitializerExpression typedSource = (LiteArrayInitializerExpression)source;
			if(typedSource._InitializersList != null) {
				this._InitializersList = typedSource._InitializersList.DeepClone(options) as LiteExpressionCollection;
				this.SetParent(this._InitializersList);
			}
		}
		#endregion
		#region AddInitializer/RemoveInitializer
		public void AddInitializer(LiteExpression initializer) {
			// Null initializers are ignored.
			if(initializer == null)
				return;
			LiteElementHelper.AddElement(this, InitializersList, initializer);
		}
		/// <summary>
		/// Works on the field directly, so removing from a node with no list does not create one.
		/// </summary>
		public void RemoveInitializer(LiteExpression initializer) {
			LiteElementHelper.RemoveElement(this._InitializersList, initializer);
		}
		#endregion
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteArrayInitializerExpression lite = new LiteArrayInitializerExpression();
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
			Write(writer, this._InitializersList);
		}
		#endregion
		#region ReadData
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			// The field is passed by ref so the reader can assign the list it builds.
			this.ReadElements(ref _InitializersList, reader, this.FirstSourceFile);
		}
		#endregion
		#endregion
		#region IArrayInitializerExpression Members
		/// <summary>
		/// Returns the shared empty collection when no list exists, so callers can enumerate
		/// without a null check.
		/// </summary>
		public IExpressionCollection Initializers { get { return (this._InitializersList != null) ? this._InitializersList : EmptyLiteElements.EmptyIExpressionCollection; } }
		#endregion
		#region IElement Members
		public override LanguageElementType ElementType { get { return LanguageElementType.ArrayInitializerExpression; } }
		#endregion
		#region ICodeElement Members
		public override int ImageIndex { get { return 58; } }
		#endregion
	}
}
