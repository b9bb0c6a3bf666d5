/*
 * Offers a CodeRush refactoring that replaces a using statement with declarations placed before a
 * try block, followed by a finally block that disposes each resource behind a not-empty check.
 * Availability needs a UsingStatement outside Razor files, at least one initializer, an empty
 * selection with the caret on the keyword or opening parenthesis, and a first initializer that is
 * not a null literal. Apply generates the declarations text first, which also fills an ElementList
 * of deferred assignments. It then builds a try that starts with those assignments and continues
 * with the original block text, and a finally with one guarded Dispose call per initializer. The
 * result is inserted as a text expansion with a leading caret command, and the System namespace is
 * declared for any IDisposable cast.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.Refactor.Core;
using D = DevExpress.Refactor.Core.UI.UsingToTryFinally;

namespace Refactor_Statements
{
    #region UsingToTryFinallyPlugIn
    public class UsingToTryFinallyPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Created in InitializeComponent under the components container, and configured again by
        /// LoadUserInterfaceText.
        /// </summary>
        private DevExpress.Refactor.Core.RefactoringProvider rpUsingToTryFinally;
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
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Sets the provider's properties between BeginInit and EndInit and attaches both handlers,
        /// so it must run before the provider is used.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpUsingToTryFinally = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpUsingToTryFinally)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpUsingToTryFinally
            // 
            this.rpUsingToTryFinally.ActionHintText = "$Using to Try/Finally";
            this.rpUsingToTryFinally.AutoActivate = true;
            this.rpUsingToTryFinally.AutoUndo = true;
            this.rpUsingToTryFinally.Description = "$Converts Using to Try/Finally";
            this.rpUsingToTryFinally.ProviderName = "Using to Try/Finally";
            this.rpUsingToTryFinally.Register = true;
            this.rpUsingToTryFinally.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpUsingToTryFinally_CheckAvailability);
            this.rpUsingToTryFinally.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpUsingToTryFinally_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpUsingToTryFinally)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        #region UsingToTryFinallyPlugIn
        public UsingToTryFinallyPlugIn()
        {
            // Must precede LoadUserInterfaceText, which writes to the provider created here.
            InitializeComponent();
            // Replaces the designer's Description and ActionHintText and sets DisplayName, which
            // has no designer value.
            LoadUserInterfaceText();
        }
        #endregion
        #region LoadUserInterfaceText
        private void LoadUserInterfaceText()
        {
            rpUsingToTryFinally.Description = D.Description;
            rpUsingToTryFinally.DisplayName = D.Name;
            rpUsingToTryFinally.ActionHintText = D.Name;
        }
        #endregion
        #region IsValidSelection
        /// <summary>
        /// For "using (var r = Open())" the caret qualifies anywhere from "using" through "(", but
        /// not at the start of the first detail, "var r = Open()". A non-empty selection always
        /// disqualifies.
        /// </summary>
        private bool IsValidSelection(TextViewSelection selection, SourcePoint caretPos, UsingStatement activeUsing)
        {
            if ((selection == null) || (caretPos == SourcePoint.Empty) || (activeUsing == null))
            {
                return false;
            }

            if (selection.Exists)
            {
                return false;
            }

            // The range below is anchored on FirstDetail, so without one there is no span to test.
            if (activeUsing.FirstDetail == null)
            {
                return false;
            }

            SourceRange usingKeywordAndOpenParenthRange = new SourceRange(activeUsing.Range.Start, activeUsing.FirstDetail.Range.Start);
            if (!usingKeywordAndOpenParenthRange.Contains(caretPos) || (caretPos == activeUsing.FirstDetail.Range.Start))
            {
                return false;
            }

            return true;
        }
        #endregion
        #region GetAvailability
        /// <summary>
        /// Checks run in order, and the first failure gives NotAvailable. The Razor test is made
        /// before any initializer is inspected.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
        {
            if (ea == null)
            {
                return RefactoringAvailability.NotAvailable;
            }

            UsingStatement activeUsing = ea.Element as UsingStatement;
            if (activeUsing == null)
            {
                return RefactoringAvailability.NotAvailable;
            }

            // skip razor files including Using directives
            if (SourceModelUtils.IsRazorFile(activeUsing.FileNode))
            {
                return RefactoringAvailability.NotAvailable;
            }

            if (activeUsing.Initializers.Count == 0)
            {
                // Must be in the form "Using Expression"
                return RefactoringAvailability.NotAvailable;
            }

            if (!IsValidSelection(ea.TextView.Selection, ea.Caret, activeUsing))
            {
                return RefactoringAvailability.NotAvailable;
            }

            // Only the first initializer is tested, so "using (null)" is refused because it has
            // nothing to dispose.
            DevExpress.CodeRush.StructuralParser.IPrimitiveExpression primitiveExpression = activeUsing.Initializers[0] as DevExpress.CodeRush.StructuralParser.IPrimitiveExpression;
            if ((primitiveExpression != null) && primitiveExpression.IsNullLiteral)
            {
                return RefactoringAvailability.NotAvailable;
            }

            return RefactoringAvailability.Available;
        }
        #endregion
        #region GetUsingCode
        /// <summary>
        /// Reads from the active text document, not the one passed to Apply, and returns an empty
        /// string if none is open. The added CRLF ends the snippet on its own line.
        /// </summary>
        private string GetUsingCode(UsingStatement activeUsing)
        {
            TextDocument activeDocument = CodeRush.Documents.ActiveTextDocument;
            if (activeDocument == null)
            {
                return string.Empty;
            }

            string usingCode = activeDocument.GetText(activeUsing.BlockCodeRange) + "\r\n";

            return usingCode;
        }
        #endregion

        #region AddTryNodes
        /// <summary>
        /// The deferred assignments are added before the block text, so with "using (A a = OpenA(),
        /// b = OpenB())" the try starts with "a = OpenA();" and "b = OpenB();" and then the
        /// original body. The original block text is inserted as a raw snippet.
        /// </summary>
        private void AddTryNodes(Try tryBlock, UsingStatement activeUsing, ElementList initializations)
        {
            if ((tryBlock == null) || (activeUsing == null))
            {
                return;
            }

            // Add the init code
            if (initializations != null)
            {
                foreach (DevExpress.CodeRush.StructuralParser.LanguageElement element in initializations.Nodes)
                {
                    tryBlock.AddNode(element);
                }
            }

            // Add the using code into the Try
            string usingCode = GetUsingCode(activeUsing).TrimStart();
            tryBlock.AddNode(new SnippetCodeElement(usingCode));
        }
        #endregion
        #region AddSingleDisposeCall
        /// <summary>
        /// Adds to the finally block an if statement that tests that the resource is not empty, and
        /// inside it a call to Dispose on the resource's name. Returns at once if any argument is
        /// null.
        /// </summary>
        private void AddSingleDisposeCall(ElementBuilder elementBuilder, Finally finallyBlock, Expression nullExpression, DevExpress.CodeRush.StructuralParser.LanguageElement initializer)
        {
            if ((elementBuilder == null) || (finallyBlock == null) || (nullExpression == null) || (initializer == null))
            {
                return;
            }

            Expression emptyCheck = GetEmptyCheck(initializer);
            // The empty check is negated and then simplified, so the Dispose call runs only when
            // the resource is not empty.
            emptyCheck = ((Expression)new LogicalInversion(emptyCheck)).Simplify();
            If ifStatement = elementBuilder.AddIf(finallyBlock, emptyCheck);

            string name;
            BaseVariable initializerDeclaration = null;
            // For an assignment such as "r = Open()", the name comes from the left side ("r"), and
            // its declaration is looked up to learn the variable's type. Otherwise the initializer
            // is treated as the declaration itself.
            if (initializer is AssignmentExpression)
            {
                Expression leftSide = ((AssignmentExpression)initializer).LeftSide;
                name = leftSide.Name;
                initializerDeclaration = leftSide.GetDeclaration(true) as BaseVariable;
            }
            else
            {
                name = initializer.Name;
                initializerDeclaration = initializer as BaseVariable;
            }

            string methodName;
            // check IDisposable support
            if (RequiresIDisposableTypeCast(initializerDeclaration))
            {
                // ((IDisposable)name).Dispose()
                ParenthesizedExpression typeCastExpression = new ParenthesizedExpression(
                    new TypeCastExpression(
                        new TypeReferenceExpression("IDisposable"),
                        new ElementReferenceExpression(name)
                        )
                    );

                methodName = CodeRush.Language.GenerateExpressionCode(typeCastExpression) + CodeRush.Language.TypeAccessOperator + "Dispose";
            }
            else
            {
                methodName = name + CodeRush.Language.TypeAccessOperator + "Dispose";
            }
            // Add the using call
            elementBuilder.AddMethodCall(ifStatement, methodName);
        }
        #endregion
        #region RequiresIDisposableTypeCast
        /// <summary>
        /// Returns false whenever the declaration, its type reference or the resolved type is
        /// missing, so an unresolved type gets a direct Dispose call. It returns true only when the
        /// resolved type's FindMember, called with false, finds no member named Dispose.
        /// </summary>
        private bool RequiresIDisposableTypeCast(BaseVariable initializerDeclaration)
        {
            if (initializerDeclaration == null)
            {
                return false;
            }

            // check for IDisposable support
            TypeReferenceExpression initializerType = initializerDeclaration.MemberTypeReference;
            if (initializerType == null)
            {
                return false;
            }
            ITypeElement resolvedInitializerType = initializerType.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
            if (resolvedInitializerType == null)
            {
                return false;
            }

            // must declare own method, base Dispose won't be a problem
            return (resolvedInitializerType.FindMember("Dispose", false) == null);
        }
        #endregion
        #region AddFinallyNodes
        /// <summary>
        /// Emits one guarded Dispose call per non-null initializer, in source order, so two
        /// resources give two if statements in the finally.
        /// </summary>
        private void AddFinallyNodes(ElementBuilder elementBuilder, UsingStatement activeUsing, Finally finallyBlock)
        {
            if ((elementBuilder == null) || (activeUsing == null) || (finallyBlock == null))
            {
                return;
            }

            Expression nullExpression = CodeRush.Language.GetNullReferenceExpression();

            // Add the using disposes
            for (int index = 0; index < activeUsing.Initializers.Count; index++)
            {
                DevExpress.CodeRush.StructuralParser.LanguageElement initializer = activeUsing.Initializers[index];
                if (initializer != null)
                {
                    AddSingleDisposeCall(elementBuilder, finallyBlock, nullExpression, initializer);
                }
            }
        }
        #endregion
        #region GetEmptyCheck
        /// <summary>
        /// The name defaults to the initializer's own name. A Variable supplies its declared type.
        /// An assignment supplies the inferred type of its right side and the name of its left
        /// side. Any other kind passes a null type reference to DefaultValueGenerator.
        /// </summary>
        private Expression GetEmptyCheck(DevExpress.CodeRush.StructuralParser.LanguageElement initializer)
        {
            string identityName = initializer.Name;
            TypeReferenceExpression typeReference = null;
            if (initializer is Variable)
            {
                typeReference = ((Variable)initializer).MemberTypeReference;
            }
            else if (initializer is AssignmentExpression)
            {
                typeReference = SourceModelUtils.CreateTypeReferenceExpression(CodeRush.Refactoring.GetExpressionType(((AssignmentExpression)initializer).RightSide));
                identityName = (((AssignmentExpression)initializer).LeftSide).Name;
            }

            return DefaultValueGenerator.GetEmptyExpressionCheck(identityName, typeReference);
        }
        #endregion
        #region GetInitializerCode
        /// <summary>
        /// Returns the declaration text for one initializer. With a single initializer, "var r =
        /// Open()" becomes the declaration "var r = Open();" placed before the try. With several,
        /// each variable is declared with the language's null expression, and its real assignment
        /// is appended to the initializations list so that it runs inside the try. An assignment is
        /// regenerated unchanged. Any other kind yields an empty string.
        /// </summary>
        private string GetInitializerCode(ElementBuilder elementBuilder, DevExpress.CodeRush.StructuralParser.LanguageElement initializer, ElementList initializations, bool multiInitializer)
        {
            if ((elementBuilder == null) || (initializer == null))
            {
                return string.Empty;
            }

            // To convert from a using statement to a try finally statement declarations must be moved outside of the try block into the same scope as the using statement.
            if (initializer is ImplicitVariable)
            {
                ImplicitVariable implicitVariable = (ImplicitVariable)initializer;
                ImplicitVariable newImplicitVariable = null;
                if (multiInitializer)
                {
                    // implicit declarations requires an initialization
                    newImplicitVariable = new ImplicitVariable(implicitVariable.Name, CodeRush.Language.GetNullReferenceExpression());
                    // move the initialization in
                    initializations.AddNode(elementBuilder.BuildAssignment(implicitVariable.Name, implicitVariable.Expression));
                }
                else
                {
                    newImplicitVariable = new ImplicitVariable(implicitVariable.Name, implicitVariable.Expression);
                }

                return CodeRush.Language.GenerateElement(newImplicitVariable);
            }

            if (initializer is InitializedVariable)
            {
                InitializedVariable initializedVariable = (InitializedVariable)initializer;
                InitializedVariable newInitializedVariable = elementBuilder.BuildInitializedVariable(initializedVariable.MemberType, initializedVariable.Name, initializedVariable.Expression);

                if (multiInitializer)
                {
                    // all declarations, multi-initializers requires an initialization
                    newInitializedVariable = elementBuilder.BuildInitializedVariable(initializedVariable.MemberType, initializedVariable.Name, CodeRush.Language.GetNullReferenceExpression());
                    // move the initialization into the try block
                    initializations.AddNode(elementBuilder.BuildAssignment(initializedVariable.Name, initializedVariable.Expression));
                }
                else
                {
                    newInitializedVariable = elementBuilder.BuildInitializedVariable(initializedVariable.MemberType, initializedVariable.Name, initializedVariable.Expression);
                }

                return CodeRush.Language.GenerateElement(newInitializedVariable);
            }

            if (initializer is AssignmentExpression)
            {
                // don't care about multi-initializers, an assignment is an assignment
                AssignmentExpression assignment = (AssignmentExpression)initializer;
                // Neither side of the assignment is moved into the try, so the assignment runs
                // before the try whether or not there are several initializers.
                Assignment newAssignment = elementBuilder.BuildAssignment(assignment.LeftSide, assignment.RightSide);
                return CodeRush.Language.GenerateElement(newAssignment);
            }
            return string.Empty;
        }
        #endregion
        #region GetDeclarationsCode
        /// <summary>
        /// An initializer that is an ElementReferenceExpression, such as "using (r)", makes the
        /// method return an empty string immediately, so any declarations gathered before it are
        /// not returned.
        /// </summary>
        private string GetDeclarationsCode(ElementBuilder elementBuilder, UsingStatement activeUsing, ElementList initializations)
        {
            string declarationsCode = string.Empty;
            if ((elementBuilder == null) || (activeUsing == null))
            {
                return declarationsCode;
            }

            // This flag decides, for every initializer, whether its initialization stays in its
            // declaration or moves into the try.
            bool multiInitializer = (activeUsing.Initializers.Count > 1);
            for (int index = 0; index < activeUsing.Initializers.Count; index++)
            {
                DevExpress.CodeRush.StructuralParser.LanguageElement initializer = activeUsing.Initializers[index];
                if (initializer != null)
                {
                    if (initializer is ElementReferenceExpression)
                    {
                        // nothing to declare, just a reference
                        return string.Empty;
                    }
                    else
                    {
                        // generate initialization or a reference
                        // each on a line of its own (the C# generator ends a statement without a line break)
                        declarationsCode += CodeRush.StrUtil.AddLineTerminatorIfNecessery(GetInitializerCode(elementBuilder, initializer, initializations, multiInitializer));
                    }
                }
            }
            return declarationsCode;
        }
        #endregion
        #region GenerateTryFinally
        /// <summary>
        /// GetDeclarationsCode must run before AddTryNodes, because it fills the initializations
        /// list that AddTryNodes copies into the try.
        /// </summary>
        private string GenerateTryFinally(TextDocument document, UsingStatement activeUsing)
        {
            if ((document == null) || (activeUsing == null))
            {
                return string.Empty;
            }
            // Shared between the declarations step, which fills it, and the try step, which reads
            // it.
            ElementList initializations = new ElementList();

            // Builder
            DevExpress.CodeRush.StructuralParser.ElementBuilder elementBuilder = CodeRush.Language.GetActiveElementBuilder();

            string declarationsCode = GetDeclarationsCode(elementBuilder, activeUsing, initializations);

            // Generate the Try
            Try tryBlock = elementBuilder.AddTry(null);
            // Add the using code into the Try ignoring the initializations 
            AddTryNodes(tryBlock, activeUsing, initializations);

            // Generate the Finally
            Finally finallyBlock = elementBuilder.AddFinally(null);
            // Add the nodes to the Finally 
            AddFinallyNodes(elementBuilder, activeUsing, finallyBlock);

            // The declarations come first, then the try/finally. The final line terminator is
            // removed so that no blank line follows the inserted statement.
            string tryFinallyCode = declarationsCode + CodeRush.StrUtil.RemoveLastLineTerminator(elementBuilder.GenerateCode());

            return tryFinallyCode;
        }
        #endregion
        #region UsingToTryFinally
        /// <summary>
        /// Does nothing if any argument is null. The using's start point is read before DeleteText,
        /// because the insertion position must be where the using began.
        /// </summary>
        private void UsingToTryFinally(TextDocument document, UsingStatement activeUsing, string tryFinallyCode)
        {
            if ((document == null) || (activeUsing == null) || (tryFinallyCode == null))
            {
                return;
            }

            // Remember start of using
            SourcePoint startPoint = activeUsing.Range.Start;
            // Kill the using
            document.DeleteText(activeUsing.Range);

            // Insert the Try Finally
            CodeRush.TextExpansions.Insert(document, startPoint, tryFinallyCode, false, true);

            // As the insert is a text expansion, the current using statement is unavailable. Make sure we 
            // declare the system namespace here otherwise we could break compilation of the try finally as it 
            // wont be declared in the file
            CodeRush.Source.DeclareNamespaceReference("System");
        }
        #endregion

        #region rpUsingToTryFinally_CheckAvailability
        private void rpUsingToTryFinally_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            ea.Availability = GetAvailability(ea);
        }
        #endregion
        #region rpUsingToTryFinally_Apply
        private void rpUsingToTryFinally_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            UsingStatement activeUsing = ea.Element as UsingStatement;
            if (activeUsing == null)
            {
                // Logs the error with a stack trace and leaves the document unchanged.
                DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active using statement is null.");
                return;
            }

            string tryFinallyCode = GenerateTryFinally(ea.TextDocument, activeUsing);
            // Prevents the caret from moving
            string caretText = DevExpress.ZenmeRix.Constants.TextCommands.Caret + tryFinallyCode;

            UsingToTryFinally(ea.TextDocument, activeUsing, caretText);
        }
        #endregion
    }
    #endregion
}
