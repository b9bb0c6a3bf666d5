/*
 * Adds a CodeRush refactoring that turns a using statement declaring two or more variables into
 * nested using statements, one per variable. It is offered only when there is no selection and the
 * caret sits before the first declaration. On apply, each declaration gets a scope made of the
 * first and last body nodes where its name is found as a variable. A scope is flagged single when
 * no other scope's endpoint lies inside it. The list is then reversed and widened so that each
 * scope contains the one before it. Statements are built from the innermost outward, each wrapping
 * those built so far, and the generated code replaces the original text.
 */
using DevExpress.CodeRush.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Constants;

namespace Refactor_IntroduceUsing
{
    public class SplitUsingStatementPlugIn : StandardPlugIn
    {
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The provider whose Apply, CheckAvailability and PreparePreview events
        /// InitializeComponent wires to the handlers below.
        /// </summary>
        private DevExpress.Refactor.Core.RefactoringProvider rpSplitUsingStatements;

        #region PlugIn implementation

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }



        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        #region Provider private methods
        /// <summary>
        /// Every helper re-checks null and the fewer-than-two case itself, so each can also be
        /// called on its own.
        /// </summary>
        private bool IsAvailable(LanguageElement activeElement, TextViewSelection selection, SourcePoint caret)
        {
            UsingStatement activeUsing = GetActiveUsingStatement(activeElement);

            if (activeUsing == null)
                return false;

            if (!IsValidSelection(activeUsing, selection, caret))
                return false;

            return IsValidUsingInitializer(activeUsing);
        }

        private bool IsValidUsingInitializer(UsingStatement activeUsing)
        {
            if (activeUsing == null)
                return false;

            if (activeUsing.Initializers == null || activeUsing.Initializers.Count < 2)
                return false;

            foreach (LanguageElement initializer in activeUsing.Initializers)
            {
                // A single non-Variable initializer, such as a bare expression, rejects the whole
                // statement, because later steps read each initializer's name and detach it as a
                // Variable.
                if (!(initializer is Variable))
                    return false;
            }
            return true;
        }

        private bool IsValidSelection(UsingStatement activeUsing, TextViewSelection selection, SourcePoint caret)
        {
            if (activeUsing == null || selection == null)
                return false;

            if (selection.Exists)
                return false;

            if (activeUsing.Initializers == null || activeUsing.Initializers.Count < 2)
                return false;

            SourcePoint statementStart = activeUsing.Range.Start;
            SourcePoint initializersStart = activeUsing.Initializers[0].Range.Start;

            SourceRange initializeRange = new SourceRange(statementStart, initializersStart);

            // The caret must lie in the text before the first declaration, for example on the
            // using keyword. A caret exactly at the first initializer's start is rejected
            // explicitly.
            return initializeRange.Contains(caret) && caret != initializersStart;
        }

        /// <summary>
        /// Expects the reversed list, so index 0 is the last declaration, and throws on an empty
        /// list. A running minimum of starts and maximum of ends makes each scope cover all earlier
        /// ones. For example, (2,3), (1,4), (3,5) become (2,3), (1,4), (1,5). The final scope,
        /// belonging to the first declaration, is then reset to 0..nodeCount - 1.
        /// </summary>
        private void CorrectListStatement(List<ScopeUsingStatement> listScopeStatements, int nodeCount)
        {
            int minScopeBegin = listScopeStatements[0].FirstNodeNumber;
            int maxScopeEnd = listScopeStatements[0].LastNodeNumber;
            foreach (ScopeUsingStatement item in listScopeStatements)
            {
                item.FirstNodeNumber = minScopeBegin = Math.Min(minScopeBegin, item.FirstNodeNumber);
                item.LastNodeNumber = maxScopeEnd = Math.Max(maxScopeEnd, item.LastNodeNumber);
            }
            int lastStatementElement = listScopeStatements.Count - 1;
            listScopeStatements[lastStatementElement].FirstNodeNumber = 0;
            listScopeStatements[lastStatementElement].LastNodeNumber = nodeCount - 1;
        }

        /// <summary>
        /// Index of the first body node that has a child with the variable's name of element type
        /// Variable. If no node matches, it returns 0, so the scope starts at the top of the body.
        /// </summary>
        private int GetBeginScope(InitializedVariable variable, UsingStatement usingStatment)
        {
            string name = variable.Name;
            int numbNode = 0;

            foreach (IElement item in usingStatment.Nodes)
            {
                IElement elementNode = item.FindChildByName(name);
                if (elementNode != null && elementNode.ElementType == LanguageElementType.Variable)
                    return numbNode;
                numbNode++;
            }

            return 0;
        }

