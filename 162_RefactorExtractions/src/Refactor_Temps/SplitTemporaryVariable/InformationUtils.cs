/*
 * Static helpers that inspect a parsed syntax tree around a local variable. They decide whether an
 * element is the target of an assignment or out argument, and find the enclosing assignment, loop,
 * condition or block. They also collect a variable's sorted local references inside a method or
 * accessor, and build declaration text for a new variable. Tree walks climb through Parent,
 * stopping at a Method and for some walks at an Accessor, or descend through Nodes. Reference
 * lists are ArrayLists whose items may be LanguageElement or ReferenceDescription objects, and
 * GetFirstRenamingAssignment links such a list to an assignment list by source position.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Text;
using DevExpress.Refactor.Core;

namespace Refactor_Temps.SplitTemporaryVariable
{
	internal sealed partial class InformationUtils
	{
		private InformationUtils(){
		}

		//Finds the first block upwards in the tree
		private static ParentingStatement FindParentBlock(LanguageElement element){
			if(element == null)
				return null;
			// Stops before reaching the member itself, so a statement directly in a method or
			// accessor body yields null rather than the member.
			if(element.Parent is Method || element.Parent is Accessor)
				return null;
			if(element.Parent is ParentingStatement)
				return element.Parent as ParentingStatement;
			return FindParentBlock(element.Parent);
		}

		/// <summary>The method or accessor whose body holds the element (where its references are searched), or null.</summary>
		public static LanguageElement GetActiveMember(LanguageElement element){
			// Starts with the element itself, so passing a Method or Accessor returns it
			// unchanged; an element outside any member gives null.
			for(LanguageElement current = element; current != null; current = current.Parent)
				if(current is Method || current is Accessor)
					return current;
			return null;
		}

		/// <summary>
		/// Whether the caret is on what an assignment assigns: the active element is the left side
		/// of an assignment (or an out argument) and holds the caret.
		/// </summary>
		public static bool CaretIsOnAssignment(LanguageElement active, SourcePoint caret){
			// GetParentAssignment accepts assignments, assignment expressions and direction
			// arguments; ElementIsAssigned then keeps only left sides and out arguments, so a
			// caret inside a ref argument gives false.
			if(active == null || GetParentAssignment(active) == null)
				return false;
			return ElementIsAssigned(active) && active.Range.Contains(caret);
		}

		/// <summary>
		/// Adds one case to CaretIsOnAssignment: the caret is on the name of the parameter that is,
		/// or encloses, the active element.
		/// </summary>
		public static bool CaretIsOnAssignmentOrParameter(LanguageElement active, SourcePoint caret){

			if(CaretIsOnAssignment(active, caret))
				return true;

			Param param = active as Param;
			if(param == null)
				param = active.GetParent(LanguageElementType.Param) as Param;
			if(param == null)
				return false;

			// Only the name range counts, so a caret on the parameter's type or modifiers gives
			// false.
			return param.NameRange.Contains(caret);
		}

		/// <summary>
		/// Rewrites a compound assignment's right side as the equivalent binary expression: for x
		/// += 5 it returns x + 5. Plain =, None and any operator not listed leave the type as None
		/// and return the expression unchanged.
		/// </summary>
		private static Expression CorrectExpressionWithAssignmentOperator(Expression expression, Assignment assignment){
			if(expression == null)
				return expression;
			if(assignment == null)
				return expression;
			BinaryOperatorType type = BinaryOperatorType.None;
			switch (assignment.AssignmentOperator) {
				case AssignmentOperatorType.AddAssign:
					type = BinaryOperatorType.Add;
					break;
				case AssignmentOperatorType.BitwiseAndAssign:
					type = BinaryOperatorType.BitwiseAnd;
					break;
				case AssignmentOperatorType.BitwiseOrAssign:
					type = BinaryOperatorType.BitwiseOr;
					break;
				case AssignmentOperatorType.BitwiseXOrAssign:
					type = BinaryOperatorType.BitwiseXOr;
					break;
				case AssignmentOperatorType.DivideAssign:
					type = BinaryOperatorType.Divide;
					break;
				case AssignmentOperatorType.LeftShiftAssign:
					type = BinaryOperatorType.LeftShift;
					break;
				case AssignmentOperatorType.IntegerDivideAssign:
					type = BinaryOperatorType.IntegerDivision;
					break;
				case AssignmentOperatorType.ExponentiationAssign:
					type = BinaryOperatorType.Exponentiation;
					break;
				case AssignmentOperatorType.EqualAssign:
					break;
				case AssignmentOperatorType.ModulusAssign:
					type = BinaryOperatorType.Modulus;
					break;
				case AssignmentOperatorType.MultiplyAssign:
					type = BinaryOperatorType.Multiply;
					break;
				case AssignmentOperatorType.None:
					break;
				case AssignmentOperatorType.RightShiftAssign:
					type = BinaryOperatorType.RightShift;
					break;
				case AssignmentOperatorType.SubtractAssign:
					type = BinaryOperatorType.Subtract;
					break;
			}

			// The left operand is a snippet holding only the left side's Name text, and the right
			// operand is a clone of the expression rather than the node itself.
			if(type != BinaryOperatorType.None)
				return new BinaryOperatorExpression(
					new SnippetExpression((assignment.LeftSide as BaseElement).Name),
					type,
					(expression as BaseElement).Clone() as Expression);
			return expression;
		}

		/// <summary>
		/// Passes no first assignment, so a compound operator is never folded into the initializer.
		/// </summary>
		public static string GenerateDeclaration(string name, TypeReferenceExpression type, object value, bool isInitialized, out int namePos){
			return GenerateDeclaration(name, type, value, null, isInitialized, out namePos);
		}

		/// <summary>
		/// Builds declaration source for a new variable in the active language and reports through
		/// namePos where the name sits in the returned text. The name is tagged, the element
		/// generated, the tags stripped, and the matching tag's position kept.
		/// </summary>
		public static string GenerateDeclaration(string name, TypeReferenceExpression type, object value, Assignment firstAssignment, bool isInitialized, out int namePos){
			// Stays -1 when name is null or no stripped tag has text equal to the name.
			namePos = -1;
			if (name == null)
				return string.Empty;
			// The tags around the name are what RemoveTextTags later reports with a StartIndex,
			// which is how namePos is recovered.
			string cleanName = CodeRush.StrUtil.AddTagsToText(name);
			Variable variable = null;
			// An initializer is built only when both conditions hold. A string value is used as
			// literal source text, an Expression as is, and any other type leaves the initializer
			// null.
			if(isInitialized && value != null){
				Expression initializationExpression = null;
				if(value is string){
					initializationExpression = new SnippetExpression((string)value);
				}
				else if(value is Expression){
					initializationExpression = value as Expression;
				}
				// Folds a compound first assignment into the initializer: if the first assignment
				// is x += 5, the declaration is initialized with x + 5.
				if(firstAssignment != null && firstAssignment.AssignmentOperator != AssignmentOperatorType.EqualAssign){
					initializationExpression = CorrectExpressionWithAssignmentOperator(initializationExpression, firstAssignment);
				}
				// Without a type reference an implicitly typed variable is declared.
				if(type != null)
					variable = new InitializedVariable(type.Name, cleanName, initializationExpression);
				else
					variable = new ImplicitVariable(cleanName, initializationExpression);
			}
			else{
				if(type != null)
					variable = new Variable(type.Name, cleanName);
				else
					variable = new ImplicitVariable(cleanName);
			}
			//Declare the type just in case it's an unambigious user type
			variable.MemberTypeReference = type;
			string declaration = CodeRush.Language.GenerateElement(variable);
			// RemoveTextTags strips the tags from declaration through ref and returns them; the
			// first tag whose text equals the original name supplies namePos.
			ArrayList tags = new ArrayList((ICollection)CodeRush.StrUtil.RemoveTextTags(ref declaration));
			for(int i = 0; i < tags.Count; i++){
				TagText text = (TagText)tags[i];
				if(text.Text == name)
				{
					namePos = text.StartIndex;
					break;
				}
			}
			// Only the end of the text is trimmed, so namePos, found before this step, still
			// points at the name.
			declaration = CodeRush.StrUtil.RemoveLastLineTerminator(declaration);
			return declaration;
		}

			/// <summary>
			/// Checks the orientation of the element. If it is on the left, returns TRUE.
			/// If it is on the right, returns FALSE.
			/// </summary>
			/// <param name="element">The element to check.</param>
			/// <returns>True if the element is in the front of an expression statement.</returns>
		public static bool ElementIsAssigned(LanguageElement element){
			if(element == null)
				return false;
			// The nearest assignment expression is tested first and its answer is final, even when
			// an Assignment statement also encloses the element. The element counts when it is the
			// left side or lies among its detail or child nodes.
			AssignmentExpression binaryOperatorExpression = element.GetParent(LanguageElementType.AssignmentExpression) as AssignmentExpression;
			if(binaryOperatorExpression != null){
				return (binaryOperatorExpression.LeftSide != null) && 
					   ((binaryOperatorExpression.LeftSide == element) || 
					   binaryOperatorExpression.LeftSide.HasInDetails(element) ||
					   binaryOperatorExpression.LeftSide.HasInNodes(element)
					   );
			}
			Assignment assignment = element.GetParent(LanguageElementType.Assignment) as Assignment;
			if(assignment != null)
				return (assignment.LeftSide != null && 
					    (assignment.LeftSide == element || assignment.LeftSide.HasInDetails(element) || assignment.LeftSide.HasInNodes(element))
					);
			// Inside a direction argument only out counts as assigned; ref returns false.
			ArgumentDirectionExpression dir = element.GetParent(LanguageElementType.ArgumentDirectionExpression) as ArgumentDirectionExpression;
			if(dir != null)
				return dir.Direction == ArgumentDirection.Out;
			return false;
		}

		/// <summary>
		/// Tested by source range, not tree membership: any element whose range lies within the
		/// right side's range counts. Any other kind of first argument, including an
		/// ArgumentDirectionExpression, gives false.
		/// </summary>
		public static bool ElementInAssignmentExpression(LanguageElement assignment, LanguageElement element){
			if(assignment == null || element == null)
				return false;
			if(assignment is Assignment){
				Assignment typeConv = (Assignment)assignment;
				if(typeConv.Expression != null)
					return typeConv.Expression.Range.Contains(element.Range);
				return false;
			}
			if(assignment is AssignmentExpression){
				AssignmentExpression typeConv = (AssignmentExpression)assignment;
				if(typeConv.RightSide != null)
					return typeConv.RightSide.Range.Contains(element.Range);
				return false;
			}
			return false;
		}

		public static bool ElementInAssignmentExpression(LanguageElement element){
			if(element == null)
				return false;
			// GetParentAssignment can return an ArgumentDirectionExpression, which the overload
			// above always answers with false.
			LanguageElement assignment = GetParentAssignment(element);
			if(assignment == null)
				return false;
			return ElementInAssignmentExpression(assignment, element);
		}

		/// <summary>
		/// Null inputs give an empty list, but a null result from FindAllLocalReferences is
		/// returned as null. Lists of two or more are sorted with LanguageElementComparer.
		/// </summary>
		public static ArrayList GetReferencesFromMember(LanguageElement member, LanguageElement declaration){
			if(member == null || declaration== null)
				return new ArrayList();
			ArrayList refs = CodeRush.Refactoring.FindAllLocalReferences(member, declaration);
			if(refs != null && refs.Count > 1){
				refs.Sort(new LanguageElementComparer());
			}
			return refs;
		}

		/// <summary>
		/// Returns the right side for either assignment kind; for anything else, such as a
		/// direction argument, it returns null.
		/// </summary>
		public static Expression GetExpressionFromAssignment(LanguageElement assignment){
			if(assignment == null)
				return null;
			if(assignment is Assignment){
				return  ((Assignment)assignment).Expression;
			}
			if(assignment is AssignmentExpression){
				return ((AssignmentExpression)(assignment)).RightSide;
			}
			return null;
		}

		/// <summary>
		/// Only call statements and call expressions have arguments here; any other element gives
		/// null, which ElementInArguments treats as no match.
		/// </summary>
		public static ExpressionCollection GetArguments(LanguageElement element){
			if(element == null)
				return null;
			if(element is MethodCall)
				return (element as MethodCall).Arguments;
			if(element is MethodCallExpression)
				return (element as MethodCallExpression).Arguments;
			return null;
		}

		/// <summary>
		/// A reference matches when it is an argument itself or lies among an argument's child or
		/// detail nodes.
		/// </summary>
		public static bool ElementInArguments(LanguageElement reference, ExpressionCollection args){
			if(reference == null || args == null || args.Count == 0)
				return false;
			for(int i = 0; i < args.Count; i++){
				if(args[i] == reference || 
					args[i].HasInNodes(reference) || 
					args[i].HasInDetails(reference))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Compares ranges from the start of the first detail node to the end of the last, so an
		/// element lying between two detail nodes also counts. A first or last detail that is not a
		/// LanguageElement gives false.
		/// </summary>
		public static bool InDetails(LanguageElement parent, LanguageElement element){
			if(parent == null || element == null || parent.DetailNodeCount == 0)
				return false;
			LanguageElement first = parent.DetailNodes[0] as LanguageElement;
			LanguageElement last = parent.DetailNodes[parent.DetailNodeCount - 1] as LanguageElement;
			if(first == null || last == null)
				return false;
			SourceRange range = new SourceRange(first.Range.Start, last.Range.End);
			if(range.Contains(element.Range))
				return true;
			return false;
		}

		/// <summary>
		/// Only these four loop kinds count; other repeating constructs are not treated as loops.
		/// </summary>
		public static bool IsValidLoop(LanguageElement loop)
		{
			return (loop != null && 
				   (loop.ElementType == LanguageElementType.WhileLoop || 
				    loop.ElementType == LanguageElementType.ForLoop || 
					loop.ElementType == LanguageElementType.ForEachLoop || 
					loop.ElementType == LanguageElementType.DoLoop));
		}

		/// <summary>
		/// If, Switch and conditional expressions are the only condition kinds, matching the checks
		/// in the condition walks below.
		/// </summary>
		public static bool IsValidCondition(LanguageElement element){
			if(element == null ||
			  !(element is If || element is Switch || element is ConditionalExpression))
			   return false; 
			return true;
		}

		/// <summary>
		/// Tells if a reference is in the right side of an assignment
		/// </summary>
		/// <param name="assignment">The assignment to check</param>
		/// <param name="reference">The reference to search for</param>
		/// <returns>true if the reference is used in the right side of the assignment</returns>
		public static bool IsInAssignment(LanguageElement assignment, LanguageElement reference){
			// Uses tree containment on the right side, unlike the range test in
			// ElementInAssignmentExpression; an unsupported assignment kind gives false.
			LanguageElement expression = GetExpressionFromAssignment(assignment);
			if(expression != null && expression.Contains(reference))
				return true;
			return false;
		}

		/// <summary>
		/// Defaults checkSources to true, so references used as qualifiers are ignored.
		/// </summary>
		public static bool IsReassignment(LanguageElement assignment, ArrayList references){
			return IsReassignment(assignment, references, true);
		}

		/// <summary>
		/// True when the assignment reads the variable it writes. Any compound operator reads it,
		/// so the answer is true without looking at the references. For =, x = x + 1 gives true and
		/// x = 5 gives false.
		/// </summary>
		public static bool IsReassignment(LanguageElement assignment, ArrayList references, bool checkSources)
		{
			// An empty or null list gives false even for a compound operator, because this check
			// comes first.
			if(assignment == null || 
				references == null ||
				references.Count == 0)
				return false;

			if(assignment is AssignmentExpression &&
				((AssignmentExpression)assignment).AssignmentOperator != AssignmentOperatorType.EqualAssign) { return true; }

			if (assignment is Assignment &&
				((Assignment)assignment).AssignmentOperator != AssignmentOperatorType.EqualAssign){ return true; }
			

			// Items may be language elements or ReferenceDescription objects, which are unwrapped
			// to their Reference; other items are skipped.
			for(int i = 0; i < references.Count; i++){
				LanguageElement reference = references[i] as LanguageElement;
				if(reference == null)
				{
					ReferenceDescription refDesc = references[i] as ReferenceDescription;
					if (refDesc != null)
						reference = refDesc.Reference;
				}
				if (reference != null && IsInAssignment(assignment, reference))
				{
					// With checkSources, a reference that is its parent's qualifier does not count
					// as a read; the loop moves on to the next reference.
					if (checkSources && ReferenceIsSource(reference))
					{
                        continue;
                    }
					else
					{
                        return true;
                    }
                }
			}
			return false;
		}

		/// <summary>
		/// True only for an element reference that is the Qualifier of a parent implementing
		/// IHasQualifier.
		/// </summary>
		public static bool ReferenceIsSource(LanguageElement reference)
		{
			if (reference == null ||
				!(reference is ElementReferenceExpression))
				return false;
			ElementReferenceExpression element = reference as ElementReferenceExpression;
			if (element.Parent == null ||
				!(element.Parent is IHasQualifier))
				return false;
			IHasQualifier hasQ = reference.Parent as IHasQualifier;
			return (hasQ.Qualifier != null) && (hasQ.Qualifier == element);
		}

		/// <summary>
		/// Complements the checkSources filter in IsReassignment: true when some reference on the
		/// right side is its parent's qualifier. Only LanguageElement items are read.
		/// </summary>
		public static bool HasSourceReferencesInExpression(LanguageElement assignment, ArrayList references){
			if(assignment == null || 
				references == null ||
				references.Count == 0)
				return false;
			for(int i = 0; i < references.Count; i++){
				LanguageElement reference = references[i] as LanguageElement;
				if(IsInAssignment(assignment, reference) &&
					ReferenceIsSource(reference))
					return true;
			}
			return false;
		}

		/// <summary>
		/// True when any reference lies within the range spanned by the element's detail nodes;
		/// ReferenceDescription items are not unwrapped.
		/// </summary>
		public static bool HasReferencesInDetails(LanguageElement element, ArrayList references){
			if(element == null || 
				references == null ||
				references.Count == 0)
				return false;
			for(int i = 0; i < references.Count; i++){
				LanguageElement reference = references[i] as LanguageElement;
				if(reference != null && InDetails(element, reference))
					return true;
			}
			return false;
		}

		/// <summary>
		/// A reference inside the assignment starts at or after its start and is not counted; the
		/// assignment itself is skipped explicitly.
		/// </summary>
		public static bool HasReferencesBeforeAssignment(Assignment assignment, ArrayList references){				
			if(assignment == null || 
				references == null ||
				references.Count == 0)
				return false;
			for(int i = 0; i < references.Count; i++){
				LanguageElement reference = references[i] as LanguageElement;
				if(reference != null && reference != assignment && reference.Range.Start < assignment.Range.Start)
					return true;
			}
			return false;
		}

		/// <summary>
		/// The element itself is returned when it is one of the three kinds. Otherwise the order is
		/// assignment expression, then direction argument, then Assignment statement. So for x in y
		/// = F(out x), where y = ... is an Assignment statement, the out argument is returned.
		/// </summary>
		public static LanguageElement GetParentAssignment(LanguageElement element)
		{
			if (element == null)
				return null;
			if (element is Assignment || element is AssignmentExpression || element is ArgumentDirectionExpression)
				return element;
			LanguageElement parent = element.GetParent(LanguageElementType.AssignmentExpression);
			if (parent != null)
				return parent;
			parent = element.GetParent(LanguageElementType.ArgumentDirectionExpression);
			if (parent != null)
				return parent;
			return element.GetParent(LanguageElementType.Assignment);
		}

		/// <summary>
		/// Returns the nearest loop, including the element itself. The climb stops only at a
		/// Method, so inside an accessor it continues into enclosing elements.
		/// </summary>
		public static LanguageElement GetParentLoop(LanguageElement element)
		{
			if (element == null || element is Method)
				return null;
			if (IsValidLoop(element))
				return element;
			return GetParentLoop(element.Parent);
		}
              
		/// <summary>
		/// Keeps overwriting lastLoop while climbing, so it ends at the outermost loop below the
		/// method. If none is found, the caller's initial value is left unchanged.
		/// </summary>
		public static void GetLastLoopParent(LanguageElement element, ref LanguageElement lastLoop)
		{
			if (element == null || element is Method)
				return;
			if (IsValidLoop(element))
				lastLoop = element;
			GetLastLoopParent(element.Parent, ref lastLoop);
		}

		public static void GetLastConditionParent(LanguageElement element, ref LanguageElement lastCondition)
		{
			if (element == null || element is Method)
				return;
			// Like GetLastLoopParent, the last match wins, so this ends at the outermost
			// condition. An Else records its previous sibling, but the climb continues from the
			// Else's own parent.
			if (element is If || element is Switch || element is ConditionalExpression)
				lastCondition = element;
			else if (element is Else) // Else blocks are siblings of the "IF" language element in the tree.
				lastCondition = element.PreviousSibling;
			GetLastConditionParent(element.Parent, ref lastCondition);
		}

		/// <summary>
		/// Returns the nearest condition. An Else is first replaced by its previous sibling, and if
		/// that is not a condition the climb continues from the sibling's parent.
		/// </summary>
		public static LanguageElement GetFirstConditionParent(LanguageElement element)
		{
			if (element == null || element is Method)
				return null;
			if(element is Else) // Else blocks are siblings of the "IF" language element in the tree.
				element = element.PreviousSibling;
			if (element is If || element is Switch || element is ConditionalExpression)
			{
				return element;
			}
			else
			{
				return GetFirstConditionParent(element.Parent);
			}
		}

		/// <summary>
		/// Searches depth first in node order. An element without child nodes returns null even
		/// when it is itself a condition, so a condition with no child nodes is never found.
		/// checkCurrentElement lets the caller skip the start element.
		/// </summary>
		public static LanguageElement GetNextCondition(LanguageElement element, bool checkCurrentElement)
		{
			if (element == null || element.Nodes == null || element.Nodes.Count == 0)
				return null;
			if (checkCurrentElement)
				if (element is If || element is Switch || element is ConditionalExpression)
					return element;
			for(int i = 0; i < element.Nodes.Count; i++)
			{
				LanguageElement node = GetNextCondition(element.Nodes[i] as LanguageElement, true);
				if (node != null)
					return node;
			}
			return null;
		}
				
		/// <summary>
		/// Climbs to the element that sits directly under a method, accessor or the root, replacing
		/// an Else with its previous sibling at each level.
		/// </summary>
		public static LanguageElement GetLastBlockParent(LanguageElement element)
		{
			if (element == null)
				return null;
			LanguageElement block = element;
			if (block is Else)
				block = block.PreviousSibling;
			if (block.Parent == null || block.Parent is Method || block.Parent is Accessor)
				return block;
			return GetLastBlockParent(block.Parent);
		}

		/// <summary>
		/// Returns the outermost enclosing ParentingStatement that still starts after point; an
		/// empty point falls back to GetLastBlockParent.
		/// </summary>
		public static ParentingStatement GetLastBlockParentAfterPoint(LanguageElement element, SourcePoint point)
		{
			if (element == null)
				return null;
			if (point == SourcePoint.Empty)
				return GetLastBlockParent(element) as ParentingStatement;
			ParentingStatement parent = FindParentBlock(element);
			if (parent == null || parent.Range.Start <= point)
			{
				if (element is ParentingStatement)
					return element as ParentingStatement;
				return null;
			}
			return GetLastBlockParentAfterPoint(parent,point);
		}

		/// <summary>
		/// For a delimited block the result is the start of the closing delimiter; otherwise it is
		/// column 1 of the member's last line. A null member gives SourcePoint.Empty.
		/// </summary>
		public static SourcePoint GetMemberRangeEnd(LanguageElement member)
		{
			SourcePoint result = SourcePoint.Empty;
			if (member == null)
				return result;
			if (member is DelimiterCapableBlock && ((DelimiterCapableBlock)(member)).HasDelimitedBlock)
				result = ((DelimiterCapableBlock)(member)).BlockEnd.Start;
			else
			{
				SourceRange range = member.Range;
				result = new SourcePoint(range.End.Line, 1);
			}
			return result;
		}

		/// <summary>
		/// Returns the first child that is not a comment, or null when there are only comments or
		/// no children.
		/// </summary>
		public static LanguageElement GetFirstMemberChild(LanguageElement member)
		{
			if (member == null || member.NodeCount == 0)
				return null;
			for (int i = 0; i < member.Nodes.Count; i++)
			{
				if (member.Nodes[i] is Comment)
					continue;
				return member.Nodes[i] as LanguageElement;
			}
			return null;
		}

		/// <summary>
		/// Mirror of GetFirstMemberChild, scanning from the end.
		/// </summary>
		public static LanguageElement GetLastMemberChild(LanguageElement member)
		{
			if (member == null || member.NodeCount == 0)
				return null;
			for (int i = member.Nodes.Count - 1; i >= 0; i--)
			{
				if (member.Nodes[i] is Comment)
					continue;
				return member.Nodes[i] as LanguageElement;
			}
			return null;
		}

		// This gets the first reference that will be renamed
		private static LanguageElement GetFirstRenamingReference(ArrayList references){
			// Takes list order; items that are not ReferenceDescription objects are skipped. The
			// list must not be null; the public caller checks it.
			for (int i = 0; i < references.Count; i++)
			{
				ReferenceDescription desc = references[i] as ReferenceDescription;
				if (desc != null && desc.MakeReplacement)
					return desc.Reference;
            }
			return null;
        }

		/// <summary>
		/// Finds the split-point assignment whose left side starts exactly where the first
		/// reference marked for replacement starts. The match is by position, so that reference
		/// must be the assignment's left side. Descriptions holding an AssignmentExpression rather
		/// than an Assignment are never returned.
		/// </summary>
		public static Assignment GetFirstRenamingAssignment(ArrayList assignmentDescriptions, ArrayList referenceDescriptions){
			if (assignmentDescriptions == null || referenceDescriptions == null)
				return null;
			LanguageElement firstRef = GetFirstRenamingReference(referenceDescriptions);
			if (firstRef == null)
				return null;
			SourcePoint refPoint = firstRef.Range.Start;
			if (refPoint.IsEmpty)
				return null;
			for (int i = 0; i < assignmentDescriptions.Count; i++)
			{
				AssignmentDescription desc = assignmentDescriptions[i] as AssignmentDescription;
				if (desc != null && desc.UseAsSplitPoint){
					Assignment assignment = desc.Assignment as Assignment; 
					if(assignment != null && assignment.LeftSide.Range.Start == refPoint)
						return assignment;
				}
			}
			return null;
		}
	}
}
