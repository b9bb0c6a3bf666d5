/*
 * Represents a using declaration as a lightweight statement with at most one child, a namespace
 * reference. SetNamespaceReference stores the child and makes this statement its parent, and
 * cloning, child replacement and deserialization all go through it. Visiting, child enumeration
 * and serialization all work on that one field, and the statement reports no text ranges of its
 * own.
 */
namespace DevExpress.CodeRush.StructuralParser {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.IO;

	[Serializable]
	internal class LiteUsingDeclarationStatement : LiteStatement, IUsingDeclarationStatement {
		#region Fields
		LiteNamespaceReference _NamespaceReference;
		#endregion
		protected override void Accept(IElementVisitor visitor) {
			if (_NamespaceReference != null)
				visitor.Visit(_NamespaceReference);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if (_NamespaceReference != null)
				yield return _NamespaceReference;
		}
		/// <summary>
		/// Base data is copied first. The reference is cloned only when the source is the same type
		/// and holds one; otherwise the clone's reference is left as it was.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteUsingDeclarationStatement))
				return;
			LiteUsingDeclarationStatement usingDeclaration = (LiteUsingDeclarationStatement)source;
			if (usingDeclaration._NamespaceReference != null)
				SetNamespaceReference(usingDeclaration._NamespaceReference.Clone(options) as LiteNamespaceReference);
		}
		/// <summary>
		/// Only the held reference is matched, by reference equality; a newElement that is not a
		/// LiteNamespaceReference clears the field.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (_NamespaceReference == oldElement)
				SetNamespaceReference(newElement as LiteNamespaceReference);
		}
		public LiteUsingDeclarationStatement() {
		}

		public LiteUsingDeclarationStatement(LiteNamespaceReference expression) {
			SetNamespaceReference(expression);
		}
		/// <summary>
		/// A null argument clears the reference; a non-null one is re-parented to this statement.
		/// </summary>
		public void SetNamespaceReference(LiteNamespaceReference expression) {
			_NamespaceReference = expression;
			if (_NamespaceReference != null)
				_NamespaceReference.SetParent(this);
		}

		#region Clone
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			var clone = new LiteUsingDeclarationStatement();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		#endregion
		#region Serialization
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			// Must read in the same order WriteData writes: base data first, then the reference.
			SetNamespaceReference((LiteNamespaceReference)LiteElement.Read(reader, FirstSourceFile));
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			LiteElement.Write(writer, _NamespaceReference);
		}
		#endregion
		#region IUsingDeclarationStatement
		public INamespaceReference NamespaceReference { get { return _NamespaceReference; } }
		#endregion
		public override LanguageElementType ElementType { get { return LanguageElementType.UsingDeclarationStatement; } }
		public override int ImageIndex { get { return 58; } }
		/// <summary>
		/// The statement exposes no text ranges: the range collection is empty and FirstRange is
		/// TextRange.Empty.
		/// </summary>
		public override ITextRangeCollection Ranges { get { return EmptyLiteElements.EmptyTextRangeCollection; } }

		public override TextRange FirstRange { get { return TextRange.Empty; } }
	}

}
