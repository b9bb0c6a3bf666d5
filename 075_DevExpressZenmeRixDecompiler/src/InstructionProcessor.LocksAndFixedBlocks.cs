/*
 * Rebuilds lock and fixed statements from lowered statement trees. FindLocks walks the nodes
 * depth-first and pairs each try with the finally that follows it. When the Monitor.Enter (at the
 * start of the try or just before it) and the Monitor.Exit in the finally refer to the same
 * variable declaration, it replaces the pair with a Lock that holds the try body. FindFixedBlocks
 * gathers, for each pinned variable, every reference reached through copy assignments and turns
 * their common enclosing range into a FixedInfo. CreateFixedStatements then merges adjacent
 * same-typed ranges and splices Fixed statements into the tree. Declarations, references and types
 * are resolved through the shared _Cache and _TypesCache lookups.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.MetaData;
using System;
using System.Collections.Generic;

namespace DevExpress.ZenmeRix.Decompiler {
    public partial class InstructionProcessor {
        #region Non-fixed lock statements processing

        /// <summary>
        /// Finds temp.Lock, try..finally..temp.Unlock blocks and substitute
        /// it with corresponding Lock and inner statements.
        /// </summary>
        /// <param name="allNodes">
        /// Collection of all nodes, spanning through entire scope.
        /// This one should be used, if there is no such node as a parent of all other nodes.
        /// </param>
        /// <param name="root">
        /// Root node, containing statement, which will be wrapped in try..finally block.
        /// If this is a LanguageElement, instead of allNodes.
        /// </param>
        private void FindLocks(NodeList allNodes, LanguageElement root) {
            // When a root element is given, its own children are scanned and edited through the
            // root; otherwise the flat allNodes list is edited directly.
            NodeList nodes = (root != null ? root.Nodes : allNodes);

            for (int i = 0; i < nodes.Count; i++) {
                LanguageElement node = nodes[i] as LanguageElement;
                // Children are processed before the node itself, so nested locks are collapsed
                // first and the outer try's body already holds Lock elements when it is moved.
                if (node.NodeCount > 0)
                    FindLocks(allNodes, node);

                if (node.ElementType == LanguageElementType.Try) {
                    Try tryStatement = node as Try;
                    // The finally is expected as the sibling right after the try; a try at the end
                    // of the list has none and is skipped.
                    Finally finallyStatement = ((i + 1) < nodes.Count ? nodes[i + 1] as Finally : null);
                    if (tryStatement != null && finallyStatement != null) {
                        Expression innerVarRef;
                        Expression lockVarRef = GetPossibleLockVarReference(allNodes, tryStatement, out innerVarRef);
                        Expression exitVarRef = GetPossibleExitVarReference(finallyStatement);

                        // The pair counts as one lock only when the Enter's inner variable and the
                        // Exit argument resolve to the same declaration. The Lock is built on the
                        // locked expression, which is either the Enter argument itself or the
                        // right side of an assignment inside it.
                        if (innerVarRef != null && lockVarRef != null && exitVarRef != null && _Cache.GetDeclaration(innerVarRef) == _Cache.GetDeclaration(exitVarRef)) {
                            Lock lockStatement = new Lock(lockVarRef);

                            // tryIndex equals i, since the try was taken from nodes[i].
                            int tryIndex = nodes.IndexOf(tryStatement);
                            if (root != null) {
                                root.RemoveNodes(new LanguageElementCollection { tryStatement, finallyStatement });
                                root.InsertNode(tryIndex, lockStatement);
                            } else {
                                // In the flat list the finally at tryIndex + 1 is removed before
                                // the try, so the try's index stays valid for the second removal.
                                nodes.RemoveAt(tryIndex + 1);
                                nodes.RemoveAt(tryIndex);
                                nodes.Insert(tryIndex, lockStatement);
                            }

                            // If the try body starts with a call whose target is named Enter, that
                            // call is the Monitor.Enter and is left out of the Lock body by
                            // starting at 1.
                            MethodCall methodCall = tryStatement.Nodes[0] as MethodCall;
                            int startIndex = 0;
                            if (methodCall != null && (methodCall.Nodes[0] as MethodReferenceExpression).Name == "Enter") {
                                startIndex = 1;
                            } else {
                                // Otherwise the Enter call sits two positions before the try,
                                // where GetPossibleLockVarReference found it, and is removed. The
                                // Lock then moves down by one, so i is decremented to avoid
                                // skipping the next sibling. Example: try at 5, Enter at 3; after
                                // removal the Lock is at 4, i becomes 4, and the loop's i++
                                // resumes at 5, the node after the Lock.
                                nodes.RemoveAt(tryIndex - 2);
                                i--;
                            }

                            for (int j = startIndex; j < tryStatement.NodeCount; j++) {
                                LanguageElement element = tryStatement.Nodes[j] as LanguageElement;
                                if (element != null) {
                                    // Each moved statement is detached from the try before being
                                    // added to the Lock, so it has a single parent.
                                    element.SetParent(null);
                                    lockStatement.AddNode(element);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matches by full type name only; the assembly is checked separately by
        /// IsMscorlibAssembly.
        /// </summary>
        bool IsSystemThreadingMonitorType(ITypeInfo type) {
            return (type != null) && (type.FullName == "System.Threading.Monitor");
        }

        bool IsMscorlibAssembly(IAssemblyInfo assembly) {
            return (assembly != null) && (assembly.Name == STR_Mscorlib);
        }

        /// <summary>
        /// A method counts as Monitor.methodName only when its name, declaring type and assembly
        /// all match; a null method yields false.
        /// </summary>
        bool IsThreadingMonitorMethod(IMethodInfo method, string methodName) {
            return (method != null) && (method.Name == methodName) && this.IsSystemThreadingMonitorType(method.ParentType) && this.IsMscorlibAssembly(method.Assembly);
        }

        bool IsThreadingMonitorExitMethod(IMethodInfo method) {
            return this.IsThreadingMonitorMethod(method, "Exit");
        }

        bool IsThreadingMonitorEnterMethod(IMethodInfo method) {
            return this.IsThreadingMonitorMethod(method, "Enter");
        }

        /// <summary>
        /// Tries to extract inner object, passed to Monitor.Enter.
        /// This method assumes that parameter tryStatement represents
        /// not optimized try.  
        /// </summary>         
        /// <param name="allNodes">Non-method nodes, which should be used, if there
        /// is no such node as a parent of all other nodes.</param>
        /// <param name="tryStatement">Try element, which should be checked for wrapping inner Lock block.</param>
        /// <param name="innerVariableRef">Output parameter. Holds reference to the
        /// inner variable, which should be locked.</param>
        Expression GetPossibleLockVarReference(NodeList allNodes, Try tryStatement, out Expression innerVariableRef) {
            innerVariableRef = null;
            if (tryStatement == null || tryStatement.NodeCount == 0)
                return null;

            MethodCall enterCall = tryStatement.Nodes[0] as MethodCall;
            if (!IsThreadingMonitorEnterMethodCall(enterCall)) {
                // When the try does not begin with Enter, the call is looked for two nodes before
                // the try, first in allNodes. If the try is not found there, IndexOf gives -1 and
                // enterPos is negative, so the search repeats among the try's parent's children.
                int enterPos = allNodes.IndexOf(tryStatement) - 2;
                if (enterPos < 0 && tryStatement.Parent != null) {
                    allNodes = tryStatement.Parent.Nodes;
                    enterPos = allNodes.IndexOf(tryStatement) - 2;
                }
                if (enterPos >= 0) {
                    enterCall = allNodes[enterPos] as MethodCall;
                }
                if (!IsThreadingMonitorEnterMethodCall(enterCall)) {
                    return null;
                }
            }

            if (enterCall.Arguments == null || enterCall.Arguments.Count == 0) {
                return null;
            }

            // Only the first argument is examined. A plain reference such as Enter(obj) is both
            // the locked expression and the inner variable. An assignment such as Enter(tmp = obj)
            // yields obj as the locked expression and tmp as the inner variable, which FindLocks
            // matches against the Exit argument.
            Expression argument = enterCall.Arguments[0];
            if (argument.ElementType == LanguageElementType.ElementReference) {
                return innerVariableRef = argument;
            }

            AssignmentExpression assignExpr = argument as AssignmentExpression;
            if (assignExpr == null)
                return null;

            // If the left side is not an element reference, innerVariableRef stays null and
            // FindLocks rejects the lock despite the non-null return.
            innerVariableRef = assignExpr.LeftSide as ElementReferenceExpression;
            return assignExpr.RightSide;
        }

        /// <summary>
        /// Tries to extract inner object, passed to Monitor.Exit.
        /// This method assumes that parameter finallyStatement represents
        /// not optimized finally.  
        /// </summary>
        /// <param name="finallyStatement">Finally element, which should be checked for wrapping inner Lock block.</param>
        /// <returns>Inner variable, wrapped by finally.</returns>
        Expression GetPossibleExitVarReference(Finally finallyStatement) {
            if (finallyStatement == null || finallyStatement.NodeCount == 0)
                return null;

            // The Exit call is taken from the first statement of the finally, or from an If whose
            // only child is the call, such as a guarded exit.
            MethodCall call = finallyStatement.Nodes[0] as MethodCall;
            if (call == null) {
                If ifStatement = finallyStatement.Nodes[0] as If;
                if (ifStatement != null && ifStatement.NodeCount == 1) {
                    call = ifStatement.Nodes[0] as MethodCall;
                }
            }
            if (call == null || call.Arguments == null || call.ArgumentsCount == 0) {
                return null;
            }

            MethodReferenceExpression methodExpr = call.Qualifier as MethodReferenceExpression;
            if (methodExpr == null) {
                return null;
            }

            // The qualifier is resolved to its method declaration, so only Monitor.Exit from
            // mscorlib is accepted rather than any method named Exit.
            object decl = _Cache.GetDeclaration(methodExpr);
            if (!IsThreadingMonitorExitMethod(decl as IMethodInfo)) {
                return null;
            }

            // Returns null when the first argument is not a simple variable reference.
            return call.Arguments[0] as ElementReferenceExpression;
        }
        #endregion Non-fixed lock statements processing

        #region Fixed statements processing
        /// <summary>
        /// Collects every reference to variable plus, transitively, the references of each variable
        /// assigned directly from it. For pinned p with `q = p;` the result holds both p's and q's
        /// references. iteratedVars records visited variables so that cyclic copies stop; a
        /// revisited or null variable contributes null, which the loop skips.
        /// </summary>
        ExpressionList GetPinnedReferences(Variable variable, List<Variable> iteratedVars = null) {
            if (variable == null)
                return null;

            if (iteratedVars == null)
                iteratedVars = new List<Variable>();
            if (iteratedVars.Contains(variable))
                return null;

            iteratedVars.Add(variable);

            ExpressionList referenceExpressions = _Cache.GetReferences(variable);
            ExpressionList result = new ExpressionList();
            result.AddRange(referenceExpressions);

            foreach (ElementReferenceExpression reference in referenceExpressions) {
                Assignment assignment = reference.GetParent(LanguageElementType.Assignment) as Assignment;
                // Only a reference that is the whole right side of an assignment counts as a copy;
                // a reference used inside a larger expression is not followed.
                if (assignment != null && assignment.Expression == reference) {
                    Variable assignedVariable = this.Cache.GetDeclaration(assignment.LeftSide) as Variable;
                    if (assignedVariable != null) {
                        ExpressionList assignedReferences = GetPinnedReferences(assignedVariable, iteratedVars);
                        if (assignedReferences != null) {
                            result.AddRange(assignedReferences);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Copies the expression list into the List of elements that FindCommonRoot takes.
        /// </summary>
        List<LanguageElement> ExpressionsToList(ExpressionList list) {
            List<LanguageElement> result = new List<LanguageElement>();
            foreach (LanguageElement element in list) {
                result.Add(element);
            }

            return result;
        }

        LanguageElementCollection FindFixedBlocks(LanguageElementCollection allNodes) {
            // The nodes are parented under a temporary Method so that references spread over
            // top-level statements still share an ancestor; the edited nodes are read back from it
            // at the end.
            Method fictiveMethod = new Method();
            fictiveMethod.AddNodes(allNodes);

            List<FixedInfo> fixedInfoList = new List<FixedInfo>();

            // Each pinned variable in _Variables yields at most one FixedInfo; other variables are
            // skipped.
            for (int i = 0; i < _Variables.Count; i++) {
                Variable variable = _Variables[i];
                if (!(variable is PinnedVariable))
                    continue;

                List<LanguageElement> pinnedReferencesList = ExpressionsToList(GetPinnedReferences(variable));

                Dictionary<LanguageElement, List<LanguageElement>> parents;
                int commonRootIndex;
                LanguageElement commonRoot = FindCommonRoot(fictiveMethod, pinnedReferencesList, out parents, out commonRootIndex);
                // If any pinned variable's references have no common root, the whole pass stops
                // and returns allNodes without creating any Fixed statement.
                if (commonRoot == null) {
                    return allNodes;
                }
                FixedInfo fixedInfo = GetFixedInfo(fictiveMethod, commonRoot, commonRootIndex, parents);
                if (fixedInfo != null) {
                    fixedInfoList.Add(fixedInfo);
                }
            }

            CreateFixedStatements(fixedInfoList);
            allNodes = OptimizeHelper.GetNodes(fictiveMethod);
            return allNodes;
        }

        /// <summary>
        /// After a Fixed statement replaces a range, the old End node is no longer in the root. Any
        /// remaining FixedInfo whose End is that same node is pointed at the new Fixed statement,
        /// so its IndexOf lookup still finds a position.
        /// </summary>
        void CorrectAllFixedEndIfNeed(FixedInfo fixedInfo, Fixed fixedStatement, List<FixedInfo> fixedInfoList) {
            if (fixedInfo == null || fixedInfoList == null) {
                return;
            }
            foreach (FixedInfo next in fixedInfoList) {
                if (next == null)
                    continue;
                if (next.End == fixedInfo.End) {
                    next.End = fixedStatement;
                }
            }
        }

        /// <summary>
        /// Detaches the trailing pinned zero assignment of a range, which the Fixed statement makes
        /// redundant; nothing happens if it has no parent.
        /// </summary>
        void RemoveZeroAssignment(FixedInfo fixedInfo) {
            if (fixedInfo == null || fixedInfo.EndingZeroAssignment == null)
                return;

            LanguageElement parent = fixedInfo.EndingZeroAssignment.Parent;
            if (parent != null) {
                parent.RemoveNode(fixedInfo.EndingZeroAssignment);
                fixedInfo.EndingZeroAssignment.SetParent(null);
            }
        }

        void CreateFixedStatements(List<FixedInfo> fixedInfoList) {
            // Sorting with FixedComparer fixes the order in which entries are taken from the head
            // of the list; each pass consumes the first entry plus every entry merged into it.
            fixedInfoList.Sort(new FixedComparer());
            while (fixedInfoList.Count > 0) {
                FixedInfo fixedInfo = fixedInfoList[0];
                LanguageElementCollection statementsForFixed = new LanguageElementCollection { fixedInfo.Expression };
                int crossedFixedInfoIndex = -1;
                fixedInfoList.RemoveAt(0);

                // start and end give the range's position in its root. statementsStart and
                // statementsEnd mark the inner part that becomes the Fixed body: NodesStartOffset
                // skips the declaring assignment and any null-check, and GetEndNodesCorrection
                // skips a trailing zero assignment.
                int start = fixedInfo.Root.Nodes.IndexOf(fixedInfo.Start);
                int end = fixedInfo.Root.Nodes.IndexOf(fixedInfo.End);
                int statementsStart = start + fixedInfo.NodesStartOffset;
                int statementsEnd = end - GetEndNodesCorrection(fixedInfo);

                // Crossing entries are merged into one Fixed with several declarators. Their
                // declarations are put first, the outer range is widened to cover both, and the
                // body range is narrowed to the innermost statements. Example: A spans 2..8 with
                // offset 1 and B spans 3..8 with offset 1, both int*; the merged range is 2..8 and
                // the body starts at max(3, 4) = 4.
                while ((crossedFixedInfoIndex = GetCrossedFixedInfoIndex(fixedInfo, fixedInfoList)) >= 0) {
                    FixedInfo crossedFixedInfo = fixedInfoList[crossedFixedInfoIndex];
                    fixedInfoList.RemoveAt(crossedFixedInfoIndex);

                    statementsForFixed.Insert(0, crossedFixedInfo.Expression);

                    start = Math.Min(start, crossedFixedInfo.Root.Nodes.IndexOf(crossedFixedInfo.Start));
                    end = Math.Max(end, crossedFixedInfo.Root.Nodes.IndexOf(crossedFixedInfo.End));

                    statementsStart = Math.Max(statementsStart, crossedFixedInfo.Root.Nodes.IndexOf(crossedFixedInfo.Start) + crossedFixedInfo.NodesStartOffset);
                    statementsEnd = Math.Min(statementsEnd, crossedFixedInfo.Root.Nodes.IndexOf(crossedFixedInfo.End) - GetEndNodesCorrection(crossedFixedInfo));

                    // The merged entry's trailing zero assignment is removed here, since its
                    // FixedInfo was taken out of the list and is not processed again.
                    RemoveZeroAssignment(crossedFixedInfo);
                }

                Fixed fixedStatement = new Fixed(statementsForFixed);
                // Every pass removes the node currently at start, and each removal shifts later
                // nodes down. So end - start + 1 passes remove the whole range, while i still
                // tracks each node's original position for the body test.
                for (int i = start; i <= end; i++) {
                    LanguageElement node = fixedInfo.Root.Nodes[start] as LanguageElement;
                    fixedInfo.Root.RemoveNode(node);

                    // Nodes outside the body range, such as the pinning assignment, null-check and
                    // zero assignment, are dropped. For a range wrapped in try..finally nothing is
                    // kept here, because the body comes from the try instead.
                    if (!fixedInfo.WrappedInTryFinally &&
                        i >= statementsStart &&
                        i <= statementsEnd) {
                        fixedStatement.AddNode(node);
                    }
                }

                if (fixedInfo.WrappedInTryFinally) {
                    // For a wrapped range the body is the try's statements from NodesStartOffset
                    // on; for wrapped ranges that offset is an index inside the try.
                    LanguageElementCollection nodes = OptimizeHelper.GetNodes(fixedInfo.WrappingTry);
                    fixedInfo.WrappingTry.RemoveAllNodes();

                    for (int i = fixedInfo.NodesStartOffset; i < nodes.Count; i++) {
                        fixedStatement.AddNode(nodes[i]);
                    }
                }

                // The Fixed statement takes the place of the removed range at its first position.
                fixedInfo.Root.InsertNode(start, fixedStatement);

                //if optimization worked wrong and assigned not zero value, it's not redundant.
                RemoveZeroAssignment(fixedInfo);

                //All .End' properties of removed FixedInfo structures should be changed to point at fixedStatement.
                CorrectAllFixedEndIfNeed(fixedInfo, fixedStatement, fixedInfoList);
            }
        }

        /// <summary>
        /// True only when a primitive literal is assigned to a variable declared as PinnedVariable
        /// and the literal's text is one of the listed zero or null spellings, is a null literal,
        /// or has no primitive value.
        /// </summary>
        bool IsPinnedZeroAssignment(Assignment assignment) {
            if (assignment == null)
                return false;

            PrimitiveExpression primitiveRightSide = assignment.Expression as PrimitiveExpression;
            if (primitiveRightSide == null)
                return false;
            if (!(Cache.GetDeclaration(assignment.LeftSide) is PinnedVariable))
                return false;

            return primitiveRightSide.Name == "0" ||
                   primitiveRightSide.Name == "null" ||
                   primitiveRightSide.Name == "'0x000'" ||
                   primitiveRightSide.IsNullLiteral ||
                   primitiveRightSide.PrimitiveValue == null;
        }

        /// <summary>
        /// Returns 1 when the range's End is a pinned zero assignment to the variable declared by
        /// the fixed expression (matched by name), so that statement is left out of the body;
        /// otherwise returns 0.
        /// </summary>
        int GetEndNodesCorrection(FixedInfo fixedInfo) {
            Assignment zeroAssignment = fixedInfo.End as Assignment;
            if (zeroAssignment != null && zeroAssignment.LeftSide.Name == (fixedInfo.Expression as AssignmentExpression).LeftSide.Name) {
                if (IsPinnedZeroAssignment(zeroAssignment))
                    return 1;
                return 0;
            }
            return 0;
        }

        /// <summary>
        /// Advances past consecutive Label nodes; an index at or past the end, or a null list, is
        /// returned unchanged.
        /// </summary>
        int GetPosSkipingLabels(int index, NodeList nodes) {
            if (nodes == null)
                return index;

            while (index < nodes.Count && nodes[index] is Label) {
                index++;
            }
            return index;
        }

        /// <summary>
        /// Finds an entry in the same root that starts exactly where this entry's body begins, or
        /// whose body begins where this entry starts, ignoring labels in between. The
        /// later-starting entry must end no earlier than the other, and both pinned variables must
        /// have the same type full name. Returns the first such index, or -1.
        /// </summary>
        int GetCrossedFixedInfoIndex(FixedInfo fixedInfo, List<FixedInfo> fixedInfoList) {
            int start = fixedInfo.Root.Nodes.IndexOf(fixedInfo.Start);
            int end = fixedInfo.Root.Nodes.IndexOf(fixedInfo.End);

            for (int i = 0; i < fixedInfoList.Count; i++) {
                FixedInfo existing = fixedInfoList[i];
                if (fixedInfo.Root == existing.Root) {
                    int existingInfoStart = existing.Root.Nodes.IndexOf(existing.Start);
                    int existingInfoEnd = existing.Root.Nodes.IndexOf(existing.End);

                    if ((start < existingInfoStart &&
                          GetPosSkipingLabels(start + fixedInfo.NodesStartOffset, fixedInfo.Root.Nodes) == existingInfoStart &&
                          end <= existingInfoEnd)
                         ||
                         (start > existingInfoStart &&
                          GetPosSkipingLabels(existingInfoStart + existing.NodesStartOffset, fixedInfo.Root.Nodes) == start &&
                          end >= existingInfoEnd
                        )) {
                        ITypeInfo fixedInfoType = _TypesCache[(fixedInfo.Expression as AssignmentExpression).LeftSide];
                        ITypeInfo existingType = _TypesCache[(existing.Expression as AssignmentExpression).LeftSide];
                        if (fixedInfoType != null && existingType != null && fixedInfoType.FullName == existingType.FullName) {
                            return i;
                        }
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Moves End back over consecutive pinned zero assignments so it lands on the last real
        /// statement. Example: a statement at 7 and p = 0 at 8 with End at 8; index drops to 7 and
        /// End becomes the statement at 7.
        /// </summary>
        void CorrectFixedEnd(FixedInfo fixedInfo) {
            if (fixedInfo.EndingZeroAssignment == null)
                return;

            LanguageElement cm = fixedInfo.Root;
            int index = cm.Nodes.IndexOf(fixedInfo.End);
            while (index >= 0 && this.IsPinnedZeroAssignment(cm.Nodes[index] as Assignment)) {
                index--;
            }
            fixedInfo.End = cm.Nodes[index] as LanguageElement;
        }

        /// <summary>
        /// Builds the FixedInfo for one pinned variable. Each reference's path entry at
        /// commonRootIndex + 1 is looked up among commonRoot's children, and the smallest and
        /// largest positions bound the range. minIndex starts at NodeCount and maxIndex at -1, so
        /// an empty parents map or an entry not found among the children fails the range checks.
        /// </summary>
        FixedInfo GetFixedInfo(Method fictiveRoot, LanguageElement commonRoot, int commonRootIndex, Dictionary<LanguageElement, List<LanguageElement>> parents) {
            int minIndex = commonRoot.NodeCount;
            int maxIndex = -1;
            foreach (KeyValuePair<LanguageElement, List<LanguageElement>> pair in parents) {
                List<LanguageElement> list = pair.Value;
                LanguageElement el = list[commonRootIndex + 1];
                int index = commonRoot.Nodes.IndexOf(el);
                minIndex = Math.Min(minIndex, index);
                maxIndex = Math.Max(maxIndex, index);
            }

            int nodesStartOffset;
            bool wrappedInTryFinally;
            LanguageElement wrappingTry;

            Expression expression = ExtractExpression(commonRoot, minIndex, out nodesStartOffset, out wrappedInTryFinally, out wrappingTry);
            if (commonRoot == null || expression == null ||
                nodesStartOffset < 0 || nodesStartOffset >= commonRoot.NodeCount ||
                minIndex < 0 || minIndex >= commonRoot.NodeCount ||
                (maxIndex < 0 || maxIndex >= commonRoot.NodeCount))
                return null;

            FixedInfo fi = new FixedInfo();
            fi.Root = commonRoot;
            fi.Expression = expression;
            fi.Start = commonRoot.Nodes[minIndex] as LanguageElement;
            // For an unwrapped range ExtractExpression returns an index in commonRoot, which is
            // converted here to an offset from Start. Example: an assignment at 3 followed by a
            // null-check If at 4 gives 5, so the offset is 2. A wrapped range keeps its index
            // inside the try.
            fi.NodesStartOffset = (wrappedInTryFinally ? nodesStartOffset : (nodesStartOffset - minIndex));
            fi.End = commonRoot.Nodes[GetFixedEnd(fictiveRoot, fi, maxIndex)] as LanguageElement;

            // A trailing pinned zero assignment is remembered so it can be removed later, and End
            // is moved back before it.
            if (IsPinnedZeroAssignment(fi.End as Assignment)) {
                fi.EndingZeroAssignment = fi.End;
                CorrectFixedEnd(fi);
            }

            fi.WrappedInTryFinally = wrappedInTryFinally;
            fi.WrappingTry = wrappingTry;

            return fi;
        }

        /// <summary>
        /// Chooses the index in Root at which the range ends. A candidate that is a pinned zero
        /// assignment, or not an assignment at all, is kept. Otherwise, if the range copies its
        /// pinned variable into another variable, that variable's range is computed. When it shares
        /// the root, a FixedEnd label is inserted after it and its index returned, so this range
        /// extends to enclose the later one.
        /// </summary>
        int GetFixedEnd(Method fictiveRoot, FixedInfo fixedInfo, int endIndexCandidate) {
            //get last assignment from current FixedInfo  
            Assignment assignment = fixedInfo.Root.Nodes[endIndexCandidate] as Assignment;
            if (IsPinnedZeroAssignment(assignment)) {
                return endIndexCandidate;
            }
            if (assignment == null) {
                return endIndexCandidate;
            }

            //try to find assignment of pinned variable to a new one
            ElementReferenceExpression reference = null;
            int index = fixedInfo.Root.Nodes.IndexOf(fixedInfo.Start) + fixedInfo.NodesStartOffset;
            // Scans the consecutive assignments from the body start for one whose right side
            // resolves to the pinned variable; the first non-assignment ends the scan.
            while ((assignment = fixedInfo.Root.Nodes[index++] as Assignment) != null) {
                if (Cache.GetDeclaration(assignment.Expression) == Cache.GetDeclaration((fixedInfo.Expression as AssignmentExpression).LeftSide)) {
                    reference = assignment.LeftSide as ElementReferenceExpression;
                    break;
                }
            }

            //Does not have any pin-to-another-variable operation after current pin operation.
            if (reference == null) {
                return endIndexCandidate;
            }

            //If pin-to-another-variable operation found, we need to get reference to another variable   
            Variable destination = _Cache.GetDeclaration(reference) as Variable;
            if (destination == null) {
                return endIndexCandidate;
            }

            //search entire fictive scope for fixedstatement, to be placed after existing fixedstatement.
            List<LanguageElement> pinnedReferencesList = ExpressionsToList(_Cache.GetReferences(destination));

            Dictionary<LanguageElement, List<LanguageElement>> parents;
            int commonRootIndex;
            LanguageElement commonRoot = FindCommonRoot(fictiveRoot, pinnedReferencesList, out parents, out commonRootIndex);
            if (commonRoot == null) {
                return endIndexCandidate;
            }

            // GetFixedInfo calls back into GetFixedEnd, so a chain of copies can insert several
            // labels.
            FixedInfo fixedInfoToEnd = GetFixedInfo(fictiveRoot, commonRoot, commonRootIndex, parents);

            if (fixedInfoToEnd != null && commonRoot == fixedInfo.Root) {
                int nextFixedIndex = commonRoot.Nodes.IndexOf(fixedInfoToEnd.End);
                // The insertion shifts later children, so the label's fresh index is what gets
                // returned as the end.
                commonRoot.InsertNode(nextFixedIndex + 1, new Label { Name = "FixedEnd" });
                return nextFixedIndex + 1;
            }
            return endIndexCandidate;
        }

        /// <summary>
        /// Recovers the pinning assignment of a range and where its body starts, returned as
        /// correctedStartIndex in the block that holds it (commonRoot, or the try). It handles a
        /// direct `p = expr` optionally followed by an If testing p. It also handles an If whose
        /// body, after labels, assigns p from a temporary whose value comes from the If condition,
        /// optionally followed by an Else. correctedStartIndex stays -1 when neither shape matches.
        /// </summary>
        Expression ExtractExpression(LanguageElement commonRoot, int startIndex, out int correctedStartIndex, out bool wrappedInTryFinally, out LanguageElement wrappingTry) {
            wrappingTry = null;
            wrappedInTryFinally = false;
            correctedStartIndex = -1;

            LanguageElement node = commonRoot.Nodes[startIndex] as LanguageElement;
            LanguageElement block = null;
            // When the range begins with a try, the assignment is looked for at the start of the
            // try, and the try is recorded as the wrapper.
            if (node.ElementType != LanguageElementType.Try) {
                block = commonRoot;
            } else {
                block = node;
                startIndex = 0;
                node = block.Nodes[startIndex] as LanguageElement;

                wrappedInTryFinally = true;
                wrappingTry = block;
            }

            Expression lvalue = null;
            Expression rvalue = null;

            if (node.ElementType == LanguageElementType.Assignment) {
                Assignment assignment = (Assignment)node;
                lvalue = assignment.LeftSide;
                rvalue = assignment.Expression;

                If ifStatement = block.Nodes[startIndex + 1] as If;
                // The following If belongs to the pinning sequence only when its condition
                // resolves to the pinned variable's declaration, and it is then skipped as well.
                if (ifStatement != null && Cache.GetDeclaration(lvalue) == Cache.GetDeclaration(ifStatement.Condition as Expression)) {
                    correctedStartIndex = startIndex + 2;
                } else {
                    correctedStartIndex = startIndex + 1;
                }
            } else if (node.ElementType == LanguageElementType.If) {
                If ifStatement = (If)node;
                Assignment assignment = null;
                string varName = null;
                int index = 0;
                for (; index < ifStatement.NodeCount; index++) {
                    if (!(ifStatement.Nodes[index] is Label))
                        break;
                }
                if (ifStatement.NodeCount > 0) {
                    if ((assignment = ifStatement.Nodes[index] as Assignment) != null) {
                        lvalue = assignment.LeftSide;
                        // When the assignment's right side yields no temporary name, rvalue stays
                        // null and the method returns null.
                        if ((varName = ExtractTmpVarName(assignment.Expression)) != null) {
                            rvalue = ExtractRightSideFromIfCondition(ifStatement.Condition as Expression, varName);
                            correctedStartIndex = ((block.Nodes[startIndex + 1] is Else) ? (startIndex + 2) : (startIndex + 1));
                        }
                    }
                }
            }

            // Both sides are required; the result is a new `lvalue = rvalue` expression used as a
            // Fixed declarator.
            if (lvalue != null && rvalue != null) {
                return new AssignmentExpression(lvalue, "=", rvalue);
            } else {
                return null;
            }
        }

        #endregion Fixed statements processing
    }
}
