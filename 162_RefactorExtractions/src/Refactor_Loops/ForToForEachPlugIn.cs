/*
 * Rewrites a counting for loop over an indexed collection into a foreach loop. The availability
 * check sends the loop's initializer, condition and incrementor through a chain of validators that
 * accept a counter starting at literal 0, a comparison against a collection (directly, via sizeof,
 * or as X - 1 with <=) and a step of one. Along the way it stores the collection expression and
 * the counter's name and type in instance fields. Preview and apply read those fields, clone the
 * loop, replace each collection[counter] access in the clone with a new foreach variable and
 * generate the text. Apply then deletes the old loop's range and inserts that text, and
 * InitializeFields resets the shared state before each availability check and after apply.
 */
using System;
using System.ComponentModel;
using System.Collections;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using EnvDTE;
using EnvDTE80;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor.Core;
using TextDocument = DevExpress.CodeRush.Core.TextDocument;
using Expression = DevExpress.CodeRush.StructuralParser.Expression;

namespace Refactor_Loops
{
	/// <summary>
	/// A refactoring plug-in whose provider raises four events: availability, preview preparation,
	/// preview hiding and apply. The handlers share the per-operation fields declared below.
	/// </summary>
	public class ForToForEachPlugIn : StandardPlugIn
	{
		/// <summary>
		/// Used as the fallback foreach variable name and as the suffix that makes a generated name
		/// unique, for example customerItem or intItem.
		/// </summary>
		private const string STR_DefaultForEachVarName = "Item";
		/// <summary>
		/// Full type name that GetDeclarationTypeName and IsValidLoopConditionRightExpressionType
		/// compare against when deciding whether a collection is enumerable.
		/// </summary>
		private const string STR_SystemIEnumerable = "System.Collections.IEnumerable";
		/// <summary>
		/// Created and wired to the four event handlers in InitializeComponent. Its display texts
		/// are replaced afterwards by LoadUserInterfaceText.
		/// </summary>
		private RefactoringProvider rpForToForEach;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Cache behind the TextDocument property. InitializeFields clears it so each operation
		/// reads the document that is active at that time.
		/// </summary>
		private TextDocument _TextDocument;
		/// <summary>
		/// Cache behind the ElementBuilder property, cleared together with the document cache.
		/// </summary>
		private ElementBuilder _ElementBuilder;
		/// <summary>
		/// Clone of the collection expression found in the loop condition. It is set during the
		/// availability check and read later by naming, type lookup, indexer matching and
		/// generation.
		/// </summary>
		private Expression _ForLoopExpression;
		/// <summary>
		/// Counter name recorded by AreValidLoopArguments only after the whole header validates. It
		/// is used to match collection[counter] and to rebuild the counter initializer and
		/// increment.
		/// </summary>
		private string _ForLoopIteratorVarName;
		/// <summary>
		/// Declared or inferred counter type. It is used when a counter initializer has to be
		/// emitted before the generated foreach.
		/// </summary>
		private string _ForLoopIteratorVarType;
		/// <summary>
		/// Base name produced by GetFirstAvailableIteratorVarName. Later attempts in
		/// GetNextIteratorVarNameByIndex append a suffix to it.
		/// </summary>
		private string _ForEachVarName;
		/// <summary>
		/// Element type saved by the preview so that IsRedundantVariable can be called from preview
		/// code that has no type parameter.
		/// </summary>
		private string _ForEachVarType;
		/// <summary>
		/// Name of a body variable that IsRedundantVariable took as a copy of the indexed element.
		/// ElementInsideIndexerExpression then treats references to it like collection[counter].
		/// </summary>
		private string _RedundantVariableName;
		/// <summary>
		/// Set only when the resolved collection type is an array type, and IsRedundantVariable
		/// acts only when it is set.
		/// </summary>
		private bool _IsArrayExpressionType;
		/// <summary>
		/// Text of the generated foreach without any counter initializer. The preview shows its
		/// first line.
		/// </summary>
		private string _CodePreviewWindowText;
		/// <summary>
		/// Clone of the loop under preview, set in PreparePreview and cleared in HidePreview.
		/// </summary>
		private For _ActiveFor;

		/// <summary>
		/// InitializeComponent must run first because LoadUserInterfaceText writes into the
		/// provider that it creates.
		/// </summary>
		public ForToForEachPlugIn()
		{
			InitializeComponent();
			LoadUserInterfaceText();
		}
		/// <summary>
		/// Replaces the texts set in InitializeComponent with the values from the UI resources.
		/// </summary>
		public void LoadUserInterfaceText()
		{
			rpForToForEach.ActionHintText = DevExpress.Refactor.Core.UI.ForToForEach.Name;
			rpForToForEach.Description = DevExpress.Refactor.Core.UI.ForToForEach.Description;
			rpForToForEach.DisplayName = DevExpress.Refactor.Core.UI.ForToForEach.Name;
		}

		#region PlugIn Overrides
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		#endregion

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.rpForToForEach = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpForToForEach)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();

