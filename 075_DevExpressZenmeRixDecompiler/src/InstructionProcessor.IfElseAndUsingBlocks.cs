using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;

namespace DevExpress.ZenmeRix.Decompiler {
	public partial class InstructionProcessor {
		#region Optimize if else
		/// <summary>
		/// Returns the statements that replace the pair. An empty collection means nothing was
		/// rewritten, so the caller keeps the original node. Callers pass null for elseStatement
		/// when no Else follows, so a lone If always yields an empty result.
		/// </summary>
		LanguageElementCollection GetOptimizedIfElse(If ifStatement, Else elseStatement, bool elseIsLastNode) {
			LanguageElementCollection result = new LanguageElementCollection();
			if (ifStatement == null || elseStatement == null)
				return result;

			// An empty if body, e.g. "if (c) {} else { x(); }", becomes "if (!c) { x(); }", using
			// the reversed condition and the optimized else nodes.
			if (ifStatement.Nodes == null || ifStatement.NodeCount == 0) {
				If ifNot = new If();
				ifNot.Condition = OptimizeHelper.ReverseCondition(ifStatement.Condition as Expression, OptimizeHelper.Processor);
				foreach (LanguageElement node in OptimizeIfElseBlocks(elseStatement.Nodes))
					ifNot.AddNode(node);
				result.Add(ifNot);
				return result;
			}

			// These hold a branch's statement only when that branch has exactly one node. With
			// more nodes they stay null, and the flow-break checks below fail for that branch.
			LanguageElement last = ifStatement.NodeCount == 1 ? ifStatement.Nodes[0] as LanguageElement : null;
			LanguageElement lastElse = elseStatement.NodeCount == 1 ? elseStatement.Nodes[0] as LanguageElement : null;
			// When both single statements break flow, IsPriorFlowBreackNode decides which block to
			// drop. When only one side breaks flow, which side it is determines the result.
			if (OptimizeHelper.IsFlowBreakNode(last) && OptimizeHelper.IsFlowBreakNode(lastElse)) {
				if (IsPriorFlowBreackNode(lastElse, last))
					return RemoveIfBlock(ifStatement, elseStatement);
				return RemoveElseBlock(ifStatement, elseStatement);
			}
			if (OptimizeHelper.IsFlowBreakNode(last)) {
				return RemoveElseBlock(ifStatement, elseStatement);
			}
			if (OptimizeHelper.IsFlowBreakNode(lastElse))
				return RemoveIfBlock(ifStatement, elseStatement);

			NodeList nodes = elseStatement.Nodes;

			LanguageElementCollection ifNodes = OptimizeIfElseBlocks(ifStatement.Nodes);
			// With an empty else, only the rebuilt If is returned, so the Else node drops out of
			// the output.
			if (nodes == null || nodes.Count == 0) {
				ifStatement.RemoveAllNodes();
				ifStatement.AddNodes(ifNodes);
				result.Add(ifStatement);
				return result;
			}

			LanguageElementCollection elseNodes = OptimizeIfElseBlocks(elseStatement.Nodes);
			// Applies only when the Else is the last node of its list. If both optimized bodies
			// also end in a flow break, the else block is removed just as in the single-statement
			// case.
			if (elseIsLastNode && OptimizeHelper.IsFlowBreakNode(ifNodes[ifNodes.Count - 1])) {
				if (OptimizeHelper.IsFlowBreakNode(elseNodes[elseNodes.Count - 1])) {
					return RemoveElseBlock(ifStatement, elseStatement);
				}
				// The if body ends in a flow break but the else body does not: the if keeps its
				// body and the else body is emitted after it unguarded.
				ifStatement.RemoveAllNodes();
				ifStatement.AddNodes(ifNodes);
				result.Add(ifStatement);
				foreach (LanguageElement node in elseNodes)
					result.Add(node);
				return result;
			}

			// General case: both bodies are replaced by their recursively optimized versions, and
			// the pair keeps its shape.
			ifStatement.RemoveAllNodes();
			ifStatement.AddNodes(ifNodes);

			elseStatement.RemoveAllNodes();
			elseStatement.AddNodes(elseNodes);
			result.Add(ifStatement);
			result.Add(elseStatement);
			return result;
		}
		#endregion

