/*
 * Replaces every reference to a local variable with the source text of the value it gets, either
 * its initializer or its one assignment, and then deletes the declaration. Each availability check
 * clears the instance fields, resolves the declaration, assignment, anchor reference and value
 * text from the element under the caret, and then runs a chain of checks that refuse cases where a
 * value cannot stand in for the variable. Those fields stay set after the check and are read by
 * the preview, context-string and apply handlers, so all three depend on the most recent check.
 * Applying computes a replacement text for each reference, binds the ranges it will delete,
 * replaces references from last to first, removes the declaration, the assignment and any queued
 * write-back assignments, and moves the caret to the first inlined value. The preview draws the
 * same replacements without editing the document.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.Refactor.Core;
using static DevExpress.Refactor.Core.UI;
using System.Collections.Generic;

namespace Refactor_Temps.InlineTemp {
	public partial class InlineTempPlugIn : StandardPlugIn {
		#region VS Generated Code
		#region InitializePlugIn
		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}
		#endregion
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InlineTempPlugIn));
			this.rpInlineTemp = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			this.hntInlineTemp = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpInlineTemp)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.hntInlineTemp)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpInlineTemp
			// 
			this.rpInlineTemp.ActionHintText = "";
			this.rpInlineTemp.AutoActivate = true;
			this.rpInlineTemp.AutoUndo = true;
			this.rpInlineTemp.CodeIssueMessage = null;
			this.rpInlineTemp.Description = "$Replaces all references to this local with its initial value.";
			this.rpInlineTemp.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpInlineTemp.Image")));
			this.rpInlineTemp.NeedsSelection = false;
			this.rpInlineTemp.ProviderName = "Inline Temp";
			this.rpInlineTemp.Register = true;
			this.rpInlineTemp.RequiresSubMenuChoice = false;
			this.rpInlineTemp.SupportsAsyncMode = false;
			this.rpInlineTemp.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpInlineVariable_CheckAvailability);
			this.rpInlineTemp.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpInlineTemp_LanguageSupported);
			this.rpInlineTemp.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpInlineVariable_Execute);
			this.rpInlineTemp.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpInlineTemp_ShowPreview);
			this.rpInlineTemp.GetAvailabilityContextString += new DevExpress.Refactor.Core.GetAvailabilityContextStringEventHandler(this.rpInlineTemp_GetAvailabilityContextString);
			// 
			// hntInlineTemp
			// 
			this.hntInlineTemp.Color = System.Drawing.Color.Red;
			this.hntInlineTemp.Feature = null;
			this.hntInlineTemp.OptionsPath = null;
			this.hntInlineTemp.ResetDisplayCountOnStartup = false;
			this.hntInlineTemp.Text = "$Inline Temp";
			((System.ComponentModel.ISupportInitialize)(this.rpInlineTemp)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.hntInlineTemp)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion
		#endregion
		/// <summary>
		/// InitializeComponent must run first because it creates rpInlineTemp and hntInlineTemp;
		/// LoadUserInterfaceText then overwrites the description and hint text set there with the
		/// shared UI strings.
		/// </summary>
		public InlineTempPlugIn() {
			InitializeComponent();
			LoadUserInterfaceText();
		}

		private System.ComponentModel.IContainer components;
		/// <summary>
		/// The provider's CheckAvailability, Apply, PreparePreview, LanguageSupported and
		/// GetAvailabilityContextString events are wired in InitializeComponent to the handlers
		/// further down in this class.
		/// </summary>
		private DevExpress.Refactor.Core.RefactoringProvider rpInlineTemp;
		private DevExpress.CodeRush.PlugInCore.ActionHint hntInlineTemp;

		#region Private fields

		/// <summary>
		/// The reference the refactoring is anchored on; CheckFields refuses to apply while it is
		/// null.
		/// </summary>
		private LanguageElement _Reference = null;
		/// <summary>
		/// The local's declaration, a Variable or InitializedVariable; GetVariableExpression and
		/// every reference search start from it.
		/// </summary>
		private LanguageElement _Declaration = null;
		/// <summary>
		/// The first assignment to the local that GetAssignmentsCount kept; when the declaration
		/// has no initializer, the right side of this assignment is the value that is inlined.
		/// </summary>
		private LanguageElement _Assignment = null;
		/// <summary>
		/// Deletion ranges, bound to the active document, of write-back assignments found by
		/// IsElementReferenceExpression; they are deleted on apply. The preview list holds unbound
		/// copies of the same elements' ranges for striking through.
		/// </summary>
		private SourceRangeCollection _ElementsToRemove = null;
		private SourceRangeCollection _ElementsToRemovePreview = null;

		/// <summary>
		/// BindRanges binds these ranges to the document so they follow the edits made while
		/// references are replaced. _NextSiblingRange is the range of the statement after
		/// _Assignment, captured in GetAssignmentsCount before any edit.
		/// </summary>
		private SourceRange _DeclarationRange;
		private SourceRange _AssignmentRange;
		private SourceRange _ReferenceRange;
		private SourceRange _NextSiblingRange;

		/// <summary>
		/// Cache for GetAllReferences. Once set, that method returns it for any non-null
		/// declaration argument, so InitializeFields must clear it before each new check.
		/// </summary>
		private ArrayList _DeclarationReferences = null;
		/// <summary>
		/// Source text substituted for each reference; CheckFields treats an empty value as nothing
		/// to inline.
		/// </summary>
		private string _VariableValue;
		private bool _IsUsingStatementParent = false;
		private bool _AreReferencesInsideUsing = false;
		private bool _AreReferencesOutsideUsing = false;
		private bool _SecondDeclarationExists = false;
		/// <summary>
		/// Set when the value is a binary expression, or when CheckDeclarationReassignments has
		/// built one; ModifyReferences then considers parenthesizing the value at each reference.
		/// </summary>
		private bool _IsBinaryExpression = false;
		/// <summary>
		/// Set in CheckCommonAvailability when exactly one reference is kept; it makes the
		/// availability context string "1".
		/// </summary>
		private bool _IsSingleReference = false;
		/// <summary>
		/// Set when the initializer and one compound reassignment were folded into a single value.
		/// GetAllReferences and the preview then skip references that sit inside that reassignment.
		/// </summary>
		private bool _IsReassignedDeclaration = false;
		/// <summary>
		/// Active document cached by the Document property.
		/// </summary>
		private TextDocument _Document = null;

		#endregion

		/// <summary>
		/// Replaces the designer-set description, display name and hint text with the shared UI
		/// strings for this refactoring.
		/// </summary>
		public void LoadUserInterfaceText() {
			this.rpInlineTemp.Description = DevExpress.Refactor.Core.UI.InlineTemp.Description;
			this.rpInlineTemp.DisplayName = DevExpress.Refactor.Core.UI.InlineTemp.Name;
			this.hntInlineTemp.Feature = SharedText.Refactoring;
			this.hntInlineTemp.Text = DevExpress.Refactor.Core.UI.InlineTemp.Name;
			this.rpInlineTemp.CodeIssueMessage = "Can inline temporary variable";
		}


		/// <summary>
		/// Keeps a reference only when it is on the same side of a using-statement boundary as the
		/// active element. A reference on the other side is dropped, but the matching inside or
		/// outside flag is still set, and DeleteDeclaration reads those flags to decide whether the
		/// declaration can go.
		/// </summary>
		private void AddReferenceToList(ArrayList list, LanguageElement reference) {
			if (list == null || reference == null)
				return;
			if (_IsUsingStatementParent) {
				if (IsUsingStatementParent(reference)) {
					list.Add(reference);
					_AreReferencesInsideUsing = true;
				} else
					_AreReferencesOutsideUsing = true;
			} else {
				if (!IsUsingStatementParent(reference)) {
					list.Add(reference);
					_AreReferencesOutsideUsing = true;
				} else
					_AreReferencesInsideUsing = true;
			}
		}

		/// <summary>
		/// A reference that is the left side of an assignment expression is a write target, e.g.
		/// the a in (a = 5), and a value cannot be assigned to, so it is refused.
		/// </summary>
		private bool IsPossibleForAssignmentExpression(AssignmentExpression assignment, LanguageElement reference) {
			if (assignment == null || reference == null)
				return false;

			if (assignment.LeftSide == reference)
				return false;

			return true;
		}

		/// <summary>
		/// Used when a reference is the qualifier of a method reference. The result is true only
		/// when a declaration and a value exist and the value is not a binary, primitive or unary
		/// operator expression.
		/// </summary>
		private bool IsPossibleForMethodReferenceExpression() {
			if (_Declaration == null)
				return false;

			Expression declarationExpression = GetVariableExpression();
			if (declarationExpression == null)
				return false;

			// return true if statement is singular or argument
			if (declarationExpression is BinaryOperatorExpression ||
				declarationExpression is PrimitiveExpression ||
				declarationExpression is UnaryOperatorExpression)
				return false;

			return true;
		}

		/// <summary>
		/// Compares the local's name with the value's full source text, ignoring case only in
		/// case-insensitive languages.
		/// </summary>
		private bool IsTempSelfInitialized() {
			// ( i = i - 1)
			if (_Declaration == null)
				return false;

			string variableName = _Declaration.Name;
			Expression varExpression = GetVariableExpression();
			string val = Document.GetText(varExpression.Range);

			// The whole text must equal the name. For the value i the check is true and the
			// refactoring is refused; for i - 1 the text differs from i and this check passes.
			if (string.Compare(variableName, val, !CodeRush.Language.IsCaseSensitive) == 0) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// Called for a reference passed by out or ref. It returns true whenever the value is
		/// itself another variable. As a side effect it finds that variable's references in the
		/// enclosing member and queues each assignment of the form other = local for deletion.
		/// Example: int t = a; Call(out t); a = t; becomes Call(out a) and drops a = t. Each call
		/// that finds references unbinds and replaces both lists, so only the last such call's
		/// ranges are kept.
		/// </summary>
		private bool IsElementReferenceExpression(LanguageElement refParent) {
			// (MethodCall(out a))

			bool result = false;
			Expression declarationExpression = GetVariableExpression();
			if (declarationExpression is ElementReferenceExpression) {
				result = true;
				IElement declaration = declarationExpression.GetDeclaration();
				LanguageElement le = null;
				if (declaration != null)
					le = declaration.ToLanguageElement();
				if (le != null) {
					ReferenceSearcher refSearcher = new ReferenceSearcher();
					LanguageElementCollection refs = refSearcher.FindReferences(refParent.GetParentMethodOrPropertyOrEvent(), le);
					if (refs != null && refs.Count > 0) {
						RemoveElementsToRemoveBindings();
						_ElementsToRemove = new SourceRangeCollection();
						_ElementsToRemovePreview = new SourceRangeCollection();
						foreach (LanguageElement reference in refs) {
							LanguageElement parent = reference.Parent;
							if (parent is Assignment) {
								Assignment assignmentParent = (Assignment)parent;
								// The other variable must be the left side and the right side must
								// carry the local's name.
								if (assignmentParent.LeftSide.Range == reference.Range && assignmentParent.Expression.Name == _Declaration.Name) {
									// The deletion range is cloned and bound to the active
									// document so it tracks the reference replacements made before
									// RemoveRedundantElements deletes it. The preview list keeps
									// the plain element range instead.
									SourceRange deletionRange = ElementDeletion.GetDeletionRange(parent).Clone();
									deletionRange.BindToCode(CodeRush.Documents.ActiveTextDocument);
									_ElementsToRemove.Add(deletionRange);
									_ElementsToRemovePreview.Add(parent.Range.Clone());
								}
							}
						}
					}
				}
			}

			return result;
		}

		private void CheckForSecondDeclaration(LanguageElement reference) {
			return;
		}

		/// <summary>
		/// Only confirms that the availability path resolved a reference; each path calls it after
		/// setting _Reference.
		/// </summary>
		private bool CheckReferenceUsingParent() {
			if (_Reference == null)
				return false;
			return true;
		}

		/// <summary>
		/// Walks every kept reference and returns false at the first parent that needs a variable
		/// rather than a value. The conditions are independent, so their order only decides which
		/// one refuses first.
		/// </summary>
		private bool CheckReferencesParents() {
			if (_Declaration == null)
				return false;
			Expression declarationExpression = GetVariableExpression();
			ArrayList references = GetAllReferences(_Declaration);
			for (int i = 0; i < references.Count; i++) {
				LanguageElement refActive = (LanguageElement)references[i];
				LanguageElement parent = refActive.Parent;
				if (parent != null) {
					// An out or ref argument is accepted only when the value is another variable,
					// which can be passed in the local's place. IsElementReferenceExpression also
					// queues the write-backs that then become redundant.
					if (parent is ArgumentDirectionExpression) {
						if (((ArgumentDirectionExpression)parent).Direction == ArgumentDirection.Out || ((ArgumentDirectionExpression)parent).Direction == ArgumentDirection.Ref) {
							if (!IsElementReferenceExpression(parent))
								return false;
						}
					}
					if (parent.ElementType == LanguageElementType.CSharpUsing) {
						return false;
					}
					// Increment, decrement and unary operators other than logical inversion are
					// refused when: the grandparent is missing, or is a statement other than an
					// assignment or method call, so a standalone i++; is refused; the grandparent
					// is a unary operator and the value is not a base reference; or the value is a
					// primitive or unary expression.
					if (parent is UnaryOperatorExpression || parent is UnaryIncrement || parent is UnaryDecrement) {
						if (!(parent is LogicalInversion))
						{
							LanguageElement parentParent = parent.Parent;
							if (parentParent == null ||
								parentParent is Statement && !(parentParent is Assignment) && !(parentParent is MethodCall) && !(parentParent is MethodCallExpression))
								return false;
							if (parentParent is UnaryOperatorExpression && !(declarationExpression is BaseReferenceExpression))
								return false;
							if (declarationExpression is PrimitiveExpression)
								return false;
							if (declarationExpression is UnaryOperatorExpression)
								return false;
						}
					}
					if (parent is MethodReferenceExpression) {
						if (!IsPossibleForMethodReferenceExpression())
							return false;
					}
					if (parent is AssignmentExpression) {
						if (!IsPossibleForAssignmentExpression((AssignmentExpression)parent, refActive))
							return false;
					}
					// A reference anywhere inside another local variable declaration statement
					// refuses the refactoring.
					if (refActive.GetParent(LanguageElementType.LocalVariableDeclarationStatement) != null) {
						return false;
					}
					if (parent.ElementType == LanguageElementType.LockStatement) {
						return false;
					}
					// An indexer applied to a primitive value, e.g. a literal in place of a[0], is
					// refused.
					if (parent is IndexerExpression && declarationExpression is PrimitiveExpression) {
						return false;
					}
				}
			}
			return true;
		}

		private bool CheckCountOfReferences() {
			if (_Declaration == null)
				return false;

			ArrayList references = GetAllReferences(_Declaration);
			if (references == null || references.Count == 0)
				return false;

			return true;
		}

		/// <summary>
		/// Reads the whole source line of the reference, trimmed and lower-cased. A line starting
		/// with "next " is the Next clause of a Basic For loop, such as Next i, whose counter
		/// cannot be replaced by a value.
		/// </summary>
		private bool CheckForReferenceInNextStatement(LanguageElement active) {
			if (active == null)
				return false;
			string val;
			val = Document.GetLine(active.Range.Start.Line).TrimStart().ToLower();

			if (val != null && val.StartsWith("next ")) {
				// reference is in a Next statement of a For loop
				return true;
			}

			return false;
		}

		/// <summary>
		/// Picks the first ElementReferenceExpression as _Reference. When there is none, _Reference
		/// keeps its previous value, which is null after InitializeFields, and CheckFields then
		/// blocks apply.
		/// </summary>
		private void GetReferenceForVariable(ArrayList references) {
			for (int i = 0; i < references.Count; i++) {
				ElementReferenceExpression element = references[i] as ElementReferenceExpression;
				if (element != null) {
					_Reference = element;
					return;
				}
			}
		}

		private LanguageElement GetLocalDeclaration(LanguageElement element) {
			if (element == null)
				return null;
			return CodeRush.Refactoring.FindLocalDeclaration(element);
		}

		/// <summary>
		/// Searches the declaration's code block for local references and collects each distinct
		/// Assignment statement whose left-side name matches the reference. For b = a; the left
		/// side is b, so it is not collected. For a = a + 1 both references lead to the same
		/// statement, and Contains keeps a single entry.
		/// </summary>
		private ArrayList CollectAssignments(LanguageElement declaration) {
			ArrayList result = new ArrayList();

			if (declaration == null)
				return result;

			LanguageElement codeBlock = declaration.GetParentCodeBlock();

			ArrayList references = CodeRush.Refactoring.FindAllLocalReferences(codeBlock, declaration);

			if (references == null)
				return result;

			for (int i = 0; i < references.Count; i++) {
				LanguageElement actRef = (LanguageElement)references[i];

				Assignment assignment = (actRef.GetParent(LanguageElementType.Assignment)) as Assignment;
				if (assignment != null && assignment.LeftSide != null && assignment.LeftSide.Name == actRef.Name) {
					if (result.Contains(assignment))
						continue;
					result.Add(assignment);
				}
			}

			return result;
		}

		private int GetAssignmentsCount(LanguageElement declaration, Expression reference) {
			ArrayList assignments;
			return GetAssignmentsCount(declaration, reference, out assignments);
		}

		/// <summary>
		/// Returns -1 when no reference expression is given, 0 when the local is never assigned,
		/// and otherwise the number of assignments on the same using-statement side as the active
		/// element. Only that last case sets _Assignment to the first kept assignment and captures
		/// the range of the statement after it. The out list is the unfiltered one and stays null
		/// on -1 and 0.
		/// </summary>
		private int GetAssignmentsCount(LanguageElement declaration, Expression reference, out ArrayList assignments) {
			assignments = null;
			if (reference == null)
				return -1;

			ArrayList assigmentsList = CollectAssignments(declaration);
			if (assigmentsList == null || assigmentsList.Count == 0)
				return 0;

			ArrayList result = new ArrayList();
			for (int i = 0; i < assigmentsList.Count; i++) {
				LanguageElement assignment = assigmentsList[i] as LanguageElement;
				if (assignment != null) {
					if (_IsUsingStatementParent) {
						if (IsUsingStatementParent(assignment)) {
							result.Add(assignment);
						}
					} else {
						if (!IsUsingStatementParent(assignment)) {
							result.Add(assignment);
						}
					}
				}
			}
			if (result.Count > 0) {
				_Assignment = result[0] as LanguageElement;
				_NextSiblingRange = (_Assignment != null && _Assignment.NextSibling != null) ? _Assignment.NextSibling.Range : SourceRange.Empty;
			}

			assignments = assigmentsList;
			return result.Count;
		}

		/// <summary>
		/// Returns the references that inlining will replace, filtered once and then cached.
		/// </summary>
		private ArrayList GetAllReferences(LanguageElement declaration) {
			ArrayList result = new ArrayList();

			if (declaration == null)
				return result;

			if (_DeclarationReferences != null)
				return _DeclarationReferences;

			LanguageElement codeBlock = declaration.GetParentCodeBlock();

			ArrayList references = CodeRush.Refactoring.FindAllLocalReferences(codeBlock, declaration);
			// The raw list is cached at once and is replaced by the filtered list at the end, so
			// it is the filtered list that later calls return.
			_DeclarationReferences = references;
			if (references == null || references.Count == 0)
				return result;

			bool isFirst = false;
			for (int i = 0; i < references.Count; i++) {
				LanguageElement actRef = references[i] as LanguageElement;
				if (actRef != null) {
					Assignment assignmentActRef = (actRef.GetParent(LanguageElementType.Assignment)) as Assignment;
					// A reference is kept when it is outside any assignment, or when both of these
					// hold: the declaration has an initializer or the reference is not the
					// assignment's left side; and no reassignment was folded, or the assignment
					// targets a different name. Example: for int a; a = 5; Use(a); only Use(a) is
					// kept. For int a = 1; a += 2; Use(a); with a folded reassignment, the a in a
					// += 2 is dropped. The filter reads _IsReassignedDeclaration as it stands when
					// the cache is first built.
					if (assignmentActRef == null ||
						((declaration is InitializedVariable || assignmentActRef.LeftSide.Range != actRef.Range) &&
						(!_IsReassignedDeclaration || assignmentActRef.LeftSide.Name != actRef.Name))) {
						if (!isFirst) {
							isFirst = true;
							// The first kept reference's range is where ShowActionHint puts the
							// caret after apply.
							_ReferenceRange = actRef.Range.Clone();
						}
						AddReferenceToList(result, actRef);
					}
				}
			}
			_DeclarationReferences = result;
			return result;
		}

		/// <summary>
		/// Handles a caret on a reference. IsRightReference must come first in the &amp;&amp; chain
		/// because it sets _Declaration, _Assignment and the value that the later checks read, and
		/// short-circuiting stops at the first refusal.
		/// </summary>
		private bool GetAvailabilityForReference(TextViewSelection selection, SourcePoint caret, LanguageElement active) {
			if (active == null)
				return false;
			if (IsUsingStatementParent(active))
				_IsUsingStatementParent = true;
			// Element references whose Level is neither 1 nor 2 are refused unless they are a
			// multiplication operator.
			if (!CheckReferenceLocation(active as Expression))
				return false;
			if (IsRightReference(active) && active.GetParentMethodOrPropertyOrEvent() != null && CheckParentLoop(active) && IsValidReferenceSelection(selection, caret, active) && CheckReferencesParents() && CheckCountOfReferences() && !CheckForReferenceInNextStatement(active))
				return true;
			return false;
		}

		private bool GetAvailabilityForVariable(TextViewSelection selection, SourcePoint caret, LanguageElement active) {
			if (active == null)
				return false;
			if (IsUsingStatementParent(active))
				_IsUsingStatementParent = true;
			// Handles a caret on a declaration without an initializer; IsRightVariable resolves
			// the single assignment before CheckParentLoop inspects _Assignment.
			if (IsRightVariable(active as Variable) && active.GetParentCodeBlock() != null && CheckParentLoop(active) && IsValidVariableSelection(selection, caret, (Variable)active) && CheckReferencesParents() && CheckCountOfReferences())
				return true;
			return false;
		}

		private bool GetAvailabilityForInitializedVariable(TextViewSelection selection, SourcePoint caret, LanguageElement active) {
			if (active == null)
				return false;
			if (IsUsingStatementParent(active))
				_IsUsingStatementParent = true;
			// Handles a caret on an initialized declaration; an empty reference list is still
			// refused later in CheckCommonAvailability.
			if (IsRightInitializedVariable(active as InitializedVariable) && active.GetParentCodeBlock() != null && CheckParentLoop(active) && IsValidVariableSelection(selection, caret, (Variable)active) && CheckReferencesParents())
				return true;
			return false;
		}

		/// <summary>
		/// Chooses where the scan for changes to the value's inputs starts: the assignment when
		/// there is one, otherwise the declaration. With an assignment, its left-side reference is
		/// also added to the list, so later writes to the local itself are looked for too.
		/// </summary>
		private LanguageElement GetFirstElement(ref ArrayList lReferences) {
			LanguageElement firstElement = _Declaration;
			if (_Assignment != null && _Assignment is Assignment) {
				firstElement = _Assignment;
				Expression leftSide = ((Assignment)_Assignment).LeftSide;
				if (leftSide == null)
					return firstElement;
				if (leftSide is ElementReferenceExpression)
					lReferences.Add(leftSide);
			}

			return firstElement;
		}

		/// <summary>
		/// The last entry of the filtered reference list marks the end of the span scanned by the
		/// data-flow checks.
		/// </summary>
		private LanguageElement GetLastReference() {
			ArrayList references = GetAllReferences(_Declaration);
			if (references == null || references.Count == 0)
				return null;

			return references[references.Count - 1] as LanguageElement;
		}

		/// <summary>
		/// True when _Assignment is an ancestor of a kept reference, so the value would have to
		/// contain the variable being removed. Folded reassignments are skipped because
		/// GetAllReferences already dropped the references inside them.
		/// </summary>
		private bool AreReferencesInAssigment(LanguageElement active, ArrayList references) {
			if (active == null || _Assignment == null || references == null || references.Count == 0)
				return false;

			if (_IsReassignedDeclaration)
				return false;

			for (int i = 0; i < references.Count; i++) {
				LanguageElement element = references[i] as LanguageElement;
				if (element != null && _Assignment.Parents(element))
					return true;
			}
			return false;
		}

		/// <summary>
		/// When the declaration and the assignment have different parents, every reference must lie
		/// inside the statement that parents the assignment's parent, or inside that parent itself
		/// when there is no such statement. A reference outside that statement refuses the
		/// refactoring.
		/// </summary>
		private bool CheckForEqualParents(ArrayList references) {
			if (_Declaration == null || _Assignment == null || references == null)
				return false;
			LanguageElement parentD = _Declaration.Parent;
			LanguageElement parentAssignment = _Assignment.Parent;

			if (parentD.Range != parentAssignment.Range) {
				LanguageElement statementParent = parentAssignment.GetParentParentingStatement();
				if (statementParent == null)
					statementParent = parentAssignment;
				for (int i = 0; i < references.Count; i++) {
					LanguageElement element = (LanguageElement)references[i];
					if (!statementParent.Range.Contains(element.Range))
						return false;
				}
			}

			return true;
		}

		/// <summary>
		/// For each variable read by the value whose declaration sits directly in a using
		/// statement, every reference of the local must lie inside that using statement. Example:
		/// using (var s = Open()) { x = s.Length; } Use(x); would move s.Length outside the using
		/// block, so it is refused.
		/// </summary>
		private bool CheckExpressionReferences(ArrayList references, ArrayList declarationReferences) {
			if (references == null || declarationReferences == null)
				return false;

			for (int i = 0; i < references.Count; i++) {
				LanguageElement reference = references[i] as LanguageElement;
				if (reference != null) {
					LanguageElement referenceDeclaration = reference.GetDeclaration(true) as LanguageElement;

					if (referenceDeclaration != null) {
						if (referenceDeclaration.Parent is UsingStatement) {
							SourceRange usingRange = referenceDeclaration.Parent.Range;
							foreach (LanguageElement le in declarationReferences) {
								if (!usingRange.Contains(le.Range)) {
									return false;
								}
							}
						}
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Looks at the nodes between the declaration and the assignment, or between the
		/// declaration and _Reference when there is no assignment. With an assignment, it refuses
		/// when NearestElementDetection reports a use of _Reference among them. Without one, it
		/// refuses when an assignment is reported there, unless the value is itself a variable
		/// reference.
		/// </summary>
		private bool CheckForReferencesBetweenAssignment(LanguageElement active) {
			if (active == null || _Declaration == null)
				return false;
			Expression declarationExpression = GetVariableExpression();
			if (declarationExpression == null)
				return true;
			ArrayList nodesForCheck = new ArrayList();
			nodesForCheck.Add(_Reference);

			if (nodesForCheck.Count == 0)
				return true;

			LanguageElement parentParenting = active.GetParentCodeBlock();
			ArrayList nodes = new ArrayList();
			if (_Assignment != null)
				nodes = NearestElementDetection.GetNodesBetweenTarget(parentParenting, _Declaration, _Assignment);
			else
				nodes = NearestElementDetection.GetNodesBetweenTarget(parentParenting, _Declaration, _Reference);

			if (nodes == null || nodes.Count == 0)
				return true;

			if (_Assignment != null) {
				if (NearestElementDetection.AnalyzeElementReferencesUse(nodes, nodesForCheck))
					return false;
			} else {
				if (declarationExpression is ElementReferenceExpression)
					return true;// (a = 5, a++) skip declaration
				if (NearestElementDetection.AnalyzeElementReferencesAssign(nodes, nodesForCheck))
					return false;
			}
			return true;
		}

		/// <summary>
		/// The value is evaluated at each reference instead of once, so the variables it reads must
		/// not change between the first element and the last reference. Example: int t = x; x = 5;
		/// Use(t); is refused because Use(x) would read 5. CheckExpressionReferences runs first for
		/// variables declared by a using statement; then come the assignment scan and the ref/out
		/// call scan.
		/// </summary>
		private bool CheckForReferencesBetweenLastReference(LanguageElement active, ArrayList declarationReferences) {
			if (active == null || _Declaration == null || declarationReferences == null)
				return false;
			Expression declarationExpression = GetVariableExpression();
			if (declarationExpression == null) {
				return true;
			}

			ArrayList subExpressionReferences = NearestElementDetection.GetExpressionReferences(declarationExpression);
			if (subExpressionReferences == null)
				return true;
			if (!CheckExpressionReferences(subExpressionReferences, declarationReferences))
				return false;

			LanguageElement firstElement = GetFirstElement(ref subExpressionReferences);

			if (firstElement == null)
				return true;

			if (subExpressionReferences == null || subExpressionReferences.Count == 0)
				return true;

			LanguageElement lastReference = GetLastReference();
			if (lastReference == null)
				return true;

			ArrayList nodes = NearestElementDetection.GetNodesBetweenTarget(active.GetParentCodeBlock(), firstElement, lastReference);

			if (nodes == null || nodes.Count == 0)
				return true;

			if (NearestElementDetection.AnalyzeElementReferencesAssign(nodes, subExpressionReferences))
				return false;

			if (ChangedInsideMethodCalls(subExpressionReferences))
				return false;
			return true;
		}

		/// <summary>
		/// A variable that the initial value reads and that a call between the declaration and
		/// the last reference takes by ref or out may change there: the inlined value would not
		/// see that change.
		/// </summary>
		private bool ChangedInsideMethodCalls(ArrayList subExpressionReferences) {
			LanguageElement lastReference = GetLastReference();
			if (subExpressionReferences == null || _Declaration == null || lastReference == null)
				return false;
			LanguageElement scope = _Declaration.GetParentCodeBlock();
			if (scope == null)
				return false;
			foreach (LanguageElement element in new ElementEnumerable(scope, LanguageElementType.ArgumentDirectionExpression, true)) {
				ArgumentDirectionExpression argument = element as ArgumentDirectionExpression;
				if (argument == null || (argument.Direction != ArgumentDirection.Ref && argument.Direction != ArgumentDirection.Out))
					continue;
				// Only arguments lying wholly between the end of the declaration and the start of
				// the last reference count.
				if (argument.Range.Start < _Declaration.Range.End || argument.Range.End > lastReference.Range.Start)
					continue;
				// Matching is by name, so Call(ref x) after int t = x; refuses the refactoring
				// even when the reference is a different x in a nested scope.
				foreach (LanguageElement reference in subExpressionReferences)
					if (reference != null && argument.Expression != null && argument.Expression.Name == reference.Name)
						return true;
			}
			return false;
		}

		/// <summary>
		/// A reference that is passed by ref or out, incremented, decremented or whose address is
		/// taken needs a variable: a value can't stand in its place.
		/// </summary>
		private bool AreValidReferenceParents(ArrayList references) {
			if (references == null)
				return true;
			foreach (LanguageElement reference in references) {
				if (reference == null)
					continue;
				// The direct parent is enough here: Call(ref t) and t++ both have the reference as
				// the parent's only operand.
				LanguageElement parent = reference.Parent;
				ArgumentDirectionExpression argument = parent as ArgumentDirectionExpression;
				if (argument != null && (argument.Direction == ArgumentDirection.Ref || argument.Direction == ArgumentDirection.Out))
					return false;
				if (parent is UnaryIncrement || parent is UnaryDecrement || parent is AddressOfExpression)
					return false;
			}
			return true;
		}

		/// <summary>
		/// True when the declaration is a detail node of a using statement, e.g. the resource in
		/// using (var r = ...); inlining it would remove the variable the using statement disposes.
		/// </summary>
		private bool IsDeclarationIsUsing(LanguageElement element) {
			if (element == null)
				return false;
			if (element.Parent is UsingStatement && element.IsDetailNode)
				return true;
			return false;
		}

		private ExpressionCollection GetMethodCallArguments(LanguageElement methodCall) {
			// Any other element gives an empty collection, so callers see a count of zero rather
			// than null.
			if (methodCall is MethodCall) {
				return ((MethodCall)methodCall).Arguments;
			}

			if (methodCall is MethodCallExpression) {
				return ((MethodCallExpression)methodCall).Arguments;
			}

			return new ExpressionCollection();
		}

		private bool IsByRefArgument(LanguageElement reference, LanguageElement parentMethodCall) {
			if (reference == null || parentMethodCall == null)
				return false;

			if (!CodeRush.Language.IsBasic) // only Basic is handled
				return false;

			IElement parentDeclaration = CodeRush.Source.GetDeclaration(parentMethodCall);
			Method parentMethod = null;
			if (parentDeclaration != null)
				parentMethod = parentDeclaration.ToLanguageElement() as Method;
			if (parentMethod == null)
				return false;
			LanguageElementCollection parameters = ((MemberWithParameters)parentMethod).Parameters;
			ExpressionCollection arguments = GetMethodCallArguments(parentMethodCall);

			if (arguments == null || arguments.Count == 0 || parameters == null || parameters.Count == 0 || arguments.Count != parameters.Count)
				return false;

			int referenceIndex = arguments.IndexOf(reference);

			if (referenceIndex == -1)
				return false;

			Param par = parameters[referenceIndex] as Param;
			if (par == null)
				return false;

			bool result = par.IsReferenceParam;
			return result;
		}

		/// <summary>
		/// Resolves the local's declared type, and only for value types looks for a reference used
		/// as the qualifier of a member in an assignment's left side, e.g. p.X = 5; for a struct p.
		/// Inlining would assign to a member of a temporary such as new Point().X. References that
		/// begin after the left side ends, i.e. on the right side, are skipped.
		/// </summary>
		private bool AreStructDeclarationPropertiesAreChanged(LanguageElement declaration, ArrayList references) {
			if (declaration == null || references == null)
				return false;

			IHasType variable = declaration as IHasType;
			if (variable == null || variable.Type == null)
				return false;
			ITypeReferenceExpression declarationExpression = variable.Type.GetElementType();

			if (declarationExpression == null)
				return false;

			ITypeElement typeElement = declarationExpression.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
			if (typeElement == null)
				return false;

			if (!DefaultValueGenerator.IsValueType(typeElement))
				return false;

			foreach (LanguageElement element in references) {
				Assignment assignment = element.GetParent(LanguageElementType.Assignment) as Assignment;

				if (assignment != null && assignment.LeftSide != null) {
					if (assignment.LeftSide.Range.End < element.Range.Start)
						continue;

					IHasQualifier hqe = element.Parent as IHasQualifier;
					if (hqe != null && hqe.Qualifier == element) {
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Refuses values that cannot be repeated at each reference: assignment expressions,
		/// address-of, stackalloc arrays, anonymous methods whose references involve a method
		/// reference, and current-time reads such as DateTime.Now, which give a new value each time
		/// they are evaluated. C++ array initializers and some C++ object creations are refused as
		/// well.
		/// </summary>
		private bool IsValidExpression(Expression expression, ArrayList references) {
			if (expression == null || references == null)
				return false;

			if (expression is AssignmentExpression) {
				return false;
			}

			if (expression is AddressOfExpression)
				return false;

			if (expression is AnonymousMethodExpression) {
				for (int i = 0; i < references.Count; i++) {
					LanguageElement element = (LanguageElement)references[i];
					if (element is MethodReferenceExpression)
						return false;
					if (element.Parent is MethodReferenceExpression)
						return false;
				}
			}

			if (expression is ArrayCreateExpression && ((ArrayCreateExpression)expression).IsStackAlloc)
				return false;

			if (expression is IWithSource) {
				IExpression iSource = ((IWithSource)expression).Source;
				if (iSource is IMethodReferenceExpression)
					iSource = ((IMethodReferenceExpression)iSource).Source;
				if (iSource != null) {
					// This first name test is case-sensitive. It refuses any source named Now when
					// a reference is a detail node; the test below refuses DateTime.Now itself,
					// honouring the language's case rules.
					if (iSource.Name == "Now") {
						for (int i = 0; i < references.Count; i++) {
							LanguageElement reference = references[i] as LanguageElement;
							if (reference != null && reference.IsDetailNode) {
								return false;
							}
						}
					}

					bool ignoreCase = !CodeRush.Language.IsCaseSensitive;
					if (string.Compare(expression.Name, "Now", ignoreCase) == 0 && string.Compare(iSource.Name, "DateTime", ignoreCase) == 0) {
						return false;
					}
				}
			}

			if (CodeRush.Language.IsCPlusPlus) {
				if (expression is ArrayInitializerExpression)
					return false;
				if (expression is ObjectCreationExpression) {
					for (int i = 0; i < references.Count; i++) {
						LanguageElement reference = (LanguageElement)references[i];
						// Under C++, an object creation is refused when a reference is inside a
						// new or delete expression or outside any statement or variable.
						if (reference.GetParent(LanguageElementType.CPPNewExpression) != null || reference.GetParent(LanguageElementType.CPPDeleteExpression) != null)
							return false;
						if (reference.GetParentStatementOrVariable() == null)
							return false;
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Runs only after a path-specific check has set _Declaration, _Assignment and the value.
		/// It then applies the checks shared by all three entry points. Form refusals come first,
		/// then reference existence, value validity, placement, data flow and the remaining flags,
		/// each stopping at the first refusal.
		/// </summary>
		private bool CheckCommonAvailability(LanguageElement active) {
			if (active == null)
				return false;

			if (_Declaration is InitializedVariable && ((InitializedVariable)_Declaration).IsShortInitialize)
				return false;

			if (_Declaration != null)
				if (_Declaration.Parent is Fixed)
					return false;

			// Variables introduced by query let clauses and query identifiers are refused.
			if (_Declaration is LetExpression || _Declaration is QueryIdent)
				return false;

			Expression declarationExpression = GetVariableExpression();

			ArrayList references = GetAllReferences(_Declaration);
			if (references == null || references.Count == 0)
				return false;

			if (!IsValidExpression(declarationExpression, references))
				return false;

			// A declaration without an initializer whose value comes from a later assignment must
			// also pass CheckForEqualParents.
			if ((_Declaration is Variable && !(_Declaration is InitializedVariable)) && _Assignment != null && !CheckForEqualParents(references))
				return false;

			if (_Assignment != null) {
				Assignment assignment = _Assignment as Assignment;
				// A compound assignment such as a += 1 inside a loop is refused.
				if (assignment != null && assignment.AssignmentOperator != AssignmentOperatorType.Assign && assignment.ParentLoop != null)
					return false;
			}

			if (!CheckForReferencesBetweenAssignment(active))
				return false;
			if (!CheckForReferencesBetweenLastReference(active, references))
				return false;

			if (IsTempSelfInitialized())
				return false;
			// This is set before the remaining checks, so a later refusal in this method still
			// leaves the flag set.
			if (references.Count == 1)
				_IsSingleReference = true;

			if (!CheckObjectCreationExpression(references))
				return false;
			if (AreReferencesInAssigment(active, references))
				return false;
			// A declaration that is itself a detail node of a loop, such as a for initializer, is
			// refused.
			if (GetParentLoop(_Declaration))
				return false;

			if (IsDeclarationIsUsing(_Declaration))
				return false;
			if (!AreValidReferenceParents(references))
				return false;
			if (AreStructDeclarationPropertiesAreChanged(_Declaration, references))
				return false;
			if (ElementIndexIsChanged(declarationExpression, references))
				return false;

			if (ReferencesIsSeparatedByFlowBreak(active))
				return false;

			if (InlineHelper.CheckUseUnassignedVariables(active))
				return false;

			return true;
		}

		/// <summary>
		/// Resolves the variable from the active element: the element itself when it is a variable,
		/// otherwise the declaration it refers to. It collects flow breaks within the variable's
		/// parent. For each break other than return that is in the same anonymous-method scope, a
		/// reference inside that break's loop and starting after the break refuses the refactoring.
		/// </summary>
		private bool ReferencesIsSeparatedByFlowBreak(LanguageElement active) {
			// check use assignment (B29016)
			LanguageElement variable = null;
			if (active is IBaseVariable)
				variable = active;
			else if (active is IReferenceExpression)
				variable = LiteModelUtils.GetDeclaration(active) as LanguageElement;
			
			if (variable == null)
				return false;

			LanguageElement variableParent = variable.Parent;
			LanguageElement variableParentAnonymousExpression = variable.GetParentAnonymousExpression();
			ArrayList flowBreakStatements = SourceUtils.GetFlowBreaksInRange(variableParent, variableParent.Range);
			// GetAllReferences returns the cached list already built for _Declaration here, not a
			// fresh search for this variable.
			ArrayList variableReferences = GetAllReferences(variable);

			foreach (LanguageElement flowBreak in flowBreakStatements) {
				LanguageElement flowBreakParentAnonymous = flowBreak.GetParentAnonymousExpression();
				if (flowBreakParentAnonymous != null && flowBreakParentAnonymous != variableParentAnonymousExpression)
					continue;
				foreach (LanguageElement reference in variableReferences) {
					if (flowBreak.ElementType != LanguageElementType.ReturnStatement && reference.IsParentedBy(flowBreak.ParentLoop)) {
						SourceRange r = reference.Range;
						if (r.StartsAfter(flowBreak.Range))
							return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Picks the entry point from the kind of element under the caret: references and method
		/// references, initialized declarations, or plain declarations. Let-clause elements are
		/// refused outright. The &amp;&amp; keeps CheckCommonAvailability from running with fields
		/// that no entry point has set.
		/// </summary>
		private bool GetAvailability(CheckAvailabilityEventArgs ea) {
			LanguageElement active = ea.CodeActive;
			if (active == null)
				return false;
			if (active is LetExpression || active.Parent is LetExpression)
				return false;
			bool ok = false;
			if (active is ElementReferenceExpression || active is MethodReferenceExpression) {
				ok = GetAvailabilityForReference(ea.Selection, ea.Caret, active);
			} else if (active is InitializedVariable) {
				ok = GetAvailabilityForInitializedVariable(ea.Selection, ea.Caret, active);
			} else if (active is Variable && !(active is InitializedVariable)) {
				ok = GetAvailabilityForVariable(ea.Selection, ea.Caret, active);
			}

			return ok && CheckCommonAvailability(active);
		}

		private bool CheckReferenceLocation(Expression active) {
			if (active == null)
				return false;
			if (active.Level != 1 && active.Level != 2 && active is ElementReferenceExpression && !((active as ElementReferenceExpression).IsMulOperator))
				return false;
			return true;
		}

		/// <summary>
		/// Accepts three shapes. An initialized local that is never reassigned takes its
		/// initializer as the value. A plain declaration with exactly one assignment takes that
		/// assignment's right side. An initialized local with exactly one assignment has the
		/// assignment folded into the value by CheckDeclarationReassignments. GetAssignmentsCount
		/// has already set _Assignment for the last two.
		/// </summary>
		private bool IsRightReference(LanguageElement active) {
			if (active == null)
				return false;

			ArrayList assignments;
			LanguageElement declaration = GetLocalDeclaration(active);
			int assignmentsCount = GetAssignmentsCount(declaration, active as Expression, out assignments);
			// Example of the first shape: int a = 5; Use(a); gives the value 5.
			if (assignmentsCount == 0 && declaration is InitializedVariable) {
				SetDeclarationAndReference(active, declaration);
				SetValueFromDeclaration();
				if (CheckReferenceUsingParent())
					return true;
			} else if ((assignmentsCount == 1 && declaration is Variable && !(declaration is InitializedVariable)) || // int a = 0; a = 5;
				(assignmentsCount == 1 && declaration is InitializedVariable && IsUsingStatementParent(active))) {	// using (DataContext d = new DataContext()) d = new DataContext(); d;
				SetDeclarationAndReference(active, declaration);
				SetValueFromAssignment();
				if (CheckReferenceUsingParent())
					return true;
			} else if (assignmentsCount == 1 && declaration is InitializedVariable) {
				// Example of the third shape: int a = 1; a += 2; gives a value built from 1 and 2.
				// SetValueFromDeclaration must run first because the folding reads _VariableValue
				// and _IsBinaryExpression.
				SetDeclarationAndReference(active, declaration);
				SetValueFromDeclaration();
				return CheckDeclarationReassignments(declaration as BaseVariable, assignments);
			}
			return false;
		}

		private bool IsRightVariable(Variable active) {
			if (active == null)
				return false;
			ArrayList references = GetAllReferences(active);
			if (references == null || references.Count == 0)
				return false;

			// A first reference that is not an ElementReferenceExpression gives a count of -1,
			// which is refused.
			if (GetAssignmentsCount(active, references[0] as ElementReferenceExpression) == 1) {
				// _Declaration must be set before SetValueFromAssignment; the assignment
				// expression it reads comes from _Assignment, which GetAssignmentsCount set just
				// above.
				_Declaration = active;
				GetReferenceForVariable(references);
				SetValueFromAssignment();
				if (!CheckReferenceUsingParent())
					return false;
				return true;
			}

			return false;
		}

		/// <summary>
		/// From the caret on an initialized declaration, accepts: no reassignment, taking the
		/// initializer; a first reference that is a method or type reference, where the count is
		/// -1, anchoring on that reference directly; or one reassignment that can be folded.
		/// </summary>
		private bool IsRightInitializedVariable(InitializedVariable active) {
			if (active == null)
				return false;
			ArrayList references = GetAllReferences(active);
			if (references == null || references.Count == 0)
				return false;
			ArrayList assignments;
			int assignmentsCount = GetAssignmentsCount(active, references[0] as ElementReferenceExpression, out assignments);
			if (assignmentsCount == 0) {
				GetReferenceForVariable(references);
				_Declaration = active;
				SetValueFromDeclaration();
				if (!CheckReferenceUsingParent())
					return false;
				return true;
			}
			if (assignmentsCount == -1) {
				if (references[0] is MethodReferenceExpression || references[0] is TypeReferenceExpression) {
					_Declaration = active;
					_Reference = (LanguageElement)references[0];
					SetValueFromDeclaration();
					return true;
				}
			}
			if (assignmentsCount == 1 && assignments != null && assignments.Count > 0) {
				_Declaration = active;
				GetReferenceForVariable(references);
				SetValueFromDeclaration();
				return CheckDeclarationReassignments(active, assignments);
			}
			return false;
		}

		/// <summary>
		/// Folds the single assignment into the value. It must be unqualified, target the local
		/// itself and sit in the declaration's own parent. A compound operator gives current op
		/// right-side, so int a = 1; a += 2; yields 1 + 2. A plain a = a op x with a non-binary x
		/// gives the same shape. A binary initializer is parenthesized first: for int a = x + 1; a
		/// *= 2; the value is (x + 1) * 2.
		/// </summary>
		private bool CheckDeclarationReassignments(BaseVariable active, ArrayList assignments) {
			Assignment declarationAssignment = assignments[0] as Assignment;
			if (declarationAssignment == null)
				return false;
			Expression assignmentExpression = declarationAssignment.LeftSide;
			if (assignmentExpression == null)
				return false;
			if (assignmentExpression is IHasQualifier && (assignmentExpression as IHasQualifier).Qualifier != null)
				return false;

			if (assignmentExpression.Name == active.Name) {
				// An assignment in another block, such as inside an if, is refused.
				if (((LanguageElement)declarationAssignment).Parent != active.Parent)
					return false;
				string currentValue = _IsBinaryExpression ? ModifyExpressionText(_VariableValue) : _VariableValue;

				if (declarationAssignment.AssignmentOperator != AssignmentOperatorType.Assign) {
					BinaryOperatorExpression b = new BinaryOperatorExpression(new SnippetExpression(currentValue), ConvertToBinaryOperator(declarationAssignment.AssignmentOperator), ((declarationAssignment.Expression).Clone()) as Expression);
					_VariableValue = CodeRush.Language.GenerateExpressionCode(b);
					_IsBinaryExpression = true;
					_IsReassignedDeclaration = true;
					return true;
				} else {
					BinaryOperatorExpression binaryExpr = declarationAssignment.Expression as BinaryOperatorExpression;
					if (binaryExpr != null && binaryExpr.LeftSide.Name == active.Name && !(binaryExpr.RightSide is BinaryOperatorExpression)) {
						BinaryOperatorExpression b = new BinaryOperatorExpression(new SnippetExpression(currentValue), binaryExpr.BinaryOperator, ((binaryExpr.RightSide).Clone()) as Expression);
						_VariableValue = CodeRush.Language.GenerateExpressionCode(b);
						_IsBinaryExpression = true;
						_IsReassignedDeclaration = true;
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Maps each compound assignment operator to the binary operator it applies; any operator
		/// not listed gives Unknown.
		/// </summary>
		private BinaryOperatorType ConvertToBinaryOperator(AssignmentOperatorType assignmentOperator) {
			switch (assignmentOperator) {
				case AssignmentOperatorType.PlusEquals:
					return BinaryOperatorType.Add;
				case AssignmentOperatorType.MinusEquals:
					return BinaryOperatorType.Subtract;
				case AssignmentOperatorType.XorEquals:
					return BinaryOperatorType.ExclusiveOr;
				case AssignmentOperatorType.StarEquals:
					return BinaryOperatorType.Multiply;
				case AssignmentOperatorType.Assign:
					return BinaryOperatorType.Assign;
				case AssignmentOperatorType.BitAndEquals:
					return BinaryOperatorType.BitwiseAnd;
				case AssignmentOperatorType.BitOrEquals:
					return BinaryOperatorType.BitwiseOr;
				case AssignmentOperatorType.SlashEquals:
					return BinaryOperatorType.Divide;
				case AssignmentOperatorType.PercentEquals:
					return BinaryOperatorType.Modulus;
				case AssignmentOperatorType.ShiftLeftEquals:
					if (CodeRush.Language.IsBasic)
						return BinaryOperatorType.VBModulus;
					else
						return BinaryOperatorType.LeftShift;
				case AssignmentOperatorType.ShiftRightEquals:
					return BinaryOperatorType.RightShift;
			}
			return BinaryOperatorType.Unknown;
		}

		/// <summary>
		/// True for a detail node of a for or foreach, such as the loop variable. The one exception
		/// is an element inside the foreach collection expression, which is evaluated once.
		/// </summary>
		private bool GetParentForLoop(LanguageElement element) {
			if (element == null)
				return false;
			LanguageElement parent = element.Parent;
			if (parent == null)
				return false;
			if (parent is For || parent is ForEach) {
				if (element.IsDetailNode) {
					if (parent is ForEach) {
						Expression expr = ((ForEach)parent).Expression;
						if (expr != null) {
							if (expr.Range.Contains(element.Range))
								return false;
						}
					}
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// True when the element's enclosing loop is a for, foreach, do or while and the element is
		/// a detail node of it.
		/// </summary>
		private bool GetParentLoop(LanguageElement element) {
			if (element == null)
				return false;
			LanguageElement parent = element.ParentLoop;
			if (parent == null)
				return false;
			if (parent is For || parent is ForEach || parent is Do || parent is While) {
				if (element.IsDetailNode) {
					return true;
				}
			}
			return false;
		}

		private bool IsValidReferenceSelection(TextViewSelection selection, SourcePoint caret, LanguageElement active) {
			if (active == null)
				return false;
			// An existing selection must cover exactly the reference; with no selection the caret
			// position alone decides.
			if (selection != null && selection.Exists && selection.LogicalRange != active.Range)
				return false;
			return true;
		}

		/// <summary>
		/// Both any selection and the caret must fall inside the variable's name, not anywhere in
		/// the declaration.
		/// </summary>
		private bool IsValidVariableSelection(TextViewSelection selection, SourcePoint caret, Variable active) {
			if (active == null)
				return false;
			SourceRange activeNameRange = active.NameRange;
			if (selection != null && selection.Exists && !activeNameRange.Contains(selection.Range))
				return false;
			if (!activeNameRange.Contains(caret))
				return false;
			return true;
		}

		/// <summary>
		/// Refuses a loop variable and an assignment that is a detail node of a loop. _Assignment
		/// must already be resolved, which each availability chain does before calling this.
		/// </summary>
		private bool CheckParentLoop(LanguageElement active) {
			if (active == null)
				return false;
			if (GetParentForLoop(active))
				return false;
			if (GetParentLoop(_Assignment))
				return false;

			return true;
		}

		/// <summary>
		/// Each inlined copy of new T() creates its own object, so at most one reference is
		/// allowed, or two when an assignment exists. Example: var o = new Foo(); Use(o); passes,
		/// but two uses without an assignment are refused.
		/// </summary>
		private bool IsValidObjectCreationExpression(ArrayList references) {
			if (references == null || references.Count == 0)
				return false;

			if (_Assignment != null && references.Count > 2)
				return false;
			if (_Assignment == null && references.Count > 1)
				return false;
			return true;
		}

		private bool CheckObjectCreationExpression(ArrayList reference) {
			if (_Declaration == null || reference == null || reference.Count == 0)
				return false;
			Expression declarationExpression = GetVariableExpression();

			if (declarationExpression == null)
				return false;

			// Values that are not object creations are not limited here.
			if (!(declarationExpression is ObjectCreationExpression))
				return true;

			if (IsValidObjectCreationExpression(reference))
				return true;

			return false;
		}

		private bool IsDeclarationAndReferencesAreInsideOfOneLoop(LanguageElement active) {
			if (active == null)
				return false;
			LanguageElement activeParentLoop = active.ParentLoop;

			ArrayList references = GetAllReferences(active);
			if (references == null || references.Count == 0)
				return false;
			for (int i = 0; i < references.Count; i++) {
				LanguageElement element = references[i] as LanguageElement;
				if (element != null) {
					LanguageElement elementParentLoop = element.ParentLoop;
					if (activeParentLoop != elementParentLoop)
						return false;
				}
			}

			if (_Assignment != null)
				if (activeParentLoop != _Assignment.ParentLoop)
					return false;

			return true;
		}

		private bool IsUsingStatementParent(LanguageElement element) {
			return false;
		}

		private bool InsideUsingStatement(LanguageElement active) {
			if (active == null)
				return false;
			if (IsUsingStatementParent(active)) {
				LanguageElement declaration = GetLocalDeclaration(active);
				if (declaration == null)
					return false;
				if (GetAssignmentsCount(declaration, (ElementReferenceExpression)active) != 1)
					return false;
				_Declaration = declaration;
				if (!(IsUsingStatementParent(declaration))) {
					_Reference = (ElementReferenceExpression)active;
					if (!(_Assignment is Assignment))
						return false;
					Expression expr = ((Assignment)_Assignment).Expression;
					if (expr == null)
						return false;
					_VariableValue = Document.GetText(expr.Range);
					_IsUsingStatementParent = true;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Refuses when the value is an IndexOf call, some reference's parent is named Insert, and
		/// a variable read by the value also reaches something named Remove in the code block.
		/// Example: int i = list.IndexOf(x); list.Remove(y); list.Insert(i, z); where inlining
		/// would recompute the index after the removal. All three tests compare names only.
		/// </summary>
		private bool ElementIndexIsChanged(Expression exp, ArrayList references) {
			if (exp == null || references == null)
				return false;

			if (exp.Name != "IndexOf")
				return false;

			bool isChangedIndex = false;
			foreach (IElement iel in references) {
				LanguageElement parent = iel.Parent as LanguageElement;
				if (parent != null) {
					if (parent.Name == "Insert") {
						isChangedIndex = true;
						break;
					}
				}
			}

			if (!isChangedIndex)
				return false;

			ArrayList expReferences = NearestElementDetection.GetExpressionReferences(exp);
			if (expReferences == null || expReferences.Count == 0)
				return false;
			LanguageElement firstElement = exp.GetParentCodeBlock() as LanguageElement;

			return ExpressionReferencesHaveRemoveCall(firstElement, expReferences);
		}

		private bool ExpressionReferencesHaveRemoveCall(LanguageElement scope, ArrayList expReferences) {
			// With no code block, the search falls back to the active member.
			if (scope == null)
				scope = CodeRush.Source.ActiveMember as LanguageElement;
			if (expReferences == null)
				return false;

			foreach (LanguageElement le in expReferences) {
				IElement declNode = le.GetDeclaration(false);
				if (declNode != null) {
					IElementCollection refs = declNode.FindAllReferences(scope);
					if (refs == null || refs.Count == 0)
						continue;

					foreach (IElement reference in refs) {
						IElement parent = reference.Parent;
						if (parent != null) {
							if (parent.Name == "Remove") {
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Deletes from the declaration's start up to its next sibling, so the whitespace between
		/// them goes too. If non-whitespace text such as a comment lies between them, only the
		/// declaration range is deleted. When the assignment directly follows the declaration, one
		/// deletion spans both up to the statement after the assignment; otherwise the bound
		/// assignment range is cleared first.
		/// </summary>
		private void RemoveDeclaration() {
			if (_Declaration == null || _DeclarationRange == SourceRange.Empty)
				return;
			SourceRange resultDeclarationRange = _DeclarationRange;
			SourceRange range = SourceRange.Empty;
			if (_Declaration.NextSibling != null) {
				resultDeclarationRange = new SourceRange(_Declaration.Range.Start, _Declaration.NextSibling.Range.Start);
				range = new SourceRange(_Declaration.Range.End, _Declaration.NextSibling.Range.Start);
			}
			if (!range.IsEmpty && Document.GetText(range).Trim() != string.Empty) {
				resultDeclarationRange = _Declaration.Range;
			}

			if (_Assignment != null) {
				if (_Declaration.NextSibling != null && _Assignment.NextSibling != null && _Declaration.NextSibling.Range == _Assignment.Range && !_NextSiblingRange.IsEmpty) {
					resultDeclarationRange = new SourceRange(_Declaration.Range.Start, _NextSiblingRange.Start);
				} else {
					Document.SetText(_AssignmentRange, string.Empty);
				}
			}
			// A variable in a multiple declaration such as int a = 1, b = 2; is removed from the
			// list instead of deleting the whole statement.
			if (((Variable)_Declaration).IsInDeclarationList) {
				ElementDeletion.RemoveVariableFromMultipleDeclaration(_Declaration);
				return;
			}
			Document.SetText(resultDeclarationRange, string.Empty);
		}

		/// <summary>
		/// The declaration is kept when some references were excluded for lying on the other side
		/// of a using boundary, since those references still need the variable.
		/// </summary>
		private void DeleteDeclaration() {
			if (IsUsingStatementParent(_Declaration) || _SecondDeclarationExists) {
				RemoveDeclaration();
			} else {
				if (_IsUsingStatementParent) {
					if (!_AreReferencesOutsideUsing)
						RemoveDeclaration();
				} else {
					if (!_AreReferencesInsideUsing)
						RemoveDeclaration();
				}
			}
		}

		private void DeleteAssignment() {
			if (_AssignmentRange == SourceRange.Empty)
				return;
			CodeRush.Documents.ActiveTextDocument.SetText(_AssignmentRange, string.Empty);
		}

		/// <summary>
		/// An assignment expression is returned whole because it is itself the expression; for an
		/// assignment statement only its right side is returned.
		/// </summary>
		private Expression GetAssignmentExpression() {
			if (_Assignment == null)
				return null;
			if (_Assignment is AssignmentExpression)
				return (AssignmentExpression)_Assignment;
			if (_Assignment is Assignment)
				return ((Assignment)_Assignment).Expression;
			return null;
		}

		/// <summary>
		/// Climbs through consecutive binary-operator ancestors and returns the outermost. For t in
		/// a + b * t the parent is b * t and the result is a + b * t. When the direct parent is not
		/// binary, the result is null unless the element itself is binary.
		/// </summary>
		private BinaryOperatorExpression GetTopBinaryExpression(LanguageElement element) {
			if (element == null)
				return null;
			LanguageElement parent = element.Parent;
			LanguageElement lastParent = element;
			while (parent is BinaryOperatorExpression || parent == null) {
				lastParent = parent;
				parent = parent.Parent;
			}
			return lastParent as BinaryOperatorExpression;
		}

		/// <summary>
		/// Wraps the text in parentheses: x + 1 becomes (x + 1). An empty text stays empty.
		/// </summary>
		private string ModifyExpressionText(string text) {
			if (text == string.Empty)
				return string.Empty;

			return "(" + text + ")";
		}

		/// <summary>
		/// A value used as a unary operand or as a qualifier is wrapped: -t with t = x + 1 becomes
		/// -(x + 1).
		/// </summary>
		private string ModifyExpressionTextForUnaryExpression(LanguageElement reference) {
			if (reference == null)
				return _VariableValue;

			if (reference is ElementReferenceExpression) {
				if (reference.Parent is UnaryOperatorExpression || reference.Parent is QualifiedElementReference) {
					return ModifyExpressionText(_VariableValue);
				}
			}
			return _VariableValue;
		}

		private Expression GetVariableExpression() {
			TypeReferenceExpression dummy;
			return GetVariableExpression(out dummy);
		}

		/// <summary>
		/// The value node is the initializer for an initialized variable, or the right side of the
		/// assignment statement for a plain variable. It is null otherwise, which includes an
		/// assignment expression. The declared type is returned for the cast checks.
		/// </summary>
		private Expression GetVariableExpression(out TypeReferenceExpression declarationTypeReference) {
			declarationTypeReference = null;
			if (_Declaration == null)
				return null;
			if (_Declaration is InitializedVariable) {
				InitializedVariable initVariable = (InitializedVariable)_Declaration;
				declarationTypeReference = initVariable.MemberTypeReference;
				return initVariable.Expression;
			} else if (_Declaration is Variable && _Assignment != null && _Assignment is Assignment) {
				Assignment assignment = (Assignment)_Assignment;
				declarationTypeReference = ((Variable)_Declaration).MemberTypeReference;
				return assignment.Expression;
			} else {
				return null;
			}
		}

		private IExpression GetElementMethodReference(IElement element) {
			if (element == null)
				return null;
			IExpression iExpr = null;
			if (element is IMemberInitializerExpression) {
				iExpr = (IMemberInitializerExpression)element;
			} else if (element is IMethodCallStatement || element is IMethodCallExpression) {
				iExpr = ((IWithSource)element).Source as IMethodReferenceExpression;
			} else if (element is IObjectCreationExpression) {
				iExpr = ((IObjectCreationExpression)element).ObjectType;
			}
			return iExpr;
		}

		/// <summary>
		/// Asks SourceModelUtils whether the reference needs a cast to the declared type. If so, a
		/// clone of the value is wrapped in that cast, with an anonymous method parenthesized
		/// first, so the parsed tree is left unchanged.
		/// </summary>
		private TypeCastExpression GetVariableTypeCastExpression(TypeReferenceExpression declarationTypeReference, Expression declarationExpression, Expression reference) {
			TypeReferenceExpression typeCast = SourceModelUtils.GetTypeCastTypeReferenceExpressionIfNeeded(declarationTypeReference, declarationExpression, reference);

			if (typeCast == null)
				return null;
			// need y21309
			declarationExpression = ((BaseElement)declarationExpression).Clone() as Expression;
			if (declarationExpression is AnonymousMethodExpression)
				declarationExpression = new ParenthesizedExpression(declarationExpression);
			return new TypeCastExpression(typeCast, declarationExpression);
		}

		/// <summary>
		/// Uses the default text unless a cast is needed; then the generated code of the cast
		/// expression replaces it.
		/// </summary>
		private string GetExpressionText(Expression reference, string defaultValue) {
			if (reference == null)
				return defaultValue;
			string result = defaultValue;
			TypeReferenceExpression declarationTypeReference;
			Expression declarationExpression = GetVariableExpression(out declarationTypeReference);

			Expression castExpression = GetVariableTypeCastExpression(declarationTypeReference, declarationExpression, reference);
			if (castExpression != null) {
				result = CodeRush.Language.GenerateElement(castExpression);
			}
			return result;
		}

		/// <summary>
		/// On a clone, replaces the left side if it carries the reference's name, otherwise the
		/// right side.
		/// </summary>
		private BinaryOperatorExpression ReplaceReferenceInBinary(BinaryOperatorExpression binary, string referenceName, Expression expression) {
			BinaryOperatorExpression result = (binary.Clone() as BinaryOperatorExpression);

			if (binary.LeftSide.Name == referenceName) {
				result.LeftSide = expression;
			} else {
				result.RightSide = expression;
			}

			return result;
		}

		/// <summary>
		/// For a binary or conditional value used as a binary operand, builds the parent twice:
		/// once with the value parenthesized and then simplified, once without parentheses.
		/// Differing code means the parentheses matter. Example: t * 2 with t = a + b gives (a + b)
		/// * 2 against a + b * 2.
		/// </summary>
		private bool IsValueNeedsModification(LanguageElement expression, LanguageElement reference) {
			if (expression == null || reference == null)
				return false;
			BinaryOperatorExpression binExpr = reference.Parent as BinaryOperatorExpression;
			if (expression is BinaryOperatorExpression || expression is ConditionalExpression) {
				if (binExpr != null) {
					BinaryOperatorExpression rand = ReplaceReferenceInBinary(binExpr, reference.Name, new ParenthesizedExpression((Expression)expression.Clone()));
					BinaryOperatorExpression rwp = ReplaceReferenceInBinary(binExpr, reference.Name, (Expression)expression.Clone());
					BinaryOperatorExpression randSimplify = rand.Simplify() as BinaryOperatorExpression;
					string rand_str = CodeRush.Language.GenerateExpressionCode(randSimplify);
					string rwp_str = CodeRush.Language.GenerateExpressionCode(rwp);
					return (rand_str != rwp_str);
				}

			}

			return false;
		}

		/// <summary>
		/// An array initializer such as {1, 2} is only valid in a declaration. It is rebuilt as an
		/// array creation of the declared type with a clone of the same initializer, and the
		/// generated line terminator is dropped so the text fits inline.
		/// </summary>
		private string GenerateNewArrayInitializationValue(ArrayInitializerExpression expression) {
			// y 19950
			if (expression == null || _Declaration == null)
				return _VariableValue;
			ElementBuilder el = CodeRush.Language.GetActiveElementBuilder();
			ArrayInitializerExpression clonedExpression = expression.Clone() as ArrayInitializerExpression;
			if (clonedExpression == null)
				return _VariableValue;
			Variable decl = _Declaration as Variable;
			if (decl == null)
				return _VariableValue;
			TypeReferenceExpression typeReference = decl.MemberTypeReference;
			if (typeReference == null)
				return _VariableValue;
			typeReference = typeReference.Clone() as TypeReferenceExpression;
			if (typeReference == null)
				return _VariableValue;
			ArrayCreateExpression creator = new ArrayCreateExpression(typeReference);
			creator.Initializer = clonedExpression;
			string res = CodeRush.Language.GenerateElement(creator);
			res = CodeRush.StrUtil.RemoveLastLineTerminator(res);
			return res;
		}

		/// <summary>
		/// Returns pairs of replacement text and target range in the same order as the references;
		/// ReplaceReferences and the preview match them by index. The first matching case decides a
		/// reference's text. isPreview disables the parent-rewrite case because that case edits the
		/// parsed tree.
		/// </summary>
		private ArrayList ModifyReferences(ArrayList references, bool isPreview) {
			ArrayList result = new ArrayList();
			if (references == null || references.Count == 0)
				return result;
			Expression declarationExpression = GetVariableExpression();
			if (declarationExpression == null)
				return references;

			for (int i = 0; i < references.Count; i++) {
				Expression reference = references[i] as Expression;
				if (reference != null) {
					SourceRange refRange = reference.Range;
					string value = GetExpressionText(reference, _VariableValue);
					LanguageElement refParent = reference.Parent;

					// An as-cast value is parenthesized unless the reference is a call argument:
					// t.M() with t = o as T becomes (o as T).M().
					if (declarationExpression is ConditionalTypeCast && !(refParent is MethodCall) && !(refParent is MethodCallExpression))
						value = ModifyExpressionText(value);
					else if (reference != null && (_IsBinaryExpression || (declarationExpression is ConditionalExpression && GetTopBinaryExpression(reference) != null))) {
						BinaryOperatorExpression topBinaryExpression = GetTopBinaryExpression(reference);
						if (topBinaryExpression == null || topBinaryExpression == reference) {
							value = ModifyExpressionTextForUnaryExpression(reference);
						} else if (IsValueNeedsModification(declarationExpression, reference)) {
							value = ModifyExpressionText(value);
						} else { // y 19992
							value = ModifyExpressionTextForUnaryExpression(reference);
						}
					} else if (declarationExpression is ConditionalExpression) {
						// A conditional expression nested deeper than level 1, used inside a
						// comparison, as a member-access qualifier or as a unary operand, is wrapped
						// in parentheses because ?: binds looser than most operators.
						if (refParent is Expression && ((Expression)refParent).Level > 1)
							value = ModifyExpressionText(value);
						else if (refParent is RelationalOperation || refParent is MethodReferenceExpression || refParent is ElementReferenceExpression || refParent is UnaryOperatorExpression)
							value = ModifyExpressionText(value);
					} else if (refParent is MethodReferenceExpression || refParent is ElementReferenceExpression) {
						// As a qualifier, casts, array creations, queries and Basic object
						// creations are parenthesized so the member applies to the whole value.
						if (
							(declarationExpression is TypeCastExpression ||
							declarationExpression is ArrayCreateExpression ||
							declarationExpression is QueryExpressionBase ||
							(declarationExpression is ObjectCreationExpression && CodeRush.Language.IsBasic))
							)

							value = ModifyExpressionText(value);
					} else if (VariableValueIsGenericDelegateReference(declarationExpression) && refParent is BinaryOperatorExpression) {
						value = ModifyExpressionText(value);
					} else if (!isPreview && ItIsPossibleToIntroduceCompilationError(reference, declarationExpression)) {
						LanguageElement parentExpression = reference.Parent;
						refRange = parentExpression.Range;
						value = ModifyParentExpressionAndWrapToParens(parentExpression, reference, declarationExpression);
					} else if (reference is MethodReferenceExpression) {
						// A variable used as a method reference stays bare; any other value there
						// is parenthesized.
						if (declarationExpression is ElementReferenceExpression) {// y18351
							value = _VariableValue;
						} else {
							value = ModifyExpressionText(value);
						}
					}

					KeyValuePair<string, SourceRange> item = new KeyValuePair<string, SourceRange>(value, refRange);
					result.Add(item);
				}
			}

			return result;
		}

		/// <summary>
		/// Matches one shape: the value is a null literal or a constant, the reference is the right
		/// side of !=, and that comparison is an argument at index 1 or more whose previous
		/// argument is an == comparison.
		/// </summary>
		private bool ItIsPossibleToIntroduceCompilationError(LanguageElement active, Expression expression) {
			// y19796
			if (expression.ElementType != LanguageElementType.NullLiteral &&
				expression.ElementType != LanguageElementType.ConstantDeclaration)
				return false;

			RelationalOperation relOp = active.Parent as RelationalOperation;
			// Source variable in next init expression
			if (relOp == null || relOp.RelationalOperator != RelationalOperator.IdentityInequality || relOp.RightSide != active)
				return false;

			IHasArguments hasArgs = relOp.Parent as IHasArguments;
			if (hasArgs == null || hasArgs.Arguments == null || hasArgs.Arguments.Count == 0)
				return false;

			int ind = hasArgs.Arguments.IndexOf(relOp);
			if (ind < 1)
				return false;

			RelationalOperation prevROp = hasArgs.Arguments[ind - 1] as RelationalOperation;
			if (prevROp == null || prevROp.RelationalOperator != RelationalOperator.IdentityEquality)
				return false;

			return true;
		}

		/// <summary>
		/// Swaps the reference node for the value node inside the parent, which changes the parsed
		/// tree, then generates the parent and wraps it in parentheses.
		/// </summary>
		private string ModifyParentExpressionAndWrapToParens(LanguageElement parentExpression, LanguageElement active, Expression expression) {
			parentExpression.ReplaceDetailNode(active, expression);
			string val = CodeRush.Language.GenerateElement(parentExpression);

			return ModifyExpressionText(val);
		}

		/// <summary>
		/// For a plain variable, the value comes from the assignment that holds the given
		/// expression; it is resolved to check for a generic delegate.
		/// </summary>
		private bool VariableValueIsGenericDelegateReference(Expression expression) {
			Expression declInitValue = (_Declaration as InitializedVariable)?.Expression;
			
			if (declInitValue == null && _Declaration is Variable) {
				Assignment a = expression.GetParent(LanguageElementType.Assignment) as Assignment;
				if (a == null || a.Expression != expression)
					return false;
				declInitValue = a.Expression;
			}

			IDelegateElement de = declInitValue.Resolve(ParserServices.SourceTreeResolver) as IDelegateElement;
			return de != null && de.IsGeneric;
		}

		/// <summary>
		/// Only an array-initializer value is rewritten here. Both apply and preview call this
		/// before ModifyReferences, and each call rebuilds the text from the same node.
		/// </summary>
		private void ModifyVariableValue() {
			Expression exp = GetVariableExpression();
			if (exp == null)
				return;
			if (exp is ArrayInitializerExpression) {
				_VariableValue = GenerateNewArrayInitializationValue((ArrayInitializerExpression)exp);
			}

		}

		/// <summary>
		/// Nothing is replaced unless both lists are non-empty and equal in length. Replacing from
		/// last to first means that, for references in source order, no edit moves the text of
		/// those still pending. An empty target range falls back to the reference's name range.
		/// </summary>
		private void ReplaceReferences(ArrayList references, ArrayList values) {
			if (references == null || references.Count == 0 || values == null || values.Count == 0 || references.Count != values.Count)
				return;
			for (int i = references.Count - 1; i >= 0; i--) {
				LanguageElement element = references[i] as LanguageElement;
				if (element != null) {
					KeyValuePair<string, SourceRange> item = (KeyValuePair<string, SourceRange>)values[i];
					string replaceValue = item.Key;
					SourceRange refRange = item.Value;
					if (refRange.IsEmpty)
						refRange = element.NameRange;
					if (!refRange.IsEmpty) {
						CodeRush.Documents.ActiveTextDocument.SetText(refRange, replaceValue);
					}
				}
			}
		}

		private void SetDeclarationAndReference(LanguageElement active, LanguageElement declaration) {
			if (active == null || declaration == null)
				return;
			_Declaration = declaration;
			_Reference = active as Expression;
		}

		/// <summary>
		/// The value is the document's text over the value's range, exactly as written, rather than
		/// regenerated code.
		/// </summary>
		private void SetValueFromDeclaration() {
			Expression varExpression = GetVariableExpression();
			if (varExpression != null && varExpression.Range != SourceRange.Empty) {
				_VariableValue = Document.GetText(varExpression.Range);
			}
			if (varExpression != null && varExpression is BinaryOperatorExpression) {
				_IsBinaryExpression = true;
			}
		}

		private void SetValueFromAssignment() {
			Expression assExpression = GetAssignmentExpression();
			if (assExpression != null && assExpression.Range != SourceRange.Empty) {
				_VariableValue = Document.GetText(assExpression.Range);
			}
			if (assExpression != null && assExpression is BinaryOperatorExpression) {
				_IsBinaryExpression = true;
			}
		}

		/// <summary>
		/// One plug-in instance serves every invocation, so each availability check starts by
		/// clearing all per-check state. Bindings on queued write-backs are removed before the list
		/// is dropped.
		/// </summary>
		private void InitializeFields() {
			_DeclarationReferences = null;
			_Declaration = null;
			_Document = null;
			_Reference = null;
			_Assignment = null;
			RemoveElementsToRemoveBindings();
			_ElementsToRemove = null;
			_ElementsToRemovePreview = null;
			_VariableValue = string.Empty;
			_IsBinaryExpression = false;
			_IsReassignedDeclaration = false;
			_IsUsingStatementParent = false;
			_AreReferencesInsideUsing = false;
			_AreReferencesOutsideUsing = false;
			_SecondDeclarationExists = false;
			_IsSingleReference = false;

			_DeclarationRange = SourceRange.Empty;
			_AssignmentRange = SourceRange.Empty;
			_ReferenceRange = SourceRange.Empty;

		}

		/// <summary>
		/// Apply requires a declaration, a reference and a non-empty value.
		/// </summary>
		private bool CheckFields() {
			if (_Declaration == null || _Reference == null || _VariableValue == string.Empty)
				return false;
			return true;
		}

		/// <summary>
		/// Binding makes these ranges follow document edits, so deletion ranges computed before the
		/// references are replaced still point at the right text afterwards. It must run before
		/// ReplaceReferences.
		/// </summary>
		private void BindRanges() {
			if (_Declaration != null) {
				_DeclarationRange = ElementDeletion.GetDeletionRange(_Declaration);
				_DeclarationRange.BindToCode(this.Document);
			}
			if (_Assignment != null) {
				_AssignmentRange = ElementDeletion.GetDeletionRange(_Assignment);
				_AssignmentRange.BindToCode(this.Document);
			}
			if (_ReferenceRange != SourceRange.Empty) {
				_ReferenceRange.BindToCode(this.Document);
			}
		}

		private void RemoveBindings() {
			if (_DeclarationRange != SourceRange.Empty && _DeclarationRange.IsBoundToCode) {
				_DeclarationRange.RemoveBinding();
			}
			if (_AssignmentRange != SourceRange.Empty && _AssignmentRange.IsBoundToCode) {
				_AssignmentRange.RemoveBinding();
			}
			if (_ReferenceRange != SourceRange.Empty && _ReferenceRange.IsBoundToCode) {
				_ReferenceRange.RemoveBinding();
			}
			RemoveElementsToRemoveBindings();
		}

		private void RemoveElementsToRemoveBindings() {
			if (_ElementsToRemove == null)
				return;
			foreach (SourceRange range in _ElementsToRemove) {
				if (range.IsBoundToCode)
					range.RemoveBinding();
			}
		}

		/// <summary>
		/// Moves the caret to the line and offset held in _ReferenceRange, the first kept
		/// reference.
		/// </summary>
		private void ShowActionHint() {
			if (_ReferenceRange == SourceRange.Empty)
				return;
			int resultY = _ReferenceRange.Start.Line;
			int resultX = _ReferenceRange.Start.Offset;
			CodeRush.Caret.MoveTo(resultY, resultX);
		}

		/// <summary>
		/// Deletes the write-back assignments queued by IsElementReferenceExpression.
		/// </summary>
		private void RemoveRedundantElements() {
			if (_ElementsToRemove == null)
				return;
			if (_ElementsToRemove.Count == 0)
				return;
			foreach (SourceRange range in _ElementsToRemove) {
				Document.DeleteText(range);
			}
		}

		/// <summary>
		/// The order matters: adjust the value, compute every replacement text from the unedited
		/// document, bind the deletion ranges, replace references, delete the declaration and
		/// assignment, delete queued write-backs, and finally release the bindings.
		/// </summary>
		private void DoRefactoring() {
			ArrayList references = GetAllReferences(_Declaration);
			if (references == null || references.Count == 0)
				return;
			ModifyVariableValue();
			ArrayList values = ModifyReferences(references, false);
			BindRanges();
			ReplaceReferences(references, values);
			DeleteDeclaration();
			RemoveRedundantElements();
			RemoveBindings();
		}

		/// <summary>
		/// Uses the fields left by the most recent availability check; nothing is re-checked here.
		/// </summary>
		private void ApplyRefactoring() {
			if (!CheckFields())
				return;
			DoRefactoring();
			ShowActionHint();
		}

		#region FocusedDocument
		/// <summary>
		/// The active document is cached on first use and cleared by InitializeFields, so each
		/// check uses the document active at that time.
		/// </summary>
		private TextDocument Document {
			get {
				if (_Document == null) {
					_Document = CodeRush.Documents.ActiveTextDocument;
				}
				return _Document;
			}
		}
		#endregion

		#region CheckAvailability Suppliers
		private void rpInlineVariable_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
			InitializeFields();
			ea.Available = GetAvailability(ea);
		}
		#endregion
		#region Execute Suppliers
		private void rpInlineVariable_Execute(object sender, ApplyRefactoringEventArgs ea) {
			ApplyRefactoring();
		}
		#endregion

		/// <summary>
		/// Finds the queued write-back containing a reference; the preview then strikes through
		/// that whole statement instead of showing a replacement.
		/// </summary>
		private bool InsideRedundantElement(SourceRange refRange, out SourceRange redundantRange) {
			redundantRange = SourceRange.Empty;

			if (_ElementsToRemovePreview == null)
				return false;

			if (_ElementsToRemovePreview.Count == 0)
				return false;

			foreach (SourceRange cleanupRange in _ElementsToRemovePreview) {
				if (cleanupRange.Contains(refRange)) {
					redundantRange = cleanupRange.Clone();
					return true;
				}
			}

			return false;
		}

		#region Preview
		/// <summary>
		/// Shows an arrow at the end of the value's source, and for each reference an insert mark,
		/// a strikethrough and the replacement text from ModifyReferences. It then strikes the part
		/// of the assignment or declaration before the value and highlights the value itself.
		/// </summary>
		private void rpInlineTemp_ShowPreview(object sender, PrepareContentPreviewEventArgs ea) {
			ArrayList references = GetAllReferences(_Declaration);
			if (references == null)
				return;
			if (references.Count == 0)
				return;
			ModifyVariableValue();
			ArrayList values = ModifyReferences(references, true);

			SourcePoint assignmentEnd = SourcePoint.Empty;
			if (_Assignment is Assignment) {
				assignmentEnd = _Assignment.Range.End;
			} else if (_Declaration is InitializedVariable) {
				assignmentEnd = _Declaration.Range.End;
			}

			ea.AddArrow90(assignmentEnd);

			for (int i = 0; i < references.Count; i++) {
				LanguageElement reference = references[i] as LanguageElement;
				if (reference != null) {
					SourceRange redRange;
					if (!InsideRedundantElement(reference.Range, out redRange)) {
						Assignment refAssignment = reference.GetParent(LanguageElementType.Assignment) as Assignment;
						// References inside the folded reassignment are not replaced, so they get
						// no preview.
						if (!_IsReassignedDeclaration || refAssignment == null || refAssignment.LeftSide.Name != reference.Name) {
							// skip reference if assignment is reassigning
							SourceRange refRg = reference.NameRange;
							ea.AddInsertSymbol(refRg.Top);
							ea.AddStrikethrough(refRg);

							KeyValuePair<string, SourceRange> item = (KeyValuePair<string, SourceRange>)values[i];
							ea.AddCodePreview(refRg.Top, item.Key);
						}
					} else {
						ea.AddStrikethrough(redRange);
					}
				}

			}

			SourceRange asgRg = SourceRange.Empty;
			LanguageElement asgExpr = null;
			// concrete assignment
			if (_Assignment is Assignment) {
				asgExpr = (_Assignment as Assignment).Expression;
				asgRg = _Assignment.Range;
			} else if (_Declaration is InitializedVariable) {
				asgExpr = ((_Declaration as InitializedVariable).Expression);
				asgRg = _Declaration.Range;
			}

			if (asgExpr != null) {
				// Cutting the range at the value's start strikes only the target part, e.g. a = in
				// a = x + 1;.
				asgRg.End = asgExpr.Range.Start;
				ea.AddStrikethrough(asgRg);
				ea.AddBrushStrokeHighlighter(asgExpr.Range);

				// in C# initialized variable has own assignment
				// int i = 0; i = 1; int j = i;
				if (_Assignment is Assignment && _Declaration != null) {
					// With a folded reassignment, the initializer is also part of the value, so it
					// is highlighted and the declaration is struck only up to it; otherwise the
					// whole declaration is struck.
					if (_IsReassignedDeclaration && _Declaration is InitializedVariable) {
						Expression declInitExpression = ((_Declaration as InitializedVariable).Expression);
						ea.AddBrushStrokeHighlighter(declInitExpression.Range);
						ea.AddArrow90(declInitExpression.Range.End);

						SourceRange declarationRangeForDraw = new SourceRange(_Declaration.Range.Start, declInitExpression.Range.Start);
						ea.AddStrikethrough(declarationRangeForDraw);
					} else {
						ea.AddStrikethrough(_Declaration.Range);
					}
				}
			}
		}
		#endregion

		#region GetAvailabilityContextString Suppliers
		private void rpInlineTemp_GetAvailabilityContextString(object sender, GetAvailabilityContextStringEventArgs ea) {
			ea.Context = string.Empty;
			// The context is "1" only when exactly one reference was kept, otherwise empty.
			if (_IsSingleReference)
				ea.Context = "1"; // single reference
		}

		#endregion

		#region LanguageSupported Suppliers
		private void rpInlineTemp_LanguageSupported(LanguageSupportedEventArgs ea) {
			// Language support is looked up by the provider's name.
			ea.Handled = DevExpress.CodeRush.Common.ProductManager.IsLanguageSupported(rpInlineTemp.ProviderName, ea.LanguageID);
		}

		#endregion
	}
}
