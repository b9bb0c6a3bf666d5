/*
 * Applies one replacement text to a set of file ranges and maps ranges onto open text documents.
 * The public ChangeFiles groups the ranges by file, strips the file part off each range and passes
 * the bare ranges with the new text to CodeRush.File.ChangeFile. The static GetTextDocument
 * overloads resolve a range or parsed file to its TextDocument, and GetDocumentRanges uses them to
 * split ranges into those inside a given document and the rest.
 */
using System;
using System.IO;
using System.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Renaming
{
	public class RenameHelper
	{
		public RenameHelper()
		{
		}

		/// <summary>
		/// A null input gives an empty collection rather than null, so callers can iterate the
		/// result directly.
		/// </summary>
		private SourceRangeCollection GetSourceRangeCollection(FileSourceRangeCollection ranges)
		{
			if (ranges == null)
				return new SourceRangeCollection();
			SourceRangeCollection collection = new SourceRangeCollection();
			foreach (FileSourceRange range in ranges)
			{
				collection.Add(range.Range);
			}
			return collection;
		}
		private void MakeFileWritableIfNeeded(string path)
		{
			FileInfo info = new FileInfo(path);
			if ((info.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
			{
				// turn off ReadOnly flag
				info.Attributes = info.Attributes & ~FileAttributes.ReadOnly;
				info.Refresh();
			}
		}
		private string ReadFile(string path)
		{
			if (path == null || path.Length == 0)
				return string.Empty;
			string text = string.Empty;
			using (StreamReader reader = new StreamReader(path))
			{
				text = reader.ReadToEnd();
			}
			return text;
		}
		private void SaveFile(string path, string text)
		{
			// Empty text is treated like a missing argument: nothing is written and the file keeps
			// its old content.
			if (path == null || path.Length == 0 || text == null || text.Length == 0)
				return;
			MakeFileWritableIfNeeded(path);
			using (StreamWriter writer = new StreamWriter(path, false))
			{
				writer.Write(text);
			}
		}
		private void ChangeFile(SourceFile file, FileSourceRangeCollection ranges, string newText)
		{
			if (file == null || ranges == null)
				return;
			SourceRangeCollection relevantRanges = GetSourceRangeCollection(ranges);
			CodeRush.File.ChangeFile(file, relevantRanges, newText);
		}
		private void ChangeFiles(Hashtable rangesGroup, string text)
		{
			foreach (SourceFile file in rangesGroup.Keys)
			{
				// An entry that is not a FileSourceRangeCollection becomes null here, and
				// ChangeFile then skips that file.
				FileSourceRangeCollection ranges = rangesGroup[file] as FileSourceRangeCollection;
				ChangeFile(file, ranges, text);
			}
		}
		public void ChangeFiles(FileSourceRangeCollection ranges, string text)
		{
			if (ranges == null || ranges.Count == 0)
				return;
			Hashtable rangesGroup = ranges.GroupByFile();
			ChangeFiles(rangesGroup, text);
		}
		public static TextDocument GetTextDocument(FileSourceRange range)
		{
			return GetTextDocument(range.File);
		}
		public static TextDocument GetTextDocument(SourceFile fileNode)
		{
			if (fileNode == null)
				return null;
			IDocument document = fileNode.Document;
			// When the parsed file has no loaded document, its name is used to fetch one from
			// CodeRush.Documents.
			if (document == null)
				return GetTextDocument(fileNode.Name);
			return document as TextDocument;
		}
		public static TextDocument GetTextDocument(string path)
		{
			if (path == null || path.Length == 0)
				return null;
			TextDocument document = CodeRush.Documents.Get(path) as TextDocument;
			if (document != null)
				return document;
			return null;
		}
		public static SourceRangeCollection GetDocumentRanges(TextDocument document, FileSourceRangeCollection ranges)
		{
			FileSourceRangeCollection unused;
			return GetDocumentRanges(document, ranges, out unused);
		}
		public static SourceRangeCollection GetDocumentRanges(TextDocument document, FileSourceRangeCollection ranges, out FileSourceRangeCollection nonDocumentRanges)
		{
			nonDocumentRanges = new FileSourceRangeCollection();
			SourceRangeCollection relevantRanges = new SourceRangeCollection(document);
			// A null document or null ranges returns both collections empty, so no range is
			// reported in nonDocumentRanges either.
			if (document == null || ranges == null)
				return relevantRanges;
			// Example: given ranges in A.cs, A.cs and B.cs with document A.cs, the two A.cs ranges
			// are returned and the B.cs range goes to nonDocumentRanges. Ranges whose document
			// cannot be resolved also go there.
			foreach (FileSourceRange range in ranges)
			{
				TextDocument textDocument = GetTextDocument(range);
				if (textDocument == null || textDocument != document)
				{
					nonDocumentRanges.Add(range);
					continue;
				}
				relevantRanges.Add(range.Range);
			}
			return relevantRanges;
		}
	}
}
