/*
 * Implements a CodeRush refactoring that changes a method's declared return type to the more
 * specific type produced by its return statements, and removes the matching casts in those return
 * statements and at call sites. The provider's CheckAvailability event runs GetAvailability, which
 * checks the caret or selection position, the kind of method and the types of all return
 * expressions. The Apply event runs ApplyRefactoring, which collects call-site edits into
 * _CodeReplacer, rewrites the method's return type and return expressions, and then executes the
 * collected edits. _CodeReplacer is shared with the change representor: PrepareForStart reads its
 * pending changes and Stopped clears it. PreparePreview builds strikethrough and insert markers
 * from the same ranges that the edit touches.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.Refactor.Core;

namespace Refactor_EncapsulateDowncast
{
    public class EncapsulateDowncastPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Compared against the FullName of resolved types: a return type of System.Object or
        /// System.Void is never a valid narrowed type.
        /// </summary>
        const string STR_SystemObject = "System.Object";
        const string STR_SystemVoid = "System.Void";

        public EncapsulateDowncastPlugIn()
        {
            InitializeComponent();
            // Runs after InitializeComponent so the localized strings replace the "$"-prefixed
            // placeholder text the designer code assigns.
            LoadUserInterfaceText();
        }

        public void LoadUserInterfaceText()
        {
            // Localized PlugIn metadata, and Initialization Code.
            this.rpEncapsulateDowncast.DisplayName = DevExpress.Refactor.Core.UI.EncapsulateDowncast.Name;
            this.rpEncapsulateDowncast.Description = DevExpress.Refactor.Core.UI.EncapsulateDowncast.Description;
            this.rpEncapsulateDowncast.ActionHintText = DevExpress.Refactor.Core.UI.EncapsulateDowncast.Name;
        }

        #region Component Designer generated code

        private IContainer components;
        private RefactoringProvider rpEncapsulateDowncast;
        /// <summary>
        /// Created lazily by the SourceTreeResolver property and reset to null by InitializeFields
        /// before each availability check.
        /// </summary>
        private DevExpress.CodeRush.StructuralParser.SourceTreeResolver _SourceTreeResolver;
        private DevExpress.CodeRush.PlugInCore.ChangeRepresentor crEncapsulateDowncast;
        /// <summary>
        /// Built during Apply, read by the change representor's PrepareForStart handler, and set to
        /// null by its Stopped handler.
        /// </summary>
        private CodeReplacer _CodeReplacer;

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
            System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(EncapsulateDowncastPlugIn));
            this.rpEncapsulateDowncast = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.crEncapsulateDowncast = new DevExpress.CodeRush.PlugInCore.ChangeRepresentor(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpEncapsulateDowncast)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.crEncapsulateDowncast)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpEncapsulateDowncast
            // 
            this.rpEncapsulateDowncast.ActionHintText = "$Encapsulate Downcast";
            this.rpEncapsulateDowncast.AutoActivate = true;
            this.rpEncapsulateDowncast.AutoUndo = false;
            this.rpEncapsulateDowncast.ApplicationSphere.MemberSignature = true;
            this.rpEncapsulateDowncast.CodeIssueMessage = null;
            this.rpEncapsulateDowncast.Description = "$Converts a method that returns an object and needs to be downcasted by its call" +
                "ers.";
            this.rpEncapsulateDowncast.NeedsSelection = false;
            this.rpEncapsulateDowncast.ParentMenu = null;
            this.rpEncapsulateDowncast.ProviderName = "Encapsulate Downcast";
            this.rpEncapsulateDowncast.Register = true;
            this.rpEncapsulateDowncast.RequiresSubMenuChoice = false;
            this.rpEncapsulateDowncast.SupportsAsyncMode = false;
            this.rpEncapsulateDowncast.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpEncapsulateDowncast_CheckAvailability);
            this.rpEncapsulateDowncast.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpEncapsulateDowncast_Apply);
            this.rpEncapsulateDowncast.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpEncapsulateDowncast_PreparePreview);
            // 
            // crEncapsulateDowncast
            // 
            this.crEncapsulateDowncast.IsPaused = false;
            this.crEncapsulateDowncast.LeaveMarkers = false;
            this.crEncapsulateDowncast.Stopped += crEncapsulateDowncastDowncast_Stopped;
            this.crEncapsulateDowncast.PrepareForStart += new DevExpress.CodeRush.PlugInCore.ChangeRepresentorPrepareEventHandler(this.crEncapsulateDowncastDowncast_PrepareForStart);
            ((System.ComponentModel.ISupportInitialize)(this.rpEncapsulateDowncast)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.crEncapsulateDowncast)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion
        
        /// <summary>
        /// A method with no return statements is rejected here, so methods that return nothing
        /// never qualify.
        /// </summary>
        bool CanEncapsulateDowncast(Method method)
		{
			if(method == null)
				return false;

			LanguageElementCollection returnStatements = GetMethodReturnStatements(method);
			if(returnStatements == null || returnStatements.Count == 0)
				return false;

			return ValidReturnExpressions(method, returnStatements);
		}
		
		/// <summary>
		/// Rejects methods whose return type is tied to another declaration (abstract, virtual,
		/// override, explicit or implicit interface members, members inside an interface) or that
		/// have no body to rewrite (extern, prototypes). C++ const member functions and methods
		/// whose parent is a property are also excluded.
		/// </summary>
		bool IsValidMethod(Method method)
		{
			if(method == null)
				return false;
			if(method.IsAbstract)
				return false;
			if(method.IsOverride)
				return false;
			if(method.IsVirtual)
				return false;
			if(method.IsExtern)
				return false;
			if(method.IsMemberFunctionConst)
				return false;
			if(method.IsExplicitInterfaceMember)
				return false;
            IElement parent = method.Parent;
			if(parent is IInterfaceElement)
				return false;
			if(parent is IPropertyElement)
				return false;
			if(method is MethodPrototype)
				return false;
			if(SourceModelUtils.IsInterfaceImplementedMember(method))
				return false;
			return true;
		}
		
		/// <summary>
		/// Resolves the declared return type and the returned type, which can arrive either as a
		/// type element or as a type reference. Equal full names give false because there is
		/// nothing to narrow. Otherwise the result is true when the declared type is System.Object
		/// or the returned type derives from it. Example: declared Shape and returned Circle, where
		/// Circle is a Shape, gives true; declared Circle and returned Circle gives false.
		/// </summary>
		bool IsValidMethodReturnType(Method method, IElement returnType)
		{
			if(method == null || returnType == null)
				return false;
				
			TypeReferenceExpression methodReturnType = method.MemberTypeReference;
			if(methodReturnType == null)
				return false;

			ITypeReferenceExpression methodReturnTypeReference = methodReturnType.GetElementType();
			if(methodReturnTypeReference == null)
				return false;

			ITypeElement methodReturnTypeElement = methodReturnTypeReference.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
			if(methodReturnTypeElement == null)
				return false;

			ITypeElement returnTypeElement = returnType as ITypeElement;
			if(returnType is ITypeElement)
				returnTypeElement = (ITypeElement)returnType;
			else if(returnType is ITypeReferenceExpression)
				returnTypeElement = ((ITypeReferenceExpression)returnType).GetElementType().Resolve(ParserServices.SourceTreeResolver) as ITypeElement;

			if(returnTypeElement == null)
				return false;
				
			if(methodReturnTypeElement.FullName == returnTypeElement.FullName)
				return false;
				
			return methodReturnTypeElement.FullName == STR_SystemObject || returnTypeElement.Is(methodReturnTypeElement);
		}

		/// <summary>
		/// With an active selection, the selection must exactly equal the method's name range or
		/// type range. Without a selection, the caret must lie inside one of those ranges.
		/// </summary>
		bool IsValidSelection(Method method, TextViewSelection selection, SourcePoint caretPos)
		{
			if(method == null || selection == null)
				return false;

			SourceRange methodNameRange = method.NameRange;
			SourceRange methodTypeRange = method.TypeRange;
			if(selection.Exists)
			{
				SourceRange selectionRange = selection.LogicalRange;
				if(selectionRange != methodTypeRange && selectionRange != methodNameRange)
					return false;
			}
			else if(!methodTypeRange.Contains(caretPos) && !methodNameRange.Contains(caretPos))
				return false;
			return true;
		}
        
		/// <summary>
		/// The first return's type sets the target type, and every later return must resolve to the
		/// same full name. Example: returning new Circle() in one branch and new Square() in
		/// another fails the check.
		/// </summary>
		bool ValidReturnExpressions(Method method, LanguageElementCollection returnStatements)
		{
			if(method == null || returnStatements == null)
				return false;

			// Each element from FindAllReturnStatements is cast to Return, and
			// GetReturnExpressionType resolves the type of its expression.
			IElement returnType = GetReturnExpressionType((Return)returnStatements[0]);

			if(returnType == null)
				return false;
				
			string returnTypeName = returnType.FullName;
			if(returnTypeName == STR_SystemObject || returnTypeName == STR_SystemVoid)
				return false;

			if(!IsValidMethodReturnType(method, returnType))
				return false;
				
			string sTarget = returnType.FullName;
			for(int i=1; i<returnStatements.Count; i++)
			{
				IElement typeI = GetReturnExpressionType((Return)returnStatements[i]);
				if(typeI == null || typeI.FullName != sTarget)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Checks run from locating the method, through position and method kind, to resolving the
		/// return expressions, which comes last. Any failed check yields None.
		/// </summary>
		RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
		{
			if(ea == null)
				return RefactoringAvailability.None;
				
			Method method = GetActiveMethod(ea.Element);
			if(method == null)
				return RefactoringAvailability.None;

			if(!IsValidSelection(method, ea.TextView.Selection, ea.Caret))
				return RefactoringAvailability.None;
				
			if(!IsValidMethod(method))
				return RefactoringAvailability.None;
				
			if(CanEncapsulateDowncast(method))
				return RefactoringAvailability.Available;

			return RefactoringAvailability.None;
		}
		
		/// <summary>
		/// When the caret is on the return type, the element is the TypeReferenceExpression, and
		/// its parent is the method.
		/// </summary>
		Method GetActiveMethod(LanguageElement element)
		{
			if(element == null)
				return null;
				
			if(element is Method)
				return (Method)element;
				
			if(element is TypeReferenceExpression)
				return element.Parent as Method;
				
			return null;
		}

		string GetElementCode(LanguageElement element)
		{
			if(element == null)
				return string.Empty;
				
			string sCode = DevExpress.CodeRush.Core.CodeRush.Language.GenerateElement(element);
			return DevExpress.CodeRush.Core.CodeRush.StrUtil.RemoveLastLineTerminator(sCode);
		}

		/// <summary>
		/// Appends the language's type suffix to the name. In C++, when no suffix is given and the
		/// name is not already a pointer or handle, native C++ gets "*" and managed C++ on VS2005
		/// or later gets "^". Example: Circle in native C++ becomes Circle*.
		/// </summary>
		string GetExpressionTypeName(Expression expression)
		{
			if(expression == null)
				return string.Empty;
				
			string sTypeName = DevExpress.CodeRush.Core.CodeRush.Refactoring.GetExpressionTypeName(expression);
			string sTypeSuffix = DevExpress.CodeRush.Core.CodeRush.Language.GetTypeSuffix(expression, sTypeName);

			if(DevExpress.CodeRush.Core.CodeRush.StrUtil.IsNullOrEmpty(sTypeSuffix) && !sTypeName.EndsWith("^") && !sTypeName.EndsWith("*"))
			{
				if(DevExpress.CodeRush.Core.CodeRush.Language.IsNativeCPlusPlus)
					sTypeSuffix = "*";
				else if(DevExpress.CodeRush.Core.CodeRush.Language.IsCPlusPlus &&
					DevExpress.CodeRush.Core.CodeRush.VSSettings.VersionAtLeast(DevExpress.CodeRush.Core.VisualStudioVersion.VS2005))
					sTypeSuffix = "^";
				return sTypeName + sTypeSuffix;
			}
			return sTypeName + sTypeSuffix;
		}
        
		LanguageElementCollection GetMethodReturnStatements(Method method)
		{
			return DevExpress.CodeRush.Core.CodeRush.Refactoring.FindAllReturnStatements(method);
		}

        SourceRange GetMethodTypeRange(Method method)
        {
            if (method == null)
                return SourceRange.Empty;
            // For a qualified C++ return type, the range is widened to start at the qualifier, so
            // the whole qualified name is replaced and not just its last part.
            if (DevExpress.CodeRush.Core.CodeRush.Language.IsCPlusPlus)
            {
                TypeReferenceExpression methodReturnType = method.MemberTypeReference;
                if (methodReturnType != null)
                    if (methodReturnType.Qualifier != null)
                        return new SourceRange(methodReturnType.Qualifier.Range.Start, methodReturnType.Range.End);
            }
            return method.TypeRange;
        }

        IElement GetReturnExpressionType(Return ret)
		{
			if(ret == null)
				return null;
				
			return DevExpress.CodeRush.Core.CodeRush.Refactoring.GetExpressionType(ret.Expression);
		}
        
		/// <summary>
		/// Deletes the old range and then inserts the generated code at its start; callers pass a
		/// cloned range.
		/// </summary>
		void ReplaceExpression(TextDocument document, SourceRange expressionRange, Expression newExpression)
		{
			if(document == null || newExpression == null)
				return;
				
			string sNewExpression = GetElementCode(newExpression);
			document.DeleteText(expressionRange);
			document.InsertText(expressionRange.Start, sNewExpression);
		}
		
		void ReplaceMethodReturnType(TextDocument document, Method method, string typeName)
		{
			if(document == null || method == null || DevExpress.CodeRush.Core.CodeRush.StrUtil.IsNullOrEmpty(typeName))
				return;

			SourceRange typeRange = GetMethodTypeRange(method).Clone();
			// When the type range runs right up to the method name, a space is added so the new
			// type name does not merge with the name.
			if(typeRange.End == method.NameRange.Start)
				typeName = typeName + " ";
			document.DeleteText(typeRange);
			document.InsertText(typeRange.Start, typeName);
		}

		void ReplaceReturnStatementExpression(TextDocument document, Expression expression)
		{
			if(document == null || expression == null)
				return;
				
			// For GetMethodReturnStatements:
			//   expression can be TypeCastExpression or ConditionalTypeCast
			Expression replacementExpression = null;
			// For (Shape)new Circle() the Target is the object creation; for new Circle() as Shape
			// the LeftSide is.
			if(expression is TypeCastExpression)
				replacementExpression = ((TypeCastExpression)expression).Target;
			else if(expression is ConditionalTypeCast)
				replacementExpression = ((ConditionalTypeCast)expression).LeftSide;
				
			if(replacementExpression == null)
				return;
				
			// For GetMethodReturnStatements:
			//   leftSide should be ObjectCreationExpression
			if(!(replacementExpression is ObjectCreationExpression))
				return;
				
			ReplaceExpression(document, expression.Range.Clone(), replacementExpression);
		}

		void ReplaceReturnStatementExpressions(TextDocument document, Method method, LanguageElementCollection returnStatements)
		{
			if(document == null || method == null || returnStatements == null)
				return;
				
			// Walks the returns from last to first, so replacing later text does not move the
			// positions of earlier returns still waiting to be edited.
			for(int i=returnStatements.Count-1; i>=0; i--)
			{
				Expression expression = ((Return)returnStatements[i]).Expression;
				ReplaceReturnStatementExpression(document, expression);
			}
		}

		LanguageElement BuildNewMethodCall(LanguageElement methodCall)
		{
			return DevExpress.CodeRush.Core.CodeRush.Language.GetActiveElementBuilder().BuildMethodCallExpression(methodCall.Name);
		}
		
        /// <summary>
        /// Adds one document change per reference; a reference that yields no change element is
        /// skipped.
        /// </summary>
        void FillReplacerWithDocChanges(LanguageElementCollection references)
        {
            if (references == null)
                return;

            for (int i = 0; i < references.Count; i++)
            {
                LanguageElement curReference = references[i];
                DocChangeElement docChange = GetDocChangeElement(curReference);
                if (docChange != null)
                    _CodeReplacer.AddChangeElement(docChange);
            }
        }

        DocChangeElement GetDocChangeElement(LanguageElement reference)
        {
            DocChangeElement result = null;
            if (reference == null)
                return result;

            // When a reference has no open TextDocument, a source-file proxy stands in as the edit
            // target.
            if (reference.Document == null)
            {
                result = new DocChangeElement(DevExpress.CodeRush.StructuralParser.SourceModelUtils.GetSourceFileProxy(reference));
            }
            else
                result = new DocChangeElement((TextDocument)reference.Document);

            SetTextChange setTextChange = GetTextChangeForReference(result, reference);
            if (setTextChange != null)
                result.AddChange(setTextChange);

            return result;
        }
        
        LanguageElement GetMethodCallFromReference(LanguageElement reference)
        {
        	if(reference == null)
        		return null;
        	
			if(reference is MethodCallExpression)
				return reference;
				
			return reference.GetParent(LanguageElementType.MethodCallExpression);
        }
        
		/// <summary>
		/// A private method can only be referenced from within its containing type, so the search
		/// is limited to that type; any other visibility searches the whole solution.
		/// </summary>
		LanguageElement GetMethodReferencesScope(Method method)
		{
			if(method == null)
				return null;
				
			if(method.Visibility == MemberVisibility.Private)
				return method.GetParentClassInterfaceStructOrModule();
			return method.Solution as LanguageElement;
		}
		
		/// <summary>
		/// Only a call whose direct parent is a cast is changed: the whole cast range is replaced
		/// with the call's own code, so (Circle)GetShape() becomes GetShape(). Calls that are not
		/// wrapped in a cast return null.
		/// </summary>
		SetTextChange GetTextChangeForReference(DocChangeElement docChange, LanguageElement reference)
		{
			if(docChange == null || reference == null) 
				return null;
				
			LanguageElement methodCall = GetMethodCallFromReference(reference);
			if(methodCall == null)
				return null;
			LanguageElement parent = methodCall.Parent;
			if(parent is TypeCastExpression)
				methodCall = ((TypeCastExpression)parent).Target;
			else if(parent is ConditionalTypeCast)
				methodCall = ((ConditionalTypeCast)parent).LeftSide;
			else
				return null;
				
			string sNewMethodCall = GetElementCode(methodCall);
			return new SetTextChange(docChange, parent.Range, sNewMethodCall);
		}
		
		void SetupReferencesCodeReplacer(Method method)
		{
			// A new replacer is created even when no references are found, so later steps never
			// see changes left over from an earlier run.
			_CodeReplacer = new CodeReplacer();
			
			LanguageElement scope = GetMethodReferencesScope(method);
			if(scope == null)
				return;
			ReferenceSearcher referenceSearcher = new ReferenceSearcher();
			// References are collected before the source method is edited, so the search runs
			// against the unmodified code.
			LanguageElementCollection methodReferences = referenceSearcher.FindReferences(scope, method);
			if(methodReferences == null || methodReferences.Count == 0)
				return;
			FillReplacerWithDocChanges(methodReferences);
		}
		
		void ReplaceMethodReferences()
		{
			if(_CodeReplacer != null)
				_CodeReplacer.ExecuteAllChanges();
		}

		/// <summary>
		/// The new return type name comes from the first return expression, which
		/// ValidReturnExpressions has already shown to share its type with every other return.
		/// </summary>
		void CorrectSourceMethod(TextDocument document, Method method)
		{
			LanguageElementCollection returnStatements = GetMethodReturnStatements(method);
			if(returnStatements == null || returnStatements.Count == 0)
				return;

			Expression firstReturnExpression = ((Return)returnStatements[0]).Expression;
			string methodTypeName = GetExpressionTypeName(firstReturnExpression);
			ReplaceMethodReturnType(document, method, methodTypeName);
			ReplaceReturnStatementExpressions(document, method, returnStatements);
		}

		void ApplyRefactoring(TextDocument document, Method method)
		{
			if(document == null)
			{
				DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active TextDocument is null.");
				return;
			}
			if(method == null)
			{
				DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active Method is null.");
				return;
			}
			// Groups the edits across files into one compound action named after the refactoring;
			// the finally block closes it even when an edit throws.
			ICompoundAction compoundAction = DevExpress.CodeRush.Core.CodeRush.TextBuffers.NewMultiFileCompoundAction(rpEncapsulateDowncast.DisplayName, true);
			try
			{
				SetupReferencesCodeReplacer(method);
				CorrectSourceMethod(document, method);
				ReplaceMethodReferences();
			}
			finally
			{
				compoundAction.Close();
			}
		}
		
		void InitializeFields()
		{
			_SourceTreeResolver = null;
		}
		
        /// <summary>
        /// Creates the resolver on first access and reuses it until InitializeFields clears the
        /// field.
        /// </summary>
        private SourceTreeResolver SourceTreeResolver
        {
            get
            {
                if(_SourceTreeResolver == null)
                    _SourceTreeResolver = new SourceTreeResolver();
                return _SourceTreeResolver;
            }
        }
        
        private void rpEncapsulateDowncast_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
			InitializeFields();
			ea.Availability = this.GetAvailability(ea);
		}
		
		private void rpEncapsulateDowncast_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			ApplyRefactoring(ea.TextDocument, GetActiveMethod(ea.Element));
		}

		/// <summary>
		/// Hands the replacer's valid document changes to the change representor, or null when
		/// Apply has not built a replacer.
		/// </summary>
		private void crEncapsulateDowncastDowncast_PrepareForStart(object sender, out IDocChangeElementCollection docChanges)
        {
			docChanges = null;
			if(_CodeReplacer != null)
				docChanges = _CodeReplacer.ValidDocChangeElements;
        }

		private void crEncapsulateDowncastDowncast_Stopped(object sender, EventArgs e)
        {
			_CodeReplacer = null;
        }

		/// <summary>
		/// The first range is the return type. For a cast, the struck range runs from the cast's
		/// start to its target's start, which covers the "(Shape)" prefix. For an as-cast, it runs
		/// from the left side's end to the right side's end, which covers " as Shape".
		/// </summary>
		private SourceRangeCollection GetPreviewRanges(Method method, LanguageElementCollection returnStatements)
		{
			SourceRangeCollection result = new SourceRangeCollection();
			if(method == null || returnStatements == null)
				return result;

			result.Add(GetMethodTypeRange(method));
			for(int i=0; i<returnStatements.Count; i++)
			{
				Expression expression = ((Return)returnStatements[i]).Expression;
				if(expression is TypeCastExpression)
				{
					TypeCastExpression tce = (TypeCastExpression)expression;
					if(tce.Target is ObjectCreationExpression)
					{
						SourceRange sr = new SourceRange(tce.Range.Start, tce.Target.Range.Start);
						result.Add(sr);
					}
				}
				else if(expression is ConditionalTypeCast)
				{
					ConditionalTypeCast ctc = (ConditionalTypeCast)expression;
					if(ctc.LeftSide is ObjectCreationExpression)
					{
						SourceRange sr = new SourceRange(ctc.LeftSide.Range.End, ctc.RightSide.Range.End);
						result.Add(sr);
					}
				}
			}
			return result;
		}

		private void CreateCodePreviewWindow(PrepareContentPreviewEventArgs ea, SourceRange typeRange, Return firstReturn)
		{
			if(firstReturn == null)
				return;
			string replacementType = GetExpressionTypeName(firstReturn.Expression);
			ea.AddCodePreview(typeRange.Top, replacementType);
		}

		/// <summary>
		/// Uses the same gates as Apply: there must be an active method and at least one return
		/// statement, or no preview is drawn.
		/// </summary>
		private void rpEncapsulateDowncast_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
		{
			Method method = GetActiveMethod(ea.Element);
			if(method == null)
				return;
			LanguageElementCollection returnStatements = GetMethodReturnStatements(method);
			if(returnStatements == null || returnStatements.Count == 0)
				return;
			SourceRangeCollection ranges = GetPreviewRanges(method, returnStatements);
			CreateCodePreviewWindow(ea, method.TypeRange, (Return)returnStatements[0]);
			for(int i=0; i<ranges.Count; i++)
			{
				ea.AddStrikethrough(ranges[i]);
				if(i==0) // Add Symbols only for the first range
					ea.AddInsertSymbol(ranges[i].Top);
			}
        }
    }
}