        /// <summary>
        /// Scans from the end for the last matching node. If none matches it returns the last
        /// index, which is -1 for an empty body.
        /// </summary>
        private int GetEndScope(InitializedVariable variable, UsingStatement usingStatment)
        {
            string name = variable.Name;

            for (int i = usingStatment.Nodes.Count - 1; i >= 0; i--)
            {
                IElement elementChild = (usingStatment.Nodes[i] as IElement).FindChildByName(name);
                if (elementChild != null && elementChild.ElementType == LanguageElementType.Variable)
                    return i;
            }

            return usingStatment.Nodes.Count - 1;
        }

        private UsingStatement GetActiveUsingStatement(LanguageElement element)
        {
            if (element == null)
                return null;

            return element as UsingStatement;
        }

        /// <summary>
        /// Spans the first initializer's start to the last initializer's end, for the preview
        /// highlight. Fewer than two initializers gives SourceRange.Empty.
        /// </summary>
        private SourceRange GetInitializersRange(UsingStatement usingStatement)
        {
            SourceRange result = new SourceRange();
            int sizeInitializers = usingStatement.Initializers.Count;
            if (sizeInitializers < 2)
                return SourceRange.Empty;
            result.Start = usingStatement.Initializers[0].Range.Start;
            result.End = usingStatement.Initializers[sizeInitializers - 1].Range.End;
            return result;
        }

        private List<ScopeUsingStatement> GetListScopes(UsingStatement usingStatement, LanguageElementCollection initializers)
        {
            List<ScopeUsingStatement> result = new List<ScopeUsingStatement>();
            int numbIndexStatement = 0;


            foreach (LanguageElement initializerElement in initializers)
            {
                InitializedVariable initializerRealElement = initializerElement as InitializedVariable;
                ScopeUsingStatement scope = new ScopeUsingStatement();
                scope.FirstNodeNumber = GetBeginScope(initializerRealElement, usingStatement);
                scope.LastNodeNumber = GetEndScope(initializerRealElement, usingStatement);
                scope.IndexStatement = numbIndexStatement;
                result.Add(scope);
                numbIndexStatement++;
            }
            return result;
        }

        private void RemoveUsingStatement(TextDocument text, UsingStatement statement)
        {
            if (text == null || statement == null)
                return;

            SourceRange range = statement.Range;

            range.BindToCode(text);
            text.DeleteText(range);
            range.RemoveAllBindings();
        }

        /// <summary>
        /// Finds which declaration nodeUsing came from by matching its only initializer's name,
        /// then maps that position into the reversed scope list. With 3 initializers, a match at i
        /// = 0 reads list[2]. It returns false if no name matches.
        /// </summary>
        private bool IsSingleStatement(UsingStatement nodeUsing, UsingStatement activeUsing, List<ScopeUsingStatement> list)
        {
            int numbListDynamic = -1;
            int sizeDynamicStatement = activeUsing.Initializers.Count;

            //начинаю проверку текущего узла с самого последнего элемента
            for (int i = sizeDynamicStatement - 1; i >= 0; i--)
            {
                if (nodeUsing.Initializers[0].Name == activeUsing.Initializers[i].Name)
                {
                    numbListDynamic = sizeDynamicStatement - i - 1;
                    break;
                }
            }

            return numbListDynamic >= 0 && list[numbListDynamic].IsSingle;
        }

        /// <summary>
        /// For scopes (0,4) and (2,3), node 2 lies inside (0,4), so (0,4) is not single. Neither 0
        /// nor 4 lies inside (2,3), so (2,3) is single.
        /// </summary>
        private void FindSingleScopes(List<ScopeUsingStatement> list)
        {
            int i = 0;
            foreach (ScopeUsingStatement scope in list)
            {
                bool isSingle = true;

                for (int j = 0; j < list.Count; j++)
                {
                    if (j != i)
                    {
                        if (!CheckScopes(scope, list[j]))
                        {
                            isSingle = false;
                            break;
                        }
                    }
                }

                scope.IsSingle = isSingle;
                i++;
            }
        }

        #region Check Scopes
        //scope - включающая область, scopeFromList - включаемая область
        private bool CheckScopes(ScopeUsingStatement scope, ScopeUsingStatement scopeFromList)
        {
            return !(scope.Contains(scopeFromList.FirstNodeNumber) || scope.Contains(scopeFromList.LastNodeNumber));
        }
        #endregion
        /// <summary>
        /// Used only for the innermost statement, which takes every node of scopes[0], the last
        /// declaration's range.
        /// </summary>
        private void CopyNodes(UsingStatement activeUsing, UsingStatement newUsing, List<ScopeUsingStatement> scopes)
        {
            ScopeUsingStatement scope = scopes[0];
            for (int i = scope.FirstNodeNumber; i <= scope.LastNodeNumber; ++i)
                newUsing.AddNode(activeUsing.Nodes[i] as LanguageElement);
        }

