/*
 * Pairs a parsed source file with a code issue type that callers may change. It reports whether
 * CodeRush's active file has exactly the same name. FileComparer orders these pairs by file name
 * using culture-sensitive string comparison.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace CR_CodeIssueUI
{
	public class File
	{
		SourceFile _SourceFile;
		CodeIssueType _IssueType;
		public File(SourceFile fileNode, CodeIssueType issueType)
		{
			_SourceFile = fileNode;
			_IssueType = issueType;
		}

		public string FileName
		{
			get
			{
				return _SourceFile.Name;
			}
		}

		public bool IsActive
		{
			get { return CodeRush.File.Active == FileName; }
		}

		public CodeIssueType IssueType
		{
			get { return _IssueType; }
			set { _IssueType = value; }
		}
		public SourceFile SourceFile
		{
			get { return _SourceFile; }
		}
	}

	class FileComparer : IComparer<File>
	{
		public int Compare(File x, File y)
		{
			return string.Compare(x.FileName, y.FileName);
		}
	}
}
