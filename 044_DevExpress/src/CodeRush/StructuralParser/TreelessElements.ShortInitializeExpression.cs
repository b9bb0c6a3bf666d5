/*
 * Represents a short initializer expression that holds only an ordered list of argument
 * expressions. The list is created on the first AddArgument, a clone or a read. While it is null,
 * Arguments and its IWithArguments.Args alias return a shared empty collection. Cloning
 * deep-copies the arguments and reparents them, and the binary form is the base data followed by
 * the argument list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Collections;

namespace DevExpress.CodeRush.StructuralParser {
	using System.Linq;

	#region LiteShortInitializeExpression

	[
	Serializable
	]
	class LiteShortInitializeExpression : LiteExpression, IShortInitializeExpression {
		#region Members
		private LiteExpressionCollection _ArgumentsList;
		#endregion
		public LiteShortInitializeExpression()
			: base() {
		}

		#region Language Hierarchy

		#region ASTNode
		protected override void Accept(IElementVisitor visitor) {
			if (_ArgumentsList != null)
				LiteModelUtils.VisitNodeList(_ArgumentsList, visitor);
		}
		protected override System.Collections.Generic.IEnumerable<IElement> GetAllChildren() {
			if (_ArgumentsList != null)
				foreach (IElement value in _ArgumentsList)
					yield return value;
		}
		#endregion

		#region LiteElement methods
		/// <summary>
		/// A null source returns at once, and a source of another type contributes only its base
		/// data. The cloned list is reparented to this expression through SetParent.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteShortInitializeExpression))
				return;
			LiteShortInitializeExpression shortInitializeExpression = (LiteShortInitializeExpression)source;
			#region ArgumentsList
			if (shortInitializeExpression._ArgumentsList != null) {
				_ArgumentsList = shortInitializeExpression._ArgumentsList.DeepClone(options) as LiteExpressionCollection;
				SetParent(_ArgumentsList);
			}
			#endregion
		}
		/// <summary>
		/// Resolution yields null for this expression whatever resolver is passed, including null.
		/// </summary>
		public override IElement Resolve(ISourceTreeResolver resolver) {
			return null;
		}
		/// <summary>
		/// An oldElement that is not in the argument list is ignored, including when the list was
		/// never created.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			#region ArgumentsList
			if (LiteElementHelper.Contains(_ArgumentsList, oldElement))
				LiteElementHelper.Replace(_ArgumentsList, oldElement, newElement);
			#endregion
		}
		#endregion

		#region Children
		/// <summary>
		/// Null arguments are dropped, and the first accepted argument creates the list through
		/// ArgumentsList.
		/// </summary>
		public void AddArgument(LiteExpression argument) {
			if (argument == null)
				return;
			LiteElementHelper.AddElement(this, ArgumentsList, argument);
		}
		public void RemoveArgument(LiteExpression argument) {
			LiteElementHelper.RemoveElement(_ArgumentsList, argument);
		}
		#endregion

		#endregion
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteShortInitializeExpression result = new LiteShortInitializeExpression();
			result.CloneDataFrom(this, options);
			return result;
		}

		#region LiteElement overrides
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			Write(writer, _ArgumentsList);
		}
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			// Must stay in step with WriteData, which writes only the argument list after the base
			// data.
			ReadElements<LiteExpressionCollection>(ref _ArgumentsList, reader, FirstSourceFile);
		}
		#endregion

		#region PrivateProperties
		private LiteExpressionCollection ArgumentsList {
			get {
				if (_ArgumentsList == null)
					_ArgumentsList = new LiteExpressionCollection();
				return _ArgumentsList;
			}
		}
		#endregion

		#region PublicProperties
		public override LanguageElementType ElementType {
			get { return LanguageElementType.ShortInitializeExpression; }
		}
		public override int ImageIndex {
			get { return 18; }
		}
		public bool IsGeneric { get { return false; } }
		#endregion
		#region IWithArguments Members

		public IExpressionCollection Arguments {
			get {
				if (_ArgumentsList == null)
					return EmptyLiteElements.EmptyIExpressionCollection;
				return _ArgumentsList;
			}
		}

		/// <summary>
		/// Forwards to Arguments, so both views share the same empty-collection handling.
		/// </summary>
		IExpressionCollection IWithArguments.Args {
			get { return Arguments; }
		}

		#endregion
	}
	#endregion
}
