/*
 * Base for elements that occupy a single location: one file and one name range, plus a flags byte
 * whose bit 0 marks a fake node. The location methods treat that single location as index 0. The
 * collection properties wrap the stored file or name range in a new one-item collection, or return
 * a shared empty one. Only the name range and flags are serialized; WriteData does not write the
 * file.
 */
using System;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
	[Serializable]
	abstract class LiteSolidElement : LiteElement {
		public LiteSolidElement() { }
		void ClearLocation() {
			// A cleared location is marked with -1 in every component of the name range.
			_NameRange = new TextRange(-1, -1, -1, -1);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteSolidElement))
				return;
			LiteSolidElement castSource = source as LiteSolidElement;
			_Flags = castSource._Flags;
			_File = castSource._File;
			_NameRange = castSource._NameRange.Clone();
		}
		[NonSerialized]
		ISourceFile _File;
		TextRange _NameRange;
		protected byte _Flags;
		internal void SetFile(SourceFile file) {
			_File = file;
		}
		public override void AddLocation(SourceFile file, TextRange range, TextRange nameRange) {
			_File = file;
			_NameRange = nameRange;
			// An empty name range falls back to the full range, which is not otherwise stored.
			if (nameRange.IsEmpty)
				_NameRange = range;
		}
		public override void RemoveLocation(SourceFile file) {
			// Only the element's own file clears the location; any other file is ignored.
			if (file != _File)
				return;
			RemoveLocationAt(0);
		}
		public override void RemoveLocationAt(int index) {
			// Index 0 is the only location, so any other index is ignored.
			if (index != 0)
				return;
			_File = null;
			ClearLocation();
		}
		public override void ReadData(BinaryReader reader) {
			_NameRange = ReadRange(reader);
			_Flags = reader.ReadByte();
		}
		public override void WriteData(BinaryWriter writer) {
			WriteRange(writer, _NameRange);
			writer.Write(_Flags);
		}
		#region Parser Internal
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetFakeFlag(bool isFakeNode) {
			LiteElementHelper.ChangeBit(ref _Flags, 0, isFakeNode);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool IsFakeNode {
			get { return LiteElementHelper.BitIsSet(_Flags, 0); }
		}
		#endregion
		internal SourceFile FirstSourceFile {
			get { return _File as SourceFile; }
		}
		public override ISourceFileCollection Files {
			get {
				if (_File == null)
					return EmptyLiteElements.EmptyISourceFileCollection;
				LiteSourceFileCollection result = new LiteSourceFileCollection();
				result.Add(_File);
				return result;
			}
		}
		public override ISourceFile FirstFile {
			get { return _File; }
		}
		public override ITextRangeCollection NameRanges {
			get {
				if (_NameRange.IsEmpty)
					return EmptyLiteElements.EmptyTextRangeCollection;
				TextRangeCollection result = new TextRangeCollection();
				result.Add(_NameRange);
				return result;
			}
		}
		public override TextRange FirstNameRange {
			get { return _NameRange; }
		}
		public override ITextRangeCollection Ranges {
			// The full range is never kept, so Ranges and FirstRange always report empty.
			get { return EmptyLiteElements.EmptyTextRangeCollection; }
		}
		public override TextRange FirstRange {
			get { return TextRange.Empty; }
		}
	}
}
