/*
 * Orders code issues by the start of their range. Issues that start at the same point compare
 * equal, whatever their ends.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
	[EditorBrowsable(EditorBrowsableState.Never)]	
	public class CodeIssueRangeSorter : IComparer<CodeIssue>
	{
		#region IComparer<CodeIssue> Members

		public int Compare(CodeIssue x, CodeIssue y)
		{
		  SourceRange rangeX = x.Range;
		  SourceRange rangeY = y.Range;

		  if (rangeX.Start == rangeY.Start) return 0;
		  if (rangeX.Start > rangeY.Start) return 1;
		  return -1;
		}
		#endregion
	}

}
