/*
 * Offers a refactoring for a method that returns a local variable: each assignment to the variable
 * becomes a return of the assigned value, and the declaration and the original return are then
 * inlined or deleted. The caret can be on that return, on the variable's reference inside it, or
 * on the variable. CheckAvailability finds the active return, checks the caret or selection, and
 * runs a chain of flow and location checks. Their outcome is stored in _DeclarationOperation, and
 * on success in _ActiveReturn and _AssignmentsList. Apply rewrites the assignments, removes the
 * breaks and returns that follow them, and finishes according to _DeclarationOperation, while the
 * preview handlers read the same fields to draw their marks. CollectReturnStatements can change
 * _DeclarationOperation from InlineDelete to Delete, so the order in which Apply and the preview
 * call it affects what the later steps see.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using static DevExpress.Refactor.Core.UI;

namespace Refactor_InlineResult {
	public partial class InlineResultPlugIn : StandardPlugIn {
		#region InitializePlugIn
		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}
		#endregion
		#region FinalizePlugIn
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		#endregion

		#region rpInlineResult
		/// <summary>
		/// Provider whose six events are wired in InitializeComponent. Availability, apply and
		/// preview all arrive through these handlers.
		/// </summary>
		private RefactoringProvider rpInlineResult;
		private DevExpress.CodeRush.PlugInCore.ActionHint actInlineResult;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Range of the assignment the caret is moved to after Apply. SourceRange.Empty means
		/// nothing is saved; a saved range stays bound to the document until ShowActionHint or
		/// Apply's finally block unbinds it.
		/// </summary>
		private SourceRange _FirstAssignmentRange = SourceRange.Empty;
		/// <summary>
		/// Decides Apply's last step. None leaves the declaration and the return alone. Inline
		/// writes the value into the active return, InlineDelete does that and also deletes the
		/// declaration, and Delete removes both the declaration and the return.
		/// </summary>
		private DeclarationOperation _DeclarationOperation;
		/// <summary>
		/// Set only when IsPossibleToInlineResult succeeds. The preview handlers return early while
		/// this or _AssignmentsList is null.
		/// </summary>
		private Return _ActiveReturn;
		private System.Collections.ArrayList _AssignmentsList;
		/// <summary>
		/// Other returns of the same variable, found while building the preview. DrawPreview reads
		/// the list afterwards and HidePreview clears it.
		/// </summary>
		private System.Collections.ArrayList _ReturnResultStatements;
		/// <summary>
		/// These three ranges are computed in Apply before any edit and bound to the document,
		/// because they are only used after ReplaceAssignments has changed the text.
		/// </summary>
		private SourceRange _DeclarationDeletionRange;
		private SourceRange _ReturnDeletionRange;
		private SourceRange _ReturnExpressionRange;
		private ElementBuilder _ElementBuilder;
		private TextDocument _TextDocument;
		/// <summary>
		/// Source text of the right side of the first assignment, saved when that assignment is cut
		/// rather than turned into a return. InlineDeclarationToReturn uses it for a declaration
		/// without an initializer.
		/// </summary>
		private string _AssignmentExpression;

		/// <summary>
		/// InitializeComponent must run first, because LoadUserInterfaceText writes to the
		/// components it creates.
		/// </summary>
		public InlineResultPlugIn() {
			InitializeComponent();
			LoadUserInterfaceText();
		}

		/// <summary>
		/// Replaces the "$"-prefixed placeholder texts set in InitializeComponent with the shared
		/// UI strings.
		/// </summary>
		public void LoadUserInterfaceText() {
			rpInlineResult.Description = DevExpress.Refactor.Core.UI.InlineResult.Description;
			rpInlineResult.DisplayName = DevExpress.Refactor.Core.UI.InlineResult.Name;
			actInlineResult.Feature = DevExpress.Refactor.Core.SharedText.Refactoring;
			actInlineResult.Text = DevExpress.Refactor.Core.UI.InlineResult.Name;

		}

	/// <summary>
	/// Designer-style setup. It creates the provider and the action hint inside the components
	/// container and wires CheckAvailability, SetUp, TearDown, Apply, PreparePreview (to
	/// rpInlineResult_ShowPreview) and HidePreview. All of this sits between BeginInit and EndInit.
	/// </summary>
	private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InlineResultPlugIn));
			// InlineResultPlugIn
			this.rpInlineResult = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			this.actInlineResult = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpInlineResult)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actInlineResult)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.rpInlineResult.ActionHintText = "";
			this.rpInlineResult.ApplicationSphere.CodeMoving = true;
			this.rpInlineResult.ApplicationSphere.CodeSimplification = false;
			this.rpInlineResult.ApplicationSphere.MemberSignature = false;
			this.rpInlineResult.AutoActivate = true;
			this.rpInlineResult.AutoUndo = true;
			this.rpInlineResult.CodeIssueMessage = null;
			this.rpInlineResult.Description = "$Temp assignments immediately before the return statement are replaced with a re" +
			"turn statement that returns the value on the right side of the assignment statem" +
			"ent.";
			this.rpInlineResult.NeedsSelection = false;
			this.rpInlineResult.ParentMenu = null;
			this.rpInlineResult.ProviderName = "Inline Result";
			this.rpInlineResult.Register = true;
			this.rpInlineResult.RequiresSubMenuChoice = false;
			this.rpInlineResult.SupportsAsyncMode = false;
			this.rpInlineResult.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpInlineResult_CheckAvailability);
			this.rpInlineResult.SetUp += new DevExpress.Refactor.Core.SetUpRefactoringEventHandler(this.rpInlineResult_SetUp);
			this.rpInlineResult.TearDown += new DevExpress.Refactor.Core.TearDownRefactoringEventHandler(this.rpInlineResult_TearDown);
			this.rpInlineResult.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpInlineResult_Apply);
			this.rpInlineResult.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpInlineResult_ShowPreview);
			this.rpInlineResult.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpInlineResult_HidePreview);
			// 
			// actInlineResult
			// 
			this.actInlineResult.Color = System.Drawing.Color.Red;
			this.actInlineResult.Feature = null;
			this.actInlineResult.OptionsPath = null;
			this.actInlineResult.ResetDisplayCountOnStartup = false;
			this.actInlineResult.Text = "$Inline Result";
			((System.ComponentModel.ISupportInitialize)(this.rpInlineResult)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actInlineResult)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}

		/// <summary>
		/// Despite its name, this collects every direct child of scope except the active return and
		/// the declaration. For a declaration without an initializer it also leaves out the first
		/// assignment, so the analysis sees only later writes. Any null argument yields an empty
		/// list.
		/// </summary>
		private System.Collections.ArrayList GetNodesBeforeReturn(LanguageElement scope, LanguageElement activeReturn, LanguageElement declaration, System.Collections.ArrayList assignments) {
			System.Collections.ArrayList nodes = new System.Collections.ArrayList();
			if (scope == null || activeReturn == null || declaration == null || assignments == null)
				return nodes;
			Assignment firstAssignment = assignments.Count > 0 ? assignments[0] as Assignment : null;
			for (int i = 0; i < scope.NodeCount; ++i) {
				LanguageElement element = scope.Nodes[i] as LanguageElement;
				if (element == null)
					continue;
				if (element.Range == activeReturn.Range || element.Range == declaration.Range)
					continue;
				if (firstAssignment != null && element.Range == firstAssignment.Range && !(declaration is InitializedVariable))
					continue;
				nodes.Add(element);
			}
			return nodes;
		}

		/// <summary>
		/// Keeps clones of the nodes that neither match an assignment or a given return by range
		/// nor return true from Parents for one. The result is what remains after the statements
		/// this refactoring rewrites are excluded; empty or null input yields an empty list.
		/// </summary>
		private System.Collections.ArrayList GetFilteredNodes(System.Collections.ArrayList nodes, System.Collections.ArrayList assignments, System.Collections.ArrayList returnStatements) {
			System.Collections.ArrayList filteredNodes = new System.Collections.ArrayList();
			if (nodes == null || nodes.Count == 0 || assignments == null || returnStatements == null)
				return filteredNodes;

			for (int i = 0; i < nodes.Count; ++i) {
				LanguageElement currentNode = nodes[i] as LanguageElement;
				if (currentNode == null)
					continue;

				bool areRelativesFoundAtReturn = false;
				bool areRelativesFoundAtAssignment = false;

				for (int j = 0; j < assignments.Count; ++j) {
					LanguageElement assignment = assignments[j] as LanguageElement;
					if (assignment == null)
						continue;

					if (currentNode.Parents(assignment) || currentNode.Range == assignment.Range) {
						areRelativesFoundAtAssignment = true;
						break;
					}
				}

				for (int j = 0; j < returnStatements.Count; ++j) {
					Return returnStatement = (Return)returnStatements[j];
					if (currentNode.Parents(returnStatement) || currentNode.Range == returnStatement.Range) {
						areRelativesFoundAtReturn = true;
						break;
					}
				}

				if (areRelativesFoundAtReturn || areRelativesFoundAtAssignment)
					continue;
				filteredNodes.Add(currentNode.Clone());
			}
			return filteredNodes;
		}

		/// <summary>
		/// Returns true when another name read by the initializer is written in nodes in a way
		/// AssignmentAnalysis reports as ambiguous, inner-scope, switch or if. For example, with
		/// "int r = x; if (c) x = 5; return r;", moving "x" into the return would read the changed
		/// x, so the refactoring is refused.
		/// </summary>
		private bool AreExpressionReferencesChangedInNodes(System.Collections.ArrayList nodes, Expression expression, string mainReferenceName) {
			if (nodes == null || expression == null)
				return false;
			System.Collections.ArrayList referencesList = NearestElementDetection.GetExpressionReferences(expression);
			if (referencesList == null)
				return false;
			for (int i = 0; i < referencesList.Count; ++i) {
				ElementReferenceExpression reference = referencesList[i] as ElementReferenceExpression;
				if (reference == null)
					continue;
				string name = reference.Name;
				// The variable itself is skipped here, because its own writes are analyzed
				// separately by the caller.
				if (name == mainReferenceName)
					continue;
				AssignmentAnalysisResult analysisResult = AssignmentAnalysis.Detect(nodes, name);
				if (analysisResult == AssignmentAnalysisResult.AmbiguousAssignments ||
					analysisResult == AssignmentAnalysisResult.InnerScopeAssigned ||
					analysisResult == AssignmentAnalysisResult.SwitchAssignment ||
					analysisResult == AssignmentAnalysisResult.IfAssignment)
					return true;
			}
			return false;
		}

		/// <summary>
		/// With a selection, the selection must cover exactly the reference. Without one, the caret
		/// only needs to lie inside the reference.
		/// </summary>
		private bool IsValidSelection(RefactoringContext context, ElementReferenceExpression reference) {
			if (context == null || reference == null)
				return false;
			if (context.Selection.Exists)
				return context.Selection.LogicalRange == reference.Range;
			return reference.Range.Contains(context.Caret.SourcePoint);
		}

		/// <summary>
		/// The accepted area is the span from the start of the return to the start of its
		/// expression, that is, the keyword and the spaces after it. In "return result;", a caret
		/// on "ret" passes, while a caret directly before "result" is at returnDelta.End and fails.
		/// Any selection must stay within the same span.
		/// </summary>
		private bool IsValidSelection(RefactoringContext context, Return activeReturn) {
			if (context == null || activeReturn == null || activeReturn.Expression == null)
				return false;
			SourceRange returnDelta = new SourceRange(activeReturn.Range.Start, activeReturn.Expression.Range.Start);
			SourceRange selection = context.Selection.Range.LogicalRange;
			SourcePoint caret = context.Caret.SourcePoint;
			if (returnDelta.End == caret)
				return false;
			if (!returnDelta.Contains(caret))
				return false;
			if (selection.Start < returnDelta.Start || selection.End > returnDelta.End)
				return false;
			return true;
		}

		/// <summary>
		/// Only the caret is checked here; it must lie within the variable's name, and a selection
		/// elsewhere does not matter.
		/// </summary>
		private bool IsValidSelection(RefactoringContext context, Variable variable) {
			if (context == null || variable == null)
				return false;
			if (!variable.NameRange.Contains(context.Caret.SourcePoint))
				return false;
			return true;
		}

		/// <summary>
		/// Picks the overload by the kind of the active element. Other elements fall back to the
		/// variable GetActiveVariable yields, and are rejected when it yields none.
		/// </summary>
		private bool IsValidSelection(RefactoringContext context, Return activeReturn, LanguageElement activeElement) {
			if (context == null || activeReturn == null || activeElement == null)
				return false;
			if (activeElement is Return)
				return IsValidSelection(context, activeReturn);
			if (activeElement is ElementReferenceExpression)
				return IsValidSelection(context, (ElementReferenceExpression)activeElement);
			if (activeElement is Variable)
				return IsValidSelection(context, (Variable)activeElement);
			Variable activeVariable = GetActiveVariable(activeElement);
			if (activeVariable != null)
				return IsValidSelection(context, activeVariable);
			return false;
		}

		/// <summary>
		/// Looks for a Break among the assignment's siblings that starts after the assignment
		/// starts. When one is found and the declaration has an initializer, it also sets
		/// _DeclarationOperation to InlineDelete as a side effect.
		/// </summary>
		private bool IsBreakAfterAssignment(LanguageElement assignment, LanguageElement activeReturn) {
			if (assignment == null || activeReturn == null)
				return false;
			SourcePoint assignmentRangeEnd = assignment.Range.Start;
			LanguageElement parent = assignment.Parent;
			for (int i = 0; i < parent.NodeCount; ++i) {
				LanguageElement currentElement = parent.Nodes[i] as LanguageElement;
				if (currentElement == null)
					continue;
				if (currentElement is Break && assignmentRangeEnd < currentElement.Range.Start) {
					LanguageElement expressionDeclaration = GetExpressionDeclaration(activeReturn as Return);
					if (expressionDeclaration != null && expressionDeclaration is InitializedVariable)
						_DeclarationOperation = DeclarationOperation.InlineDelete;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// If any reference to the declaration sits directly inside an out argument, the variable
		/// is written there, and the refactoring is refused.
		/// </summary>
		private bool IsPassesAsAnOutParameter(LanguageElement scope, LanguageElement declaration) {
			if (scope == null || declaration == null)
				return false;
			ReferenceSearcher referenceSearcher = new ReferenceSearcher();
			LanguageElementCollection referenceColllection = referenceSearcher.FindReferences(scope, declaration);
			if (referenceColllection == null || referenceColllection.Count == 0)
				return false;
			foreach (LanguageElement element in referenceColllection) {
				ArgumentDirectionExpression argument = element.Parent as ArgumentDirectionExpression;
				if (argument == null)
					continue;
				if (argument.Direction == ArgumentDirection.Out)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Every assignment inside a loop or a try block must be followed by a break in the same
		/// parent, because a return put in its place leaves the block. Assignments directly in a
		/// Case of a Switch are allowed. Empty assignments pass, and null arguments fail.
		/// </summary>
		private bool IsPossibleToInlineInsideLoopsOrTryBlock(LanguageElement active, System.Collections.ArrayList assignments) {
			if (active == null || assignments == null)
				return false;

			for (int i = 0; i < assignments.Count; ++i) {
				LanguageElement assignment = assignments[i] as Assignment;
				if (assignment == null)
					continue;
				// The loop is checked first; the try block is used only when there is no enclosing
				// loop.
				LanguageElement parent = assignment.ParentLoop;
				if (parent == null)
					parent = assignment.ParentTryBlock;
				if (parent != null) {
					if (parent is Switch && assignment.Parent is Case)
						continue;
					if (!IsBreakAfterAssignment(assignment, active))
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Turns the assignment analysis into a yes or no and sets _DeclarationOperation. A simple
		/// result on a Variable gives InlineDelete. For an uninitialized variable, the statement
		/// just before the return can turn that into Delete. An inner-scope result gives Delete,
		/// and no relative assignments on an initialized variable gives InlineDelete. Any other
		/// result fails.
		/// </summary>
		private bool IsValidAnalysisResult(AssignmentAnalysisResult analysisResult, LanguageElement activeReturn, LanguageElement declaration, System.Collections.ArrayList assignments, System.Collections.ArrayList nodes, string referenceName) {
			if (activeReturn == null || declaration == null || assignments == null || nodes == null)
				return false;
			if (analysisResult == AssignmentAnalysisResult.SuccessSimple && declaration is Variable) {
				if (declaration is InitializedVariable) {
					_DeclarationOperation = DeclarationOperation.InlineDelete;
					if (assignments.Count == 1) {
						LanguageElement prevNode = activeReturn.PreviousCodeSibling;
						Assignment assignment = assignments[0] as Assignment;
						if (prevNode.Range == assignment.Range)
							_DeclarationOperation = DeclarationOperation.InlineDelete;
					}
				} else {
					_DeclarationOperation = DeclarationOperation.InlineDelete;
					// For a variable without an initializer, only the statement directly before
					// the return is analyzed. If it breaks flow, or if it doesn't and the variable
					// has no initialization beside its declaration, there is nothing left to
					// inline and Delete is chosen. An index of 0 or -1 keeps InlineDelete.
					LanguageElement scope = activeReturn.GetParentCodeBlock();
					if (scope != null) {
						System.Collections.ArrayList scopeNodes = new System.Collections.ArrayList();
						int index = scope.Nodes.IndexOf(activeReturn);
						if (index > 0) {
							scopeNodes.Add(scope.Nodes[index - 1]);
							FlowBreakElementType types;
							FlowBreakAnalysisResult flowBreakResult = FlowBreakAnalysis.Detect(scopeNodes, out types);
							if (flowBreakResult == FlowBreakAnalysisResult.BreakFlow)
								_DeclarationOperation = DeclarationOperation.Delete;
							else if (flowBreakResult == FlowBreakAnalysisResult.NoFlowBreak && !VariableHasInitialization(declaration, assignments))
								_DeclarationOperation = DeclarationOperation.Delete;
						}
					}
				}
				return IsPossibleToInlineInsideLoopsOrTryBlock(activeReturn, assignments);
			}
			if (analysisResult == AssignmentAnalysisResult.InnerScopeAssigned) {
				_DeclarationOperation = DeclarationOperation.Delete;
				return IsPossibleToInlineInsideLoopsOrTryBlock(activeReturn, assignments);
			}
			// The first node is the located first assignment. It is dropped and the rest is
			// analyzed again recursively. This changes the caller's list, which is why
			// IsPossibleToInlineResult passes on a copy.
			if (analysisResult == AssignmentAnalysisResult.FirstAssignmentLocated) {
				if (nodes.Count < 1)
					return false;
				_DeclarationOperation = DeclarationOperation.None;
				nodes.RemoveAt(0);
				analysisResult = AssignmentAnalysis.Detect(nodes, referenceName);
				if (analysisResult == AssignmentAnalysisResult.NoRelativeAssignments && nodes.Count == 0)
					return false;
				return IsValidAnalysisResult(analysisResult, activeReturn, declaration, assignments, nodes, referenceName);
			}
			if (analysisResult == AssignmentAnalysisResult.NoRelativeAssignments && declaration is InitializedVariable) {
				_DeclarationOperation = DeclarationOperation.InlineDelete;
				return IsPossibleToInlineInsideLoopsOrTryBlock(activeReturn, assignments);
			}
			return false;
		}

		/// <summary>
		/// An initializer qualifies only if it exists, isn't itself an assignment expression, and,
		/// in C++, isn't an array initializer. When it is a plain reference to another name, that
		/// name must not be reassigned ambiguously later in the scope.
		/// </summary>
		private bool IsValidExpression(LanguageElement scope, InitializedVariable declaration) {
			if (scope == null || declaration == null)
				return false;
			Expression initializeExpression = declaration.Expression;
			if (initializeExpression == null)
				return false;
			if (initializeExpression is AssignmentExpression)
				return false;
			if (CodeRush.Language.IsCPlusPlus)
				if (initializeExpression is ArrayInitializerExpression)
					return false;
			if (initializeExpression is ElementReferenceExpression) {
				// Takes the nodes between the declaration and the last node of the scope, so any
				// later write to the referenced name is caught.
				System.Collections.ArrayList nodes = NearestElementDetection.GetNodesBetweenTarget(scope, declaration, scope.Nodes[scope.NodeCount - 1] as LanguageElement);
				AssignmentAnalysisResult analysisResult = AssignmentAnalysis.Detect(nodes, initializeExpression.Name);
				if (analysisResult == AssignmentAnalysisResult.InnerScopeAssigned ||
					analysisResult == AssignmentAnalysisResult.AmbiguousAssignments ||
					analysisResult == AssignmentAnalysisResult.SwitchAssignment ||
					analysisResult == AssignmentAnalysisResult.IfAssignment)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Downgrades _DeclarationOperation when statements other than the rewritten assignments
		/// and returns still use the variable. Delete becomes None and InlineDelete becomes Inline,
		/// so the declaration they depend on is kept. If nothing is left after filtering, the
		/// operation stays as it is.
		/// </summary>
		private void IsDeclarationCanBeDeleted(Return activeReturn, System.Collections.ArrayList nodes, System.Collections.ArrayList assignments, string referenceName) {
			if (activeReturn == null || nodes == null || assignments == null || referenceName == string.Empty)
				return;
			System.Collections.ArrayList returnStatements = GetVariableReturnStatements(activeReturn, new System.Collections.ArrayList());
			System.Collections.ArrayList filteredNodes = GetFilteredNodes(nodes, assignments, returnStatements);
			if (filteredNodes == null || filteredNodes.Count == 0)
				return;
			// A statement that doesn't name the variable reads nothing of it (the nearest element
			// detection's use check counts such a statement as a use).
			AssignmentAnalysisResult use = AssignmentAnalysis.Detect(filteredNodes, referenceName);
			if (use != AssignmentAnalysisResult.NotReferencedAndNotAssigned && use != AssignmentAnalysisResult.AssignedOnly)
				if (_DeclarationOperation == DeclarationOperation.Delete) {
					_DeclarationOperation = DeclarationOperation.None;
					return;
				}
				else if (_DeclarationOperation == DeclarationOperation.InlineDelete)
					_DeclarationOperation = DeclarationOperation.Inline;
		}

		/// <summary>
		/// Returns the last child of the assignment's statement parent, skipping comments, breaks
		/// and returns, because those don't count as the final real statement. Returns null when no
		/// such child exists.
		/// </summary>
		private LanguageElement GetLastValidNode(Assignment assignment) {
			if (assignment == null)
				return null;
			LanguageElement statementParent = assignment.GetParentingStatementParent();
			if (statementParent == null || statementParent.NodeCount == 0)
				return null;
			for (int i = statementParent.NodeCount - 1; i >= 0; --i) {
				LanguageElement element = statementParent.Nodes[i] as LanguageElement;
				if (element == null)
					continue;
				if (element is Comment)
					continue;
				if (element is Break)
					continue;
				if (element is Return)
					continue;
				return element;
			}
			return null;
		}

		/// <summary>
		/// Every assignment must be the last real statement in its parent. The first assignment of
		/// an uninitialized variable is exempt where it stands beside the declaration, because it
		/// then serves as the initializer (elsewhere it becomes a return like the others).
		/// </summary>
		private bool AreValidAssignmentsLocations(LanguageElement declaration, System.Collections.ArrayList assignments) {
			if (declaration == null || assignments == null)
				return false;
			for (int i = 0; i < assignments.Count; ++i) {
				Assignment assignment = assignments[i] as Assignment;
				if (assignment == null)
					continue;
				if (declaration is Variable && !(declaration is InitializedVariable) && i == 0 && assignment.Parent == declaration.Parent)
					continue;
				LanguageElement lastValidNode = GetLastValidNode(assignment);
				// When no real statement is found, the assignment passes this check.
				if (lastValidNode != null) {
					SourceRange lastValidNodeRange = lastValidNode.Range;
					SourceRange assignmentRange = assignment.Range;
					if (lastValidNode.Range != assignment.Range)
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Runs the checks from cheapest to costliest: declaration, initializer, assignment
		/// locations, out arguments, changes to the initializer's inputs, then flow analysis. On
		/// success it stores the return and the assignments for the preview, then may downgrade the
		/// declaration operation.
		/// </summary>
		private bool IsPossibleToInlineResult(Return activeReturn, Expression expression) {
			if (activeReturn == null || expression == null)
				return false;
			LanguageElement scope = activeReturn.GetParentCodeBlock();
			if (scope == null)
				return false;
			LanguageElement declaration = GetExpressionDeclaration(expression);
			if (declaration == null)
				return false;
			if (declaration is InitializedVariable)
				if (!IsValidExpression(scope, (InitializedVariable)declaration))
					return false;
			System.Collections.ArrayList assignments = GetVariableAssignments(activeReturn);
			if (assignments == null)
				return false;
			if (!AreValidAssignmentsLocations(declaration, assignments))
				return false;
			if (IsPassesAsAnOutParameter(scope, declaration))
				return false;
			string referenceName = ((LanguageElement)expression).Name;
			System.Collections.ArrayList nodes = GetNodesBeforeReturn(scope, activeReturn, declaration, assignments);
			InitializedVariable iVariable = declaration as InitializedVariable;
			if (iVariable != null)
				if (AreExpressionReferencesChangedInNodes(nodes, iVariable.Expression, referenceName))
					return false;
			AssignmentAnalysisResult analysisResult = AssignmentAnalysis.Detect(nodes, referenceName);
			// The copy keeps the full node list, because IsValidAnalysisResult may remove its
			// first entry before IsDeclarationCanBeDeleted needs all of them.
			System.Collections.ArrayList nodesCopy = new System.Collections.ArrayList(nodes);
			if (IsValidAnalysisResult(analysisResult, activeReturn, declaration, assignments, nodes, referenceName)) {
				_ActiveReturn = activeReturn;
				_AssignmentsList = assignments;
				IsDeclarationCanBeDeleted(activeReturn, nodesCopy, assignments, referenceName);
				return true;
			}
			return false;
		}

		/// <summary>
		/// A variable counts as initialized when it has an initializer, or when its first collected
		/// assignment shares the declaration's parent. With no assignments it counts as not
		/// initialized.
		/// </summary>
		private bool VariableHasInitialization(LanguageElement declaration, System.Collections.ArrayList assignments) {
			if (declaration == null || assignments == null)
				return false;
			if (declaration is InitializedVariable)
				return true;
			if (assignments.Count == 0)
				return false;
			LanguageElement assignment = assignments[0] as LanguageElement;
			return assignment.Parent == declaration.Parent;
		}

		/// <summary>
		/// Requires a return whose expression is a plain element reference and a valid caret or
		/// selection, then runs the full check.
		/// </summary>
		private RefactoringAvailability CheckAvailability(RefactoringContext context) {
			if (context == null)
				return RefactoringAvailability.None;
			LanguageElement active = context.Element;
			if (active == null)
				return RefactoringAvailability.None;
			Return activeReturn = GetActiveReturn(active);
			if (activeReturn == null)
				return RefactoringAvailability.None;
			Expression expression = activeReturn.Expression;
			if (expression == null || !(expression is ElementReferenceExpression))
				return RefactoringAvailability.None;
			if (!IsValidSelection(context, activeReturn, active))
				return RefactoringAvailability.None;
			// Reset before the check chain, because the checks only ever set the operation in
			// certain cases and would otherwise inherit the previous value.
			_DeclarationOperation = DeclarationOperation.None;
			if (IsPossibleToInlineResult(activeReturn, expression))
				return RefactoringAvailability.Available;
			return RefactoringAvailability.None;
		}

		/// <summary>
		/// From a variable, this searches only the direct children of its code block and takes the
		/// first return whose expression has the same name. A matching return nested deeper is not
		/// found.
		/// </summary>
		private Return GetActiveReturn(LanguageElement active) {
			if (active == null)
				return null;
			if (active is Return)
				return active as Return;
			if (active is ElementReferenceExpression && active.Parent is Return)
				return active.Parent as Return;
			Variable activeVariable = GetActiveVariable(active);
			if (activeVariable == null)
				return null;
			LanguageElement scope = active.GetParentCodeBlock();
			if (scope == null)
				return null;
			foreach (LanguageElement element in scope.Nodes) {
				if (!(element is Return))
					continue;
				Return activeReturn = element as Return;
				if (activeReturn.Expression == null)
					continue;
				if (activeReturn.Expression.Name == activeVariable.Name)
					return activeReturn as Return;
			}
			return null;
		}

		private LanguageElement GetExpressionDeclaration(Expression expression) {
			if (expression == null)
				return null;
			return CodeRush.Refactoring.FindLocalDeclaration(expression);
		}

		private LanguageElement GetExpressionDeclaration(Return activeReturn) {
			if (activeReturn == null)
				return null;
			Expression expression = activeReturn.Expression;
			if (expression == null)
				return null;
			return GetExpressionDeclaration(expression);
		}

		private System.Collections.ArrayList GetExpressionReferences(LanguageElement scope, LanguageElement declaration) {
			if (scope == null || declaration == null)
				return new System.Collections.ArrayList();
			return CodeRush.Refactoring.FindAllLocalReferences(scope, declaration);
		}

		/// <summary>
		/// Reformats the whole active method or property after the edits; it does nothing if there
		/// is no active document or member.
		/// </summary>
		private void FormatActiveMember() {
			TextDocument textDocument = CodeRush.Documents.ActiveTextDocument;
			if (textDocument == null)
				return;
			LanguageElement activeElement = CodeRush.Source.ActiveMethodOrProperty;
			if (activeElement == null)
				return;
			textDocument.Format(activeElement.Range);
		}

		/// <summary>
		/// The order of this list defines which assignment counts as first in ReplaceAssignments,
		/// VariableHasInitialization and AreValidAssignmentsLocations. Entries that aren't
		/// Assignments are skipped by the callers.
		/// </summary>
		private System.Collections.ArrayList GetVariableAssignments(Return activeReturn) {
			if (activeReturn == null)
				return new System.Collections.ArrayList();
			Expression expression = activeReturn.Expression;
			return CodeRush.Refactoring.CollectAssignments(expression);
		}

		/// <summary>
		/// Generates "return &lt;expression&gt;" text in the active language and strips the
		/// trailing line terminator, so the text can replace an assignment in place without adding
		/// a line.
		/// </summary>
		private string GetReturnStatement(Expression expression) {
			if (expression == null)
				return string.Empty;
			Return resultReturnStatement = ElementBuilder.BuildReturn(expression);
			string resultReturnStatementText = CodeRush.Language.GenerateElement(resultReturnStatement);
			return CodeRush.StrUtil.RemoveLastLineTerminator(resultReturnStatementText);
		}

		/// <summary>
		/// Preview counterpart of the break collection in ReplaceAssignments. It applies the same
		/// filter, skipping entries that aren't Assignments or have no expression.
		/// </summary>
		private System.Collections.ArrayList GetBreakStatements(System.Collections.ArrayList assignments) {
			System.Collections.ArrayList breakStatements = new System.Collections.ArrayList();
			if (assignments == null || assignments.Count == 0)
				return breakStatements;
			for (int i = 0; i < assignments.Count; ++i) {
				LanguageElement assignment = assignments[i] as LanguageElement;
				if (assignment == null)
					continue;
				if (!(assignment is Assignment) || (((Assignment)assignment).Expression == null))
					continue;
				CollectBreakStatements(breakStatements, assignment);
			}
			return breakStatements;
		}

		/// <summary>
		/// Preview counterpart of the return collection in ReplaceAssignments. Like it, it goes
		/// through CollectReturnStatements and can change _DeclarationOperation.
		/// </summary>
		private System.Collections.ArrayList GetReturnStatements(System.Collections.ArrayList assignments, Return activeReturn) {
			System.Collections.ArrayList returnStatements = new System.Collections.ArrayList();
			if (assignments == null || assignments.Count == 0 || activeReturn == null)
				return returnStatements;
			for (int i = 0; i < assignments.Count; ++i) {
				LanguageElement assignment = assignments[i] as LanguageElement;
				if (assignment == null)
					continue;
				if (!(assignment is Assignment) || (((Assignment)assignment).Expression == null))
					continue;
				CollectReturnStatements(returnStatements, assignment, activeReturn);
			}
			return returnStatements;
		}

		/// <summary>
		/// Replaces an assignment such as "result = a + b;" with "return a + b;". When
		/// removeAssignment is set, the statement is cut instead and its right side is kept in
		/// _AssignmentExpression.
		/// </summary>
		private void ConvertExpressionToReturn(LanguageElement assignment, Expression expression, bool removeAssignment) {
			if (assignment == null || expression == null)
				return;
			string returnStatementText = GetReturnStatement(expression);
			SourceRange editingRange = assignment.Range;
			if (removeAssignment) {
				editingRange = assignment.GetCutRange();
				returnStatementText = string.Empty;
				// The expression text has to be read before SetText removes it from the document.
				_AssignmentExpression = TextDocument.GetText(((Assignment)assignment).Expression.Range);
			}
			TextDocument.SetText(editingRange, returnStatementText);
		}

		/// <summary>
		/// Unbinds any earlier saved range before replacing it, then binds the new one to the
		/// active document so it can be found after the edits.
		/// </summary>
		private void SaveFirstAssignmentRange(LanguageElement assignment) {
			if (assignment == null)
				return;
			if (_FirstAssignmentRange != SourceRange.Empty)
				_FirstAssignmentRange.RemoveBinding();
			_FirstAssignmentRange = assignment.Range;
			TextDocument textDocument = CodeRush.Documents.ActiveTextDocument;
			if (textDocument == null)
				return;
			_FirstAssignmentRange.BindToCode(textDocument);
		}

		/// <summary>
		/// Only assignments inside a loop contribute. Every Break among the assignment's siblings
		/// that starts after the assignment ends is added, and the whole list is removed later.
		/// </summary>
		private void CollectBreakStatements(System.Collections.ArrayList breakStatements, LanguageElement assignment) {
			if (breakStatements == null || assignment == null)
				return;
			if (assignment.ParentLoop == null)
				return;
			LanguageElement parentScope = assignment.Parent;
			if (parentScope == null)
				return;
			SourcePoint assignmentEndPoint = assignment.Range.End;
			for (int i =	0; i < parentScope.NodeCount; ++i) {
				LanguageElement currentElement = parentScope.Nodes[i] as LanguageElement;
				if (currentElement == null)
					continue;
				if (currentElement is Break && assignmentEndPoint < currentElement.Range.Start)
					breakStatements.Add(currentElement);
			}
		}

		/// <summary>
		/// Adds a return only when it is the assignment's next code sibling, because that return is
		/// what the new return in the assignment's place makes redundant.
		/// </summary>
		private void CollectReturnStatements(System.Collections.ArrayList returnStatements, LanguageElement assignment, Return activeReturn) {
			if (returnStatements == null || assignment == null || activeReturn == null)
				return;
			LanguageElement parentScope = assignment.Parent;
			if (parentScope == null)
				return;
			SourcePoint assignmentEndPoint = assignment.Range.End;
			for (int i =	0; i < parentScope.NodeCount; ++i) {
				LanguageElement currentElement = (LanguageElement)parentScope.Nodes[i];
				if (currentElement is Return && assignmentEndPoint < currentElement.Range.Start) {
					if (assignment.NextCodeSibling != null && assignment.NextCodeSibling.Range == currentElement.Range) {
						returnStatements.Add(currentElement);
						// If the redundant return is the active one, it is removed together with
						// the assignments. An InlineDelete then becomes Delete, so the declaration
						// still goes but nothing is inlined into a removed return.
						if (currentElement.Range == activeReturn.Range && _DeclarationOperation == DeclarationOperation.InlineDelete) {
							_DeclarationOperation = DeclarationOperation.Delete;
						}
					}
				}
			}
		}

		/// <summary>
		/// Works from the end of the list, so that when entries are in document order a removal
		/// doesn't move text of entries not yet removed.
		/// </summary>
		private void RemoveBreakStatements(System.Collections.ArrayList breakStatements) {
			if (breakStatements == null)
				return;
			TextDocument textDocument = CodeRush.Documents.ActiveTextDocument;
			if (textDocument == null)
				return;
			for (int i = breakStatements.Count - 1; i >= 0; --i) {
				LanguageElement breakStatement = breakStatements[i] as LanguageElement;
				if (breakStatement == null)
					continue;
				RemoveStatement(textDocument, breakStatement);
			}
		}

		/// <summary>
		/// When only whitespace comes before the statement on its line, the element's cut range is
		/// used instead of its bare range.
		/// </summary>
		private void RemoveStatement(TextDocument document, LanguageElement statement) {
			if (document == null || statement == null)
				return;
			SourceRange removeRange = statement.Range;
			if (statement.GetStartString().Trim() == string.Empty)
				removeRange = statement.GetCutRange();
			document.SetText(removeRange, string.Empty);
		}

		private void RemoveReturnStatements(System.Collections.ArrayList returnStatements) {
			if (returnStatements == null)
				return;
			TextDocument textDocument = CodeRush.Documents.ActiveTextDocument;
			if (textDocument == null)
				return;
			for (int i = returnStatements.Count - 1; i >= 0; --i) {
				LanguageElement returnStatement = returnStatements[i] as LanguageElement;
				if (returnStatement == null)
					continue;
				RemoveStatement(textDocument, returnStatement);
			}
		}

		/// <summary>
		/// Each assignment is turned into a return or cut, and the breaks and next-sibling returns
		/// after it are collected. Then other returns of the variable get the initializer, and only
		/// then are the collected breaks and returns removed.
		/// </summary>
		private void ReplaceAssignments(Return activeReturn, LanguageElement declaration, System.Collections.ArrayList assignments) {
			if (activeReturn == null || declaration == null || assignments == null)
				return;

			bool firstAssignmentFound = false;
			bool isDeclarationExpressionAssigned = declaration is Variable && !(declaration is InitializedVariable);
			System.Collections.ArrayList breakStatements = new System.Collections.ArrayList();
			System.Collections.ArrayList returnStatements = new System.Collections.ArrayList();

			for (int i = 0; i < assignments.Count; ++i) {
				Assignment assignment = assignments[i] as Assignment;
				if (assignment == null)
					continue;
				Expression expr = assignment.Expression;
				if (expr == null)
					continue;
				if (!firstAssignmentFound) {
					SaveFirstAssignmentRange(assignment);
					firstAssignmentFound = true;
				}
				// For an initialized variable, index 0 is saved. For an uninitialized one, index 1
				// overwrites index 0. With "int r; r = 1; if (c) { r = 2; break; }", the caret
				// ends on the second assignment, the first one turned into a return.
				if (i == 0 && !isDeclarationExpressionAssigned || i == 1 && isDeclarationExpressionAssigned)
					SaveFirstAssignmentRange(assignment);
				// The first assignment of an uninitialized variable that sits beside the
				// declaration acts as its initializer, so it is cut rather than turned into a
				// return.
				bool removeAssignment = isDeclarationExpressionAssigned && i == 0 && assignment.Parent == declaration.Parent;
				ConvertExpressionToReturn(assignment, expr, removeAssignment);
				CollectBreakStatements(breakStatements, assignment);
				CollectReturnStatements(returnStatements, assignment, activeReturn);
			}
			// Returns already collected are passed in to be excluded, so they are removed rather
			// than rewritten.
			System.Collections.ArrayList resultReturnStatements = GetVariableReturnStatements(activeReturn, returnStatements);
			ReplaceReturnStatements(declaration, resultReturnStatements);
			RemoveBreakStatements(breakStatements);
			RemoveReturnStatements(returnStatements);
		}

		/// <summary>
		/// Only for a variable with an initializer. In each remaining "return r;", the "r" is
		/// replaced with the initializer text, for example "return 0;" for "int r = 0;".
		/// </summary>
		private void ReplaceReturnStatements(LanguageElement declaration, System.Collections.ArrayList returnStatements) {
			if (declaration == null || returnStatements == null || returnStatements.Count == 0)
				return;
			if (!(declaration is InitializedVariable))
				return;
			Expression declarationExpression = ((InitializedVariable)declaration).Expression;
			string expressionText = TextDocument.GetText(declarationExpression.Range);
			for (int i = 0; i < returnStatements.Count; ++i) {
				Expression returnExpression = ((Return)returnStatements[i]).Expression;
				TextDocument.SetText(returnExpression.Range, expressionText);
			}
		}

		/// <summary>
		/// Returns the direct children of active's code block except active itself and the
		/// variable's declaration, or an empty list when either can't be found.
		/// </summary>
		private System.Collections.ArrayList GetNodesBetweenDeclaration(LanguageElement active, Expression expression) {
			System.Collections.ArrayList nodes = new System.Collections.ArrayList();
			if (active == null || expression == null)
				return nodes;
			LanguageElement declaration = GetExpressionDeclaration(expression);
			if (declaration == null)
				return nodes;
			LanguageElement scope = active.GetParentCodeBlock();
			if (scope == null)
				return nodes;
			for (int i = 0; i < scope.NodeCount; ++i) {
				LanguageElement element = scope.Nodes[i] as LanguageElement;
				if (element == null)
					continue;
				if (element.Range == active.Range)
					continue;
				if (element.Range == declaration.Range)
					continue;
				nodes.Add(element);
			}
			return nodes;
		}

		/// <summary>
		/// The value comes from the initializer, or else from the text saved when the first
		/// assignment was cut. With no value the return is removed; otherwise only its expression
		/// is replaced. InlineDelete also deletes the declaration.
		/// </summary>
		private void InlineDeclarationToReturn(TextDocument document, Return activeReturn, LanguageElement declaration) {
			if (document == null || activeReturn == null || declaration == null)
				return;
			string resultExpressionText = string.Empty;
			if (declaration is InitializedVariable) {
				Expression resultExpression = ((InitializedVariable)declaration).Expression;
				if (resultExpression == null)
					return;
				resultExpressionText = document.GetText(resultExpression.Range);
			}
			else
				resultExpressionText = _AssignmentExpression;
			if (string.IsNullOrEmpty(resultExpressionText))
				RemoveReturn(document, _ReturnDeletionRange);
			else
				document.SetText(_ReturnExpressionRange, resultExpressionText);
			if (_DeclarationOperation == DeclarationOperation.InlineDelete)
				RemoveDeclaration(document, declaration);
		}

		private void RemoveDeclaration(TextDocument document, LanguageElement declaration) {
			if (document == null || declaration == null)
				return;
			document.SetText(_DeclarationDeletionRange, string.Empty);
		}

		/// <summary>
		/// Uses the full block cut range when only whitespace precedes the return on its line, and
		/// the bare return range otherwise.
		/// </summary>
		private SourceRange GetReturnRemoveRange(Return activeReturn) {
			SourceRange returnRange = SourceRange.Empty;
			if (activeReturn == null)
				return returnRange;
			returnRange = activeReturn.Range;
			if (activeReturn.GetStartString().Trim() == string.Empty)
				returnRange = activeReturn.GetFullBlockCutRange();
			return returnRange;
		}

		private void RemoveReturn(TextDocument document, SourceRange returnRange) {
			if (document == null || returnRange == SourceRange.Empty)
				return;
			document.SetText(returnRange, string.Empty);
		}

		/// <summary>
		/// Both ranges were bound in Apply before any edit, so deleting the declaration first
		/// leaves the return range usable.
		/// </summary>
		private void RemoveDeclarationWithReturn(TextDocument document, Return activeReturn, LanguageElement declaration) {
			if (document == null || activeReturn == null || declaration == null)
				return;
			RemoveDeclaration(document, declaration);
			RemoveReturn(document, _ReturnDeletionRange);
		}

		/// <summary>
		/// Collects returns found in the code block that return a reference with the same name as
		/// the active return. Returns in the given collection and the active return itself are left
		/// out.
		/// </summary>
		private System.Collections.ArrayList GetVariableReturnStatements(Return activeReturn, System.Collections.ArrayList returnStatementsCollection) {
			System.Collections.ArrayList returnStatements = new System.Collections.ArrayList();
			if (activeReturn == null || returnStatementsCollection == null)
				return returnStatements;
			LanguageElement body = activeReturn.GetParentCodeBlock();
			ElementReferenceExpression reference = activeReturn.Expression as ElementReferenceExpression;
			LanguageElementCollection foundReturns = CodeRush.Refactoring.FindAllReturnStatements(body);
			if (foundReturns == null || foundReturns.Count == 0)
				return returnStatements;
			for (int i = 0; i < foundReturns.Count; ++i) {
				Return returns = (Return)foundReturns[i];
				ElementReferenceExpression returnReference = returns.Expression as ElementReferenceExpression;
				if (returnReference == null)
					continue;
				if (returnStatementsCollection.Contains(returns))
					continue;
				if (reference.Name != returnReference.Name)
					continue;
				if (returns.Range == activeReturn.Range)
					continue;
				returnStatements.Add(returns);
			}
			return returnStatements;
		}

		/// <summary>
		/// Carries out _DeclarationOperation; with None, the declaration and the return are left as
		/// they are.
		/// </summary>
		private void RemoveReturnAndDeclaration(TextDocument document, Return activeReturn) {
			if (document == null || activeReturn == null)
				return;
			LanguageElement declaration	= GetExpressionDeclaration(activeReturn);
			if (declaration == null)
				return;
			if (_DeclarationOperation == DeclarationOperation.Inline) {
				InlineDeclarationToReturn(document, activeReturn, declaration);
			}
			else if (_DeclarationOperation == DeclarationOperation.InlineDelete) {
				InlineDeclarationToReturn(document, activeReturn, declaration);
			}
			else if (_DeclarationOperation == DeclarationOperation.Delete)
				RemoveDeclarationWithReturn(document, activeReturn, declaration);
		}

		/// <summary>
		/// Clears the cached document, builder and preview state. _DeclarationOperation and the
		/// deletion ranges are not cleared here; CheckAvailability and Apply set them.
		/// </summary>
		private void InitializeFields() {
			_AssignmentExpression = null;
			_FirstAssignmentRange = SourceRange.Empty;
			_ActiveReturn = null;
			_AssignmentsList = null;
			_ElementBuilder = null;
			_TextDocument = null;
		}

		/// <summary>
		/// The position is read before the binding is removed, then the caret moves to the start of
		/// the saved assignment.
		/// </summary>
		private void ShowActionHint() {
			if (_FirstAssignmentRange == SourceRange.Empty)
				return;
			int assignmentLine = _FirstAssignmentRange.Start.Line;
			int assignmentOffset = _FirstAssignmentRange.Start.Offset;
			_FirstAssignmentRange.RemoveBinding();
			CodeRush.Caret.MoveTo(assignmentLine, assignmentOffset);
		}

		// Properties...
		private ElementBuilder ElementBuilder {
			// Created on first use and cached until InitializeFields clears it.
			get {
				if (_ElementBuilder == null)
					_ElementBuilder = CodeRush.Language.GetActiveElementBuilder();
				return _ElementBuilder;
			}
		}

		/// <summary>
		/// Cached like ElementBuilder. Apply passes ea.TextDocument to some helpers, while others
		/// use this property.
		/// </summary>
		private TextDocument TextDocument {
			get {
				if (_TextDocument == null)
					_TextDocument = CodeRush.Documents.ActiveTextDocument;
				return _TextDocument;
			}
		}

		/// <summary>
		/// Clears the state from an earlier check before running this one.
		/// </summary>
		private void rpInlineResult_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			InitializeFields();

			RefactoringContext context = new RefactoringContext(ea);

			ea.Availability = CheckAvailability(context);
		}

		private void rpInlineResult_SetUp(object sender, SetUpRefactoringEventArgs ea)
		{
			InitializeFields();
		}

		private void rpInlineResult_TearDown(object sender, TearDownRefactoringEventArgs ea)
		{
			InitializeFields();
		}

		/// <summary>
		/// Finds the return and declaration again from the event element rather than relying on the
		/// cached fields. It binds the ranges it needs before editing, and edits, formats and moves
		/// the caret inside a try block whose finally unbinds every range.
		/// </summary>
		private void rpInlineResult_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			Return activeReturn	= GetActiveReturn(ea.Element);
			if (activeReturn == null)
				return;
			LanguageElement expressionDeclaration = GetExpressionDeclaration(activeReturn);
			if (expressionDeclaration == null)
				return;
			_DeclarationDeletionRange = ElementDeletion.GetDeletionRange(expressionDeclaration);
			_ReturnDeletionRange = GetReturnRemoveRange(activeReturn);
			_ReturnExpressionRange = activeReturn.Expression.Range;
			_DeclarationDeletionRange.BindToCode(ea.TextDocument);
			_ReturnDeletionRange.BindToCode(ea.TextDocument);
			_ReturnExpressionRange.BindToCode(ea.TextDocument);

			try {
				System.Collections.ArrayList assignments = GetVariableAssignments(activeReturn);
				ReplaceAssignments(activeReturn, expressionDeclaration, assignments);
				RemoveReturnAndDeclaration(ea.TextDocument, activeReturn);
				FormatActiveMember();
				ShowActionHint();
			}
			finally {
				_DeclarationDeletionRange.RemoveBinding();
				_ReturnDeletionRange.RemoveBinding();
				_ReturnExpressionRange.RemoveBinding();
				if (_FirstAssignmentRange != SourceRange.Empty)
					_FirstAssignmentRange.RemoveBinding();
			}
		}

		/// <summary>
		/// GetActiveReturn on a Return yields that same return. This runs before
		/// CreateCodePreviewWindows, so it sees _DeclarationOperation before
		/// AddPreviewWindowForReturnResult can change it.
		/// </summary>
		private void CreateArrow90(PrepareContentPreviewEventArgs ea) {
			LanguageElement expressionDeclaration = GetExpressionDeclaration(GetActiveReturn(_ActiveReturn));
			if (_DeclarationOperation == DeclarationOperation.Inline || _DeclarationOperation == DeclarationOperation.InlineDelete)
				ea.AddArrow90(expressionDeclaration.Range.End);
		}

		/// <summary>
		/// Shows the "return &lt;expression&gt;" that would be generated, using the expression's
		/// current source text, as a preview at the given point.
		/// </summary>
		private void AddPreviewWindowFromExpression(PrepareContentPreviewEventArgs ea, SourcePoint topPoint, Expression expression) {
			string expressionText = ea.TextDocument.GetText(expression.Range);
			Return returnStatement = ElementBuilder.BuildReturn(new SnippetExpression(expressionText));
			string returnStatementText = CodeRush.Language.GenerateElement(returnStatement);
			returnStatementText = CodeRush.StrUtil.RemoveLastLineTerminator(returnStatementText);
			ea.AddCodePreview(topPoint, returnStatementText);
		}

		/// <summary>
		/// Shows one preview per assignment with a value, at the top of the assignment it would
		/// replace.
		/// </summary>
		private void AddPreviewWindowForAssignments(PrepareContentPreviewEventArgs ea) {
			for (int i = 0; i < _AssignmentsList.Count; ++i) {
				Assignment assignment = _AssignmentsList[i] as Assignment;
				if (assignment == null)
					continue;
				Expression expr = assignment.Expression;
				if (expr == null)
					continue;
				AddPreviewWindowFromExpression(ea, assignment.Range.Top, expr);
			}
		}

		/// <summary>
		/// Shows the inlined initializer at the active return, only when the operation inlines and
		/// the declaration has an initializer.
		/// </summary>
		private void AddPreviewWindowForActiveReturn(PrepareContentPreviewEventArgs ea) {
			if (_DeclarationOperation == DeclarationOperation.Inline || _DeclarationOperation == DeclarationOperation.InlineDelete) {
				Expression activeExpression = _ActiveReturn.Expression;
				if (activeExpression == null)
					return;
				LanguageElement declaration = GetExpressionDeclaration(activeExpression);
				if (declaration == null)
					return;
				if (!(declaration is InitializedVariable))
					return;
				Expression previewExpression = ((InitializedVariable)declaration).Expression;
				if (previewExpression == null)
					return;
				AddPreviewWindowFromExpression(ea, _ActiveReturn.Range.Top, previewExpression);
			}
		}

		/// <summary>
		/// For an initialized variable, previews "return &lt;initializer&gt;" at each other return
		/// of the variable and stores those returns for DrawPreview.
		/// </summary>
		private void AddPreviewWindowForReturnResult (PrepareContentPreviewEventArgs ea) {
			LanguageElement declaration = GetExpressionDeclaration(_ActiveReturn.Expression);
			if (declaration == null)
				return;
			if (!(declaration is InitializedVariable))
				return;
			Expression expression = ((InitializedVariable)(declaration as Variable)).Expression;
			System.Collections.ArrayList returnStatementsCollection = new System.Collections.ArrayList();
			for (int i = 0; i < _AssignmentsList.Count; ++i) {
				CollectReturnStatements(returnStatementsCollection, _AssignmentsList[i] as Assignment, _ActiveReturn);
			}
			_ReturnResultStatements = GetVariableReturnStatements(_ActiveReturn, returnStatementsCollection);
			if (_ReturnResultStatements == null || _ReturnResultStatements.Count == 0)
				return;
			for (int i = 0; i < _ReturnResultStatements.Count; ++i) {
				Return activeReturn = _ReturnResultStatements[i] as Return;
				if (activeReturn.Expression == null)
					continue;
				AddPreviewWindowFromExpression(ea, activeReturn.Range.Top, expression);
			}
		}

		/// <summary>
		/// Assignments first, then the active return, then the other returns. Only the last step
		/// can change _DeclarationOperation, through CollectReturnStatements.
		/// </summary>
		private void CreateCodePreviewWindows(PrepareContentPreviewEventArgs ea) {
			if (_AssignmentsList == null)
				return;
			AddPreviewWindowForAssignments(ea);
			AddPreviewWindowForActiveReturn(ea);
			AddPreviewWindowForReturnResult(ea);
		}

		/// <summary>
		/// The arrow, the code previews and then the marks. DrawPreview relies on
		/// _ReturnResultStatements and on the operation as the code previews left them.
		/// </summary>
		private void rpInlineResult_ShowPreview(object sender, PrepareContentPreviewEventArgs ea)
		{
			if (_ActiveReturn == null)
				return;
			if (_AssignmentsList == null)
				return;
			CreateArrow90(ea);
			CreateCodePreviewWindows(ea);
			DrawPreview(ea);
		}

		private void rpInlineResult_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
		{
			_ReturnResultStatements = null;
		}

		/// <summary>
		/// Marks each assignment with an insert symbol and strikes through those with a value. It
		/// also strikes through the breaks and returns that Apply would remove, and marks and
		/// strikes through the other returns of the variable.
		/// </summary>
		private void DrawPreview(PrepareContentPreviewEventArgs ea) {
			if (_ActiveReturn == null)
				return;
			if (_AssignmentsList == null)
				return;
			for (int i = 0; i < _AssignmentsList.Count; ++i) {
				if (!(_AssignmentsList[i] is LanguageElement))
					continue;
				LanguageElement assignment = (LanguageElement)_AssignmentsList[i];
				ea.AddInsertSymbol(assignment.Range.Top);
				if (((Assignment)assignment).Expression != null)
					ea.AddStrikethrough(assignment.Range);
			}
			System.Collections.ArrayList breakStatementsCollection = GetBreakStatements(_AssignmentsList);
			if (breakStatementsCollection != null && breakStatementsCollection.Count > 0) {
				for (int i = 0; i < breakStatementsCollection.Count; ++i) {
					LanguageElement breakStatement = breakStatementsCollection[i] as LanguageElement;
					if (breakStatement == null)
						continue;
					ea.AddStrikethrough(breakStatement.Range);
				}
			}
			System.Collections.ArrayList returnStatementsCollection = GetReturnStatements(_AssignmentsList, _ActiveReturn);
			if (returnStatementsCollection != null && returnStatementsCollection.Count > 0) {
				for (int i = 0; i < returnStatementsCollection.Count; ++i) {
					LanguageElement returnStatement = returnStatementsCollection[i] as LanguageElement;
					if (returnStatement == null)
						continue;
					ea.AddStrikethrough(returnStatement.Range);
				}
			}
			if (_ReturnResultStatements != null && _ReturnResultStatements.Count > 0) {
				for (int i = 0; i < _ReturnResultStatements.Count; ++i) {
					Return activeReturn = (Return)_ReturnResultStatements[i];
					ea.AddInsertSymbol(activeReturn.Range.Top);
					ea.AddStrikethrough(activeReturn.Range);
				}
			}
			LanguageElement expressionDeclaration = GetExpressionDeclaration(GetActiveReturn(_ActiveReturn));
			if (expressionDeclaration == null)
				return;
			// For "int r = 0;", InlineDelete strikes through "int r = " and highlights "0". Inline
			// only highlights it. Both mark the active return as replaced.
			if (_DeclarationOperation == DeclarationOperation.Inline || _DeclarationOperation == DeclarationOperation.InlineDelete)
				if (expressionDeclaration is InitializedVariable) {
					Expression expr = ((InitializedVariable)expressionDeclaration).Expression;
					if (expr == null)
						return;
					if (_DeclarationOperation == DeclarationOperation.InlineDelete)
						ea.AddStrikethrough(new SourceRange(expressionDeclaration.Range.Start, expr.Range.Start));
					ea.AddBrushStrokeHighlighter(expr.Range);
					ea.AddInsertSymbol(_ActiveReturn.Range.Top);
					ea.AddStrikethrough(_ActiveReturn.Range);
					return;
				}
			// Delete strikes through the whole declaration and the active return.
			if (_DeclarationOperation == DeclarationOperation.Delete) {
				ea.AddStrikethrough(expressionDeclaration.Range);
				ea.AddStrikethrough(_ActiveReturn.Range);
			}
		}
		#endregion
	}
}