        /// <summary>
        /// Copies this scope's nodes that come before the inner scope. After CorrectListStatement
        /// the inner start is never smaller, so starts 1 and 3 copy nodes 1 and 2, while equal
        /// starts copy nothing.
        /// </summary>
        private void CopyNodesBefore(UsingStatement activeUsing, UsingStatement newUsing, List<ScopeUsingStatement> scopes, int numbInitializer)
        {

            int scopesBegin = scopes[numbInitializer].FirstNodeNumber;
            int scopesEnd = scopes[numbInitializer - 1].FirstNodeNumber - 1;

            for (int i = scopesBegin; i <= scopesEnd; ++i)
                newUsing.AddNode(activeUsing.Nodes[i] as LanguageElement);
        }

        /// <summary>
        /// Copies the nodes after the inner scope up to this scope's end; an inner end of 4 and an
        /// own end of 6 copy nodes 5 and 6.
        /// </summary>
        private void CopyNodesAfter(UsingStatement activeUsing, UsingStatement newUsing, List<ScopeUsingStatement> scopes, int numbInitializer)
        {
            int scopesBegin = scopes[numbInitializer - 1].LastNodeNumber + 1;
            int scopesEnd = scopes[numbInitializer].LastNodeNumber;

            for (int i = scopesBegin; i <= scopesEnd; ++i)
                newUsing.AddNode(activeUsing.Nodes[i] as LanguageElement);
        }

        /// <summary>
        /// Creates a braced using statement with one declaration. An outer statement receives its
        /// leading nodes, then every statement built so far as children, then its trailing nodes.
        /// </summary>
        private UsingStatement GetUsingStatement(UsingStatement activeUsing, List<ScopeUsingStatement> scopes, List<UsingStatement> previousUsings, int numbInitializer, LanguageElement initializer)
        {

            UsingStatement newUsing = new UsingStatement();
            newUsing.HasBlock = true;

            Variable statementVariable = initializer as Variable;
            if (statementVariable != null)
            {
                // Clearing the links detaches the declaration from its former siblings, so the new
                // statement holds it alone.
                statementVariable.SetNextVariable(null);
                statementVariable.SetPreviousVariable(null);
            }

            newUsing.AddInitializer(initializer);

            if (previousUsings == null)
            {
                CopyNodes(activeUsing, newUsing, scopes);
            }
            else
            {
                CopyNodesBefore(activeUsing, newUsing, scopes, numbInitializer);

                foreach (UsingStatement item in previousUsings)
                    newUsing.AddNode(item);

                CopyNodesAfter(activeUsing, newUsing, scopes, numbInitializer);
            }

            return newUsing;
        }

        /// <summary>
        /// Walking from the end, each previous statement that is newUsing's current last node and
        /// whose scope is single is removed from newUsing. The result is newUsing followed by the
        /// removed statements in their original order: [A, B] with B cut gives [newUsing, B].
        /// </summary>
        private List<UsingStatement> CutSimpleUsingStatements(UsingStatement activeUsing, UsingStatement newUsing, List<UsingStatement> previousUsings, List<ScopeUsingStatement> scopes)
        {
            List<UsingStatement> results = new List<UsingStatement>();

            int sizePreviousUsings = previousUsings != null ? previousUsings.Count : 0;
            for (int i = sizePreviousUsings - 1; i >= 0; i--)
            {
                UsingStatement previousStatement = previousUsings[i];
                if (newUsing.Nodes[newUsing.NodeCount - 1].Equals(previousStatement) && IsSingleStatement(previousStatement, activeUsing, scopes))
                {
                    newUsing.RemoveNode(previousStatement);
                    results.Add(previousStatement);
                }
            }
            results.Add(newUsing);
            results.Reverse();
            return results;
        }

        private string GetElementCode(LanguageElement element)
        {
            return CodeRush.Language.GenerateElement(element);
        }

        /// <summary>
        /// numbInitializer maps the reverse loop onto the reversed scopes, so with 3 initializers i
        /// = 2, 1, 0 gives 0, 1, 2. Each pass's list becomes the children of the next statement.
        /// The final list holds the outermost statement, plus any single statements placed after
        /// it.
        /// </summary>
        private List<UsingStatement> GetNewUsingStatements(UsingStatement activeUsing, List<ScopeUsingStatement> scopes)
        {
            if (activeUsing == null)
                return null;

            List<UsingStatement> result = null;
            List<UsingStatement> previousStatements = null;
            int sizeInit = activeUsing.Initializers.Count;

            for (int i = sizeInit - 1; i >= 0; i--)
            {
                int numbInitializer = sizeInit - i - 1;
                UsingStatement newStatement = GetUsingStatement(activeUsing, scopes, previousStatements, numbInitializer, activeUsing.Initializers[i]);
                if (newStatement == null)
                    return null;

                result = CutSimpleUsingStatements(activeUsing, newStatement, previousStatements, scopes);
                previousStatements = result;
            }
            return result;
        }

