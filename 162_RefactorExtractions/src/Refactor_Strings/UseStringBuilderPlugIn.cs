/*
 * Turns a local string variable that is built up by concatenation inside the current selection
 * into a StringBuilder. CheckAvailability clears the shared fields, finds a string declaration in
 * the scope around the selection and checks its local references; on success GetAvailability
 * stores the declaration in _Declaration for the preview and for the editing helpers. Apply finds
 * the declaration again and edits the document from its end toward its start: first the references
 * after the selection, then the references inside it (rewritten into Append, Insert, AppendFormat
 * or builder-creation calls), and last the original declaration, so ranges of elements earlier in
 * the file are not shifted by later edits. Several counters and flags are fields shared between
 * helpers, so each computation resets its counter first and later steps read what an earlier step
 * left.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using System.ComponentModel;
using System.Resources;

namespace Refactor_Strings
{
	public partial class UseStringBuilderPlugIn : StandardPlugIn
	{
		// constants
		// operators
		private const string STR_OperatorPlus = "+=";
		private const string STR_OperatorAmpersand = "&=";
		// strings
		private const string STR_System = "System";
		/// <summary>
		/// GetBuilderTypeName joins this, STR_System and STR_StringBuilder with the language's type
		/// access operator to name the builder type.
		/// </summary>
		private const string STR_Text = "Text";
		private const string STR_StringBuilder = "StringBuilder";
		private const string STR_SystemText = "System.Text";
		/// <summary>
		/// Full type name a resolved variable type must have before the variable is accepted as a
		/// string declaration.
		/// </summary>
		private const string STR_SystemString = "System.String";
		// chars
		private const char CHAR_Ampersand = '&';
		/// <summary>
		/// GetLeftPartWithoutOperator and GetRightPartWithoutOperator search for these characters
		/// to cut the dangling concatenation operator off a text slice.
		/// </summary>
		private const char CHAR_Plus = '+';

		/// <summary>
		/// Provider registered with the host; InitializeComponent creates it and wires its five
		/// event handlers to the methods of this class.
		/// </summary>
		private DevExpress.Refactor.Core.RefactoringProvider rpUseStringBuilder;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Cached element builder, created on first use by the ElementBuilder property and set back
		/// to null by InitializeFields so the next run asks the active language again.
		/// </summary>
		private DevExpress.CodeRush.StructuralParser.ElementBuilder _ElementBuilder;
		/// <summary>
		/// Counter filled by IsValidExpressionReferenceCount; it is a field, so
		/// IsValidAssignmentExpression sets it to zero before each count and IsValidReferencesCount
		/// reads the result.
		/// </summary>
		private int _ReferencesCount;
		/// <summary>
		/// Set to true by IsReferenceInsideSelection whenever a reference lies outside the
		/// selection, and never set back to false except by InitializeFields;
		/// CreateCodePreviewWindows reads it to decide whether to preview the re-declaration of the
		/// string.
		/// </summary>
		private bool _AreReferencesOutSideSelection;
		/// <summary>
		/// Number of times the variable occurs in the right side of the assignment being rewritten;
		/// IsComplexAssignment computes it, and IsComplexAssignmentsExpression and
		/// GetComplexMethodCall read it afterwards, so it must be computed for the same assignment
		/// first.
		/// </summary>
		private int _ExpressionReferencesCount;
		/// <summary>
		/// True while the assignment being rewritten uses += or &amp;=; SetIsComplexOperatorValue
		/// sets it before the method call text is built, and SetUp resets it to false.
		/// </summary>
		private bool _IsComplexOperator;
		/// <summary>
		/// When true, IsExpressionInitialization refuses every assignment and
		/// ShouldUseAppendExpression chooses Append; InitializeFields clears it.
		/// </summary>
		private bool _EmptyInitializationAndFirstReference;
		private ArrayList _UseCodeRanges;
		private ArrayList _RemoveCodeRanges;
		/// <summary>
		/// The three preview lists stay null after InitializeFields, which makes PreparePreview
		/// call GetPreviewRanges to fill them again for the current declaration.
		/// </summary>
		private ArrayList _InsertCodePoints;
		/// <summary>
		/// Declaration found by the last successful availability check; PreparePreview and
		/// ReplaceReferencesInsideExpression depend on it.
		/// </summary>
		private Variable _Declaration;

		public UseStringBuilderPlugIn()
		{
			// Must come before LoadUserInterfaceText, which writes to rpUseStringBuilder and would
			// fail while the provider has not been created.
			InitializeComponent();
			LoadUserInterfaceText();
		}
		public void LoadUserInterfaceText()
		{
			// Replaces the placeholder texts set in InitializeComponent with the values from
			// DevExpress.Refactor.Core.UI.UseStringBuilder.
			rpUseStringBuilder.ActionHintText = DevExpress.Refactor.Core.UI.UseStringBuilder.Name;
			rpUseStringBuilder.Description = DevExpress.Refactor.Core.UI.UseStringBuilder.Description;
			rpUseStringBuilder.DisplayName = DevExpress.Refactor.Core.UI.UseStringBuilder.Name;
		}
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}

		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UseStringBuilderPlugIn));
			this.rpUseStringBuilder = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpUseStringBuilder)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpUseStringBuilder
			// 
			this.rpUseStringBuilder.ActionHintText = "$Use StringBuilder";
			this.rpUseStringBuilder.AutoActivate = true;
			this.rpUseStringBuilder.AutoUndo = true;
			this.rpUseStringBuilder.CodeIssueMessage = null;
			this.rpUseStringBuilder.Description = "$Declares a new StringBuilder.";
			this.rpUseStringBuilder.NeedsSelection = false;
			this.rpUseStringBuilder.ProviderName = "Use StringBuilder";
			this.rpUseStringBuilder.Register = true;
			this.rpUseStringBuilder.SupportsAsyncMode = false;
			this.rpUseStringBuilder.TearDown += new DevExpress.Refactor.Core.TearDownRefactoringEventHandler(this.rpUseStringBuilder_TearDown);
			this.rpUseStringBuilder.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpUseStringBuilder_Apply);
			this.rpUseStringBuilder.SetUp += new DevExpress.Refactor.Core.SetUpRefactoringEventHandler(this.rpUseStringBuilder_SetUp);
			this.rpUseStringBuilder.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpUseStringBuilder_CheckAvailability);
			this.rpUseStringBuilder.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpUseStringBuilder_PreparePreview);
			((System.ComponentModel.ISupportInitialize)(this.rpUseStringBuilder)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}

		// references and declaration validation methods
		private void IsValidExpressionReferenceCount(LanguageElement expression, LanguageElement reference)
		{
			// Walks the detail nodes of the expression depth first and adds one to
			// _ReferencesCount for each node whose Name equals the reference's Name; matching is
			// by name only, and a matching node is still searched further. The counter is not
			// reset here, so the caller must set it to zero first.
			if (expression == null || reference == null)
				return;

			for (int i = 0; i < expression.DetailNodeCount; i++)
			{
				LanguageElement detailNode = expression.DetailNodes[i] as LanguageElement;
				if (detailNode == null)
					continue;

				if (detailNode.Name == reference.Name)
					_ReferencesCount++;

				IsValidExpressionReferenceCount(detailNode, reference);
			}
		}

		/// <summary>
		/// With += or &amp;= the variable may not appear on the right side at all; with any other
		/// operator it may appear once. Example: s = s + "a" gives a count of 1 and passes, while s
		/// += s + "a" gives 1 and fails.
		/// </summary>
		private bool IsValidReferencesCount(Assignment assignment)
		{
			if (assignment == null)
				return false;

			if (IsConcatenationOperator(assignment))
			{
				if (_ReferencesCount > 0)
					return false;
			}
			else if (_ReferencesCount > 1)
				return false;

			return true;
		}
			
		/// <summary>
		/// Assignments to any other variable pass unchecked; for the tracked variable the right
		/// side is counted and judged by IsValidReferencesCount. A missing left side or right side
		/// fails.
		/// </summary>
		private bool IsValidAssignmentExpression(Assignment assignment, LanguageElement reference)
		{
			if (assignment == null || reference == null)
				return false;

			Expression leftSide = assignment.LeftSide;
			if (leftSide == null)
				return false;

			// return true if this is not the assigned variable
			if (leftSide.Name != reference.Name) return true;

			Expression expression = assignment.Expression;
			if (expression == null)
				return false;

			// Reset needed because the counter is a field and would otherwise carry the count of
			// the previous assignment.
			_ReferencesCount = 0;
			IsValidExpressionReferenceCount(expression, reference);
			if (!IsValidReferencesCount(assignment))
				return false;

			return true;
		}

		/// <summary>
		/// A reference whose parent is a foreach loop and which matches that loop's first detail
		/// node by name is refused, so a string used as the loop variable blocks the refactoring;
		/// every other reference passes.
		/// </summary>
		private bool IsValidReference(LanguageElement reference)
		{
			if (reference == null)
				return false;

			LanguageElement parent = reference.Parent;
			if (parent is ForEach)
			{
				LanguageElement leftSide = parent.FirstDetail;
				if (leftSide != null && leftSide.Name == reference.Name) 
				{
					return false;
				}
			}

			return true;
		}
		
		/// <summary>
		/// Besides answering whether the reference lies fully within the selection, this records in
		/// _AreReferencesOutSideSelection that at least one reference does not.
		/// </summary>
		private bool IsReferenceInsideSelection(LanguageElement reference, TextViewSelection selection)
		{
			if (reference == null || selection == null)
				return false;

			if (selection.Range.Contains(reference.Range))
				return true;

			_AreReferencesOutSideSelection = true;
			return false;
		}

		/// <summary>
		/// Every reference must pass IsValidReference, and at least one must count as an
		/// initialization, otherwise the result is false. An empty list therefore gives false.
		/// </summary>
		private bool AreValidReferences(Variable declaration, ArrayList references)
		{
			if (declaration == null || references == null)
				return false;

			// Declared outside the loop, so the out value from one IsAssignmentInitialization call
			// is still present when the next reference's else branch reads it.
			bool isInitialization = false;
			// A string literal start counts, empty or not: a non-empty one becomes the builder's
			// constructor argument.
			InitializedVariable initialized = declaration as InitializedVariable;
			// Stays null when the declaration has no initializer or its initializer is not a
			// primitive; then only the empty-value forms recognised by
			// IsEmptyExpressionInitialization make the start count. Example: string s = "ab"
			// counts, string s = GetName() does not.
			PrimitiveExpression literal = initialized == null ? null : initialized.Expression as PrimitiveExpression;
			bool isLiteralInitialization = IsEmptyExpressionInitialization(declaration) || (literal != null && literal.PrimitiveType == PrimitiveType.String);
			int initializationCount = 0;

			for (int i = 0; i < references.Count; i++)
			{
				LanguageElement reference = references[i] as LanguageElement;
				if (reference == null)
					continue;

				if (!IsValidReference(reference))
					return false;

				if (IsAssignmentInitialization(reference, out isInitialization))
				{
					// isInitialization is true only if the overload is empty string
					// initialization[ie.  = String.Empty -> = String.Empty + a)], otherwise
					// it's false, because the expression contains something
					initializationCount++;
				}
				// first reference is an Assignment & simple expression. We need to check it
				// because IsAssignmentInitialization returns false for it. IE. "b += "
				else if (isLiteralInitialization && isInitialization)
				{
					initializationCount++;
				}
			}

			// No reference in the list counted as an initialization, so there is no starting point
			// for the builder.
			if (initializationCount < 1)
				return false;

			return true;
		}

		private bool AreValidReferencesInSelection(Variable declaration, ArrayList references, TextViewSelection selection)
		{
			if (declaration == null || references == null || selection == null)
				return false;

			// Only references inside the selection are judged; an empty result means the selection
			// holds no use of the variable.
			ArrayList referencesInsideSelection = GetReferencesInsideSelection(references, selection);
			if (referencesInsideSelection == null || referencesInsideSelection.Count == 0)
				return false;

			return AreValidReferences(declaration, referencesInsideSelection);
		}


		private ExpressionCollection GetMethodCallArguments(LanguageElement methodCall)
		{
			// Never returns null: an element without arguments yields a new empty collection.
			if (methodCall is IHasArguments)
				return ((IHasArguments)methodCall).Arguments;
			return new ExpressionCollection();
		}

		private bool IsByRefArgument(LanguageElement reference, LanguageElement parentMethodCall)
		{
			// Maps the reference to the parameter at the same position in the resolved method and
			// reports whether that parameter is passed by reference. Example: Foo(a, s) calling
			// Foo(x, ByRef y) finds s at index 1 and returns true.
			if (reference == null || parentMethodCall == null)
				return false;

			// this call is here because refparams are supported only in VB.NET
			if (!CodeRush.Language.IsBasic)
				return false;

			IElement resolved = CodeRush.Source.GetDeclaration(parentMethodCall);

			Method lvMethodDeclaration = null;
			if (resolved != null)
				lvMethodDeclaration = (resolved.ToLanguageElement()) as Method;

			if (lvMethodDeclaration == null)
				return false;

			LanguageElementCollection methodParameters = lvMethodDeclaration.Parameters;
			ExpressionCollection callArguments = GetMethodCallArguments(parentMethodCall);

			// The positional mapping is used only when the argument and parameter counts match;
			// otherwise the answer is false.
			if (callArguments == null || callArguments.Count == 0 ||
				methodParameters == null || methodParameters.Count == 0 ||
				callArguments.Count != methodParameters.Count)
				return false;

			int index = callArguments.IndexOf(reference);
			if (index == -1)
				return false;

			Param parameter = methodParameters[index] as Param;

			if (parameter == null)
				return false;

			return parameter.IsReferenceParam;
		}

		private bool AreValidReferencesExist(Variable declaration, ArrayList references, TextViewSelection selection)
		{
			// Visits every reference, inside or outside the selection: any reference for which
			// IsReferencedReference holds refuses the whole refactoring, and
			// IsReferenceInsideSelection also records whether some reference lies outside. At
			// least one reference must lie inside before the inside ones are validated.
			if (declaration == null || references == null || selection == null)
				return false;

			int referencesInSelection = 0;

			for (int i = 0; i < references.Count; i++)
			{
				LanguageElement reference = references[i] as LanguageElement;
				if (reference == null)
					continue;

				if (IsReferenceInsideSelection(reference, selection))
					referencesInSelection++;

				if (IsReferencedReference(reference))
					return false;
			}

			if (referencesInSelection == 0)
				return false;

			return AreValidReferencesInSelection(declaration, references, selection);
		}

		private bool AreValidReferencesExistInSelection(Variable declaration, TextViewSelection selection)
		{
			// Collects all local references of the declaration in its method or accessor, then
			// refuses when the element NearestElementDetection picks from the references after the
			// selection starts before any reference inside it.
			if (declaration == null || selection == null)
				return false;

			ArrayList references = GetAllReferences(declaration);

			if (references == null || references.Count == 0)
				return false;

			ArrayList referencesInsideSelection = GetReferencesInsideSelection(references, selection);
			ArrayList referencesOutsideSelection = GetReferencesOutsideSelection(references, selection);

			if (referencesInsideSelection != null && referencesOutsideSelection != null)
			{
				LanguageElement targetElement = NearestElementDetection.GetTargetElement(declaration, referencesOutsideSelection);
				if (targetElement != null)
				{
					for (int i = 0; i < referencesInsideSelection.Count; i++)
					{
						LanguageElement insideSelectionReference = (LanguageElement)referencesInsideSelection[i];
						if (targetElement.StartsBefore(insideSelectionReference))
							return false;
					}
				}
			}

			// The ordering check passed or did not apply; the remaining checks run on the full
			// reference list.
			return AreValidReferencesExist(declaration, references, selection);
		}
		// availability methods
		private void SetupDisplayName(CheckAvailabilityEventArgs ea, Variable declaration)
		{
			// Example: a declaration named message gives the caption "Use StringBuilder: message"
			// for both menu and hint.
			if (ea == null || declaration == null)
				return;

			string displayName = string.Format("Use StringBuilder: {0}", declaration.Name);
			ea.MenuCaption = displayName;
			ea.HintCaption = displayName;
		}

		private bool IsValidSelection(LanguageElement active, TextViewSelection selection)
		{
			// The selection's logical range must lie within the method or accessor that contains
			// the active element; an element outside any such member gives false.
			if (active == null || selection == null)
				return false;

			LanguageElement parent = active.GetParentMethodOrAccessor();
			if (parent == null)
				return false;

			SourceRange parentRange = parent.Range.LogicalRange;
			SourceRange selectionRange = selection.LogicalRange;
			if (selectionRange.Start < parentRange.Start || selectionRange.End > parentRange.End)
				return false;

			return true;
		}

		private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
		{
			// if this is CPP project and project contains native options, don't allow to execute it
			if (CodeRush.Language.IsCPlusPlus)
			{
				ProjectElement lvProject = CodeRush.Source.ActiveProject;
				if (lvProject != null && lvProject.HasNativeCompileOptions)
					return RefactoringAvailability.None;
			}

			TextView textView = ea.TextView;
			if (textView == null)
				return RefactoringAvailability.None;

			TextViewSelection selection = textView.Selection;
			if (!selection.Exists)
				return RefactoringAvailability.None;

			if (!IsValidSelection(ea.Element, selection))
				return RefactoringAvailability.None;

			Variable declaration = GetStringDeclaration(ea.Element, selection);
			if (declaration == null)
				return RefactoringAvailability.None;

			if (AreValidReferencesExistInSelection(declaration, selection))
			{
				_Declaration = declaration;
				SetupDisplayName(ea, declaration);
				return RefactoringAvailability.Available;
			}
			return RefactoringAvailability.None;
		}

		private bool IsValidStringDeclaration(Variable variable, SourceRange selectionRange)
		{
			// Only a variable declared at or after the selection start is accepted; an implicitly
			// typed variable is judged by the type of its initializer, an explicit one by its
			// declared type.
			if (variable == null || selectionRange == SourceRange.Empty)
				return false;

			// The selection must not start after the declaration does; a variable declared before
			// the selection is turned down.
			if (selectionRange.Start > variable.Range.LogicalRange.Start)
				return false;

			if (variable is ImplicitVariable)
			{
				Expression expression = ((ImplicitVariable)variable).Expression;

				if (expression == null)
					return false;

				ITypeElement type = CodeRush.Refactoring.GetExpressionType(expression) as ITypeElement;
				// For an implicitly typed variable the initializer must resolve to System.String;
				// no initializer gives false.
				return type != null && type.FullName == STR_SystemString;
			}
			else
			{
				TypeReferenceExpression variableType = variable.MemberTypeReference;
				// For an array type the element type is resolved, falling back to the type itself
				// when GetElementType returns null.
				ITypeReferenceExpression variableReferenceType = variableType.GetElementType() ?? variableType;

				ITypeElement elementType = ParserServices.SourceTreeResolver.ResolveType(variableReferenceType) as ITypeElement;
				// The array check still applies after resolving the element type. Example:
				// string[] names resolves to System.String but IsArrayType is true, so it is
				// refused.
				return(elementType != null && elementType.FullName == STR_SystemString && !variableType.IsArrayType);
			}
		}

		private bool IsNodeExpressionBinaryExpression(ref Expression expression)
		{
			// Moves the ref argument to the left side when that left side is itself a binary
			// expression and returns true; in every other case the argument is left unchanged and
			// false is returned.
			if (expression == null)
				return false;

			if (!(expression is BinaryOperatorExpression))
				return false;

			if (expression.DetailNodeCount <= 1)
				return false;

			Expression leftSide = ((BinaryOperatorExpression)expression).LeftSide;
			Expression rightSide = ((BinaryOperatorExpression)expression).RightSide;

			if (leftSide is BinaryOperatorExpression)
			{
				expression = leftSide;
				return true;
			}

			return false;
		}

		private LanguageElement GetActiveScope(LanguageElement active, TextViewSelection selection)
		{
			// Climbs from the parent of the active statement until an element's range starts
			// strictly before and ends strictly after the selection, or until a method, property
			// accessor, event or source file is reached; either is returned as the scope, and
			// running out of parents gives null.
			if (active == null || selection == null)
				return null;

			SourceRange selectionRange = selection.LogicalRange;
			LanguageElement parent = active.GetParentingStatementParent();

			while (true)
			{
				SourceRange parentRange = parent.Range;
				// Strict comparison: an element whose range starts or ends exactly at the
				// selection's boundary does not count as enclosing it.
				if (parentRange.Start < selectionRange.Start && parentRange.End > selectionRange.End)
					return parent;

				parent = parent.Parent;
				if (parent == null)
					return null;

				if ((parent is Method) || (parent is PropertyAccessor) || (parent is Event) 
					|| (parent is SourceFile)
					)
				{
					return parent;
				}
			}
		}
		// other
		// this method returns rightSide part of appending expression (it exlcudes +=, &= or = operator)
		private Expression GetAssignmentExpression(LanguageElement element)
		{
			if (element == null)
				return null;

			// Assignment is the statement form and AssignmentExpression the form nested inside
			// another expression; any other element yields null, which callers treat as not an
			// assignment.
			Assignment lvAssignment = element as Assignment;
			if (lvAssignment != null)
			{
				return lvAssignment.Expression;
			}
			
			AssignmentExpression lvAssignmentExpression = element as AssignmentExpression;
			if (lvAssignmentExpression != null)
			{
				return lvAssignmentExpression.RightSide;
			}
			
			return null;
		}

		private Expression GetAssignmentLeftSide(LanguageElement element)
		{
			// Same two assignment forms as GetAssignmentExpression, returning the assigned target
			// or null.
			if (element == null)
				return null;

			Assignment lvAssignment = element as Assignment;
			if (lvAssignment != null)
			{
				return lvAssignment.LeftSide;
			}

			AssignmentExpression lvAssignmentExpression = element as AssignmentExpression;
			if (lvAssignmentExpression != null)
			{
				return lvAssignmentExpression.LeftSide;
			}

			return null;
		}

		private string GetAssignmentOperator(LanguageElement element)
		{
			// The operator text, for example "=", "+=" or "&=", is what IsConcatenationOperator
			// compares against the constants; null comes back for anything that is not an
			// assignment.
			if (element == null)
				return null;

			Assignment lvAssignment = element as Assignment;
			if (lvAssignment != null)
			{
				return lvAssignment.Operator.Text;
			}
			
			AssignmentExpression lvAssignmentExpression = element as AssignmentExpression;
			if (lvAssignmentExpression != null)
			{
				return lvAssignmentExpression.OperatorText;
			}

			return null;
		}

		private Variable GetStringDeclarationInScope(LanguageElement scope, SourceRange selectionRange)
		{
			// Looks only at the scope's direct child nodes, in order, and returns the first
			// Variable that IsValidStringDeclaration accepts; declarations nested deeper are not
			// found.
			if (scope == null || selectionRange == SourceRange.Empty)
				return null;

			for (int i = 0; i < scope.NodeCount; i++)
			{
				Variable variable = scope.Nodes[i] as Variable;
				if (variable != null)
				{
					if (IsValidStringDeclaration(variable, selectionRange))
						return variable;
				}
			}
			return null;
		}

		private Variable GetStringDeclaration(LanguageElement active, TextViewSelection selection)
		{
			// Returns null when no enclosing scope exists or no accepted string declaration is
			// among its direct children.
			if (active == null || selection == null)
				return null;

			LanguageElement scope = GetActiveScope(active, selection);
			if (scope == null)
				return null;

			SourceRange selectionRange = selection.LogicalRange;
			return GetStringDeclarationInScope(scope, selectionRange);
		}
			
		private ArrayList GetAllReferences(LanguageElement declaration)
		{
			// References are searched in the enclosing method or accessor only; without such a
			// member an empty list is returned instead of null.
			if (declaration == null)
				return new ArrayList();

			LanguageElement parent = declaration.GetParentMethodOrAccessor();
			if (parent == null)
				return new ArrayList();
			return CodeRush.Refactoring.FindAllLocalReferences(parent, declaration);
		}

		private ArrayList GetReferencesInsideSelection(ArrayList references, TextViewSelection selection)
		{
			// A reference counts as inside only when its whole range is within the selection
			// range.
			ArrayList referencesInSelection = new ArrayList();
			if (references == null || selection == null)
				return referencesInSelection;

			for (int i = 0; i < references.Count; i++)
			{
				LanguageElement reference = references[i] as LanguageElement;
				if (reference == null)
					continue;

				if (selection.Range.Contains(reference.Range))
				{
					referencesInSelection.Add(reference);
				}
			}

			return referencesInSelection;
		}

		private ArrayList GetReferencesOutsideSelection(ArrayList references, TextViewSelection selection)
		{
			ArrayList referencesOutSideSelection = new ArrayList();
			if (references == null || selection == null)
				return referencesOutSideSelection;

			for (int i = 0; i < references.Count; i++)
			{
				LanguageElement reference = references[i] as LanguageElement;
				if (reference == null)
					continue;

				if (!selection.Range.Contains(reference.Range) && reference.Range.Start > selection.Range.End)
				{
					referencesOutSideSelection.Add(reference);
				}
			}
			return referencesOutSideSelection;
		}

		private Expression GetLowestBinaryExpression(Expression expression)
		{
			// Follows the chain of left sides while they are binary expressions and returns the
			// deepest one. Example: for ((a + b) + c) + d it returns a + b; an expression that is
			// not binary comes back unchanged.
			if (expression == null)
				return null;

			Expression previous = expression;
			Expression current = expression;
			while (current is BinaryOperatorExpression)
			{
				previous = current;
				if (!IsNodeExpressionBinaryExpression(ref current))
					break;
			}
			return previous;
		}

		private LanguageElement GetReferenceFromLowestExpression(LanguageElement expression, string referenceName)
		{
			// Starting from the lowest binary expression, checks its left then right operand by
			// name and then moves to the parent binary expression, so the first match on the way
			// up is returned. Example: for a + b + s + c and name s, a + b has no match, and its
			// parent (a + b) + s returns s from its right side.
			if (expression == null || referenceName == null)
				return null;

			do
			{
				if (expression.DetailNodeCount > 1)
				{
					Expression leftSide = ((BinaryOperatorExpression)expression).LeftSide;
					Expression rightSide = ((BinaryOperatorExpression)expression).RightSide;

					if (leftSide.Name == referenceName)
						return leftSide;
					if (rightSide.Name == referenceName)
						return rightSide;

					expression = expression.Parent as BinaryOperatorExpression;
				}
			}
			while (expression != null && expression is BinaryOperatorExpression);
			return null;
		}

		// this method returns reference inside input expression.
		// IMPORTANT: this method suppose that expression is lowest expression
		// i.e. expression = a + b + c; reference = a -> expression != a+b (indeed it != a + b + c)
		private LanguageElement GetReferenceFromExpression(Expression expression, string referenceName)
		{
			// Returns null when no operand along that path matches the name.
			if (expression == null || referenceName == null)
				return null;

			// get the most left expression from the input expression
			// i.e. for b + c + d + e+a the return value is b of b + c + d + e
			LanguageElement lowestExpression = GetLowestBinaryExpression(expression);
			if (lowestExpression == null)
				return null;

			return GetReferenceFromLowestExpression(lowestExpression, referenceName);
		}

		private SourcePoint GetNewDeclarationPoint(TextViewSelection selection, LanguageElement declaration, ArrayList outsideReferences, out bool needCarriageReturn)
		{
			// Gives where the string is declared again for the references after the selection: the
			// start of the element NearestElementDetection picks, or, when it picks none, the end
			// of the selection with needCarriageReturn set so the text starts on a new line.
			// Without references after the selection the point is empty and InsertNewDeclaration
			// then does nothing.
			needCarriageReturn = false;
			if (selection == null || declaration == null || outsideReferences == null || outsideReferences.Count < 1)
				return SourcePoint.Empty;

			LanguageElement targetElement = NearestElementDetection.GetTargetElement(declaration, outsideReferences);
			if (targetElement == null)
			{
				needCarriageReturn = true;
				return selection.LogicalRange.End;
			}
			return targetElement.Range.Start;
		}

		private string GetNewDeclaration(Variable declaration, string builderName, bool needCarriageReturn)
		{
			if (declaration == null || builderName == null)
				return string.Empty;

			// The builder's ToString call becomes the initializer of a variable with the original
			// type and name, so later uses of that name see the built string. Example in C#:
			// string message = messageBuilder.ToString();
			MethodCallExpression methodCall = ElementBuilder.BuildMethodCallExpression(builderName + string.Format("{0}ToString", CodeRush.Language.PointerAccessOperator));
			InitializedVariable variable = ElementBuilder.BuildInitializedVariable(declaration.MemberType, declaration.Name, methodCall);
			string variableText = CodeRush.Language.GenerateElement(variable);
			// At the end of the selection the text is not at a line start, so a line break is put
			// in front and the trailing terminator is dropped.
			if (needCarriageReturn)
				return "\r\n" + CodeRush.StrUtil.RemoveLastLineTerminator(variableText);
			return variableText;
		}

		private string GetLeftPartWithoutOperator(string leftText)
		{
			// Cuts at the last + or & and trims trailing blanks, because a slice ending at the
			// reference ends with the operator before it. Example: "a + b + " becomes "a + b";
			// text without either character is returned unchanged.
			if (leftText == null)
				return string.Empty;

			char[] chars = new char[] {CHAR_Plus, CHAR_Ampersand};

			int indexOfReference = leftText.LastIndexOfAny(chars);
			if (indexOfReference == -1)
				return leftText;

			return leftText.Substring(0, indexOfReference).TrimEnd();
		}

		private string GetRightPartWithoutOperator(string rightText)
		{
			// Drops everything up to and including the first + or & and trims leading blanks,
			// because a slice starting after the reference begins with the operator after it.
			// Example: " + c + d" becomes "c + d".
			if (rightText == null)
				return string.Empty;

			char[] chars = new char[] {CHAR_Plus, CHAR_Ampersand};

			int indexOfReference = rightText.IndexOfAny(chars);
			if (indexOfReference == -1)
				return rightText;

			return rightText.Substring(indexOfReference + 1).TrimStart();
		}

		private string GetExpressionLeftPartFromRange(TextDocument document, SourceRange partRange)
		{
			// An empty range or empty text gives an empty string before the operator is stripped.
			if (document == null || partRange == SourceRange.Empty)
				return string.Empty;

			string leftText = document.GetText(partRange);
			if (leftText == null || leftText == string.Empty)
				return string.Empty;

			return GetLeftPartWithoutOperator(leftText);
		}

		// this method suppose that we have expression = a + z + b + c and reference = z
		// then the left part will be = a + l1 + l2, where l1 and l2 are internal objects
		// asigned to the character posistion of the expressions
		private string GetExpressionLeftPart(TextDocument document, Expression expression, LanguageElement reference, string referenceName)
		{
			if (document == null || expression == null || reference == null || referenceName == null)
				return string.Empty;

			// Example: for a + z + b and reference z the range covers "a + ", which
			// GetLeftPartWithoutOperator trims to "a".
			SourceRange partRange = new SourceRange(expression.Range.Start, reference.Range.Start);
			return GetExpressionLeftPartFromRange(document, partRange);
		}

		private string GetExpressionRightPartFromRange(TextDocument document, SourceRange partRange)
		{
			if (document == null || partRange == SourceRange.Empty)
				return string.Empty;

			string rightText = document.GetText(partRange);
			if (rightText == null || rightText == string.Empty)
				return string.Empty;

			return GetRightPartWithoutOperator(rightText);
		}

		// this method suppose that we have expression = a + z + b + c and reference = z
		// then the right part will be = l3 + b + c, where l3 is internal object
		// asigned to the character posistion of the expressions
		private string GetExpressionRightPart(TextDocument document, Expression expression, LanguageElement reference, string referenceName)
		{
			if (document == null || expression == null || reference == null || referenceName == null)
				return string.Empty;

			// Example: for a + z + b + c and reference z the range covers " + b + c", which
			// GetRightPartWithoutOperator trims to "b + c".
			SourceRange partRange = new SourceRange(reference.Range.End, expression.Range.End);
			return GetExpressionRightPartFromRange(document, partRange);
		}

		private LanguageElement GetAppendMethodCall(Expression expression, string builderName, bool isDetailNode)
		{
			// isDetailNode chooses between a call expression, for an assignment nested inside
			// another expression, and a call statement; the method name is the builder name joined
			// to Append by the language's PointerAccessOperator.
			LanguageElement result = null;

			if (expression == null || builderName == null)
				return result;

			if (isDetailNode)
				result = ElementBuilder.BuildMethodCallExpression(builderName + string.Format("{0}Append", CodeRush.Language.PointerAccessOperator));
			else
				result = ElementBuilder.BuildMethodCall(builderName + string.Format("{0}Append", CodeRush.Language.PointerAccessOperator));

			// only snippets that belong to the document can be formatted properly
			if (!expression.Range.IsEmpty)
				expression = ConvertToSnippetExpression(CodeRush.Documents.ActiveTextDocument, expression);

			((IHasArguments)result).Arguments.Add(expression);

			return result;
		}

		private void GetAppendFormatMethodCallArguments(TextDocument document, string referenceName, string builderName, MethodCall methodCall, MethodCallExpression expression)
		{
			// Copies the arguments of the format call one by one: an argument named like the
			// variable becomes the builder's ToString call and every other argument is copied as
			// its document text. Example in C#: String.Format("{0}-{1}", s, x) gives the arguments
			// "{0}-{1}", sBuilder.ToString(), x.
			if (document == null || referenceName == null || builderName == null || methodCall == null || expression == null)
				return;

			for (int i = 0; i < expression.Arguments.Count; i++)
			{
				Expression argument = expression.Arguments[i];
				if (argument == null)
					continue;

				if (argument.Name == referenceName)
				{
					string builderToString = GetBuilderToStringCall(builderName);
					methodCall.Arguments.Add(new SnippetExpression(builderToString));
				}
				else
					methodCall.Arguments.Add(new SnippetExpression(document.GetText(argument.Range)));
			}
		}

		private MethodCall GetAppendFormatMethodCall(TextDocument document, Expression expression, string referenceName, string builderName)
		{
			// Accepts either a format call alone or a binary expression whose right side is the
			// format call, as in s + String.Format(...); for any other shape the AppendFormat call
			// is returned without arguments.
			MethodCall result = null;

			if (document == null || expression == null || referenceName == null || builderName == null)
				return result;

			result = ElementBuilder.BuildMethodCall(builderName + string.Format("{0}AppendFormat", CodeRush.Language.PointerAccessOperator));

			MethodCallExpression methodCallExpression = null;
			if (expression is MethodCallExpression)
				methodCallExpression = (MethodCallExpression)expression;
			else if (expression is BinaryOperatorExpression)
				methodCallExpression = ((BinaryOperatorExpression)expression).RightSide as MethodCallExpression;

			if (methodCallExpression == null)
				return result;

			GetAppendFormatMethodCallArguments(document, referenceName, builderName, result, methodCallExpression);

			return result;
		}

		private LanguageElement GetInsertMethodCall(Expression expression, string builderName, bool isDetailNode)
		{
			// Insert at position 0 puts text in front of what the builder holds, used when the
			// variable comes after new text. Example: s = x + s becomes sBuilder.Insert(0, x).
			LanguageElement result = null;

			if (expression == null || builderName == null)
				return result;

			if (isDetailNode)
				result = ElementBuilder.BuildMethodCallExpression(builderName + string.Format("{0}Insert", CodeRush.Language.PointerAccessOperator));
			else
				result = ElementBuilder.BuildMethodCall(builderName + string.Format("{0}Insert", CodeRush.Language.PointerAccessOperator));

			((IHasArguments)result).Arguments.Add(new PrimitiveExpression("0"));
			((IHasArguments)result).Arguments.Add(expression);

			return result;
		}

		private void ReplaceReferenceInsideExpression(TextDocument document, ArrayList references, string builderToString, 
			ref SourcePoint lLastReferencePoint, int i, LanguageElement lReference)
		{
			// Replaces one reference's text with the ToString call; for the entry at the end of
			// the list it also records the end of the inserted text and binds that point to the
			// document so it moves with the edits to the earlier entries.
			SourceRange replaceRange = lReference.Range;
			document.DeleteText(replaceRange);
			SourceRange insertedRange = document.InsertText(replaceRange.Start, builderToString);
			if (i == references.Count - 1)
			{
				lLastReferencePoint = insertedRange.End;
				lLastReferencePoint.BindToCode(document);
			}
		}

		private SourcePoint ReplaceAllReferencesInsideExpression(TextDocument document, ArrayList references, string builderToString)
		{
			if (document == null || references == null || builderToString == null)
				return SourcePoint.Empty;

			SourcePoint lLastReferencePoint = SourcePoint.Empty;
			// Runs from the last entry to the first, so each replacement changes only text after
			// the references still waiting, whose ranges then stay valid.
			for (int i = references.Count - 1; i >= 0; i--)
			{
				LanguageElement lReference = references[i] as LanguageElement;
				if (lReference == null)
					continue;

				ReplaceReferenceInsideExpression(document, references, builderToString, ref lLastReferencePoint, i, lReference);
			}

			// this was used only to calculate the correct end point for EditingInfoWindow
			lLastReferencePoint.RemoveBinding();
			return lLastReferencePoint;
		}

		private SourcePoint ReplaceReferencesInsideExpression(TextDocument document, Expression expression, string builderName)
		{
			// Relies on _Declaration from the availability check; when it is null nothing is
			// replaced and an empty point is returned.
			if (document == null || expression == null || builderName == null || _Declaration == null)
				return SourcePoint.Empty;

			ArrayList referencesInsideExpression = new ArrayList();
			// Only references whose first name range lies inside the expression are taken, in the
			// order FindAllReferences yields them.
			foreach (IElement lReference in _Declaration.FindAllReferences())
			{
				if (expression.Range.Contains(lReference.FirstNameRange))
					// we need to replace them using reverse order so have to create list
					referencesInsideExpression.Add(lReference.ToLanguageElement());
			}

			if (referencesInsideExpression == null || referencesInsideExpression.Count == 0)
				return SourcePoint.Empty;

			string builderToString = GetBuilderToStringCall(builderName);
			return ReplaceAllReferencesInsideExpression(document, referencesInsideExpression, builderToString);
		}

		private string GetNonScalableMethodCall(TextDocument document, Expression expression, string referenceName, string builderName, bool isDetailNode)
		{
			// Used for one occurrence of the variable under a plain =: the text left of it goes
			// into Insert(0, ...) and the text right of it into Append(...). Example: s = a + s +
			// b gives sBuilder.Insert(0, a) followed by sBuilder.Append(b).
			if (document == null || expression == null || referenceName == null || builderName == null)
				return string.Empty;

			LanguageElement reference = GetReferenceFromExpression(expression, referenceName);
			if (reference == null)
				return string.Empty;

			string leftPart = GetExpressionLeftPart(document, expression, reference, referenceName);
			string rightPart = GetExpressionRightPart(document, expression, reference, referenceName);

			LanguageElement Insert = GetInsertMethodCall(new SnippetExpression(leftPart), builderName, isDetailNode);
			LanguageElement Append = GetAppendMethodCall(new SnippetExpression(rightPart), builderName, isDetailNode);

			// The Insert text keeps its line terminator and the Append text loses it, so the two
			// calls stand on separate lines and the joined text ends without a terminator where it
			// replaces the assignment.
			string InsertString = CodeRush.Language.GenerateElement(Insert);
			string AppendString = GenerateElement(Append);

			return string.Format("{0}{1}", InsertString, AppendString);
		}

		private string GetScalableMethodCallSimple(TextDocument document, SourceRange expressionRange, string builderName, SourceRange rightPartRange, bool isDetailNode)
		{
			// With += or &= the whole right side, from the expression start to the corrected end,
			// is appended; otherwise only the text after the reference, with the leading operator
			// removed. Example: s += a + b gives Append(a + b) and s = s + a + b also gives
			// Append(a + b).
			if (document == null || expressionRange == SourceRange.Empty || builderName == null|| rightPartRange == SourceRange.Empty)
				return string.Empty;

			string rightPart = string.Empty;
			if (_IsComplexOperator)
			{
				SourceRange rightPartWithPreviousText = new SourceRange(expressionRange.Start, rightPartRange.End);
				rightPart = document.GetText(rightPartWithPreviousText);
			}
			else
				rightPart = GetExpressionRightPartFromRange(document, rightPartRange);

			LanguageElement append = GetAppendMethodCall(new SnippetExpression(rightPart), builderName, isDetailNode);

			return GenerateElement(append);
		}

		private string GetScalableMethodCallComplex(TextDocument document, 
			string builderName, 
			SourceRange leftPartRange,
			SourceRange rightPartRange,
			bool isDetailNode)
		{
			// Used when the variable is not the leftmost operand: the part after it is appended
			// and the part before it inserted at 0. Example: s = a + s + b gives Append(b)
			// followed by Insert(0, a).
			if (document == null || builderName == null || leftPartRange == SourceRange.Empty || rightPartRange == SourceRange.Empty)
				return string.Empty;

			string leftPart = GetExpressionLeftPartFromRange(document, leftPartRange);
			string rightPart = GetExpressionRightPartFromRange(document, rightPartRange);

			LanguageElement Insert = GetInsertMethodCall(new SnippetExpression(leftPart), builderName, isDetailNode);
			LanguageElement Append = GetAppendMethodCall(new SnippetExpression(rightPart), builderName, isDetailNode);

			string insertString = GenerateElement(Insert);
			string appendString = CodeRush.Language.GenerateElement(Append);

			// The Append text comes first and keeps its line terminator; the Insert text comes
			// second without one, so the result ends without a trailing terminator.
			return string.Format("{0}{1}", appendString, insertString);
		}


		private string GetScalableMethodCallFromRanges(TextDocument document, 
			SourceRange expressionRange, 
			LanguageElement reference, 
			string builderName,
			SourceRange leftPartRange,
			SourceRange rightPartRange,
			bool isDetailNode)
		{
			if (document == null || expressionRange == SourceRange.Empty || reference == null || builderName == null || 
				leftPartRange == SourceRange.Empty || rightPartRange == SourceRange.Empty)
				return string.Empty;

			string result = string.Empty;
			// A reference on the left side, which includes every += or &= assignment, needs only
			// an Append; any other position needs Append and Insert.
			if (IsReferenceInLeftSide(reference))
			{
				result = GetScalableMethodCallSimple(document, expressionRange, builderName, rightPartRange, isDetailNode);
			}
			else
			{
				result = GetScalableMethodCallComplex(document, builderName, leftPartRange, rightPartRange, isDetailNode);
			}
			// The ranges were bound only so they follow the reference replacements; once their
			// text has been read the bindings are removed.
			leftPartRange.RemoveBinding();
			rightPartRange.RemoveBinding();

			return result;
		}

		// this method trys to get the most top binary expression in the current expression + the first element
		// that's not binary operator
		private LanguageElement GetTopBinaryExpression(LanguageElement active)
		{
			// Climbs from the element through parents that are binary, qualified element
			// reference, method call, method reference or element reference expressions and
			// returns the last one reached, stopping when a binary expression's parent is no
			// longer binary. Climbing into a relational, logical or conditional cast element
			// returns null, so comparisons such as a == 5 && b == 5 are not treated as
			// concatenation.
			if (active == null)
				return null;

			LanguageElement parent = active.Parent;
			LanguageElement current = active;
			// this condition is used from there: public bool x = a == 5 &&  b == 5;
			bool isCurrentBinaryExpression = (parent is BinaryOperatorExpression);
			// An arithmetic binary expression sitting directly in a relational, logical or
			// conditional cast element is returned as it is, before any climbing.
			if ((parent is RelationalOperation || parent is LogicalOperation || parent is ConditionalTypeCast)
				&& (current is BinaryOperatorExpression) && !(current is RelationalOperation || current is LogicalOperation || current is ConditionalTypeCast))
				return current;

			while (
				(parent is BinaryOperatorExpression)
				|| (parent is QualifiedElementReference)
				|| (parent is MethodCallExpression)
				|| (parent is MethodReferenceExpression)
				|| (parent is ElementReferenceExpression)
				)
			{
				current = parent;
				parent = parent.Parent;

				if (isCurrentBinaryExpression && !(parent is BinaryOperatorExpression) || (current is BinaryOperatorExpression) && !(parent is BinaryOperatorExpression))
					break;

				// this check is done to exclude these statements: public bool x = a == 5 &&  b == 5; 
				if (parent is RelationalOperation || parent is LogicalOperation || parent is ConditionalTypeCast)
					return null;
			}

			return current;
		}

		private SourceRange GetCorrectedExpressionRange(TextDocument document, Expression expression, LanguageElement reference, string builderName, ref SourceRange rightPartRange)
		{
			SourceRange referenceRange = reference.Range;
			// Cloned so the position after the reference is kept as it was before the references
			// inside the expression are replaced.
			SourcePoint lReferenceEnd = referenceRange.End.Clone();

			// we replace here because we need to get the end of expression with replaced text
			// this method use binding so the ending point of existing expression will be moved
			// forward or backward
			SourcePoint lMaxPointForReferences = ReplaceReferencesInsideExpression(document, expression, builderName);
			// When the replaced text reaches past the right part's end, the right part is rebuilt
			// from the saved reference end to the new end point and bound again, so the appended
			// text includes every replaced reference.
			if (lMaxPointForReferences > rightPartRange.End)
			{
				// remove rightPartRange binding
				rightPartRange.RemoveBinding();
				// create new rightPartRange with ending in correct position
				rightPartRange = new SourceRange(lReferenceEnd, lMaxPointForReferences);
				// bind new rightPartRange to code
				rightPartRange.BindToCode(document);
			}
			// Returns the range from the start of the expression to the end of the last
			// replacement, which GetScalableMethodCallSimple reads for compound operators.
			return new SourceRange(expression.RecoveredRange.Start, lMaxPointForReferences);
		}

		private string GetScalableMethodCallFromExpression(TextDocument document, Expression expression, LanguageElement reference, string referenceName, string builderName, bool isDetailNode)
		{
			if (document == null || expression == null || referenceName == null || builderName == null)
				return string.Empty;

			// GetLowestBinaryExpression returns element with index 0 only, so there exists situation in C# where
			// we get this result from the element: selected text: a+b+c and current expression text b+c
			// lowest expression result is b+c which is correct but we need to get a+b+c expression as a lowest
			// expression
			BinaryOperatorExpression topBinaryExpression = GetTopBinaryExpression(expression) as BinaryOperatorExpression;
			// Without a top binary expression there is nothing to split, and the empty result
			// leaves the assignment text as it was.
			if (topBinaryExpression == null)
				return string.Empty;

			// left part is expression - reference
			SourceRange leftPartRange = new SourceRange(expression.Range.Start, reference.Range.Start);
			// right part is reference - expression
			SourceRange rightPartRange = new SourceRange(reference.Range.End, topBinaryExpression.Range.End);

			// bind ranges so we can retrieve them after replacing references
			leftPartRange.BindToCode(document);
			// Both ranges are bound before GetCorrectedExpressionRange edits the document, so they
			// still point at the right text afterwards.
			rightPartRange.BindToCode(document);

			SourceRange expressionRange = GetCorrectedExpressionRange(document, expression, reference, builderName, ref rightPartRange);

			return GetScalableMethodCallFromRanges(document, expressionRange, reference, builderName, leftPartRange, rightPartRange, isDetailNode);
		}

		private string GetScalableMethodCall(TextDocument document, Expression expression, string referenceName, string builderName, bool isDetailNode)
		{
			if (document == null || expression == null || referenceName == null || builderName == null)
				return string.Empty;

			LanguageElement reference = GetReferenceFromExpression(expression, referenceName);
			if (reference == null)
				return string.Empty;

			// Returns an empty string when the variable cannot be found in the expression's
			// operands.
			return GetScalableMethodCallFromExpression(document, expression, reference, referenceName, builderName, isDetailNode); ;
		}

		private string GetComplexMethodCall(TextDocument document, Expression expression, string referenceName, string builderName, bool isDetailNode)
		{
			if (document == null || expression == null || referenceName == null || builderName == null)
				return string.Empty;

			// Reads _ExpressionReferencesCount from the IsComplexAssignment call made just before,
			// and _IsComplexOperator from SetIsComplexOperatorValue. One occurrence under a plain
			// = takes the Insert and Append path; more occurrences or a compound operator take the
			// path that replaces each occurrence with the builder's ToString call and appends.
			if ((_ExpressionReferencesCount == 1) && !_IsComplexOperator)
				return GetNonScalableMethodCall(document, expression, referenceName, builderName, isDetailNode);

			// complex expressions end always with "appends"
			return GetScalableMethodCall(document, expression, referenceName, builderName, isDetailNode);
		}

		private string GenerateElement(LanguageElement element)
		{
			if (element == null)
				return string.Empty;

			// Strips the final line terminator so the text can replace a range in the middle of a
			// line.
			string elementText = CodeRush.Language.GenerateElement(element);
			return CodeRush.StrUtil.RemoveLastLineTerminator(elementText);
		}

		// this method is used to create snippets from text of specified document
		// the important thing here is that all extra characters will be removed from
		// the expression (ie. from external objects used to store positions. see 
		// GetLeftPartFromRange() and GetRightPartFromRange() notes for more details)
		private Expression ConvertToSnippetExpression(TextDocument document, Expression expression)
		{
			if (document == null || expression == null)
				return null;

			// Takes the text the document holds in the expression's range instead of generating it
			// again from the tree.
			SourceRange expressionRange = expression.Range;

			return new SnippetExpression(document.GetText(expressionRange));
		}

		private bool IsEmptyExpressionInitialization(Variable declaration)
		{
			// Only an initialized variable can start from an empty value; a declaration without an
			// initializer gives false.
			if (declaration == null)
				return false;

			if (!(declaration is InitializedVariable))
				return false;

			return IsEmptyExpressionInitialization(((InitializedVariable)declaration).Expression);
		}

		private bool IsEmptyExpressionInitialization(Expression expression)
		{
			if (expression == null)
				return false;

			if (expression is PrimitiveExpression)
			{
				// A literal written as "" counts as an empty start. So does any primitive string
				// literal whose value is empty.
				if (expression.Name == "\"\"")
					return true;
				if (((PrimitiveExpression)expression).PrimitiveType == PrimitiveType.String && (((PrimitiveExpression)expression).PrimitiveValue as string) == string.Empty)
					return true;
			}

			// Also accepts an element named Empty with a single node named string in any letter
			// case, which covers String.Empty and string.Empty.
			if (expression.Name == "Empty" && expression.NodeCount == 1)
			{
				Expression empty = expression.Nodes[0] as Expression;
				if (empty != null && empty.Name.ToLower() == "string")
					return true;
			}
			return false;
		}

		private Expression GetAppendExpressionFromNodes(TextDocument document, Expression expression, LanguageElement reference, Expression leftSide, Expression rightSide)
		{
			// When the variable is one operand of the top binary expression, a copy of the other
			// operand is appended. Example: s = a + b + s appends a copy of a + b.
			if (document == null || expression == null || reference == null || leftSide == null || rightSide == null)
				return null;

			if (leftSide.Name == reference.Name)
				return rightSide.Clone() as Expression;
			if (rightSide.Name == reference.Name)
				return leftSide.Clone() as Expression;

			// When the variable is the left operand of the lowest binary expression, everything
			// from that expression's right operand to the end is appended. Example: s = s + a + b
			// appends the text "a + b".
			BinaryOperatorExpression lowest = GetLowestBinaryExpression(expression) as BinaryOperatorExpression;
			if (lowest != null && lowest.LeftSide.Name == reference.Name)
			{
				SourceRange rightPartRange = new SourceRange(lowest.RightSide.Range.Start, expression.Range.End);
				return new SnippetExpression(document.GetText(rightPartRange));
			}

			// Otherwise the variable stands in the middle and the text before it, without the
			// trailing operator, is used.
			return new SnippetExpression(GetExpressionLeftPart(document, expression, reference, reference.Name));
		}

		private Expression GetAppendExpressionFromAssignment(TextDocument document, Expression expression, string referenceName)
		{
			if (document == null || expression == null || referenceName == null)
				return null;

			// Fewer than two detail nodes means the expression is not a split-able operation, and
			// null is returned.
			if (expression.DetailNodeCount < 2)
				return null;

			Expression leftSide = expression.DetailNodes[0] as Expression;
			Expression rightSide = expression.DetailNodes[1] as Expression;

			if (leftSide == null || rightSide == null)
				return expression;

			LanguageElement lowestBinaryOperatorExpressionReference = GetReferenceFromExpression(expression, referenceName);
			if (lowestBinaryOperatorExpressionReference == null)
				return null;

			return GetAppendExpressionFromNodes(document, expression, lowestBinaryOperatorExpressionReference, leftSide, rightSide);
		}

		// this method is really small because here is nothing to make. GetAppendExpression returns
		// expression of type: "b+c" or "StringReference"
		private Expression GetAppendExpression(TextDocument document, LanguageElement assignment, Variable declaration, string referenceName)
		{
			// The right side is returned unchanged when it is not binary, when the operator is +=
			// or &=, or when the variable does not occur among its operands; only a plain = whose
			// right side contains the variable is narrowed. Example: s += a + b gives a + b as it
			// stands.
			if (document == null || assignment == null || declaration == null || referenceName == null)
				return null;

			Expression assignmentExpression = GetAssignmentExpression(assignment);
			if (assignmentExpression == null)
				return null;

			if (assignmentExpression.DetailNodeCount == 0 || assignmentExpression.DetailNodeCount < 2)
				return assignmentExpression;

			if (!(assignmentExpression is BinaryOperatorExpression))
				return assignmentExpression;

			if (IsConcatenationOperator(assignment))
				return assignmentExpression;

			if (GetReferenceFromExpression(assignmentExpression, referenceName) == null)
				return assignmentExpression;

			return GetAppendExpressionFromAssignment(document, assignmentExpression, referenceName);
		}

		private ExpressionCollection GetInitializeExpressions(Variable declaration)
		{
			// The initializer becomes the builder's constructor argument unless it is missing or
			// empty. Example: string s = "abc" gives new StringBuilder("abc"), while string s = ""
			// gives new StringBuilder().
			ExpressionCollection result = new ExpressionCollection();

			if (declaration == null)
				return result;

			if (!(declaration is InitializedVariable))
				return result;

			Expression initializationExpression = ((InitializedVariable)declaration).Expression;

			if (initializationExpression == null)
				return result;

			if (IsEmptyExpressionInitialization(initializationExpression))
				return result;

			result.Add(initializationExpression);

			return result;
		}

		// for example a has been declared as StringBuilder and b calls a as its first argument
		// so we have to replace "a" with "a.ToString()" in order to get valid code
		// this method can be use to replace nested references in append/insert calls
		// for example: b.ToString().Append(a.ToString().ToLower()).Insert(0, a.ToString());
		private void ReplaceReferenceInExpression(LanguageElement node, string builderName)
		{ 
		   // Swaps the node for the builder's ToString call inside its parent, using the
		   // detail-node or child-node list depending on where the node sits.
		   if (builderName == null || node == null)
				return;

			LanguageElement parent = node.Parent;
			SnippetExpression snippet = new SnippetExpression(GetBuilderToStringCall(builderName));
			if (node.IsDetailNode)
			{
				parent.ReplaceDetailNode(node, snippet);
			}
			else
				parent.ReplaceNode(node, snippet);
		}

		/// <summary>
		/// Element references with the given name are replaced and every other node is searched
		/// further; the tree is changed in place, which is why GetBuilderNewBuilderCall passes a
		/// clone.
		/// </summary>
		private void ReplaceReferencesInExpressionNodes(NodeList nodes, string referenceName, string builderName)
		{
			if (nodes == null || referenceName == null || builderName == null)
				return;

			for (int i = 0; i < nodes.Count; i++)
			{
				LanguageElement detailNode = (LanguageElement)nodes[i];

				if (detailNode is ElementReferenceExpression && (detailNode.Name == referenceName))
					ReplaceReferenceInExpression(detailNode, builderName);
				else
					ReplaceReferencesInExpression(detailNode, referenceName, builderName);
			}
		}

		private void ReplaceReferencesInExpression(LanguageElement expression, string referenceName, string builderName)
		{
			if (expression == null || referenceName == null || builderName == null)
				return;

			// Both the child nodes and the detail nodes are searched, so references anywhere in
			// the expression are reached.
			ReplaceReferencesInExpressionNodes(expression.Nodes, referenceName, builderName);
			ReplaceReferencesInExpressionNodes(expression.DetailNodes, referenceName, builderName);
		}

		private string GetBuilderTypeName()
		{
			// Joins System, Text and StringBuilder with the language's type access operator and
			// passes the result to StripNamespace.
			string fullName = string.Format("{0}{3}{1}{3}{2}", STR_System, STR_Text, STR_StringBuilder, CodeRush.Language.TypeAccessOperator);
			return CodeRush.Source.StripNamespace(fullName);
		}

		private string GetBuilderNewBuilderCall(TextDocument document, Expression expression, string referenceName, string builderName)
		{
			// Builds builderName = new StringBuilder(expression) for an assignment that starts the
			// string over; uses of the variable inside the expression become builder ToString
			// calls, on a clone so the parsed tree of the document is left as it was. C++ needs a
			// managed object creation instead of a plain one.
			if (document == null || expression == null || referenceName == null || builderName == null)
				return string.Empty;

			ExpressionCollection expressions = new ExpressionCollection();
			Expression expressionClone = expression.Clone() as Expression;
			ReplaceReferencesInExpression(expressionClone, referenceName, builderName);
			expressions.Add(expressionClone);

			TypeReferenceExpression typeReference = new TypeReferenceExpression(GetBuilderTypeName());
			Expression objectCreation = null;
			if (CodeRush.Language.IsCPlusPlus)
				objectCreation = new ManagedObjectCreationExpression(typeReference, expressions);
			else
				objectCreation = new ObjectCreationExpression(typeReference, expressions);

			Assignment assignment = ElementBuilder.BuildAssignment(builderName, objectCreation);
			// Clears the builder's top-level elements after building the assignment.
			ElementBuilder.ClearTopLevelElements();

			return GenerateElement(assignment);
		}

		private string GetBuilderToStringCall(string builderName)
		{
			// Text of the builder's ToString call, without a line terminator.
			if (builderName == null)
				return string.Empty;

			MethodCallExpression toString = ElementBuilder.BuildMethodCallExpression(builderName + string.Format("{0}ToString", CodeRush.Language.PointerAccessOperator));
			return GenerateElement(toString);
		}

		private string GetBuilderToStringCall(string builderName, LanguageElement reference)
		{
			if (builderName == null)
				return string.Empty;

			// this call is here because we can't call lenght with ToString. Right way to get
			// lenght is just by calling builderName.Length
			if (reference != null && reference.Parent is ElementReferenceExpression && reference.Parent.Name == "Length")
				return builderName;

			// can call ToString twice, so remove it
			if (reference != null && reference.Parent is MethodReferenceExpression && reference.Parent.Name.ToLower() == "tostring")
				return builderName;

			return GetBuilderToStringCall(builderName);
		}

		private string GetBuilderMethodCall(TextDocument document, LanguageElement assignment, Expression appendExpression, 
			string referenceName, string builderName)
		{
			// Chooses in this order: a format call becomes AppendFormat; a complex assignment is
			// handed to GetComplexMethodCall, whose text is returned directly; otherwise Append
			// when ShouldUseAppendExpression agrees and Insert(0, ...) when not.
			// IsComplexAssignment must run before GetComplexMethodCall because it fills
			// _ExpressionReferencesCount.
			if (document == null || assignment == null || appendExpression == null || 
				referenceName == null || builderName == null)
				return string.Empty;

			// An assignment that is itself an expression is nested inside another expression, so
			// the generated call must be an expression as well.
			bool isDetailNode = assignment is Expression;
			LanguageElement appropriateCall = null;
			if (IsExpressionStringFormat(GetAssignmentExpression(assignment), referenceName))
			{
				appropriateCall = GetAppendFormatMethodCall(document, appendExpression, referenceName, builderName);
			}
			else if (IsComplexAssignment(assignment, referenceName))
			{
				return GetComplexMethodCall(document, GetAssignmentExpression(assignment), referenceName, builderName, 
					isDetailNode);
			}
			else if (ShouldUseAppendExpression(assignment, referenceName))
			{
				appropriateCall = GetAppendMethodCall(appendExpression, builderName, isDetailNode); 
			}
			else
			{
				appropriateCall = GetInsertMethodCall(appendExpression, builderName, isDetailNode);
			}
			return GenerateElement(appropriateCall);
		}

		// generates a variable name for builder variable
		private string GetBuilderVariableName(Variable declaration)
		{
			// A variable named s gets sb; any other name gets Builder added and is formatted by
			// the FormatLocalName setting. Either result is made unique inside the enclosing
			// member. Example: message gives messageBuilder before formatting.
			string builderName = string.Empty;

			if (declaration == null)
				return builderName;

			LanguageElement parent = declaration.GetParentMethodOrAccessor();

			string lDeclarationName = declaration.Name;
			if (lDeclarationName == "s")
				return NameCollision.GetUniqueNameInsideScope(parent, "sb");

			builderName = string.Format("{0}Builder", lDeclarationName);
			builderName = CodeRush.Strings.Get("FormatLocalName", builderName);
	
			return NameCollision.GetUniqueNameInsideScope(parent, builderName);
		}

		private string GetBuilderDeclaration(TextDocument document, Variable declaration, string builderName, bool shouldUseInitialization)
		{
			// Declares the builder with or without a constructor call, depending on
			// shouldUseInitialization; the constructor receives the original initializer when it
			// is not empty.
			if (document == null || declaration == null || builderName == null)
				return string.Empty;

			ExpressionCollection expressions = GetInitializeExpressions(declaration);
			TypeReferenceExpression typeReference = new TypeReferenceExpression(GetBuilderTypeName());

			Expression objectCreation = null;
			if (CodeRush.Language.IsCPlusPlus)
				objectCreation = new ManagedObjectCreationExpression(typeReference, expressions);
			else
				objectCreation = new ObjectCreationExpression(typeReference, expressions);

			LanguageElement builderDeclaration = null;
			// The name is prefixed with what GetTypeSuffix returns for the StringBuilder type in
			// the active language.
			builderName = CodeRush.Language.GetTypeSuffix("System::Text::StringBuilder") + builderName;
			if (!shouldUseInitialization)
				builderDeclaration = ElementBuilder.BuildVariable(typeReference, builderName);
			else 
				builderDeclaration = ElementBuilder.BuildInitializedVariable(typeReference, builderName, objectCreation);

			return	GenerateElement(builderDeclaration);
		}

		private void InsertNewDeclaration(TextDocument document, SourcePoint insertionPoint, string declaration)
		{
			// An empty insertion point or empty text leaves the document unchanged; inserted text
			// is formatted.
			if (document == null || insertionPoint == SourcePoint.Empty || declaration == null ||
				declaration == string.Empty)
				return;

			SourceRange range = document.InsertText(insertionPoint, declaration);
			document.Format(range);
		}

		private void InsertBuilderDeclaration(TextDocument document, LanguageElement declaration, string stringBuilder)
		{
			if (document == null || declaration == null || stringBuilder == null)
				return;

			// Taken before the replacement so the caret lands where the original declaration
			// began.
			SourcePoint insertionPoint = declaration.Range.Start;

			ReplaceDocumentText(document, declaration.Range, stringBuilder);
			CodeRush.Caret.MoveTo(insertionPoint);
		}

		private void InlineBuilderToLastReference(TextDocument document, ArrayList references, string builderName)
		{
			if (document == null || references == null || references.Count < 1 || builderName == null)
				return;

			// Uses the entry at index 0; ReplaceInlineOldDeclaration takes this path only when
			// NeedToInlineDeclaration accepted a list with exactly one entry. Example: return s;
			// after the selection becomes return sBuilder.ToString();
			LanguageElement lastReference = references[0] as LanguageElement;
			if (lastReference == null)
				return;
			
			string builderToString = GetBuilderToStringCall(builderName, lastReference);

			ReplaceDocumentText(document, lastReference.Range, builderToString);
		}

		private bool IsExpressionStringFormat(Expression expression, string referenceName)
		{
			// True for a Format call qualified by an element named String, or for variable +
			// Format call when the right side is not itself binary; snippets are refused because
			// their text is not parsed into nodes.
			if (expression == null || referenceName == null)
				return false;

			if (expression is SnippetExpression)
				return false;

			if (expression is MethodCallExpression && expression.NodeCount == 1)
			{
				MethodReferenceExpression methodCall = expression.Nodes[0] as MethodReferenceExpression;
				if (methodCall != null && methodCall.Name == "Format")
				{
					if (methodCall.Qualifier != null && methodCall.Qualifier.Name == "String")
						return true;
				}
			}
			else if (expression is BinaryOperatorExpression)
			{
				Expression leftSide = ((BinaryOperatorExpression)expression).LeftSide;
				Expression rightSide = ((BinaryOperatorExpression)expression).RightSide;
				if (leftSide != null && leftSide.Name == referenceName && !(rightSide is BinaryOperatorExpression))
					return IsExpressionStringFormat(rightSide, referenceName);
			}
			return false;
		}

		private bool IsExpressionInitialization(LanguageElement assignment, string referenceName)
		{
			if (assignment == null || referenceName == null)
				return false;

			/*	Situation:
					string First = String.Empty; string a = String.Empty + "c" + First + "a" + First;

				We have to replace this code with:
					string First = String.Empty; StringBuilder aBuilder = new StringBuilder(String.Empty + "c"); aBuilder.Append(First).Append("a").Append(First);

				So the second initialization expression can't be used to create initial value for the builder variable
			*/
			if (_EmptyInitializationAndFirstReference)
				return false;

			// True only under a plain = whose right side is not binary, has no detail nodes, or
			// does not contain the variable, because then the old value is discarded and a new
			// builder is needed. Example: s = a + b is an initialization, s = s + a and s += a are
			// not.
			Expression assignmentExpression = GetAssignmentExpression(assignment);
			if (assignmentExpression == null)
				return false;

			string assignmentOperator = GetAssignmentOperator(assignment);

			if (!(assignmentExpression is BinaryOperatorExpression) || 
                assignmentExpression.DetailNodeCount == 0 ||
				(GetReferenceFromExpression(assignmentExpression, referenceName) == null))
			{
					if (assignmentOperator != STR_OperatorPlus && assignmentOperator != STR_OperatorAmpersand)
						return true;
			}

			return false;
		}

		private bool IsFirstAssignment(ArrayList references, int index)
		{
			// The first reference is always a first assignment; a later one qualifies only when
			// every reference in an assignment, walking back to index 1, lies in an else branch
			// whose whole if-else chain contains all references up to it.
			if (references == null)
				return false;

			if (references.Count == 0 || references.Count <= index)
				return false;

			if (index == 0)
				return true;

			// check if the previous reference is under same If and Else
			for (int i = index; i >= 1; i--)
			{
				LanguageElement reference = references[i] as LanguageElement;
				if (reference != null)
				{
					Assignment assignmentParent = reference.GetParent(LanguageElementType.Assignment) as Assignment;
					if (assignmentParent != null && !UnderSameConditionalTree(references, i, assignmentParent))
						return false;
				}
			}
			return true;
		}

		private bool IsFirstAssignmentInitialization(ArrayList references)
		{
			// The first reference inside the selection must be the left side of an assignment that
			// IsExpressionInitialization accepts. ReplaceWithStringBuilder computes this before
			// the references are rewritten, while the tree still reflects the original code.
			if (references == null || references.Count == 0)
				return false;

			LanguageElement firstReference = references[0] as LanguageElement;
			if (firstReference == null)
				return false;

			Assignment assignment = firstReference.GetParent(LanguageElementType.Assignment) as Assignment;
			if (assignment == null)
				return false;

			Expression leftSide = assignment.LeftSide;
			if (leftSide == null || leftSide.Name != firstReference.Name)
				return false;

			if (IsExpressionInitialization(assignment, firstReference.Name))
				return true;
			
			return false;
		}

		private SourceRange GetConditionalTreeRange(LanguageElement parent)
		{
			// Widens the range backward over elements that report CompletesPrevious and over Else
			// parents, keeping the original end. Example: starting from an inner else branch, the
			// range begins at the if that starts the chain.
			if (parent == null)
				return SourceRange.Empty;

			SourcePoint startPoint = parent.Range.Start;
			SourcePoint endPoint = parent.Range.End;
			while (true)
			{
				if (parent.CompletesPrevious)
				{
					parent = parent.PreviousCodeSibling;
					startPoint = parent.Range.Start;
				}
				else if (parent.Parent is Else)
				{
					parent = parent.Parent;
					startPoint = parent.Range.Start;
				}
				else
					break;
			}
			return new SourceRange(startPoint, endPoint);
		}

		private bool UnderSameConditionalTree(ArrayList references, int index, Assignment assignment)
		{
			// Without an enclosing Else the answer is false; otherwise every reference from index
			// down to 0 must lie within that else chain's range.
			if (references == null || references.Count == 0 || assignment == null)
				return false;

			Else lvElse = assignment.GetParent(LanguageElementType.Else) as Else;
			if (lvElse == null)
				return false;

			SourceRange rangeToCheck = GetConditionalTreeRange(lvElse);

			for (int i = index; i >= 0; i--)
			{
				LanguageElement reference = references[i] as LanguageElement;
				if (reference != null)
				{
					if (!rangeToCheck.Contains(reference.Range))
						return false;
				}
			}
			return true;
		}

		private void GetReferencesCount(Expression expression, string referenceName)
		{
			// Counts by name through the detail nodes recursively, like
			// IsValidExpressionReferenceCount, but only nodes that are expressions and into
			// _ExpressionReferencesCount; the caller resets the counter.
			if (expression == null || referenceName == null)
				return;

			for (int i = 0; i < expression.DetailNodeCount; i++)
			{
				Expression detailNode = expression.DetailNodes[i] as Expression;
				if (detailNode == null)
					continue;

				if (detailNode.Name == referenceName)
					_ExpressionReferencesCount++;

				GetReferencesCount(detailNode, referenceName);
			}
		}

		private bool IsComplexAssignmentsExpression(LanguageElement assignment, string referenceName, Expression lExpression)
		{
			// A += or &= assignment whose right side contains the variable is complex, since the
			// old value would be added twice.
			if (IsConcatenationOperator(assignment) && _ExpressionReferencesCount > 0)
			{
				return true;
			}

			// With a single occurrence, the assignment is simple when the variable is the right
			// operand of the top binary expression, the left operand of the lowest one, or the
			// right operand of an expression that is itself the lowest. Example: a + b + s and s +
			// a + b are simple, a + s + b is complex.
			LanguageElement lTopMostBinaryExpression = GetTopBinaryExpression(lExpression);
			if (lTopMostBinaryExpression != null)
			{
				LanguageElement lRightSide = ((BinaryOperatorExpression)lTopMostBinaryExpression).RightSide;
				if (lRightSide != null &&  lRightSide.Name == referenceName && _ExpressionReferencesCount == 1)
				{
					return false;
				}
			}

			BinaryOperatorExpression binaryOperatorExpression = GetLowestBinaryExpression(lExpression) as BinaryOperatorExpression;
			if (binaryOperatorExpression == null)
				return false;

			Expression leftSide = binaryOperatorExpression.LeftSide;
			if (binaryOperatorExpression == null)
				return false;

			if (leftSide.Name == referenceName && _ExpressionReferencesCount == 1)
			{
				return false;
			}

			// The two ToString texts are compared to tell whether the whole expression is the
			// lowest binary expression.
			if (lExpression.ToString() == binaryOperatorExpression.ToString() && 
				binaryOperatorExpression.RightSide != null && binaryOperatorExpression.RightSide.Name == referenceName && 
				_ExpressionReferencesCount == 1)
			{
				return false;
			}

			return true;
		}

		private bool IsComplexAssignment(LanguageElement assignment, string referenceName)
		{
			// Only binary right sides can be complex; the counter is reset before counting, and no
			// occurrence of the variable means not complex.
			if (assignment == null || referenceName == null)
				return false;

			Expression assignmentExpression = GetAssignmentExpression(assignment);
			if (assignmentExpression == null)
				return false;

			if (!(assignmentExpression is BinaryOperatorExpression))
				return false;

			_ExpressionReferencesCount = 0;
			GetReferencesCount(assignmentExpression, referenceName);

			if (_ExpressionReferencesCount == 0)
				return false;

			return IsComplexAssignmentsExpression(assignment, referenceName, assignmentExpression);
		}

		private bool IsReferenceInLeftSide(LanguageElement reference)
		{
			if (reference == null)
				return false;

			// A += or &= assignment counts as having the variable on the left, since it adds to
			// the variable's current value.
			if (_IsComplexOperator)
				return true;

			BinaryOperatorExpression binaryExpression = reference.Parent as BinaryOperatorExpression;
			if (binaryExpression == null)
				return false;

			if (binaryExpression.LeftSide.Name == reference.Name)
				return true;

			return false;
		}

		private bool IsConcatenationOperator(LanguageElement assignment)
		{
			// An element that is not an assignment yields a null operator, which matches neither
			// constant.
			string assignmentOperator = GetAssignmentOperator(assignment);
			return (assignmentOperator == STR_OperatorPlus || assignmentOperator == STR_OperatorAmpersand);
		}

		private bool NeedToInlineDeclaration(ArrayList references)
		{
			if (references == null)
				return false;

			// if we have single reference after selection then we have to inline
			// declaration to selection range
			if (references.Count == 1)
			{
				LanguageElement reference = references[0] as LanguageElement;
				if (reference == null)
					return false;

				Assignment assignment = reference.GetParent(LanguageElementType.Assignment) as Assignment;
				if (assignment == null)
					return true;

				Expression leftSide = assignment.LeftSide;
				if (leftSide == null || leftSide.Name == reference.Name)
					return false;

				Expression assignmentExpression = assignment.Expression;
				if (assignmentExpression == null || assignmentExpression.Name == reference.Name)
					return false;

				return true;
			}
			return false;
		}

		private bool ShouldUseAppendExpression(LanguageElement assignment, string referenceName)
		{
			if (assignment == null || referenceName == null)
				return false;

			// Append is chosen for the flag, for += or &=, and for a binary right side whose right
			// operand is not the variable; s = x + s ends with the variable, so it gets Insert
			// instead.
			if (_EmptyInitializationAndFirstReference)
				return true;

			if (IsConcatenationOperator(assignment))
				return true;

			Expression assignmentExpression = GetAssignmentExpression(assignment);
			if (assignmentExpression == null)
				return false;

			BinaryOperatorExpression binaryOperatorExpression = assignmentExpression as BinaryOperatorExpression;
			if (binaryOperatorExpression == null)
				return false;

			LanguageElement rightExpression = binaryOperatorExpression.RightSide;
			if (rightExpression == null)
				return false;

			if (rightExpression.Name != referenceName)
				return true;

			return false;
		}

		private void SetIsComplexOperatorValue(LanguageElement assignment)
		{
			if (assignment == null)
				return;

			// Stored in a field because GetComplexMethodCall, GetScalableMethodCallSimple and
			// IsReferenceInLeftSide read it while the same assignment is rewritten.
			_IsComplexOperator = IsConcatenationOperator(assignment);
		}

		private bool ShouldUseInitialization(Variable variable, bool firstInitialization)
		{
			// always add inlined constructor if the first initialization doesn't exist
			bool shouldUseInitialization = !firstInitialization;

			// A declaration with an initializer always gets a constructor call; one without gets a
			// constructor call only when the first reference in the selection does not already
			// start the builder. Example: string s; followed by s = "a" declares the builder
			// without one, and the assignment becomes the new builder.
			if (variable == null)
				return shouldUseInitialization;

			if (variable is InitializedVariable)
				return true;

			return shouldUseInitialization;
		}

		private void ReplaceOldDeclaration(TextDocument document, TextViewSelection selection, Variable declaration, ArrayList outsideReferences, string builderName)
		{
			if (document == null || selection == null || declaration == null || outsideReferences == null || builderName == null)
				return;

			bool needCarriageReturn;
			// The string is declared again after the rewritten code so that uses after the
			// selection keep working with the builder's result.
			SourcePoint newDeclarationPoint = GetNewDeclarationPoint(selection, declaration, outsideReferences, out needCarriageReturn);
			string newDeclaration = GetNewDeclaration(declaration, builderName, needCarriageReturn);

			InsertNewDeclaration(document, newDeclarationPoint, newDeclaration);
		}

		private void ReplaceDocumentText(TextDocument document, SourceRange range, string text)
		{
			if (document == null || range == SourceRange.Empty || text == null)
				return;

			// Deletes before inserting at the old start, then formats only the inserted text.
			document.DeleteText(range);
			SourceRange insertedRange = document.InsertText(range.Start, text);
			document.Format(insertedRange);
		}

		private void ReplaceReferenceWithToStringCall(TextDocument document, LanguageElement reference, string builderName)
		{
			if (document == null || reference == null || builderName == null)
				return;

			// The ToString variant is chosen from the reference's parent, so Length and ToString
			// uses are left on the builder itself.
			string builderToString = GetBuilderToStringCall(builderName, reference);
			ReplaceDocumentText(document, reference.Range, builderToString);
		}

		private void ReplaceAssignmentWithBuilderNewCall(TextDocument document, SourceRange assignmentRange, Expression expression, string referenceName, string builderName)
		{
			if (document == null || assignmentRange == SourceRange.Empty || expression == null || referenceName == null || builderName == null)
				return;

			// The whole assignment is replaced by the builder creation text.
			string expressionToInsert = GetBuilderNewBuilderCall(document, expression, referenceName, builderName);
			ReplaceDocumentText(document, assignmentRange, expressionToInsert);
		}

		private void ReplaceAssignmentWithBuilderAppropriateCall(TextDocument document, LanguageElement assignment, string referenceName, string builderName, Expression appendExpression)
		{
			if (document == null || assignment == null || referenceName == null || builderName == null || appendExpression == null)
				return;

			// Must run before GetBuilderMethodCall, whose helpers read _IsComplexOperator.
			SetIsComplexOperatorValue(assignment);

			SourceRange assignmentRange = assignment.Range;

			// Created before GetBuilderMethodCall, which on the scalable path replaces references
			// inside the assignment; the replaced range ends at this edit point instead of the old
			// end of assignmentRange, whose text has moved.
			EditPoint pushableEP = CodeRush.EditPoints.New(document, assignmentRange.End);
			pushableEP.IsPushable = true;

			string builderMethodCall = GetBuilderMethodCall(document, assignment, appendExpression, referenceName, builderName);

			SourceRange newRange = new SourceRange(assignmentRange.Start, pushableEP.ToSourcePoint());
			ReplaceDocumentText(document, newRange, builderMethodCall);
		}

		private void ReplaceAssignmentWithBuilderCall(TextDocument document, Variable declaration, ArrayList replacedAssignments, LanguageElement assignment, string referenceName, string builderName)
		{
			if (document == null || declaration == null || replacedAssignments == null || assignment == null || referenceName == null || builderName == null)
				return;

			// The assignment is recorded even when it is later left unchanged because no append
			// expression is found.
			replacedAssignments.Add(assignment);

			// An assignment that starts the string over becomes a new builder; any other one
			// becomes an Append, Insert or AppendFormat call.
			if (IsExpressionInitialization(assignment, referenceName))
			{
				ReplaceAssignmentWithBuilderNewCall(document, assignment.Range, GetAssignmentExpression(assignment), referenceName, builderName);
			}
			else
			{
				Expression appendExpression = GetAppendExpression(document, assignment, declaration, referenceName);
				if (appendExpression == null)
					return;

				ReplaceAssignmentWithBuilderAppropriateCall(document, assignment, referenceName, builderName, appendExpression);
			}
		}

		private void ReplaceBuilderDeclaration(TextDocument document, Variable declaration, string builderName, bool firstInitialization)
		{
			if (document == null || declaration == null || builderName == null)
				return;

			// Decides between a bare builder declaration and one with a constructor call before
			// the declaration text is built.
			bool shouldUseInitialization = ShouldUseInitialization(declaration, firstInitialization);
			string builderDeclaration = GetBuilderDeclaration(document, declaration, builderName, shouldUseInitialization);
			InsertBuilderDeclaration(document, declaration, builderDeclaration);
		}

		private void ReplaceInlineOldDeclaration(TextDocument document, TextViewSelection selection, Variable declaration, ArrayList outsideReferences, string builderName)
		{
			if (document == null || selection == null || declaration == null || outsideReferences == null || builderName == null)
				return;

			// With no references after the selection nothing is added; one inlinable reference is
			// replaced in place; otherwise the string is declared again.
			if (outsideReferences.Count > 0)
			{
				if (NeedToInlineDeclaration(outsideReferences))
				{
					InlineBuilderToLastReference(document, outsideReferences, builderName);
				}
				else
				{
					ReplaceOldDeclaration(document, selection, declaration, outsideReferences, builderName);
				}
			}
		}

		private void ReplaceWithStringBuilder(TextDocument document, TextViewSelection selection, Variable declaration, ArrayList references)
		{
			if (document == null || selection == null || declaration == null || references == null || references.Count == 0)
				return;

			// The builder name is chosen once and passed to every step, so all rewritten code
			// refers to the same variable.
			string builderName = GetBuilderVariableName(declaration);

			ArrayList referencesInSelection = GetReferencesInsideSelection(references, selection);
			ArrayList referencesOutsideSelection = GetReferencesOutsideSelection(references, selection);

			// References after the selection are handled first, the selection next and the
			// declaration last, so each edit only shifts text after the elements still to be
			// edited.
			ReplaceInlineOldDeclaration(document, selection, declaration, referencesOutsideSelection, builderName);

			// Read before ReplaceReferences changes the assignments it inspects.
			bool firstInitialization = IsFirstAssignmentInitialization(referencesInSelection);
			ReplaceReferences(document, declaration, referencesInSelection, builderName);
			ReplaceBuilderDeclaration(document, declaration, builderName, firstInitialization);
		}

		private void InitializeFields()
		{
			// INIT
			_ReferencesCount = 0;
			// Called before each availability check and at teardown, so the cached declaration,
			// element builder and preview lists are rebuilt for the current code.
			_Declaration = null;
			_UseCodeRanges = null;
			_ElementBuilder = null;
			_RemoveCodeRanges = null;
			_InsertCodePoints = null;
			_AreReferencesOutSideSelection = false;
			_EmptyInitializationAndFirstReference = false;
		}

		private DevExpress.CodeRush.StructuralParser.ElementBuilder ElementBuilder
		{
			get 
			{
				// Created from the active language on first use, so generated code follows the
				// language of the current document.
				if (_ElementBuilder == null)
					_ElementBuilder = CodeRush.Language.GetActiveElementBuilder();
				return _ElementBuilder;
			}
		}

		#region Event Handlers

		private void rpUseStringBuilder_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			// Fields are cleared first because GetAvailability and the checks it calls accumulate
			// state in them.
			InitializeFields();
			ea.Availability = GetAvailability(ea);
		}

		private void rpUseStringBuilder_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			// The declaration is looked up again from the element and selection given with this
			// event rather than taken from _Declaration.
			Variable declaration = GetStringDeclaration(ea.Element, ea.TextView.Selection);
			if (declaration == null)
				return;

			ArrayList references = GetAllReferences(declaration);
			if (references == null || references.Count == 0)
				return;

			ReplaceWithStringBuilder(ea.TextDocument, ea.TextView.Selection, declaration, references);
		}

		private void rpUseStringBuilder_SetUp(object sender, SetUpRefactoringEventArgs ea)
		{
			// Resets the compound-operator flag so the first assignment rewritten does not see a
			// value left over from an earlier run.
			_IsComplexOperator = false;
		}

		private void rpUseStringBuilder_TearDown(object sender, TearDownRefactoringEventArgs ea)
		{
			InitializeFields();
		}
		#endregion

		private void CreateCodePreviewWindows(PrepareContentPreviewEventArgs ea)
		{
			// Mirrors the decisions of ReplaceWithStringBuilder without editing: it previews the
			// builder declaration at the original declaration and, when references outside the
			// selection are not inlined, the string re-declaration at the element
			// NearestElementDetection picks.
			Variable lMainStringDeclaration = GetStringDeclaration(ea.Element, ea.TextView.Selection);

			if (lMainStringDeclaration == null)
				return;

			ArrayList lReferences = GetAllReferences(lMainStringDeclaration);
			if (lReferences == null || lReferences.Count == 0)
				return;

			string lNewBuilderName = GetBuilderVariableName(lMainStringDeclaration);

			ArrayList lReferencesInSelection = GetReferencesInsideSelection(lReferences, ea.TextView.Selection);
			ArrayList lReferencesOutSideSelection = GetReferencesOutsideSelection(lReferences, ea.TextView.Selection);
			bool lIsFirstInitialization = IsFirstAssignmentInitialization(lReferencesInSelection);
			bool lShouldUseInitialization = ShouldUseInitialization(lMainStringDeclaration, lIsFirstInitialization);
			string lInsructionText = GetBuilderDeclaration(ea.TextDocument, lMainStringDeclaration, GetBuilderVariableName(lMainStringDeclaration), lShouldUseInitialization);

			ea.AddCodePreview(lMainStringDeclaration.Range.Start, lInsructionText, true);

			// The flag was set during the availability check when some reference lay outside the
			// selection.
			if (_AreReferencesOutSideSelection)
			{
				if (!NeedToInlineDeclaration(lReferencesOutSideSelection))
				{
					LanguageElement lTargetElement = NearestElementDetection.GetTargetElement(lMainStringDeclaration, lReferencesOutSideSelection);
					if (lTargetElement != null)
					{
						string lNewDeclarationInstructionText = CodeRush.StrUtil.RemoveLastLineTerminator(GetNewDeclaration(lMainStringDeclaration, lNewBuilderName, false));
												
						ea.AddCodePreview(lTargetElement.Range.Start, lNewDeclarationInstructionText, true);
					}
				}
			}	
		}

		private void rpUseStringBuilder_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
		{
			// The preview lists are filled on demand for _Declaration; if they are still null
			// afterwards, no preview is shown.
			if (_UseCodeRanges == null || _RemoveCodeRanges == null)
			{
				GetPreviewRanges(_Declaration, ea.TextView.Selection);
				if (_UseCodeRanges == null || _RemoveCodeRanges == null)
					return;
			}

			CreateCodePreviewWindows(ea);
			
			// Without insert points the code previews are shown but the highlights, strikethroughs
			// and insert marks are not.
			if (_InsertCodePoints == null)
				return;

			for (int i = 0; i < _UseCodeRanges.Count; i++)
			{
				ea.AddBrushStrokeHighlighter((SourceRange)_UseCodeRanges[i]);
			}

			for (int i = 0; i < _RemoveCodeRanges.Count; i++)
			{
				ea.AddStrikethrough((SourceRange)_RemoveCodeRanges[i]);
			}

			for (int i = 0; i < _InsertCodePoints.Count; i++)
			{
				ea.AddInsertSymbol((SourcePoint)_InsertCodePoints[i]);
			}
		}
	}
}
