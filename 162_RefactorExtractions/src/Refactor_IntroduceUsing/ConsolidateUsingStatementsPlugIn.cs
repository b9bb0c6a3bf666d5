/*
 * Provides a CodeRush refactoring that merges a chain of related using statements sharing one
 * initializer type into a single braced using statement. The provider's CheckAvailability handler
 * runs the IsAvailable chain of checks. Apply and PreparePreview both gather candidates with
 * GetUsingStatementsToConsolidate, which searches the enclosing member and then filters by
 * location and by initializer type. Apply then builds the merged statement from the syntax tree
 * before any text is deleted, removes the old statements through document-bound ranges, and
 * inserts the generated code at the active using's former start.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.ZenmeRix.Constants;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;

namespace Refactor_IntroduceUsing
{
    /// <summary>
    /// A CodeRush plug-in hosting one refactoring provider whose three event handlers drive
    /// availability, preview and apply.
    /// </summary>
    public class ConsolidateUsingStatementsPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Designer container that owns the provider and is disposed in Dispose.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// The refactoring provider; InitializeComponent wires its Apply, CheckAvailability and
        /// PreparePreview events to this class's handlers.
        /// </summary>
        private RefactoringProvider rpConsolidateUsings;

        /// <summary>
        /// InitializeComponent must run first because it creates the provider that
        /// LoadUserInterfaceText configures.
        /// </summary>
        public ConsolidateUsingStatementsPlugIn()
        {
            InitializeComponent();
            LoadUserInterfaceText();
        }

        /// <summary>
        /// Replaces the designer-set description, and sets the display name, with the strings from
        /// the refactoring UI resources, so these values win over the literals in
        /// InitializeComponent.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpConsolidateUsings.DisplayName = DevExpress.Refactor.Core.UI.ConsolidateUsingStatements.Name;
            rpConsolidateUsings.Description = DevExpress.Refactor.Core.UI.ConsolidateUsingStatements.Description;
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        #region Component Designer generated code
        /// <summary>
        /// Disposes the designer container, and with it the provider, only on explicit disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup: creates the provider inside the container, sets its hint, name, undo and
        /// registration flags, and subscribes the three handlers between BeginInit and EndInit.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpConsolidateUsings = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpConsolidateUsings)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpConsolidateUsings
            // 
            this.rpConsolidateUsings.ActionHintText = "Consolidate Usings";
            this.rpConsolidateUsings.AutoActivate = true;
            this.rpConsolidateUsings.AutoUndo = true;
            this.rpConsolidateUsings.Description = "Consolidates using statements into a single statement.";
            this.rpConsolidateUsings.ProviderName = "Consolidate Using Statements";
            this.rpConsolidateUsings.Register = true;
            this.rpConsolidateUsings.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpConsolidateUsings_Apply);
            this.rpConsolidateUsings.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpConsolidateUsings_CheckAvailability);
            this.rpConsolidateUsings.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpConsolidateUsings_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpConsolidateUsings)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Detects two variables with the same name among all the usings to merge, since one block
        /// cannot declare both; null input means no collision.
        /// </summary>
        private bool HasNameCollisions(LanguageElementCollection usings)
        {
            if (usings == null) return false;

            StringCollection names = new StringCollection();

            foreach (UsingStatement usingStatement in usings)
            {
                foreach (Variable v in usingStatement.AllVariables)
                {
                    // Detail nodes are skipped, so only variables in the main node trees are
                    // compared.
                    if (v.IsDetailNode) continue;

                    LanguageElement parent = v.Parent;

                    // A variable that sits in the details of a different using statement is
                    // skipped here, so each initializer variable is checked only under its own
                    // using.
                    if ((parent is UsingStatement) &&
                        (parent.HasInDetails(v)) &&
                        (parent != usingStatement)) continue;

                    string variableName = v.Name;

                    // Example: usings declaring "s" and, nested, another "s" give a collision, and
                    // the refactoring is not offered.
                    if (names.Contains(variableName))
                    {
                        return true;
                    }
                    else
                    {
                        names.Add(variableName);
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Offers the refactoring only when at least two usings qualify and merging them would not
        /// clash on variable names.
        /// </summary>
        private bool HasUsingsToConsolidate(UsingStatement activeUsing)
        {
            if (activeUsing == null) return false;

            LanguageElementCollection usings = GetUsingStatementsToConsolidate(activeUsing);

            if ((usings == null) || (usings.Count < 2)) return false;

            // When the active using is nested in another using, that enclosing using must share
            // the initializer type; otherwise the merge would cut across a using of a different
            // type.
            UsingStatement parentUsing = activeUsing.GetParent(LanguageElementType.UsingStatement) as UsingStatement;
            if (parentUsing != null)
            {
                TypeReferenceExpression initializerType = GetUsingInitializerType(activeUsing);

                if (!UsingStatementHasSameType(parentUsing, initializerType))
                {
                    return false;
                }
            }

            return !HasNameCollisions(usings);
        }
        /// <summary>
        /// The caret must lie between the start of the using keyword and the start of the first
        /// initializer, with no multi-character selection.
        /// </summary>
        private bool IsValidSelection(UsingStatement activeUsing, SourceRange selectionRange, SourcePoint caret)
        {
            if (activeUsing == null) return false;

            if (!selectionRange.IsEmpty && !selectionRange.IsPoint) return false;

            if ((activeUsing.Initializers == null) || (activeUsing.Initializers.Count == 0)) return false;

            SourcePoint start = activeUsing.Range.Start;
            SourcePoint end = activeUsing.Initializers[0].Range.Start;

            SourceRange range = new SourceRange(start, end);

            // The end point is excluded: for "using (Stream s = ...)" a caret on "using" or "("
            // qualifies, but a caret just before "Stream" does not.
            return range.Contains(caret) && (caret != end);
        }
        /// <summary>
        /// The initializer type is read from a declared Variable, so expression initializers are
        /// rejected here.
        /// </summary>
        private bool IsValidUsingInitializer(UsingStatement activeUsing)
        {
            if (activeUsing == null) return false;

            if ((activeUsing.Initializers == null) || (activeUsing.Initializers.Count == 0)) return false;

            return activeUsing.Initializers[0] is Variable;
        }
        /// <summary>
        /// Runs the checks in order: the element is a using, the caret position, the initializer
        /// kind, and finally the costlier search for consolidation partners.
        /// </summary>
        private bool IsAvailable(CheckContentAvailabilityEventArgs ea)
        {
            UsingStatement activeUsing = GetActiveUsingStatement(ea.Element);

            if (activeUsing == null) return false;

            if (!IsValidSelection(activeUsing, ea.SelectionRange, ea.Caret))
            {
                return false;
            }

            if (!IsValidUsingInitializer(activeUsing))
            {
                return false;
            }

            // Find usings that can be consolidated
            if (HasUsingsToConsolidate(activeUsing)) return true;

            return false;
        }
        /// <summary>
        /// Collects matching usings in one direction: NestedInner adds every matching using found
        /// inside the active one, while the other directions walk outward step by step and stop at
        /// the first using of a different type.
        /// </summary>
        private void AddUsingStatements(LanguageElementCollection result, UsingStatement activeUsing, TypeReferenceExpression initializerType, SearchDirection searchDirection)
        {
            if ((result == null) || (activeUsing == null) || (initializerType == null)) return;

            switch (searchDirection)
            {
                case SearchDirection.NestedInner:
                    {
                        LanguageElementCollection innerUsings = CodeRush.Refactoring.FindAllLanguageElements(activeUsing, LanguageElementType.UsingStatement);

                        if (innerUsings != null)
                        {
                            foreach (UsingStatement innerUsing in innerUsings)
                            {
                                if (UsingStatementHasSameType(innerUsing, initializerType))
                                {
                                    result.Add(innerUsing);
                                }
                            }
                        }

                        break;
                    }
                case SearchDirection.NestedParent:
                case SearchDirection.SurroundPrevious:
                case SearchDirection.SurroundNext:
                    {
                        // The walk ends when GetNextUsingStatement returns null, which happens as
                        // soon as the parent or sibling is not a using statement.
                        for (UsingStatement nextUsing = GetNextUsingStatement(activeUsing, searchDirection); nextUsing != null; nextUsing = GetNextUsingStatement(nextUsing, searchDirection))
                        {
                            if (!UsingStatementHasSameType(nextUsing, initializerType)) break;

                            result.Add(nextUsing);
                        }

                        break;
                    }
            }
        }
        /// <summary>
        /// Keeps only usings whose first initializer has the given type; a null type or null list
        /// yields an empty collection.
        /// </summary>
        private LanguageElementCollection FilterByInitializer(LanguageElementCollection usings, TypeReferenceExpression initializerType)
        {
            LanguageElementCollection result = new LanguageElementCollection();

            if ((usings == null) || (initializerType == null)) return result;

            foreach (UsingStatement usingStatement in usings)
            {
                if (UsingStatementHasSameType(usingStatement, initializerType)) result.Add(usingStatement);
            }

            return result;
        }
        /// <summary>
        /// Keeps usings connected to the active one by nesting, ancestry or sibling adjacency.
        /// </summary>
        private LanguageElementCollection FilterByLocation(LanguageElementCollection usings, UsingStatement activeUsing)
        {
            LanguageElementCollection result = new LanguageElementCollection();

            if ((usings == null) || (activeUsing == null)) return result;

            // Runs one pass per element because sibling acceptance depends on what is already in
            // the result. Example: siblings A, B, C with C active, in that list order: pass one
            // accepts B (previous of C) and C but not A; pass two accepts A because B's previous
            // sibling is A.
            for (int j = 0; j < usings.Count; j++)
            {
                foreach (LanguageElement usingStatement in usings)
                {
                    if (IsAppropriateUsingStatement(result, activeUsing, usingStatement))
                    {
                        // The Contains check keeps repeated passes from adding an element twice.
                        if (!result.Contains(usingStatement)) result.Add(usingStatement);
                    }
                }
            }
            return result;
        }
        private UsingStatement GetActiveUsingStatement(LanguageElement element)
        {
            if (element == null) return null;

            return element as UsingStatement;
        }
        /// <summary>
        /// Generates source for the element, ensures it ends with a line terminator, and prefixes
        /// the caret text command so the text expansion places the caret before the new statement.
        /// </summary>
        private string GetElementCode(LanguageElement element)
        {
            string code = TextCommands.Caret;

            code += CodeRush.StrUtil.AddLineTerminatorIfNecessery(CodeRush.Language.GenerateElement(element));

            return code;
        }
        /// <summary>
        /// Returns the enclosing using for NestedParent, or the previous or next code sibling; null
        /// when that element is not a using or the direction is NestedInner.
        /// </summary>
        private UsingStatement GetNextUsingStatement(LanguageElement element, SearchDirection searchDirection)
        {
            if (element == null) return null;

            switch (searchDirection)
            {
                case SearchDirection.NestedParent:
                    {
                        return element.Parent as UsingStatement;
                    }
                case SearchDirection.SurroundPrevious:
                    {
                        return element.PreviousCodeSibling as UsingStatement;
                    }
                case SearchDirection.SurroundNext:
                    {
                        return element.NextCodeSibling as UsingStatement;
                    }
                default:
                    return null;
            }
        }
        /// <summary>
        /// Builds the merged using: all initializers, in the order of the given list, plus all body
        /// nodes of every merged using.
        /// </summary>
        private UsingStatement GetNewUsingStatement(LanguageElementCollection usings)
        {
            if (usings == null) return null;

            LanguageElementCollection initializers = new LanguageElementCollection();
            LanguageElementCollection embeddedElements = new LanguageElementCollection();

            foreach (UsingStatement usingStatement in usings)
            {
                initializers.AddRange(usingStatement.Initializers);
                embeddedElements.AddRange(usingStatement.Nodes);
            }

            //Make sure we're adding the statements in the correct order – outermost (first) to inner (last).
            embeddedElements.Sort(new SourceRangeComparer());

            int count = embeddedElements.Count;

            // Body nodes that are themselves merged usings are dropped, since their own bodies
            // were already added through their Nodes; without this a nested using would reappear
            // inside the result.
            for (int j = 0; j < count; j++)
            {
                LanguageElement embeddedElement = embeddedElements[j];
                foreach (UsingStatement usingStatement in usings)
                {
                    if (embeddedElement == usingStatement)
                    {
                        embeddedElements.Remove(embeddedElement);
                        // Remove shifts the following element into slot j, so j and count step
                        // back to examine it next.
                        j--;
                        count--;
                        break;
                    }
                }
            }

            UsingStatement result = new UsingStatement();

            // HasBlock is forced on so the generated statement always uses braces, even for a
            // single body statement.
            result.HasBlock = true;
            result.Initializers.AddRange(initializers);
            result.AddNodes(embeddedElements);

            return result;
        }
        /// <summary>
        /// Returns the declared type of the first initializer only; later initializers are ignored,
        /// and non-variable initializers give null.
        /// </summary>
        private TypeReferenceExpression GetUsingInitializerType(UsingStatement usingStatement)
        {
            if (usingStatement == null) return null;

            if ((usingStatement.Initializers == null) || (usingStatement.Initializers.Count == 0)) return null;

            Variable initializerVariable = usingStatement.Initializers[0] as Variable;

            if (initializerVariable == null) return null;

            return initializerVariable.MemberTypeReference;
        }
        /// <summary>
        /// Takes the full block cut range of each using and binds it to the document, so each range
        /// follows the text as earlier deletions shift it.
        /// </summary>
        private SourceRangeCollection GetUsingStatementsRanges(TextDocument document, LanguageElementCollection usings)
        {
            SourceRangeCollection result = new SourceRangeCollection();

            if ((document == null) || (usings == null)) return result;

            foreach (LanguageElement element in usings)
            {
                SourceRange range = element.GetFullBlockCutRange();

                range.BindToCode(document);

                result.Add(range);
            }

            return result;
        }
        /// <summary>
        /// Searches the whole enclosing method, property or event for using statements, then keeps
        /// those connected to the active one and of the same initializer type.
        /// </summary>
        private LanguageElementCollection GetUsingStatementsToConsolidate(UsingStatement activeUsing)
        {
            LanguageElementCollection result = new LanguageElementCollection();

            if (activeUsing == null) return result;

            TypeReferenceExpression initializerType = GetUsingInitializerType(activeUsing);

            if (initializerType == null) return result;

            LanguageElement parentElement = activeUsing.GetParentMethodOrPropertyOrEvent();

            result = CodeRush.Refactoring.FindAllLanguageElements(parentElement, LanguageElementType.UsingStatement, true);

            // With fewer than two usings there is nothing to merge, so the raw search result is
            // returned without filtering.
            if ((result == null) || (result.Count < 2)) return result;

            result = FilterByLocation(result, activeUsing);
            result = FilterByInitializer(result, initializerType);

            return result;
        }
        /// <summary>
        /// Decides whether a candidate joins the list: nested in the active using, enclosing it,
        /// adjacent to it or to an accepted element, or the active using itself.
        /// </summary>
        private bool IsAppropriateUsingStatement(LanguageElementCollection usingsList, UsingStatement activeUsing, LanguageElement usingStatement)
        {
            if ((usingsList == null) || (activeUsing == null) || (usingStatement == null)) return false;

            if (IsNestedUsingStatement(activeUsing, usingStatement)) return true;

            if (IsParentUsingStatement(activeUsing, usingStatement)) return true;

            if (IsPreviousUsingStatement(usingsList, activeUsing, usingStatement)) return true;

            if (IsNextUsingStatement(usingsList, activeUsing, usingStatement)) return true;

            if (usingStatement == activeUsing) return true;

            // A shallower candidate is tested again from the active using's ancestor at the
            // candidate's depth, so siblings of an outer using can qualify.
            if (usingStatement.LevelsDeep < activeUsing.LevelsDeep)
            {
                LanguageElement parent = activeUsing.Parent;

                // The climb is bounded at 100 ancestors and stops at a null parent.
                for (int j = 0; j < 100; j++)
                {
                    if (parent == null) break;

                    if (usingStatement.LevelsDeep == parent.LevelsDeep)
                    {
                        // The recursion starts from the ancestor, not from the active using, so a
                        // candidate beside or around an outer using is accepted only when the
                        // candidate itself is reachable from that ancestor.
                        if (IsAppropriateUsingStatement(usingsList, parent as UsingStatement, usingStatement))
                        {
                            return true;
                        }
                        else
                        {
                            // Only the first ancestor at the candidate's depth is tried; a failure
                            // there rejects the candidate.
                            break;
                        }
                    }

                    parent = parent.Parent;
                }
            }

            return false;
        }
        /// <summary>
        /// True when activeUsing.Parents reports the candidate; IsParentUsingStatement asks the
        /// same question the other way round.
        /// </summary>
        private bool IsNestedUsingStatement(UsingStatement activeUsing, LanguageElement usingStatement)
        {
            if ((activeUsing == null) || (usingStatement == null)) return false;

            return activeUsing.Parents(usingStatement);
        }
        /// <summary>
        /// Accepts a candidate that directly follows the active using or any element already in the
        /// list, letting a sibling run grow one step per pass.
        /// </summary>
        private bool IsNextUsingStatement(LanguageElementCollection usingsList, UsingStatement activeUsing, LanguageElement usingStatement)
        {
            if ((usingsList == null) || (activeUsing == null) || (usingStatement == null)) return false;

            if (activeUsing.NextCodeSibling == usingStatement) return true;

            foreach (LanguageElement element in usingsList)
            {
                if (element.NextCodeSibling == usingStatement) return true;
            }

            return false;
        }
        private bool IsParentUsingStatement(UsingStatement activeUsing, LanguageElement usingStatement)
        {
            if ((activeUsing == null) || (usingStatement == null)) return false;

            return usingStatement.Parents(activeUsing);
        }
        /// <summary>
        /// Mirror of IsNextUsingStatement for statements that directly precede the active using or
        /// an accepted element.
        /// </summary>
        private bool IsPreviousUsingStatement(LanguageElementCollection usingsList, UsingStatement activeUsing, LanguageElement usingStatement)
        {
            if ((usingsList == null) || (activeUsing == null) || (usingStatement == null)) return false;

            if (activeUsing.PreviousCodeSibling == usingStatement) return true;

            foreach (LanguageElement element in usingsList)
            {
                if (element.PreviousCodeSibling == usingStatement) return true;
            }

            return false;
        }
        /// <summary>
        /// Deletes each bound range, releasing its binding as it goes, and then deletes the active
        /// using's range, which is bound first so it stays accurate after the other deletions.
        /// </summary>
        private void RemoveUsingStatements(TextDocument document, UsingStatement activeUsing, SourceRangeCollection usingRanges)
        {
            if ((document == null) || (activeUsing == null) || (usingRanges == null)) return;

            SourceRange activeUsingRange = activeUsing.Range;
            activeUsingRange.BindToCode(document);

            try
            {
                foreach (SourceRange range in usingRanges)
                {
                    document.DeleteText(range);
                    range.RemoveAllBindings();
                }

                document.DeleteText(activeUsingRange);
            }
            finally
            {
                // The binding is released even when a deletion throws.
                activeUsingRange.RemoveAllBindings();
            }
        }
        /// <summary>
        /// Compares the candidate's first initializer type with the given one through the source
        /// tree resolver; a missing type on either side means no match.
        /// </summary>
        private bool UsingStatementHasSameType(UsingStatement usingStatement, TypeReferenceExpression type)
        {
            if ((usingStatement == null) || (type == null)) return false;

            TypeReferenceExpression usingType = GetUsingInitializerType(usingStatement);

            if (usingType == null) return false;

            return TypeComparer.TypesAreEqual(ParserServices.SourceTreeResolver, usingType, type);
        }

        /// <summary>
        /// Binding the insert point lets it follow the deletions, so the new code lands where the
        /// active using began.
        /// </summary>
        private void ConsolidateUsingStatements(TextDocument document, UsingStatement activeUsing, LanguageElementCollection usings)
        {
            if ((document == null) || (activeUsing == null) || (usings == null)) return;

            SourceRange activeUsingRange = activeUsing.Range;
            SourcePoint insertPoint = activeUsingRange.Start.Clone();

            insertPoint.BindToCode(document);

            try
            {
                // Ranges and generated code are taken before any deletion, while the parsed tree
                // still matches the document text.
                SourceRangeCollection usingRanges = GetUsingStatementsRanges(document, usings);
                UsingStatement newUsing = GetNewUsingStatement(usings);
                string code = GetElementCode(newUsing);

                RemoveUsingStatements(document, activeUsing, usingRanges);

                CodeRush.TextExpansions.Insert(document, insertPoint, code, false, true);
            }
            finally
            {
                insertPoint.RemoveAllBindings();
            }
        }
        /// <summary>
        /// Logs and returns when the document, the active using or the candidate set is missing.
        /// </summary>
        private void ApplyRefactoring(TextDocument document, UsingStatement activeUsing)
        {
            if (document == null)
            {
                Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }

            if (activeUsing == null)
            {
                Log.SendErrorWithStackTrace("Active UsingStatement is null.");
                return;
            }

            LanguageElementCollection usings = GetUsingStatementsToConsolidate(activeUsing);

            if ((usings == null) || (usings.Count == 0))
            {
                Log.SendErrorWithStackTrace("There are no UsingStatements to consolidate.");
                return;
            }

            // We should have already made sure that the active using is the first in the list, but let's make sure:
            usings.Sort(new SourceRangeComparer());

            ConsolidateUsingStatements(document, activeUsing, usings);
        }

        #endregion

        #region Comparer
        /// <summary>
        /// Orders language elements by range start; anything that is not a LanguageElement compares
        /// equal.
        /// </summary>
        private class SourceRangeComparer : System.Collections.IComparer
        {
            public int Compare(object x, object y)
            {
                LanguageElement xElement = x as LanguageElement;
                LanguageElement yElement = y as LanguageElement;

                if ((xElement == null) || (yElement == null)) return 0;

                SourceRange xRange = xElement.Range;
                SourceRange yRange = yElement.Range;

                if (xRange.Start > yRange.Start) return 1;

                if (xRange.Start < yRange.Start) return -1;

                return 0;
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Availability is recomputed on every check from the current element, selection and caret.
        /// </summary>
        private void rpConsolidateUsings_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = IsAvailable(ea);
        }
        /// <summary>
        /// Apply trusts the availability check and runs the full refactoring on the element under
        /// the caret.
        /// </summary>
        private void rpConsolidateUsings_Apply(object sender, ApplyContentEventArgs ea)
        {
            UsingStatement activeUsing = GetActiveUsingStatement(ea.Element);

            ApplyRefactoring(ea.TextDocument, activeUsing);
        }
        /// <summary>
        /// Highlights the initializers of every using that would be merged, so the preview shows
        /// what the new statement will declare.
        /// </summary>
        private void rpConsolidateUsings_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            UsingStatement activeUsing = GetActiveUsingStatement(ea.Element);
            if (activeUsing == null) return;

            LanguageElementCollection usings = GetUsingStatementsToConsolidate(activeUsing);
            if (usings == null) return;

            foreach (UsingStatement usingStatement in usings)
            {
                foreach (LanguageElement element in usingStatement.Initializers)
                {
                    ea.AddBrushStrokeHighlighter(element.Range);
                }
            }
        }
        #endregion
    }
}
