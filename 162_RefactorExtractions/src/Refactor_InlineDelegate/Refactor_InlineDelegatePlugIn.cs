/*
 * Replaces a reference to a named method that is used as a delegate with an equivalent C#
 * anonymous method. When that reference is the method's only one and lies in the same file, the
 * original method is removed too. CheckAvailability, PreparePreview and Apply each start from the
 * caret element or the selected nodes. They locate the reference, resolve it to a source Method,
 * and reject iterators and methods whose locals clash by name with the target scope.
 * PrepareRefactoring produces the code and fills the shared fields _TextRemoveRange and
 * _MethodRemoveRange, which the preview strikes through and ExecuteRefactoring deletes, so those
 * fields only hold meaning right after PrepareRefactoring has run. When the enclosing call targets
 * a method with a same-arity overload, a cast to the matched parameter's type is put in front of
 * the generated code.
 */
using System;
using System.ComponentModel;
using System.Resources;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;

namespace Refactor_InlineDelegate
{
	public class Refactor_InlineDelegatePlugIn : StandardPlugIn
	{
		/// <summary>
		/// InitializeComponent must run first: it creates rpInlineDelegate, and
		/// LoadUserInterfaceText then overwrites the designer-set display text on it.
		/// </summary>
		public Refactor_InlineDelegatePlugIn()
		{
			InitializeComponent();
			LoadUserInterfaceText();
		}

		#region public void LoadUserInterfaceText()
		/// <summary>
		/// Copies the name and description from the shared UI resources; the action hint reuses the
		/// name.
		/// </summary>
		public void LoadUserInterfaceText()
		{
			rpInlineDelegate.DisplayName = DevExpress.Refactor.Core.UI.InlineDelegate.Name;
			rpInlineDelegate.Description = DevExpress.Refactor.Core.UI.InlineDelegate.Description;
			rpInlineDelegate.ActionHintText = DevExpress.Refactor.Core.UI.InlineDelegate.Name;
		}
		#endregion
		#region Overrides of PlugInBase
		/// <summary>
		///Initialize the plug-in and object manager using the file/component pair
		///which is specified in the Attribute.
		/// </summary>
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}