		#region Reverse if-else blocks
		/// <summary>
		/// Works in two passes. First, each element plus a directly following Else is offered to
		/// GetReversedIfElse, and a non-empty result replaces both. Then every resulting element,
		/// replacements included, has its children processed recursively. hasChanges is true if
		/// anything was rewritten at any depth.
		/// </summary>
		LanguageElementCollection ReverseIfElseBlocks(NodeList nodes, out bool hasChanges) {
			hasChanges = false;
			LanguageElementCollection result = new LanguageElementCollection();
			if (nodes == null || nodes.Count == 0)
				return result;
			int count = nodes.Count;
			for (int i = 0; i < count; i++) {
				LanguageElement element = nodes[i] as LanguageElement;
				if (element != null) {
					If ifStatement = element as If;
					Else elseStatement = i < count - 1 ? nodes[i + 1] as Else : null;
					LanguageElementCollection reversedNodes = GetReversedIfElse(ifStatement, elseStatement);
					if (reversedNodes == null || reversedNodes.Count == 0) {
						result.Add(element);
					}
					else {
						result.AddRange(reversedNodes);
						hasChanges = true;
						// Skips the Else at i + 1, which the replacement already covers.
						i++;
					}
				}
			}
			foreach (LanguageElement element in result) {
				if (element != null) {
					bool innerHasChanges;
					LanguageElementCollection reversedNodes = ReverseIfElseBlocks(element.Nodes, out innerHasChanges);
					if (innerHasChanges) {
						element.RemoveAllNodes();
						foreach (LanguageElement node in reversedNodes)
							element.AddNode(node);
						hasChanges = true;
					}
				}
			}
			return result;
		}
		#endregion

		#region Optimize if-else blocks
		LanguageElementCollection OptimizeIfElseBlocks(NodeList nodes) {
			bool hasChanges;
			return OptimizeIfElseBlocks(nodes, out hasChanges);
		}
		/// <summary>
		/// Unlike ReverseIfElseBlocks, this recurses into children only for elements that were not
		/// replaced. Replaced pairs get their bodies optimized inside GetOptimizedIfElse instead.
		/// </summary>
		LanguageElementCollection OptimizeIfElseBlocks(NodeList nodes, out bool hasChanges) {
			hasChanges = false;
			LanguageElementCollection result = new LanguageElementCollection();
			if (nodes == null || nodes.Count == 0)
				return result;
			int count = nodes.Count;
			for (int i = 0; i < count; i++) {
				LanguageElement element = nodes[i] as LanguageElement;
				if (element != null) {
					If ifStatement = element as If;
					if (ifStatement != null) {
						// Every If's condition is simplified before the pair is examined, even
						// when the pair is then left as it is. This change alone does not set
						// hasChanges.
						ifStatement.SetCondition(RemoveRedundantInversions(ifStatement.Condition));
					}
					Else elseStatement = i < count - 1 ? nodes[i + 1] as Else : null;
					// True when the Else at i + 1 is the final node of this list, e.g. i = 3 in a
					// list of 5.
					bool elseIsLastNode = i == count - 2;
					LanguageElementCollection optimizedNodes = GetOptimizedIfElse(ifStatement, elseStatement, elseIsLastNode);
					if (optimizedNodes == null || optimizedNodes.Count == 0) {
						bool innerHasChanges;
						LanguageElementCollection reversedNodes = OptimizeIfElseBlocks(element.Nodes, out innerHasChanges);
						if (innerHasChanges) {
							element.RemoveAllNodes();
							foreach (LanguageElement node in reversedNodes)
								element.AddNode(node);
							hasChanges = true;
						}
						result.Add(element);
					}
					else {
						result.AddRange(optimizedNodes);
						hasChanges = true;
						// Skips the Else that was consumed together with the If.
						i++;
					}
				}
			}
			return result;
		}
		#endregion

