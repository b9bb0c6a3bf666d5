/*
 * Offers a CodeRush refactoring that rewrites a lock statement as a System.Threading.Monitor.Enter
 * call followed by a try/finally whose finally block calls Monitor.Exit on the same expression.
 * The constructor creates the refactoring provider and hooks its CheckAvailability and Apply
 * events. Availability needs a Lock element, no text selection, and the caret on the keyword or
 * opening parenthesis. Apply builds the new text with the active element builder: the Enter call,
 * a try holding the original block text as a raw snippet, and a finally with the Exit call. It
 * then deletes the lock, inserts the text at the lock's old start, formats it and moves the caret
 * to its start.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using D = DevExpress.Refactor.Core.UI.LockToTryFinally;

namespace Refactor_Statements
{
    #region LockToTryFinallyPlugIn
    public class LockToTryFinallyPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Created in InitializeComponent and handed the components container, so it exists only
        /// after that method has run.
        /// </summary>
        private DevExpress.Refactor.Core.RefactoringProvider rpLockToTryFinally;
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
        /// The provider's properties are set between BeginInit and EndInit calls on both the
        /// provider and the plug-in, and both event handlers are attached here, so this must run
        /// before the provider is used.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpLockToTryFinally = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpLockToTryFinally)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpLockToTryFinally
            // 
            this.rpLockToTryFinally.ActionHintText = "$Lock to Try/Finally";
            this.rpLockToTryFinally.AutoActivate = true;
            this.rpLockToTryFinally.AutoUndo = true;
            this.rpLockToTryFinally.Description = "$Converts Lock to Try/Finally";
            this.rpLockToTryFinally.ProviderName = "Lock to Try/Finally";
            this.rpLockToTryFinally.Register = true;
            this.rpLockToTryFinally.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpLockToTryFinally_CheckAvailability);
            this.rpLockToTryFinally.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpLockToTryFinally_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpLockToTryFinally)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        #region LockToTryFinallyPlugIn
        public LockToTryFinallyPlugIn()
        {
            // Must come first: LoadUserInterfaceText writes to the provider that this call
            // creates.
            InitializeComponent();
            // Runs second so its texts replace the designer's Description and ActionHintText
            // values.
            LoadUserInterfaceText();
        }
        #endregion
        #region LoadUserInterfaceText
        /// <summary>
        /// Also sets DisplayName, which InitializeComponent never assigns.
        /// </summary>
        private void LoadUserInterfaceText()
        {
            rpLockToTryFinally.Description = D.Description;
            rpLockToTryFinally.DisplayName = D.Name;
            rpLockToTryFinally.ActionHintText = D.Name;
        }
        #endregion
        #region IsValidLock
        private bool IsValidLock(Lock activeLock)
        {
            if (activeLock == null)
            {
                return false;
            }

            return true;
        }
        #endregion
        #region IsValidSelection
        /// <summary>
        /// Accepts only an empty selection and a caret inside the span from the lock's start up to,
        /// but not including, the start of its expression. For example, in "lock (sync) {...}" the
        /// caret may sit anywhere on "lock", the space or "(", but not directly before "sync".
        /// </summary>
        private bool IsValidSelection(TextViewSelection selection, SourcePoint caretPos, Lock activeLock)
        {
            if ((selection == null) || (caretPos == SourcePoint.Empty) || (activeLock == null) || (activeLock.Expression == null))
            {
                return false;
            }

            if (selection.Exists)
            {
                return false;
            }

            if (activeLock.Expression == null)
            {
                return false;
            }

            // Covers the keyword and the opening parenthesis, ending where the locked expression
            // starts.
            SourceRange lockKeywordAndOpenParenthRange = new SourceRange(activeLock.Range.Start, activeLock.Expression.Range.Start);
            if (!lockKeywordAndOpenParenthRange.Contains(caretPos) || (caretPos == activeLock.Expression.Range.Start))
            {
                return false;
            }

            return true;
        }
        #endregion
        #region GetAvailability
        /// <summary>
        /// Checks run from cheapest to most specific, and the first one that fails makes the result
        /// NotAvailable.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
        {
            if (ea == null)
            {
                return RefactoringAvailability.NotAvailable;
            }

            Lock activeLock = ea.Element as Lock;
            if (activeLock == null)
            {
                return RefactoringAvailability.NotAvailable;
            }

            if (!IsValidLock(activeLock))
            {
                return RefactoringAvailability.NotAvailable;
            }

            if (!IsValidSelection(ea.TextView.Selection, ea.Caret, activeLock))
            {
                return RefactoringAvailability.NotAvailable;
            }

            return RefactoringAvailability.Available;
        }
        #endregion
        #region GetLockCode
        /// <summary>
        /// Reads from the active text document rather than from a document passed in, and returns
        /// an empty string when none is open. The appended CRLF keeps the snippet ending on its own
        /// line inside the try.
        /// </summary>
        private string GetLockCode(Lock activeLock)
        {
            TextDocument activeDocument = CodeRush.Documents.ActiveTextDocument;
            if (activeDocument == null)
            {
                return string.Empty;
            }

            string lockCode = activeDocument.GetText(activeLock.BlockCodeRange) + "\r\n";

            return lockCode;
        }
        #endregion
        #region GetEnterCall
        /// <summary>
        /// Returns an empty MethodCall when either input is null. Otherwise it returns a call to
        /// the fully qualified Monitor.Enter with the lock expression as its only argument, so no
        /// namespace import is needed.
        /// </summary>
        private MethodCall GetEnterCall(ElementBuilder elementBuilder, Expression expression)
        {
            MethodCall enterCall = new MethodCall();
            if ((elementBuilder == null) || (expression == null))
            {
                return enterCall;
            }

            string methodName = "System.Threading.Monitor.Enter";
            enterCall = elementBuilder.BuildMethodCall(methodName);
            enterCall.Arguments.Add(expression);

            return enterCall;
        }
        #endregion

        #region AddTryNodes
        private void AddTryNodes(Try tryBlock, Lock activeLock)
        {
            if ((tryBlock == null) || (activeLock == null))
            {
                return;
            }
            // Leading whitespace is removed so the snippet starts at the try block's own
            // indentation. The later Format call re-indents the rest.
            string lockCode = GetLockCode(activeLock).TrimStart();
            tryBlock.AddNode(new SnippetCodeElement(lockCode));
        }
        #endregion
        #region AddFinallyNodes
        private void AddFinallyNodes(ElementBuilder elementBuilder, Finally finallyBlock, Lock activeLock, Expression expression)
        {
            if ((elementBuilder == null) || (finallyBlock == null) || (activeLock == null) || (expression == null))
            {
                return;
            }

            // Add the Monitor.Exit call
            string methodName = "System.Threading.Monitor.Exit";
            // Reuses the expression object that the Enter call receives, so both calls name the
            // same lock target.
            MethodCall exitCall = elementBuilder.AddMethodCall(finallyBlock, methodName);
            exitCall.Arguments.Add(expression);
        }
        #endregion

        #region GenerateTryFinally
        /// <summary>
        /// Returns an empty string when the document, the lock or its expression is missing. For
        /// "lock (sync) { Work(); }" it produces the Enter call on "sync", then "try { Work(); }
        /// finally { System.Threading.Monitor.Exit(sync); }" in the active language's syntax.
        /// </summary>
        private string GenerateTryFinally(TextDocument document, Lock activeLock)
        {
            if ((document == null) || (activeLock == null))
            {
                return string.Empty;
            }

            // Lock Expressions can be any type reference, based on the syntaxes of vb.net and c#. Only the use needs an object.
            Expression lockExpression = activeLock.Expression;
            if (lockExpression == null)
            {
                return string.Empty;
            }

            // Builder
            DevExpress.CodeRush.StructuralParser.ElementBuilder elementBuilder = CodeRush.Language.GetActiveElementBuilder();

            // Create the enter call refererence 
            MethodCall enterCall = GetEnterCall(elementBuilder, lockExpression);

            // Generate the Try
            Try tryBlock = elementBuilder.AddTry(null);
            // Add the locking code into the Try 
            AddTryNodes(tryBlock, activeLock);

            // Generate the Finally
            Finally finallyBlock = elementBuilder.AddFinally(null);
            // Add the nodes to the Finally 
            AddFinallyNodes(elementBuilder, finallyBlock, activeLock, lockExpression);

            // The Enter call's code comes first and the builder's try/finally follows. The final
            // line terminator is removed so the inserted text does not add a blank line after the
            // statement.
            // The Enter call stands on a line of its own (the C# generator ends it without a line break).
            string tryFinallyCode = CodeRush.StrUtil.AddLineTerminatorIfNecessery(CodeRush.Language.GenerateElement(enterCall)) + CodeRush.StrUtil.RemoveLastLineTerminator(elementBuilder.GenerateCode());

            return tryFinallyCode;
        }
        #endregion
        #region LockToTryFinally
        /// <summary>
        /// Does nothing when any argument is null. An empty tryFinallyCode still deletes the lock.
        /// </summary>
        private void LockToTryFinally(TextDocument document, Lock activeLock, string tryFinallyCode)
        {
            if ((document == null) || (activeLock == null) || (tryFinallyCode == null))
            {
                return;
            }

            // Remember start of lock
            SourcePoint startPoint = activeLock.Range.Start;
            // Kill the Lock
            document.DeleteText(activeLock.Range);
            // Insert the Try Finally
            SourceRange insertedRange = document.InsertText(startPoint, tryFinallyCode);
            // Formatting changes the text's extent, so the caret uses the range that Format
            // returns rather than the range from the insert.
            SourceRange formattedRange = document.Format(insertedRange);

            // Puts the caret at the start of the formatted code, that is, on the Enter call.
            CodeRush.Caret.MoveTo(formattedRange.Start);
        }
        #endregion

        #region rpLockToTryFinally_CheckAvailability
        private void rpLockToTryFinally_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            ea.Availability = GetAvailability(ea);
        }
        #endregion
        #region rpLockToTryFinally_Apply
        private void rpLockToTryFinally_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            // Apply can be raised for an element that is not a Lock, and in that case the document
            // is left unchanged.
            Lock activeLock = ea.Element as Lock;
            if (activeLock == null)
            {
                return;
            }

            string tryFinallyCode = GenerateTryFinally(ea.TextDocument, activeLock);
            LockToTryFinally(ea.TextDocument, activeLock, tryFinallyCode);
        }
        #endregion
    }
    #endregion
}