		/// <summary>
		///Clean up any resources being used.
		/// </summary>
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		#endregion
		#region Component Designer generated code
		/// <summary>
		/// Required method for Component Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Refactor_InlineDelegatePlugIn));
			this.rpInlineDelegate = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpInlineDelegate)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpInlineDelegate
			// 
			this.rpInlineDelegate.ActionHintText = "$";
			this.rpInlineDelegate.ApplicationSphere.CodeMoving = true;
			this.rpInlineDelegate.ApplicationSphere.CodeSimplification = false;
			this.rpInlineDelegate.ApplicationSphere.MemberSignature = false;
			this.rpInlineDelegate.AutoActivate = true;
			this.rpInlineDelegate.AutoUndo = true;
			this.rpInlineDelegate.CodeIssueMessage = null;
			this.rpInlineDelegate.Description = "$Inlines the delegate, creating an anonymous method. If\r\nthere are no other ref" +
    "erences to the delegate method, it is removed.";
			this.rpInlineDelegate.NeedsSelection = false;
			this.rpInlineDelegate.ParentMenu = null;
			this.rpInlineDelegate.ProviderName = "Inline Delegate";
			this.rpInlineDelegate.Register = true;
			this.rpInlineDelegate.RequiresSubMenuChoice = false;
			this.rpInlineDelegate.SupportsAsyncMode = false;
			this.rpInlineDelegate.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpInlineDelegate_CheckAvailability);
			this.rpInlineDelegate.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpInlineDelegate_LanguageSupported);
			this.rpInlineDelegate.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpInlineDelegate_Apply);
			this.rpInlineDelegate.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpInlineDelegate_PreparePreview);
			((System.ComponentModel.ISupportInitialize)(this.rpInlineDelegate)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion
		#region Private vars
		/// <summary>
		/// The only refactoring provider; the four event handlers wired to it in
		/// InitializeComponent are the plug-in's entry points.
		/// </summary>
		private DevExpress.Refactor.Core.RefactoringProvider rpInlineDelegate;
		/// <summary>
		/// Container handed to the provider's constructor in InitializeComponent.
		/// </summary>
		private System.ComponentModel.IContainer components;
		#endregion 
		/// <summary>
		/// Accepts only these parent node kinds for a method name standing as a delegate: object
		/// creations, returns, variable initializers, call arguments, assignments, casts and
		/// events. GetDelegateMethod rejects a reference under any other parent.
		/// </summary>
		private bool IsValidParentDelegateReferenceParent(LanguageElement parent)
		{
			bool isValidParent=(parent is ObjectCreationExpression || 
							    parent is Return || 
								parent is Variable ||
								parent is MethodCall ||
								parent is Assignment ||
								parent is AssignmentExpression ||
								parent is MethodCallExpression ||
								parent is TypeCastExpression ||
								parent is Event);
			return isValidParent;
		}
		/// <summary>
		/// A body containing yield return or yield break cannot become an anonymous method in C#,
		/// so such methods are rejected; a null method counts as having no yields.
		/// </summary>
		private bool MethodContainYields(Method method)
		{
			if(method == null)
				return false;
			if(method.FindChildByElementType(LanguageElementType.YieldReturn) != null)
				return true;
			if(method.FindChildByElementType(LanguageElementType.YieldBreak) != null)
				return true;
			return false;
		}

		/// <summary>
		/// True when any enclosing ancestor is an anonymous method, in either statement or
		/// expression form.
		/// </summary>
		private bool IsParentedByDelegate(LanguageElement element)
		{
			if(element == null)
				return false;
			if(element.GetParent(LanguageElementType.AnonymousMethod) != null ||
				element.GetParent(LanguageElementType.AnonymousMethodExpression) != null)

				return true;
			return false;
		}
		/// <summary>
		/// Walks the tree under the given node with the Local filter and keeps each local that is
		/// not inside an anonymous method, since those have their own scope; the result may be
		/// empty.
		/// </summary>
		private LanguageElementCollection GetMethodLocals(LanguageElement method)
		{
			LanguageElementCollection locals = new LanguageElementCollection();
			IElementFilter varFilter        = ElementFilters.Local;
			SourceTreeEnumerator enumerator = new SourceTreeEnumerator(method, varFilter);
			while(enumerator.MoveNext())
			{
				LanguageElement variable = enumerator.Current as LanguageElement;
				if(variable == null)
					continue;

				if(IsParentedByDelegate(variable))
					continue;

				locals.Add(variable);
			}

			return locals;
		}
		/// <summary>
		/// Only direct child nodes of the type that are fields (Variable) or properties are
		/// gathered, so members of nested or base types are not included; a null type gives an
		/// empty collection.
		/// </summary>
		private LanguageElementCollection GetFieldsAndProperties(LanguageElement type)
		{
			LanguageElementCollection fieldsAndProperties = new LanguageElementCollection();
			if(type == null)
				return fieldsAndProperties;

			for(int typeNodeIndex = 0 ; typeNodeIndex < type.NodeCount ; typeNodeIndex++)
			{
				LanguageElement typeNode = type.Nodes[typeNodeIndex] as LanguageElement;
				if(typeNode == null)
					continue;

				if(typeNode is Variable || typeNode is Property)
					fieldsAndProperties.Add(typeNode);
			}

			return fieldsAndProperties;

		}

		/// <summary>
		/// Prevents name clashes once the delegate body is pasted into the target method. Any local
		/// of the delegate method that shares a name, compared case-sensitively, with a local of
		/// the enclosing method or a field or property of its type makes this true. Example: a
		/// delegate local "count" and a field "count" in the target class give true, and the
		/// refactoring is refused. An element outside any method or accessor returns false with no
		/// check.
		/// </summary>
		private bool DelegateLocalsConflictedWithMethod(Method delegateMethod ,LanguageElement element)
		{
			LanguageElement parentMethod = element.GetParentMethodOrAccessor();
			LanguageElement parentType = element.GetParentClassInterfaceOrStruct();
			if(parentMethod == null)
				return false;

			LanguageElementCollection delegateMethodElements = this.GetMethodLocals(delegateMethod);
			LanguageElementCollection parentMethodElements   = this.GetMethodLocals(parentMethod);
			parentMethodElements.AddRange(this.GetFieldsAndProperties(parentType));

			for(int delegateMethodElementIndex = 0 ; delegateMethodElementIndex < delegateMethodElements.Count ; ++delegateMethodElementIndex)
			{
				string elementName=delegateMethodElements[delegateMethodElementIndex].Name;

				for(int methodElementIndex = 0 ; methodElementIndex < parentMethodElements.Count ; ++methodElementIndex)
				{

					if(string.Compare(parentMethodElements[methodElementIndex].Name , elementName) == 0)
						return true;
				}
			}

			return false;

		}
		/// <summary>
		/// Central resolver used by availability, preview and apply. It returns a Method only when
		/// the element is an ElementReferenceExpression under an accepted parent, resolves to a
		/// method declaration, is not an iterator and has no local name conflicts; in every other
		/// case it returns null. A condition added here therefore changes all three paths.
		/// </summary>
		private Method GetDelegateMethod(LanguageElement element)
		{
			if(element == null || !(element is ElementReferenceExpression))
				return null;

			LanguageElement parent = element.Parent;

			if(!this.IsValidParentDelegateReferenceParent(parent))
				return null;

			IElement elementDefinition=CodeRush.Source.GetDeclaration(element);
			if(elementDefinition == null || !(elementDefinition is IMethodElement))
				return null;

			// ToLanguageElement turns the resolved declaration into a source tree node, whose
			// body, range and file are needed later.
			Method method = (elementDefinition as IMethodElement).ToLanguageElement() as Method;
			if(MethodContainYields(method))
				return null;

			if(this.DelegateLocalsConflictedWithMethod(method , element))
				return null;

			return method;
		}
		private bool IsMethodReference(LanguageElement element)
		{
			return this.GetDelegateMethod(element) == null ? false : true;
		}
		/// <summary>
		/// True for an object creation itself or for anything nested in a new expression, such as
		/// the method name inside new EventHandler(OnClick).
		/// </summary>
		private bool ElementIsObjectCreationExpression(LanguageElement element)
		{
			if(element == null)
				return false;
			if(element is ObjectCreationExpression)
				return true;
			if(element.GetParent(LanguageElementType.NewExpression) != null)
				return true;
			return false;

		}
		/// <summary>
		/// Searches every expression of the enclosing object creation for a resolvable method
		/// reference. If the element is not itself a method reference, the first such expression is
		/// returned. If it is one, only an expression equal to the element, containing it or lying
		/// inside it is returned. Example: with the caret on the new keyword of new
		/// EventHandler(OnClick), the OnClick reference is returned.
		/// </summary>
		private LanguageElement GetDelegateReferenceInsideObjectCreation(LanguageElement element,bool elementIsMethodReference)
		{
			if(element == null)
				return null;
			ObjectCreationExpression objCreationExpr = element as ObjectCreationExpression;
			if(objCreationExpr == null)
				objCreationExpr = element.GetParent(LanguageElementType.NewExpression) as ObjectCreationExpression;

			if(objCreationExpr == null)
				return null;

			foreach(Expression expr in objCreationExpr.AllExpressions)
			{
				if(expr == null)
					continue;

				if(!(expr is ElementReferenceExpression))
					continue;

				if(!this.IsMethodReference(expr))
					continue;

				if(!elementIsMethodReference)
					return expr;

				if(expr != element && !element.IsParentedBy(expr) && !expr.IsParentedBy(element))
					continue;

				return expr;
			}

			return null;
		}
		/// <summary>
		/// A direct method reference is taken first, but when the element lies in an object
		/// creation, the search inside that creation overrides it and may replace it with null.
		/// </summary>
		private LanguageElement GetDelegateReference(LanguageElement element)
		{
			LanguageElement reference = null;
			if(element == null)
				reference = null;

			bool isMethodRef = false;
			if(element is ElementReferenceExpression && this.IsMethodReference(element))
			{
				isMethodRef = true;
				reference   = element;
			}

			if(this.ElementIsObjectCreationExpression(element))
				reference = this.GetDelegateReferenceInsideObjectCreation(element , isMethodRef);

			return reference;
		}
		private bool IsDelegateReference(LanguageElement element)
		{
			LanguageElement reference = this.GetDelegateReference(element);
			return (reference == null) ? false : true;
		}
		/// <summary>
		/// With a real selection, only nodes whose range fully contains the selection are tested.
		/// The first one that resolves to a delegate reference makes this true; no nodes or an
		/// empty range give false.
		/// </summary>
		private bool DelegateReferenceIsSelected(LanguageElement[] selectedNodes , SourceRange selectionRange)
		{
			if(selectedNodes == null || selectedNodes.Length == 0 || selectionRange.IsEmpty)
				return false;

			for(int selectedNodesIndex = 0 ; selectedNodesIndex < selectedNodes.Length ; ++selectedNodesIndex)
			{
				if(!selectedNodes[selectedNodesIndex].Range.Contains(selectionRange))
					continue;

				if(this.IsDelegateReference(selectedNodes[selectedNodesIndex]))
					return true;
			}

			return false;
				
		}
		/// <summary>
		/// Returns the reference from the first selected node, in array order, that yields one.
		/// </summary>
		private LanguageElement GetDelegateReference(LanguageElement[] selectedNodes)
		{
			LanguageElement reference = null;
			if(selectedNodes == null || selectedNodes.Length == 0)
				return reference;

			for(int selectedNodesIndex = 0 ; selectedNodesIndex < selectedNodes.Length ; ++selectedNodesIndex)
			{
				reference = this.GetDelegateReference(selectedNodes[selectedNodesIndex]);

				if(reference != null)
					return reference;
			}

			return reference; //null
		}
		/// <summary>
		/// True only when the type resolves to a delegate declaration; this separates new
		/// SomeDelegate(M) from other object creations.
		/// </summary>
		private bool IsDelegateType(TypeReferenceExpression type)
		{
			if(type == null)
				return false;

			IElement decl=CodeRush.Source.GetDeclaration(type);
			if(!(decl is IDelegateElement))
				return false;

			return true;
		}

		/// <summary>
		/// Widens the reference to the span that must disappear with it. A qualifier is examined
		/// recursively and replaces the reference only when the result is not nested inside it.
		/// After that, a wrapping delegate construction such as new Action(M) or a cast such as
		/// (Action)M is taken instead, so the anonymous method replaces the whole wrapper.
		/// </summary>
		private LanguageElement GetExpressionToRemove(LanguageElement delegateReference)
		{
			if(delegateReference == null)
				return delegateReference;

			if(delegateReference is ElementReferenceExpression && 
				(delegateReference as ElementReferenceExpression).Qualifier != null)
			{
				LanguageElement temp = this.GetExpressionToRemove((delegateReference as ElementReferenceExpression).Qualifier);
				if(temp != null && !temp.IsParentedBy(delegateReference))
					delegateReference = temp;
			}
			
		
			// Only delegate-typed creations are swallowed; for any other creation, only the
			// argument itself is replaced.
			ObjectCreationExpression objectCreation = delegateReference.Parent as ObjectCreationExpression;
			if(objectCreation != null && this.IsDelegateType(objectCreation.ObjectType))
				return delegateReference.Parent;

			if(delegateReference.Parent is TypeCastExpression)
				return delegateReference.Parent;


			return delegateReference;
		}

		/// <summary>
		/// A selection longer than a point is resolved from the selected nodes, and otherwise the
		/// caret element is used; this is the same split CheckAvailability makes, so availability
		/// and apply agree.
		/// </summary>
		private LanguageElement GetDelegateReference(LanguageElement element , LanguageElement[] selectedNodes , SourceRange selectionRange)
		{
			if(!selectionRange.IsEmpty && !selectionRange.IsPoint)
				return this.GetDelegateReference(selectedNodes);
            return this.GetDelegateReference(element);
		}
		/// <summary>
		/// The union covers the reference plus any wrapper chosen by GetExpressionToRemove; for new
		/// Action(M) it spans the whole creation expression.
		/// </summary>
		private SourceRange GetTextRemoveRange(LanguageElement delegateReference)
		{
			if(delegateReference == null)
				return SourceRange.Empty;

			SourceRange range=SourceRange.Union(this.GetExpressionToRemove(delegateReference).Range , delegateReference.Range);
			return range;
		}

		/// <summary>
		/// Determines whether this instance CheckAvailability the specified sender.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="ea">The <see cref="DevExpress.Refactor.Core.CheckAvailabilityEventArgs"/> instance containing the event data.</param>
		private void rpInlineDelegate_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea)
		{
			// Starting at None means every early return leaves the refactoring hidden.
			ea.Availability = RefactoringAvailability.None; //we assume it is not available
			if(!CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2010)) //not supporting older versions
				return;

			// With a real selection the decision rests only on the selected nodes, and ea.Element
			// is never consulted.
			if(!ea.SelectionRange.IsPoint && !ea.SelectionRange.IsEmpty)
			{
				if(this.DelegateReferenceIsSelected(ea.SelectedNodes , ea.SelectionRange))
					ea.Availability = RefactoringAvailability.Available;
				return;
			}

			if(this.IsDelegateReference(ea.Element))
				ea.Availability = RefactoringAvailability.Available;
			
		}
		/// <summary>
		/// Files are matched by name only. Two null nodes compare unequal, which keeps the delegate
		/// method from being removed.
		/// </summary>
		private bool FileNodesAreEqual(SourceFile node1 , SourceFile node2)
		{
			if(node1 == null || node2 == null)
				return false;
			return (node1.Name == node2.Name);
		}
		/// <summary>
		/// Runs PrepareRefactoring in preview mode, shows the generated code at the start of the
		/// text range, and strikes through the replaced text and the method range; that range is
		/// empty when the method stays.
		/// </summary>
		private void PreparePreview(PrepareContentPreviewEventArgs ea)
		{
			TextDocument doc=ea.TextView.TextDocument;

			bool shouldReturn;
			string code;
			this.PrepareRefactoring(ea.Element , ea.SelectedNodes , ea.SelectionRange , true , out code ,out shouldReturn);

			if(shouldReturn)
				return;

			ea.AddCodePreview(this._TextRemoveRange.Start , code);
			ea.AddStrikethrough(this._TextRemoveRange);
			ea.AddStrikethrough(this._MethodRemoveRange);
		}
		/// <summary>
		/// Returns the tab column of the enclosing statement's start plus the tab size minus one;
		/// for example, a statement at column 9 with a tab size of 4 gives 12. A missing statement
		/// or document gives 0.
		/// </summary>
		private int GetWhiteSpacesCount(LanguageElement delegateReference)
		{
			if(delegateReference == null)
				return 0;

			LanguageElement statementOrVariable=delegateReference.GetParentStatementOrVariable();
			if(statementOrVariable == null)
				return 0;

			TextDocument doc=(statementOrVariable.Document as TextDocument);
			if(doc == null)
				return 0;

			return doc.OffsetToTabColumn(statementOrVariable.Range.Start.Line , statementOrVariable.Range.Start.Offset) + doc.TabSize - 1;
		}

		/// <summary>
		/// Output is always C#, matching the C#-only language check.
		/// </summary>
		private string GetGeneratedCode(AnonymousMethodExpression anonymousMethod)
		{
			string generatedCode = CodeRush.Language.GenerateElement(anonymousMethod , "CSharp");

			return generatedCode;
		}

		/// <summary>
		/// Any enclosing call expression is taken before a call statement is looked for. The result
		/// may be an outer call rather than the one the reference is a direct argument of.
		/// </summary>
		private IWithArguments GetParentingMethodCall(LanguageElement delegateReference)
		{
			if(delegateReference == null)
				return null;
            
			MethodCallExpression methodCallExpr= delegateReference.GetParent(LanguageElementType.MethodCallExpression) as MethodCallExpression;
			if(methodCallExpr != null)
				return methodCallExpr;

			return delegateReference.GetParent(LanguageElementType.MethodCall) as MethodCall;

		}
		/// <summary>
		/// Only the parameter counts are compared, not their types; both null counts as a match and
		/// one null as a mismatch.
		/// </summary>
		private bool ParameterCountMatch(IMethodElement firstMethod , IMethodElement secondMethod)
		{
			IParameterElementCollection firstMethodParams = firstMethod.Parameters;
			IParameterElementCollection secondMethodParams = secondMethod.Parameters;

			if(firstMethodParams == null && secondMethodParams == null)
				return true;
			if(firstMethodParams == null || secondMethodParams == null)
				return false;

			int firstParamsCount = firstMethodParams.Count;
			int secondParamsCount  = secondMethodParams.Count;

			return (firstParamsCount == secondParamsCount);
		}
		/// <summary>
		/// Counts the children of the declaring type that have the same name and the same parameter
		/// count, including the declaration itself, so more than one means a same-arity overload
		/// exists. Example: Run(Action) and Run(ThreadStart) give 2 and return true. Overloads
		/// declared in base types are not seen.
		/// </summary>
		private bool AreOverloadedMethods(IMethodElement methodDeclaration,IElement parent)
		{
			if(methodDeclaration == null || parent == null)
				return false;
			IElementCollection nodes=parent.Children;
			if(nodes == null || nodes.Count == 0)
				return false;

			int nodesCount=nodes.Count;
			int overloadedMethodsCount=0;

			for(int nodeIndex = 0 ; nodeIndex < nodesCount ; ++nodeIndex)
			{
				IMethodElement method=nodes[nodeIndex] as IMethodElement;
				if(method == null)
					continue;

				if(string.Compare(method.Name , methodDeclaration.Name) == 0 && 
					this.ParameterCountMatch(methodDeclaration , method))
					overloadedMethodsCount++;
			}

			return overloadedMethodsCount > 1;
		}


		/// <summary>
		/// Resolves the parameter's type and attaches it to the target type, so it can be shortened
		/// against that file's context. The code is then wrapped in parentheses, for example
		/// "(Action)"; no parameter type gives an empty string.
		/// </summary>
		private string GetTypeCastString(IParameterElement parameter , LanguageElement parent)
		{
			if(parameter == null || parameter.Type == null)
				return string.Empty;

			TypeReferenceExpression type=SourceModelUtils.CreateTypeReferenceExpression(
				parameter.Type.Resolve( new SourceTreeResolver()));
			type.SetParent(parent);

			type = SourceModelUtils.SimplifyTypeReference(parent.FileNode, type);


			string typeCastString = CodeRush.Language.GenerateExpressionCode(type);

			return string.Format("({0})" , typeCastString);
		}

		/// <summary>
		/// Finds which argument of the enclosing call holds the reference and returns a cast to the
		/// parameter at the same position. This happens only when the called method has a
		/// same-arity overload; any missing piece gives an empty string, so no cast is added.
		/// </summary>
		private string GetAdditionalTypeCast(LanguageElement delegateReference)
		{
			if(delegateReference == null)
				return string.Empty;

			IWithArguments methodCall=this.GetParentingMethodCall(delegateReference);
			if(methodCall == null)
				return string.Empty;

			LanguageElement methodCallElement = methodCall as LanguageElement;
			if(methodCallElement == null)
				return string.Empty;
			IMethodElement callDeclaration=methodCallElement.GetDeclaration(false) as IMethodElement;

			if(callDeclaration == null)
				return string.Empty;

			if(!this.AreOverloadedMethods(callDeclaration , callDeclaration.Parent))
				return string.Empty;

			IExpressionCollection args=methodCall.Args;
			if(args == null || args.Count == 0)
				return string.Empty;

			int matchedParameterIndex = -1;
			for(int argsIndex = 0 ; argsIndex < args.Count ; ++argsIndex)
			{
				LanguageElement arg=args[argsIndex] as LanguageElement;
				if(delegateReference == arg || delegateReference.IsParentedBy(arg))
				{
					matchedParameterIndex = argsIndex;
					break;
				}
			}

			// The argument's position must exist among the declaration's parameters, otherwise no
			// cast is emitted.
			if(matchedParameterIndex == -1 || callDeclaration.Parameters == null || matchedParameterIndex >= callDeclaration.Parameters.Count)
				return string.Empty;

			IParameterElement matchedParamenter=callDeclaration.Parameters[matchedParameterIndex];

			return this.GetTypeCastString(matchedParamenter , delegateReference.GetParentClassInterfaceOrStruct());
		}
		//Prepares the refactoring
		private void PrepareRefactoring(LanguageElement element , LanguageElement [] selectedNodes , SourceRange selectionRange ,bool prepareForPreview , out string generatedCode , out bool shouldReturn)
		{
			// Outputs get defaults first so every return path leaves them set; shouldReturn true
			// tells the caller there is nothing to apply or preview.
			generatedCode = string.Empty;
			shouldReturn=false;

			// Both values are needed: the reference drives the text range and the cast, and the
			// method drives the generated body and its removal.
			LanguageElement delegateReference=this.GetDelegateReference(element , selectedNodes , selectionRange);
			Method delegateMethod=this.GetDelegateMethod(delegateReference);
			if(delegateReference == null || delegateMethod == null)
			{
				shouldReturn = true;
				return;
			}
			// The cast and the text range both come from the unmodified reference, before any code
			// is generated.
			string typeCast = this.GetAdditionalTypeCast(delegateReference);
			this._TextRemoveRange=this.GetTextRemoveRange(delegateReference);
			AnonymousMethodExpression method=delegateMethod.CreateAnonymousMethod();
			generatedCode = typeCast + this.GetGeneratedCode(method);
			//Find all references of the delegate method , if more than 1 reference , don't delete the delegate method
			IElementCollection references=delegateMethod.FindAllReferences();
			// A count of exactly one is taken as the reference being inlined, which makes the
			// method removable; a null collection or any other count keeps it.
			if(references != null && references.Count == 1)
				this._MethodRemoveRange = delegateMethod.Range;
			else
				this._MethodRemoveRange = SourceRange.Empty;
			// The method is only struck through or removed when it lives in the same file as the
			// reference, judged by file name.
			if(!this.FileNodesAreEqual(delegateMethod.FileNode , element.FileNode))
				this._MethodRemoveRange = SourceRange.Empty;
				
		}

		/// <summary>
		/// Deletes the method text and then its start line if only spaces, tabs or line breaks
		/// remain, so no blank line is left; an empty range does nothing.
		/// </summary>
		private void RemoveMethodDefinition(TextDocument document)
		{
			if(!this._MethodRemoveRange.IsEmpty)
			{
				document.DeleteText(this._MethodRemoveRange);

				int methodRemoveRangeLine=this._MethodRemoveRange.Start.Line;
				string methodRemoveRangeLineText=document.GetLine(methodRemoveRangeLine);
				if(methodRemoveRangeLineText != null && methodRemoveRangeLineText.Trim(' ' ,'\r' , '\n', '\t') == string.Empty)
					document.DeleteLine(methodRemoveRangeLine);
			}
		}
		/// <summary>
		/// Performs the edits in a fixed order: delete the reference text, insert the code at its
		/// start, move the caret there, then remove the method. The finally block unbinds both
		/// ranges even on an early return or an exception.
		/// </summary>
		private void ExecuteRefactoring(ApplyRefactoringEventArgs ea)
		{
			try
			{
				bool shouldReturn;
				string code;
				this.PrepareRefactoring(ea.Element , ea.SelectedNodes , ea.SelectionRange ,false, out code ,out shouldReturn);

				if(shouldReturn)
					return;

				TextDocument doc =ea.TextDocument;

				// Binding both ranges to the document before editing lets their offsets follow the
				// deletion and insertion; without it, a method lying after the reference would be
				// cut at stale offsets.
				this._TextRemoveRange.BindToCode(doc);
				this._MethodRemoveRange.BindToCode(doc);
				if(!this._TextRemoveRange.IsEmpty)
					doc.DeleteText(this._TextRemoveRange);
				// The returned range marks where the text landed, and the caret is moved to its
				// start.
				SourceRange inst = CodeRush.TextExpansions.Insert(doc , this._TextRemoveRange.Start , code , false , true);
				CodeRush.Caret.MoveTo(inst.Start);
				this.RemoveMethodDefinition(doc);
			}
			finally
			{
				this._TextRemoveRange.RemoveAllBindings();
				this._MethodRemoveRange.RemoveAllBindings();
			}


		}

		/// <summary>
		/// Shared state written by PrepareRefactoring and read by PreparePreview,
		/// ExecuteRefactoring and RemoveMethodDefinition; each handler recomputes it before use.
		/// </summary>
		private DevExpress.CodeRush.StructuralParser.SourceRange _TextRemoveRange;
		/// <summary>
		/// Empty whenever the delegate method must stay, either because it has other references or
		/// because it lives in another file.
		/// </summary>
		private DevExpress.CodeRush.StructuralParser.SourceRange _MethodRemoveRange;

		/// <summary>
		/// Determines whether this instance PreparePreview the specified sender.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="ea">The <see cref="DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs"/> instance containing the event data.</param>
		private void rpInlineDelegate_PreparePreview(object sender, DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs ea)
		{
			this.PreparePreview(ea);
		}

		/// <summary>
		/// Determines whether this instance rpInlineDelegate_LanguageSupported the specified sender.
		/// </summary>
		/// <param name="ea">The <see cref="DevExpress.CodeRush.Core.LanguageSupportedEventArgs"/> instance containing the event data.</param>
		private void rpInlineDelegate_LanguageSupported(DevExpress.CodeRush.Core.LanguageSupportedEventArgs ea)
		{
			// Only C# is claimed, matching the C# code generation in GetGeneratedCode.
			ea.Handled = false;
            if(ea.LanguageID == "CSharp")
				ea.Handled = true;
		}

		/// <summary>
		/// Determines whether this instance rpInlineDelegate_Apply the specified sender.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="ea">The <see cref="DevExpress.Refactor.Core.ApplyRefactoringEventArgs"/> instance containing the event data.</param>
		private void rpInlineDelegate_Apply(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea)
		{
			this.ExecuteRefactoring(ea);
		}
	}
}
