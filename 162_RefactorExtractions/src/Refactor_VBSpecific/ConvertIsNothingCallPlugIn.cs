/*
 * Rewrites a Visual Basic call of the form IsNothing(expr) into an "expr Is Nothing" expression.
 * The availability check finds the nearest enclosing call element. It then requires the name to be
 * exactly "IsNothing", the caret or selection to be on that call, and exactly one argument. Apply
 * and preview both locate the call again and build the replacement with ConvertMethodCall. Apply
 * deletes the call's range and inserts the text with a leading caret marker, while preview removes
 * the marker and shows the text over a strikethrough. The constructor builds the provider and then
 * overwrites its display texts with localized strings.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;
using DevExpress.ZenmeRix.Constants;
using System;
using System.ComponentModel;

namespace Refactor_VBSpecific {
    public partial class ConvertIsNothingCallPlugIn : DevExpress.CodeRush.PlugInCore.StandardPlugIn {
        /// <summary>
        /// Compared with string ==, which is ordinal and case-sensitive, so a call spelled in
        /// another casing does not qualify.
        /// </summary>
        const string STR_IsNothing = "IsNothing";
        public ConvertIsNothingCallPlugIn() {
            InitializeComponent();
            // This must follow InitializeComponent, because rpConvert is created there; it
            // replaces the texts assigned by the designer.
            LoadUserInterfaceText();
        }
        public void LoadUserInterfaceText() {
            rpConvert.DisplayName = DevExpress.Refactor.Core.UI.ConvertIsNothingCall.Name;
            rpConvert.Description = DevExpress.Refactor.Core.UI.ConvertIsNothingCall.Description;
            rpConvert.ActionHintText = DevExpress.Refactor.Core.UI.ConvertIsNothingCall.ActionHintText;
        }
        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        /// <summary>
        /// The call the element is part of: the element itself or its nearest parent that is a
        /// call statement or a call expression.
        /// </summary>
        private LanguageElement GetActiveMethodCall(LanguageElement element) {
            // The nearest call wins, so in IsNothing(Foo()) with the caret on Foo this returns
            // Foo, which then fails the name check.
            for(LanguageElement current = element; current != null; current = current.Parent)
                if(current is MethodCall || current is MethodCallExpression)
                    return current;
            return null;
        }
        private bool IsValidMethodCallName(LanguageElement methodCall) {
            if(methodCall == null)
                return false;
            return methodCall.Name == STR_IsNothing;
        }
        /// <summary>
        /// With a selection, it must match either the call name or the whole call exactly. Without
        /// one, the caret must be within the name or exactly at the end of the call.
        /// </summary>
        private bool IsValidSelection(LanguageElement methodCall, TextViewSelection selection, SourcePoint caret) {
            if(methodCall == null || selection == null)
                return false;
            SourceRange nameRange = methodCall.NameRange;
            if(selection.Exists) {
                SourceRange selectionRange = selection.LogicalRange;
                return (nameRange ==  selectionRange || methodCall.Range == selectionRange);
            }
            return nameRange.Contains(caret) || caret == methodCall.Range.End;
        }
        /// <summary>
        /// The element must expose IHasArguments; IsNothing(a, b) or a call with no arguments is
        /// rejected.
        /// </summary>
        private bool HasSingleArgument(LanguageElement methodCall) {
            if(methodCall == null)
                return false;
            IHasArguments methodWithArguments = methodCall as IHasArguments;
            return methodWithArguments != null && methodWithArguments.ArgumentsCount == 1;
        }
        /// <summary>
        /// The checks run in order: call found, name, caret or selection, argument count. The
        /// cheaper name check filters out most calls before the selection is examined.
        /// </summary>
        private bool IsAvailable(CheckContentAvailabilityEventArgs ea) {
            LanguageElement methodCall = GetActiveMethodCall(ea.Element);
            if(methodCall == null)
                return false;
            if(!IsValidMethodCallName(methodCall))
                return false;
            if(!IsValidSelection(methodCall, ea.TextView.Selection, ea.Caret))
                return false;
            if(!HasSingleArgument(methodCall))
                return false;
            return true;
        }
        /// <summary>
        /// Repeats the single-argument checks, so ConvertMethodCall can return an empty string
        /// rather than index into an unexpected argument list.
        /// </summary>
        private Expression GetMethodCallArgument(LanguageElement methodCall) {
            if(methodCall == null)
                return null;
            IHasArguments methodWithArguments = methodCall as IHasArguments;
            if(methodWithArguments == null)
                return null;
            if(methodWithArguments.ArgumentsCount != 1)
                return null;
            return methodWithArguments.Arguments[0];
        }
        /// <summary>
        /// Builds an Is expression from a clone of the argument and the language's null-reference
        /// expression. For IsNothing(obj) this yields text like "obj Is Nothing". Any failure along
        /// the way returns an empty string.
        /// </summary>
        private string ConvertMethodCall(LanguageElement methodCall) {
            string result = string.Empty;
            if(methodCall == null)
                return result;
            string functionName = methodCall.Name;
            LanguageElement newExpression = null;
            Expression argument = GetMethodCallArgument(methodCall);
            if(argument == null)
                return result;
            if(functionName == STR_IsNothing) {
                newExpression = new DevExpress.CodeRush.StructuralParser.Is(argument.Clone() as Expression, CodeRush.Language.GetNullReferenceExpression());
            }
            if(newExpression == null)
                return result;
            result = CodeRush.Language.GenerateElement(newExpression);
            // Dropping the last line terminator lets the text replace the call inline, and the
            // caret prefix places the caret at the start of the new expression.
            return TextCommands.Caret + CodeRush.StrUtil.RemoveLastLineTerminator(result);
        }
        /// <summary>
        /// Null inputs are logged with a stack trace and nothing is edited. The call range is
        /// copied before deletion, and its top is used as the insertion point.
        /// </summary>
        private void ApplyRefactoring(TextDocument document, LanguageElement methodCall) {
            if(document == null) {
                Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }
            if(methodCall == null) {
                Log.SendErrorWithStackTrace("Active MethodCall is null.");
                return;
            }
            SourceRange expressionRange = methodCall.Range.Clone();
            string newString = ConvertMethodCall(methodCall);
            document.DeleteText(expressionRange);
            CodeRush.TextExpansions.Insert(document, expressionRange.Top, newString, false, true);
        }
        #region Visual Basic
        private void rpConvert_LanguageSupported(DevExpress.CodeRush.Core.LanguageSupportedEventArgs ea) {
            ea.Handled =  ea.LanguageID == "Basic";
        }
        private void rpConvert_CheckAvailability(object sender, DevExpress.CodeRush.Core.CheckContentAvailabilityEventArgs ea) {
            ea.Available = IsAvailable(ea);
        }
        private void rpConvert_Apply(object sender, DevExpress.CodeRush.Core.ApplyContentEventArgs ea) {
            LanguageElement methodCall = GetActiveMethodCall(ea.Element);
            ApplyRefactoring(ea.TextDocument, methodCall);
        }
        /// <summary>
        /// Here the caret marker is removed by a plain Replace, and the converted text is shown at
        /// the call's top over a strikethrough of the call.
        /// </summary>
        private void rpConvert_PreparePreview(object sender, DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs ea) {
            LanguageElement methodCall = GetActiveMethodCall(ea.Element);
            if(methodCall == null)
                return;
            string expressionString = ConvertMethodCall(methodCall);
            expressionString = expressionString.Replace(TextCommands.Caret, string.Empty);
            SourceRange statementRange = methodCall.Range.Clone();
            ea.AddCodePreview(statementRange.Top, expressionString);
            ea.AddStrikethrough(statementRange);
        }
        #endregion Visual Basic
    }
}