        /// <summary>
        /// The start point is bound before the deletion so that it still marks the insertion spot
        /// once the old text is gone.
        /// </summary>
        private void ChangeDocument(UsingStatement activeUsing, string newCode, TextDocument document)
        {
            SourcePoint usingStart = activeUsing.Range.Start;
            usingStart.BindToCode(document);
            RemoveUsingStatement(document, activeUsing);
            CodeRush.TextExpansions.Insert(document, usingStart, newCode, false, true);
            usingStart.RemoveAllBindings();
        }

        private void ApplyRefactoring(LanguageElement active, TextDocument document)
        {
            UsingStatement activeUsing = GetActiveUsingStatement(active);
            if (activeUsing == null)
                return;

            LanguageElementCollection initializers = activeUsing.Initializers;
            if (initializers == null)
                return;

            // The order matters: singles are judged on the raw scopes, and the list is then
            // reversed and only afterwards widened into the nested ranges that the copy helpers
            // rely on.
            List<ScopeUsingStatement> scopes = GetListScopes(activeUsing, initializers);

            FindSingleScopes(scopes);

            scopes.Reverse();

            CorrectListStatement(scopes, activeUsing.NodeCount);

            SourceRange range = activeUsing.Range;
            SourcePoint usingStart = range.Start.Clone();
            usingStart.BindToCode(document);
            string result = string.Empty;

            List<UsingStatement> newUsingList = GetNewUsingStatements(activeUsing, scopes);
            if (newUsingList == null)
            {
                usingStart.RemoveAllBindings();
                return;
            }


            foreach (UsingStatement newUsing in newUsingList)
                result += GetElementCode(newUsing);
            // The caret marker goes before the code, and the final line break is trimmed so the
            // insertion ends where the old statement ended.
            result = TextCommands.Caret + CodeRush.StrUtil.RemoveLastLineTerminator(result);

            ChangeDocument(activeUsing, result, document);
            usingStart.RemoveAllBindings();
        }
        #endregion
        #region Provider Event Handlers

        private void rpSeparateUsingStatements_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = IsAvailable(ea.Element, ea.TextView.Selection, ea.Caret);
        }

        private void rpSeparateUsingStatements_Apply(object sender, ApplyContentEventArgs ea)
        {
            ApplyRefactoring(ea.Element, ea.TextDocument);
        }

        private void rpSeparateUsingStatements_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            UsingStatement activeUsing = GetActiveUsingStatement(ea.Element);
            if (activeUsing == null)
                return;

            ea.AddBrushStrokeHighlighter(GetInitializersRange(activeUsing));
        }
        #endregion

        /// <summary>
        /// LoadUserInterfaceText must follow InitializeComponent, which creates
        /// rpSplitUsingStatements; the Description it sets replaces the one set there.
        /// </summary>
        public SplitUsingStatementPlugIn()
        {
            InitializeComponent();

            // Enter your localization code or call to LoadUserInterfaceText here.
            LoadUserInterfaceText();
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components stays null if InitializeComponent never ran, hence the check.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        public void LoadUserInterfaceText()
        {
            this.rpSplitUsingStatements.DisplayName = DevExpress.Refactor.Core.UI.SplitUsingStatement.Name;
            this.rpSplitUsingStatements.Description = DevExpress.Refactor.Core.UI.SplitUsingStatement.Description;
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpSplitUsingStatements = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpSplitUsingStatements)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpSplitUsingStatements
            // 
            this.rpSplitUsingStatements.ActionHintText = "Separate Using Statements";
            this.rpSplitUsingStatements.AutoActivate = true;
            this.rpSplitUsingStatements.AutoUndo = true;
            this.rpSplitUsingStatements.Description = "Splits a simple using statement into using statements.";
            this.rpSplitUsingStatements.NeedsSelection = false;
            this.rpSplitUsingStatements.ProviderName = "Split Using Statement";
            this.rpSplitUsingStatements.Register = true;
            this.rpSplitUsingStatements.SupportsAsyncMode = false;
            this.rpSplitUsingStatements.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpSeparateUsingStatements_Apply);
            this.rpSplitUsingStatements.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpSeparateUsingStatements_CheckAvailability);
            this.rpSplitUsingStatements.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpSeparateUsingStatements_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpSplitUsingStatements)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion
    }
}
