/*
 * Computes line-level differences between two texts or line arrays. It builds a grid with a 1
 * wherever a source line equals a destination line, after trimming by default, and lets
 * GraphPathCollection find the longest paths. It then walks the longest path: a step along a row
 * becomes an AddRec, a step down a column a DeleteRec, and a diagonal step is a matched line that
 * adds nothing. Optionally ChangeProcessor then merges alike Delete/Add pairs into ModifyRecs.
 * Empty inputs or a missing path give an empty collection.
 */
using System;
using System.Collections.Specialized;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	public class CodeComparer {
		SpaceConsideringMode _SpaceConsideringMode;
		CharCaseConsideringMode _CharCaseConsideringMode;
		public CodeComparer() {
			_SpaceConsideringMode = SpaceConsideringMode.NotConsiderSpaces;
			_CharCaseConsideringMode = CharCaseConsideringMode.ConsiderCharCase;
		}///////////////////////////////////////////////////////////////////////////////
		StringCollection ToStringCollection(string text) {
			StringCollection theCollection = new StringCollection();
			if (text == null || text == string.Empty)
				return theCollection;
			string[] lines = StringHelper.SplitLines(text, true);
			for (int i = 0; i < lines.Length; i++)
				theCollection.Add(lines[i]);
			return theCollection;
		}///////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Builds vertLength rows of horzLength zeroed cells, or returns null if either length is
		/// negative.
		/// </summary>
		int[][] GetEmptyGraph(int horzLength, int vertLength) {
			if (horzLength < 0 || vertLength < 0)
				return null;
			int[][] graph = new int[vertLength][];
			for (int i = 0; i < vertLength; i++) {
				graph[i] = new int[horzLength];
				for (int j = 0; j < horzLength; j++)
					graph[i][j] = 0;
			}
			return graph;
		}///////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// With any mode other than NotConsiderSpaces the lines are compared untrimmed. The ==
		/// comparison is ordinal and case-sensitive.
		/// </summary>
		bool CompareLines(string srcLine, string destLine) {
			if (_SpaceConsideringMode == SpaceConsideringMode.NotConsiderSpaces) {
				srcLine = srcLine.Trim();
				destLine = destLine.Trim();
			}
			return srcLine == destLine;
		}///////////////////////////////////////////////////////////////////////////////
		int[][] OldPrepareGraph(string[] srcCode, string[] destCode) {
			if (srcCode == null && destCode == null)
				return null;
			if (srcCode == null && destCode != null)
				return GetEmptyGraph(1, destCode.Length + 1);
			if (srcCode != null && destCode == null)
				return GetEmptyGraph(srcCode.Length + 1, 1);
			int horzLength = destCode.Length;
			int vertLength = srcCode.Length;
			int[][] graph = GetEmptyGraph(horzLength + 1, vertLength + 1);
			for (int i = vertLength - 1; i >= 0; i--)
				for (int j = horzLength - 1; j >= 0; j--)
					if (CompareLines(destCode[j], srcCode[i])) {
						graph[i][j] = 1 + graph[i + 1][j + 1];
					}
					else {
						graph[i][j] = System.Math.Max(graph[i + 1][j], graph[i][j + 1]);
					}
			return graph;
		}///////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Builds a grid of source length + 1 rows by destination length + 1 columns, treating a
		/// null array as empty. Row 0 and column 0 stay zero; cell [i][j] is 1 when source line i-1
		/// matches destination line j-1. With source ["a","b"] and destination ["b"], the grid is 3
		/// by 2 with only [2][1] set.
		/// </summary>
		int[][] PrepareGraph(string[] srcCode, string[] destCode) {
			if (srcCode == null && destCode == null)
				return null;
			int[][] graph = GetEmptyGraph((destCode == null ? 0 : destCode.Length) + 1, (srcCode == null ? 0 : srcCode.Length) + 1);
			for (int i = 0; i < graph.Length; i++)
				for (int j = 0; j < graph[i].Length; j++) {
					bool isNotEdge = i > 0 && j > 0;
					bool isMatch = isNotEdge && CompareLines(srcCode[i - 1], destCode[j - 1]);
					if (isNotEdge && isMatch ) {
						graph[i][j] = 1;
					}
					else {
						graph[i][j] = 0;
					}
				}

			return graph;
		}///////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Returns null when both sides are empty, which GetChanges turns into an empty result.
		/// </summary>
		GraphPathCollection GetPaths(string[] srcCode, string[] destCode) {
			bool srcEmpty = srcCode == null || srcCode.Length == 0;
			bool destEmpty = destCode == null || destCode.Length == 0;
			if (srcEmpty && destEmpty)
				return null;
			int[][] graph = PrepareGraph(srcCode, destCode);
			GraphPathCollection paths = GraphPathCollection.FillLongestPaths(graph);
			return paths;
		}///////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// A path point's Line indexes source lines and its Column indexes destination lines.
		/// Staying on a line while the column grows adds the destination line at the previous
		/// column. Moving down while the column stays deletes the source line at the previous line,
		/// recorded at that column as its modified position. A path with no elements yields an
		/// empty collection.
		/// </summary>
		CodeChangeCollection ToCodeChangeCollection(string[] srcCode, string[] destCode, GraphPath aPath) {
			if (aPath == null || aPath.ElementsCount == 0)
				return new CodeChangeCollection();
			CodeChangeCollection theChangeCollection = new CodeChangeCollection();
			for (int i = 1; i < aPath.ElementsCount; i++) {
				ChangeRec rec = null;
				PathPoint spPrev = (PathPoint)aPath.PathElements[i - 1];
				PathPoint spCur = (PathPoint)aPath.PathElements[i];
				if (spPrev.Line == spCur.Line && spPrev.Column < spCur.Column) {
					rec = new AddRec(spPrev.Column, destCode[spPrev.Column]);
				}

				if (spPrev.Line < spCur.Line && spPrev.Column == spCur.Column) {
					rec = new DeleteRec(spPrev.Column, spPrev.Line, srcCode[spPrev.Line]);
				}
				
				if (rec != null) {
					theChangeCollection.AddChangeRec(rec);
				}
			}
			return theChangeCollection;
		}///////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Copies both collections into arrays and diffs them without merging modified lines.
		/// </summary>
		public CodeChangeCollection GetChanges(StringCollection srcCode, StringCollection destCode) {
			string[] srcText = new string[srcCode.Count];
			string[] destText = new string[destCode.Count];
			srcCode.CopyTo(srcText, 0);
			destCode.CopyTo(destText, 0);
			return GetChanges(srcText, destText);
		}///////////////////////////////////////////////////////////////////////////////
		public CodeChangeCollection GetChanges(string srcCode, string destCode) {
			return GetChanges(srcCode, destCode, false);
		}///////////////////////////////////////////////////////////////////////////////
		public CodeChangeCollection GetChanges(string srcCode, string destCode, bool processModifiedLines) {
			string[] srcArray = StringHelper.SplitLines(srcCode, true);
			string[] destArray = StringHelper.SplitLines(destCode, true);
			return GetChanges(srcArray, destArray, processModifiedLines);
		}///////////////////////////////////////////////////////////////////////////////
		public CodeChangeCollection GetChanges(string[] srcCode, string[] destCode) {
			return GetChanges(srcCode, destCode, false);
		}///////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// ChangeProcessor runs only when requested and only on a non-empty result. It builds
		/// character diffs through a comparer called without this option, so the merging never
		/// recurses.
		/// </summary>
		public CodeChangeCollection GetChanges(string[] srcCode, string[] destCode, bool processModifiedLines) {
			CodeChangeCollection result = new CodeChangeCollection();
			GraphPathCollection theAllPaths = GetPaths(srcCode, destCode);
			if (theAllPaths == null || theAllPaths.Count == 0)
				return result;
			GraphPath theLongestPath = theAllPaths.GetLongestPath();
			if (theLongestPath == null)
				return result;
			result = ToCodeChangeCollection(srcCode, destCode, theLongestPath);
			if (result == null || result.Count == 0)
				return result;
			if (processModifiedLines)
				result = ChangeProcessor.ProcessModifiedChanges(result);
			return result;
		}///////////////////////////////////////////////////////////////////////////////
		/// <summary>
		/// Defaults to NotConsiderSpaces, under which lines compare equal after trimming.
		/// </summary>
		public SpaceConsideringMode SpaceConsideringMode {
			get { return _SpaceConsideringMode; }
			set { _SpaceConsideringMode = value; }
		}//////////////////////////////////////////////////////////////////////////////
		public CharCaseConsideringMode CharCaseConsideringMode {
			get { return _CharCaseConsideringMode; }
			set { _CharCaseConsideringMode = value; }
		}//////////////////////////////////////////////////////////////////////////////
	}
}
