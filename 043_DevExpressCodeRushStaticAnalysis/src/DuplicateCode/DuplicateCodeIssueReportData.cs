/*
 * Builds a plain-text diagnostic report for one duplicate-code issue. CollectReport writes a
 * header with the Visual Studio version when a DTE object exists, the ZenmeRix version, the
 * analysis level and the cluster's duplicate count. It then numbers each related location and
 * hands it to CollectBlockInformation, which prints the file and range, then the enclosing
 * element's code, then the block's own lines. Each step that cannot find its data writes a message
 * line and returns instead of throwing.
 */
using System.Text;
using EnvDTE;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.CodeRush.Common;
using System;


namespace DevExpress.CodeRush.StaticAnalysisTools.DuplicateCode {
	public class DuplicateCodeIssueReportData {
		#region Collect results
		/// <summary>
		/// The File and Range lines are written before any lookup, so even a block whose file
		/// cannot be found still shows where it was.
		/// </summary>
		void CollectBlockInformation(StringBuilder result, SolutionElement solution, CodeIssueRelatedLocation location) {
			string filePath = location.FilePath;
			// A null path is printed as an empty File line, but the lookup still receives the
			// original value.
			if (filePath == null)
				filePath = string.Empty;
			result.AppendFormat("File: {0}\r\n", filePath);
			result.AppendFormat("Range: {0}\r\n", location.Range);
			SourceFile file = null;
			if (solution != null)
				file = solution.FindSourceFile(location.FilePath);
			if (file == null) {
				result.AppendFormat("SourceFile not found\r\n");
				return;
			}
			var lineReader = LineReaderFactory.CreateLineTextHelper(file);
			if (lineReader == null) {
				result.AppendFormat("Can not read code from file\r\n");
				return;
			}
			CollectParentBlockElementCode(result, location, file, lineReader);
			CollectBlockCode(result, location, lineReader);
		}
		void CollectBlockCode(StringBuilder result, CodeIssueRelatedLocation location, LineReaderBase lineReader) {
			// Reads from the range's start line through its end line; a null or empty result
			// becomes a message rather than an empty RangeCode section.
			string code = lineReader.GetLines(location.Range.Start.Line, location.Range.End.Line);
			if (string.IsNullOrEmpty(code)) {
				result.AppendFormat("Can not read code from file\r\n");
				return;
			}
			result.AppendFormat("RangeCode:\r\n{0}\r\n", code);
		}
		void CollectParentBlockElementCode(StringBuilder result, CodeIssueRelatedLocation location, SourceFile sourceFile, LineReaderBase lineReader) {
			IElement node = null;
			DuplicateCodeItem dci = location.Tag as DuplicateCodeItem;
			if (dci != null)
				node = dci.CachedNearestNode;
			// The parent node is taken only from a DuplicateCodeItem tag; a missing node, or one
			// that is a type or namespace, is reported as invalid instead of being printed.
			if (node == null || ElementFilters.IsTypeOrNamespace(node)) {
				result.AppendFormat("Can not get valid parent block element node\r\n");
				return;
			}
			// Only the node's first range is read, so the parent code covers just that span.
			SourceRange range = (SourceRange)node.FirstRange;
			string code = lineReader.GetLines(range.Start.Line, range.End.Line);
			if (string.IsNullOrEmpty(code)) {
				result.AppendFormat("ParentBlockCode: can not read parent block element code\r\n");
				return;
			}
			result.AppendFormat("ParentBlockCode:\r\n{0}\r\n", code);
		}
		public string CollectReport(DuplicateCodeIssue codeIssue, DuplicateCodeAnalysisBlockLevel analysisLevel) {
			DTE dte = DevExpress.CodeRush.Core.CodeRush.ApplicationObject;
			StringBuilder result = new StringBuilder();
			if (dte != null)
				result.AppendFormat("VS Version: {0}, {1}\r\n", dte.Version, dte.Edition);
			result.AppendFormat("ZenmeRix Version: {0}.{1}.{2}.{3}\r\n", ZenmeRixProductModule.Major, ZenmeRixProductModule.Minor, ZenmeRixProductModule.Build, ZenmeRixProductModule.Revision);
			result.AppendFormat("Analysis level: {0}\r\n", analysisLevel.ToString());
			DuplicateCodeCluster cluster = codeIssue.GetCluster();
			result.AppendFormat("Duplicate blocks count: {0}\r\n", cluster.DuplicatesCount);
			result.AppendLine();
			SolutionElement solution = DevExpress.CodeRush.Core.CodeRush.Source.ActiveSolution;
			// A missing solution does not stop the report; each block later prints "SourceFile not
			// found" because the lookup is skipped.
			if (solution == null)
				result.AppendFormat("No active solution\r\n");
			// The counter is pre-incremented, so blocks are numbered from 1.
			int i = 0;
			foreach (CodeIssueRelatedLocation location in codeIssue.GetRelatedLocations()) {
				result.AppendFormat("Block: #{0}{1}", ++i, Environment.NewLine);
				CollectBlockInformation(result, solution, location);
				result.AppendLine();
			}
			return result.ToString();
		}
		#endregion
	}
}
