/*
 * Represents a C# fixed statement as two owned lists: variable-declaration initializers and body
 * children. Both lists stay null until something is added, cloned or read. Until then the public
 * getters return shared empty collections, so reading never allocates. Visiting and child
 * enumeration walk the initializers first and then the children. Binary serialization writes the
 * children first and then the initializers, and ReadData must read them back in that same order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;

namespace DevExpress.CodeRush.StructuralParser {
	using System.Linq;

	#region LiteFixedStatement
	[
	Serializable
	]
	class LiteFixedStatement : LiteStatement, IFixedStatement {
		#region Members
		/// <summary>
		/// Null until first needed; AddInitializer creates it through InitializersList, and
		/// Initializers reports an empty collection in the meantime.
		/// </summary>
		private LiteVariableDeclarationStatementCollection _InitializersList;
		private IElementCollection _ChildrenList;
		#endregion

		public LiteFixedStatement()
			: base() {
		}

		#region Language Hierarchy

		#region ASTNode
		protected override void Accept(IElementVisitor visitor) {
			if (_InitializersList != null)
				LiteModelUtils.VisitNodeList(_InitializersList, visitor);
			if (_ChildrenList != null)
				LiteModelUtils.VisitNodeList(_ChildrenList, visitor);
		}
		protected override System.Collections.Generic.IEnumerable<IElement> GetAllChildren() {
			if (_InitializersList != null)
				foreach (IElement value in _InitializersList)
					yield return value;
			if (_ChildrenList != null)
				foreach (IElement value in _ChildrenList)
					yield return value;
		}
		#endregion

		#region LiteElement methods
		/// <summary>
		/// Returns before touching base data when source is null, and copies only the base data
		/// from a source of another element type. Each non-null list is deep-cloned, and SetParent
		/// is applied to the copy so it belongs to this statement rather than to the source.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteFixedStatement))
				return;
			LiteFixedStatement fixedStatement = (LiteFixedStatement)source;
			#region InitializersList
			if (fixedStatement._InitializersList != null) {
				_InitializersList = fixedStatement._InitializersList.DeepClone(options) as LiteVariableDeclarationStatementCollection;
				SetParent(_InitializersList);
			}
			#endregion
			#region ChildrenList
			if (fixedStatement._ChildrenList != null) {
				_ChildrenList = fixedStatement._ChildrenList.DeepClone(options);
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
		/// Searches the initializers first, then the body children; an oldElement found in neither
		/// list leaves the statement unchanged.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (LiteElementHelper.Contains(_InitializersList, oldElement)) {
				LiteElementHelper.Replace(_InitializersList, oldElement, newElement);
			} else if (LiteElementHelper.Contains(_ChildrenList, oldElement)) {
				LiteElementHelper.Replace(_ChildrenList, oldElement, newElement);
			}
		}
		public void AddInitializer(LiteVariableDeclarationStatement initializer) {
			if (initializer == null)
				return;
			LiteElementHelper.AddElement(this, InitializersList, initializer);
		}
		public void RemoveInitializer(LiteVariableDeclarationStatement initializer) {
			LiteElementHelper.RemoveElement(_InitializersList, initializer);
		}
		#endregion

		#endregion
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteFixedStatement result = new LiteFixedStatement();
			result.CloneDataFrom(this, options);
			return result;
		}

		#region PrivateProperties
		/// <summary>
		/// Creates the list on first write access, while CodeChildren reads the field directly and
		/// so leaves it null.
		/// </summary>
		private IElementCollection ChildrenList {
			get {
				if (_ChildrenList == null)
					_ChildrenList = new IElementCollection();
				return _ChildrenList;
			}
		}
		private LiteVariableDeclarationStatementCollection InitializersList {
			get {
				if (_InitializersList == null)
					_InitializersList = new LiteVariableDeclarationStatementCollection();
				return _InitializersList;
			}
		}
		#endregion

		#region LiteElement overrides
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			// Reads in the same order WriteData writes, children then initializers; changing the
			// order on only one side would load each stored list into the wrong field.
			ReadElements<IElementCollection>(ref _ChildrenList, reader, FirstSourceFile);
			ReadElements<LiteVariableDeclarationStatementCollection>(ref _InitializersList, reader, FirstSourceFile);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			Write(writer, _ChildrenList);
			Write(writer, _InitializersList);
		}
		#endregion

		#region PublicProperties
		/// <summary>
		/// For a fixed statement with one pointer declaration and a two-statement body, this
		/// returns the two body statements; the declaration appears only in Initializers.
		/// </summary>
		public override IElementCollection CodeChildren {
			get {
				if (_ChildrenList == null)
					return EmptyLiteElements.EmptyIElementCollection;
				return _ChildrenList;
			}
		}
		#region IFixedStatement
		public IVariableDeclarationStatementCollection Initializers {
			get {
				if (_InitializersList == null)
					return EmptyLiteElements.EmptyIVariableDeclarationStatementCollection;
				return _InitializersList;
			}
		}
		#endregion
		public override LanguageElementType ElementType {
			get { return LanguageElementType.FixedStatement; }
		}
		public override int ImageIndex {
			get { return 65; }
		}
		#endregion
	}
	#endregion
}
