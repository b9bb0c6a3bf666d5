/*
 * Base for elements that can span several source locations. It keeps parallel lists of files, full
 * ranges and name ranges, plus a fake-node flag. AddLocation appends one entry to each list, and
 * the removal methods drop the entry at the same index, so position i in each list describes the
 * same location. Private properties create the lists on demand, while the public accessors return
 * shared empty collections or empty ranges when nothing is stored. The file list is excluded from
 * .NET serialization but is still written by WriteData.
 */
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser {
	[System.Serializable]
	abstract class LitePartialElement : LiteElement {
		public LitePartialElement() { }
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LitePartialElement))
				return;
			LitePartialElement castSource = source as LitePartialElement;
			_IsFakeNode = castSource._IsFakeNode;
			// The file collection is rebuilt item by item from the source's entries, while the two
			// range lists are deep-cloned.
			if (castSource._FileList != null) {
				_FileList = new LiteSourceFileCollection();
				for (int i = 0; i < castSource._FileList.Count; i++)
					_FileList.Add(castSource._FileList[i]);
			}
			if (castSource._NameRangeList != null)
				_NameRangeList = castSource._NameRangeList.DeepClone(options) as TextRangeCollection;
			if (castSource._RangeList != null)
				_RangeList = castSource._RangeList.DeepClone(options) as TextRangeCollection;
		}
		[System.NonSerialized]
		LiteSourceFileCollection _FileList;
		TextRangeCollection _NameRangeList;
		TextRangeCollection _RangeList;
		bool _IsFakeNode;
		private LiteSourceFileCollection FileList {
			get {
				if (_FileList == null)
					_FileList = new LiteSourceFileCollection();
				return _FileList;
			}
		}
		private TextRangeCollection RangeList {
			get {
				if (_RangeList == null)
					_RangeList = new TextRangeCollection();
				return _RangeList;
			}
		}
		private TextRangeCollection NameRangeList {
			get {
				if (_NameRangeList == null)
					_NameRangeList = new TextRangeCollection();
				return _NameRangeList;
			}
		}
		public override void AddLocation(SourceFile file, TextRange range, TextRange nameRange) {
			// A null file adds nothing to any list, which keeps the lists aligned.
			if (file == null)
				return;
			FileList.Add(file);
			RangeList.Add(range);
			// When no name range is given, the full range takes its place, so the name list grows
			// in step with the file list. For example, adding (f, r, empty) stores r in both range
			// lists.
			if (!nameRange.IsEmpty) {
				NameRangeList.Add(nameRange);
				return;
			}
			NameRangeList.Add(range);
		}
		public override void RemoveLocation(SourceFile file) {
			if (file == null)
				return;
			int index = FileList.IndexOf(file);
			if (index < 0)
				return;
			RemoveLocationAt(index);
		}
		public override void RemoveLocationAt(int index) {
			// If either list is null, no location has been added, so there is nothing to remove.
			if (_FileList == null || _NameRangeList == null)
				return;
			if (index < 0 || index >= _FileList.Count)
				return;
			_FileList.RemoveAt(index);
			_NameRangeList.RemoveAt(index);
			// Unlike the other two lists, the full-range list gets its own null and bounds check
			// before removal.
			if (_RangeList != null && index < _RangeList.Count)
				_RangeList.RemoveAt(index);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetFakeFlag(bool isFakeNode) {
			_IsFakeNode = isFakeNode;
		}
		public override void ReadData(BinaryReader reader) {
			// Fields are read in exactly the order WriteData writes them: files, name ranges,
			// ranges, then the flag.
			_FileList = ReadFiles(reader);
			_NameRangeList = ReadRanges(reader);
			_RangeList = ReadRanges(reader);
			_IsFakeNode = reader.ReadBoolean();
		}
		public override void WriteData(BinaryWriter writer) {
			WriteFiles(writer, _FileList);
			WriteRanges(writer, _NameRangeList);
			WriteRanges(writer, _RangeList);
			writer.Write(_IsFakeNode);
		}
		#region Parser Internal
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool IsFakeNode {
			get { return _IsFakeNode; }
		}
		#endregion
		public override ISourceFileCollection Files {
			get { return _FileList == null ? EmptyLiteElements.EmptyISourceFileCollection : _FileList; }
		}
		public override ISourceFile FirstFile {
			// Returns null rather than throwing when no location has been added.
			get { return (_FileList == null || _FileList.Count == 0) ? null : _FileList[0] as ISourceFile; }
		}
		public override ITextRangeCollection NameRanges {
			get { return _NameRangeList == null ? EmptyLiteElements.EmptyTextRangeCollection : _NameRangeList; }
		}
		public override TextRange FirstNameRange {
			get { return (_NameRangeList == null || _NameRangeList.Count == 0) ? TextRange.Empty : _NameRangeList[0]; }
		}
		public override ITextRangeCollection Ranges {
			get { return _RangeList == null ? EmptyLiteElements.EmptyTextRangeCollection : _RangeList; }
		}
		public override TextRange FirstRange {
			get { return (_RangeList == null || _RangeList.Count == 0) ? TextRange.Empty : _RangeList[0]; }
		}
	}
}
