using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.CodeAnalysis.Annotations;
using DevExpress.CodeAnalysis.Refactorings;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Editing;
using Microsoft.CodeAnalysis.Formatting;
using Microsoft.CodeAnalysis.Simplification;

namespace DevExpress.CodeAnalysis.ChangeManager {
	/// <summary>
	/// The engine's <see cref="ICodeManager"/>. Changes are grouped by document (the one given, else the one of the
	/// node's tree) and applied to each document's root at once, tracked so that one change doesn't move the nodes of
	/// the next. A change inside a node that another change replaces is carried into the replacement when that still
	/// holds the node (found by its path from an equivalent node), else dropped. Each changed document then gets the
	/// imports its annotated names ask for, is simplified and formatted where annotated, and loses the weak imports the
	/// compiler reports unused or repeated.
	/// </summary>
	public partial class CodeManager : ICodeManager {
		enum ChangeKind { Replace, InsertBefore, InsertAfter, InsertAtStart }

		sealed class Change {
			public ChangeKind Kind;
			public SyntaxNode Node;
			public IReadOnlyList<SyntaxNode> NewNodes;
			public Document Document;
			public bool? CheckParent;
		}

		readonly ImmutableList<Change> changes;

		public CodeManager() : this(ImmutableList<Change>.Empty, true) { }
		CodeManager(ImmutableList<Change> changes, bool checkParent) {
			this.changes = changes;
			CheckParent = checkParent;
		}

		public bool CheckParent { get; set; }
		public int Count => changes.Count;

		ICodeManager With(ChangeKind kind, SyntaxNode node, IEnumerable<SyntaxNode> newNodes, Document document, bool? checkParent = null) {
			if(node == null && kind != ChangeKind.InsertAtStart)
				return this;
			var list = (newNodes ?? Enumerable.Empty<SyntaxNode>()).Where(n => n != null).ToList();
			if(kind != ChangeKind.Replace && list.Count == 0)
				return this;
			return new CodeManager(changes.Add(new Change { Kind = kind, Node = node, NewNodes = list, Document = document, CheckParent = checkParent }), CheckParent);
		}

		public ICodeManager Replace(SyntaxNode oldNode, SyntaxNode newNode, bool? checkParent = null) => Replace(oldNode, newNode, null, checkParent);
		public ICodeManager Replace(SyntaxNode oldNode, SyntaxNode newNode, Document document, bool? checkParent = null) {
			// A null replacement (a helper that could not build the node) leaves the node as it is.
			if(newNode == null)
				return this;
			return With(ChangeKind.Replace, oldNode, new[] { newNode }, document, checkParent);
		}
		public ICodeManager Replace(SyntaxNode oldNode, IEnumerable<SyntaxNode> newNodes, Document document, bool? checkParent = null) {
			if(newNodes == null)
				return this;
			return With(ChangeKind.Replace, oldNode, newNodes, document, checkParent);
		}
		public ICodeManager Delete(SyntaxNode node, Document document = null) => With(ChangeKind.Replace, node, null, document);
		public ICodeManager InsertBefore(SyntaxNode node, IEnumerable<SyntaxNode> newNodes, Document document = null) => With(ChangeKind.InsertBefore, node, newNodes, document);
		public ICodeManager InsertAfter(SyntaxNode node, SyntaxNode newNode, Document document = null) => With(ChangeKind.InsertAfter, node, new[] { newNode }, document);
		public ICodeManager InsertAtStart(IEnumerable<SyntaxNode> imports, Document document) {
			if(document == null)
				return this;
			return With(ChangeKind.InsertAtStart, null, imports, document);
		}

		public Task<Solution> ApplyChanges(RefactoringContext context) {
			return ApplyChanges(context?.Solution, ApplyChangesOrder.Default, context?.CancellationToken ?? default(CancellationToken));
		}

		public async Task<Solution> ApplyChanges(Solution solution, ApplyChangesOrder order = ApplyChangesOrder.Default, CancellationToken cancellationToken = default(CancellationToken)) {
			if(solution == null)
				return null;
			var documentIds = new List<DocumentId>();
			var byDocument = new Dictionary<DocumentId, List<Change>>();
			foreach(var change in changes) {
				DocumentId id = change.Document?.Id ?? (change.Node != null ? solution.GetDocumentId(change.Node.SyntaxTree) : null);
				if(id == null || solution.GetDocument(id) == null)
					continue;
				if(!byDocument.TryGetValue(id, out var list)) {
					byDocument.Add(id, list = new List<Change>());
					documentIds.Add(id);
				}
				list.Add(change);
			}
			foreach(var id in documentIds) {
				cancellationToken.ThrowIfCancellationRequested();
				var document = solution.GetDocument(id);
				var root = await document.GetSyntaxRootAsync(cancellationToken).ConfigureAwait(false);
				var newRoot = ApplyToRoot(root, byDocument[id], order, document);
				if(newRoot != null && newRoot != root)
					solution = solution.WithDocumentSyntaxRoot(id, newRoot);
			}
			foreach(var id in documentIds) {
				var document = await CompleteDocument(solution.GetDocument(id), cancellationToken).ConfigureAwait(false);
				solution = document.Project.Solution;
			}
			return solution;
		}

