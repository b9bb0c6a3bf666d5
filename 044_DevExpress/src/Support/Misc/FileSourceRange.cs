using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A range in one source file. Two instances are equal when both the file and the range are.</summary>
	public partial class FileSourceRange
	{
		SourceFile _File;
		SourceRange _Range;

		public FileSourceRange(SourceFile file, SourceRange range)
		{
			_File = file;
			_Range = range;
		}

		public SourceFile File { get { return _File; } set { _File = value; } }
		public SourceRange Range { get { return _Range; } set { _Range = value; } }
		/// <summary>What the caller keeps with the range (linked ranges, an affix); not part of equality.</summary>
		public object Data { get; set; }

		public override bool Equals(object obj)
		{
			FileSourceRange other = obj as FileSourceRange;
			return other != null && other._File == _File && other._Range.Equals(_Range);
		}
		public override int GetHashCode()
		{
			return (_File == null ? 0 : _File.GetHashCode()) ^ _Range.GetHashCode();
		}
	}

	/// <summary>Ranges in source files, in the order they were added.</summary>
	public class FileSourceRangeCollection : List<FileSourceRange>
	{
		/// <summary>The ranges alone, in the same order; an empty range for a missing entry.</summary>
		public SourceRange[] Ranges
		{
			get { return ConvertAll(range => range == null ? SourceRange.Empty : range.Range).ToArray(); }
		}
		/// <summary>
		/// The ranges that the entries carry in Data (a range, or a list of them, such as a file's
		/// link ranges), each in its entry's file, in order.
		/// </summary>
		public FileSourceRangeCollection GetRangesFromData()
		{
			FileSourceRangeCollection result = new FileSourceRangeCollection();
			foreach (FileSourceRange entry in this)
			{
				if (entry == null)
					continue;
				if (entry.Data is SourceRange)
					result.Add(new FileSourceRange(entry.File, (SourceRange)entry.Data));
				else if (entry.Data is System.Collections.IEnumerable)
					foreach (object item in (System.Collections.IEnumerable)entry.Data)
						if (item is SourceRange)
							result.Add(new FileSourceRange(entry.File, (SourceRange)item));
			}
			return result;
		}
		/// <summary>
		/// The ranges by file: each file (a SourceFile key) with its ranges, in order.
		/// </summary>
		public System.Collections.Hashtable GroupByFile()
		{
			System.Collections.Hashtable result = new System.Collections.Hashtable();
			foreach (FileSourceRange entry in this)
			{
				if (entry == null || entry.File == null)
					continue;
				FileSourceRangeCollection ranges = result[entry.File] as FileSourceRangeCollection;
				if (ranges == null)
					result[entry.File] = ranges = new FileSourceRangeCollection();
				ranges.Add(entry);
			}
			return result;
		}
	}
}
