/*
 * Implements a refactoring that takes a selection of whole statements, finds an expression used at
 * least twice as a qualifier in them, and rewrites the statements into a With block on that
 * expression; it is offered only for the language ID "Basic". CheckAvailability clears the shared
 * fields and runs GetAvailability, which finds the selected child statements, collects qualifier
 * candidates with occurrence counts, then filters and ranks them. It stores the top candidate in
 * _SelectedReference and shows a submenu when several remain. Apply collects the candidates again
 * and calls CreateWithStatementCore, which binds the target range, deletes each occurrence, hoists
 * unrelated declarations and inserts the generated With text. PreparePreview strikes through the
 * occurrences that Apply would delete.
 */
using System;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor.Core;
using static DevExpress.Refactor.Core.UI;
using DevExpress.Refactor.Diagnostics;
using DevExpress.CodeRush.StructuralParser;
using System.Collections;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.ZenmeRix.TextBuffers;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using CodeRush = DevExpress.CodeRush.Core.CodeRush;

namespace Refactor_WithStatement {
	/// <summary>
	/// Per-run state is kept in the private fields below. InitializeFields clears it on SetUp, on
	/// TearDown, at the start of every availability check and after every Apply, so a value set by
	/// one run lasts until the next of those calls.
	/// </summary>
	public class CreateWithStatementPlugIn : StandardPlugIn {
		/// <summary>
		/// Minimum number of occurrences a candidate text needs to survive FilterElementsByCount;
		/// with 2, an expression used only once in the selection is never offered.
		/// </summary>
		int _MinimalReferencesCount = 2;

		/// <summary>
		/// InitializeComponent must run first, because LoadUserInterfaceText writes to the
		/// components it creates.
		/// </summary>
		public CreateWithStatementPlugIn() {
			InitializeComponent();
			LoadUserInterfaceText();
		}
		#region LoadUserInterfaceText
		/// <summary>
		/// Overwrites the display strings set by the designer for the provider and the action hint
		/// with the CreateWithStatement and SharedText values, so the texts in InitializeComponent
		/// only hold until the constructor finishes.
		/// </summary>
		public void LoadUserInterfaceText() {
			rpCreateWithStatement.Description = CreateWithStatement.Description;
			rpCreateWithStatement.DisplayName = CreateWithStatement.Name;
			actCreateWithStatement.Feature = SharedText.Refactoring;
			actCreateWithStatement.Text = CreateWithStatement.Name;
		}
		#endregion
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

