using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ZenmeRix;
using DevExpress.ZenmeRix.MetaData;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.ZenmeRix.Decompiler {
	public partial class InstructionProcessor {
		class ExceptionBlockInfoList : List<ExceptionBlockInfo> { }
		/// <summary>
		/// IsSwitchDefault is not set by the constructor, so it starts false until assigned.
		/// </summary>
		public class LabelInfo {
			bool _IsSwitch;
			bool _IsSwitchDefault;
			string _Name;
			public LabelInfo(string name, bool isSwitch) {
				_Name = name;
				_IsSwitch = isSwitch;
			}
			public string Name {
				get { return _Name; }
				set { _Name = value; }
			}
			public bool IsSwitch {
				get { return _IsSwitch; }
				set { _IsSwitch = value; }
			}
			public bool IsSwitchDefault {
				get { return _IsSwitchDefault; }
				set { _IsSwitchDefault = value; }
			}
		}
		/// <summary>
		/// Reads the node just before index, after SkipLabels, and expects an if whose condition is
		/// an equality test against null. The if's leading Add calls with exactly two arguments
		/// fill the map, and the first other statement ends the scan. For Add(a, b) the entry is
		/// keyed by b's Name and holds a. A repeated key makes Dictionary.Add throw. Returns null
		/// if the shape does not match. On return, index points at that if.
		/// </summary>
		Dictionary<string, Expression> RetrieveStringDictionary(LanguageElement parent, ref int index) {
			index = SkipLabels(parent.Nodes, index - 1);
			If ifStatement = (index >= 0 && index < parent.Nodes.Count) ? parent.Nodes[index] as If : null;
			if(ifStatement == null)
				return null;
			RelationalOperation op = ifStatement.Condition as RelationalOperation;
			if(op == null || op.RelationalOperator != RelationalOperator.Equality || !IsNullExpression(op.RightSide))
				return null;
			Dictionary<string, Expression> result = new Dictionary<string, Expression>();
			foreach(var node in ifStatement.Nodes) {
				MethodCall addStatement = node as MethodCall;
				if(addStatement == null || addStatement.Qualifier.Name != "Add")
					break; 
				if(addStatement.ArgumentsCount != 2)
					break ;
				result.Add(addStatement.Arguments[1].Name, addStatement.Arguments[0]);
			}
			return result;
		}
		/// <summary>
		/// Same backward step as RetrieveStringDictionary. Here the null-compared left side, once
		/// parentheses are stripped, must be an assignment to a variable whose name matches
		/// keyReference. Returns the assigned value, which becomes the new switch expression. Index
		/// is left on this outer if.
		/// </summary>
		Expression RetrieveStringKeyReference(LanguageElement parent, Expression keyReference, ref int index) {
			index = SkipLabels(parent.Nodes, index - 1);
			If ifStatement = (index >= 0 && index < parent.Nodes.Count) ? parent.Nodes[index] as If : null;
			if(ifStatement == null)
				return null;
			RelationalOperation op = ifStatement.Condition as RelationalOperation;
			if(op == null || op.RelationalOperator != RelationalOperator.Equality || !IsNullExpression(op.RightSide))
				return null;
			AssignmentExpression left = OptimizeHelper.ExtractFromParens(op.LeftSide) as AssignmentExpression;
			if(left == null || left.LeftSide.Name != keyReference.Name)
				return null;
			return left.RightSide;
		}
		/// <summary>
		/// Runs the three backward probes in order, each starting from the index the previous one
		/// left. That order matches the statements as they appear above the switch, innermost
		/// first. A null or empty dictionary, or no matching key assignment, aborts with startIndex
		/// -1. On success, startIndex is the first statement to delete.
		/// </summary>
		Dictionary<string, Expression> CheckStringDictionaryInitialization(Switch switchStatement, out Expression stringKey, out int startIndex) {
			startIndex = -1;
			stringKey = null;
			LanguageElement parent = switchStatement.Parent;
			if(parent == null)
				return null;
			ElementReferenceExpression keyExpression = switchStatement.Expression as ElementReferenceExpression;
			if(keyExpression == null)
				return null;
			int index = parent.Nodes.IndexOf(switchStatement);
			if(index < 0)
				return null;
			Expression keyReference = RetrieveKeyReference(parent, keyExpression, ref index);
			Dictionary<string, Expression> result = RetrieveStringDictionary(parent, ref index);
			if(result == null || result.Count == 0)
				return null;
			stringKey = RetrieveStringKeyReference(parent, keyReference, ref index);
			if(stringKey == null)
				return null;
			startIndex = index;
			return result;
		}
		/// <summary>
		/// Does nothing unless CheckStringDictionaryInitialization succeeded. It deletes every
		/// sibling from startIndex up to, but not including, the switch, then swaps in the string
		/// expression. Each non-default case label is looked up by its Name in keys. A label with
		/// no entry makes the indexer throw KeyNotFoundException.
		/// </summary>
		void CollapseDetailImplementationToSwitch(Switch switchStatement, Expression keyReference, Dictionary<string, Expression> keys, int startIndex) {
			if(keys == null || keyReference == null || startIndex < 0)
				return;
			LanguageElement parent = switchStatement.Parent;
			if(parent == null)
				return;
			int index = parent.Nodes.IndexOf(switchStatement);
			if(index < 0)
				return;
			LanguageElementCollection oldNodes = new LanguageElementCollection();
			for(int i = startIndex; i < index; i++)
				oldNodes.Add(parent.Nodes[i]);
			parent.RemoveNodes(oldNodes);
			switchStatement.Expression = keyReference;
			foreach(var node in switchStatement.Nodes) {
				Case caseblock = node as Case;
				if(caseblock != null && !caseblock.IsDefault)
					caseblock.Expression = keys[caseblock.Expression.Name];
			}
		}
		/// <summary>
		/// The nodes are hosted under a temporary Method so FindSwitch has a root to search and
		/// each switch has a parent whose node list can be edited. The result is rebuilt from that
		/// method's nodes, which may now be fewer.
		/// </summary>
		LanguageElementCollection OptimizeStringSwitch(LanguageElementCollection nodes) {
			Method fictiveMethod = new Method();
			fictiveMethod.AddNodes(nodes);
			foreach(var item in FindSwitch(fictiveMethod)) {
				Expression keyReference;
				int start;
				Dictionary<string, Expression> dict = CheckStringDictionaryInitialization(item, out keyReference, out start);
				CollapseDetailImplementationToSwitch(item, keyReference, dict, start);
			}
			return LanguageElementCollection.FromNodeList(fictiveMethod.Nodes);
		}
		/// <summary>
		/// For each field of the closure type, this finds the first reference that is qualified by
		/// this variable and is the target of an Assignment. Fields with no such assignment are
		/// left alone.
		/// </summary>
		void ReplaceLambdaFieldsReferences(Variable variable, ITypeInfo type, NodeList nodes) {
			if(type == null)
				return;
			IFieldInfo[] typeFields = type.Fields;
			if(typeFields == null || typeFields.Length == 0)
				return;
			foreach(var typeField in typeFields) {
				var references = _Cache.GetReferences(typeField);
				if(references == null) continue;
				Assignment assignment = null;
				foreach(ElementReferenceExpression reference in references) {
					QualifiedElementReference qer = reference as QualifiedElementReference;
					if(qer != null) {
						Expression ownerReference = qer.Qualifier;
						if(ownerReference != null && _Cache.GetDeclaration(ownerReference) == variable) {
							assignment = reference.Parent as Assignment;
							if(assignment != null) break;
						}
					}
				}
				if(assignment != null) {
					// Assignments nested deeper than the current list are removed from their own
					// parent's node list.
					NodeList parentNodes = nodes.Contains(assignment) || assignment.Parent == null ? nodes : assignment.Parent.Nodes;
					Expression newReference = new ElementReferenceExpression(typeField.Name);
					AddExpressionTypeInfo(newReference,  typeField.Type);
					IParameterInfo param = _Cache.GetDeclaration(assignment.Expression) as IParameterInfo;
					// If the assigned value is a parameter, references are redirected to that
					// parameter. Otherwise a local with the field's name and type is declared.
					if(param == null) {
						Variable newVariable = CreateVariable(typeField.Name, typeField.Type, false);
						_Cache.Add(newReference, newVariable);
						LanguageElement newAssignment = CreateAssigment(SmartClone(newReference) as Expression, assignment.Expression);
						// The index is taken from parentNodes, the same list the assignment
						// is removed from.
						int assignmentIndex = parentNodes.IndexOf(assignment);
						if (assignmentIndex >= 0) {
							// Inserting both at the same index puts the declaration first. For an
							// assignment at 3, the variable lands at 3, the new assignment at 4,
							// and the old one at 5 until it is removed below.
							parentNodes.Insert(assignmentIndex, newAssignment);
							parentNodes.Insert(assignmentIndex, newVariable);
						}
					}
					else {
						_Cache.Add(newReference, param);
					}
					parentNodes.Remove(assignment);
					// Every cached reference to the field is replaced by its own clone of
					// newReference and dropped from the cache.
					foreach(ElementReferenceExpression reference in references) {
						if(reference != null) {
							var parent = reference.Parent;
							if(parent != null) {
								parent.ReplaceChild(reference, SmartClone(newReference));
								_Cache.Remove(reference);
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Walks the tree depth-first. Any local whose declared type carries CompilerGenerated has
		/// its fields inlined, then its declaration and its first object-creation assignment are
		/// removed.
		/// </summary>
		void RemoveLambdaTempVariable(NodeList nodes) {
			if(!DecompileAnonymousMethods)
				return;
			foreach(LanguageElement element in nodes) {
				Variable variable = element as Variable;
				if(variable == null) {
					RemoveLambdaTempVariable(element.Nodes);
					continue;
				}
				TypeReferenceExpression memberTypeRef = variable.MemberTypeReference;
				if(memberTypeRef == null)
					continue;
				ITypeInfo typeInfo = _Cache.GetDeclaration(memberTypeRef) as ITypeInfo;
				if(typeInfo != null && IsAttributeDefined(typeInfo, STR_SystemRuntimeCompilerServicesCompilerGenerated)) {
					ReplaceLambdaFieldsReferences(variable, typeInfo, nodes);
					NodeList parentNodes = nodes.Contains(variable) || variable.Parent == null ? nodes : variable.Parent.Nodes;
					parentNodes.Remove(variable);
					var references = _Cache.GetReferences(variable);
					if(references != null) {
						Assignment toRemove = null;
						foreach(Expression reference in references) {
							if(reference != null) {
								var assignment = reference.Parent as Assignment;
								if(assignment != null && _Cache.GetDeclaration(assignment.LeftSide) == variable && assignment.Expression is ObjectCreationExpression) {
									toRemove = assignment;
									break;
								}
							}
						}
						if(toRemove != null) {
							NodeList toRemoveNodes = nodes.Contains(toRemove) || toRemove.Parent == null ? nodes : toRemove.Parent.Nodes;
							toRemoveNodes.Remove(toRemove);
						}
					}
					parentNodes.Remove(variable);
				}
			}
		}
		/// <summary>
		/// Pass order matters, since each pass consumes the previous one's output.
		/// RemoveLambdaTempVariable edits the list in place, so its result is not reassigned. The
		/// finally block makes EndOptimize pair with BeginOptimize even when a pass throws.
		/// </summary>
		internal LanguageElementCollection OptimizeSyntaxTree(LanguageElementCollection nodes) {
			try {
				OptimizeHelper.BeginOptimize(_Variables, _Cache, _TypesCache, this);
				LanguageElementCollection currentNodes = nodes;
				PrepareUnoptimizedNodes(currentNodes);
				currentNodes = OptimizeHelper.OptimizeTree(currentNodes, OptimizeHelper.Cache);
				currentNodes = OptimizeStringSwitch(currentNodes);
				currentNodes = LeavesCleanup(currentNodes);
				currentNodes = FindFixedBlocks(currentNodes);
				RemoveLambdaTempVariable(currentNodes);
				RenameLocalVariables();
				currentNodes = FindUsingOrForeachBlocks(currentNodes);
				currentNodes = FindLocks(currentNodes);
				currentNodes = ApplyNormalization(currentNodes);
				currentNodes = CleanupGotosAndLabels(currentNodes);
				currentNodes = RemoveUnusedVariables(currentNodes);
				currentNodes = ReverseIfElseBlocks(currentNodes);
				currentNodes = OptimizeIfElseBlocks(currentNodes);
				return currentNodes;
			} finally {
				OptimizeHelper.EndOptimize();
			}
		}
		/// <summary>
		/// True if any collected local is a PinnedVariable. GetMethod uses this to mark the method
		/// unsafe.
		/// </summary>
		bool HasPinnedLocalVariables() {
			foreach(Variable parameter in _Variables) {
				if(parameter is PinnedVariable)
					return true;
			}
			return false;
		}
		/// <summary>
		/// MetaDataHelper.GetLanguageElement runs outside the try, so its exceptions reach the
		/// caller. Everything after it is swallowed. On failure the element comes back with
		/// whatever nodes were attached before the error.
		/// </summary>
		public LanguageElement GetMethod(IMethodInfo info, ParserLanguageID languageID, string assemblyPath) {
			AssemblyPath = assemblyPath;
			Dictionary<LanguageElement, IMetaDataInfo> metaDataCache = new Dictionary<LanguageElement, IMetaDataInfo>();
			LanguageElement parserElement = MetaDataHelper.GetLanguageElement(info, languageID, metaDataCache);
			try {
				ClearCache();
				LanguageElementCollection nodes = ProcessInstructions(info, languageID);
				// Checked after ProcessInstructions, because that is when _Variables has been
				// filled for this method.
				if(parserElement is Method && HasPinnedLocalVariables())
					((Method)parserElement).IsUnsafe = true;
				nodes = OptimizeSyntaxTree(nodes);
				if(parserElement == null)
					return null;
				parserElement.AddNodes(nodes);
				// Reparents each added node explicitly onto the declaration element.
				foreach(LanguageElement node in nodes)
					node.SetParent(parserElement);
				AddCacheInfo(metaDataCache);
			}
			catch(Exception) {
			}
			return parserElement;
		}
		/// <summary>
		/// Returns null only when the metadata does not produce an Event. Errors while filling the
		/// accessors are swallowed, so a failure in the remover still leaves the adder filled.
		/// </summary>
		public Event GetEvent(IEventInfo info, ParserLanguageID languageID, string assemblyPath) {
			AssemblyPath = assemblyPath;
			Dictionary<LanguageElement, IMetaDataInfo> metaDataCache = new Dictionary<LanguageElement, IMetaDataInfo>();
			Event parserElement = MetaDataHelper.GetLanguageElement(info, languageID, metaDataCache) as Event;
			if(parserElement == null)
				return null;
			try {
				ClearCache();
				AddEventMethod(info.AddMethod, languageID, parserElement.Adder);
				AddEventMethod(info.RemoveMethod, languageID, parserElement.Remover);
				AddCacheInfo(metaDataCache);
			} catch { }
			return parserElement;
		}
		/// <summary>
		/// Same pattern as GetEvent, applied to the getter and then the setter.
		/// </summary>
		public Property GetProperty(IPropertyInfo info, ParserLanguageID languageID, string assemblyPath) {
			AssemblyPath = assemblyPath;
			Dictionary<LanguageElement, IMetaDataInfo> metaDataCache = new Dictionary<LanguageElement, IMetaDataInfo>();
			Property parserElement = MetaDataHelper.GetLanguageElement(info, languageID, metaDataCache) as Property;
			if(parserElement == null)
				return null;
			try {
				ClearCache();
				AddPropertyAccessor(info.GetMethod, languageID, parserElement.Getter);
				AddPropertyAccessor(info.SetMethod, languageID, parserElement.Setter);
				AddCacheInfo(metaDataCache);
			} catch { }
			return parserElement;
		}
		public bool UsePDBSymbols {
			get { return _UsePDBSymbols; }
			set { _UsePDBSymbols = value; }
		}
		/// <summary>
		/// When false, RemoveLambdaTempVariable returns at once and closure locals stay in the
		/// output.
		/// </summary>
		public bool DecompileAnonymousMethods {
			get { return _DecompileAnonymousMethods; }
			set { _DecompileAnonymousMethods = value; }
		}
		public bool EnableNormalization {
			get { return _EnableNormalization; }
			set { _EnableNormalization = value; }
		}
		enum VariableSuggestionType {
			Type = 1,
			MemberAssignment = 2,
			LoopIterator = 3,
			UsageContext = 4,
			Pdb = 5,
			Argument = 6,
		}
		class VariableNameSuggestion {
			internal string Name;
			internal VariableSuggestionType Type;
			internal VariableNameSuggestion(string name, VariableSuggestionType type) {
				Name = name;
				Type = type;
			}
		}
		class FixedInfo {
			public Expression Expression { get; set; }
			public LanguageElement Root { get; set; }
			public LanguageElement Start { get; set; }
			public int NodesStartOffset { get; set; }
			public LanguageElement End { get; set; }
			public LanguageElement EndingZeroAssignment { get; set; }
			public bool WrappedInTryFinally { get; set; }
			public LanguageElement WrappingTry { get; set; }
		}
		/// <summary>
		/// Orders blocks by descending start position within their root, so later blocks are
		/// handled first. Equal positions compare as equal.
		/// </summary>
		class FixedComparer : IComparer<FixedInfo> {
			/// <summary>
			/// Null entries sort before all others. Otherwise, blocks starting at indexes 2 and 5
			/// order as 5 then 2.
			/// </summary>
			public int Compare(FixedInfo x, FixedInfo y) {
				if(x == null && y == null) return 0;
				if(x == null) return -1;
				if(y == null) return 1;
				return y.Root.Nodes.IndexOf(y.Start).CompareTo(x.Root.Nodes.IndexOf(x.Start));
			}
		}
		class LeaveCleanupArgs {
			public Method FictiveMethod;
			public NodeList AllNodes;
			public ILeaveFlowBreak LeaveGoto;
			public Label LeaveTarget;
			public LanguageElement LeaveParent;
			public LanguageElement TargetParent;
			public NodeList TargetParentNodes;
			public NodeList LeaveParentNodes;
			public int LeaveIndex;
			public int TargetIndex;
			public LanguageElement ElementAfterTarget;
		}
		/// <summary>
		/// Lazy pre-order search. A switch is yielded before the switches nested inside it, and
		/// every level of the subtree is visited.
		/// </summary>
		public IEnumerable<Switch> FindSwitch(LanguageElement scope) {
			foreach(LanguageElement element in scope.Nodes) {
				Switch rootSwitch = element as Switch;
				if(rootSwitch != null)
					yield return rootSwitch;
				foreach(Switch nestedSwitch in FindSwitch(element))
					yield return nestedSwitch;
			}
		}
	}
}
