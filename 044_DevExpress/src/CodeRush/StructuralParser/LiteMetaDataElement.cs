/*
 * Serves as the base for elements loaded from meta-data, giving them binary serialization and
 * stubbing out source-location features. The static Write puts a one-byte None tag in place of a
 * null element and hands any other element to its own Write. Read reverses this: it reads the tag,
 * creates an instance through the registry, then reads the name and the element's own data. Child
 * collections are read as a count, a collection-kind byte and that many tagged elements.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	abstract class LiteMetaDataElement : LiteElement, IMetaDataElement {
		public LiteMetaDataElement() {
		}
		static LiteMetaDataElement CreateInstance(LiteMetaDataElementType elementType) {
			return LiteMetaDataElementRegistry.CreateInstance(elementType);
		}
		static LiteMetaDataElementType ReadElementType(BinaryReader reader) {
			// The tag takes one byte, matching the byte cast used when the type is written.
			return (LiteMetaDataElementType)reader.ReadByte();
		}
		protected override void WriteElementType(LiteElement element, BinaryWriter writer) {
			writer.Write((byte)LiteMetaDataElementRegistry.GetMetaDataElementType(element));
		}
		protected override void ReadElements<T>(ref T collection, BinaryReader reader) {
			int count = reader.ReadInt32();
			// For a zero count nothing more is read, and the collection is left as passed in.
			if (count == 0)
				return;
			CollectionType colectionType = (CollectionType)reader.ReadByte();
			// The registry builds the collection from the kind byte, sized by the count, and the
			// as cast yields null if the result is not a T.
			collection = LiteCollectionRegistry.CreateInstance(colectionType, count) as T;
			for (int i = 0; i < count; i++) {
				LiteMetaDataElement element = Read(reader);
				LiteElementHelper.AddElement(this, (IList)collection, element);
			}
		}
		#region Not supported in meta-data
		/// <summary>
		/// Meta-data has no source text, so location changes are ignored.
		/// </summary>
		public override void AddLocation(SourceFile file, TextRange range, TextRange nameRange) {
		}
		public override void RemoveLocation(SourceFile file) {
		}
		public override void RemoveLocationAt(int index) {
		}
		#endregion
		#region Serialization Support
		public static void Write(BinaryWriter writer, LiteMetaDataElement element) {
			// A null element is stored as the None tag alone, which Read turns back into null.
			if (element == null) {
				writer.Write((byte)LiteMetaDataElementType.None);
				return;
			}
			element.Write(writer);
		}
		public static LiteMetaDataElement Read(BinaryReader reader) {
			LiteMetaDataElementType elementType = ReadElementType(reader);
			if (elementType == LiteMetaDataElementType.None)
				return null;
			LiteMetaDataElement element = CreateInstance(elementType);
			// The name is read before ReadData, so the serialized form must hold the name right
			// after the tag and ahead of the element data.
			element.Name = ReadElementName(reader);
			element.ReadData(reader);
			return element;
		}
		#endregion
		#region File support
		/// <summary>
		/// Meta-data elements report no file, empty ranges and shared empty collections rather than
		/// null collections.
		/// </summary>
		public override ISourceFile FirstFile { get { return null; } }
		public override TextRange FirstRange { get { return SourceRange.Empty; } }
		public override ISourceFileCollection Files { get { return EmptyLiteElements.EmptyISourceFileCollection; } }
		public override TextRange FirstNameRange { get { return SourceRange.Empty; } }
		public override ITextRangeCollection NameRanges { get { return EmptyLiteElements.EmptyTextRangeCollection; } }
		public override ITextRangeCollection Ranges { get { return EmptyLiteElements.EmptyTextRangeCollection; } }
		#endregion File support
	}
}