		#region Find usings and convert to foreach
		/// <summary>
		/// Rewrites allNodes in place and returns that same collection.
		/// </summary>
		LanguageElementCollection FindUsingOrForeachBlocks(LanguageElementCollection allNodes) {
			FindUsingOrForeachBlocks(allNodes, null);
			return allNodes;
		}
		/// <summary>
		/// With root null the top-level list is scanned, otherwise root's children. Each node's
		/// children are processed before its own index is tested, and indexes run from last to
		/// first. At each index the using pattern is tried first, and the for-to-foreach conversion
		/// only when that fails.
		/// </summary>
		void FindUsingOrForeachBlocks(LanguageElementCollection allNodes, LanguageElement root) {
			NodeList nodes = root == null ? allNodes : root.Nodes;
			for (int i = nodes.Count - 1; i >= 0; i--) {
				LanguageElement element = nodes[i] as LanguageElement;
				if (element != null && element.NodeCount > 0)
					FindUsingOrForeachBlocks(allNodes, element);
				if (!TryOptimizeUsingBlock(nodes, i, root))
					TryOptimizeForLoop(nodes, i, root, allNodes);
			}
		}
		bool TryOptimizeForLoop(NodeList nodes, int i, LanguageElement root, LanguageElementCollection allNodes) {
			For forLoop = null;
			Variable tmpArrayDeclaration = null;
			Assignment tmpArrayAssignment, elementAssignment;
			Dictionary<LanguageElement, ElementReferenceExpression> refsForInline = null;
			if (!CanConvertToForeach(nodes, i, out tmpArrayDeclaration, out refsForInline, out tmpArrayAssignment, out elementAssignment, out forLoop))
				return false;
			// Conversion proceeds only when AllRefsWillBeInlined accepts the temporary's
			// references from Cache together with the three references that the rewrite removes.
			if (!AllRefsWillBeInlined(Cache.GetReferences(tmpArrayDeclaration), refsForInline, allNodes, false))
				return false;
			// The foreach is inserted at the loop's index, then the temporary assignment and the
			// loop are removed. Labels between them are left in place.
			ForEach newForeach = ConvertToForeach(forLoop, tmpArrayAssignment, elementAssignment);
			if (root != null) {
				root.InsertNode(i, newForeach);
				root.RemoveNodes(new LanguageElementCollection() { tmpArrayAssignment, forLoop });
			}
			else {
				nodes.Insert(i, newForeach);
				nodes.Remove(tmpArrayAssignment);
				nodes.Remove(forLoop);
			}
			return true;
		}
		/// <summary>
		/// Turns "tmp = expr; for (...; ... &lt; tmp.Length; ...) { e = tmp[...]; rest }" into
		/// "foreach (e in expr) { rest }". The iterator is the element assignment's left side and
		/// the collection is the temporary's right side, so tmp disappears. The body is gathered
		/// into its own collection after the element assignment is taken out.
		/// </summary>
		ForEach ConvertToForeach(For forLoop, Assignment tmpArrayAssignment, Assignment elementAssignment) {
			ForEach newForeach = new ForEach();
			forLoop.RemoveNode(elementAssignment);
			LanguageElementCollection forNodes = new LanguageElementCollection();
			forNodes.AddRange(forLoop.Nodes);
			newForeach.AddDetailNode(elementAssignment.LeftSide);
			newForeach.Expression = tmpArrayAssignment.Expression;
			newForeach.AddNodes(forNodes);
			return newForeach;
		}
		/// <summary>
		/// Matches the pattern that ConvertToForeach consumes. i must be at least 1 so that an
		/// assignment can precede the loop, and labels before the loop are skipped. The loop
		/// condition's right side must be a member named Length, qualified by the variable the
		/// assignment writes. The first non-label body statement must assign an indexer over that
		/// same variable. The index variable, initializer and increment are not checked. All
		/// outputs start null.
		/// </summary>
		bool CanConvertToForeach(NodeList nodes, int i, out Variable tmpArrayDeclaration, out Dictionary<LanguageElement, ElementReferenceExpression> refsForInline, out Assignment tmpArrayAssignment, out Assignment elementAssignment, out For forLoop) {
			forLoop = null;
			tmpArrayAssignment = null;
			elementAssignment = null;
			tmpArrayDeclaration = null;
			refsForInline = null;
			if (i < 1 || i >= nodes.Count)
				return false;
			forLoop = nodes[i] as For;
			if (forLoop == null)
				return false;
			while (i > 0 && nodes[--i] is Label) { };
			// The check i >= 0 lets an assignment at index 0 be accepted, matching the guard
			// above.
			tmpArrayAssignment = i >= 0 ? nodes[i] as Assignment : null;
			if (tmpArrayAssignment == null)
				return false;
			RelationalOperation condition = forLoop.Condition as RelationalOperation;
			QualifiedElementReference lengthPropertyRef = condition != null ? condition.RightSide as QualifiedElementReference : null;
			if (lengthPropertyRef == null)
				return false;
			if (lengthPropertyRef.Name != "Length" || lengthPropertyRef.Qualifier == null)
				return false;
			tmpArrayDeclaration = Cache.GetDeclaration(lengthPropertyRef.Qualifier) as Variable;
			if (tmpArrayDeclaration == null || tmpArrayDeclaration != Cache.GetDeclaration(tmpArrayAssignment.LeftSide))
				return false;
			// Reuses i to scan the loop body. Starting from -1, the pre-increment stops at the
			// first non-label node, or at NodeCount if every node is a label.
			i = -1;
			while (++i < forLoop.NodeCount && forLoop.Nodes[i] is Label) { };
			elementAssignment = i < forLoop.NodeCount ? forLoop.Nodes[i] as Assignment : null;
			IndexerExpression indexer = elementAssignment != null ? elementAssignment.Expression as IndexerExpression : null;
			if (indexer == null)
				return false;
			if (indexer.Qualifier == null || tmpArrayDeclaration != Cache.GetDeclaration(indexer.Qualifier))
				return false;
			// Keys are the three statements that mention the temporary; values are those mentions,
			// which vanish with the rewrite.
			refsForInline = new Dictionary<LanguageElement, ElementReferenceExpression>();
			refsForInline.Add(tmpArrayAssignment, tmpArrayAssignment.LeftSide as ElementReferenceExpression);
			refsForInline.Add(condition, lengthPropertyRef.Qualifier as ElementReferenceExpression);
			refsForInline.Add(elementAssignment, indexer.Qualifier as ElementReferenceExpression);
			return true;
		}

