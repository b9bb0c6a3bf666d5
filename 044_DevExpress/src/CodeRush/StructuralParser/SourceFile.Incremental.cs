using System;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>What the incremental parser asks of a file: its kind, its comments and its regions after an edit.</summary>
	public partial class SourceFile
	{
		static readonly string[] HeaderExtensions = { ".h", ".hh", ".hpp", ".hxx", ".inl" };

		/// <summary>True for a C or C++ header file, which is always parsed as a whole.</summary>
		public bool IsHeaderFile
		{
			get
			{
				string extension;
				try
				{
					extension = Path.GetExtension(Name ?? string.Empty);
				}
				catch (ArgumentException)
				{
					return false;
				}
				return Array.IndexOf(HeaderExtensions, extension.ToLowerInvariant()) >= 0;
			}
		}
		/// <summary>Every comment of the file that is no XML doc comment, wherever it stands in the tree, in tree order.</summary>
		public CommentCollection AllComments
		{
			get
			{
				CommentCollection result = new CommentCollection();
				foreach (LanguageElement element in this)
					if (element is Comment && !(element is XmlDocComment))
						result.Add(element);
				return result;
			}
		}
		/// <summary>
		/// Removes the regions whose #region or #endregion line the deleted text took away: a
		/// region that starts or ends inside the deletion.
		/// </summary>
		public void RemoveCorruptedRegions(SourceRange deletion)
		{
			if (deletion.IsEmpty || RegionRootNode == null)
				return;
			foreach (RegionDirective region in Regions)
			{
				SourceRange range = region.Range;
				bool corrupted = !deletion.IsPoint && (deletion.Contains(range.Top) || deletion.Contains(range.Bottom));
				if (corrupted && region.Parent != null)
					region.Parent.RemoveNode(region);
			}
		}
		/// <summary>Ties the file's regions to the slice, so they follow the edits made after it.</summary>
		public void SetHistoryForRegions(DocumentHistorySlice history)
		{
			if (RegionRootNode != null)
				RegionRootNode.SetHistory(history);
		}
	}
}