			// 
			// rpForToForEach
			// 
			this.rpForToForEach.ActionHintText = "$For to ForEach";
			this.rpForToForEach.AutoActivate = true;
			this.rpForToForEach.AutoUndo = true;
			this.rpForToForEach.Description = "$Converts active For loop to ForEach loop.";
			this.rpForToForEach.ProviderName = "For to ForEach";
			this.rpForToForEach.Register = true;
			this.rpForToForEach.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpForToForEach_CheckAvailability);
			this.rpForToForEach.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpForToForEach_PreparePreview);
			this.rpForToForEach.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpForToForEach_HidePreview);
			this.rpForToForEach.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpForToForEach_Apply);
			((System.ComponentModel.ISupportInitialize)(this.rpForToForEach)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

		/// <summary>
		/// The refactoring is offered only with no text selected and the caret between the start of
		/// the for statement and the start of its first detail. For for (int i = 0; ...) the caret
		/// may sit on for or on the opening parenthesis, but not at int or in the body.
		/// </summary>
		private bool IsValidSelection(TextViewSelection selection, SourcePoint caretPos, For activeFor)
		{
			if (selection == null || caretPos == SourcePoint.Empty || activeFor == null || activeFor.FirstDetail == null)
				return false;
			// Do not cause another refactoring
			if (selection.Exists)
				return false;
			// The first detail is the initializer, so the start of its range marks the end of the
			// allowed caret area.
			SourcePoint forInitializerStartPos = activeFor.FirstDetail.Range.Start;
			SourceRange forLoopSelection = new SourceRange(activeFor.Range.Start, forInitializerStartPos);
			// Current cursor positions are valid if they are within the for statement, but not within its initializer block
			if (forLoopSelection.Contains(caretPos) && caretPos != forInitializerStartPos)
				return true;
			// The caret lies outside the header area or exactly at the initializer start.
			return false;
		}
		/// <summary>
		/// Validates an assignment-style initializer such as i = 0, where i is declared before the
		/// loop. It finds the declaration, walks up to the enclosing for statement and checks every
		/// use of the variable. The type comes from the declaration, and the right side must be the
		/// literal 0.
		/// </summary>
		private bool AreValidLoopInitializationSides(Expression leftSide, Expression rightSide, out string iteratorVarType)
		{
			iteratorVarType = string.Empty;

			// Check the expression sides, and the for statement
			if (leftSide == null || rightSide == null)
				return false;

			// Find the declaration of the variable at the left side of the expression (not necessarily in source code)
			BaseVariable iteratorDeclarationByValue = CodeRush.Refactoring.FindLocalDeclaration(leftSide) as BaseVariable;
			// No local declaration exists for the left side, so the assigned name is not a counter
			// this refactoring can track.
			if (iteratorDeclarationByValue == null)
				return false;

			// Find the For loop statement the left side of the expression was found
			IForStatement forStatement = null;
			// Climbs parent by parent until a for statement is found. If none is found,
			// forStatement stays null and AreValidIteratorReferences rejects the loop.
			IElement forStatementElement = leftSide;
			while (forStatement == null && forStatementElement != null)
			{
				forStatement = forStatementElement.Parent as IForStatement;
				forStatementElement = forStatementElement.Parent;
			}
			// Check for validity of the variable in the for statement context (initiaizer, condition, incrementors, and code)
			if (!AreValidIteratorReferences(iteratorDeclarationByValue, forStatement))
				return false;

			// The out type is set only once the references pass, so rejected cases keep the empty
			// string.
			iteratorVarType = iteratorDeclarationByValue.MemberType;
			return IsValidLoopInitializationExpression(rightSide);
		}
		/// <summary>
		/// Checks every reference to a counter declared outside the loop. References that start
		/// before the loop block are ignored, any reference after the block's end rejects the loop,
		/// and references inside must be direct children of an indexer, a method call expression or
		/// a method call statement.
		/// </summary>
		private bool AreValidIteratorReferences(BaseVariable declaration, IForStatement forStatement)
		{
			// The for statement must have source ranges and be a block with a code range, because
			// that range is what references are measured against.
			if (declaration == null || forStatement == null || forStatement.Ranges == null || forStatement.Ranges.Count == 0)
				return false;
			DelimiterCapableBlock forBlock = forStatement as DelimiterCapableBlock;
			if (forBlock == null || forBlock.BlockCodeRange.IsEmpty)
				return false;
			// References are searched within the declaration's parent, so uses elsewhere in that
			// scope are found too.
			IElement declarationInitializerScope = declaration.Parent;
			if (declarationInitializerScope == null)
				return false;
			SourceRange forBlockSourceRange = forBlock.BlockCodeRange;
			ReferenceSearcher searcher = new ReferenceSearcher();
			IElementCollection references = searcher.FindLiteReferences(declarationInitializerScope, (IElement)declaration);
			// An empty result is accepted, which covers a declaration with no reference to it.
			if (references == null || references.Count == 0)
				return true; // Cursor is situated on the Iterator Variable Declaration itself in Initializer
			for (int referenceIndex = 0; referenceIndex < references.Count; referenceIndex++)
			{
				IElement reference = references[referenceIndex];
				// References without a name range cannot be placed, so they are skipped and not
				// rejected.
				if (reference == null || reference.NameRanges == null || reference.NameRanges.Count == 0)
					continue;
				SourceRange foundReferenceRange = reference.NameRanges[0].ToSourceRange();
				// Uses before the loop block, such as earlier code or the loop header, are
				// ignored.
				if (foundReferenceRange.StartsBefore(forBlockSourceRange.Start.Line, forBlockSourceRange.Start.Offset))
					continue;
				else
				{
					// A use after the loop block means the counter's value is read outside the
					// loop, which rejects the loop.
					if (foundReferenceRange.StartsAfter(forBlockSourceRange.End.Line, forBlockSourceRange.End.Offset))
						return false;
					// Inside the block, only a use as an indexer argument or inside a method call
					// is allowed. A bare read such as x = i rejects the loop.
					IElement iteratorDeclarationParent = reference.Parent;
					if (iteratorDeclarationParent == null || (!(iteratorDeclarationParent is IIndexerExpression) && !(iteratorDeclarationParent is IMethodCallExpression) && !(iteratorDeclarationParent is IMethodCallStatement)))
						return false;
				}
			}
			// Every reference inside the block passed.
			return true;
		}
		/// <summary>
		/// Accepts only a primitive expression whose name is exactly 0. A variable holding zero, or
		/// a spelling such as 0x0, is rejected.
		/// </summary>
		private bool IsValidLoopInitializationExpression(Expression expression)
		{
			if (expression == null)
				return false;
			if (!(expression is PrimitiveExpression))
				return false;
			if (((PrimitiveExpression)expression).Name == "0")
				return true;
			return false;
		}
		/// <summary>
		/// Validates a counter declared in the header, for example int i = 0, and reports its type
		/// through the out parameter.
		/// </summary>
		private bool IsValidLoopInitialization(InitializedVariable initialization, out string iteratorVarType)
		{
			iteratorVarType = string.Empty;
			if (initialization == null)
				return false;
			// The declared type is kept unless it is implicit or empty. In that case the type of
			// the initial value is used, for example int for var i = 0.
			iteratorVarType = initialization.MemberType;
			Expression initializationExpression = initialization.Expression;
			if (initializationExpression == null)
				return false;
			// Implicit variable type determination (for example, for (var i = 0; i < 10000; i++))
			if (initialization is ImplicitVariable || string.IsNullOrEmpty(iteratorVarType))
				iteratorVarType = CodeRush.Refactoring.GetExpressionTypeName(initializationExpression);

			// The declaration form skips the reference checks that the assignment forms run.
			return IsValidLoopInitializationExpression(initializationExpression);
		}
		/// <summary>
		/// Assignment written as an expression, whose value is on RightSide.
		/// </summary>
		private bool IsValidLoopInitialization(AssignmentExpression initialization, out string iteratorVarName, out string iteratorVarType)
		{
			iteratorVarName = string.Empty;
			iteratorVarType = string.Empty;
			if (initialization == null || initialization.LeftSide == null)
				return false;
			Expression initializationLeftSide = initialization.LeftSide;
			// The name is reported even when validation fails later. Callers use it only after a
			// true result.
			iteratorVarName = initializationLeftSide.Name;
			Expression initializationRightSide = initialization.RightSide;
			if (initializationRightSide == null)
				return false;

			return AreValidLoopInitializationSides(initializationLeftSide, initializationRightSide, out iteratorVarType);
		}
		/// <summary>
		/// Assignment written as a statement, whose value is on Expression and not on RightSide.
		/// </summary>
		private bool IsValidLoopInitialization(Assignment initialization, out string iteratorVarName, out string iteratorVarType)
		{
			iteratorVarName = string.Empty;
			iteratorVarType = string.Empty;
			if (initialization == null || initialization.LeftSide == null)
				return false;
			Expression initializationLeftSide = initialization.LeftSide;
			iteratorVarName = initializationLeftSide.Name;
			Expression initializationRightSide = initialization.Expression;
			if (initializationRightSide == null)
				return false;

			return AreValidLoopInitializationSides(initializationLeftSide, initializationRightSide, out iteratorVarType);
		}
		/// <summary>
		/// Dispatches on the initializer's element kind. Any kind other than a declaration or one
		/// of the two assignment forms is rejected.
		/// </summary>
		private bool IsValidLoopInitialization(LanguageElement initialization, out string iteratorVarName, out string iteratorVarType)
		{
			iteratorVarName = string.Empty;
			iteratorVarType = string.Empty;
			if (initialization == null)
				return false;
			// The element's own name is used for declarations. The assignment overloads overwrite
			// it with the left side's name.
			iteratorVarName = initialization.Name;
			if (initialization is InitializedVariable)
				return IsValidLoopInitialization((InitializedVariable)initialization, out iteratorVarType);
			else if (initialization is AssignmentExpression)
				return IsValidLoopInitialization((AssignmentExpression)initialization, out iteratorVarName, out iteratorVarType);
			else if (initialization is Assignment)
				return IsValidLoopInitialization((Assignment)initialization, out iteratorVarName, out iteratorVarType);
			// No supported initializer kind matched.
			return false;
		}
		/// <summary>
		/// Decides whether the condition's bound refers to an enumerable collection and records
		/// that collection in _ForLoopExpression. Accepted cases are an enumerable resolved
		/// element, an array type reference (which also sets _IsArrayExpressionType), the generic
		/// array signature, and a type whose element type resolves to a type implementing the
		/// enumerable interface.
		/// </summary>
		private bool IsValidLoopConditionRightExpressionType(Expression rightSide)
		{
			if (rightSide == null)
				return false;
			// The expression's first detail is taken as the collection when it is an expression.
			// Otherwise the expression itself is used.
			Expression rightSideExpressionInside = rightSide.FirstDetail as Expression;
			if (rightSideExpressionInside == null)
				rightSideExpressionInside = rightSide;
			// The field is assigned before the type checks, so a rejected condition still leaves a
			// value here until InitializeFields runs. The clone gets the condition's right side as
			// parent so later lookups on it have a place in the tree.
			_ForLoopExpression = (Expression)rightSideExpressionInside.Clone();
			_ForLoopExpression.SetParent(rightSide);
			SourceTreeResolverOptions options = new SourceTreeResolverOptions();
			SourceTreeResolver resolver = new SourceTreeResolver(options);

			IElement resolvedElement = rightSideExpressionInside.Resolve(resolver);
			// An unresolved bound cannot be proven enumerable.
			if (resolvedElement == null)
				return false;

			if (resolvedElement.FullName == STR_SystemIEnumerable)
				return true;

			if (resolvedElement.ElementType == LanguageElementType.TypeReferenceExpression)
			{
				ITypeReferenceExpression typeReference = (ITypeReferenceExpression)resolvedElement;
				if (typeReference.IsArrayType)
				{
					_IsArrayExpressionType = true;
					return true;
				}
				if (typeReference.FullSignature == "array`1")
					return true;
				// Other type references are replaced by their resolved element type, which the
				// check below then tests for enumerability.
				ITypeReferenceExpression typeElement = typeReference.GetElementType();
				resolvedElement = resolver.ResolveType(typeElement);
			}

			if (resolvedElement is ITypeElement && ((ITypeElement)resolvedElement).Is(STR_SystemIEnumerable))
				return true;
			// The resolved element is neither enumerable nor an enumerable type.
			return false;
		}
		/// <summary>
		/// The compared operand must be a plain reference whose name equals the counter, for
		/// example i and not this.i or i + 0.
		/// </summary>
		private bool IsValidLoopConditionLeftExpression(Expression leftSide, string iteratorVarName)
		{
			if (leftSide == null || iteratorVarName == null)
				return false;
			if (!(leftSide is ElementReferenceExpression))
				return false;
			if (leftSide.Name == iteratorVarName)
				return true;
			return false;
		}
		/// <summary>
		/// Guards the as-casts at the call sites, which pass null when the bound is not a
		/// reference.
		/// </summary>
		private bool IsValidLoopConditionRightExpression(ElementReferenceExpression rightSide)
		{
			if (rightSide == null)
				return false;
			return IsValidLoopConditionRightExpressionType(rightSide);
		}
		/// <summary>
		/// Accepts only X - 1 with a literal 1 on the right, as in i &lt;= list.Count - 1, and then
		/// checks X as the collection bound.
		/// </summary>
		private bool IsValidLoopConditionRightExpression(BinaryOperatorExpression binaryExpression)
		{
			if (binaryExpression == null)
				return false;
			if (binaryExpression.BinaryOperator != BinaryOperatorType.Subtract)
				return false;
			Expression binaryExpressionLeftSide = binaryExpression.LeftSide;
			Expression binaryExpressionRightSide = binaryExpression.RightSide;
			if (binaryExpressionLeftSide == null || binaryExpressionRightSide == null)
				return false;
			if (!(binaryExpressionRightSide is PrimitiveExpression) || !(binaryExpressionRightSide.Name == "1"))
				return false;
			return IsValidLoopConditionRightExpressionType(binaryExpressionLeftSide);
		}
		/// <summary>
		/// Visual Basic style loops carry the upper bound in ToExpression, which must have the same
		/// X - 1 shape, as in For i = 0 To list.Count - 1.
		/// </summary>
		private bool IsValidLoopConditionToExpression(For activeFor)
		{
			if (activeFor == null)
				return false;
			BinaryOperatorExpression toExpression = activeFor.ToExpression as BinaryOperatorExpression;
			if (toExpression == null)
				return false;
			return IsValidLoopConditionRightExpression(toExpression);
		}
		/// <summary>
		/// Accepts three condition shapes: i &lt; X with X a reference or a sizeof expression, i
		/// &lt;= X - 1, and X &gt; i with X a reference. Anything else returns false.
		/// </summary>
		private bool AreValidLoopConditionOperation(RelationalOperation relationalOperation, string iteratorVarName)
		{
			if (relationalOperation == null || CodeRush.StrUtil.IsNullOrEmpty(iteratorVarName))
				return false;
			Expression relationalOperationLeftSide = relationalOperation.LeftSide;
			Expression relationalOperationRightSide = relationalOperation.RightSide;
			if (relationalOperationLeftSide == null || relationalOperationRightSide == null)
				return false;
			// When the counter is not on the left, only the reversed form X > i is tried, with X
			// checked as the collection.
			if (!IsValidLoopConditionLeftExpression(relationalOperationLeftSide, iteratorVarName))
				return relationalOperation.RelationalOperator == RelationalOperator.GreaterThan && IsValidLoopConditionLeftExpression(relationalOperationRightSide, iteratorVarName) && IsValidLoopConditionRightExpression(relationalOperationLeftSide as ElementReferenceExpression);
			// Using if an ElementReferenceExpression typed Field or some TypeOfExpression typed Field
			if (relationalOperation.RelationalOperator == RelationalOperator.LessThan)
			{
				// For i < arr.Length the bound is a reference. It is passed on even if it is only
				// a qualified member read, and the type check decides the rest.
				if (relationalOperationRightSide is ElementReferenceExpression)
					return IsValidLoopConditionRightExpression(relationalOperationRightSide as ElementReferenceExpression);
				// A sizeof bound is checked through its type reference.
				if (relationalOperationRightSide is SizeOfExpression)
					return IsValidLoopConditionRightExpression(((SizeOfExpression)relationalOperationRightSide).TypeReference as ElementReferenceExpression);
			}
			else if (relationalOperation.RelationalOperator == RelationalOperator.LessThanOrEqual)
				return IsValidLoopConditionRightExpression(relationalOperationRightSide as BinaryOperatorExpression);
			// Operators such as != or >= are not accepted.
			return false;
		}
		/// <summary>
		/// The ToExpression branch runs first because such loops need not have a relational
		/// Condition.
		/// </summary>
		private bool IsValidLoopCondition(For activeFor, string iteratorVarName)
		{
			if (activeFor == null || CodeRush.StrUtil.IsNullOrEmpty(iteratorVarName))
				return false;
			// ToExpression is CSharpVB/VB.Net specific laguage element
			if (activeFor.ToExpression != null)
				return IsValidLoopConditionToExpression(activeFor);
			// A loop without a condition, as in for (int i = 0; ; i++), has no bound and is
			// rejected.
			Expression forCondition = activeFor.Condition;
			if (forCondition == null)
				return false;
			RelationalOperation relationalOperation = forCondition as RelationalOperation;
			if (relationalOperation == null)
				return false;
			return AreValidLoopConditionOperation(relationalOperation, iteratorVarName);
		}
		/// <summary>
		/// Matches i + 1 or 1 + i by operand names only. The operator itself is not inspected here.
		/// </summary>
		private bool IsValidLoopIncrementExpression(BinaryOperatorExpression binaryExpression, string iteratorVarName)
		{
			if (binaryExpression == null)
				return false;
			Expression binaryExpressionLeftSide = binaryExpression.LeftSide;
			Expression binaryExpressionRightSide = binaryExpression.RightSide;
			if (binaryExpressionLeftSide == null || binaryExpressionRightSide == null)
				return false;
			if ((binaryExpressionLeftSide.Name == iteratorVarName && binaryExpressionRightSide.Name == "1") || (binaryExpressionLeftSide.Name == "1" && binaryExpressionRightSide.Name == iteratorVarName))
				return true;
			return false;
		}
		/// <summary>
		/// Accepts a unary increment whose operand is named like the counter, as in i++.
		/// </summary>
		private bool IsValidLoopIncrement(UnaryIncrement increment, string iteratorVarName)
		{
			if (increment == null || iteratorVarName == null)
				return false;
			Expression incrementExpression = ((UnaryOperatorExpression)increment).Expression;
			if (incrementExpression == null)
				return false;
			if (incrementExpression.Name == iteratorVarName)
				return true;
			return false;
		}
		/// <summary>
		/// Accepts i += 1, or i = i + 1 and i = 1 + i through IsValidLoopIncrementExpression. Other
		/// compound operators or steps are rejected.
		/// </summary>
		private bool IsValidLoopIncrement(AssignmentExpression assignment, string iteratorVarName)
		{
			if (assignment == null || iteratorVarName == null)
				return false;
			Expression assignmentLeftSide = ((BinaryOperatorExpression)assignment).LeftSide;
			Expression assignmentRightSide = ((BinaryOperatorExpression)assignment).RightSide;
			if (assignmentLeftSide == null || assignmentRightSide == null)
				return false;
			if (assignmentLeftSide.Name != iteratorVarName)
				return false;
			if (assignment.AssignmentOperator == AssignmentOperatorType.PlusAssign && assignmentRightSide.Name == "1")
				return true;
			return assignment.AssignmentOperator == AssignmentOperatorType.Assign && IsValidLoopIncrementExpression(assignmentRightSide as BinaryOperatorExpression, iteratorVarName);
		}
		/// <summary>
		/// Only unary increments and assignments are supported incrementors.
		/// </summary>
		private bool IsValidLoopIncrement(LanguageElement increment, string iteratorVarName)
		{
			if (increment == null || iteratorVarName == null)
				return false;
			if (increment is UnaryIncrement)
				return IsValidLoopIncrement((UnaryIncrement)increment, iteratorVarName);
			else if (increment is AssignmentExpression)
				return IsValidLoopIncrement((AssignmentExpression)increment, iteratorVarName);
			return false;
		}
		/// <summary>
		/// Validates the header in the order initializer, condition, step. The counter name and
		/// type are stored in the fields only when every part passes, and those fields are what
		/// later preview and apply code uses.
		/// </summary>
		private bool AreValidLoopArguments(For activeFor)
		{
			if (activeFor == null)
				return false;
			// Avoid 'for' statements of (i; i < Array.Length; i++) { ... }
			LanguageElement initializer = GetLoopInitializer(activeFor);
			if (initializer == null)
				return false;

			// varName from the initializer is what the condition and incrementor must refer to.
			string varName; string varType;
			if (!IsValidLoopInitialization(initializer, out varName, out varType))
				return false;
			if (!IsValidLoopCondition(activeFor, varName))
				return false;
			// ToExpression is CSharpVB/VB.Net specific laguage element.
			if (activeFor.ToExpression != null)
			{
				// A Visual Basic style Step other than 1 rejects the loop, for example Step 2. A
				// missing Step passes.
				if (activeFor.StepExpression != null && activeFor.StepExpression.Name != "1")
					return false;
			}
			else if (activeFor.Incrementors != null)
			{
				// Several incrementors, as in i++, j++, reject the loop.
				if (activeFor.Incrementors.Count != 1)
					return false;
				if (!IsValidLoopIncrement(activeFor.Incrementors[0], varName))
					return false;
			}
			_ForLoopIteratorVarName = varName;
			_ForLoopIteratorVarType = varType;
			return true;
		}
		/// <summary>
		/// Reports whether the body writes to an element of the collection. This is true when a
		/// collection[counter] access, or a reference to the recorded element copy, lies inside the
		/// left side of its enclosing Assignment, as in arr[i] = x. Other nodes are searched
		/// recursively. A matching access that is not an assignment target is not searched further.
		/// </summary>
		private bool AssignmentsToElementsExistInNodes(NodeList nodes)
		{
			if (nodes == null || nodes.Count == 0)
				return false;
			for (int nodeIndex = 0; nodeIndex < nodes.Count; nodeIndex++)
			{
				LanguageElement node = (LanguageElement)(nodes[nodeIndex]);
				if (node == null)
					continue;
				// If the node is an IndexerExpression inside an Assignment statement
				if (ElementInsideIndexerExpression(node))
				{
					Assignment assignment = node.GetParent(LanguageElementType.Assignment) as Assignment;
					if (assignment != null)
					{
						Expression assignmentLeftSide = assignment.LeftSide;
						if (assignmentLeftSide != null)
							if (assignmentLeftSide.Range.Contains(node.Range))
								return true;
					}
				}
				// Else - If the node is an IndexerExpression inside another
				else if (AssignmentsToElementsExist(node))
					return true;
			}
			return false;
		}
		/// <summary>
		/// Searches both the regular child nodes and the detail nodes, so statements and nested
		/// expressions are both covered.
		/// </summary>
		private bool AssignmentsToElementsExist(LanguageElement element)
		{
			if (element == null)
				return false;
			if (AssignmentsToElementsExistInNodes(element.Nodes))
				return true;
			return AssignmentsToElementsExistInNodes(element.DetailNodes);
		}
		/// <summary>
		/// Returns true when the element type names a struct and the body assigns to elements.
		/// CanConvertForToForEach then refuses the refactoring, for example for Point[] with pts[i]
		/// = p. An unknown type name or a non-struct type returns false.
		/// </summary>
		private bool IsNotImmutableStruct(For activeFor, string varType)
		{
			if (activeFor == null || CodeRush.StrUtil.IsNullOrEmpty(varType))
				return false;
			ITypeElement varVariableType = CodeRush.Source.FindType(varType);
			if (varVariableType == null)
				return false;
			if (!(varVariableType is IStructElement))
				return false;
			return AssignmentsToElementsExist(activeFor);
		}
		/// <summary>
		/// AreValidLoopArguments must run first, because it fills _ForLoopExpression and the
		/// counter fields that GetForEachLoopParameters reads.
		/// </summary>
		private bool CanConvertForToForEach(For activeFor)
		{
			if (activeFor == null)
				return false;
			if (!AreValidLoopArguments(activeFor))
				return false;

			string varName, varType;
			Expression loopExpression;
			GetForEachLoopParameters(activeFor, out varName, out varType, out loopExpression);
			// A failed name or type lookup, or a missing collection expression, makes the loop
			// unconvertible.
			if (CodeRush.StrUtil.IsNullOrEmpty(varName) || CodeRush.StrUtil.IsNullOrEmpty(varType) || loopExpression == null)
				return false;
			// Immutable Collections such as, for example, Stacks and Queues are structs, so iterating via indexing will have no effect.
			if (IsNotImmutableStruct(activeFor, varType))
				return false;
			return true;
		}
		/// <summary>
		/// Applies the cheap checks (element kind, caret position, language and IDE version) before
		/// the full loop analysis.
		/// </summary>
		private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
		{
			if (ea == null)
				return RefactoringAvailability.None;
			For activeFor = ea.Element as For;
				
			if (activeFor == null)
				return RefactoringAvailability.None;
			if (!IsValidSelection(ea.TextView.Selection, ea.Caret, activeFor))
				return RefactoringAvailability.None;
			// C++ is not offered before Visual Studio 2003.
			if (CodeRush.Language.IsCPlusPlus && CodeRush.VSSettings.VersionLessThan(VisualStudioVersion.Visual_Studio_2003))
				return RefactoringAvailability.None;

			// At the end: availability determination
			if (CanConvertForToForEach(activeFor))
				return RefactoringAvailability.Available;
			return RefactoringAvailability.None;
		}
		/// <summary>
		/// Resets the per-operation state. _ForEachVarName, _CodePreviewWindowText and _ActiveFor
		/// are left as they are. _ForEachVarName is rebuilt at index 0, and the preview fields are
		/// set in PreparePreview and CreateCodePreviewWindows.
		/// </summary>
		private void InitializeFields()
		{
			_TextDocument = null;
			_ElementBuilder = null;
			_ForLoopExpression = null;
			_IsArrayExpressionType = false;
			_ForEachVarType = string.Empty;
			_RedundantVariableName = string.Empty;
			_ForLoopIteratorVarName = string.Empty;
			_ForLoopIteratorVarType = string.Empty;
		}
		private string GetDocumentText(SourceRange textRange)
		{
			return TextDocument.GetText(textRange);
		}
		private void RemoveDocumentTexT(SourceRange textRange)
		{
			TextDocument.DeleteText(textRange);
		}
		/// <summary>
		/// Singularises a name with three rules, checked in order. t or T becomes item, a trailing
		/// ies becomes y (categories becomes category), and a trailing s is dropped (items becomes
		/// item). The names s and ies are too short to change.
		/// </summary>
		private string GetIteratorName(string name)
		{
			if (name == null || name == string.Empty)
				return string.Empty;
			string iteratorName = name;
			// Handle special cases
			if (iteratorName.ToLower() == "t")
				iteratorName = "item";
			else if (iteratorName.EndsWith("ies") && iteratorName.Length > 3)
				iteratorName = iteratorName.Substring(0, iteratorName.Length - 3) + "y";
			else if (iteratorName.EndsWith("s") && iteratorName.Length > 1)
				iteratorName = iteratorName.Substring(0, iteratorName.Length - 1);
			return iteratorName;
		}
		/// <summary>
		/// The collection expression's name is formatted as a local name through the host's
		/// FormatLocalName string and then singularised. A result that is a keyword or built-in
		/// type gets the Item suffix, for example int becomes intItem.
		/// </summary>
		private string GetFirstAvailableIteratorVarName(string typeName)
		{
			if (typeName == null)
				return string.Empty;
			string foreachVarName = CodeRush.Strings.Get("FormatLocalName", _ForLoopExpression.Name);
			foreachVarName = GetIteratorName(foreachVarName);
			// If resulting name is identical to existing language keyword or builtin type, it should looks like "itemItem"
			if (CodeRush.Language.IsKeyword(foreachVarName) || CodeRush.Language.IsBuiltInType(foreachVarName))
				foreachVarName = string.Format("{0}{1}", foreachVarName, STR_DefaultForEachVarName);

			// Stored so that later attempts in GetNextIteratorVarNameByIndex build on the same
			// base.
			_ForEachVarName = foreachVarName;
			return foreachVarName;
		}
		/// <summary>
		/// Index 0 gives the base name, index 1 appends Item, and higher indexes append Item plus
		/// the number. For the base customer this gives customer, customerItem, customerItem2 and
		/// so on. Surrounding square brackets are removed before a suffix is appended.
		/// </summary>
		private string GetNextIteratorVarNameByIndex(int index, string typeName)
		{
			if (index == 0)
				return GetFirstAvailableIteratorVarName(typeName);
			if (_ForEachVarName.StartsWith("[") && _ForEachVarName.EndsWith("]"))
				_ForEachVarName = _ForEachVarName.Substring(1, _ForEachVarName.Length - 2);

			string indexStr = (index == 1) ? string.Empty : index.ToString();
			return string.Format("{0}{1}{2}", _ForEachVarName, STR_DefaultForEachVarName, indexStr);
		}
		/// <summary>
		/// Tries candidate names in index order until one matches neither a variable nor a
		/// parameter of the scope. Each clash increments the index and restarts the checks with the
		/// next candidate.
		/// </summary>
		private string GetForEachVariableNameInScope(AccessSpecifiedElement scope, string typeName)
		{
			if (scope == null)
				return STR_DefaultForEachVarName;

			int iteratorIndex = 0;
			string iteratorVarName;
			bool iteratorVarNameCanBeUsed;
			// Only scopes with a parameter list have their parameters checked.
			bool scopeHasParameters = scope is IHasParameters;
			do
			{
				iteratorVarNameCanBeUsed = true;
				iteratorVarName = GetNextIteratorVarNameByIndex(iteratorIndex, typeName);
				// Checking for Iterator Variable Name Existance in Scope's Variables
				foreach (Variable actualVariable in scope.AllVariables)
					if (actualVariable.Name == iteratorVarName)
					{
						iteratorVarNameCanBeUsed = false;
						iteratorIndex++;
						break;
					}
				// Checking for Iterator Variable Name Existance in Scope's Parameters
				if (scopeHasParameters)
					foreach (Param parameter in ((IHasParameters)scope).Parameters)
						if (parameter.Name == iteratorVarName)
						{
							iteratorVarNameCanBeUsed = false;
							iteratorIndex++;
							break;
						}
			}
			while (!iteratorVarNameCanBeUsed);
			return iteratorVarName;
		}
		/// <summary>
		/// The enclosing method or accessor is the scope searched for name clashes. Without one,
		/// the default name is returned.
		/// </summary>
		private string GetForEachVariableName(For activeFor, string typeName)
		{
			if (activeFor == null || typeName == null)
				return STR_DefaultForEachVarName;
			AccessSpecifiedElement scope = activeFor.GetParentMethodOrAccessor() as AccessSpecifiedElement;
			if (scope == null)
				return STR_DefaultForEachVarName;

			return GetForEachVariableNameInScope(scope, typeName);
		}
		/// <summary>
		/// Walks the qualifier chain of a copy of the type reference to its end. It returns the
		/// name of the last qualifier reached, or the reference's own name when there is no
		/// qualifier.
		/// </summary>
		private string GetResultTypeReferenceName(TypeReferenceExpression memberTypeReference)
		{
			if (memberTypeReference == null)
				return string.Empty;
			// Resolve the simple type name if a qualified name is given.
			ReferenceExpressionBase typeReferenceCopy = (ReferenceExpressionBase)memberTypeReference.Clone();
			if (typeReferenceCopy == null)
				return string.Empty;

			ReferenceExpressionBase qualifier = typeReferenceCopy;
			while (typeReferenceCopy.Qualifier != null)
			{
				qualifier = (ReferenceExpressionBase)typeReferenceCopy.Qualifier.Clone();
				typeReferenceCopy = (ReferenceExpressionBase)typeReferenceCopy.Qualifier;
			}
			return qualifier.Name;
		}
		/// <summary>
		/// Derives the foreach element type from the collection's declaration. A generic declared
		/// type gives the code for its first type argument, and an array gives the element
		/// signature without its namespace. Other declared types are looked up by full signature. A
		/// declaration without a type becomes either the language's object type or a name taken
		/// from its member type reference.
		/// </summary>
		private string GetDeclarationTypeName(IElement type)
		{
			string derivedTypeName = string.Empty;

			if (type == null)
				return derivedTypeName;

			// Get the most accurate type name using the Type property.
			if (type is IHasType)
			{
				ITypeReferenceExpression typeReference = ((IHasType)type).Type;
				if (typeReference != null)
				{
					// The rest of this branch works on the result of GetElementType and not on the
					// declared type itself.
					typeReference = typeReference.GetElementType();
					// Return compiled type name of instantiation type for Generic Type.
					if (typeReference.IsGeneric)
					{
						// Only the first type argument is used. For example, a Dictionary
						// declaration would give its key type.
						ITypeReferenceExpression generictypeRef = typeReference.TypeArguments[0];
						if (generictypeRef != null)
							return CodeRush.Language.GenerateExpressionCode((generictypeRef.ToLanguageElement() as Expression));
					}
					else
					{
						// Non-generic types keep their full signature, which the block below
						// converts when the type is not an array.
						derivedTypeName = typeReference.FullSignature;
						// Return generated type of Array Type typeReference.
						if (((IHasType)type).Type.IsArrayType)
							return CodeRush.Source.StripNamespace(derivedTypeName);
					}
				}
			}
			// If no type name derived, transform FullSignature string by replacing '.' to '::' for C++ files
			if (!string.IsNullOrEmpty(derivedTypeName))
			{
				// Dots become the language's type access operator, for example :: in C++, before
				// the lookup.
				derivedTypeName = derivedTypeName.Replace(@".", CodeRush.Language.TypeAccessOperator);
				// Check if enumerable type is a definite ITypeElement, i.e., not System.Collection.IEnumerable
				ITypeElement derivedType = CodeRush.Source.FindType(derivedTypeName);
				// A found type that is not the enumerable interface is used as is.
				if (derivedType != null && !derivedType.Is(STR_SystemIEnumerable))
					return derivedTypeName;
				// Otherwise, return derived enumerable type like "Object" if T type for Enumerable isn't found in IEnumerable<T>
				string enumerableType = CodeRush.Strings.Get("EnumerableType", derivedTypeName);
				if (!string.IsNullOrEmpty(enumerableType))
					return enumerableType;
				return derivedTypeName;
			}

			// If the element isn't of type IHasType, try to restore a language element representing it.
			Member member = LanguageElementRestorer.ConvertToLanguageElement(type) as Member;
			// If type is not a member, return string representing Object type to be used for the expression iteration type.
			if (member == null)
			{
				// The language's object type is the fallback element type.
				TypeReferenceExpression objectTypeReference = CodeRush.Language.GetObjectTypeReferenceExpression();
				return CodeRush.Language.GenerateExpressionCode(objectTypeReference);
			}
			// If type is a member, return a string representing type recursively reached via accessing it's qualifier type name.
			return GetResultTypeReferenceName(member.MemberTypeReference);
		}
		/// <summary>
		/// Finds the declaration of the collection expression and derives the element type from it.
		/// If no declaration is found, the result is empty and CanConvertForToForEach rejects the
		/// loop.
		/// </summary>
		private string GetForEachVariableType(For activeFor)
		{
			if (activeFor == null)
				return string.Empty;
			// Once the loop parser finds the local variable declaration by short name.
			IElement expressionDeclaration = CodeRush.Source.GetDeclaration(_ForLoopExpression);
			if (expressionDeclaration == null)
				return string.Empty;
			return GetDeclarationTypeName(expressionDeclaration);
		}
		/// <summary>
		/// The type is computed before the name, and the name is wrapped in the link text command.
		/// CreateCodePreviewWindows later strips that command through its «Link( and )» tags.
		/// </summary>
		private void GetForEachLoopParameters(For activeFor, out string varName, out string varType, out Expression loopExpression)
		{
			varName = string.Empty;
			varType = string.Empty;
			loopExpression = null;

			if (activeFor == null)
				return;
			varType = GetForEachVariableType(activeFor);
			varName = DevExpress.ZenmeRix.Constants.TextCommands.Link(GetForEachVariableName(activeFor, varType));
			loopExpression = _ForLoopExpression;
		}
		/// <summary>
		/// Qualified references give their full signature, so an access such as this.items[i]
		/// compares against the whole qualified text.
		/// </summary>
		private string GetForLoopExpressionName()
		{
			if (_ForLoopExpression == null)
				return string.Empty;
			if (_ForLoopExpression is ReferenceExpressionBase)
				return ((ReferenceExpressionBase)_ForLoopExpression).FullSignature;
			// Retrieving Name from the source code because the original expression could be resolved to its underlying element's name.
			return TextDocument.GetText(_ForLoopExpression.Range);
		}
		/// <summary>
		/// Swaps the node for a snippet holding the foreach variable name. The parent's detail list
		/// or node list is used according to where the node sits.
		/// </summary>
		private void ReplaceForLoopNode(LanguageElement node, string varName)
		{
			if (node == null || varName == null)
				return;
			// Some expression parents are responsible for arithmetic like removing node childs
			LanguageElement nodeParent = node.Parent;
			// variable declaration - node is not inside nodes list (the list is null)
			if (!node.IsDetailNode)
				nodeParent.ReplaceNode(node, new SnippetExpression(varName));
			else
				nodeParent.ReplaceDetailNode(node, new SnippetExpression(varName));
		}
		/// <summary>
		/// Beyond collection[counter] accesses, this also matches a plain reference to the recorded
		/// element copy, so both are replaced by the foreach variable.
		/// </summary>
		private bool ElementInsideIndexerExpression(LanguageElement element)
		{
			if (element == null)
				return false;
			string forLoopExpressionName = GetForLoopExpressionName();
			// If IndexerExpression with ElelementReferenceExpression of name language-specific loop variable (for example: i) as First Detail 
			if (IsIndexerOfLoopExpression(element as IndexerExpression, forLoopExpressionName))
				// Matching on the right side for normal loops, e.g.:
				//   for (int i = 0; i < myArray.Length; i++) -> <collection> i
				return true;
			if ((element is ElementReferenceExpression) && element.Name == _RedundantVariableName)
				return true;
			return false;
		}
		/// <summary>The loop's collection indexed by the loop variable alone (arr[i]): the indexer's qualifier names the collection.</summary>
		private bool IsIndexerOfLoopExpression(IndexerExpression indexer, string forLoopExpressionName)
		{
			// Indexers with several arguments, such as grid[i, j], never match. The qualifier must
			// end with the collection name and the single argument must be the counter.
			if (indexer == null || indexer.Qualifier == null || indexer.ArgumentsCount != 1)
				return false;
			string qualifierName = indexer.Qualifier is ReferenceExpressionBase ? ((ReferenceExpressionBase)indexer.Qualifier).FullSignature : indexer.Qualifier.Name;
			return qualifierName.EndsWith(forLoopExpressionName) && indexer.Arguments[0].Name == _ForLoopIteratorVarName;
		}
		/// <summary>
		/// Same indexer test as ElementInsideIndexerExpression, without the element-copy reference
		/// case. It is used to find accesses to highlight and the initial value of an element copy.
		/// </summary>
		private bool IsIndexerExpressionWithLoopVar(LanguageElement element)
		{
			if (element == null)
				return false;
			string forLoopExpressionName = GetForLoopExpressionName();
			// If IndexerExpression with ElelementReferenceExpression of name language-specific loop variable (for example: i) as First Detail 
			if (IsIndexerOfLoopExpression(element as IndexerExpression, forLoopExpressionName))
				// Matching on the right side for normal loops, e.g.:
				//   for (int i = 0; i < myArray.Length; i++) -> <collection> i
				return true;
			return false;
		}
		/// <summary>
		/// Walks the nodes in order. An element copy is removed, a matching access is replaced, and
		/// any other node is searched recursively.
		/// </summary>
		private void ReplaceForLoopNodes(NodeList nodes, string varType, string varName)
		{
			if (nodes == null || nodes.Count == 0 || varType == null || varName == null)
				return;
			for (int nodeIndex = 0; nodeIndex < nodes.Count; nodeIndex++)
			{
				LanguageElement node = (LanguageElement)(nodes[nodeIndex]);
				if (node == null)
					continue;
				// First check for redundant variable 
				if (IsRedundantVariable(node, varType))
				{
					nodes.Remove(node);
					// Stepping the index back after a removal keeps the next node from being
					// skipped.
					nodeIndex--;
				}
				// Handle special cases in which an IndexerExpression is within 
				// one of the arithmetic or Element-holding expressions.
				else if (ElementInsideIndexerExpression(node))
					ReplaceForLoopNode(node, varName);
				else
					ReplaceForLoopReferences(node, varType, varName);
			}
		}
		/// <summary>
		/// Handles both regular child nodes and detail nodes, so accesses inside expressions are
		/// replaced too.
		/// </summary>
		private void ReplaceForLoopReferences(LanguageElement element, string varType, string varName)
		{
			if (element == null || varType == null || varName == null)
				return;
			ReplaceForLoopNodes(element.Nodes, varType, varName);
			ReplaceForLoopNodes(element.DetailNodes, varType, varName);
		}
		/// <summary>
		/// Returns the loop's block code range, or the empty range for a null loop.
		/// </summary>
		private SourceRange GetForLoopCodeRange(For activeFor)
		{
			if (activeFor == null)
				return SourceRange.Empty;
			return activeFor.BlockCodeRange;
		}
		/// <summary>
		/// Copies the loop body for the foreach. When the counter is still used, it adds an
		/// increment of the counter at the end of the body, and in some nodes it also inserts one
		/// at the start of an element copy's parent.
		/// </summary>
		private LanguageElementCollectionBase GetForLoopNodes(NodeList nodes, bool iteratorVariableUsesInCode)
		{
			LanguageElementCollectionBase forEachNodes = new LanguageElementCollectionBase();
			if (nodes == null || nodes.Count == 0)
				return forEachNodes;

			// If cursor var isn't used in refactored code. The Increment Assignment won't be added to refactored code.
			if (!iteratorVariableUsesInCode)
				forEachNodes.AddRange(nodes);
			else
			{
				// Adding nodes with the Iterator Assignment situation
				foreach (LanguageElement node in nodes)
				{
					// When a node contains an element marked as a redundant array index
					// initialization variable, and that element's parent holds a single node, an
					// increment is inserted before it.
					LanguageElement redundantVariableDeclaration = node.FindChildByElementType(LanguageElementType.RedundantArrayIndexInitializationVariable);
					if (redundantVariableDeclaration != null)
					{
						LanguageElement redundantVariableDeclarationParent = redundantVariableDeclaration.Parent;
						if (redundantVariableDeclarationParent.NodeCount == 1)
						{
							Assignment incrementIteratorAssignment = GetIteratorIncrementAssignment();
							redundantVariableDeclarationParent.InsertNode(0, incrementIteratorAssignment);
						}
					}
					forEachNodes.Add(node);
				}
			}

			// If variable usage in refactoreded code is positive value, Add Iterator Increment Assignment expression
			if (iteratorVariableUsesInCode)
			{
				// Keeps the counter in step: each pass of the foreach ends with i = i + 1,
				// matching the removed incrementor.
				Assignment incrementIteratorAssignment = GetIteratorIncrementAssignment();
				forEachNodes.Add(incrementIteratorAssignment);
			}

			return forEachNodes;
		}
		/// <summary>
		/// Builds i = i + 1 from the recorded counter name, using the active language's element
		/// builder.
		/// </summary>
		private Assignment GetIteratorIncrementAssignment()
		{
			Expression initializerPlusExpression = new BinaryOperatorExpression(new SnippetExpression(_ForLoopIteratorVarName), BinaryOperatorType.Add, new PrimitiveExpression("1"));
			return ElementBuilder.BuildAssignment(_ForLoopIteratorVarName, initializerPlusExpression);
		}
		/// <summary>
		/// Returns the first initializer's name, or an empty string when there is none.
		/// </summary>
		private string GetForLoopIteratorVarName(For forLoop)
		{
			if (forLoop == null)
				return string.Empty;
			if (forLoop.Initializers == null || forLoop.Initializers.Count == 0 || forLoop.Initializers[0] == null)
				return string.Empty;
			return forLoop.Initializers[0].Name;
		}
		/// <summary>The loop's one initializer, or the counter a Visual Basic loop declares itself (For i As Integer = 0 To ...).</summary>
		private static LanguageElement GetLoopInitializer(For forLoop)
		{
			// More than one initializer, as in for (int i = 0, j = 0; ...), gives null and rejects
			// the loop.
			if (forLoop.Initializers != null && forLoop.Initializers.Count > 0)
				return forLoop.Initializers.Count == 1 ? forLoop.Initializers[0] : null;
			return forLoop.ImplicitVariable;
		}
		private bool IsRedundantVariable(LanguageElement node, string varType)
		{
			if (node == null || varType == null)
				return false;
			// In array loops, a body variable of the element type initialized with the indexed
			// element is taken as the element copy; its name is recorded so later references to
			// it become the foreach variable.
			if (_IsArrayExpressionType && node is InitializedVariable && ((Variable)node).MemberType == varType && IsIndexerExpressionWithLoopVar(((InitializedVariable)node).Expression))
			{
				// Because the name is kept in a field, later replacements turn references to this
				// copy into the foreach variable.
				_RedundantVariableName = node.Name;
				return true;
			}
			return false;
		}
		/// <summary>
		/// A reference counts as a use when it lies outside the loop's details (its header) and its
		/// parent is not a collection[counter] access that will be replaced. One such reference is
		/// enough.
		/// </summary>
		private bool IteratorReferencesUsesInCode(For forLoop, IElementCollection references)
		{
			if (forLoop == null || references == null || references.Count == 0)
				return false;
			foreach (IElement reference in references)
			{
				LanguageElement referenceElement = reference.ToLanguageElement();
				if (referenceElement != null)
				{
					LanguageElement referenceParent = referenceElement.Parent;
					if (referenceParent != null && !forLoop.HasInDetails(referenceElement))
						if (!ElementInsideIndexerExpression(referenceParent))
							return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Only a counter declared in the header is searched. Assignment-style initializers make
		/// this return false, so no counter initializer or increment is generated for them.
		/// </summary>
		private bool IteratorVariableUsesInCode(For forLoop)
		{
			if (forLoop == null)
				return false;
			Variable forLoopIteratorVariable = GetLoopInitializer(forLoop) as Variable;
			if (forLoopIteratorVariable == null)
				return false;

			// Condition or Increment adding on refactoring will be determined by searching references of the Iterator variable in Code Block
			IElementCollection forLoopIteratorVariableReferences = forLoopIteratorVariable.FindAllReferences(forLoop);
			return IteratorReferencesUsesInCode(forLoop, forLoopIteratorVariableReferences);
		}
		/// <summary>
		/// Generated code has its final line terminator removed so callers control the layout.
		/// </summary>
		private string GenerateElement(LanguageElement element)
		{
			if (element == null)
				return string.Empty;
			string generatedEelement = CodeRush.Language.GenerateElement(element);
			return CodeRush.StrUtil.RemoveLastLineTerminator(generatedEelement);
		}
		/// <summary>
		/// Builds the foreach element with either var or the element type, according to the
		/// implicit-variable code style. The body comes from GetForLoopNodes.
		/// </summary>
		private string GenerateForEachLoop(For forLoop, string varType, string forEachVarName, Expression loopExpression, bool iteratorVariableUsesInCode)
		{
			// In order to generate FormatImplicitVariables correctly
			string foreachTypeString = CodeRush.CodeStyle.UseImplicitVariable ? "var" : varType;
			// Constructing the Foreach element
			ForEach forEachLoop = ElementBuilder.BuildForEach(foreachTypeString, forEachVarName, loopExpression);
			forEachLoop.AddNodes(GetForLoopNodes(forLoop.Nodes, iteratorVariableUsesInCode));

			// Proper block support for statements.
			if (forEachLoop.NodeCount == 1)
				switch (((LanguageElement)forEachLoop.Nodes[0]).ElementType)
				{
					case LanguageElementType.Variable:
					case LanguageElementType.InitializedVariable:
					case LanguageElementType.ImplicitVariable:
					case LanguageElementType.Const:
						forEachLoop.HasBlock = true;
						break;
				}
			// The preview field gets only the foreach text, so the preview's first line is the
			// foreach header even when an initializer is prepended below.
			string forEachLoopText = _CodePreviewWindowText = GenerateElement(forEachLoop);
			// stop if we don't need to generate a new for loop initializer (i.e., if the i cursor isn't used in code), return
			if (iteratorVariableUsesInCode)
			{
				// When the counter is still read in the body, int i = 0 (with the recorded type
				// and name) is emitted on its own line before the foreach.
				InitializedVariable forLoopInitializer = new InitializedVariable(_ForLoopIteratorVarType, _ForLoopIteratorVarName, new PrimitiveExpression("0"));
				return CodeRush.StrUtil.AddLineTerminatorIfNecessery(CodeRush.Language.GenerateElement(forLoopInitializer)) + forEachLoopText;
			}
			return forEachLoopText;
		}
		/// <summary>
		/// The counter usage is measured on the live loop before ReplaceForLoopReferences rewrites
		/// the clone. Otherwise the replaced accesses would no longer be seen.
		/// </summary>
		private string GetForEachLoopFromFor(For activeFor, For forLoop, string varName, string varType, Expression loopExpression)
		{
			if (activeFor == null || forLoop == null || varName == null || varType == null || loopExpression == null)
				return string.Empty;
			GetForLoopIteratorVarName(forLoop);
			bool iteratorVariableUsesInCode = IteratorVariableUsesInCode(activeFor);
			ReplaceForLoopReferences(forLoop, varType, varName);

			// The caret and block anchor commands place the caret on the new variable name and
			// select it after insertion.
			string forEachVarName = DevExpress.ZenmeRix.Constants.TextCommands.Caret + varName + DevExpress.ZenmeRix.Constants.TextCommands.BlockAnchor;
			return GenerateForEachLoop(forLoop, varType, forEachVarName, loopExpression, iteratorVariableUsesInCode);
		}
		/// <summary>
		/// Works on a clone whose parent is the live loop's parent, so replacements do not change
		/// the document's tree while lookups still have context.
		/// </summary>
		private string GetForEachLoop(For activeFor)
		{
			string varName; string varType;
			Expression loopExpression;
			GetForEachLoopParameters(activeFor, out varName, out varType, out loopExpression);
			// Display preview of generated foreach without including the doc for the "for" loop preview
			For forLoop = (For)activeFor.Clone();
			forLoop.SetParent(activeFor.Parent);
			return GetForEachLoopFromFor(activeFor, forLoop, varName, varType, loopExpression);
		}
		/// <summary>
		/// Deletes the old loop text and inserts the new text at the same start point as a text
		/// expansion. This processes the link, caret and anchor commands embedded in the text.
		/// </summary>
		private void ForToForEach(SourceRange forLoopRange, string forEachLoop)
		{
			if (forLoopRange == SourceRange.Empty || forEachLoop == null)
				return;
			TextDocument.DeleteText(forLoopRange);
			CodeRush.TextExpansions.Insert(TextDocument, forLoopRange.Start, forEachLoop, false, true);
		}
		private void ApplyRefactoring(For activeFor)
		{
			if (activeFor == null)
				return;
			// The range is copied before generation so the deletion uses the loop's original
			// extent.
			SourceRange sourceRange = activeFor.Range.Clone();
			string foreachLoop = GetForEachLoop(activeFor);
			ForToForEach(sourceRange, foreachLoop);
		}
		#region Temporary Properties (to avoid findings a references constantly).
		/// <summary>
		/// A <see cref="Document"/> object of a <see cref="DocumentKind.TextDocument"/> type, representing the active text document.
		/// </summary>
		public TextDocument TextDocument
		{
			get
			{
				if (_TextDocument == null)
					_TextDocument = CodeRush.Documents.ActiveTextDocument;
				return _TextDocument;
			}
		}
		/// <summary>
		/// Resolved lazily for the active language and reused until InitializeFields clears it.
		/// </summary>
		private ElementBuilder ElementBuilder
		{
			get
			{
				if (_ElementBuilder == null)
					_ElementBuilder = CodeRush.Language.GetActiveElementBuilder();
				return _ElementBuilder;
			}
		}
		#endregion Temporary Properties (to avoid findings a references constantly).
		/// <summary>
		/// Resets all state first, so the validators start from empty fields and this check fills
		/// them afresh.
		/// </summary>
		private void rpForToForEach_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			InitializeFields();
			ea.Availability = GetAvailability(ea);
		}
		/// <summary>
		/// The fields are reset in finally so that a failed apply leaves no state for the next
		/// check.
		/// </summary>
		private void rpForToForEach_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			try
			{
				ApplyRefactoring(ea.Element as For);
			}
			finally
			{
				InitializeFields();
			}
		}

		/// <summary>
		/// Collects the ranges of collection[counter] accesses for the preview. Element-copy
		/// declarations are skipped, and a matched access is not searched further.
		/// </summary>
		private void GetIndexerExpresssionRangesInNodes(ArrayList list, NodeList nodes, string varName)
		{
			if (list == null || nodes == null || nodes.Count == 0 || varName == null)
				return;
			for (int nodeIndex = 0; nodeIndex < nodes.Count; nodeIndex++)
			{
				LanguageElement node = (LanguageElement)(nodes[nodeIndex]);
				if (node == null)
					continue;
				if (IsRedundantVariable(node, _ForEachVarType))
					continue;
				if (IsIndexerExpressionWithLoopVar(node))
					list.Add(node.Range);
				else
					GetIndexerExpresssionRanges(list, node, varName);
			}
		}
		/// <summary>
		/// Covers both regular and detail nodes, as in the replacement pass.
		/// </summary>
		private void GetIndexerExpresssionRanges(ArrayList list, LanguageElement element, string varName)
		{
			if (list == null || element == null || varName == null)
				return;
			GetIndexerExpresssionRangesInNodes(list, element.Nodes, varName);
			GetIndexerExpresssionRangesInNodes(list, element.DetailNodes, varName);
		}

		/// <summary>
		/// Builds the preview text. It shows the foreach header above the loop and the plain
		/// variable name at each collection[counter] access, and it fills indexerRanges for the
		/// caller.
		/// </summary>
		private void CreateCodePreviewWindows(PrepareContentPreviewEventArgs ea, ArrayList indexerRanges)
		{
			if (_ActiveFor == null)
				return;

			string varName; string varType;
			Expression loopExpression;
			GetForEachLoopParameters(_ActiveFor, out varName, out varType, out loopExpression);
			// Saved before generation because the range collection below and the strikethrough
			// loop in PreparePreview call IsRedundantVariable with this field.
			_ForEachVarType = varType;
			// Called only for its side effect of setting _CodePreviewWindowText. The returned text
			// is not needed here.
			GetForEachLoop(_ActiveFor);
			if (CodeRush.StrUtil.IsNullOrEmpty(_CodePreviewWindowText))
				return;
			int indexOfCarriageReturn = _CodePreviewWindowText.IndexOf("\r\n");
			// A single-line result has no CRLF, and then no preview is added.
			if (indexOfCarriageReturn == -1)
				return;
			// display text on first line only because that's where the refactoring will take place
			string forEachLoopFirstLine = _CodePreviewWindowText.Substring(0, indexOfCarriageReturn);
			// Removes the text commands so the preview shows plain code.
			CodeRush.StrUtil.RemoveTextTags(ref forEachLoopFirstLine, "«Link(", ")»");
			forEachLoopFirstLine = forEachLoopFirstLine.Replace(DevExpress.ZenmeRix.Constants.TextCommands.Caret, string.Empty);
			forEachLoopFirstLine = forEachLoopFirstLine.Replace(DevExpress.ZenmeRix.Constants.TextCommands.BlockAnchor, string.Empty);
			// Add insert symbol preview to first case of CodePreviewWindow i.e to For Start Point
			ea.AddCodePreview(_ActiveFor.Range.Top, forEachLoopFirstLine);
			// Count Indexer Ranges on Code
			GetIndexerExpresssionRanges(indexerRanges, _ActiveFor, varName);

			// The collected ranges receive the bare variable name, without the link tags.
			CodeRush.StrUtil.RemoveTextTags(ref varName, "«Link(", ")»");

			for (int rangeIndex = 0; rangeIndex < indexerRanges.Count; rangeIndex++)
			{
				SourceRange indexerRange = (SourceRange)indexerRanges[rangeIndex];
				// Add insert symbol preview to cases of CodePreviewWindow i.e to IndexerExpressions Start Points
				ea.AddCodePreview(indexerRange.Start, varName);
			}
		}
		/// <summary>
		/// Clones the loop and gives it the live parent, so preview generation never edits the
		/// document's tree. It then strikes through the header, any element-copy declarations and
		/// each replaced access.
		/// </summary>
		private void rpForToForEach_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
		{
			_ActiveFor = ea.Element as For;
			_ActiveFor = (For)_ActiveFor.Clone();
			_ActiveFor.SetParent(ea.Element.Parent);
			ArrayList indexerRanges = new ArrayList();
			CreateCodePreviewWindows(ea, indexerRanges);
			if (_ActiveFor == null || _ActiveFor.LastDetail == null)
				return;
			SourcePoint detailLastPoint = _ActiveFor.LastDetail.Range.End;
			// Striking from the loop start to one column past the end of the last detail covers
			// the whole header.
			ea.AddStrikethrough(new SourceRange(_ActiveFor.Range.Start, new SourcePoint(detailLastPoint.Line, detailLastPoint.Offset + 1)));
			// Strikethrough only node with redundant variable
			for (int nodeIndex = 0; nodeIndex < _ActiveFor.NodeCount; nodeIndex++)
			{
				LanguageElement node = (LanguageElement)(_ActiveFor.Nodes[nodeIndex]);
				if (IsRedundantVariable(node, _ForEachVarType))
					ea.AddStrikethrough(node.Range);
			}
			// Add insert symbol preview to cases of CodePreviewWindow i.e to IndexerExpressions Start Points
			if (indexerRanges != null)
				for (int sourceRangeIndex = 0; sourceRangeIndex < indexerRanges.Count; sourceRangeIndex++)
				{
					SourceRange indexerRange = (SourceRange)indexerRanges[sourceRangeIndex];
					// Use InsertSymbol and Strikethrough shape for escaping Strikethrough height bug in ZenmeRix
					ea.AddInsertSymbol(indexerRange.Top);
					ea.AddStrikethrough(indexerRange);
				}
		}
		/// <summary>
		/// Dropping the clone ends the preview. The other fields are reset by the next availability
		/// check.
		/// </summary>
		private void rpForToForEach_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
		{
			_ActiveFor = null;
		}
	}
}