		SyntaxNode ApplyToRoot(SyntaxNode root, List<Change> documentChanges, ApplyChangesOrder order, Document document) {
			var replacements = new Dictionary<SyntaxNode, Change>();
			var before = new Dictionary<SyntaxNode, List<SyntaxNode>>();
			var after = new Dictionary<SyntaxNode, List<SyntaxNode>>();
			var imports = new List<SyntaxNode>();
			var targets = new List<SyntaxNode>();
			foreach(var change in documentChanges) {
				if(change.Kind == ChangeKind.InsertAtStart) {
					imports.AddRange(change.NewNodes);
					continue;
				}
				var node = FindInRoot(root, change.Node);
				if(node == null)
					continue;
				if(!targets.Contains(node))
					targets.Add(node);
				switch(change.Kind) {
					case ChangeKind.Replace:
						if(!replacements.ContainsKey(node) || order == ApplyChangesOrder.InverractionToDeclaration)
							replacements[node] = change;
						break;
					case ChangeKind.InsertBefore:
						AddTo(before, node, change.NewNodes);
						break;
					case ChangeKind.InsertAfter:
						AddTo(after, node, change.NewNodes);
						break;
				}
			}
			var newNodes = replacements.ToDictionary(p => p.Key, p => p.Value.NewNodes.ToList());
			var topLevel = new List<SyntaxNode>();
			// The innermost changes first, so that a carried change reaches its outer replacement before that one is
			// itself carried.
			foreach(var target in targets.OrderByDescending(t => t.Ancestors().Count())) {
				var outer = target.Ancestors().FirstOrDefault(a => newNodes.ContainsKey(a));
				if(outer == null) {
					topLevel.Add(target);
					continue;
				}
				bool carry = (replacements.TryGetValue(target, out var own) ? own.CheckParent : null) ?? CheckParent;
				if(!carry)
					continue;
				var outerList = newNodes[outer];
				for(int i = 0; i < outerList.Count; i++) {
					var moved = FindMoved(outerList[i], outer, target);
					if(moved == null)
						continue;
					outerList[i] = ApplyAt(outerList[i], moved, newNodes.TryGetValue(target, out var list) ? list : null, Get(before, target), Get(after, target));
					break;
				}
			}
			var tracked = root.TrackNodes(topLevel);
			foreach(var target in topLevel) {
				var current = tracked.GetCurrentNode(target);
				if(current == null)
					continue;
				tracked = ApplyAt(tracked, current, newNodes.TryGetValue(target, out var list) ? list : null, Get(before, target), Get(after, target)) ?? tracked;
			}
			if(imports.Count > 0)
				tracked = InsertImports(tracked, imports, document);
			return tracked;
		}

		static void AddTo(Dictionary<SyntaxNode, List<SyntaxNode>> map, SyntaxNode key, IEnumerable<SyntaxNode> nodes) {
			if(!map.TryGetValue(key, out var list))
				map.Add(key, list = new List<SyntaxNode>());
			list.AddRange(nodes);
		}
		static List<SyntaxNode> Get(Dictionary<SyntaxNode, List<SyntaxNode>> map, SyntaxNode key) => map.TryGetValue(key, out var list) ? list : null;

		/// <summary>
		/// Replaces (or removes, for an empty list) the node inside the tree of <paramref name="container"/>, with
		/// the nodes to insert before and after it.
		/// </summary>
		static SyntaxNode ApplyAt(SyntaxNode container, SyntaxNode node, List<SyntaxNode> replacement, List<SyntaxNode> insertBefore, List<SyntaxNode> insertAfter) {
			if(replacement != null) {
				var all = (insertBefore ?? new List<SyntaxNode>()).Concat(replacement).Concat(insertAfter ?? new List<SyntaxNode>()).ToList();
				if(node == container)
					return all.Count == 1 ? all[0] : container;
				if(all.Count == 0)
					return container.RemoveNode(node, SyntaxRemoveOptions.KeepUnbalancedDirectives);
				if(all.Count == 1)
					return container.ReplaceNode(node, all[0]);
				return container.ReplaceNode(node, all);
			}
			var result = container.TrackNodes(node);
			if(insertBefore != null && insertBefore.Count > 0)
				result = result.InsertNodesBefore(result.GetCurrentNode(node), insertBefore);
			if(insertAfter != null && insertAfter.Count > 0)
				result = result.InsertNodesAfter(result.GetCurrentNode(node), insertAfter);
			return result;
		}

