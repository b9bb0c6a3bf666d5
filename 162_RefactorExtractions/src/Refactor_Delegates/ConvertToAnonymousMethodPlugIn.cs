/*
 * Adds a CodeRush refactoring that rewrites a C# lambda expression as an equivalent anonymous
 * method. InitializeComponent creates the RefactoringProvider and wires its events.
 * CheckAvailability rejects view or layout files, resets the resolver and runs the checkers.
 * PreparePreview and Apply both build the replacement text with ConvertToAnonymousMethod, which
 * copies the lambda's parameters and body into a new AnonymousMethodExpression. Implicitly typed
 * parameters get their resolved types. Apply deletes the lambda's text and inserts the generated
 * code, while the preview strips the caret marker and strikes the lambda through.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor;
using DevExpress.ZenmeRix.Constants;
using DevExpress.Refactor.Diagnostics;

namespace Refactor_Delegates
{
    public partial class ConvertToAnonymousMethodPlugIn : StandardPlugIn
    {
        /// <summary>
        /// The single refactoring provider; every event handler below is attached to it in
        /// InitializeComponent.
        /// </summary>
        private DevExpress.Refactor.Core.RefactoringProvider rpExpandLambda;
        private System.ComponentModel.IContainer components;

        // ZenmeRix-generated code...
        #region InitializePlugIn
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            this.rpExpandLambda = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpExpandLambda)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.rpExpandLambda.ActionHintText = "$Expand Lambda";
            this.rpExpandLambda.AutoActivate = true;
            this.rpExpandLambda.AutoUndo = true;
            this.rpExpandLambda.Description = "$Converts a lambda expression to an equivalent anonymous method.";
            this.rpExpandLambda.ProviderName = "Expand Lambda Expression";
            this.rpExpandLambda.Register = true;
            this.rpExpandLambda.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(
                this.rpExpandLambda_CheckAvailability);
            this.rpExpandLambda.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(
                this.rpExpandLambda_PreparePreview);
            this.rpExpandLambda.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(
                this.rpExpandLambda_LanguageSupported);
            this.rpExpandLambda.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(
                this.rpExpandLambda_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpExpandLambda)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion
        #region LoadUserInterfaceText
        /// <summary>
        /// Must run after InitializeComponent, because rpExpandLambda is only created there and
        /// would be null before.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            this.rpExpandLambda.DisplayName = DevExpress.Refactor.Core.UI.ConvertToAnonymousMethod.Name;
            this.rpExpandLambda.Description = DevExpress.Refactor.Core.UI.ConvertToAnonymousMethod.Description;
            this.rpExpandLambda.ActionHintText = DevExpress.Refactor.Core.UI.ConvertToAnonymousMethod.ActionHintText;
        }
        #endregion

        /// <summary>
        /// Set to null on every availability check and recreated on demand by the Resolver
        /// property, so type resolution starts with a fresh resolver each time.
        /// </summary>
        private SourceTreeResolver _Resolver = new SourceTreeResolver();
        #region Constructors
        public ConvertToAnonymousMethodPlugIn()
        {
            InitializeComponent();
            LoadUserInterfaceText();
        }
        #endregion
        #region Checkers
        /// <summary>
        /// An anonymous method with a parameter list needs an explicit type for each parameter, and
        /// an anonymous type cannot be written by name. Any parameter whose declared or resolved
        /// type contains an anonymous type therefore blocks the refactoring.
        /// </summary>
        private bool IsAnonymousTypeExist(LambdaExpression lambda)
        {
            if (lambda == null)
                return false;
            foreach (Param item in lambda.Parameters)
            {
                Param param = item.Clone() as Param;
                // For an implicit parameter such as x in x => x.Id, the type must be resolved
                // first, because the parameter has no written type to inspect.
                if (item is LambdaImplicitlyTypedParam)
                {
                    TypeReferenceExpression typeRef = GetLambdaImplicitParamType(lambda.FileNode, item);
                    if (CodeRush.Source.ContainsAnonymousType(typeRef))
                        return true;
                }
                if (CodeRush.Source.ContainsAnonymousType(param.MemberTypeReference))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// A lambda whose target type resolves to Expression&lt;T&gt; (arity 1, hence the `1
        /// suffix) is an expression tree. C# cannot convert an anonymous method to an expression
        /// tree. An unresolved target type counts as not an expression.
        /// </summary>
        bool IsAssignedToExpression(LambdaExpression lambda)
        {
            if (lambda == null)
                return false;
            TypeReferenceExpression delegateTypeRef = GetDelegateType(lambda);
            if (delegateTypeRef == null)
                return false;
            IElement declDelType = delegateTypeRef.GetDeclaration();
            if (declDelType == null)
                return false;
            return declDelType.FullName == "System.Linq.Expressions.Expression`1";
        }

        /// <summary>
        /// With a selection, only a range equal to the lambda's logical range qualifies. Without
        /// one, the caret must lie in the span from the lambda's start through the =&gt; operator,
        /// or on the name of the variable it initializes. In Func&lt;int,int&gt; f = x =&gt; x + 1,
        /// the caret qualifies on f or in x =&gt;, but not in x + 1.
        /// </summary>
        bool IsValidSelection(LambdaExpression lambda, SourcePoint caret, bool selectionExists, SourceRange selectionRange)
        {
            if (lambda == null)
                return false;
            if (selectionExists)
                return lambda.Range == selectionRange.LogicalRange;

            SourceRange lambdaLeftSide = new SourceRange(lambda.Range.Start, lambda.OperatorRange.End);
            if (lambdaLeftSide.Contains(caret))
                return true;
            InitializedVariable initVar = lambda.Parent as InitializedVariable;
            if (initVar != null)
                return initVar.NameRange.Contains(caret);

            return false;
        }

        /// <summary>
        /// Each check that fails yields None, so Available is returned only when a lambda is found,
        /// selected correctly, is not an expression tree and has no anonymous parameter types.
        /// </summary>
        RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
        {
            if (ea == null)
                return RefactoringAvailability.None;

            LambdaExpression lambda = GetActiveLambdaExpression(ea.Element);
            if (lambda == null)
                return RefactoringAvailability.None;
            if (!IsValidSelection(lambda, ea.Caret, ea.SelectionExists, ea.SelectionRange))
                return RefactoringAvailability.None;
            if (IsAssignedToExpression(lambda))
                return RefactoringAvailability.None;
            if (IsAnonymousTypeExist(lambda))
                    return RefactoringAvailability.None;

            return RefactoringAvailability.Available;
        }
        #endregion

        #region RefactoringHelpers

        void AddAnonymousMethodNodes(AnonymousMethodExpression method, LambdaExpression lambda)
        {
            if (method == null || lambda == null)
                return;

            NodeList nodes = lambda.Nodes;
            // One body node covers an expression body or a single statement or block. Any other
            // count, including zero, copies the nodes as they are.
            if (nodes.Count != 1)
                AddAnonymousMethodAllNodes(method, nodes);
            else
                AddAnonymousMethodSingleNode(method, lambda, (LanguageElement)nodes[0]);
        }

        void AddAnonymousMethodAllNodes(AnonymousMethodExpression method, NodeList nodes)
        {
            if (method == null || nodes == null)
                return;
            LanguageElementCollection nodesCollection = new LanguageElementCollection();
            nodesCollection.AddRange(nodes);
            method.AddNodes(nodesCollection);
        }

        /// <summary>
        /// An expression body becomes either a plain statement or a return. If the expression calls
        /// a void method, or the target delegate returns void, its source text is inserted as a
        /// statement. For example, x =&gt; Console.WriteLine(x) becomes a call statement, and x
        /// =&gt; x + 1 becomes return x + 1.
        /// </summary>
        void AddAnonymousMethodSingleExpressionNode(AnonymousMethodExpression method, LambdaExpression lambda, Expression exp)
        {
            if (method == null || lambda == null || exp == null)
                return;

            if (IsVoidMethodDeclaration(exp) || IsVoidDelegateDeclaration(lambda))
            {
                // The text comes from the active document, so when no document is active the
                // method gets no body node.
                TextDocument doc = CodeRush.Documents.ActiveTextDocument;
                if (doc != null)
                {
                    string expCode = doc.GetText(exp.Range);
                    method.AddNode(new SnippetCodeStatement(expCode, true));
                }
            }
            else
            {
                Return returnSt = new Return();
                returnSt.Expression = (Expression)exp.Clone();
                method.AddNode(returnSt);
            }
        }

        void AddAnonymousMethodSingleNode(AnonymousMethodExpression method, LambdaExpression lambda, LanguageElement node)
        {
            if (method == null || lambda == null || node == null)
                return;
            if (node is Expression)
                AddAnonymousMethodSingleExpressionNode(method, lambda, (Expression)node);
            else
                method.AddNode(node);
        }
        
        /// <summary>
        /// Explicit parameters are cloned as they are. An implicit parameter is replaced by a new
        /// Param with the same name and generated type code, so x with a resolved type of int
        /// becomes int x.
        /// </summary>
        void AddAnonymousMethodParams(AnonymousMethodExpression method, LambdaExpression lambda)
        {
            if (method == null || lambda == null)
                return;
            foreach (Param param in lambda.Parameters)
            {
                Param typeVarParam = param.Clone() as Param;
                if (param is LambdaImplicitlyTypedParam)
                {
                    TypeReferenceExpression typeRef = GetLambdaImplicitParamType(lambda.FileNode, param);
                    typeVarParam = new Param(CodeRush.Language.GenerateExpressionCode(typeRef), param.Name);
                }
                method.AddParameter(typeVarParam);
            }
        }

        string GenerateElementCode(LanguageElement element)
        {
            return CodeRush.Language.GenerateElement(element);
        }

        /// <summary>
        /// Looks first at the element itself, then at an enclosing lambda, then at the initializer
        /// of a variable. The last case covers the caret on the variable's name.
        /// </summary>
        LambdaExpression GetActiveLambdaExpression(LanguageElement element)
        {
            if (element == null)
                return null;
            LambdaExpression lambda = element as LambdaExpression;
            if (lambda == null)
                lambda = element.GetParent(LanguageElementType.LambdaExpression) as LambdaExpression;
            if (lambda == null && element is InitializedVariable)
                lambda = (element as InitializedVariable).Expression as LambdaExpression;
            return lambda;
        }

        /// <summary>
        /// Tries, in order, the declared type of the variable the lambda initializes, the declared
        /// type of the variable an enclosing assignment targets, and finally
        /// GetDelegateTypeFromMethodCall. Null means no target type was found.
        /// </summary>
        TypeReferenceExpression GetDelegateType(LambdaExpression lambda)
        {
            if (lambda == null)
                return null;
            InitializedVariable initVar = lambda.Parent as InitializedVariable;
            if (initVar != null)
                return initVar.MemberTypeReference;
            Assignment asign = lambda.GetParent(LanguageElementType.Assignment) as Assignment;
            if (asign != null)
            {
                IVariableDeclarationStatement varDecl = asign.GetDeclaration() as IVariableDeclarationStatement;
                if (varDecl != null && varDecl.Type != null)
                    return varDecl.Type.ToLanguageElement() as TypeReferenceExpression;
            }
            TypeReferenceExpression methodTypeRef = GetDelegateTypeFromMethodCall(lambda);
            if (methodTypeRef != null)
                return methodTypeRef;
            return null;
        }

        /// <summary>
        /// A resolved type element becomes a new reference parented to the parameter. An element
        /// with a type uses that type's reference. Anything else falls back to object. The result
        /// is then simplified against the file before being returned.
        /// </summary>
        TypeReferenceExpression GetLambdaImplicitParamType(SourceFile fileNode, Param param)
        {
            if (fileNode == null || param == null)
                return null;

            IElement paramType = Resolver.ResolveElementType(param);

            TypeReferenceExpression typeRef;
            if (paramType is ITypeElement)
            {
                typeRef = SourceModelUtils.CreateTypeReference((ITypeElement)paramType);
                typeRef.SetParent(param);
            }
            else if (paramType is IHasType && (paramType as IHasType).Type != null)
                typeRef = (paramType as IHasType).Type.ToLanguageElement() as TypeReferenceExpression;
            else
                typeRef = CodeRush.Language.GetObjectTypeReferenceExpression();
            return SourceModelUtils.SimplifyTypeReference(fileNode, typeRef);
        }

        bool IsVoidDelegateDeclaration(LambdaExpression lambda)
        {
            if (lambda == null)
                return false;
            IDelegateElement delDecl = GetDelegateDeclaration(lambda);
            if (delDecl == null || delDecl.Type == null)
                return false;
            string typeName = delDecl.Type.Name;
            // Both the CLR name and the C# keyword are accepted, since the type name may appear in
            // either form.
            return typeName == "System.Void" || typeName == "void";
        }
            
        /// <summary>
        /// Only a method call whose declaration resolves to a void method returns true; every other
        /// expression returns false.
        /// </summary>
        bool IsVoidMethodDeclaration(Expression exp)
        {
            MethodCallExpression methodCall = exp as MethodCallExpression;
            if (methodCall == null)
                return false;
            IMethodElement method = methodCall.GetDeclaration(false) as IMethodElement;
            return method != null && method.MethodType == MethodTypeEnum.Void;
        }

        string ConvertToAnonymousMethod(LambdaExpression lambda)
        {
            if (lambda == null)
                return string.Empty;
            AnonymousMethodExpression method = new AnonymousMethodExpression();
            // Copying the flag keeps an async lambda async after conversion.
            method.IsAsynchronous = lambda.IsAsynchronous;

            AddAnonymousMethodParams(method, lambda);
            AddAnonymousMethodNodes(method, lambda);

            // The caret marker at the front places the caret at the start of the inserted method
            // when the text expansion runs.
            return TextCommands.Caret + GenerateElementCode(method);
        }

        void ReplaceLambdaExprWithMethod(TextDocument document, LambdaExpression lambda, string methodCode)
        {
            if (document == null || lambda == null || CodeRush.StrUtil.IsNullOrEmpty(methodCode))
                return;

            // The range is copied before the deletion, so the insertion point does not depend on
            // the lambda's range once the document text changes.
            SourceRange range = lambda.Range.Clone();
            document.DeleteText(range);
            CodeRush.TextExpansions.Insert(document, range.Start, methodCode, false, true);
        }

        void ApplyRefactoring(TextDocument document, LambdaExpression lambda)
        {
            // Missing input is logged with a stack trace instead of thrown, and the document is
            // left unchanged.
            if (document == null)
                Log.SendErrorWithStackTrace("Active TextDocument is null.");
            else if (lambda == null)
                Log.SendErrorWithStackTrace("Active LambdaExpression is null.");
            else
            {
                string methodCode = ConvertToAnonymousMethod(lambda);
                ReplaceLambdaExprWithMethod(document, lambda, methodCode);
            }
        }

        #endregion

        #region Helper Properties...
        private SourceTreeResolver Resolver
        {
            get
            {
                if (_Resolver == null)
                    _Resolver = new SourceTreeResolver();
                return _Resolver;
            }
        }
        #endregion

        #region rpExpandLambda

        private void rpExpandLambda_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // Restricts the refactoring to C#; every other language is reported as unsupported.
            ea.Handled = ea.LanguageID == "CSharp";
        }
        
        private void rpExpandLambda_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            TextView textView = ea.TextView;
            // Returning early leaves Availability at whatever value the event arguments already
            // hold.
            if (textView == null)
                return;
            SourceFile file = textView.FileNode as SourceFile;
            if (file == null)
                return;
            if (SourceModelUtils.IsViewOrLayout(file))
                return;
            // Discards the cached resolver so this check does not reuse resolution state from an
            // earlier one.
            _Resolver = null;
            ea.Availability = GetAvailability(ea);
        }

        private void rpExpandLambda_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            LambdaExpression lambda = GetActiveLambdaExpression(ea.Element);
            ApplyRefactoring(ea.TextDocument, lambda);
        }

        private void rpExpandLambda_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            LambdaExpression lambda = GetActiveLambdaExpression(ea.Element);
            if (lambda == null)
                return;

            SourceRange range = lambda.Range;
            string anonymousMethod = ConvertToAnonymousMethod(lambda);
            // The caret marker only matters for insertion, so it is removed from the preview text.
            anonymousMethod = anonymousMethod.Replace(TextCommands.Caret, string.Empty);
            // The preview shows the generated method at the lambda's top line and strikes the
            // lambda's own range through.
            ea.AddCodePreview(range.Top, anonymousMethod);
            ea.AddStrikethrough(range);
        }
        #endregion
    }
}
