/*
 * Builds paths through a jagged 0/1 grid, where a 1 at [i][j] (with i and j at least 1) marks a
 * diagonal step from (i-1,j-1) to (i,j). FillLongestPaths collects these diagonals and sorts them.
 * It then seeds paths from (0,0) and, round by round, extends every path with its nearest
 * reachable diagonals, cloning the path for each extra candidate. Finally each path is filled out
 * to the bottom-right cell. If the collection grows past 200 paths, only the path GetLongestPath
 * returns is kept. FillAllPaths instead lets a single GraphPath walk from (0,0) on its own.
 */
using System;
using System.Collections;

namespace DevExpress.CodeRush.Core {
	public class GraphPathCollection : CollectionBase {
		/// <summary>
		/// Row 0 and column 0 are skipped because a diagonal needs a cell above and to the left.
		/// For example, graph[2][3] == 1 yields a line from (1,2) to (2,3). Each row's own length
		/// is used, so rows may differ in length.
		/// </summary>
		PathLineGroup GetDiagonalLines(int[][] graph) {
			PathLineGroup result = new PathLineGroup();
			int graphLength = graph.Length;
			for(int i = 1; i < graphLength; i++) {
				int lineLength = graph[i].Length;
				for(int j = 1; j < lineLength; j++) {
					if(graph[i][j] == 1) {
						PathPoint p1 = new PathPoint(i - 1, j - 1);
						PathPoint p2 = new PathPoint(i, j);
						PathLine line = new PathLine(p1, p2);
						result.Add(line);
					}
				}
			}
			return result;
		}
		/// <summary>
		/// The first diagonal extends path itself, and every other diagonal goes to a clone that is
		/// added to the collection. One path therefore branches into diagonals.Count paths. The
		/// clones are taken before path is changed, so each starts from path's earlier state.
		/// </summary>
		void ConnectWithDiagonals(GraphPath path, ArrayList diagonals) {
			if(diagonals == null || diagonals.Count == 0)
				return;
			int diagonalsCount = diagonals.Count;
			if(diagonalsCount > 1) {
				for(int i = 1; i < diagonalsCount; i++) {
					GraphPath connectedPath = path.Clone();
					connectedPath.ConnectWithLine(diagonals[i] as PathLine);
					Add(connectedPath);
				}
			}
			path.ConnectWithLine(diagonals[0] as PathLine);
		}
		bool DiagonalIsReachable(PathPoint point, PathLine line) {
			return point != null && line != null && point.CanBeConnectedWith(line.Start);
		}
		string GetPointKey(PathPoint point) {
			return GetPointKey(point.Line, point.Column);
		}
		string GetPointKey(int line, int column) {
			return string.Format("[{0},{1}]", line, column);
		}
		/// <summary>
		/// Scans from startSearchIndex and gathers reachable diagonals. A diagonal starting exactly
		/// at point replaces everything gathered and ends the scan. Gathering also stops once a
		/// diagonal could follow the first gathered diagonal's end, or starts where a gathered one
		/// ended. The result thus holds alternatives, not a chain. On return, startSearchIndex
		/// holds the index where the scan stopped.
		/// </summary>
		ArrayList GetNearestDiagonals(PathPoint point, PathLineGroup diagonals, ref int startSearchIndex) {
			ArrayList nearestDiagonals = new ArrayList();
			if(point == null || diagonals == null)
				return nearestDiagonals;
			PathLine previousDiagonal = null;
			int diagonalsCount = diagonals.Count;
			int start = startSearchIndex;
			Hashtable sameLineDiagonals = new Hashtable();
			for(int i = start; i < diagonalsCount; i++) {
				startSearchIndex = i;
				PathLine diagonal = diagonals[i];
				if(DiagonalIsReachable(point, diagonal)) {
					if(point.Line == diagonal.Start.Line && point.Column == diagonal.Start.Column) {
						nearestDiagonals.Clear();
						nearestDiagonals.Add(diagonal);
						break;
					}
					string key1 = GetPointKey(diagonal.Start);
					string key2 = GetPointKey(diagonal.End);
					if(previousDiagonal == null) {
						nearestDiagonals.Add(diagonal);
						sameLineDiagonals.Add(key2, null);
						previousDiagonal = diagonal;
					}
					else {
						if(DiagonalIsReachable(previousDiagonal.End, diagonal) || sameLineDiagonals.Contains(key1))
							break;
						nearestDiagonals.Add(diagonal);
						sameLineDiagonals.Add(key2, null);
					}
				}
			}
			return nearestDiagonals;
		}
		bool ConnectWithNearestDiagonals(GraphPath path, PathLineGroup diagonals) {
			bool reached = false;
			if(path == null)
				return reached;
			PathPoint lastPoint = path.EndPoint;
			// PassedDiagonalsCount keeps the scan position, so the next round resumes there and
			// does not revisit earlier diagonals.
			int currentDiagonalSearchIndex = path.PassedDiagonalsCount;
			ArrayList nearestDiagonals = GetNearestDiagonals(lastPoint, diagonals, ref currentDiagonalSearchIndex);
			path.PassedDiagonalsCount = currentDiagonalSearchIndex;
			reached = nearestDiagonals.Count > 0;
			if(reached)
				ConnectWithDiagonals(path, nearestDiagonals);
			return reached;
		}
		/// <summary>
		/// Starts one new path per diagonal nearest to (0,0), and each path records the scan
		/// position reached.
		/// </summary>
		void ConnectWithZeroPoint(PathLineGroup diagonals, int[][] graph) {
			PathPoint zeroPoint = new PathPoint(0, 0);
			int currentDiagonalSearchIndex = 0;
			ArrayList nearestDiagonals = GetNearestDiagonals(zeroPoint, diagonals, ref currentDiagonalSearchIndex);
			for(int i = 0; i < nearestDiagonals.Count; i++) {
				GraphPath path = new GraphPath(this, graph);
				path.ConnectWithLine(nearestDiagonals[i] as PathLine);
				path.PassedDiagonalsCount = currentDiagonalSearchIndex;
				Add(path);
			}
		}
		void LeaveLongestPath() {
			GraphPath longestPath = GetLongestPath();
			Clear();
			Add(longestPath);
		}
		void AddNearestDiagonals(PathLineGroup diagonals, int[][] graph) {
			diagonals.Sort();
			if(diagonals.Count == 0)
				return;
			ConnectWithZeroPoint(diagonals, graph);
			// Rounds repeat until no path gains a diagonal. pathCount is read before a round, so
			// clones added during it are only extended in the next round.
			while(true) {
				bool reached = false;
				int pathCount = Count;
				// Past 200 paths, the collection collapses to a single path and the loop goes on
				// from there.
				if(pathCount > 200) {
					LeaveLongestPath();
				}
				else {
					for(int i = 0; i < pathCount; i++) {
						if(ConnectWithNearestDiagonals(this[i], diagonals))
							reached = true;
					}
					if(!reached)
						break;
				}
			}
		}
		void CompletePaths(int[][] graph) {
			if(Count == 0)
				return;
			// The end point is the last row at the last index of that row.
			PathPoint endPoint = new PathPoint(graph.Length - 1, graph[graph.Length - 1].Length - 1);
			for(int i = 0; i < Count; i++) {
				this[i].FillPoints(false, true, endPoint);
			}
		}
		/// <summary>
		/// With no diagonals, this yields exactly one path, filled from (0,0) to the bottom-right
		/// cell.
		/// </summary>
		void FillEmptyPath(int[][] graph) {
			GraphPath path = new GraphPath(this, graph);
			path.AddPoint(0, 0);
			PathPoint endPoint = new PathPoint(graph.Length - 1, graph[graph.Length - 1].Length - 1);
			path.FillPoints(false, true, endPoint);
			Add(path);
		}
		void FillPathsFromDiagonals(PathLineGroup diagonals, int[][] graph) {
			Clear();
			if(diagonals == null || diagonals.Count == 0) {
				FillEmptyPath(graph);
				return;
			}
			AddNearestDiagonals(diagonals, graph);
			CompletePaths(graph);
		}
		#region IList Implementation
		#region Properties
		public GraphPath this[int index] {
			get { return (GraphPath)this.List[index]; }
			set { this.List[index] = value; }
		}
		#endregion
		public int Add(GraphPath aGraphPath) {
			return this.List.Add(aGraphPath);
		}
		/// <summary>
		/// Matches by reference, not by value.
		/// </summary>
		public int IndexOf(GraphPath aGraphPath) {
			for(int i = 0; i < this.List.Count; i++)
				if(this[i] == aGraphPath)
					return i;
			return -1;
		}
		public void Insert(int index, GraphPath aGraphPath) {
			this.List.Insert(index, aGraphPath);
		}
		public void Remove(GraphPath aGraphPath) {
			this.List.Remove(aGraphPath);
		}
		public GraphPath Find(GraphPath aGraphPath) {
			foreach(GraphPath graphPath in this)
				if(graphPath == aGraphPath)
					return graphPath;
			return null;
		}
		public bool Contains(GraphPath aGraphPath) {
			return Find(aGraphPath) != null;
		}
		#endregion
		public void Sort() {
			this.InnerList.Sort(new GraphPathComparer());
		}
		public GraphPath GetLongestPath() {
			if(Count == 0) return null;
			// Sorts a copy, so the collection's own order is left unchanged.
			ArrayList tempArrayList = new ArrayList(this.InnerList);
			tempArrayList.Sort(new GraphPathComparer());
			return tempArrayList.Count > 0 ? tempArrayList[0] as GraphPath : null;
		}
		public static GraphPathCollection FillLongestPaths(int[][] graph) {
			// Returns null for a null or empty graph instead of an empty collection.
			if(graph == null || graph.Length == 0) return null;
			GraphPathCollection path = new GraphPathCollection();
			PathLineGroup diagonals = path.GetDiagonalLines(graph);
			path.FillPathsFromDiagonals(diagonals, graph);
			return path;
		}
		public static GraphPathCollection FillAllPaths(int[][] graph) {
			if(graph == null || graph.Length == 0) return null;
			GraphPathCollection paths = new GraphPathCollection();
			GraphPath path = new GraphPath(paths, graph);
			paths.Add(path);
			path.BuldFromPoint(0, 0);
			return paths;
		}
	}
}