		/// <summary>
		/// The node of this root that a change names: itself when it is of this tree, else the node of the same kind,
		/// span and content (the tree was read again).
		/// </summary>
		static SyntaxNode FindInRoot(SyntaxNode root, SyntaxNode node) {
			if(node == null)
				return null;
			if(node.SyntaxTree == root.SyntaxTree)
				return node;
			if(node.Span.End > root.FullSpan.End)
				return null;
			var candidate = root.FindNode(node.Span, findInsideTrivia: true);
			for(var n = candidate; n != null && n.Span == node.Span; n = n.Parent)
				if(n.RawKind == node.RawKind && n.IsEquivalentTo(node))
					return n;
			return candidate.DescendantNodes().FirstOrDefault(n => n.Span == node.Span && n.RawKind == node.RawKind && n.IsEquivalentTo(node));
		}

		/// <summary>
		/// Where <paramref name="target"/> (a node inside <paramref name="outer"/>) stands in a replacement of outer:
		/// the node at the same path below the outermost of target's ancestors that the replacement holds a copy of.
		/// </summary>
		static SyntaxNode FindMoved(SyntaxNode replacement, SyntaxNode outer, SyntaxNode target) {
			var chain = target.AncestorsAndSelf().TakeWhile(a => a != outer).Reverse().ToList();
			foreach(var ancestor in chain) {
				var copy = replacement.DescendantNodesAndSelf().FirstOrDefault(n => n.RawKind == ancestor.RawKind && n.IsEquivalentTo(ancestor));
				if(copy == null)
					continue;
				var path = new List<int>();
				for(var n = target; n != ancestor; n = n.Parent)
					path.Insert(0, n.Parent.ChildNodes().ToList().IndexOf(n));
				SyntaxNode moved = copy;
				foreach(int index in path) {
					var children = moved.ChildNodes().ToList();
					if(index < 0 || index >= children.Count)
						return null;
					moved = children[index];
				}
				return moved.RawKind == target.RawKind ? moved : null;
			}
			return null;
		}

		static string NormalizeImport(SyntaxNode import) => new string(import.ToString().Where(c => !char.IsWhiteSpace(c) && c != ';').ToArray());

		static SyntaxNode InsertImports(SyntaxNode root, List<SyntaxNode> imports, Document document) {
			var generator = SyntaxGenerator.GetGenerator(document);
			var existing = new HashSet<string>(generator.GetNamespaceImports(root).Select(NormalizeImport));
			var toInsert = new List<SyntaxNode>();
			foreach(var import in imports)
				if(existing.Add(NormalizeImport(import)))
					toInsert.Add(import);
			if(toInsert.Count == 0)
				return root;
			return generator.InsertNamespaceImports(root, 0, toInsert);
		}

		static readonly string[] unusedImportDiagnostics = { "CS8019", "CS0105", "BC50001", "BC31051" };

		static async Task<Document> CompleteDocument(Document document, CancellationToken cancellationToken) {
			var root = await document.GetSyntaxRootAsync(cancellationToken).ConfigureAwait(false);
			if(root.GetAnnotatedNodesAndTokens(AddUsingOrImportAnnotations.Kind).Any())
				document = await ImportAdder.AddImportsAsync(document, AddUsingOrImportAnnotations.Annotation, null, cancellationToken).ConfigureAwait(false);
			root = await document.GetSyntaxRootAsync(cancellationToken).ConfigureAwait(false);
			if(root.GetAnnotatedNodesAndTokens(Simplifier.Annotation).Any())
				document = await Simplifier.ReduceAsync(document, Simplifier.Annotation, null, cancellationToken).ConfigureAwait(false);
			root = await document.GetSyntaxRootAsync(cancellationToken).ConfigureAwait(false);
			var weak = root.GetAnnotatedNodes(WeakUsingOrImportAnnotation.Kind).ToList();
			if(weak.Count > 0 && document.SupportsSemanticModel) {
				var semantic = await document.GetSemanticModelAsync(cancellationToken).ConfigureAwait(false);
				var unused = semantic.GetDiagnostics(null, cancellationToken)
					.Where(d => unusedImportDiagnostics.Contains(d.Id))
					.Select(d => d.Location.SourceSpan).ToList();
				var toRemove = weak.Where(w => unused.Any(span => w.Span.Contains(span))).ToList();
				if(toRemove.Count > 0)
					document = document.WithSyntaxRoot(root.RemoveNodes(toRemove, SyntaxRemoveOptions.KeepUnbalancedDirectives));
			}
			root = await document.GetSyntaxRootAsync(cancellationToken).ConfigureAwait(false);
			if(root.GetAnnotatedNodesAndTokens(Formatter.Annotation).Any())
				document = await Formatter.FormatAsync(document, Formatter.Annotation, null, cancellationToken).ConfigureAwait(false);
			return document;
		}
	}
}
