using System;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.ZenmeRix.Decompiler {
	class TryCatchOptimizer : Optimizer {
	  /// <summary>
	  /// Filled by GetExceptionBlock for each Catch built and read by Optimize; it is never
	  /// cleared, so it accumulates across calls on the same instance.
	  /// </summary>
	  System.Collections.Generic.List<Variable> _ExceptionVariables = new System.Collections.Generic.List<Variable>();
		public TryCatchOptimizer(DeclarationCache cache) : base(cache) {
		}
		/// <summary>
		/// Fetches the references before removing the catch variable from the cache, then registers
		/// each of them against the clone.
		/// </summary>
		void TransferReferences(Variable catchVariable, Variable variableClone) {
			var expressionList = OptimizeHelper.Cache.GetReferences(catchVariable);
			OptimizeHelper.Cache.Remove(catchVariable);
			foreach (Expression expression in expressionList)
				OptimizeHelper.Cache.Add(expression, variableClone);
		}
		LanguageElement GetExceptionBlock(ExceptionBlockInfo exceptionBlockInfo) {
			switch (exceptionBlockInfo.Type) {
				case ExceptionBlockType.Try:
					return new Try();
				case ExceptionBlockType.Finally:
					return new Finally();
				case ExceptionBlockType.Catch:
					Variable v = OptimizeHelper.Variables[exceptionBlockInfo.LocalVariableIndex];
					_ExceptionVariables.Add(v);
					return new Catch() {
						ExceptionVariable = v
					};
				default:
					return null;
			}			
		}
		/// <summary>
		/// Returns the index of the end label that closed the current level, or nodes.Count when
		/// the list runs out. Every node, label or not, is added to rootElement; named labels
		/// become plain Label nodes and unnamed ones fake copies. A Try is not optimized at once:
		/// its contents are optimized on the node after a later block closed by an EndBlock label,
		/// and a Finally met at that point gets a fake copy inserted into the Try ahead of its
		/// trailing fake markers.
		/// </summary>
		int FindExceptionBlocks(LanguageElement rootElement, LanguageElementCollection nodes, int startIndex) {
			bool optimizeExceptionBlock = false;
			Try tryFound = null;
			for (int i = startIndex; i < nodes.Count; i++) {
				LanguageElement node = nodes[i];
				ExceptionBlockLabel currentLabel = node as ExceptionBlockLabel;
				if (currentLabel != null) {
          if (!string.IsNullOrEmpty(currentLabel.Name))
            rootElement.AddNode(new Label() { Name = currentLabel.Name } );
					else
					  rootElement.AddNode(GetFakeClone(currentLabel));
				} else
					rootElement.AddNode(node);
				if (optimizeExceptionBlock) {
					if (node.ElementType == LanguageElementType.Finally && tryFound != null)
						InsertBeforeFakeNode(tryFound, GetFakeClone(node));
					OptimizeExceptionBlock(tryFound);
					optimizeExceptionBlock = false;
					tryFound = null;
				}
				// Fake labels are markers produced by this pass and never open a block.
				if (currentLabel != null && !currentLabel.IsFakeNode) {
					if (currentLabel.ExceptionBlockInfo.Type == ExceptionBlockType.EndBlock || currentLabel.ExceptionBlockInfo.Type == ExceptionBlockType.EndTry)
						return i;
					LanguageElement exceptionBlock = GetExceptionBlock(currentLabel.ExceptionBlockInfo);
          if (!string.IsNullOrEmpty(currentLabel.Name))
            exceptionBlock.AddNode(GetFakeClone(new Label() { Name = currentLabel.Name }));
          else
					  exceptionBlock.AddNode(GetFakeClone(currentLabel));
					// The recursive call fills exceptionBlock and returns the index of its end
					// label, so the outer loop resumes after it.
					i = FindExceptionBlocks(exceptionBlock, nodes, i + 1);
					rootElement.AddNode(exceptionBlock);
					if (exceptionBlock.ElementType == LanguageElementType.Try)
						tryFound = exceptionBlock as Try;
					else
						OptimizeExceptionBlock(exceptionBlock);
					if (i >= nodes.Count)
						break;
					currentLabel = nodes[i] as ExceptionBlockLabel;
					if (currentLabel != null && currentLabel.ExceptionBlockInfo.Type == ExceptionBlockType.EndBlock) {
						optimizeExceptionBlock = true;
						rootElement.AddNode(GetFakeClone(currentLabel));
					}
				}
			}
			return nodes.Count;
		}
		void OptimizeExceptionBlock(LanguageElement block) {
			if (block == null)
				return;
			LanguageElementCollection nodes = OptimizeHelper.GetNodes(block);
			block.RemoveAllNodes();
			nodes = OptimizeHelper.OptimizeTree(nodes, Cache);
			block.AddNodes(nodes);
		}
		LanguageElement GetFakeClone(LanguageElement element) {
			LanguageElement le = element.Clone() as LanguageElement;
			le.SetFakeFlag(true);
			return le;
		}
		/// <summary>
		/// Inserts node just after the last non-fake child, that is ahead of the trailing fake
		/// markers; if every child is fake nothing is inserted.
		/// </summary>
		void InsertBeforeFakeNode(LanguageElement element, LanguageElement node) {
			for (int i = element.NodeCount - 1; i >= 0; i--) {
				if (!(element.Nodes[i] as LanguageElement).IsFakeNode) {
					element.InsertNode(i + 1, node);
					break;
				} 
			}
		}
		void RemoveFakeElements(LanguageElement block) {
			// Iterates backwards so removing a node does not shift the indexes still to visit;
			// fake nodes are detached with their subtrees, others are searched recursively.
			for (int i = block.NodeCount - 1; i >= 0; i--) {
				LanguageElement e = block.Nodes[i] as LanguageElement;
				if (e.IsFakeNode) {
					block.RemoveNode(e);
					e.SetParent(null);
				}
				else
					RemoveFakeElements(e);
			}
		}
		void FindExceptionBlocks(LanguageElement rootElement) {
			var nodes = OptimizeHelper.GetNodes(rootElement);
			rootElement.RemoveAllNodes();
			FindExceptionBlocks(rootElement, nodes, 0);
			RemoveFakeElements(rootElement);
		}
		public override LanguageElementCollection Optimize(LanguageElementCollection nodes) {
			Method method = new Method();
			method.AddNodes(nodes);
			FindExceptionBlocks(method);
			LanguageElementCollection result = new LanguageElementCollection();
			// Keeps only nodes that are not recorded catch variables, detaching each from the
			// temporary Method before returning it.
			for (int i = 0; i < method.NodeCount; i++) {
			  var variable = method.Nodes[i] as Variable;
			  if (!_ExceptionVariables.Contains(variable)) {
			    var element = method.Nodes[i] as LanguageElement;
			    element.SetParent(null);
			    result.Add(element);
			  }
			}
			return result;
		}
	}
}
