using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeAnalysis {
	/// <summary>
	/// Records replacements and deletions of the nodes (and tokens) of one syntax root and applies
	/// them together: a change inside a node that another change replaces is dropped with the node.
	/// The language's manager says what stands in for a statement that can't be removed.
	/// </summary>
	public abstract class DocumentChangeManager {
		readonly Dictionary<SyntaxNode, SyntaxNode> replacements = new Dictionary<SyntaxNode, SyntaxNode>();
		readonly Dictionary<SyntaxNode, bool> deletions = new Dictionary<SyntaxNode, bool>();
		readonly List<KeyValuePair<SyntaxToken, SyntaxToken>> tokenReplacements = new List<KeyValuePair<SyntaxToken, SyntaxToken>>();

		public bool HasChanges => replacements.Count > 0 || deletions.Count > 0 || tokenReplacements.Count > 0;
		/// <summary>The node gives way to newNode; keepTrivia keeps the old node's leading and trailing trivia.</summary>
		public void RegisterReplacement(SyntaxNode node, SyntaxNode newNode, bool keepTrivia = false) {
			if (node == null || newNode == null)
				return;
			replacements[node] = keepTrivia ? newNode.WithTriviaFrom(node) : newNode;
		}
		/// <summary>The node is removed; keepTrivia keeps the trivia around it (comments, line breaks).</summary>
		public void RegisterDeletion(SyntaxNode node, bool keepTrivia = false) {
			if (node != null)
				deletions[node] = keepTrivia;
		}
		/// <summary>A token of the node (its name) gives way to newToken.</summary>
		public void RegisterTokenReplacement(SyntaxNode node, SyntaxToken token, SyntaxToken newToken) {
			RegisterTokenReplacement(token, newToken);
		}
		public void RegisterTokenReplacement(SyntaxToken token, SyntaxToken newToken) {
			tokenReplacements.Add(new KeyValuePair<SyntaxToken, SyntaxToken>(token, newToken));
		}
		/// <summary>What stands in for a statement that its parent can't do without (an embedded statement); null for none.</summary>
		protected abstract SyntaxNode EmptyStatement(SyntaxNode removedNode);

		public SyntaxNode ApplyChanges(SyntaxNode root) {
			var keys = replacements.Keys.Concat(deletions.Keys).Where(n => n.SyntaxTree == root.SyntaxTree || root.Contains(n)).Distinct().ToList();
			SyntaxNode tracked = root.TrackNodes(keys);
			var nodeMap = new Dictionary<SyntaxNode, SyntaxNode>();
			foreach (var pair in replacements) {
				SyntaxNode current = keys.Contains(pair.Key) ? tracked.GetCurrentNode(pair.Key) : null;
				if (current != null)
					nodeMap[current] = pair.Value;
			}
			var tokenMap = new Dictionary<SyntaxToken, SyntaxToken>();
			foreach (var pair in tokenReplacements) {
				SyntaxToken current = tracked.FindToken(pair.Key.SpanStart);
				if (current.RawKind == pair.Key.RawKind && !tokenMap.ContainsKey(current))
					tokenMap.Add(current, pair.Value);
			}
			SyntaxNode result = tracked.ReplaceSyntax(nodeMap.Keys, (original, rewritten) => nodeMap[original],
				tokenMap.Keys, (original, rewritten) => tokenMap[original],
				Enumerable.Empty<SyntaxTrivia>(), (original, rewritten) => rewritten);
			foreach (var pair in deletions) {
				if (!keys.Contains(pair.Key))
					continue;
				SyntaxNode current = result.GetCurrentNode(pair.Key);
				if (current == null)
					continue;
				result = Remove(result, current, pair.Value);
			}
			return result;
		}
		SyntaxNode Remove(SyntaxNode root, SyntaxNode node, bool keepTrivia) {
			try {
				SyntaxNode removed = root.RemoveNode(node, keepTrivia ? SyntaxRemoveOptions.KeepExteriorTrivia : SyntaxRemoveOptions.KeepNoTrivia);
				if (removed != null)
					return removed;
			} catch (InvalidOperationException) {
			} catch (InvalidCastException) {
			}
			SyntaxNode empty = EmptyStatement(node);
			return empty == null ? root : root.ReplaceNode(node, empty);
		}
	}
}
