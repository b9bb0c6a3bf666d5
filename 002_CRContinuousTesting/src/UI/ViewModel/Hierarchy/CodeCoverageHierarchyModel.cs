/*
 * Maintains the coverage tree for the tool window. It keeps one leaf node per method, keyed by
 * ProfilingKey in nodesCache, so lookups, updates and removals find the node without walking the
 * tree. Method changes arrive as one update result, applied inside BeginUpdate and EndUpdate:
 * updated entries first, then removals, then additions. Coverage results mark newly visited
 * sequence points on each leaf's method, recount them and add only the change in state to the
 * node. A new leaf's state is added to its parent nodes, and subtracted from them on removal.
 */
using CR_ContinuousTesting.Core;
using System.Collections.Generic;

namespace CR_ContinuousTesting.UI.ViewModel.Hierarchy {
	public class CodeCoverageHierarchyModel : HierarchyModel<CoverageNode> {
		/// <summary>
		/// Holds exactly the nodes added through AddMethod. A key already present makes AddMethod a
		/// no-op, so duplicates never enter the tree.
		/// </summary>
		Dictionary<string, CoverageNode> nodesCache = new Dictionary<string, CoverageNode>();

		void AddMethod(IMethodInfo method) {
			if (method == null)
				return;
			var key = method.ProfilingKey;
			if (nodesCache.ContainsKey(key))
				return;
			var node = new CoverageNode(method);
			AddNode(node);
			foreach (var parent in node.ParentNodes)
				parent.AddStates(node.State);
			nodesCache.Add(key, node);
		}
		void AddMethods(IEnumerable<IMethodInfo> added) {
			if (added == null)
				return;
			foreach (var info in added)
				AddMethod(info);
		}
		void RemoveMethod(IMethodInfo method) {
			if (method == null)
				return;
			var key = method.ProfilingKey;
			CoverageNode node;
			if (!nodesCache.TryGetValue(key, out node))
				return;
			if (node == null)
				return;
			foreach (var parent in node.ParentNodes)
				parent.RemoveStates(node.State);
			RemoveNode(node);
			nodesCache.Remove(key);
		}
		void RemoveMethods(IEnumerable<IMethodInfo> removed) {
			if (removed == null)
				return;
			foreach (var info in removed)
				RemoveMethod(info);
		}
		/// <summary>
		/// Only methods already in the cache are refreshed; an updated method with an unknown key
		/// is not added.
		/// </summary>
		void UpdateMethod(IMethodInfo method) {
			if (method == null)
				return;
			var key = method.ProfilingKey;
			CoverageNode node;
			if (!nodesCache.TryGetValue(key, out node))
				return;
			if (node == null)
				return;
			node.SetInfo(method);
		}
		void UpdateMethods(IEnumerable<IMethodInfo> updated) {
			if (updated == null)
				return;
			foreach (var info in updated)
				UpdateMethod(info);
		}

		/// <summary>
		/// Counts every coverable sequence and those marked covered. Three sequences with one
		/// covered give a state of 1 covered out of 3.
		/// </summary>
		CoverageState GetCoverageState(IMethodInfo info) {
			var total = 0;
			var covered = 0;
			foreach (var point in info.CoverableSequences) {
				total++;
				if (point.IsCovered)
					covered++;
			}
			return new CoverageState(covered, total);
		}
		void ApplyResult(IMethodInfo info, IResult result) {
			// Points only ever move from uncovered to covered here, so repeated results accumulate
			// coverage and never clear it.
			foreach (var point in info.CoverableSequences) {
				if (!point.IsCovered && result.IsPointVisited(point.ID))
					point.IsCovered = true;
			}
		}
		void UpdateCoverageNodes(IResult result, IEnumerable<CoverageNode> nodes) {
			foreach (var node in nodes)
				UpdateCoverage(result, node);
		}
		void UpdateCoverage(IResult result, CoverageNode node) {
			if (result == null || node == null)
				return;
			// Parent nodes carry no method of their own. They are recursed into, so that only
			// leaves compute coverage.
			if (node is ParentNode) {
				UpdateCoverageNodes(result, node.Children);
				return;
			}
			var info = node.Info;
			if (info == null)
				return;
			var oldState = node.State;
			ApplyResult(info, result);
			var newState = GetCoverageState(info);
			// An unchanged state skips the call; otherwise only the difference newState - oldState
			// is passed to AddStates.
			if (CoverageState.Equals(newState, oldState))
				return;
			node.AddStates(newState - oldState);
		}

		public void UpdateMethods(MethodInfoUpdateResult result) {
			try {
				BeginUpdate();
				UpdateMethods(result.Updated);
				RemoveMethods(result.Removed);
				AddMethods(result.Added);
			}
			finally {
				EndUpdate();
			}
		}
		public void UpdateCoverage(IResult result, IEnumerable<CoverageNode> nodes) {
			if (result == null || nodes == null)
				return;
			try {
				BeginUpdate();
				UpdateCoverageNodes(result, nodes);
			}
			finally {
				EndUpdate();
			}
		}
		public CoverageNode GetNode(IMethodInfo method) {
			if (method == null)
				return null;
			var key = method.ProfilingKey;
			CoverageNode node;
			if (nodesCache.TryGetValue(key, out node))
				return node;
			return null;
		}
	}
}