		#region Component Designer generated code
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private Container components = null;
		private ActionHint actCreateWithStatement;
		/// <summary>
		/// InitializeComponent wires this provider's LanguageSupported, CheckAvailability, SetUp,
		/// Apply, PreparePreview and TearDown events to the handlers at the end of the class.
		/// </summary>
		private RefactoringProvider rpCreateWithStatement;

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateWithStatementPlugIn));
			this.actCreateWithStatement = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
			this.rpCreateWithStatement = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.actCreateWithStatement)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpCreateWithStatement)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// actCreateWithStatement
			// 
			this.actCreateWithStatement.Color = Color.Red;
			this.actCreateWithStatement.Feature = null;
			this.actCreateWithStatement.OptionsPath = null;
			this.actCreateWithStatement.ResetDisplayCountOnStartup = false;
			this.actCreateWithStatement.Text = "$Create With Statement";
			// 
			// rpCreateWithStatement
			// 
			this.rpCreateWithStatement.ActionHintText = "";
			this.rpCreateWithStatement.AutoActivate = true;
			this.rpCreateWithStatement.AutoUndo = true;
			this.rpCreateWithStatement.CodeIssueMessage = null;
			this.rpCreateWithStatement.Description = "$Creates With statement";
			this.rpCreateWithStatement.NeedsSelection = false;
			this.rpCreateWithStatement.ProviderName = "Create With Statement";
			this.rpCreateWithStatement.Register = true;
			this.rpCreateWithStatement.SupportsAsyncMode = false;
			this.rpCreateWithStatement.TearDown += new TearDownRefactoringEventHandler(this.rpCreateWithStatement_TearDown);
			this.rpCreateWithStatement.LanguageSupported += new LanguageSupportedEventHandler(this.rpCreateWithStatement_LanguageSupported);
			this.rpCreateWithStatement.Apply += new ApplyRefactoringEventHandler(this.rpCreateWithStatement_Apply);
			this.rpCreateWithStatement.SetUp += new SetUpRefactoringEventHandler(this.rpCreateWithStatement_SetUp);
			this.rpCreateWithStatement.CheckAvailability += new CheckAvailabilityEventHandler(this.rpCreateWithStatement_CheckAvailability);
			this.rpCreateWithStatement.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpCreateWithStatement_ShowPreview);
			((System.ComponentModel.ISupportInitialize)(this.actCreateWithStatement)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpCreateWithStatement)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion

		#region Private fields
		/// <summary>
		/// Start point of the element where the replaced range begins, cloned by
		/// SaveFirstElementStartPoint whenever GetSelectedNodesRange runs.
		/// </summary>
		SourcePoint _FirstSelectedElementStart;
		/// <summary>
		/// Active element for the current Apply. It is set only in rpCreateWithStatement_Apply and
		/// read by CreateWithStatementCore and GetSelectedNodesRange, so it is null during
		/// availability checks and preview.
		/// </summary>
		LanguageElement _ActiveElement = null;
		/// <summary>
		/// Range that the generated With text replaces. It is a clone bound to the document, so its
		/// ends follow the deletions made before the replacement; RemoveBindings unbinds it again.
		/// </summary>
		SourceRange _SelectedNodesRange;
		/// <summary>
		/// Candidate text the refactoring targets: the top-ranked one from GetAvailability, or the
		/// submenu item picked in Apply or preview; empty means nothing is chosen.
		/// </summary>
		string _SelectedReference;
		/// <summary>
		/// When true, AddReferenceExpression accepts only candidates whose qualifier chain reaches
		/// a member access expression.
		/// </summary>
		bool _AreNodesInsideWith = false;
		#endregion
		#region AreValidElements
		/// <summary>
		/// Filters out candidates below _MinimalReferencesCount and sorts the rest in place, so the
		/// caller's lists change. The elements count as valid when at least one candidate remains
		/// and the two parallel lists still have equal length.
		/// </summary>
		private bool AreValidElements(ArrayList selectedElements, ArrayList elementsCount) {
			if (selectedElements == null || elementsCount == null)
				return false;
			GetValidElements(selectedElements, elementsCount);
			if (selectedElements.Count < 1 || selectedElements.Count != elementsCount.Count)
				return false;
			return true;
		}
		#endregion
		#region AreValidSelectedNodes
		/// <summary>
		/// Rejects a selection that holds a member access expression failing
		/// IsValidMemberAccessExpression outside nested With blocks. It also rejects a With
		/// statement whose body already uses one of the candidate texts as a qualifier. As a side
		/// effect it sets _AreNodesInsideWith when any selected node has a With ancestor. A null or
		/// empty node collection is invalid.
		/// </summary>
		private bool AreValidSelectedNodes(LanguageElementCollection nodes, ArrayList selectedElements) {
			if (nodes == null || nodes.Count == 0 || selectedElements == null)
				return false;
			NodeList list = new NodeList();
			list.AddRange(nodes);
			if (MemberAccessExpressionExist(list))
				return false;
			for (int i = 0; i < nodes.Count; i++) {
				LanguageElement element = nodes[i];
				if (element == null)
					continue;
				if (element is With && WithNodeContainsSelectedElement(element.Nodes, selectedElements))
					return false;
				if (element.GetParent(LanguageElementType.With) != null)
					_AreNodesInsideWith = true;
			}
			return true;
		}
		/// <summary>
		/// Any node that is not a MemberAccessExpression passes. A member access passes only when
		/// it is the qualifier of its IHasQualifier parent and that parent's qualifier chain
		/// reaches an IMemberAccessExpression.
		/// </summary>
		private bool IsValidMemberAccessExpression(LanguageElement node) {
			MemberAccessExpression memberAccessExpression = node as MemberAccessExpression;
			if (memberAccessExpression == null)
				return true;
			IHasQualifier hasQualifier = memberAccessExpression.Parent as IHasQualifier;
			if (hasQualifier == null)
				return false;
			return hasQualifier.Qualifier == memberAccessExpression && HasTopMemberAcessSource(hasQualifier);
		}
		/// <summary>
		/// Walks the qualifier chain starting at element.Qualifier, following each IHasQualifier
		/// link, and returns true at the first IMemberAccessExpression. It returns false when the
		/// chain ends at an expression without a qualifier, or when element is null.
		/// </summary>
		private bool HasTopMemberAcessSource(IHasQualifier element) {
			if (element == null)
				return false;
			Expression expression = element.Qualifier;
			while(expression != null) {
				IMemberAccessExpression memberExpression = expression as IMemberAccessExpression;
				if (memberExpression != null)
					return true;
				IHasQualifier hasQualifier = expression as IHasQualifier;
				if (hasQualifier != null)
					expression = hasQualifier.Qualifier;
				else
					expression = null;
			}
			return false;
		}
		/// <summary>
		/// Depth-first search over Nodes and DetailNodes for a member access expression that fails
		/// IsValidMemberAccessExpression. With statements are skipped together with their whole
		/// subtrees, so member accesses inside a nested With never cause a rejection.
		/// </summary>
		private bool MemberAccessExpressionExist(NodeList nodes) {
			if (nodes == null)
				return false;
			for (int i = 0; i < nodes.Count; i++) {
				LanguageElement element = (LanguageElement)nodes[i];
				if (element is With)
					continue;
				if (!IsValidMemberAccessExpression(element))
					return true;
				if (MemberAccessExpressionExist(element.Nodes))
					return true;
				if (MemberAccessExpressionExist(element.DetailNodes))
					return true;
			}
			return false;
		}
		#endregion
		#region IsValidElementReferenceExpression
		/// <summary>
		/// Accepts exp only when it is its parent's qualifier. When the parent's qualifier is a
		/// MethodReferenceExpression, that reference's own qualifier is compared with exp instead.
		/// </summary>
		private bool IsValidElementReferenceExpression(ElementReferenceExpression exp) {
			if (exp == null)
				return false;
			IHasQualifier parent = exp.Parent as IHasQualifier;
			if (parent == null)
				return false;

			Expression qualifier = parent.Qualifier;
			if (qualifier == null)
				return false;
			if (qualifier is MethodReferenceExpression)
				qualifier = (qualifier as MethodReferenceExpression).Qualifier;
			if (qualifier != exp)
				return false;
			return true;
		}
		#endregion
		#region NodesContainsSelectedElement
		/// <summary>
		/// Recursive search through Nodes and DetailNodes for an element whose Name equals
		/// elementName and which ValidWithExpressionCandidate accepts as its parent's qualifier; an
		/// empty name matches nothing.
		/// </summary>
		private bool NodesContainsSelectedElement(NodeList nodes, string elementName) {
			if (nodes == null || nodes.Count == 0 || CodeRush.StrUtil.IsNullOrEmpty(elementName))
				return false;
			for (int i = 0; i < nodes.Count; i++) {
				LanguageElement element = (LanguageElement)nodes[i];
				if (element.Name == elementName && ValidWithExpressionCandidate(element, element.Parent))
					return true;
				if (NodesContainsSelectedElement(element.Nodes, elementName))
					return true;
				if (NodesContainsSelectedElement(element.DetailNodes, elementName))
					return true;
			}
			return false;
		}
		/// <summary>
		/// True when NodesContainsSelectedElement finds any candidate text from selectedElements
		/// inside nodes; AreValidSelectedNodes calls it on a With statement's children.
		/// </summary>
		private bool WithNodeContainsSelectedElement(NodeList nodes, ArrayList selectedElements) {
			if (nodes == null || nodes.Count == 0 || selectedElements == null || selectedElements.Count == 0)
				return false;
			for (int i = 0; i < selectedElements.Count; i++) {
				string elementName = (string)selectedElements[i];
				if (NodesContainsSelectedElement(nodes, elementName))
					return true;
			}
			return false;
		}
		#endregion
		#region ReferencedElementsExistOutsideOfSelection
		/// <summary>
		/// Checks only the top-level selected nodes that are Variable declarations whose subtree
		/// mentions the reference. ExtractDeclarationsFromNodes leaves such declarations inside the
		/// generated block. So any reference to the variable in the enclosing method or accessor
		/// that starts after the selection end makes the refactoring unavailable.
		/// </summary>
		private bool ReferencedElementsExistOutsideOfSelection(LanguageElementCollection nodes, SourceRange selectionRange, string referenceName) {
			if (nodes == null)
				return false;
			SourcePoint selectionEnd = selectionRange.End;
			for (int i = 0; i < nodes.Count; i++) {
				Variable localeVariable = nodes[i] as Variable;
				if (localeVariable != null && MemberAccessExpressionPresent(localeVariable, referenceName)) {
					LanguageElement parent = localeVariable.GetParentMethodOrAccessor();
					IElementCollection coll = localeVariable.FindAllReferences(parent);
					if (coll != null) {
						foreach (IElement element in coll) {
							LanguageElement langElement = element.ToLanguageElement();
							if (langElement != null && langElement.Range.Start > selectionEnd)
								return true;
						}
					}
				}
			}
			return false;
		}
		#endregion
		#region ContainsInnerWithStatement
		/// <summary>
		/// Applies only to a reference that begins with a dot. For such a reference, any With
		/// statement among the selected nodes or their Nodes descendants makes this return true;
		/// DetailNodes are not searched.
		/// </summary>
		private bool ContainsInnerWithStatement(LanguageElementCollection selectedNodes, string selectedReference) {
			if (selectedNodes == null || selectedReference == null)
				return false;
			if (!selectedReference.StartsWith("."))
				return false;
			foreach (LanguageElement element in selectedNodes) {
				if (element is With)
					return true;
				LanguageElementCollection nodes = new LanguageElementCollection();
				nodes.AddRange(element.Nodes);
				if (ContainsInnerWithStatement(nodes, selectedReference))
					return true;
			}
			return false;
		}
		#endregion
		#region SetupDisplayName
		/// <summary>
		/// With a single candidate, the menu shows the refactoring name, a colon and the reference
		/// (for Foo.Bar, the name followed by ": Foo.Bar"), while the hint shows only the name.
		/// </summary>
		private void SetupDisplayName(CheckAvailabilityEventArgs ea, string reference) {
			if (ea == null || reference == string.Empty)
				return;
			string name = string.Format("{0}: {1}", CreateWithStatement.Name, reference);
			ea.MenuCaption = name;
			ea.HintCaption = CreateWithStatement.Name;
		}
		#endregion
		#region IsParentScopeValid
		/// <summary>
		/// Accepts methods, properties, property and event accessors, anonymous methods and
		/// lambdas. Any other non-null scope is valid only when LiteModelUtils reports it as being
		/// in JavaScript.
		/// </summary>
		bool IsParentScopeValid(LanguageElement scope) {
			if (scope == null)
				return false;
			switch(scope.ElementType) {
				case LanguageElementType.Method:
				case LanguageElementType.Property:
				case LanguageElementType.PropertyAccessor:
				case LanguageElementType.EventAccessor:
				case LanguageElementType.AnonymousMethodExpression:
				case LanguageElementType.LambdaExpression:
					return true;
			}
			return LiteModelUtils.InJavaScript(scope);
		}
		#endregion
		#region IsInSameScope
		/// <summary>
		/// Every element must resolve through GetParentScope to the same scope object as the first
		/// one; an empty sequence counts as one scope.
		/// </summary>
		private bool IsInSameScope(IEnumerable<LanguageElement> nodes) {
			if (nodes == null)
				return false;
			LanguageElement parentScope = null;
			foreach (LanguageElement element in nodes) {
				LanguageElement scope = GetParentScope(element);
				if (parentScope == null)
					parentScope = scope;
				else if (scope != parentScope)
					return false;
			}
			return true;
		}
		#endregion
		#region GetAvailability
		/// <summary>
		/// Order matters here. The selected nodes are found first and candidates are collected from
		/// them. AreValidElements then filters and sorts the candidates in place, and only after
		/// that is the first entry the preferred reference, kept in _SelectedReference for preview
		/// and Apply.
		/// </summary>
		RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
			RefactoringContext refContext = new RefactoringContext(ea);

			LanguageElement active = GetActiveElement(refContext.Element, refContext.Selection);
			if (active == null)
				return RefactoringAvailability.NotAvailable;

			TextView view = refContext.View;
			if (view == null)
				return RefactoringAvailability.NotAvailable;
			TextViewSelection selection = view.Selection;
			if (selection == null || !selection.Exists)
				return RefactoringAvailability.NotAvailable;
			SourceRange selectionRange = selection.LogicalRange;
			// A selection that covers a whole method or accessor, with both of its ends inside, is
			// not offered.
			if (active is Method || active is PropertyAccessor || active is EventAccessor)
				if (selectionRange.Contains(active.Range.Start) && selectionRange.Contains(active.Range.End))
					return RefactoringAvailability.NotAvailable;
			
			LanguageElement parentScope = GetParentScope(active);
			if (!IsParentScopeValid(parentScope))
				return RefactoringAvailability.NotAvailable;

			// Must be set before GetSelectedElements, because AddReferenceExpression reads it
			// while collecting candidates.
			_AreNodesInsideWith = active.GetParent(LanguageElementType.With) != null;

			LanguageElementCollection nodes = GetSelectedNodes(active, selectionRange);
			if (nodes == null || nodes.Count == 0)
				return RefactoringAvailability.NotAvailable;
	
			ArrayList selectedElements = new ArrayList();
			ArrayList elementsCount = new ArrayList();
			List<LanguageElement> elements = new List<LanguageElement>();
			GetSelectedElements(active, nodes, elements, out selectedElements, out elementsCount);
			if (selectedElements == null || selectedElements.Count == 0)
				return RefactoringAvailability.NotAvailable;
			if (!IsInSameScope(elements))
				return RefactoringAvailability.NotAvailable;
			if (!AreValidSelectedNodes(nodes, selectedElements))
				return RefactoringAvailability.NotAvailable;
			if (selectedElements.Count != elementsCount.Count)
				return RefactoringAvailability.NotAvailable;
			if (AreValidElements(selectedElements, elementsCount)) {
				string reference = GetFirstReference(selectedElements);
				_SelectedReference = reference;
				// This check and the With check below use the top-ranked candidate, even when
				// several candidates are offered in the submenu.
				if (ReferencedElementsExistOutsideOfSelection(nodes, selectionRange, reference))
					return RefactoringAvailability.NotAvailable;
				if (ContainsInnerWithStatement(nodes, _SelectedReference))
					return RefactoringAvailability.NotAvailable;
				// When several ranked candidates remain, each becomes a submenu item named by its
				// text; Apply and the preview read it back as SelectedSubMenuItem.Name.
				if (selectedElements.Count > 1) {
					for (int i = 0; i < selectedElements.Count; i++) {
						string menuItem = selectedElements[i] as string;
						if (menuItem == null || menuItem == string.Empty)
							continue;
						ea.AddSubMenuItem(menuItem);
					}
				} else {
					SetupDisplayName(ea, reference);
				}
				return RefactoringAvailability.Available;
			}
			return RefactoringAvailability.NotAvailable;
		}
		#endregion
		#region AddNodeToList
		/// <summary>
		/// Takes the range of node only when its document text equals the reference exactly and,
		/// for an ElementReferenceExpression, when it is used as a qualifier. If node sits in a
		/// method call whose text begins with the reference, the call's parent must have node as
		/// its qualifier, and the whole call range is taken instead.
		/// </summary>
		private void AddNodeToList(ArrayList list, LanguageElement node, TextDocument document, string reference, bool bindToCode, bool removePointerAccessOperator) {
			if (list == null || node == null || document == null || reference == string.Empty)
				return;
			if (document.GetText(node.Range) == reference) {
				ElementReferenceExpression elRef = node as ElementReferenceExpression;
				if (elRef != null && !IsValidElementReferenceExpression(elRef as ElementReferenceExpression))
					return;
				LanguageElement parent = node.Parent;
				SourceRange range = node.Range;
				MethodCallExpression methodCall = parent as MethodCallExpression;
				if (methodCall != null && document.GetText(methodCall.Range).StartsWith(reference)) {
					IHasQualifier parentQualifier = methodCall.Parent as IHasQualifier;
					if (parentQualifier == null || parentQualifier.Qualifier != node) // Skip 'Foo2' in 'Foo2(Foo2.Bar)'
						return;
					range = methodCall.Range; // Update expression to 'Foo.Call()' with 'MethodReferenceExpression.ElementReferenceExpression'
				}
				// In JavaScript the range grows by one character past the reference's end; for Foo
				// in Foo.Bar the range covers Foo and the following dot, which leaves Bar after
				// deletion.
				if (removePointerAccessOperator)
					range = new SourceRange(range.Start.Line, range.Start.Offset, range.End.Line, range.End.Offset + 1);
				// Bound ranges follow later edits, so each range stays correct while the other
				// deletions shift the text.
				if (bindToCode)
					range.BindToCode(document);
				list.Add(range); // Save all succes references ranges
			}
		}
		
		/// <summary>
		/// Scans node's children and detail children but not node itself;
		/// CollectReferencesFromNodes passes each selected statement here.
		/// </summary>
		private void GetReferenceRangesFromNode(ArrayList list, LanguageElement node, TextDocument document, string reference, bool bindToCode, bool removePointerAccessOperator) {
			if (list == null || node == null || document == null || reference == string.Empty)
				return;
			GetReferenceRangesFromNodes(list, node.Nodes, document, reference, bindToCode, removePointerAccessOperator);
			GetReferenceRangesFromNodes(list, node.DetailNodes, document, reference, bindToCode, removePointerAccessOperator);
		}
				
		/// <summary>
		/// Only an expression exactly one level below an expression parent is tested as an
		/// occurrence, which matches the level rule in ValidWithExpressionCandidate. Every node is
		/// still descended into, so nested occurrences are found too.
		/// </summary>
		private void GetReferenceRangesFromNodes(ArrayList list, NodeList nodeList, TextDocument document, string reference, bool bindToCode, bool removePointerAccessOperator) {
			if (list == null || nodeList == null || document == null || reference == null)
				return;
			for (int i = 0; i < nodeList.Count; i++) {
				LanguageElement node = nodeList[i] as LanguageElement;
				if (node == null)
					continue;
				LanguageElement parent = node.Parent;
				if (node is Expression && parent != null && parent is Expression && (node as Expression).Level == (parent as Expression).Level - 1)
					AddNodeToList(list, node, document, reference, bindToCode, removePointerAccessOperator);
				GetReferenceRangesFromNode(list, node, document, reference, bindToCode, removePointerAccessOperator);
			}
		}
		#endregion
		#region IsSelectionContainOtherElements
		/// <summary>
		/// Returns true when non-whitespace text lies between the selection start and the active
		/// element's start, or between the element's end and the selection end. An element that
		/// extends past the selection on both sides returns false without any text being read.
		/// </summary>
		private bool IsSelectionContainOtherElements(LanguageElement active, SourceRange selection) {
			if (active == null || selection.IsEmpty)
				return false;
			TextDocument document = CodeRush.Documents.ActiveTextDocument;
			if (document == null)
				return false;
			SourceRange activeRange = active.Range;
			SourceRange leftRange = new SourceRange(selection.Start, activeRange.Start);
			SourceRange rightRange = new SourceRange(activeRange.End, selection.End);
			if (activeRange.Start < selection.Start && activeRange.End > selection.End)
				return false;
			string leftText = document.GetText(leftRange);
			string rightText = document.GetText(rightRange);
			if (leftText.Trim() != string.Empty || rightText.Trim() != string.Empty)
				return true;
			return false;
		}
		#endregion
		#region GetParentScope
		/// <summary>
		/// The element itself qualifies only when it is a method, property, property accessor or
		/// anonymous method. Otherwise it climbs to the nearest such ancestor or script scope
		/// element. Reaching the tree root, or a source file that is not a global script scope,
		/// gives null.
		/// </summary>
		private LanguageElement GetParentScope(LanguageElement scope) {
			if (scope == null)
				return null;
			if (scope is Method || scope is Property || scope is PropertyAccessor || scope is AnonymousMethodExpression)
				return scope;
			do {
				scope = scope.Parent;
				if (scope == null)
					return null;
				if (scope is SourceFile && !ScriptScopeModel.IsGlobalScopeElement(scope))
					return null;
			} while (!(scope is Method || scope is Property || scope is PropertyAccessor || scope is AnonymousMethodExpression || ScriptScopeModel.IsScopeElement(scope)));
			return scope;
		}
		#endregion
		#region GetParentingStatementParent
		/// <summary>
		/// Finds the container whose direct children GetSelectedNodes matches against the
		/// selection. If the active element is a container and the selection adds only whitespace,
		/// an exact range match returns its parent, making the element one selected node; otherwise
		/// the element itself is returned so its children are matched. All other cases climb to the
		/// nearest container, with null at a non-global source file.
		/// </summary>
		private LanguageElement GetParentingStatementParent(LanguageElement active, SourceRange selection) {
			if (active == null || selection.IsEmpty)
				return null;
			LanguageElement parent = active;
			if (parent is ParentingStatement || parent is Method || parent is Property || parent is PropertyAccessor || parent is AnonymousMethodExpression || ScriptScopeModel.IsScopeElement(parent)) {
				if (!IsSelectionContainOtherElements(active, selection)) {
					if (active.Range == selection.LogicalRange)
						return active.Parent;
					return parent;
				}
			}
			do {
				parent = parent.Parent;
				if (parent == null)
					return null;
				if (parent is SourceFile && !ScriptScopeModel.IsGlobalScopeElement(parent))
					return null;
			} while (!(parent is ParentingStatement || parent is Method || parent is Property || parent is PropertyAccessor || parent is AnonymousMethodExpression || ScriptScopeModel.IsScopeElement(parent)));
			return parent;
		}
		#endregion
		#region GetSelectedNodes
		/// <summary>
		/// Collects the container's direct children that lie fully inside the selection. An empty
		/// selection or a null active element gives an empty collection, while a missing container
		/// or any child crossing a selection edge gives null. A selection covering the second and
		/// third of four statements yields those two, but one ending inside the third yields null.
		/// </summary>
		private LanguageElementCollection GetSelectedNodes(LanguageElement active, SourceRange selection) {
			LanguageElementCollection nodesCollection = new LanguageElementCollection();
			if (active == null || selection.IsEmpty)
				return nodesCollection;
			LanguageElement parent = GetParentingStatementParent(active, selection);
			if (parent == null)
				return null;
			for (int i = 0; i < parent.NodeCount; i++) {
				LanguageElement node = parent.Nodes[i] as LanguageElement;
				if (node == null)
					continue;
				SourcePoint start = node.Range.Start;
				SourcePoint end = node.Range.End;
				if (selection.Contains(start) && selection.Contains(end))
					nodesCollection.Add(node);
				if (selection.Contains(start) && !selection.Contains(end) || !selection.Contains(start) && selection.Contains(end))
					return null;
			}
			return nodesCollection;
		}
		#endregion
		#region CollectReferencesFromNodes
		/// <summary>
		/// Returns the occurrence ranges of reference in the given statements, in tree order.
		/// bindToCode is true when the ranges are about to be deleted and false for the preview.
		/// </summary>
		private ArrayList CollectReferencesFromNodes(LanguageElementCollection nodes, TextDocument document, string reference, bool bindToCode, bool removePointerAccessOperator) {
			ArrayList list = new ArrayList();
			if (nodes == null || document == null || reference == string.Empty)
				return list;
			for (int i = 0; i < nodes.Count; i++) {
				LanguageElement node = nodes[i];
				if (node != null)
					GetReferenceRangesFromNode(list, node, document, reference, bindToCode, removePointerAccessOperator);
			}
			return list;
		}
		#endregion
		#region IsValidExpressionType
		/// <summary>
		/// This and indexer expressions pass without being resolved. Any other expression is
		/// resolved with a SourceTreeResolver and rejected when its first declaration is a class or
		/// an enumeration, so type names are not offered.
		/// </summary>
		private bool IsValidExpressionType(Expression node) {
			if (node == null)
				return false;
			if (node is ThisReferenceExpression)
				return true;
			if (node is IndexerExpression)
				return true;
			SourceTreeResolver resolver = new SourceTreeResolver(new SourceTreeResolverOptions());
			IElement declaration = resolver.FindFirstDeclaration(node);
			if (declaration is IClassElement || declaration is IEnumerationElement)
				return false;
			return true;
		}
		#endregion
		#region AddReferenceExpression
		/// <summary>
		/// Filters one qualifier candidate and records it. Method references inside calls, type
		/// references, nested calls and member access expressions are skipped. An element reference
		/// under an indexer is replaced by the indexer, and inside a With only candidates whose
		/// qualifier chain reaches a member access are kept. Each range is recorded once, then its
		/// text is counted: two occurrences of Foo.Bar in different places give one entry with
		/// count 2.
		/// </summary>
		private void AddReferenceExpression(LanguageElement node, List<LanguageElement> elements, LanguageElement parent, SourceRangeCollection usedRanges, ArrayList selectedElements, ArrayList elementsCount) {
			if (node == null || parent == null || selectedElements == null || elementsCount == null)
				return;
			if (node is MethodReferenceExpression && parent is MethodCallExpression) // Selected in new parent part of expression 'Foo2(Foo2.Bar)'
				return;
			if (node is ElementReferenceExpression && parent is IndexerExpression)
				node = parent;
			if (node is TypeReferenceExpression || parent is TypeReferenceExpression)
				return;
			if (node is MethodCallExpression && parent is MethodCallExpression)
				return;
			if (node is MemberAccessExpression)
				return;
			if (_AreNodesInsideWith && !HasTopMemberAcessSource(node as IHasQualifier))
				return;
			if (!IsValidExpressionType((Expression)node))
				return;
			TextDocument document = CodeRush.Documents.ActiveTextDocument;
			if (document == null)
				return;
			SourceRange range = node.Range;
			if (usedRanges.Contains(range))
				return;
			usedRanges.Add(range);
			if (!elements.Contains(node))
				elements.Add(node);
			string text = document.GetText(range);
			if (!selectedElements.Contains(text)) {
				selectedElements.Add(text);
				elementsCount.Add(1);
			} else {
				// selectedElements and elementsCount are parallel lists: the count for a text sits
				// at the same index as the text.
				int position = selectedElements.IndexOf(text);
				if (position < elementsCount.Count)
					elementsCount[position] = (int)elementsCount[position] + 1;
			}
		}
		
		/// <summary>
		/// A candidate is an expression exactly one level below an IHasQualifier expression parent
		/// that uses it as its qualifier. Unless the candidate is this, its declaration must not be
		/// a type, nor a namespace that IsMyNamespace accepts.
		/// </summary>
		private bool ValidWithExpressionCandidate(LanguageElement element, LanguageElement parent) {
			if (element == null || parent == null)
				return false;
			if (!(element is Expression))
				return false;
			if (!(parent is Expression))
				return false;
			if (!(parent is IHasQualifier))
				return false;
			Expression elementExpr = (Expression)element;
			if (elementExpr.Level != ((Expression)parent).Level - 1 || ((IHasQualifier)parent).Qualifier != element)
				return false;
			if (!(elementExpr is ThisReferenceExpression)) { // Don't add wrong expressions
				IElement declaration = ((LanguageElement)elementExpr).GetDeclaration();
				if (declaration is ITypeElement)
					return false;
				if (IsMyNamespace(declaration as INamespaceElement))
					return false;
			}
			return true;
		}
		/// <summary>
		/// Matches, ignoring case, a namespace named My whose parent namespace is absent or has the
		/// same name as the project's root namespace; a namespace whose project is not a
		/// ProjectElement never matches.
		/// </summary>
		bool IsMyNamespace(INamespaceElement nsp) {
			if (nsp == null)
				return false;
			ProjectElement project = nsp.Project as ProjectElement;
			if (project == null)
				return false;
			string rootNamespace = project.RootNamespace;
			INamespaceElement parenNamespace = nsp.ParentNamespace;
			return string.Compare(nsp.Name, "My", true) == 0 && (parenNamespace == null || string.Compare(parenNamespace.Name, rootNamespace, true) == 0);
		}
		#endregion
		#region AddReferenceWithParents
		/// <summary>
		/// Starts at a leaf expression and walks up through expression parents that have
		/// qualifiers, offering each link that ValidWithExpressionCandidate accepts. In a chain
		/// like Bar.Foo.Name the walk can offer Bar and then Bar.Foo, each being the qualifier of
		/// the next link. It stops at the first parent that is not an expression with a qualifier.
		/// </summary>
		private void AddReferenceWithParents(LanguageElement node, List<LanguageElement> elements, SourceRangeCollection usedRanges, ArrayList selectedElements, ArrayList elementsCount) {
			if (node == null || selectedElements == null || elementsCount == null || elements == null)
				return;
			Expression baseExpr = node as Expression;
			if (baseExpr == null)
				return;
			Expression parentExpr = baseExpr.Parent as Expression;
			if (parentExpr == null || !(parentExpr is IHasQualifier))
				return;
			if (ValidWithExpressionCandidate(baseExpr, parentExpr))
				AddReferenceExpression(baseExpr, elements, parentExpr, usedRanges, selectedElements, elementsCount);
			do {
				if (parentExpr == null)
					break;
				Expression grandPaEexpr = parentExpr.Parent as Expression;
				if (grandPaEexpr == null || !(grandPaEexpr is IHasQualifier))
					break;
				if (ValidWithExpressionCandidate(parentExpr, grandPaEexpr))
					AddReferenceExpression(parentExpr, elements, grandPaEexpr, usedRanges, selectedElements, elementsCount);
				parentExpr = parentExpr.Parent as Expression;
			} while(parentExpr is Expression);
		}
		#endregion
		#region FilterElementsByCount
		/// <summary>
		/// Removes, in place and from both lists together, every entry whose count is below
		/// _MinimalReferencesCount. After each removal, i and count step back so that the entry
		/// shifted into slot i is checked too. Counts 3, 1, 2 leave 3, 2.
		/// </summary>
		private void FilterElementsByCount(ArrayList selectedElements, ArrayList elementsCount) {
			if (selectedElements == null || elementsCount == null)
				return;
			int count = elementsCount.Count;
			for (int i = 0; i < count; i++) {
				if ((int)elementsCount[i] < _MinimalReferencesCount && elementsCount.Count > i && selectedElements.Count > i) {
					elementsCount.RemoveAt(i);
					selectedElements.RemoveAt(i);
					count--;
					i--;
				}
			}
		}
		#endregion
		#region SortElementsByCount
		/// <summary>
		/// Swaps the entries at j - 1 and j in both lists; count1 and count2 are the old counts at
		/// j - 1 and j.
		/// </summary>
		private void SwapElements(ArrayList selectedElements, ArrayList elementsCount, int j, int count1, int count2) {
			elementsCount[j] = count1;
			elementsCount[j - 1] = count2;
			if (j < selectedElements.Count) {
				string temp = (string)selectedElements[j];
				selectedElements[j] = selectedElements[j - 1];
				selectedElements[j - 1] = temp;
			}
		}
		/// <summary>
		/// Bubble sort into descending count, with equal counts ordered longer text first. If Foo
		/// and Foo.Bar are both seen twice, the order becomes Foo.Bar then Foo, so the longer
		/// shared qualifier becomes the default reference.
		/// </summary>
		private void SortElementsByCount(ArrayList selectedElements, ArrayList elementsCount) {
			if (selectedElements == null || elementsCount == null)
				return;
			for (int i = 0; i < elementsCount.Count - 1; i++) {
				for (int j = 1; j < elementsCount.Count; j++) {
					int count1 = (int)elementsCount[j - 1];
					int count2 = (int)elementsCount[j];
					if (count1 < count2)
						SwapElements(selectedElements, elementsCount, j, count1, count2);
					else if (count1 == count2) {
						string str1 = (string)selectedElements[j - 1];
						string str2 = (string)selectedElements[j];
						if (str1.Length < str2.Length)
							SwapElements(selectedElements, elementsCount, j, count1, count2);
					}
				}
			}
		}
		#endregion
		#region GetReferencesRecursive
		/// <summary>
		/// Descends through Nodes and DetailNodes and hands each leaf expression, one with neither
		/// kind of child, to AddReferenceWithParents; candidates are therefore always found by
		/// walking up from leaves.
		/// </summary>
		private void GetReferencesRecursive(LanguageElement node, List<LanguageElement> elements, SourceRangeCollection usedRanges, ArrayList selectedElements, ArrayList elementsCount) {
			if (node == null || selectedElements == null || elementsCount == null || elements == null)
				return;
			int nodeCount = node.NodeCount;
			int detailNodeCount = node.DetailNodeCount;
			if (nodeCount == 0 && detailNodeCount == 0 && node is Expression) {
				AddReferenceWithParents(node, elements, usedRanges, selectedElements, elementsCount);
				return;
			}
			for (int i = 0; i < nodeCount; i++) {
				LanguageElement childNode = node.Nodes[i] as LanguageElement;
				GetReferencesRecursive(childNode, elements, usedRanges, selectedElements, elementsCount);
			}
			for (int i = 0; i < detailNodeCount; i++) {
				LanguageElement childNode = node.DetailNodes[i] as LanguageElement;
				GetReferencesRecursive(childNode, elements, usedRanges, selectedElements, elementsCount);
			}
		}
		#endregion
		#region GetElementReferences
		/// <summary>
		/// All selected nodes share one usedRanges collection, so a range reached from more than
		/// one leaf is counted only once.
		/// </summary>
		private void GetElementReferences(LanguageElementCollection nodes, List<LanguageElement> elements, ArrayList selectedElements, ArrayList elementsCount) {
			if (nodes == null || nodes.Count == 0 || elements == null)
				return;
			SourceRangeCollection rangesCollection = new SourceRangeCollection(); // to avoid duplicate count of inner references for selection: 'Bar.Foo.Method().Name'
			for (int i = 0; i < nodes.Count; i++) {
				LanguageElement node = nodes[i];
				if (node != null)
				   GetReferencesRecursive(node, elements, rangesCollection, selectedElements, elementsCount);
			}
		}
		#endregion
		#region GetSelectedElements
		/// <summary>
		/// Overload for callers that do not need the candidate expression elements themselves.
		/// </summary>
		private void GetSelectedElements(LanguageElement active, LanguageElementCollection nodes, out ArrayList selectedElements, out ArrayList elementsCount) {
			List<LanguageElement> elements = new List<LanguageElement>();
			GetSelectedElements(active, nodes, elements, out selectedElements, out elementsCount);
		}
		/// <summary>
		/// Always assigns new lists to both out parameters, replacing whatever the caller passed
		/// in; they stay empty when the active element is null or there are no nodes.
		/// </summary>
		private void GetSelectedElements(LanguageElement active, LanguageElementCollection nodes, List<LanguageElement> elements, out ArrayList selectedElements, out ArrayList elementsCount) {
			selectedElements = new ArrayList();
			elementsCount = new ArrayList();
			if (active == null || nodes == null || nodes.Count == 0)
				return;
			GetElementReferences(nodes, elements, selectedElements, elementsCount);
		}
		#endregion
		#region GetValidElements
		/// <summary>
		/// Filtering comes before sorting, so the first entry is the most frequent remaining
		/// candidate.
		/// </summary>
		private void GetValidElements(ArrayList selectedElements, ArrayList elementsCount) {
			if (selectedElements == null || elementsCount == null)
				return;
			FilterElementsByCount(selectedElements, elementsCount);
			SortElementsByCount(selectedElements, elementsCount);
		}
		#endregion
		#region GetActiveElement
		/// <summary>
		/// Gets appropriate element for selection.
		/// For instance for switch-case statement selection element will return switch statement for simplicity.
		/// </summary>
		private LanguageElement GetActiveElement(LanguageElement element, TextViewSelection selection) {
			if (element == null || selection == null)
				return null;
			SourceRange logicalRange = selection.LogicalRange;
			// A Case is retargeted to its switch only when the selection's logical end equals the
			// switch's logical end.
			if (element is Case) {
				LanguageElement switchElement = element.Parent;
				if (switchElement.Range.LogicalRange.End == logicalRange.End)
					return switchElement;
			}
			return element;
		}
		#endregion
		#region ElementContainsReference
		/// <summary>
		/// Recursively compares each node's ToString text with _SelectedReference, through Nodes
		/// and DetailNodes.
		/// </summary>
		private bool ElementContainsReference(NodeList nodes) {
			if (nodes == null || nodes.Count == 0)
				return false;
			for (int i = 0; i < nodes.Count; i++) {
				LanguageElement node = (LanguageElement)nodes[i];
				if (node == null)
					continue;

				if (node.ToString() == _SelectedReference)
					return true;
				if (ElementContainsReference(node))
					return true;
			}
			return false;
		}
		private bool ElementContainsReference(LanguageElement element) {
			if (element == null)
				return false;
			return ElementContainsReference(element.Nodes) || ElementContainsReference(element.DetailNodes);
		}
		#endregion
		#region NodesAreEqual
		/// <summary>
		/// Compares ranges pairwise in order; collections of different sizes are unequal.
		/// </summary>
		private bool NodesAreEqual(NodeList activeElementNodes, LanguageElementCollection elements) {
			if (activeElementNodes == null || elements == null)
				return false;
			if (activeElementNodes.Count != elements.Count)
				return false;
			for (int i = 0; i < elements.Count; i++) {
				LanguageElement element = activeElementNodes[i] as LanguageElement;
				LanguageElement element2 = elements[i];
				if (element.Range != element2.Range)
					return false;
			}
			return true;
		}
		#endregion
		#region GetSelectedNodesRange
		/// <summary>
		/// Picks the text range the With replaces. If the active element is a parenting statement
		/// not among the listed kinds and the selected nodes are exactly its children, the whole
		/// statement is replaced. A Case is widened to its switch. Otherwise the range runs from
		/// the first selected node's start to the last one's end. Each branch records the start
		/// point; null or empty input gives SourceRange.Empty.
		/// </summary>
		private SourceRange GetSelectedNodesRange(LanguageElementCollection elements) {
			if (elements == null)
				return SourceRange.Empty;
			int elementsCount = elements.Count;
			if (elementsCount == 0)
				return SourceRange.Empty;
			if (_ActiveElement is ParentingStatement && !(_ActiveElement is Accessor) && !(_ActiveElement is UsingStatement)
				&& !(_ActiveElement is For) && !(_ActiveElement is ForEach) && !(_ActiveElement is Try) && !(_ActiveElement is Else)
				&& !(_ActiveElement is With) && !(_ActiveElement is If) && !(_ActiveElement is Finally) && !(_ActiveElement is Catch)
				&& !(_ActiveElement is Try) && NodesAreEqual(_ActiveElement.Nodes, elements)) {
				SaveFirstElementStartPoint(_ActiveElement);
				return _ActiveElement.Range;
			}
			if (_ActiveElement is Case) { // Retarget for ParentingStatement part of selection
				LanguageElement elem = _ActiveElement.GetParent(LanguageElementType.SwitchStatement);
				if (elem != null) {
					SaveFirstElementStartPoint(elem);
					return elem.Range;
				}
			}
			LanguageElement firstElement = elements[0];
			LanguageElement lastElement = elements[elementsCount - 1];
			if (firstElement == null || lastElement == null)
				return SourceRange.Empty;
			SaveFirstElementStartPoint(firstElement);
			return new SourceRange(firstElement.Range.Start, lastElement.Range.End);
		}
		#endregion
		#region GenerateWithStatement
		/// <summary>
		/// Builds a With element whose expression and body are raw snippets, so the body text
		/// enters the generated code unparsed, and lets the active language generate it. An empty
		/// body or reference yields an empty string, which makes CreateWithStatementCore stop.
		/// </summary>
		private string GenerateWithStatement(TextDocument document, string nodesText, string reference) {
			if (document == null || nodesText == string.Empty || reference == string.Empty)
				return string.Empty;
			With withStatement = new With();
			withStatement.Expression = new SnippetExpression(reference);
			SnippetCodeElement snippetElement = new SnippetCodeElement(nodesText);
			withStatement.AddNode(snippetElement);
			string generated = CodeRush.Language.GenerateElement(withStatement);
			return CodeRush.StrUtil.RemoveLastLineTerminator(generated);
		}
		#endregion
		#region SaveFirsElementStartPoint
		private void SaveFirstElementStartPoint(LanguageElement firstElement) {
			if (firstElement == null)
				return;
			_FirstSelectedElementStart = firstElement.Range.Start.Clone();
		}
		#endregion
		#region ReplaceSelectionWithStatement
		/// <summary>
		/// Replaces the bound selection range through a single FileChange, then puts the caret at
		/// the range's top.
		/// </summary>
		private void ReplaceSelectionWithStatement(TextDocument document, string withStatement) {
			if (document == null || withStatement == string.Empty)
				return;
			FileChangeCollection changes = new FileChangeCollection();
			string fileName = document.FullName;
			changes.Add(new FileChange(fileName, _SelectedNodesRange, withStatement));
			ApplyChanges(changes, ((ContentProvider)rpCreateWithStatement).DisplayName);
			CodeRush.Caret.MoveTo(_SelectedNodesRange.Top);
		}
		/// <summary>
		/// Applies the change inside a multi-file compound action named after the provider and an
		/// open linked-identifier group. An exception from applying is logged and not rethrown, and
		/// both wrappers are closed in the finally block on every path.
		/// </summary>
		private void ApplyChanges(FileChangeCollection changes, string displayName) {
			if (changes == null || string.IsNullOrEmpty(displayName))
				return;
			ICompoundAction compoundAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(displayName, true);
			DevExpress.CodeRush.Core.IMultiLidContainerGroup multiLIDs = CodeRush.LinkedIdentifiers.OpenMultiLidContainerGroup();
			try {
				CodeRush.File.ApplyChanges(changes, true, true);
			} catch(Exception ex) {
				Log.SendException(ex);
			} finally {
				if (multiLIDs != null)
					multiLIDs.Close();
				if (compoundAction != null)
					compoundAction.Close();
			}
		}
		#endregion
		#region BindNodesRange
		/// <summary>
		/// A clone is bound so that the range keeps following the text while references and
		/// declarations are deleted; an empty range leaves the field unchanged.
		/// </summary>
		private void BindNodesRanges(TextDocument document, SourceRange selectedNodesRange) {
			if (document == null || selectedNodesRange == SourceRange.Empty)
				return;
			_SelectedNodesRange = selectedNodesRange.Clone();
			_SelectedNodesRange.BindToCode(document);
		}
		#endregion
		#region RemoveBindings
		private void RemoveBindings() {
			if (_SelectedNodesRange.IsBoundToCode)
				_SelectedNodesRange.RemoveBinding();
		}
		#endregion
		#region RemoveExpressionFromNodes
		/// <summary>
		/// Deletes from the last range back to the first, so text in front of a deleted range,
		/// where the remaining ranges lie, is not shifted.
		/// </summary>
		private void RemoveExpressionFromNodes(TextDocument document, ArrayList referenceRanges) {
			if (document == null || referenceRanges == null || referenceRanges.Count == 0)
				return;
			for (int i = referenceRanges.Count - 1; i >= 0; i--)
				document.DeleteText((SourceRange)referenceRanges[i]);
		}
		#endregion
		#region CombineDeclarationAndStatement
		/// <summary>
		/// Declarations hoisted out of the selection go on the lines before the With statement;
		/// with none, the statement is returned alone.
		/// </summary>
		private string CombineDeclarationAndStatement(string withStatement, string declaration) {
			if (declaration == string.Empty)
				return withStatement;
			return string.Format("{0}{1}{2}", declaration, Environment.NewLine, withStatement);
		}
		#endregion
		#region GetConvertedNodesText
		/// <summary>
		/// Reads the bound range after all deletions and trims leading whitespace, so the body text
		/// starts at its first statement.
		/// </summary>
		private string GetConvertedNodesText(TextDocument document, bool isLastNodeDeleted) {
			if (document == null)
				return string.Empty;
			string convertedNodesText = document.GetText(_SelectedNodesRange);
			if (convertedNodesText == null)
				return string.Empty;
			convertedNodesText = convertedNodesText.TrimStart();
			return convertedNodesText;
		}
		#endregion
		#region GetMultiDeclarationRange
		/// <summary>
		/// For a variable that heads a declaration list, spans from it to the last variable reached
		/// through NextVariable and advances i once per extra variable; for a list of three
		/// variables, i grows by 2.
		/// </summary>
		private SourceRange GetMultiDeclarationRange(Variable variable, ref int i) {
			if (variable == null)
				return SourceRange.Empty;
			Variable nextVariable = variable.NextVariable;
			Variable lastVariable = variable;
			while (nextVariable != null) {
				i++;
				lastVariable = nextVariable;
				nextVariable = nextVariable.NextVariable;
			}
			return new SourceRange(variable.Range.Start, lastVariable.Range.End);
		}
		#endregion
		#region GetElementNameWithQualifiers
		/// <summary>
		/// Only elements with a qualifier produce text, generated as code from a clone of the
		/// element; any other element gives an empty string.
		/// </summary>
		private string GetElementNameWithQualifiers(LanguageElement element) {
			if (element == null)
				return string.Empty;
			if (element is IHasQualifier) {
				LanguageElement clone = element.Clone() as LanguageElement;
				string text = CodeRush.Language.GenerateElement(clone);
				return CodeRush.StrUtil.RemoveLastLineTerminator(text);
			}
			return string.Empty;
		}
		#endregion
		#region MemberAccessExpressionPresent
		/// <summary>
		/// True when any element in the subtree has a Name equal to referenceName. For a reference
		/// that contains the language's type access operator, an element also matches when its
		/// generated qualified text equals it, which lets a qualified reference match a whole chain
		/// rather than a single name.
		/// </summary>
		private bool MemberAccessExpressionPresent(NodeList nodes, string referenceName) {
			if (nodes == null || nodes.Count == 0 || referenceName == null || referenceName == string.Empty)
				return false;
			bool containsTypeAccess = referenceName.Contains(CodeRush.Language.TypeAccessOperator);
			for (int i = 0; i < nodes.Count; i++) {
				LanguageElement element = (LanguageElement)nodes[i];
				if (element == null)
					continue;
				if (element.Name == referenceName)
					return true;
				if (containsTypeAccess && GetElementNameWithQualifiers(element) == referenceName)
					return true;
				if (MemberAccessExpressionPresent(element, referenceName))
					return true;
			}
			return false;
		}
		private bool MemberAccessExpressionPresent(LanguageElement variable, string referenceName) {
			if (variable == null || referenceName == null || referenceName == string.Empty)
				return false;
			return MemberAccessExpressionPresent(variable.Nodes, referenceName) || MemberAccessExpressionPresent(variable.DetailNodes, referenceName);
		}
		#endregion
		#region ExtractDeclarationsFromNodes
		/// <summary>
		/// Moves local declarations that do not mention the reference out of the selection. A
		/// single selected parenting statement is searched through its children instead. Each
		/// declaration list is taken once, through its first variable: its text is appended to the
		/// result and its deletion range collected, and the ranges are deleted back to front after
		/// the scan. The returned text, without its last line terminator, goes before the With.
		/// </summary>
		private string ExtractDeclarationsFromNodes(LanguageElementCollection nodes, TextDocument document, string reference, ref bool isLastNodeDeleted) {
			string declaration = string.Empty;
			if (nodes == null || document == null || reference == string.Empty)
				return declaration;
			SourceRangeCollection rangeCollection = new SourceRangeCollection(document);
			int nodesCount;
			System.Collections.IEnumerable iNodes;
			if (nodes.Count == 1 && nodes[0] is ParentingStatement) {
				iNodes = nodes[0].Nodes;
				nodesCount = nodes[0].NodeCount;
			} else {
				iNodes = nodes;
				nodesCount = nodes.Count;
			}
			int i = 0;
			foreach (object obj in iNodes) {
				Variable locale = obj as Variable;
				if (locale != null && locale.PreviousVariable == null && !MemberAccessExpressionPresent(locale, reference)) {
					string declString = document.GetText(locale.Range);
					SourceRange localeRange = ElementDeletion.GetDeletionRange(locale);
					if (locale.IsInDeclarationList) {
						localeRange = GetMultiDeclarationRange(locale, ref i);
						declString = document.GetText(localeRange);
					}
					rangeCollection.Add(localeRange);
					declaration += declString + Environment.NewLine;
					// i advances only for extracted declarations, plus one per extra variable in a
					// list.
					if (i == nodesCount - 1)
						isLastNodeDeleted = true;
					i++;
				}
			}
			for (int i2 = rangeCollection.Count - 1; i2 >= 0; i2--) {
				SourceRange range = rangeCollection[i2];
				document.DeleteText(range);
			}
			return CodeRush.StrUtil.RemoveLastLineTerminator(declaration);
		}
		#endregion
		#region CreateWithStatement
		/// <summary>
		/// Runs the rewrite on the active document in a fixed order. The replaced range is bound
		/// first so it follows the later deletions; then occurrences are deleted, hoisted
		/// declarations cut, the remaining text turned into the With body and the result swapped
		/// in. For reference Foo.Bar and statements Foo.Bar.A = 1 and Foo.Bar.B = 2, the deletions
		/// leave .A = 1 and .B = 2 as the body.
		/// </summary>
		private void CreateWithStatementCore(string reference) {
			if (_ActiveElement == null || reference == null || reference == string.Empty)
				return;
			TextDocument document = CodeRush.Documents.ActiveTextDocument;
			if (document == null)
				return;
			TextView view = CodeRush.Documents.ActiveTextView;
			if (view == null)
				return;
			TextViewSelection selection = view.Selection;
			if (selection == null || !selection.Exists)
				return;
			
			LanguageElementCollection nodes = GetSelectedNodes(_ActiveElement, selection.LogicalRange);
			SourceRange selectedNodesRange = GetSelectedNodesRange(nodes);
			BindNodesRanges(document, selectedNodesRange);
			// In JavaScript each occurrence also loses the character after it; see AddNodeToList.
			bool removePointerAccess = LiteModelUtils.InJavaScript(_ActiveElement);
			ArrayList referenceRanges = CollectReferencesFromNodes(nodes, document, reference, true, removePointerAccess);
			RemoveExpressionFromNodes(document, referenceRanges);
			bool isLastNodeDeleted = false;
			string declaration = ExtractDeclarationsFromNodes(nodes, document, reference, ref isLastNodeDeleted);
			string convertedNodesText = GetConvertedNodesText(document, isLastNodeDeleted);
			string withStatement = GenerateWithStatement(document, convertedNodesText, reference);
			if (withStatement == null || withStatement == string.Empty)
				return;
			withStatement = CombineDeclarationAndStatement(withStatement, declaration);
			ReplaceSelectionWithStatement(document, withStatement);
			RemoveBindings();
		}
		#endregion
		#region GetFirstReference
		/// <summary>
		/// Returns the entry at index 0, which after GetValidElements is the top-ranked candidate;
		/// empty when there is none.
		/// </summary>
		private string GetFirstReference(ArrayList selectedElements) {
			if (selectedElements == null || selectedElements.Count == 0)
				return string.Empty;
			return (string)selectedElements[0];
		}
		#endregion
		#region ReplaceWithMostPreferedReference
		/// <summary>
		/// Filters and sorts the freshly collected lists again; a non-empty _SelectedReference,
		/// such as a submenu choice, takes precedence over the first ranked entry.
		/// </summary>
		private void ReplaceWithMostPrefferedReference(ArrayList selectedElements, ArrayList elementsCount) {
			if (selectedElements == null || elementsCount == null)
				return;
			GetValidElements(selectedElements, elementsCount);
			if (selectedElements == null || selectedElements.Count == 0 || selectedElements.Count != elementsCount.Count)
				return;
			string reference = GetFirstReference(selectedElements);
			if (_SelectedReference != string.Empty)
				reference = _SelectedReference;
			CreateWithStatementCore(reference);
		}
		#endregion
		#region InitializeFields
		/// <summary>
		/// Returns every per-run field to its empty state; with _ActiveElement null,
		/// CreateWithStatementCore does nothing until Apply sets it.
		/// </summary>
		private void InitializeFields() {
			_SelectedNodesRange = SourceRange.Empty;
			_FirstSelectedElementStart = SourcePoint.Empty;
			_ActiveElement = null;
			_SelectedReference = string.Empty;
			_AreNodesInsideWith = false;
		}
		#endregion
		#region DevEx Handlers
		void rpCreateWithStatement_LanguageSupported(LanguageSupportedEventArgs ea) {
			ea.Handled = ea.LanguageID == "Basic"; // Activate refactoring only for VB.Net
		}
		private void rpCreateWithStatement_SetUp(object sender, SetUpRefactoringEventArgs ea) {
			InitializeFields();
		}
		private void rpCreateWithStatement_TearDown(object sender, TearDownRefactoringEventArgs ea) {
			InitializeFields();
		}
		/// <summary>
		/// Reads a chosen submenu item first, then rebuilds the selected nodes and candidates the
		/// same way GetAvailability does and runs the rewrite. The finally block clears every field
		/// even when the rewrite returns early or throws.
		/// </summary>
		private void rpCreateWithStatement_Apply(object sender, ApplyRefactoringEventArgs ea) {
			LanguageElement active = GetActiveElement(ea.Element, ea.TextView.Selection);
			if (active == null)
				return;
			if (ea.SelectedSubMenuItem != null && ea.SelectedSubMenuItem.Name != string.Empty)
				_SelectedReference = ea.SelectedSubMenuItem.Name;
			try {
				_ActiveElement = active;
				_AreNodesInsideWith = active.GetParent(LanguageElementType.With) != null;
				// A missing selection becomes an empty range, for which GetSelectedNodes returns
				// an empty collection, so the method returns before anything changes.
				SourceRange selectionRange = ea.TextView.Selection == null ? SourceRange.Empty : ea.TextView.Selection.LogicalRange;
				LanguageElementCollection selectedNodes = GetSelectedNodes(active, selectionRange);
				ArrayList selectedElements = new ArrayList();
				ArrayList elementsCount = new ArrayList();
				GetSelectedElements(active, selectedNodes, out selectedElements, out elementsCount);
				if (selectedElements == null || selectedElements.Count < 1 || selectedElements.Count != elementsCount.Count)
					return;
				ReplaceWithMostPrefferedReference(selectedElements, elementsCount);
			} finally {
				InitializeFields();
			}
		}
		/// <summary>
		/// Fields are cleared before each check, so nothing from a previous selection affects
		/// availability or the stored reference.
		/// </summary>
		private void rpCreateWithStatement_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
			InitializeFields();
			ea.Availability = GetAvailability(ea);
		}
		#region Preview
		/// <summary>
		/// Returns an empty list while no reference has been chosen, so the preview depends on
		/// GetAvailability or a submenu pick having set _SelectedReference. The ranges are not
		/// bound because nothing is edited.
		/// </summary>
		ArrayList GetPreviewReferences(TextDocument document, TextViewSelection selection, LanguageElement active) {
			ArrayList list = new ArrayList();
			if (document == null || selection == null || !selection.Exists || active == null || _SelectedReference == null || _SelectedReference == string.Empty)
				return list;
			SourceRange selectionRange = selection.LogicalRange;
			LanguageElementCollection selectedNodes = GetSelectedNodes(active, selectionRange);
			if (selectedNodes == null || selectedNodes.Count == 0)
				return list;
			bool removePointerAccess = LiteModelUtils.InJavaScript(active);
			return CollectReferencesFromNodes(selectedNodes, document, _SelectedReference, false, removePointerAccess);
		}
		/// <summary>
		/// Marks each occurrence that Apply would delete with a strikethrough; a picked submenu
		/// item replaces the stored reference first.
		/// </summary>
		private void rpCreateWithStatement_ShowPreview(object sender, PrepareContentPreviewEventArgs ea) {
			PrepareRefactoringPreviewEventArgs previewArgs = (PrepareRefactoringPreviewEventArgs)ea;
			if (previewArgs.SelectedSubMenuItem != null && previewArgs.SelectedSubMenuItem.Name != string.Empty)
				_SelectedReference = previewArgs.SelectedSubMenuItem.Name;
			ArrayList referenceRanges = GetPreviewReferences(previewArgs.TextDocument, previewArgs.TextView.Selection, previewArgs.Element);
			if (referenceRanges == null || referenceRanges.Count == 0)
				return;
			for (int i = 0; i < referenceRanges.Count; i++)
				ea.AddStrikethrough((SourceRange)referenceRanges[i]);
		}
		#endregion
		#endregion
	}
}
