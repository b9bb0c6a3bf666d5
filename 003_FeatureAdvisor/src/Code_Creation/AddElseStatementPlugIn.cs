/*
 * Provides a CodeRush code provider that adds an empty else branch to an if statement.
 * CheckAvailability enables it only outside Razor views, and only for an if (the element or its
 * parent) that has no else and whose selection or caret passes IsValidSelection. Apply finds the
 * same if, has AddElseStatement regenerate it with an else holding a caret marker, then replaces
 * the original if's text with that code.
 */
using System;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.ZenmeRix.Constants;
using DevExpress.CodeRush.Diagnostics.General;

namespace Code_Creation {
    public partial class AddElseStatementPlugIn : StandardPlugIn {
        // ZenmeRix-generated code...
        #region Constructor
        public AddElseStatementPlugIn() {
            InitializeComponent();
        }
        #endregion
        #region InitializePlugIn
        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        #endregion

        /// <summary>
        /// Returns true for a selection covering exactly the if, a caret at the if's end, a caret
        /// between the if's start and its condition, or, for an unbraced if with one child, a caret
        /// at the end of that child.
        /// </summary>
        private bool IsValidSelection(If activeIf, TextViewSelection selection, SourcePoint caret) {
            if(activeIf == null || activeIf.Expression == null || selection == null)
                return false;

            if (selection.Exists)
                return selection.LogicalRange == activeIf.Range;

            if (caret == activeIf.Range.End)
                return true;

            // Despite its name, this point is where the condition starts, so the range spans the
            // keyword and anything before the condition; a caret exactly at the condition start is
            // excluded.
            SourcePoint IfExpressionEnd = new SourcePoint(activeIf.Expression.Range.Start);
            SourceRange IfStatement = new SourceRange(activeIf.Range.Start, IfExpressionEnd);
            if (IfStatement.Contains(caret) && caret != IfExpressionEnd)
                return true;

            return !activeIf.HasDelimitedBlock && activeIf.NodeCount == 1 && caret == ((LanguageElement)activeIf.Nodes[0]).Range.End;
        }
        
        /// <summary>
        /// Returns null when there is no if or the language has no element builder; Apply logs that
        /// case and makes no edit.
        /// </summary>
        private string AddElseStatement(If activeIf) {
            if(activeIf == null)
                return null;

            var Builder = CodeRush.Language.GetActiveElementBuilder();
            if(Builder == null)
                return null;

            var NewIf = activeIf.Clone() as If;
            NewIf.HasBlock = activeIf.HasBlock;
            // One-line layout is kept only when the active language has a non-empty statement
            // terminator.
            NewIf.IsOneLine = activeIf.IsOneLine && !string.IsNullOrEmpty(CodeRush.Language.ActiveExtension.StatementTerminator);

            Builder.AddNode(null, NewIf);
            Else NewElse = Builder.BuildElse();
            // The caret snippet marks where the cursor is placed once the text expansion is
            // inserted.
            NewElse.AddNode(new SnippetCodeElement(TextCommands.Caret));
            // Visual Basic writes an Else inside the If it follows among their parent's nodes, before End If.
            if (CodeRush.Language.IsBasic) {
                Block Holder = new Block();
                Holder.AddNode(NewIf);
                Holder.AddNode(NewElse);
            }
            else
                Builder.AddNode(null, NewElse);

            // The trailing line break is dropped so the inserted text does not add an extra blank
            // line after the replaced range.
            return CodeRush.StrUtil.RemoveLastLineTerminator(Builder.GenerateCode());
        }

        private If GetActiveIfStatement(LanguageElement element) {
            if(element == null)
                return null;

            // When the element itself is not an if, its parent is tried, so a caret on a direct
            // child of the if still finds it.
            return element as If ?? element.Parent as If;
        }

        private void cpAddElse_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
            if(CodeRush.Language.IsRazorView)
                return;

            var ActiveIf = GetActiveIfStatement(ea.Element);
            if(ActiveIf == null)
                return;

            if(ActiveIf.HasElseStatement)
                return;

            if(!IsValidSelection(ActiveIf, ea.TextView.Selection, ea.Caret))
                return;

            ea.Available = true;
        }

        private void cpAddElse_Apply(object sender, ApplyContentEventArgs ea) {
            TextDocument doc = ea.TextDocument;
            if(doc == null) {
                Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }

            If ActiveIf = GetActiveIfStatement(ea.Element);
            if(ActiveIf == null) {
                Log.SendErrorWithStackTrace("Active \"if\" statement is null.");
                return;
            }

            string ElseStatement = AddElseStatement(ActiveIf);
            if(ElseStatement == null) {
                Log.SendErrorWithStackTrace("Generated \"else\" statement is null.");
                return;
            }
            // The range is read before deletion, so the insertion point is the original if's
            // start.
            SourceRange Range = ActiveIf.Range;
            doc.DeleteText(Range);
            CodeRush.TextExpansions.Insert(doc, Range.Start, ElseStatement, false, true);
        }
    }
}
