/*
 * Builds a tree of PG nodes from a tree of code elements. Statements and expressions that are not
 * compound become term nodes. Blocks, loops, using, lock and try become sequence nodes, while if,
 * switch and conditional expressions become a condition followed by a parallel node of
 * alternatives. GetPGNodeFromElement is the entry point, and the per-construct builders call back
 * into it for every nested element, passing the node that will hold the result as its parent.
 * Where a branch may be skipped, an empty PGTermNode is added as an extra alternative, and
 * LoopsMode decides whether a for loop body is required or optional.
 */
using System.Collections;
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis {
	public class PGConstructor {
		/// <summary>
		/// Sequence by default; only GetPGNodeFromFor reads it.
		/// </summary>
		private PGConstructorCalculationMode _LoopsMode;
		public PGConstructor() {
			_LoopsMode = PGConstructorCalculationMode.Sequence;
			PGTermNode.RefreshCounters();
		}
		private bool IsSimpleNode(IElement element) {
			// Elements with CompletesPrevious set never become term nodes, and
			// GetPGNodeFromElement returns null for them unless they are composite.
			if (element == null || element.CompletesPrevious)
				return false;
			return element is IStatement || element is IExpression || element is IVariableDeclarationStatement;
		}
		private bool IsParallelNode(IElement element) {
			return element is IIfStatement || element is ISwitchStatement || element is IConditionalExpression;
		}
		private bool IsSequenceNode(IElement element) {
			return element is Block || element is IFakeStatement || element is IMethodElement || element is IDoStatement
				|| element is IWhileStatement || element is IForStatement || element is IForEachStatement
				|| element is IUsingStatement || element is ILockStatement || element is ITryStatement || element is IUnsafeStatement;
		}
		private bool IsCompositeNode(IElement element) {
			return IsSequenceNode(element) || IsParallelNode(element);
		}
		/// <summary>
		/// For try, catch, catch, finally, the loop steps over each catch and returns the finally.
		/// For a try followed by catches only, or by any other sibling, it returns null.
		/// </summary>
		private IFinallyStatement GetFinallyForTry(ITryStatement element) {
			IFinallyStatement result = null;
			if (element == null)
				return result;
			IElement sibling = element.NextSibling;
			while (sibling != null) {
				// Any sibling that is neither a catch nor a finally ends the search, so only a
				// finally right after the try's chain of catches is found.
				if (!(sibling is ICatchStatement) && !(sibling is IFinallyStatement))
					break;
				if (sibling is ICatchStatement)
					sibling = sibling.NextSibling;
				if (sibling is IFinallyStatement) {
					result = sibling as IFinallyStatement;
					break;
				}
			}
			return result;
		}
		private PGSequenceNode GetPGNodeFromSequenceBlock(PGNode parent, IElement element) {
			if (element == null)
				return null;
			// Only the element's code children form the sequence; header parts such as conditions
			// are added by the callers.
			return GetPGNodeFromSequelceElements(parent, element.CodeChildren);
		}
		private PGSequenceNode GetPGNodeFromSequelceElements(PGNode parent, IEnumerable nodes) {
			if (nodes == null)
				return null;
			PGSequenceNode result = new PGSequenceNode(parent);
			// Items that are not IElement are skipped, and AddNode drops elements that build to
			// null, so the sequence may have fewer children than the input.
			foreach (var node in nodes) {
				IElement element = node as IElement;
				if (element != null) {
					PGNode pg = GetPGNodeFromElement(result, element);
					result.AddNode(pg);
				}
			}
			return result;
		}
		private PGSequenceNode GetPGNodeFromForEach(PGNode parent, IForEachStatement element) {
			if (element == null)
				return null;
			PGSequenceNode result = new PGSequenceNode(parent);
			// The order is loop variable, then collection expression, then body, and each is added
			// only if present.
			if (element.LoopVariable != null) {
				PGNode loopPG = GetPGNodeFromElement(result, element.LoopVariable);
				result.AddNode(loopPG);
			}
			if (element.Expression != null) {
				PGNode exprPG = GetPGNodeFromElement(result, element.Expression);
				result.AddNode(exprPG);
			}
			PGSequenceNode blockPG = GetPGNodeFromSequenceBlock(result, element);
			result.AddNode(blockPG);
			return result;
		}
		private PGSequenceNode GetPGNodeFromUsingStatement(PGNode parent, IUsingStatement element) {
			if (element == null)
				return null;
			PGSequenceNode result = new PGSequenceNode(parent);
			// The initializer sequence is added only if at least one initializer produced a node.
			if (element.Initializers != null && element.Initializers.Count > 0) {
				PGSequenceNode init = new PGSequenceNode(result);
				// Children are created with init as their parent and added to init, so their
				// Parent is the node that holds them.
				foreach (IElement el in element.Initializers) {
					PGNode pg = GetPGNodeFromElement(init, el);
					if (pg != null)
						init.AddNode(pg);
				}
				if (init.Nodes.Count > 0)
					result.AddNode(init);
			}
			PGSequenceNode blockPG = GetPGNodeFromSequenceBlock(result, element);
			result.AddNode(blockPG);
			return result;
		}
		private PGSequenceNode GetPGNodeFromLockStatement(PGNode parent, ILockStatement element) {
			if (element == null)
				return null;
			PGSequenceNode result = new PGSequenceNode(parent);
			if (element.Expression != null) {
				PGNode exprPG = GetPGNodeFromElement(result, element.Expression);
				result.AddNode(exprPG);
			}
			PGSequenceNode blockPG = GetPGNodeFromSequenceBlock(result, element);
			result.AddNode(blockPG);
			return result;
		}
		private PGSequenceNode GetPGNodeFromWhile(PGNode parent, IWhileStatement element) {
			if (element == null)
				return null;
			PGSequenceNode result = new PGSequenceNode(parent);
			PGNode condition = null;
			if (element.Condition != null)
				condition = GetPGNodeFromElement(result, element.Condition);
			// The condition precedes the body; a missing condition is dropped by AddNode.
			result.AddNode(condition);
			PGSequenceNode body = GetPGNodeFromSequenceBlock(result, element);
			result.AddNode(body);
			return result;
		}
		private PGSequenceNode GetPGNodeFromDo(PGNode parent, IDoStatement element) {
			if (element == null)
				return null;
			PGSequenceNode result = new PGSequenceNode(parent);
			// The body is placed before the condition, matching the do loop's first run of the
			// body, which happens before any test.
			PGSequenceNode body = GetPGNodeFromSequenceBlock(result, element);
			result.AddNode(body);
			PGNode condition = null;
			if (element.Condition != null)
				condition = GetPGNodeFromElement(result, element.Condition);
			result.AddNode(condition);
			return result;
		}
		private PGSequenceNode GetPGNodeFromIf(PGNode parent, IIfStatement element) {
			if (element == null)
				return null;
			PGSequenceNode result = new PGSequenceNode(parent);
			PGNode condition = null;
			if (element.Condition != null)
				condition = GetPGNodeFromElement(result, element.Condition);
			result.AddNode(condition);
			// The alternatives are the if body and the else part.
			PGParallelNode parallel = new PGParallelNode(result);
			PGSequenceNode ifBody = GetPGNodeFromSequenceBlock(parallel, element);
			parallel.AddNode(ifBody);
			// Without an else, this empty term node stands for the path where the condition is
			// false, so that path is still represented.
			PGNode elseBody = new PGTermNode(parallel);
			if (element.ElseStatement != null) {
				IElement elsePart = element.ElseStatement;
				elseBody = GetPGNodeFromSequenceBlock(parallel, elsePart);
			}
			if (elseBody != null)
				parallel.AddNode(elseBody);
			result.AddNode(parallel);
			return result;
		}
		private PGCompositeNode GetPGNodeFromSwitch(PGNode parent, ISwitchStatement element) {
			if (element == null)
				return null;
			PGCompositeNode result = new PGSequenceNode(parent);
			PGNode condition = null;
			if (element.Expression != null)
				condition = GetPGNodeFromElement(result, element.Expression);
			result.AddNode(condition);
			PGCompositeNode parallel = new PGParallelNode(result);
			bool hasDefault = false;
			if (element.CaseStatements != null) {
				for (int i = 0; i < element.CaseStatements.Count; i++) {
					ICaseStatement cs = element.CaseStatements[i];
					if (cs != null) {
						if (cs.IsDefault)
							hasDefault = true;
						PGSequenceNode cse = GetPGNodeFromSequenceBlock(parallel, cs);
						if (cse != null)
							parallel.AddNode(cse);
					}
				}
			}
			// With no default case, an empty term stands for no case matching. For example, cases
			// 1 and 2 without a default give three alternatives.
			if (!hasDefault) {
				PGTermNode empty = new PGTermNode(parallel);
				parallel.AddNode(empty);
			}
			result.AddNode(parallel);
			return result;
		}
		private PGCompositeNode GetPGNodeFromConditionalExpression(PGNode parent, IConditionalExpression element) {
			if (element == null)
				return null;
			PGCompositeNode result = new PGSequenceNode(parent);
			PGNode condition = null;
			if (element.Condition != null)
				condition = GetPGNodeFromElement(result, element.Condition);
			result.AddNode(condition);
			PGParallelNode parallel = new PGParallelNode(result);
			// Both arms are alternatives; AddNode ignores an arm that builds to null.
			PGNode truePart = GetPGNodeFromElement(parallel, element.TrueExpression);
			parallel.AddNode(truePart);
			PGNode falsePart = GetPGNodeFromElement(parallel, element.FalseExpression);
			parallel.AddNode(falsePart);
			result.AddNode(parallel);
			return result;
		}
		private PGCompositeNode GetPGNodeFromFor(PGNode parent, IForStatement element) {
			if (element == null)
				return null;
			PGCompositeNode result = new PGSequenceNode(parent);
			// The initializers and the condition are built first and added in that order, so they
			// precede the loop body in the sequence.
			PGSequenceNode initializerBlock = GetPGNodeFromSequelceElements(result, element.Initializers);
			PGNode condition = GetPGNodeFromElement(result, element.Condition);
			result.AddNode(initializerBlock);
			result.AddNode(condition);
			// In Parallel mode, body plus incrementors form one alternative and an empty term
			// forms the other, representing zero iterations. In Sequence mode they follow the
			// condition directly.
			if (_LoopsMode == PGConstructorCalculationMode.Parallel) {
				PGParallelNode parallel = new PGParallelNode(result);
				PGSequenceNode mainSequence = new PGSequenceNode(parallel);
				parallel.AddNode(mainSequence);
				// Incrementors are built before the body but added after it, so the tree holds the
				// body first and then the incrementors.
				PGSequenceNode incrementorsBlock = GetPGNodeFromSequelceElements(mainSequence, element.Incrementors);
				PGSequenceNode codeBlock = GetPGNodeFromSequenceBlock(mainSequence, element);
				mainSequence.AddNode(codeBlock);
				mainSequence.AddNode(incrementorsBlock);
				PGTermNode empty = new PGTermNode(parallel);
				parallel.AddNode(empty);
				result.AddNode(parallel);
			}
			else {
				PGSequenceNode incrementorsBlock = GetPGNodeFromSequelceElements(result, element.Incrementors);
				PGSequenceNode codeBlock = GetPGNodeFromSequenceBlock(result, element);
				result.AddNode(codeBlock);
				result.AddNode(incrementorsBlock);
			}
			return result;
		}
		private PGSequenceNode GetPGNodeFromFinally(PGNode parent, ITryStatement element) {
			// The finally body becomes a plain sequence. The result is null when no finally
			// follows the try's catches, and AddNode then drops it.
			IFinallyStatement fs = GetFinallyForTry(element);
			if (fs == null)
				return null;
			PGSequenceNode result = GetPGNodeFromSequenceBlock(parent, fs);
			return result;
		}
		private PGParallelNode GetPGNodeFromCatch(PGNode parent, ITryStatement element) {
			// Only catch clauses that directly follow the try as consecutive siblings are
			// gathered; the loop stops at the first sibling that is not a catch.
			if (element == null || element.NextSibling == null || !(element.NextSibling is ICatchStatement))
				return null;
			PGParallelNode result = new PGParallelNode(parent);
			ICatchStatement cs = element.NextSibling as ICatchStatement;
			while (cs != null) {
				PGSequenceNode cbs = GetPGNodeFromSequenceBlock(result, cs);
				result.AddNode(cbs);
				cs = cs.NextSibling as ICatchStatement;
			}
			return result;
		}
		private PGCompositeNode GetPGNodeFromTryStatement(PGNode parent, ITryStatement element) {
			if (element == null)
				return null;
			PGCompositeNode result = new PGSequenceNode(parent);
			// The try block and the catch alternatives run in parallel, and the finally block
			// follows them in sequence, parented to the outer node rather than the parallel one.
			PGParallelNode tryCatchOperation = new PGParallelNode(result);
			PGSequenceNode tryBlock = GetPGNodeFromSequenceBlock(tryCatchOperation, element);
			PGParallelNode catchBlock = GetPGNodeFromCatch(tryCatchOperation, element);
			tryCatchOperation.AddNode(tryBlock);
			tryCatchOperation.AddNode(catchBlock);
			PGSequenceNode finBlock = GetPGNodeFromFinally(result, element);
			result.AddNode(tryCatchOperation);
			result.AddNode(finBlock);
			return result;
		}
		/// <summary>
		/// Returns null for anything other than the three parallel kinds.
		/// </summary>
		private PGCompositeNode GetPGNodeFromParallelElement(PGNode parent, IElement element) {
			if (element is IIfStatement)
				return GetPGNodeFromIf(parent, element as IIfStatement);
			if (element is ISwitchStatement)
				return GetPGNodeFromSwitch(parent, element as ISwitchStatement);
			if (element is IConditionalExpression)
				return GetPGNodeFromConditionalExpression(parent, element as IConditionalExpression);
			return null;
		}
		private PGCompositeNode GetPGNodeFromSequenceElement(PGNode parent, IElement element) {
			// These four kinds have no header parts, so their code children are the whole
			// sequence.
			if (element is IMethodElement || element is Block || element is IUnsafeStatement || element is IFakeStatement)
				return GetPGNodeFromSequenceBlock(parent, element);
			if (element is IDoStatement)
				return GetPGNodeFromDo(parent, element as IDoStatement);
			if (element is IWhileStatement)
				return GetPGNodeFromWhile(parent, element as IWhileStatement);
			if (element is IForStatement)
				return GetPGNodeFromFor(parent, element as IForStatement);
			if (element is ForEach)
				return GetPGNodeFromForEach(parent, element as IForEachStatement);
			if (element is IUsingStatement)
				return GetPGNodeFromUsingStatement(parent, element as IUsingStatement);
			if (element is ILockStatement)
				return GetPGNodeFromLockStatement(parent, element as ILockStatement);
			if (element is ITryStatement)
				return GetPGNodeFromTryStatement(parent, element as ITryStatement);
			// Null for any element that no branch above matches.
			return null;
		}
		private PGCompositeNode GetPGCompositeNodeFromElement(PGNode parent, IElement element) {
			if (element == null)
				return null;
			if (IsParallelNode(element))
				return GetPGNodeFromParallelElement(parent, element);
			return GetPGNodeFromSequenceElement(parent, element);
		}
		private PGTermNode GetPGTermNodeFromElement(PGNode parent, IElement element) {
			return new PGTermNode(parent, element);
		}
		public PGNode GetPGNodeFromElement(PGNode parent, IElement element) {
			PGNode result = null;
			if (element == null)
				return result;
			// The composite test comes first, so an element that is also a statement or expression
			// becomes a composite node rather than a term.
			if (IsCompositeNode(element))
				return GetPGCompositeNodeFromElement(parent, element);
			if (IsSimpleNode(element))
				return GetPGTermNodeFromElement(parent, element);
			// Elements that are neither composite nor simple yield null.
			return result;
		}
		public PGNodeCollection GetPGNodeCollectionFromElementNodes(PGNode parent, ArrayList nodes) {
			PGNodeCollection result = new PGNodeCollection();
			// Null or empty input gives an empty collection, not null.
			if (nodes == null || nodes.Count == 0)
				return result;
			for (int i = 0; i < nodes.Count; i++) {
				IElement element = (nodes[i] as IElement);
				if (element != null) {
					// Each top-level element is built with a null parent, which makes it a root
					// whose ToString omits the outer parentheses.
					PGNode node = GetPGNodeFromElement(null, element);
					if (node != null)
						result.Add(node);
				}
			}
			return result;
		}
		/// <summary>
		/// Changing this affects only for loops built after the change.
		/// </summary>
		internal PGConstructorCalculationMode LoopsMode {
			get { return _LoopsMode; }
			set { _LoopsMode = value; }
		}
	}
}