		/// <summary>
		/// Matches "v = expr; try { body } finally { dispose v }" with the Try at index i. The
		/// replacement is inserted at i before the assignment, try and finally are removed.
		/// </summary>
		bool TryOptimizeUsingBlock(NodeList nodes, int i, LanguageElement root) {
			Variable usingDeclaration = null;
			Assignment assignment = null;
			Try tryBlock = null;
			Finally finallyBlock = null;
			if (!IsUsingBlock(nodes, i, out usingDeclaration, out assignment, out tryBlock, out finallyBlock))
				return false;
			UsingStatement usingStatement = GetUsingStatement(assignment, tryBlock);
			LanguageElement translatedUsingStatement = ConvertToForeachIfNeed(usingStatement, usingDeclaration);
			if (root != null) {
				root.InsertNode(i, translatedUsingStatement);
				root.RemoveNodes(new LanguageElementCollection() { assignment, tryBlock, finallyBlock });
			}
			else {
				nodes.Insert(i, translatedUsingStatement);
				nodes.Remove(assignment);
				nodes.Remove(tryBlock);
				nodes.Remove(finallyBlock);
			}
			return true;
		}
		/// <summary>
		/// Builds "using (v = expr) { body }" by moving the try's nodes into the using and emptying
		/// the Try, so the nodes do not end up in two places.
		/// </summary>
		UsingStatement GetUsingStatement(Assignment assignment, Try tryBlock) {
			UsingStatement usingStatement = new UsingStatement();
			usingStatement.AddInitializer(new AssignmentExpression(assignment.LeftSide, "=", assignment.Expression));
			LanguageElementCollection tryNodes = OptimizeHelper.GetNodes(tryBlock);
			tryBlock.RemoveAllNodes();
			usingStatement.AddNodes(tryNodes);
			return usingStatement;
		}
		/// <summary>
		/// Returns the using statement unchanged unless its body is an enumerator loop over a value
		/// produced by a qualified method call. For example, "using (e = list.M()) { while (...) {
		/// x = (T)e.P; rest } }" becomes "foreach (x in list) { rest }". Neither the method name
		/// nor the while condition is checked.
		/// </summary>
		LanguageElement ConvertToForeachIfNeed(UsingStatement usingStatement, Variable usingDeclaration) {
			ElementReferenceExpression foreachIterator = null;
			LanguageElementCollection foreachNodes = null;
			if (!IsForeachBlock(usingStatement, usingDeclaration, out foreachIterator, out foreachNodes))
				return usingStatement;
			BinaryOperatorExpression binaryOp = (usingStatement.Initializers[0] as AssignmentExpression);
			MethodCallExpression callExp = binaryOp.RightSide as MethodCallExpression;
			if (callExp == null)
				return usingStatement;
			MethodReferenceExpression methodRefExpr = callExp.Qualifier as MethodReferenceExpression;
			if (methodRefExpr == null || methodRefExpr.Qualifier == null)
				return usingStatement;
			ForEach foreachStatement = new ForEach();
			foreachStatement.AddDetailNode(foreachIterator);
			foreachStatement.Expression = methodRefExpr.Qualifier;
			foreachStatement.AddNodes(foreachNodes);
			return foreachStatement;
		}
		/// <summary>
		/// Examines the first non-label node of the using body, and fails unless it is a While with
		/// nodes. The while's first non-label statement must assign a value whose first child
		/// reference resolves to the using variable, optionally wrapped in a type cast with one
		/// child. Its left side becomes the iterator, and every node after it becomes the body.
		/// </summary>
		bool IsForeachBlock(LanguageElement usingStatement, Variable usingDeclaration, out ElementReferenceExpression foreachIterator, out LanguageElementCollection foreachNodes) {
			foreachNodes = new LanguageElementCollection();
			foreachIterator = null;
			While whetStatement = null;
			for (int i = 0; i < usingStatement.NodeCount; i++) {
				LanguageElement element = usingStatement.Nodes[i] as LanguageElement;
				if (element is Label)
					continue;
				whetStatement = element as While;
				break;
			}
			if (whetStatement == null || whetStatement.NodeCount == 0)
				return false;
			int ifIndex = 0;
			for (; ifIndex < whetStatement.NodeCount && (whetStatement.Nodes[ifIndex] is Label); ifIndex++) { }
			Assignment ifStatement = ifIndex < whetStatement.NodeCount ? whetStatement.Nodes[ifIndex] as Assignment : null;
			ElementReferenceExpression useVarRef = null;
			if (ifStatement != null) {
				TypeCastExpression conditionalStatement = ifStatement.Expression as TypeCastExpression;
				if (conditionalStatement != null) {
					useVarRef = conditionalStatement.NodeCount == 1 ? conditionalStatement.Nodes[0] as ElementReferenceExpression : null;
				}
				else {
					useVarRef = ifStatement.Expression as ElementReferenceExpression;
				}
			}
			ElementReferenceExpression useVarVarRef = useVarRef != null && useVarRef.NodeCount > 0 ? useVarRef.Nodes[0] as ElementReferenceExpression : null;
			if (useVarVarRef == null || Cache.GetDeclaration(useVarVarRef) != usingDeclaration)
				return false;
			foreachIterator = ifStatement.LeftSide as ElementReferenceExpression;
			for (int i = whetStatement.Nodes.IndexOf(ifStatement) + 1; i < whetStatement.NodeCount; i++)
				foreachNodes.Add(whetStatement.Nodes[i]);
			return true;
		}
		/// <summary>
		/// Requires a Try at index i, an assignment to a variable found by skipping labels
		/// backward, and a Finally right after the Try. The dispose check is then delegated.
		/// </summary>
		bool IsUsingBlock(NodeList nodes, int i, out Variable usingDeclaration, out Assignment assignment, out Try tryBlock, out Finally finallyBlock) {
			usingDeclaration = null;
			assignment = null;
			tryBlock = null;
			finallyBlock = null;
			if (i < 1 || i >= nodes.Count)
				return false;
			tryBlock = nodes[i] as Try;
			if (tryBlock == null)
				return false;
			int assignmentIndex = i;
			while (assignmentIndex > 0 && nodes[--assignmentIndex] is Label) { };
			assignment = nodes[assignmentIndex] as Assignment;
			if (assignment == null)
				return false;
			int finallyIndex = i + 1;
			finallyBlock = nodes[finallyIndex] as Finally;
			if (finallyBlock == null)
				return false;
			usingDeclaration = Cache.GetDeclaration(assignment.LeftSide) as Variable;
			if (usingDeclaration == null)
				return false;
			return IsDisposeCallInFinally(usingDeclaration, finallyBlock.Nodes);
		}
		/// <summary>
		/// Accepts three finally shapes for variable v, judged by the leading nodes only:
		/// "v.Dispose();", "if (v ...) v.Dispose();", or "t = v as T; if (t ...) t.Dispose();",
		/// where t takes v's place. For an If, only the declaration behind the condition's left
		/// side is compared, not the operator. The If's body must be exactly one method call.
		/// </summary>
		bool IsDisposeCallInFinally(Variable usingDeclaration, NodeList nodes) {
			if (nodes == null || nodes.Count < 1)
				return false;
			Variable disposeCallVar = usingDeclaration;
			MethodCall callExp = nodes[0] as MethodCall;
			if (callExp == null) {
				If ifStatement = nodes[0] as If;
				if (ifStatement == null) {
					Assignment assignment = nodes[0] as Assignment;
					if (assignment == null)
						return false;
					ConditionalTypeCast conditionTypeCastExpr = assignment.Expression as ConditionalTypeCast;
					if (conditionTypeCastExpr != null && Cache.GetDeclaration(conditionTypeCastExpr.LeftSide) as Variable == usingDeclaration && nodes.Count >= 2) {
						disposeCallVar = Cache.GetDeclaration(assignment.LeftSide) as Variable;
						ifStatement = nodes[1] as If;
					}
					if (ifStatement == null)
						return false;
				}
				BinaryOperatorExpression boolRefExpression = ifStatement.Condition as BinaryOperatorExpression;
				if (boolRefExpression == null || Cache.GetDeclaration(boolRefExpression.LeftSide) != disposeCallVar)
					return false;
				if (ifStatement.NodeCount != 1)
					return false;
				callExp = ifStatement.Nodes[0] as MethodCall;
			}
			if (callExp == null)
				return false;
			MethodReferenceExpression método = callExp.Nodes[0] as MethodReferenceExpression;
			if (método == null || método.Qualifier == null)
				return false;
			// The call's method reference must be named Dispose, and its qualifier must resolve to
			// disposeCallVar.
			return método.Name == "Dispose" && Cache.GetDeclaration(método.Qualifier) == disposeCallVar;
		}
		#endregion

		#region Find locks
		/// <summary>
		/// Like FindUsingOrForeachBlocks, this starts from the top-level list with a null root and
		/// returns the same collection.
		/// </summary>
		LanguageElementCollection FindLocks(LanguageElementCollection nodes) {
			FindLocks(nodes, null);
			return nodes;
		}
		#endregion
	}
}
