/*
 * Steps the editor's selection or caret forward and backward through a list of focus stops built
 * from the active document's parsed tree, for a CodeRush plug-in. The list is built lazily by
 * walking the file's nodes, dispatching on element type to choose which parts become stops
 * (arguments, conditions, parameters, names, operands), then sorted by position and adjusted so a
 * binary expression precedes its left operand. The Next and Prev actions find the element in
 * focus, pick its neighbouring stop, and either select it or place the caret inside it according
 * to its type, with special handling for members whose bodies are empty. A context provider
 * answers whether this focus movement is available by running the same forward search in a probing
 * mode. The cached list is dropped after every parse, when a document closes, and when the cached
 * document is deactivated.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Resources;


using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Menus;
using DevExpress.CodeRush.UserControls;

namespace CR_ExpressionFocus
{
	public class ExpressionFocusPlugIn : StandardPlugIn
	{
		#region Fields
		private ContextProvider cpExpressionFocusAvailable;
		private DevExpress.CodeRush.Core.Action actExpressionFocusNext;
		private DevExpress.CodeRush.Core.Action actExpressionFocusPrev;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Document whose file tree produced the cached list; cleared by InvalidateDocument so the
		/// next read of ActiveTextDocument picks up whichever document is then active.
		/// </summary>
		private TextDocument _ActiveTextDocument;
		/// <summary>
		/// Sorted focus stops for the cached document; null means the list has not been built since
		/// the last invalidation.
		/// </summary>
		private ArrayList _ElementsToFocus;
		/// <summary>
		/// Set by FocusElement to the element it was last asked to focus.
		/// </summary>
		private LanguageElement _Active;
		/// <summary>
		/// True only while CheckNextElement probes, so FocusElementBodyForward tries the plain
		/// positional search before considering moving the caret into an empty body.
		/// </summary>
		private bool _DoNotMoveCaret;
		/// <summary>
		/// Set when FocusElementBodyForward moves the caret into an empty member body;
		/// ExpressionFocusIsAvailable reports the context satisfied once for it and clears the
		/// flag.
		/// </summary>
		private bool _CaretMoved;

		#endregion

		#region Constructors
		public ExpressionFocusPlugIn()
		{
			// Required by the Visual Studio Designer
			InitializeComponent();
		}
		#endregion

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

		#region Component Designer generated code
		/// <summary>
		/// Wires both actions, the context provider with its required boolean "Direction"
		/// parameter, and the parse and document events that invalidate the cache; the BeginInit
		/// and EndInit pairs bracket the property setup of each component.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			ResourceManager resources = new ResourceManager(typeof(ExpressionFocusPlugIn));
			DevExpress.CodeRush.Core.Parameter parameter1 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.BooleanParameterType());
			this.actExpressionFocusNext = new DevExpress.CodeRush.Core.Action(this.components);
			this.actExpressionFocusPrev = new DevExpress.CodeRush.Core.Action(this.components);
			this.cpExpressionFocusAvailable = new DevExpress.CodeRush.Extensions.ContextProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.actExpressionFocusNext)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actExpressionFocusPrev)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpExpressionFocusAvailable)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// actExpressionFocusNext
			// 
			this.actExpressionFocusNext.ActionName = "ExpressionFocusNext";
			this.actExpressionFocusNext.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actExpressionFocusNext.Description = @"Selects the next expression, or moves the caret to the next entry point (e.g., between the parens of a method call), whichever comes first.";
			this.actExpressionFocusNext.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.actExpressionFocusNext.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actExpressionFocusNext_Execute);
			// 
			// actExpressionFocusPrev
			// 
			this.actExpressionFocusPrev.ActionName = "ExpressionFocusPrev";
			this.actExpressionFocusPrev.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actExpressionFocusPrev.Description = @"Selects the previous expression, or moves the caret to the previous entry point (e.g., between the parens of a method call), whichever comes first.";
			this.actExpressionFocusPrev.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.actExpressionFocusPrev.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actExpressionFocusPrev_Execute);
			// 
			// cpExpressionFocusAvailable
			// 
			this.cpExpressionFocusAvailable.Description = "Satisfied if it\'s appropriate to use the Tab and/or Shift+Tab keys to set focus to" +
				" the next or previous expression. In general, this means there is no selection a" +
				"nd the caret is not adjacent to leading or trailing white space (where the Tab k" +
				"ey would be useful for indenting the code), or it means a selection exists that " +
				"precisely contains an expression (without including leading or trailing white sp" +
				"ace).";
			parameter1.DefaultValue = false;
			parameter1.Description = "FocusDirection";
			parameter1.Name = "Direction";
			parameter1.Optional = false;
			this.cpExpressionFocusAvailable.Parameters.Add(parameter1);
			this.cpExpressionFocusAvailable.ProviderName = "Editor\\Selection\\ExpressionFocus Available";
			this.cpExpressionFocusAvailable.Register = true;
			this.cpExpressionFocusAvailable.ContextSatisfied += new DevExpress.CodeRush.Core.ContextSatisfiedEventHandler(this.cpExpressionFocusAvailable_ContextSatisfied);
			// 
			// ExpressionFocusPlugIn
			// 
			this.AfterParse += new DevExpress.CodeRush.Core.AfterParseEventHandler(this.ExpressionFocus_AfterParse);
			this.DocumentClosing += new DevExpress.CodeRush.Core.DocumentEventHandler(this.ExpressionFocus_DocumentClosing);
			this.DocumentDeactivated += new DevExpress.CodeRush.Core.DocumentEventHandler(this.ExpressionFocus_DocumentDeactivated);
			((System.ComponentModel.ISupportInitialize)(this.actExpressionFocusNext)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actExpressionFocusPrev)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpExpressionFocusAvailable)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion

		#region GetElementsToFocus
		/// <summary>
		/// Adds nothing and returns false unless the element is a BinaryOperatorExpression;
		/// otherwise hands it to the binary overload, which adds its operands. Callers ignore the
		/// result and call this on each expression they add, so operands of a binary expression
		/// become stops after the expression itself.
		/// </summary>
		public bool GetElementsForBinaryExpresssions(ArrayList list, LanguageElement element)
		{
			if (element == null || list == null)
				return false;

			if (!(element is BinaryOperatorExpression))
				return false;

			GetElementsToFocus(list, (BinaryOperatorExpression)element);

			return true;
		}
		/// <summary>
		/// The initializer expression itself becomes a stop, followed by its operands when it is
		/// binary. A method call then contributes only its arguments (false, because the call was
		/// already added), and any other expression goes through the type dispatch without
		/// recursion, so expression subtrees are not walked wholesale.
		/// </summary>
		public void GetElementsToFocus(ArrayList list, InitializedVariable variable)
		{
			if (variable == null || list == null)
				return;

			LanguageElement expression = variable.Expression;
			list.Add(expression);

			GetElementsForBinaryExpresssions(list, expression);

			if (expression is MethodCallExpression)
				GetElementsToFocus(list, (MethodCallExpression)expression, false);
			else
				GetElementsToFocusByType(list, expression, false);
		}
		/// <summary>
		/// Handles the right-hand side of an assignment exactly as an initializer. Example: for x =
		/// a + b * 2 the list gains the whole expression, then a, b and 2 as leaf operands; the
		/// inner b * 2 is not added itself.
		/// </summary>
		public void GetElementsToFocus(ArrayList list, Assignment assignment) {
			if (assignment == null || list == null)
				return;

			LanguageElement expression = assignment.Expression;
			list.Add(expression);

			GetElementsForBinaryExpresssions(list, expression);
	
			if (expression is MethodCallExpression)
				GetElementsToFocus(list, (MethodCallExpression)expression, false);
			else
				GetElementsToFocusByType(list, expression, false);
		}
		/// <summary>
		/// A call with no arguments is a single stop, later focused by putting the caret between
		/// its parens; otherwise each argument is a stop and the call itself is not.
		/// </summary>
		public void GetElementsToFocus(ArrayList list, MethodCall methodCall) {
			if (methodCall == null || list == null)
				return;

			if (methodCall.Arguments.Count == 0)
				list.Add(methodCall);
			else
				list.AddRange(methodCall.Arguments);
		}
		public void GetElementsToFocus(ArrayList list, NamespaceReference reference) {
			if (reference == null || list == null)
				return;

			list.Add(reference);
		}
		/// <summary>
		/// A return without an expression contributes nothing; otherwise its expression is handled
		/// like an assignment's right-hand side.
		/// </summary>
		public void GetElementsToFocus(ArrayList list, DevExpress.CodeRush.StructuralParser.Return returnElement) {
			if (returnElement == null || list == null)
				return;

			Expression expression = returnElement.Expression;
			if (expression != null)
			{
				list.Add(expression);

				GetElementsForBinaryExpresssions(list, expression);
	
				if (expression is MethodCallExpression)
					GetElementsToFocus(list, (MethodCallExpression)expression, false);
				else
					GetElementsToFocusByType(list, expression, false);
			}
		}
		/// <summary>
		/// The condition and its operands come first, then the child nodes are walked so statements
		/// inside the branches yield their own stops.
		/// </summary>
		public void GetElementsToFocus(ArrayList list, If ifElement) {
			if (ifElement == null || list == null)
				return;

			if (ifElement.Expression != null) {
				list.Add(ifElement.Expression);
				GetElementsForBinaryExpresssions(list, ifElement.Expression);
			}
			GetElementsToFocusRecursive(list, ifElement);
		}
		/// <summary>
		/// Every detail node of the loop header becomes a stop before its child nodes are walked.
		/// </summary>
		public void GetElementsToFocus(ArrayList list, For forElement) {
			if (forElement == null || list == null)
				return;

			list.AddRange(forElement.DetailNodes);

			GetElementsToFocusRecursive(list,forElement);
		}
		public void GetElementsToFocus(ArrayList list, While whileElement) {
			if (whileElement == null || list == null)
				return;

			list.Add(whileElement.Condition);
			GetElementsToFocusRecursive(list, whileElement);
		}
		public void GetElementsToFocus(ArrayList list, Do doElement) {
			if (doElement == null || list == null)
				return;

			list.Add(doElement.Condition);

			GetElementsToFocusRecursive(list, doElement);
		}
		public void GetElementsToFocus(ArrayList list, ForEach foreachElement) {
			if (foreachElement == null || list == null)
				return;

			list.AddRange(foreachElement.DetailNodes);

			GetElementsToFocusRecursive(list, foreachElement);
		}
		/// <summary>
		/// Detail nodes of the switch become stops, then the cases are reached through the
		/// child-node walk.
		/// </summary>
		public void GetElementsToFocus(ArrayList list, Switch switchElement) {
			if (switchElement == null || list == null)
				return;

			list.AddRange(switchElement.DetailNodes);

			GetElementsToFocusRecursive(list, switchElement);
		}
		/// <summary>
		/// A case without an expression contributes only what its child nodes yield.
		/// </summary>
		public void GetElementsToFocus(ArrayList list, Case caseElement) {
			if (caseElement == null || list == null)
				return;

			if (caseElement.Expression != null)
				list.Add(caseElement.Expression);

			GetElementsToFocusRecursive(list, caseElement);
		}
		/// <summary>
		/// Parameters become the stops for a method that has them; a parameterless method is a stop
		/// itself, which Focus(Method) turns into a caret placed just after the open paren.
		/// </summary>
		public void GetElementsToFocus(ArrayList list, Method method) {
			if (method == null || list == null)
				return;

			if (method.Parameters.Count != 0 )
				list.AddRange(method.Parameters);
			else
				list.Add(method);

			GetElementsToFocusRecursive(list, method);
		}
		public void GetElementsToFocus(ArrayList  list, Class classElement) {
			if (classElement == null || list == null)
				return;

			list.Add(classElement);
			GetElementsToFocusRecursive(list, classElement);
		}
		public void GetElementsToFocus( ArrayList  list, Namespace nameSpace ) {
			if (nameSpace == null || list == null)
				return;

			list.Add(nameSpace);
			GetElementsToFocusRecursive(list,nameSpace);
		}
		/// <summary>
		/// A struct is a single stop; its members are not visited.
		/// </summary>
		public void GetElementsToFocus(ArrayList list, Struct structElement) {
			if (structElement == null || list == null)
				return;

			list.Add(structElement);
		}
		public void GetElementsToFocus(ArrayList list, DelegateDefinition delegatedefinition) {
			if (delegatedefinition == null || list == null)
				return;

			list.Add(delegatedefinition);
		}
		public void GetElementsToFocus(ArrayList list, Enumeration enumeration) {
			if (enumeration == null || list == null)
				return;

			list.Add(enumeration);
			GetElementsToFocusRecursive(list,enumeration);
		}
		public void GetElementsToFocus(ArrayList list, EnumElement enumelement) {
			if (enumelement == null || list == null)
				return;

			list.Add(enumelement);
		}
		public void GetElementsToFocus(ArrayList list, XmlText xmlText) {
			if (xmlText == null || list == null)
				return;

			list.Add(xmlText);
		}
		/// <summary>
		/// Only an XML element with no child nodes becomes a stop, focused later by placing the
		/// caret after its opening tag.
		/// </summary>
		public void GetElementsToFocus(ArrayList list, XmlElement xmlElement) {
			if (xmlElement == null || list == null)
				return;

			if (xmlElement.NodeCount == 0)
				list.Add(xmlElement);
		}
		/// <summary>
		/// Adds the operands of a binary expression, not the expression itself. Nested binaries
		/// recurse so a chain such as a + b + c contributes a, b and c. When the binary sits
		/// directly in a call's argument list nothing is added, which is why binary arguments
		/// reached through GetElementsForBinaryExpresssions yield no operand stops.
		/// </summary>
		public void GetElementsToFocus(ArrayList list, BinaryOperatorExpression binaryExpresssion) {
			if (binaryExpresssion == null || list == null)
				return;

			LanguageElement parent = binaryExpresssion.Parent;
			if (parent is MethodCall || parent is MethodCallExpression)
				return;

			// Operand kinds not listed below are skipped.
			for (int i = 0; i < binaryExpresssion.DetailNodeCount; i++) {
				LanguageElement expression = binaryExpresssion.DetailNodes[i] as LanguageElement;
				if (expression is BinaryOperatorExpression)
					GetElementsToFocus(list,(BinaryOperatorExpression)expression);
				else if (expression is ElementReferenceExpression)
					GetElementsToFocus(list, (ElementReferenceExpression)expression);
				else if (expression is PrimitiveExpression)
					GetElementsToFocus(list, (PrimitiveExpression)expression);
				else if (expression is MethodCallExpression)
					GetElementsToFocus(list, (MethodCallExpression)expression, true);
				else if (expression is ParenthesizedExpression)
					GetElementsToFocus(list, (ParenthesizedExpression)expression);
				else if (expression is TypeCastExpression)
					GetElementsToFocus(list, (TypeCastExpression)expression);
			}
		}
		/// <summary>
		/// A reference becomes a stop only as an operand of a binary expression.
		/// </summary>
		public void GetElementsToFocus(ArrayList list, ElementReferenceExpression reference) {
			if (reference == null || list == null)
				return;

			LanguageElement parent = reference.Parent;
			if (parent == null || !(parent is BinaryOperatorExpression))
				return;

			list.Add(reference);
		}
		/// <summary>
		/// A literal becomes a stop only as an operand of a binary expression.
		/// </summary>
		public void GetElementsToFocus(ArrayList list, PrimitiveExpression expresssion) {
			if (expresssion == null || list == null)
				return;

			LanguageElement parent = expresssion.Parent;
			if (parent == null || !(parent is BinaryOperatorExpression))
				return;

			list.Add(expresssion);
		}
		/// <summary>
		/// addToList is false when the caller already added the call. Each argument is added; for a
		/// binary argument the follow-up adds nothing, because that binary's parent is the call.
		/// </summary>
		public void GetElementsToFocus(ArrayList list, MethodCallExpression methodCallExpression, bool addToList) {
			if (methodCallExpression == null || list == null)
				return;

			if (addToList)
				list.Add(methodCallExpression);

			if (methodCallExpression.Arguments.Count != 0) {
				for (int i = 0; i < methodCallExpression.Arguments.Count; i++) {
					LanguageElement element = methodCallExpression.Arguments[i];
					list.Add(element);
					GetElementsForBinaryExpresssions(list, element);
				}
			}
		}
		/// <summary>
		/// The parenthesized expression is a stop, and its inner binary's operands follow, since
		/// the inner binary's parent is the parentheses rather than a call.
		/// </summary>
		public void GetElementsToFocus(ArrayList list, ParenthesizedExpression parenthesizedExpression) {
			if (parenthesizedExpression == null || list == null)
				return;

			list.Add(parenthesizedExpression);
			LanguageElement expression = parenthesizedExpression.Expression;
			GetElementsForBinaryExpresssions(list,expression);
		}
		/// <summary>
		/// Each initializer is a stop, then each is dispatched with recursion so its own parts are
		/// added, and finally the statement's child nodes are walked.
		/// </summary>
		public void GetElementsToFocus(ArrayList list, UsingStatement usingStatement) {
			if (usingStatement == null || list == null)
				return;

			LanguageElementCollection initializers = usingStatement.Initializers;
			list.AddRange(initializers);

			for (int i = 0; i < initializers.Count; i++) {
				LanguageElement initializer = initializers[i];

				GetElementsToFocusByType(list, initializer, true);
			}
			GetElementsToFocusRecursive(list,usingStatement);
		}
		public void GetElementsToFocus(ArrayList list, Lock lockElement) {
			if (lockElement == null || list == null)
				return;
			
			list.AddRange(lockElement.DetailNodes);
			GetElementsToFocusRecursive(list,lockElement);
		}
		/// <summary>
		/// A cast is a stop only as an operand of a binary expression; when its first node is a
		/// method call, that call's arguments are added too.
		/// </summary>
		public void GetElementsToFocus(ArrayList list, TypeCastExpression typeCastExpression) {
			if (typeCastExpression == null || list == null)
				return;

			if (typeCastExpression.Parent is BinaryOperatorExpression)
				list.Add(typeCastExpression);

			if (typeCastExpression.NodeCount > 0) {
				LanguageElement node = typeCastExpression.Nodes[0] as LanguageElement;
				if (node is MethodCallExpression)
					GetElementsToFocus(list,(MethodCallExpression)node, false);
			}
		}
		public void GetElementsToFocus(ArrayList list, ObjectCreationExpression objectCreationExpression) {
			if (objectCreationExpression == null || list == null)
				return;

				list.AddRange(objectCreationExpression.DetailNodes);
		}
		public void GetElementsToFocus(ArrayList list, Const constElement) {
			if (constElement == null || list == null)
				return;

			list.Add(constElement);
		}
		/// <summary>
		/// Runs after the positional sort. When a binary expression directly follows a literal,
		/// call, parenthesized or reference element, the two swap so the binary comes first;
		/// binaries under loops, calls or object creation stay put. Example: [a, a + b, b] becomes
		/// [a + b, a, b], so moving forward selects the whole expression before its first operand.
		/// </summary>
		public void ReOrderForBinaryExpressions(ArrayList list) {
			if (list == null)
				return;

			for (int i = 0; i < list.Count; i++)
			{
				LanguageElement element = list[i] as LanguageElement;
				if ( element != null && element is BinaryOperatorExpression && i > 0 ) {						
					LanguageElement parent = element.Parent;
					if (!(parent is Do ||
						  parent is For ||
						  parent is While ||
						  parent is ForEach ||
						  parent is MethodCall ||
						  parent is MethodCallExpression ||
						  parent is ObjectCreationExpression)) {		
							LanguageElement elementBefore = list[ i - 1 ] as LanguageElement;
							if (elementBefore != null) {
								if (elementBefore is PrimitiveExpression ||
									elementBefore is MethodCallExpression ||
									elementBefore is ParenthesizedExpression ||
									elementBefore is ElementReferenceExpression) {
										// The element moved to i is never binary, so one swap
										// cannot trigger another at the next index.
										list[i] = elementBefore;
										list[i - 1] = element;
								}
							}
					}					
				}
			}
		}
		/// <summary>
		/// The first matching branch wins, so the order matters for types that derive from several
		/// listed ones. An XML element is kept out of the XmlText branch, and one with child nodes
		/// falls through to recursion. Unlisted types are walked only when recursive is true;
		/// expression handlers pass false to avoid descending into subtrees.
		/// </summary>
		public void GetElementsToFocusByType(ArrayList list, LanguageElement element, bool recursive) {
			if (element == null)
				return;

				if (element is InitializedVariable)
					GetElementsToFocus(list,(InitializedVariable)element);

				else if (element is Assignment)
					GetElementsToFocus(list,(Assignment)element);

				else if (element is MethodCall)
					GetElementsToFocus(list,(MethodCall)element);

				else if (element is MethodCallExpression)
					GetElementsToFocus(list,(MethodCallExpression)element, true);

				else if (element is DevExpress.CodeRush.StructuralParser.Return)
					GetElementsToFocus(list,(DevExpress.CodeRush.StructuralParser.Return)element);

				else if (element is If)
					GetElementsToFocus(list,(If)element);

				else if (element is For)
					GetElementsToFocus(list,(For)element);

				else if (element is While)
					GetElementsToFocus(list,(While)element);

				else if (element is Do)
					GetElementsToFocus(list,(Do)element);

				else if (element is ForEach)
					GetElementsToFocus(list,(ForEach)element);

				else if (element is Switch)
					GetElementsToFocus(list,(Switch)element);

				else if (element is Case)
					GetElementsToFocus(list,(Case)element);

				else if (element is Method)
					GetElementsToFocus(list,(Method)element);

				else if (element is NamespaceReference)
					GetElementsToFocus(list,(NamespaceReference)element);

				else if (element is Class)
					GetElementsToFocus(list,(Class)element);

				else if (element is Namespace)
					GetElementsToFocus(list,(Namespace)element);

				else if (element is Struct)
					GetElementsToFocus(list,(Struct)element);

				else if (element is DelegateDefinition)
					GetElementsToFocus(list,(DelegateDefinition)element);

				else if (element is Enumeration)
					GetElementsToFocus(list,(Enumeration)element);

				else if (element is EnumElement)
					GetElementsToFocus(list,(EnumElement)element);

				else if (element is XmlText && !(element is XmlElement))
					GetElementsToFocus(list,(XmlText)element);

				else if (element is XmlElement && element.NodeCount == 0)
					GetElementsToFocus(list,(XmlElement)element);

				else if (element is UsingStatement)
					GetElementsToFocus(list,(UsingStatement)element);

				else if (element is Lock)
					GetElementsToFocus(list,(Lock)element);

				else if (element is ObjectCreationExpression)
					GetElementsToFocus(list,(ObjectCreationExpression)element);

				else if (element is TypeCastExpression)
					GetElementsToFocus(list,(TypeCastExpression)element);

				else if (element is Const)
					GetElementsToFocus(list,(Const)element);

				else if (recursive)
					GetElementsToFocusRecursive(list,element);
		}
		/// <summary>
		/// Visits direct child nodes only; container overloads call back here, so the combination
		/// yields a depth-first walk in which each element is dispatched once per visit.
		/// </summary>
		public void GetElementsToFocusRecursive(ArrayList list, LanguageElement element) {
			if (list == null || element == null)
				return;

			for (int i = 0; i < element.NodeCount; i++)
			{
				LanguageElement foundElement = (LanguageElement)element.Nodes[i];

				// Recursive descent
				GetElementsToFocusByType(list, foundElement, true);
			}
		}
		/// <summary>
		/// Never returns null; a null root gives an empty list. The root itself is not added, only
		/// what its descendants yield, and the list is sorted before the binary reordering, which
		/// depends on that order.
		/// </summary>
		public ArrayList GetElementsToFocus(LanguageElement element) {
			ArrayList list = new ArrayList();

			if (element == null)
				return list;
			
			GetElementsToFocusRecursive(list, element);
			list.Sort(new CoordinatesComparerForward());
			ReOrderForBinaryExpressions(list);

			return list;
		}
		#endregion

		#region GetNextElement
		/// <summary>
		/// True for a method whose code block is empty, or a property whose first child is an
		/// accessor with an empty code block; other accessors are not checked, and a property whose
		/// first node is not an accessor counts as not empty.
		/// </summary>
		private bool IsMemberCodeEmpty(LanguageElement active) {
			if (active == null)
				return false;

			if (active is Method) {
				if (((Method)active).BlockCodeRange == SourceRange.Empty)
					return true;
			}
			else if (active is Property) {
				if (active.NodeCount > 0) {
					Accessor accessor = active.Nodes[0] as Accessor;
					if (accessor == null)
						return false;
					if (accessor.BlockCodeRange == SourceRange.Empty)
						return true;
				}
			}
			return false;
		}
		/// <summary>
		/// A marker in the active document on a line strictly between the braces wins, taking the
		/// first found. Otherwise, braces on the same or adjacent lines put the caret one column
		/// after the open brace: a brace at (10,14) gives (10,15). With lines between them, a
		/// whitespace-only next line gives the end of its text ("    " gives column 5), and an
		/// empty next line gives the member's indentation plus one tab. Any other case returns
		/// SourcePoint.Empty.
		/// </summary>
		private SourcePoint GetMemberBodyCaretPos(LanguageElement active) {
			if (active == null)
				return SourcePoint.Empty;

			SourcePoint bodyStart = SourcePoint.Empty;
			SourcePoint bodyEnd = SourcePoint.Empty;

			if (active is Method) {
				bodyStart = ((Method)active).BlockStart.Start;
				bodyEnd = ((Method)active).BlockEnd.End;
			}
			else if (active is Property) {
				if (active.NodeCount > 0) {
					Accessor accessor = active.Nodes[0] as Accessor;
					if (accessor == null)
						return SourcePoint.Empty;
					bodyStart = accessor.BlockStart.Start;
					bodyEnd = accessor.BlockEnd.End;
				}
			}

			IEnumerator markers = CodeRush.Markers.GetEnumerator();
			while (markers.MoveNext()) {
				IMarker marker = (IMarker)markers.Current;
				if (marker.TextDocument == CodeRush.Documents.ActiveTextDocument)
					if (bodyStart.Line < marker.Line && bodyEnd.Line > marker.Line)
						return new SourcePoint(marker.Line, marker.Column);
			}
		
			// If open-curly and close-curly braces are on the same line
			if (bodyStart.Line == bodyEnd.Line)
				return new SourcePoint(bodyStart.Line, bodyStart.Offset + 1);

			// If open-curly and close-curly braces are on consecutive lines
			else if (bodyStart.Line == bodyEnd.Line - 1)
				return new SourcePoint(bodyStart.Line, bodyStart.Offset + 1);

			// when open-curly and close-curly has one or more lines between them
			// scenario:
			// void MethodX() {|
			//  line
			//  line
			//  }
			else if (bodyEnd.Line > bodyStart.Line + 1) {
				int line = bodyStart.Line + 1;
				TextDocument activeDoc = CodeRush.Documents.ActiveTextDocument;
				if (activeDoc == null)
					return SourcePoint.Empty;
				string lineText = activeDoc.GetLine(line);

				// if the line holds only white space
				// scenario:
				// void MethodX() {
				//  |
				//  }
				if (lineText.Length > 0 && lineText.Trim().Length == 0)
					return new SourcePoint(line, lineText.Length + 1);

				// if the line is blank	
				// void MethodX() {
				//  
				//  }
				else if (lineText.Length == 0)
					return new SourcePoint(line, activeDoc.OffsetToTabColumn(
						active.Range.Start.Line,	active.Range.Start.Offset) + activeDoc.TabSize);
			}
			return SourcePoint.Empty;
		}
		/// <summary>
		/// With no special case it returns null and leaves shouldReturn false, so the caller
		/// continues with index-based stepping. A forward move with the caret just after a method's
		/// open paren, or on a property's first line, moves the caret into the empty body and
		/// returns null with shouldReturn true. If no body position can be found it returns the
		/// positional next element instead.
		/// </summary>
		private LanguageElement FocusElementBodyForward(ArrayList  elements, LanguageElement  active, SourcePoint  caretPos, FocusDirection  direction, out bool  shouldReturn ) {
				shouldReturn = false;
				// In probing mode a positional hit returns at once; with no hit, the caret-moving
				// cases below can still run.
				if (_DoNotMoveCaret) {
					LanguageElement nextElement = GetNextElement(elements,caretPos,direction);
					if (nextElement != null)
						return nextElement;
				}
				if (active is Method &&
					caretPos == ((Method)active).ParamOpenRange.End &&
					IsMemberCodeEmpty(active) &&
					direction == FocusDirection.Forward) {

						SourcePoint newCaretPos = GetMemberBodyCaretPos(active);
						if (newCaretPos == SourcePoint.Empty) {
							shouldReturn = true;
							return GetNextElement(elements,caretPos,direction);
						}
						_CaretMoved = true;
						CodeRush.Caret.MoveTo(newCaretPos.Line, newCaretPos.Offset);
						shouldReturn = true;
						return null;
				}
				if (active is Property && caretPos.Line == active.Range.Start.Line) {
					if (IsMemberCodeEmpty(active) && direction == FocusDirection.Forward) {
					
						SourcePoint newCaretPos = GetMemberBodyCaretPos(active);
						if (newCaretPos == SourcePoint.Empty) {
							shouldReturn = true;
							return GetNextElement(elements,caretPos,direction);
						}
						_CaretMoved = true;
						CodeRush.Caret.MoveTo(newCaretPos.Line, newCaretPos.Offset);
						shouldReturn = true;
						return null;
					}
				}
				return null;
			}
		/// <summary>
		/// Reads the active element and caret directly rather than taking arguments; true only for
		/// a method or accessor whose code block is empty and whose block start lies before the
		/// caret.
		/// </summary>
		private bool IsCaretInsideMemberBody() {
			LanguageElement active = CodeRush.Source.Active;
			if (active == null)
				return false;

			SourcePoint caretPosition = CodeRush.Caret.SourcePoint;

			if (active is Method) {
				Method method = (Method)active;
				SourceRange blockStart = method.BlockStart;
				if (method.BlockCodeRange == SourceRange.Empty && caretPosition > blockStart.Start)
					return true;
			}
			else if (active is Accessor) {
				SourceRange blockStart = ((Accessor)active).BlockStart;
				if ((((Accessor)active).BlockCodeRange == SourceRange.Empty && caretPosition > blockStart.Start))
					return true;
			}
			return false;
		}
		/// <summary>
		/// Acts only when moving backward onto a parameterless method with an empty body. If the
		/// caret is already inside an empty member body, the method is focused, putting the caret
		/// after its open paren. Otherwise the caret moves into the method's body, or focus goes to
		/// the positional previous stop when no body position exists.
		/// </summary>
		private void FocusElementBodyBackward(
			FocusDirection  direction, 
			SourcePoint  lCaret, 
			LanguageElement  lNext, 
			out bool  shouldReturn ) {
				shouldReturn = false;
				if (lNext is Method && 
					direction == FocusDirection.Backward &&
					IsMemberCodeEmpty(lNext) &&
					((Method)lNext).ParameterCount == 0) {
					if (IsCaretInsideMemberBody()) {
						FocusElement(lNext);
						shouldReturn = true;
						return;
					}

					SourcePoint  newCaretPos = GetMemberBodyCaretPos(lNext);
					if (newCaretPos == SourcePoint.Empty) {
						LanguageElement nextElement = GetNextElement(ElementsToFocus,lCaret, direction);
						FocusElement(nextElement);
						shouldReturn = true;
						return;
					}
					CodeRush.Caret.MoveTo(newCaretPos.Line, newCaretPos.Offset);
					shouldReturn = true;
					return;
				}
			}

		/// <summary>
		/// Assumes the list is sorted by start. Forward returns the first stop starting at or after
		/// the point: with stops at (5,3), (5,9) and (6,1) and the point at (5,4), it returns
		/// (5,9). Backward scans from the end for the last stop ending before the point.
		/// </summary>
		public LanguageElement GetNextElement(ArrayList list, SourcePoint testPoint, FocusDirection direction) {
			if (direction == FocusDirection.Forward)
			{
				for (int i = 0; i < list.Count; i ++)
				{
					var element = list[i] as LanguageElement;
					if (element != null)
					{
						if (element.Range.Start >= testPoint)
							return element;
					}
				}
			}
			if (direction == FocusDirection.Backward)
			{			
				for (int i = list.Count - 1; i >= 0; i--)
				{
					var element = list[i] as LanguageElement;
					if (element != null)
					{
						// A method counts as before the point once its open paren is, so a
						// parameterless method is reachable backward from inside its own body even
						// though its range encloses the caret.
						if (element is Method && ((Method)element).ParamOpenRange.End < testPoint)
							return element;

						if (element.Range.End < testPoint)
							return element;
					}
				}
			}

			return null;
		}
		/// <summary>
		/// Index-based stepping from the active element, with positional search as fallback
		/// whenever the active element is not in the list, the caret is in an empty body, or the
		/// chosen neighbour ends before the caret. Returns null at either end of the list.
		/// </summary>
		public LanguageElement GetNextElement(ArrayList elements, LanguageElement active, SourcePoint caretPos, FocusDirection direction) {
			if (elements == null || active == null)
				return null;

			if (IsCaretInsideMemberBody())
				return GetNextElement(elements, caretPos, direction);

			// For a parameterless method entered with the caret elsewhere than after its open
			// paren, the index is taken one below the method's own, so a forward step lands on the
			// method itself. A method with parameters is not in the list, so its index goes
			// negative and positional search is used.
			bool shouldBe = active is Method && caretPos != ((Method)active).ParamOpenRange.End;
	
			bool shouldReturn;
		
			LanguageElement nextActiveElement = FocusElementBodyForward(elements,active,caretPos,direction,out shouldReturn);
			if (shouldReturn)
				return nextActiveElement; 

			int count = elements.Count;
			if (count == 0)
				return null;

			int index = elements.IndexOf(active) - (shouldBe ? 1 : 0);

			if (index < 0)
				return GetNextElement(elements, caretPos, direction);
			
			int newIndex = -1;
			if (index >= 0) {
				if (direction == FocusDirection.Forward) {
					if (index == count - 1)
						return null;
					else
						newIndex = index + 1;
				}
				if (direction == FocusDirection.Backward) {
					if (index == 0)
						return null;
					else
						newIndex = index - 1;
				}
			}
			if (newIndex != -1) {
				LanguageElement element = (LanguageElement)elements[newIndex];
				if (direction == FocusDirection.Forward) {
					if (element.EndsBefore(caretPos))
						return GetNextElement(elements,caretPos,direction);
					return (LanguageElement)elements[newIndex];
				}
				else if (direction == FocusDirection.Backward) {
					if (element.EndsBefore(caretPos))
						return GetNextElement(elements,caretPos,direction);
					return (LanguageElement)elements[newIndex];
				}
			}
			return null;
		}
		#endregion

		#region SelectElement
		/// <summary>
		/// Selects the element's whole range; callers needing a narrower selection use the
		/// type-specific Focus methods.
		/// </summary>
		public void SelectElement(LanguageElement element) {
			if (element == null)
				return;

			SelectRange(element.Range);
		}
		/// <summary>
		/// An empty range leaves caret and selection unchanged; otherwise the caret is moved to the
		/// start before the range is selected.
		/// </summary>
		public void SelectRange(SourceRange range) {
			if (range == SourceRange.Empty)
				return;
			
			SourcePoint start = new SourcePoint(range.Start.Line, range.Start.Offset);
			CodeRush.Caret.MoveTo(start);
			CodeRush.Selection.SelectRange(range.End.Line, range.End.Offset, range.Start.Line, range.Start.Offset);			
		}
		#endregion

		#region (Get) Paren
		/// <summary>
		/// Column just after the first '(' in the element's text, counted from the element's start
		/// offset on its start line. Example: "Foo(x)" starting at (3,9) gives (3,13). Returns
		/// Empty when the text has no '('.
		/// </summary>
		public SourcePoint GetOpenParenEnd(LanguageElement element) {
			if (element == null)
				return SourcePoint.Empty;

			TextDocument textDocument = (TextDocument)element.Document;
			if (textDocument == null)
				return SourcePoint.Empty;

			SourceRange range = element.Range;

			int index = textDocument.GetText(element.Range).IndexOf("(");
			if (index == -1)
				return SourcePoint.Empty;


			return new SourcePoint(range.Start.Line, range.Start.Offset + index + 1);
		}
		/// <summary>
		/// Column of the last ')' in the element's text, counted the same way from the start offset
		/// on the start line.
		/// </summary>
		public SourcePoint GetCloseParenStart(LanguageElement element) {
			if (element == null)
				return SourcePoint.Empty;

			TextDocument textDocument = (TextDocument)element.Document;
			if (textDocument == null)
				return SourcePoint.Empty;

			SourceRange range = element.Range;

			int index = textDocument.GetText(element.Range).LastIndexOf(")");
			if (index == -1)
				return SourcePoint.Empty;

			return new SourcePoint(range.Start.Line, range.Start.Offset + index);
		}
		/// <summary>
		/// Returns the element when it matches the selection; otherwise climbs parents while the
		/// selection still contains them and returns the outermost one contained. Returns null if
		/// even the element is not contained.
		/// </summary>
		public LanguageElement GetClosestToSelectionParent(TextViewSelection selection, LanguageElement element) {
			if (selection == null || element == null)
				return null;

			if (element.MatchesSelection()) return element;

			LanguageElement unselectedElement = null;

			for (LanguageElement current = element;
				current != null && selection.Range.Contains(current.Range);
				current = current.Parent) {
				unselectedElement = current;
			}
			if (unselectedElement != null)
				return unselectedElement;

			return null;
		}
		/// <summary>
		/// With no selection, or no selected nodes, this is the active element; otherwise the first
		/// selected node widened by GetClosestToSelectionParent, which may be null.
		/// </summary>
		public LanguageElement GetElementInFocus() {
			LanguageElement active = CodeRush.Source.Active;
			if (active == null)
				return null;

			TextViewSelection selection = CodeRush.TextViews.Active.Selection;
			if (!selection.Exists)
				return active;
                        
			LanguageElement[] nodes = CodeRush.Source.GetSelectedNodes();
			if (nodes.Length == 0)
				return active;

			return GetClosestToSelectionParent(selection, nodes[0]);
		}
		#endregion

		#region Focus
		public void Focus(MethodCall methodCall) {
			if (methodCall == null)
				return;

			if (methodCall.Arguments.Count == 0) {
				SourcePoint p = GetOpenParenEnd(methodCall);
				CodeRush.Caret.MoveTo(p);
			}
			else
				SelectElement(methodCall);
		}
		public void Focus(Method method) {
			if (method == null)
				return;

			if (method.Parameters.Count == 0) {
				SourcePoint p = method.ParamOpenRange.End;
				CodeRush.Caret.MoveTo(p);
			}
			else
				SelectElement(method);
		}
		public void FocusName(LanguageElement element) {
			if (element == null)
				return;

			SelectRange(element.NameRange);
		}
		/// <summary>
		/// Called only for Const elements, whose value range is selected rather than the whole
		/// declaration.
		/// </summary>
		public void FocusValue(LanguageElement element) {
			if (element == null)
				return;

			SelectRange(((Const)element).Value.Range);
		}
		/// <summary>
		/// Selects the text between the first '(' and the last ')'; a missing paren leaves that end
		/// of the range as SourcePoint.Empty.
		/// </summary>
		public void FocusParams(LanguageElement element) {
			if (element == null)
				return;

			SourcePoint start = GetOpenParenEnd(element);
			SourcePoint end = GetCloseParenStart(element);
			SourceRange range = SourceRange.Empty;
			range.Start = start;
			range.End = end;

			SelectRange(range);
		}
		/// <summary>
		/// The start column is derived from the first space's index in the text. Example: "using
		/// System.Text;" has its space at index 5, giving column 7, the 'S'. The end is pulled back
		/// one column to leave out the trailing character, except when the active language is
		/// Basic.
		/// </summary>
		public void FocusReferenceName(LanguageElement element) {
			if (element == null)
				return;

			string name = CodeRush.Documents.ActiveTextDocument.GetText(element.Range);

			if (name != string.Empty)
			{
				int index = name.IndexOf(" ");
				if ( index != -1 )
				{			
					SourceRange tempRange = new SourceRange(element.Range.Start.Line,index + 1 + 1, element.Range.Start.Line, element.Range.End.Offset - 1);
					if (CodeRush.Language.Active == "Basic")
						tempRange = new SourceRange(element.Range.Start.Line,index + 1 + 1, element.Range.Start.Line, element.Range.End.Offset);

					SelectRange(tempRange);
				}
			}
		}
		private bool CheckForMultiLineText(SourceRange range) {
			if (range == SourceRange.Empty)
				return false;
			if (range.End.Line > range.Start.Line)
				return true;
			return false;
		}
		/// <summary>
		/// Null or empty text counts as white space; only space, tab, CR and LF are recognised.
		/// </summary>
		private bool IsWhiteSpacesString(string text) {
			if (text == null || text.Length == 0)
				return true;

			for (int i = 0; i < text.Length; i++) {
				char ch = text[i];
				if (ch != ' ' && ch != '\t' && ch != '\r' && ch != '\n')
					return false;
			}
			return true;
		}
		/// <summary>
		/// Takes the rest of the opening element's first line from the text's start column (columns
		/// are 1-based, hence the -1) and reports whether nothing or only white space remains.
		/// Example: a 9-character line with text starting at column 10 gives 9 - 10 + 1 = 0, so
		/// true.
		/// </summary>
		private bool IsFirstStringEmpty(SourceRange elementRange, SourceRange textRange) {
			if (elementRange == SourceRange.Empty || textRange == SourceRange.Empty)
				return false;

			string firstString = CodeRush.Documents.ActiveTextDocument.GetLine(elementRange.Start.Line);
	
			if (firstString.Length - textRange.Start.Offset + 1 <= 0)
				return true;

			firstString = firstString.Substring(textRange.Start.Offset - 1);

		
			if (firstString == null || firstString.Length == 0)
				return true;

			if (IsWhiteSpacesString(firstString))
				return true;

			return false;
		}
		/// <summary>
		/// Reads the text's last line from the grandparent's start column up to the text's end,
		/// skips three characters, and reports whether the rest is white space.
		/// </summary>
		private bool IsLastStringEmpty(SourceRange docRange, SourceRange textRange) {
			if (docRange.IsEmpty || textRange.IsEmpty)
				return false;
			string lastString = CodeRush.Documents.ActiveTextDocument.GetText(textRange.End.Line, docRange.Start.Offset, textRange.End.Line, textRange.End.Offset);
			if (lastString == null || lastString.Length == 0)
				return true;

			lastString = lastString.Length > 3 ? lastString.Substring(3) : string.Empty; // there are 4 white spaces on the line with closing tag)

			if (IsWhiteSpacesString(lastString))
				return true;

			return false;
		}
		/// <summary>
		/// The new start is the line after the opening element's start, at that element's start
		/// column.
		/// </summary>
		private SourcePoint CorrectRangeStart(SourceRange elementRange, SourceRange textRange) {
			if (elementRange.IsEmpty || textRange.IsEmpty)
				return SourcePoint.Empty;

			return new SourcePoint(elementRange.Start.Line + 1, elementRange.Start.Offset);
		}
		/// <summary>
		/// The new end is the end of the line just before the text's last line; columns are
		/// 1-based, hence Length + 1.
		/// </summary>
		private SourcePoint CorrectRangeEnd(SourceRange textRange) {
			if (textRange.IsEmpty)
				return SourcePoint.Empty;

			string lineString = CodeRush.Documents.ActiveTextDocument.GetLine(textRange.End.Line - 1);
			if (lineString == null)
				return SourcePoint.Empty;

			return new SourcePoint(textRange.End.Line - 1, lineString.Length + 1);
		}
		/// <summary>
		/// For multi-line XML text, a first line that is blank after the opening tag and a last
		/// line that holds only the closing tag's indentation are trimmed, so the selection covers
		/// just the inner lines. Single-line text is selected as is. Requires the element to have a
		/// parent and a grandparent.
		/// </summary>
		public void FocusXmlText(LanguageElement element) {
			if (element == null)
				return;

			SourceRange docRange = element.Parent.Parent.Range;
			SourceRange elementRange = element.Parent.Range;
			SourceRange textRange = element.Range;		
			SourcePoint rangeStart = textRange.Start;
			SourcePoint rangeEnd = textRange.End;

			if (CheckForMultiLineText(textRange)) {
				if (IsFirstStringEmpty(elementRange,textRange)) {
					rangeStart = CorrectRangeStart(elementRange,textRange);
				}
				if (IsLastStringEmpty(docRange,textRange)) {
					rangeEnd = CorrectRangeEnd(textRange);
				}
			}	
			SourceRange newRange = new SourceRange(rangeStart, rangeEnd);
			SelectRange(newRange);
		}
		/// <summary>
		/// Puts the caret just after the first '&gt;' of a childless element, between its tags.
		/// Example: "&lt;b&gt;&lt;/b&gt;" at (2,5) gives (2,8).
		/// </summary>
		public void FocusXmlElement(LanguageElement element) {
			if (element == null || element.NodeCount != 0)
				return;
				
			SourceRange elementRange = element.Range;
			int gtIndex = CodeRush.Documents.ActiveTextDocument.GetText(elementRange).IndexOf(">");
			SourcePoint start = new SourcePoint(elementRange.Start.Line, elementRange.Start.Offset + gtIndex + 1);
			CodeRush.Caret.MoveTo(start);
		}
		/// <summary>
		/// Records the element, then chooses how to show it by element type. An XML element with
		/// children gets neither caret move nor selection; unlisted types select their whole range.
		/// </summary>
		public void FocusElement(LanguageElement element) {
			if (element == null)
				return;

			_Active = element;

			switch (element.ElementType) {
				case LanguageElementType.MethodCall:
					Focus((MethodCall)element);
					break;

				case LanguageElementType.Method:
					Focus((Method)element);
					break;

				case LanguageElementType.Param:
					FocusParams(element);
					break;

				case LanguageElementType.Class:
				case LanguageElementType.Namespace:
				case LanguageElementType.Struct:
				case LanguageElementType.Variable:
					FocusName(element);
					break;

				case LanguageElementType.XmlText:
					FocusXmlText(element);
					break;

				case LanguageElementType.XmlElement:
					if (element.NodeCount == 0)
						FocusXmlElement(element);
					break;

				case LanguageElementType.Const:
					FocusValue(element);
					break;

				case LanguageElementType.NamespaceReference:
					FocusReferenceName(element);
					break;

				default:
					SelectElement(element);
					break;
			}
		}
		/// <summary>
		/// The forward body handling runs inside GetNextElement and may already have moved the
		/// caret and returned null. The backward body handling then gets a chance, and only if
		/// neither handled the move is the target focused. A null target changes nothing.
		/// </summary>
		public void FocusElement(FocusDirection direction) {
			SourcePoint caretPos = CodeRush.Caret.SourcePoint;
			LanguageElement activeElement = GetElementInFocus();

			LanguageElement nextElement = GetNextElement(ElementsToFocus,activeElement,caretPos,direction);

			bool shouldReturn;
		
			FocusElementBodyBackward(direction,caretPos,nextElement, out shouldReturn);

			if (shouldReturn)
				return;
			
			FocusElement(nextElement);
		}
		#endregion

		#region Elements Cache
		/// <summary>
		/// Does nothing when no document is cached; otherwise it drops both the document and the
		/// list.
		/// </summary>
		public void InvalidateDocument() {
			if (_ActiveTextDocument != null) {
				_ActiveTextDocument = null;
				InvalidateElements();
			}	
		}
		public void InvalidateElements() {
			if (_ElementsToFocus != null) {
				_ElementsToFocus.Clear();
				_ElementsToFocus = null;
			}
		}
		/// <summary>
		/// Builds the list on first use after an invalidation. With no active document it returns
		/// an empty list, and that empty list stays cached.
		/// </summary>
		public ArrayList GetElementsToFocusIfNeeded() {
			if (_ElementsToFocus != null)
				return _ElementsToFocus;

			_ElementsToFocus = new ArrayList();
	
			if (ActiveTextDocument != null)
			{
				DevExpress.CodeRush.StructuralParser.SourceFile file = (DevExpress.CodeRush.StructuralParser.SourceFile)ActiveTextDocument.FileNode;
				_ElementsToFocus = GetElementsToFocus(file);			
			}
		
			return _ElementsToFocus;
		}
		/// <summary>
		/// The first read after an invalidation captures the current document, which is kept until
		/// the next invalidation.
		/// </summary>
		public TextDocument ActiveTextDocument {
			get {
				if (_ActiveTextDocument == null)
					_ActiveTextDocument = CodeRush.Documents.ActiveTextDocument;
				return _ActiveTextDocument;
			}
		}
		public ArrayList ElementsToFocus {
			get {
				return GetElementsToFocusIfNeeded();
			}
		}
		#endregion

		#region Actions
		/// <summary>
		/// With no active document the cache is dropped and nothing moves.
		/// </summary>
		private void actExpressionFocusNext_Execute(ExecuteEventArgs ea) {
			TextDocument textDocument = CodeRush.Documents.ActiveTextDocument;
			if (textDocument == null) {
				InvalidateDocument();
				return;
			}
			FocusElement(FocusDirection.Forward);
		}
		private void actExpressionFocusPrev_Execute(ExecuteEventArgs ea) {
			TextDocument textDocument = CodeRush.Documents.ActiveTextDocument;
			if (textDocument == null) {
				InvalidateDocument();
				return;
			}
			FocusElement(FocusDirection.Backward);
		}
		#endregion 

		#region PlugIn Events
		private void ExpressionFocus_DocumentClosing(DevExpress.CodeRush.Core.DocumentEventArgs ea) {
			InvalidateDocument();
		}
		/// <summary>
		/// Only deactivation of the cached document invalidates; other documents leave the cache
		/// alone.
		/// </summary>
		private void ExpressionFocus_DocumentDeactivated(DevExpress.CodeRush.Core.DocumentEventArgs ea) {
			if (_ActiveTextDocument == ea.Document) {
				InvalidateDocument();
			}
		}
		/// <summary>
		/// Every parse drops the cache so the next action rebuilds the stops from the fresh tree.
		/// </summary>
		private void ExpressionFocus_AfterParse(DevExpress.CodeRush.Core.AfterParseEventArgs ea) {
			InvalidateDocument();
		}
		#endregion
	
        #region ContextFunctions

		#region Checks
		private bool CheckForMultiLineSelection(TextViewSelection selection) {
			if (selection == null)
				return false;
			
			return (selection.Range.Start.Line != selection.Range.End.Line);
		}			
		/// <summary>
		/// True when the selection starts or ends with white space or a newline; an empty selection
		/// gives false.
		/// </summary>
		private bool CheckForWhiteSpacesInSelection(TextViewSelection selection) {
			if (selection == null || selection.Text == string.Empty)
				return false;

			string strSelection = selection.Text;
			
			char firstCharInSelectionString = strSelection[0];
			char lastCharInSelectionString = strSelection[strSelection.Length - 1];

			if (CharUtils.IsWhiteSpace(firstCharInSelectionString) || CharUtils.IsWhiteSpace(lastCharInSelectionString) ||
				CharUtils.IsNewLine(firstCharInSelectionString) || CharUtils.IsNewLine(lastCharInSelectionString))
				return true;

			return false;
		}
		/// <summary>
		/// Element kinds for which a selection without surrounding white space counts as
		/// acceptable, plus a variable declared in a for-loop header.
		/// </summary>
		private bool CheckForExclusionElements(LanguageElement active) {
			if (active == null)
				return false;

			return (active is Enumeration ||
				active is Param ||
				active is Const ||
				active is Class ||
				active is Method ||
				active is Struct ||
				active is XmlText ||
				active is DelegateDefinition ||
				active is Namespace ||
				active is NamespaceReference ||
				(active is InitializedVariable && active.Parent is For));
		}
		/// <summary>
		/// Compares logical ranges, so the selection must cover the element exactly.
		/// </summary>
		private bool CheckForExactlySelectedElement(LanguageElement active, TextViewSelection selection) {
			if (active == null || selection == null || selection.Text == string.Empty)
				return false;

			SourceRange activeLogicalRange = active.Range.LogicalRange;
			SourceRange selectionLogicalRange = selection.Range.LogicalRange;

			return (activeLogicalRange == selectionLogicalRange);
		}
		/// <summary>
		/// True when some ancestor below the source file has exactly the selection's logical range,
		/// meaning the selection covers an enclosing element.
		/// </summary>
		private bool CheckForOtherSelectedElements(LanguageElement active, TextViewSelection selection) {
			if (active == null || selection == null || selection.Text == string.Empty)
				return false;

			SourceRange selectionLogicalRange = selection.Range.LogicalRange;

			LanguageElement parent = active.Parent;
			if (parent == null)
				return false;
			do
			{
				if (parent.Range.LogicalRange == selectionLogicalRange)
					return true;
				parent = parent.Parent;
			} while (parent != null && !(parent is DevExpress.CodeRush.StructuralParser.SourceFile));
			return false;
		}
		/// <summary>
		/// Returns true when focus should not be offered. Without a selection only the line context
		/// decides, and XML elements and text always pass. A collapsible element in a bad line
		/// context fails. A selection with no white space at its edges passes if it covers an
		/// excluded kind, the active element itself or an ancestor; every other selection fails.
		/// </summary>
		private bool CheckBadSelectionAndElements(LanguageElement active) {
			if (active == null)
				return true;

			TextViewSelection selection = CodeRush.TextViews.Active.Selection;
			if (selection == null || selection.Text == string.Empty) {
				return CheckBadLineContexts(active);			
			}

			// add satisfied for HTML and Web pages documents
			if ((active is XmlElement) || (active is XmlText))
				return false;

			if (CheckBadLineContexts(active))
				if (active.IsCollapsible)
					return true;

			
			if (!CheckForWhiteSpacesInSelection(selection)) {
				if (CheckForExclusionElements(active))
					return false;
				if (CheckForExactlySelectedElement(active,selection))
					return false;
				if (CheckForOtherSelectedElements(active,selection))
					return false;
			}
			CheckBadLineContexts(active);
		
			return true;
		}
		/// <summary>
		/// Returns true for a bad line context; a null element counts as good.
		/// </summary>
		private bool CheckBadLineContexts(LanguageElement active) {
			if (active == null)
				return false;

			var afterFirstChar = CodeRush.Context.Satisfied("Editor\\Line\\After First Char");
			var atEndOfLine = CodeRush.Context.Satisfied("Editor\\Line\\AtEndOfLine");
			var inString = CodeRush.Context.Satisfied("Editor\\Code\\InString");

			bool notAfterFirstChar = (afterFirstChar == ContextResult.NotSatisfied);
			bool innerLineChecks = (atEndOfLine == ContextResult.Satisfied) || (active is XmlText);
			// The line context is bad before the first character, at the end of the line (or
			// inside XML text), or within a string. Anything else counts as a good line context.
			bool satisfied = !(notAfterFirstChar || innerLineChecks || (inString == ContextResult.Satisfied));
			return (!satisfied);
		}
		private bool CheckForRefactoringActive() {
			return CodeRush.Refactoring.IsActive;
		}
		/// <summary>
		/// Runs the forward search in probing mode and reports whether a next stop exists. With no
		/// positional hit the probe can still move the caret into an empty body, and a set
		/// _CaretMoved also counts as success.
		/// </summary>
		private bool CheckNextElement(LanguageElement active) {
			if (active == null)
				return false;

			_DoNotMoveCaret = true;

			SourcePoint caretPos = CodeRush.Caret.SourcePoint;
			ArrayList elementsToFocus = GetElementsToFocusIfNeeded();
			LanguageElement newElement = GetNextElement(elementsToFocus, active, caretPos, FocusDirection.Forward);

			_DoNotMoveCaret = false;

			if (_CaretMoved)
				return true;

			if (newElement == null)
				return false;
			return true;
		}
		#endregion

		/// <summary>
		/// direction true means forward and requires a next stop to exist; backward skips that
		/// check. The checks run in this order: active element, snippet field, next stop, a caret
		/// moved by the probe, empty member body, selection and line context, active refactoring.
		/// </summary>
		private bool ExpressionFocusIsAvailable(bool direction) {
			LanguageElement active = CodeRush.Source.Active; 
			if (active == null)
				return false;

			// if Code Snippets field is active
			if (CodeRush.Caret.InCodeSnippetField())
				return false;

			if (direction) {
				if (!CheckNextElement(active))
					return false;
			}

			// This is the only place the flag is reset, so a probe that moved the caret makes
			// exactly one availability check succeed.
			if (_CaretMoved) {
				_CaretMoved = false;
				return true;
			}

			if (IsCaretInsideMemberBody())
				return false;

			if (CheckBadSelectionAndElements(active))
				return false;

			if (CheckForRefactoringActive())
				return false;

			return true;
		}
		#endregion
		
		#region Context Provider
		/// <summary>
		/// The "Direction" parameter is declared required, so every context query supplies it.
		/// </summary>
		private void cpExpressionFocusAvailable_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			bool direction = ea.Parameters.GetBool("Direction");
			ea.Satisfied = this.ExpressionFocusIsAvailable(direction);
		}
		#endregion
	}
}
