/*
 * Answers structural questions about parsed source trees: whether an element or anything it refers
 * to involves an anonymous type, which statement runs next, and which and how many child
 * statements a node holds. Its largest job is walking language elements between two source
 * positions and calling a handler for each one, optionally skipping collapsed regions or nodes
 * outside a column band. Each completed walk is cached in _IterationInfoProvider, so a later walk
 * with identical arguments replays the stored list instead of navigating the tree. It also
 * forwards parse requests to a document, defaulting to the active one, keeps nesting counters for
 * source updates and text-change translation, and looks up declarations. Every BeginUpdate must be
 * matched by an EndUpdate, because the parser stays suspended until the counter returns to zero.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	public sealed partial class SourceModelServices : Service, DevExpress.CodeRush.StructuralParser.ISourceModelService, DevExpress.CodeRush.StructuralParser.ISolutionParseControllerListener {
		/// <summary>
		/// Returns false for null; otherwise true when the element implements either anonymous-type
		/// interface or its name contains the anonymous-type marker anywhere.
		/// </summary>
		public bool IsAnonymousType(DevExpress.CodeRush.StructuralParser.IElement element) {
			if (element == null)
				return false;
			const string anonymousTypeElementName = "<$AnonymousTypeElement$>";
			string elementName = element.Name;
			return element is DevExpress.CodeRush.StructuralParser.IAnonymousTypeElement
				|| element is DevExpress.CodeRush.StructuralParser.IAnonymousTypeReferenceExpression
				|| elementName == anonymousTypeElementName
				|| (elementName != null && elementName.IndexOf(anonymousTypeElementName) >= 0);
		}
		/// <summary>
		/// Only activated parameters are inspected, since an unactivated parameter has no concrete
		/// ActivatedType to search; the first parameter whose activated type involves an anonymous
		/// type ends the loop with true.
		/// </summary>
		bool ContainsAnonymousType(DevExpress.CodeRush.StructuralParser.ITypeParameterCollection typeParameters) {
			if (typeParameters == null)
				return false;
			foreach (StructuralParser.ITypeParameter parameter in typeParameters) {
				if (parameter.IsActivated) {
					DevExpress.CodeRush.StructuralParser.ITypeReferenceExpression parameterType = parameter.ActivatedType;
					if (ContainsAnonymousType(parameterType))
						return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Checks the element itself, then its declared type, its parameters, its generic type
		/// arguments, its source and finally, for type elements, their type parameters and array
		/// base type. Each check recurses, so a nested case such as an array whose base type is an
		/// anonymous type is found. The first hit returns true; null returns false.
		/// </summary>
		public bool ContainsAnonymousType(DevExpress.CodeRush.StructuralParser.IElement element) {
			if (element == null)
				return false;
			if (IsAnonymousType(element))
				return true;
			DevExpress.CodeRush.StructuralParser.IHasType hasType = element as DevExpress.CodeRush.StructuralParser.IHasType;
			if (hasType != null && ContainsAnonymousType(hasType.Type))
				return true;
			DevExpress.CodeRush.StructuralParser.IWithParameters withParameters = element as DevExpress.CodeRush.StructuralParser.IWithParameters;
			if (withParameters != null && ContainsAnonymousType(withParameters.Parameters))
				return true;
			DevExpress.CodeRush.StructuralParser.IGenericExpression genericExpression = element as DevExpress.CodeRush.StructuralParser.IGenericExpression;
			if (genericExpression != null && ContainsAnonymousType(genericExpression.TypeArguments))
				return true;
			DevExpress.CodeRush.StructuralParser.IWithSource withSource = element as DevExpress.CodeRush.StructuralParser.IWithSource;
			if (withSource != null && ContainsAnonymousType(withSource.Source))
				return true; ;
			DevExpress.CodeRush.StructuralParser.ITypeElement typeElement = element as DevExpress.CodeRush.StructuralParser.ITypeElement;
			if (typeElement != null) {
				if (ContainsAnonymousType(typeElement.TypeParameters))
					return true;
				DevExpress.CodeRush.StructuralParser.IArrayTypeElement arrayTypeElement = element as DevExpress.CodeRush.StructuralParser.IArrayTypeElement;
				if (arrayTypeElement != null)
					return ContainsAnonymousType(arrayTypeElement.BaseType);
			}

			return false;
		}
		/// <summary>
		/// Items that do not implement IElement are cast to null, which the element overload treats
		/// as false, so they are skipped rather than failing.
		/// </summary>
		public bool ContainsAnonymousType(ICollection elements) {
			if (elements == null) 
				return false;
			foreach(object item in elements) {
				if (ContainsAnonymousType(item as DevExpress.CodeRush.StructuralParser.IElement))
					return true;
			}
			return false;
		}
		/// <summary>
		/// True only when GetAjaxAssemblyName finds a non-empty full assembly name.
		/// </summary>
		public bool IsAjaxInstalled {
			get { return !CodeRush.StrUtil.IsNullOrEmpty(GetAjaxAssemblyName()); }
		}
		/// <summary>
		/// The name is cached in _AjaxAssemblyName after the first call. Setting it to empty before
		/// the lookup means a failed lookup also caches an empty result, so later calls return
		/// empty without touching the registry again.
		/// </summary>
		public string GetAjaxAssemblyName() {
			if (_AjaxAssemblyName != null)
				return _AjaxAssemblyName;
			_AjaxAssemblyName = string.Empty;
			try {
				// The registry key embeds the first three components of the running runtime's
				// version number.
				string ajaxKey = string.Format(@"SOFTWARE\Microsoft\.NETFramework\v{0}\AssemblyFoldersEx\ASP.NET AJAX Extensions", Environment.Version.ToString(3));
				// Demand throws a SecurityException when registry read access is not granted; the
				// catch below logs it and the cached name stays empty.
				new System.Security.Permissions.RegistryPermission(System.Security.Permissions.RegistryPermissionAccess.Read, @"HKEY_LOCAL_MACHINE\" + ajaxKey).Demand();
				using (Microsoft.Win32.RegistryKey subKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(ajaxKey)) {
					string ajaxAssemblyPath = string.Empty;
					// The key's default value holds the install folder; without the key the
					// framework helper is asked for the assembly path instead.
					if (subKey != null) {
						string ajaxFolder = subKey.GetValue(string.Empty) as string;
						ajaxAssemblyPath = System.IO.Path.Combine(ajaxFolder, "System.Web.Extensions.dll");
					} else
						ajaxAssemblyPath = StructuralParser.FrameworkHelper.GetAssemblyPath("System.Web.Extensions");
					if (!String.IsNullOrEmpty(ajaxAssemblyPath)) {
						// GetAssemblyName reads the file's metadata and throws when the file is
						// missing or is not an assembly; that is logged and leaves the name empty.
						System.Reflection.AssemblyName asmName = System.Reflection.AssemblyName.GetAssemblyName(ajaxAssemblyPath);
						_AjaxAssemblyName = asmName.FullName;
					}
				}
			} catch (Exception ex) {
				Diagnostics.Parser.Log.SendException(ex);
			}
			return _AjaxAssemblyName;
		}
		/// <summary>
		/// Looks for the next standalone code sibling and, when there is none, climbs to the parent
		/// and tries the parent's sibling. Method and property accessor bodies are boundaries:
		/// reaching one returns null. Example: the last statement inside an if block has no
		/// sibling, so the sibling after the if statement is returned.
		/// </summary>
		public LanguageElement GetNextStatementToExecute(LanguageElement statement) {
			if (statement == null)
				throw new ArgumentNullException("statement");
			LanguageElement lastNode = statement;
			LanguageElement result = lastNode.NextStandaloneCodeSibling();
			while (result == null) {
				LanguageElement statementParent = lastNode.Parent;
				if (statementParent == null || statementParent is Method || statementParent is PropertyAccessor)
					return null;
				result = statementParent.NextStandaloneCodeSibling();
				lastNode = statementParent;
			}
			return result;
		}
		/// <summary>
		/// Starts at the first child and steps through standalone code siblings until one passes
		/// IsStatement; null input or no statement returns null.
		/// </summary>
		public LanguageElement GetFirstStatement(LanguageElement statement) {
			if (statement == null)
				return null;
			LanguageElement result = statement.FirstChild;
			while (result != null && !IsStatement(result))
				result = result.NextStandaloneCodeSibling();
			return result;
		}
		/// <summary>
		/// Counts only direct children in Nodes; statements nested deeper are not included.
		/// </summary>
		public int StatementCount(LanguageElement element) {
			if (element == null)
				return 0;
			int result = 0;
			for (int i = 0; i < element.NodeCount; i++)
				if (IsStatement((LanguageElement)element.Nodes[i]))
					result++;
			return result;
		}
		/// <summary>
		/// Kept only so existing callers of the misspelled name still compile; it forwards
		/// unchanged.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[Obsolete("Obsoleted - use ImplementInterface instead.")]
		public void ImplementInteface(StructuralParser.TypeDeclaration type, StructuralParser.Interface newInterface) {
			ImplementInterface(type, newInterface);
		}
		/// <summary>
		/// An interface with no parent is attached to the type's parent for the duration of the
		/// language-service call, so it is resolved in the same scope as the type. The finally
		/// block detaches it again even when the call throws; an interface that already had a
		/// parent is left as it was.
		/// </summary>
		public void ImplementInterface(StructuralParser.TypeDeclaration type, StructuralParser.Interface newInterface) {
			if (type == null || newInterface == null)
				return;
			bool removeInterfaceParent = false;
			if (newInterface.Parent == null) {
				newInterface.SetParent(type.Parent);
				removeInterfaceParent = true;
			}
			try {
				CodeRush.Language.ImplementInterface(type, newInterface);
			} finally {
				if (removeInterfaceParent)
					newInterface.SetParent(null);
			}
		}
		/// <summary>
		/// Same temporary-parenting pattern as ImplementInterface, applied to the ancestor type
		/// before the language service adds it as a base type.
		/// </summary>
		public void InheritType(StructuralParser.TypeDeclaration type, StructuralParser.TypeDeclaration ancestor) {
			if (type == null || ancestor == null)
				return;
			bool removeAncestorParent = false;
			if (ancestor.Parent == null) {
				ancestor.SetParent(type.Parent);
				removeAncestorParent = true;
			}
			try {
				CodeRush.Language.InheritType(type, ancestor);
			} finally {
				if (removeAncestorParent)
					ancestor.SetParent(null);
			}
		}
		/// <summary>
		/// Climbs from start while the parent's range lies wholly inside range and returns the
		/// highest such ancestor, so iteration begins at the outermost node the range encloses. An
		/// empty range returns start unchanged.
		/// </summary>
		LanguageElement GetTopNodeInRange(LanguageElement start, DevExpress.CodeRush.StructuralParser.SourceRange range) {
			if (start == null)
				return null;
			if (range.IsEmpty)
				return start;
			LanguageElement current = start;
			LanguageElement parent = current.Parent;
			while (parent != null && range.Contains(parent.Range)) {
				current = parent;
				parent = current.Parent;
			}
			return current;
		}
		/// <summary>
		/// The public overloads all funnel into the seven-argument overload; a null start node
		/// means the first node is located from the start position, and null event args means
		/// shared args are used.
		/// </summary>
		public void IterateNodesInRange(int startLine, int startColumn, int stopLine, int stopColumn, NodeIterationEventHandler nodeIterator) {
			IterateNodesInRange(null, startLine, startColumn, stopLine, stopColumn, nodeIterator, null);
		}
		public void IterateNodesInRange(DevExpress.CodeRush.StructuralParser.SourcePoint start, DevExpress.CodeRush.StructuralParser.SourcePoint stop, NodeIterationEventHandler nodeIterator) {
			IterateNodesInRange(null, start.Line, start.Offset, stop.Line, stop.Offset, nodeIterator, null);
		}
		public void IterateNodesInRange(DevExpress.CodeRush.StructuralParser.SourceRange range, NodeIterationEventHandler nodeIterator) {
			IterateNodesInRange(null, range.Top.Line, range.Top.Offset, range.Bottom.Line, range.Bottom.Offset, nodeIterator, null);
		}
		public void IterateNodesInRange(LanguageElement startNode, DevExpress.CodeRush.StructuralParser.SourcePoint start,
			DevExpress.CodeRush.StructuralParser.SourcePoint stop, NodeIterationEventHandler nodeIterator, NodeIterationEventArgs ea) {
			IterateNodesInRange(startNode, start.Line, start.Offset, stop.Line, stop.Offset, nodeIterator, ea);
		}
		public void IterateNodesInRange(LanguageElement startNode, DevExpress.CodeRush.StructuralParser.SourceRange range, NodeIterationEventHandler nodeIterator, NodeIterationEventArgs ea) {
			IterateNodesInRange(startNode, range.Top.Line, range.Top.Offset, range.Bottom.Line, range.Bottom.Offset, nodeIterator, ea);
		}
		/// <summary>
		/// Main walker. Nodes come either from a cached IterationInfo by index or from live tree
		/// navigation via NextNode. Live walks check each node for revisits, for ending before the
		/// start, for starting after the stop, for the column band and for collapsed regions. Any
		/// exception is logged and swallowed, so callers never see a failure.
		/// </summary>
		internal void IterateNodesInRange(LanguageElement startNode, int startLine, int startColumn, int stopLine, int stopColumn, int leftColumn, int rightColumn, NodeIterationEventHandler nodeIterator, NodeIterationEventArgs ea, CollapsibleRegion[] skipRegions) {
			try  {
				bool nodesDidNotIterate = true;
				if (nodeIterator == null)
					return;
				// A hit here means this exact argument set was walked before; the cached list is
				// replayed and every positional check below is bypassed.
				IterationInfo iterationInfo = _IterationInfoProvider.Find(startNode, startLine, startColumn, stopLine, stopColumn, leftColumn, rightColumn, skipRegions);
				System.Collections.Generic.List<LanguageElement> iteratedNodesList = new System.Collections.Generic.List<LanguageElement>(); // This is used to cache the node iteration result in the SourceModelServices._IterationInfoProvider caching dictionary
				System.Collections.Generic.List<LanguageElement> skippedNodes = new System.Collections.Generic.List<LanguageElement>(); // for left&right columns processing
				// _IteratedNodes records nodes already visited in this walk so a cyclic or
				// malformed tree cannot loop forever; it is cleared again in the finally block.
				_IteratedNodes.Clear();
				// When the caller passes no args, one instance is reused. StopIteration is reset
				// because a handler may have set it on a previous walk.
				if (ea == null) {
					if (_NodeIterationArgs == null)
						_NodeIterationArgs = new NodeIterationEventArgs();
					ea = _NodeIterationArgs;
					ea.StopIteration = false;
				}
				if (startLine <= 0) {
					startLine = 1;
					startColumn = 1;
				} else if (startColumn <= 0)
					startColumn = 1;
				bool noSkipRegions = skipRegions == null || skipRegions.Length < 1;
				int skipRegionIndex = 0;
				CollapsibleRegion skipRegion = null;
				SourceRange skipRange = SourceRange.Empty;
				// Skip regions are consulted only for live walks; the first region at or after the
				// start becomes the current skip range.
				if (iterationInfo == null && !noSkipRegions) {
					skipRegion = GetCollapsibleRegionOnOrAfter(skipRegions, ref skipRegionIndex, startLine, startColumn);
					if (skipRegion != null)
						skipRange = skipRegion.Range;
				}
				int iterationIndex = 0;
				try {
					LanguageElement thisNode;
					LanguageElement lastNode = null;
					LanguageElement thisParent = null;
					if (iterationInfo != null)
						thisNode = iterationInfo.GetElement(iterationIndex);
					else {
						// With no start node, the node at the start position is found and lifted
						// to its outermost ancestor still inside the requested range.
						if (startNode == null) {
							thisNode = GetNodeAt(startLine, startColumn);
							thisNode = GetTopNodeInRange(thisNode, new SourceRange(startLine, startColumn, stopLine, stopColumn));
						} else
							thisNode = startNode;
					}
					while (thisNode != null) {
						if (iterationInfo == null) {
							// A revisit ends the loop through break rather than return, so the
							// walk still counts as completed and is cached.
							object nodeIterated = _IteratedNodes[thisNode];
							if (nodeIterated != null)
								break;
							_IteratedNodes.Add(thisNode, thisNode);
							SourceRange range = thisNode.Range;
							LanguageElement lastThisNode = thisNode;
							// When the node ends before the start position it is replaced by a
							// later node; the loop restarts so the replacement also goes through
							// the revisit check.
							thisNode = CorrectNodeLaidBefore(thisNode, ref range, ref thisParent, startLine, startColumn);
							if (thisNode != lastThisNode)
								continue;
							// Returning here, like returning on StopIteration, leaves
							// nodesDidNotIterate true, so a walk cut short is never cached.
							if (!IsNodeValid(thisNode, range, lastNode, stopLine, stopColumn))
								return;
							// The column band is active only when both columns are non-negative
							// and left is less than right; the -1, -1 passed by the overloads
							// disables it.
							if (leftColumn < rightColumn && leftColumn >= 0 && rightColumn >= 0) {
								skippedNodes.Clear();
								// Advances through NextNode until a node touches the band, the
								// node becomes invalid or a node repeats; skippedNodes stops the
								// advance from cycling.
								while (!IsNodeInTheBounds(thisNode, leftColumn, rightColumn) && (IsNodeValid(thisNode, range, lastNode, stopLine, stopColumn) && !skippedNodes.Contains(thisNode))) {
									skippedNodes.Add(thisNode);
									thisNode = thisNode.NextNode;
									if (thisNode == null)
										break;
									range = thisNode.Range;
								}
								if (!IsNodeValid(thisNode, range, lastNode, stopLine, stopColumn))
									return;
							}
							// A node lying wholly inside a collapsed region is replaced by the
							// sibling after the region's end, or by its parent when no sibling
							// follows. The inner do-loop repeats until the node starts at or after
							// that end, after which the next skip region is looked up.
							if (!noSkipRegions)
								while (skipRange.Contains(range)) {
									SourcePoint skipRangeEnd = new SourcePoint(skipRange.End);
									do {
										LanguageElement nextNode = thisNode;
										thisNode = nextNode.GetSiblingAfter(skipRangeEnd.Line, skipRangeEnd.Offset);
										if (thisNode == null)
											thisNode = nextNode.Parent;
										if (thisNode == null)
											return;
									} while (thisNode.InternalRange.Start < skipRangeEnd);
									range = thisNode.Range;
									if (range.StartsAfter(stopLine, stopColumn))
										return;
									if (thisNode == lastNode) {
										Diagnostics.Parser.Log.SendError("Error in node structure encountered while skipping collapsed regions. Already processed this node: {0}", thisNode.Name);
										return;
									}
									// Block nodes search for the next region from their start,
									// because collapsed regions may lie inside the block; other
									// nodes search from their end.
									SourcePoint searchPoint = (thisNode is DevExpress.CodeRush.StructuralParser.IHasBlock) ?
										new SourcePoint(range.Start) : new SourcePoint(range.End);
									skipRegion = GetCollapsibleRegionOnOrAfter(skipRegions, ref skipRegionIndex, searchPoint.Line, searchPoint.Offset);
									if (skipRegion == null)
										break;
									skipRange = skipRegion.Range;
								}
						}
						// The list records the node before the handler runs, so a handler that
						// stops the walk still leaves the node in the list, though that list is
						// not cached.
						iteratedNodesList.Add(thisNode);
						ea.SetLanguageElement(thisNode);
						nodeIterator(ea);
						if (ea.StopIteration)
							return;
						iterationIndex++;
						// Live walks advance in document order through NextNode; replays take the
						// next cached entry, and running past the end of the list stops the loop.
						if (iterationInfo == null)
							thisNode = thisNode.NextNode;
						else
							thisNode = iterationInfo.GetElement(iterationIndex);
					}
					nodesDidNotIterate = false;
				} finally {
					// Only a live walk that finished without an early return is stored, keyed by
					// every argument including the column band and skip regions.
					if(iterationInfo == null && !nodesDidNotIterate)
						_IterationInfoProvider.Add(startNode, startLine, startColumn, stopLine, stopColumn, leftColumn, rightColumn, skipRegions, iteratedNodesList);
					_IteratedNodes.Clear();
					// Dropping the shared args means the next call without caller args creates a
					// fresh instance.
					_NodeIterationArgs = null;
				}
			}catch(Exception ex){
				Diagnostics.Parser.Log.SendException(ex);
			}
		}
		bool IsNodeInTheBounds(LanguageElement thisNode, int leftColumn, int rightColumn) {
			if (thisNode == null)
				return false;
			if (leftColumn >= rightColumn || leftColumn < 0 || rightColumn < 0)
				return true;
			SourceRange thisNodeRange = thisNode.Range;
			if (thisNodeRange.IsEmpty)
				return true;
			int currentLine = thisNodeRange.Start.Line;
			SourceRange columnBounds = new SourceRange(currentLine, leftColumn, currentLine, rightColumn);
			if (columnBounds.IntersectsWith(thisNodeRange))
				return true;
			if (thisNodeRange.LineCount > 1) {
				while (currentLine < thisNodeRange.End.Line) {
					currentLine++;
					columnBounds = new SourceRange(currentLine, leftColumn, currentLine, rightColumn);
					if (columnBounds.IntersectsWith(thisNodeRange))
						return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Detail nodes are exempt from the stop-position test; only null nodes, non-detail nodes
		/// starting after the stop, and a repeat of the previous node are invalid.
		/// </summary>
		bool IsNodeValid(LanguageElement thisNode, SourceRange range, LanguageElement lastNode, int stopLine, int stopColumn) {
			if (thisNode == null)
				return false;
			if (!thisNode.IsDetailNode && range.StartsAfter(stopLine, stopColumn))
				return false;
			if (thisNode == lastNode) {
				Diagnostics.Parser.Log.SendError("Error in node structure. Already processed this node: {0}", thisNode.Name);
				return false;
			}
			return true;
		}
		/// <summary>
		/// While the node ends before the start position, moves to the child following the parent's
		/// last child before the start. When there is none it climbs to the next sibling of an
		/// ancestor, and for detail nodes it falls back to the next sibling or to the parent's
		/// first child. processedNodes ends the search on a repeat, and null is returned when no
		/// node follows.
		/// </summary>
		LanguageElement CorrectNodeLaidBefore(LanguageElement thisNode, ref SourceRange range, ref LanguageElement thisParent, int startLine, int startColumn) {
			Hashtable processedNodes = new Hashtable();
			while (range != SourceRange.Empty && range.EndsBefore(startLine, startColumn)) {
				thisParent = thisNode.Parent;
				LanguageElement lastNode = thisNode;
				if (thisParent == null)
					break;
				thisNode = thisParent.GetChildBefore(startLine, startColumn);
				if (thisNode != null)
					thisNode = thisNode.NextSibling;
				if (thisNode == lastNode)
					break;
				if (thisNode == null)
					if (lastNode.IsDetailNode) {
						LanguageElement nodeAfter = lastNode.NextSibling;
						if (nodeAfter != null)
							thisNode = nodeAfter;
						else
							thisNode = thisParent.FirstChild;
					}
				while (thisNode == null && thisParent != null) {
					thisNode = thisParent.NextSibling;
					lastNode = thisParent;
					thisParent = thisParent.Parent;
					if (thisNode == null && lastNode.IsDetailNode && thisParent != null)
						thisNode = thisParent.FirstChild;
				}
				if (thisNode == null)
					return thisNode;
				if (processedNodes.ContainsKey(thisNode))
					break;
				processedNodes.Add(thisNode, null);
				range = thisNode.Range;
			}
			processedNodes.Clear();
			return thisNode;
		}
		/// <summary>
		/// Passing -1 for both columns disables the column band for this overload.
		/// </summary>
		public void IterateNodesInRange(LanguageElement startNode, int startLine, int startColumn, int stopLine, int stopColumn, NodeIterationEventHandler nodeIterator, NodeIterationEventArgs ea, CollapsibleRegion[] skipRegions) {
			IterateNodesInRange(startNode, startLine, startColumn, stopLine, stopColumn, -1, -1, nodeIterator, ea, skipRegions);
		}
		public void IterateNodesInRange(LanguageElement startNode, int startLine, int startColumn, int stopLine, int stopColumn, NodeIterationEventHandler nodeIterator, NodeIterationEventArgs ea) {
			IterateNodesInRange(startNode, startLine, startColumn, stopLine, stopColumn, nodeIterator, ea, null);
		}
		/// <summary>
		/// Does nothing without an active document and view; otherwise walks the nodes inside the
		/// view's selection range.
		/// </summary>
		public void IterateNodesInSelection(NodeIterationEventHandler nodeIterator) {
			TextDocument textDocument = CodeRush.Documents.ActiveTextDocument;
			if (textDocument == null)
				return;
			StructuralParser.IDXCoreTextView textView = textDocument.ActiveView;
			if (textView == null)
				return;
			SourceRange selRange = textView.GetSelectionRange();
			IterateNodesInRange(selRange, nodeIterator);
		}
		/// <summary>
		/// For the active document the start node stays null, so the walk locates its first node by
		/// position. The stop at column 0 of the line after the bottom one lets nodes starting on
		/// the bottom visible line pass the stop check. Hidden nodes are skipped unless
		/// includeHiddenNodes is true.
		/// </summary>
		public void IterateNodesInView(TextView textView, NodeIterationEventHandler nodeIterator, NodeIterationEventArgs ea, bool includeHiddenNodes) {
			if (textView == null)
				return;
			TextDocument textDocument = textView.TextDocument;
			if (textDocument == null)
				return;
			LanguageElement fileNode = null;
			if (textDocument != CodeRush.Documents.ActiveTextDocument)
				fileNode = textDocument.FileNode;
			int bottomLine;
			int topLine;
			textView.GetTopAndBottomLines(out topLine, out bottomLine);
			if (includeHiddenNodes)
				IterateNodesInRange(fileNode, topLine, 1, bottomLine + 1, 0, nodeIterator, ea);
			else
				IterateVisibleNodesInRange(textDocument, fileNode, topLine, 1, bottomLine + 1, 0, nodeIterator, ea);
		}
		public void IterateNodesInView(TextView textView, NodeIterationEventHandler nodeIterator, NodeIterationEventArgs ea) {
			IterateNodesInView(textView, nodeIterator, ea, false);
		}
		/// <summary>
		/// Same as the view overload, but the file node and line span come from the paint event,
		/// and the walk returns early when the event or its file node is null.
		/// </summary>
		public void IterateNodesInView(BaseEditorPaintEventArgs editorPaintEventArgs, NodeIterationEventHandler nodeIterator, NodeIterationEventArgs ea, bool includeHiddenNodes) {
			if (editorPaintEventArgs == null)
				return;
			if (editorPaintEventArgs.FileNode == null)
				return;
			LanguageElement fileNode = editorPaintEventArgs.FileNode;
			if (includeHiddenNodes)
				IterateNodesInRange(fileNode, editorPaintEventArgs.TopLine, 1, editorPaintEventArgs.BottomLine + 1, 0, nodeIterator, ea);
			else
				IterateVisibleNodesInRange(editorPaintEventArgs.TextDocument, fileNode, editorPaintEventArgs.TopLine, 1, editorPaintEventArgs.BottomLine + 1, 0, nodeIterator, ea);
		}
		public void IterateNodesInView(BaseEditorPaintEventArgs editorPaintEventArgs, NodeIterationEventHandler nodeIterator, NodeIterationEventArgs ea) {
			IterateNodesInView(editorPaintEventArgs, nodeIterator, ea, false);
		}
		public void IterateVisibleNodesInRange(TextDocument textDocument, LanguageElement startNode, int startLine, int startColumn, int stopLine, int stopColumn, NodeIterationEventHandler nodeIterator, NodeIterationEventArgs ea) {
			IterateVisibleNodesInRange(textDocument, startNode, startLine, startColumn, stopLine, stopColumn, -1, -1, nodeIterator, ea);
		}
		/// <summary>
		/// Collapsed, visible regions that intersect or lie inside the visible range become the
		/// skip regions, so nodes hidden behind a collapse are not handed to the handler.
		/// </summary>
		internal void IterateVisibleNodesInRange(TextDocument textDocument, LanguageElement startNode, int startLine, int startColumn, int stopLine, int stopColumn, int leftColumn, int rightColumn, NodeIterationEventHandler nodeIterator, NodeIterationEventArgs ea) {
			SourceRange viewRange = new SourceRange(startLine, startColumn, stopLine, stopColumn);
			CollapsibleRegion[] skipRegions = textDocument.GetCollapsibleRegions(GetCollapsibleRegionFlags.IntersectsRange | GetCollapsibleRegionFlags.InsideRange | GetCollapsibleRegionFlags.VisibleOnly | GetCollapsibleRegionFlags.CollapsedRegionsOnly, viewRange);
			IterateNodesInRange(startNode, startLine, startColumn, stopLine, stopColumn, leftColumn, rightColumn, nodeIterator, ea, skipRegions);
		}
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void Parse() {
			DoParse();
		}
		/// <summary>
		/// A null document falls back to the active document; with no active document nothing is
		/// parsed.
		/// </summary>
		public void ParseIfNeeded(TextDocument textDocument) {
			if (textDocument == null) {
				textDocument = CodeRush.Documents.ActiveTextDocument;
				if (textDocument == null)
					return;
			}
			textDocument.ParseIfNeeded();
		}
		public void ParseIfNeeded() {
			ParseIfNeeded(null);
		}
		public void ParseIfTextChanged(TextDocument textDocument) {
			if (textDocument == null) {
				textDocument = CodeRush.Documents.ActiveTextDocument;
				if (textDocument == null)
					return;
			}
			textDocument.ParseIfTextChanged();
		}
		public void ParseIfTextChanged() {
			ParseIfTextChanged(null);
		}
		/// <summary>
		/// Raises each element to one level below their common parent, making them children of that
		/// parent. Example: a common parent at depth 3 lifts both elements to depth 4. When only
		/// one of the two is a detail node, both are raised once more, so both become the common
		/// parent itself. Returns false when there is no common parent or raising runs out of
		/// parents.
		/// </summary>
		public bool PromoteToSiblings(ref LanguageElement firstElement, ref LanguageElement secondElement) {
			LanguageElement commonParent = GetCommonParent(firstElement, secondElement);
			if (commonParent == null)
				return false;
			int levelsToPromote = commonParent.LevelsDeep + 1;
			while (firstElement != null && firstElement.LevelsDeep > levelsToPromote)
				firstElement = firstElement.Parent;
			while (secondElement != null && secondElement.LevelsDeep > levelsToPromote)
				secondElement = secondElement.Parent;
			if (firstElement == null || secondElement == null)
				return false;
			if (firstElement.IsDetailNode != secondElement.IsDetailNode) {
				firstElement = firstElement.Parent;
				secondElement = secondElement.Parent;
			}
			return true;
		}
		/// <summary>
		/// Returns false when no namespace reference list exists; otherwise tests the list for the
		/// name.
		/// </summary>
		public bool ReferenceDeclared(string aNamespace) {
			SortedList references = NamespaceReferences;
			if (references == null)
				return false;
			return references.Contains(aNamespace);
		}
		public bool IncludeDirectiveDeclared(string aIncludeDirective) {
			SortedList includes = IncludeDirectives;
			if (includes == null)
				return false;
			return includes.Contains(aIncludeDirective);
		}
		/// <summary>
		/// A region node counts as valid only while it is still attached to a parent.
		/// </summary>
		public bool RegionNodeIsValid(LanguageElement regionNode) {
			return regionNode != null && regionNode.ElementType == LanguageElementType.Region && regionNode.Parent != null;
		}
		/// <summary>
		/// Forces the counter to 1 so the EndUpdate that follows reaches zero, resumes the parser
		/// and reparses whatever the nesting depth was.
		/// </summary>
		public void ResetSourceUpdate() {
			_SourceUpdateCount = 1;
			EndUpdate();
		}
		/// <summary>
		/// Only the outermost call suspends the parser and clears the change flag; nested calls
		/// just increase the count.
		/// </summary>
		public void BeginUpdate() {
			_SourceUpdateCount++;
			if (_SourceUpdateCount == 1) {
				_ChangesMadeOnLastUpdate = false;
				EventNexus.OnParserSuspended();
			}
		}
		public void EndUpdate() {
			bool changesMade = true;
			EndUpdate(changesMade);
		}
		/// <summary>
		/// The counter is clamped at zero, so an unmatched EndUpdate cannot make it negative, but
		/// each call that reaches zero still resumes the parser and calls ParseIfNeeded. A change
		/// recorded by any nested call stays recorded until the next outermost BeginUpdate.
		/// </summary>
		public void EndUpdate(bool changesMade) {
			_SourceUpdateCount--;
			if (changesMade)
				_ChangesMadeOnLastUpdate = true;
			if (_SourceUpdateCount <= 0) {
				_SourceUpdateCount = 0;
				EventNexus.OnParserResumed();
				ParseIfNeeded();
			}
		}
		public void BeginTextChangeTranslate() {
			_TextChangeTranslateCount++;
		}
		/// <summary>
		/// Clamped at zero so extra End calls cannot leave the counter negative and keep
		/// TextChangeTranslateIsActive false.
		/// </summary>
		public void EndTextChangeTranslate() {
			_TextChangeTranslateCount--;
			if (_TextChangeTranslateCount <= 0)
				_TextChangeTranslateCount = 0;
		}
		public bool TextChangeTranslateIsActive {
			get { return _TextChangeTranslateCount > 0; }
		}
		/// <summary>
		/// Returns null for an empty point or when there is no active file node.
		/// </summary>
		public DevExpress.CodeRush.StructuralParser.ParentingStatement GetNearestParentingStatement(DevExpress.CodeRush.StructuralParser.SourcePoint point) {
			if (point == DevExpress.CodeRush.StructuralParser.SourcePoint.Empty || ActiveFileNode == null)
				return null;
			return ActiveFileNode.GetNearestParentingStatement(point);
		}
		public DevExpress.CodeRush.StructuralParser.IElement GetDeclarationAtCaret(string identifier) {
			return GetDeclaration(CodeRush.Caret.SourcePoint, identifier);
		}
		/// <summary>
		/// Resolves the identifier starting from the element at the position or, if none, the node
		/// before it.
		/// </summary>
		public DevExpress.CodeRush.StructuralParser.IElement GetDeclaration(DevExpress.CodeRush.StructuralParser.SourcePoint start, string identifier) {
			return GetDeclaration(GetActiveOrNodeBefore(start), identifier);
		}
		/// <summary>
		/// Returns null when the parser's resolver is not a SourceTreeResolver.
		/// </summary>
		SourceTreeResolverOptions GetServicesResolverOptions() {
			SourceTreeResolver resolver = DevExpress.CodeRush.StructuralParser.ParserServices.SourceTreeResolver as SourceTreeResolver;
			if (resolver != null)
				return resolver.Options;
			return null;
		}
		/// <summary>
		/// Forwards with the two-argument overload's flag set to true.
		/// </summary>
		public DevExpress.CodeRush.StructuralParser.IElement GetDeclaration(DevExpress.CodeRush.StructuralParser.IElement element) {
			return GetDeclaration(element, true);
		}
	}
}
