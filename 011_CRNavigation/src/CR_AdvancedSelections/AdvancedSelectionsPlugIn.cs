/*
 * Implements editor commands that grow, shrink or extend the active text selection by walking the
 * parsed syntax tree. Expand Selection saves the current selection on a stack and maps the
 * selection ends to tree nodes. It then picks a larger pair of nodes by trying, in turn, enclosing
 * regions, a single node, sibling runs, non-sibling ancestors and attached support elements
 * (comments, doc comments, attributes). A chain of adjustment passes follows, and the node pair
 * becomes a text range, with word-level handling inside XML doc comments and paragraph-level
 * handling inside HTML text. Reduce Selection pops that stack, and any caret move the plugin did
 * not cause throws the stack away; the two include commands move one end of the selection to the
 * start of a preceding element or the end of a following one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using Action = DevExpress.CodeRush.Core.Action;
using System.ComponentModel.Design;
using DevExpress.ZenmeRix.Localization;

namespace CR_AdvancedSelections
{
    /// <summary>
    /// Holds two pieces of state across commands: the undo stack of saved selections and a flag
    /// that marks selection changes made by the expand command itself.
    /// </summary>
    public class AdvancedSelectionsPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private DevExpress.CodeRush.Core.Action cmdSelectionExpand;
        private DevExpress.CodeRush.Core.Action cmdSelectionReduce;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// True only while cmdSelectionExpand_Execute runs, so the CaretMoved handler can tell the
        /// plugin's own selection changes from user moves and keep the selection history intact.
        /// </summary>
        private bool _ChangingSelectionInternally = false;

        private DevExpress.CodeRush.Core.Action actSelectionIncludePreviousElement;
        private DevExpress.CodeRush.Core.Action actSelectionIncludeNextElement;

        /// <summary>
        /// Direction for the blank-line search that finds text paragraph bounds: Up decrements the
        /// line number and Down increments it.
        /// </summary>
        private enum LineMoveDirection
        {
            Up,
            Down
        }

        /// <summary>
        /// The order matters: InitializeComponent creates the action fields, and
        /// LoadUserInterfaceText dereferences them, so swapping these two calls would fail on null
        /// fields.
        /// </summary>
        public AdvancedSelectionsPlugIn(IContainer aContainer)
        {
            aContainer.Add(this);
            InitializeComponent();
            LoadUserInterfaceText();
        }

        /// <summary>
        /// Unlike the container constructor, this one skips LoadUserInterfaceText, so the actions
        /// keep the literal texts assigned in InitializeComponent.
        /// </summary>
        public AdvancedSelectionsPlugIn()
        {
            // Required by Windows Designer
            InitializeComponent();
        }

        /// <summary>
        /// Overwrites each action's button text and description with the result of Loc.GetString,
        /// passing the same English wording that InitializeComponent assigned as the second
        /// argument.
        /// </summary>
        private void LoadUserInterfaceText()
        {
           
            cmdSelectionExpand.ButtonText = DevExpress.ZenmeRix.Localization.Loc.GetString(433, "Expand Selection");
            cmdSelectionExpand.Description = DevExpress.ZenmeRix.Localization.Loc.GetString(434, "Expands selected text to the next contiguous selection of code that contains the current selection.");
            cmdSelectionReduce.ButtonText = DevExpress.ZenmeRix.Localization.Loc.GetString(435, "Reduce Selection");
            cmdSelectionReduce.Description = DevExpress.ZenmeRix.Localization.Loc.GetString(436, "Reduces selected text to a smaller logical selection inside the current selection.");
            actSelectionIncludePreviousElement.ButtonText = DevExpress.ZenmeRix.Localization.Loc.GetString(437, "Expand Selection to Previous Element");
            actSelectionIncludePreviousElement.Description = DevExpress.ZenmeRix.Localization.Loc.GetString(438, "Expands the selection to include the beginning of the previous language element (either a prior sibling or a parent to the node at the top of the selection).");
            actSelectionIncludeNextElement.ButtonText = DevExpress.ZenmeRix.Localization.Loc.GetString(439, "Expand Selection to Next Element.");
            actSelectionIncludeNextElement.Description = DevExpress.ZenmeRix.Localization.Loc.GetString(440, "Expands the selection to include the end of the next language element (either a subsequent sibling or a parent to the node at the bottom of the selection).");
        }

        /// <summary>
        /// Adds nothing to the base initialization; every event handler is attached in
        /// InitializeComponent instead.
        /// </summary>
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AdvancedSelectionsPlugIn));
            cmdSelectionExpand = new DevExpress.CodeRush.Core.Action(components);
            cmdSelectionReduce = new DevExpress.CodeRush.Core.Action(components);
            actSelectionIncludePreviousElement = new DevExpress.CodeRush.Core.Action(components);
            actSelectionIncludeNextElement = new DevExpress.CodeRush.Core.Action(components);
            ((System.ComponentModel.ISupportInitialize)(cmdSelectionExpand)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(cmdSelectionReduce)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(actSelectionIncludePreviousElement)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(actSelectionIncludeNextElement)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // cmdSelectionExpand
            // 
            this.cmdSelectionExpand.ActionName = "SelectionExpand";
            this.cmdSelectionExpand.ButtonText = "Expand Selection";
            this.cmdSelectionExpand.Description = @"Expands selected text to the next contiguous selection of code that contains the current selection.";
            this.cmdSelectionExpand.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.cmdSelectionExpand.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.cmdSelectionExpand_Execute);
            // 
            // cmdSelectionReduce
            // 
            this.cmdSelectionReduce.ActionName = "SelectionReduce";
            this.cmdSelectionReduce.ButtonText = "Reduce Selection";
            this.cmdSelectionReduce.Description = @"Reduces selected text to a smaller logical selection inside the current selection.";
            this.cmdSelectionReduce.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.cmdSelectionReduce.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.cmdSelectionReduce_Execute);
            // 
            // actSelectionIncludePreviousElement
            // 
            this.actSelectionIncludePreviousElement.ActionName = "SelectionIncludePreviousElement";
            this.actSelectionIncludePreviousElement.ButtonText = "Expand Selection to Previous Element";
            this.actSelectionIncludePreviousElement.Description = @"Expands the selection to include the beginning of the previous language element (either a prior sibling or a parent to the node at the top of the selection).";
            this.actSelectionIncludePreviousElement.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.actSelectionIncludePreviousElement.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actSelectionIncludePreviousElement_Execute);
            // 
            // actSelectionIncludeNextElement
            // 
            this.actSelectionIncludeNextElement.ActionName = "SelectionIncludeNextElement";
            this.actSelectionIncludeNextElement.ButtonText = "Expand Selection to Next Element.";
            this.actSelectionIncludeNextElement.Description = @"Expands the selection to include the end of the next language element (either a subsequent sibling or a parent to the node at the bottom of the selection).";
            this.actSelectionIncludeNextElement.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.actSelectionIncludeNextElement.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actSelectionIncludeNextElement_Execute);
            // 
            // AdvancedSelectionsPlugIn
            // 
            this.CaretMoved += new DevExpress.CodeRush.Core.CaretMovedEventHandler(this.AdvancedSelectionsPlugIn_CaretMoved);
            ((System.ComponentModel.ISupportInitialize)(cmdSelectionExpand)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(cmdSelectionReduce)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(actSelectionIncludePreviousElement)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(actSelectionIncludeNextElement)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion
        #region Dispose
        /// <summary>
        /// The container disposed here is the one all four actions were created with in
        /// InitializeComponent, so disposing it releases them too.
        /// </summary>
        protected override void Dispose(bool aDisposing)
        {
            if (aDisposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(aDisposing);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Decides whether a node counts as the same kind as aTypeToMatch, which the sibling-run
        /// searches use to tell where a run of similar elements ends.
        /// </summary>
        private bool TypesMatch(LanguageElementType aTypeToMatch, LanguageElement aLanguageElement)
        {
            if (aLanguageElement.ElementType == aTypeToMatch)
                return true;

            // XML prologues and XML elements count as one kind in both directions, so a prologue
            // and the elements after it can join one run.
            if (aTypeToMatch == LanguageElementType.XmlPrologue && aLanguageElement.ElementType == LanguageElementType.XmlElement)
                return true;

            if (aTypeToMatch == LanguageElementType.XmlElement && aLanguageElement.ElementType == LanguageElementType.XmlPrologue)
                return true;

            // Unless comments themselves are being matched, a comment or doc comment never
            // matches, so a comment between two members ends a run of similar members.
            if (aTypeToMatch != LanguageElementType.Comment && aTypeToMatch != LanguageElementType.XmlDocComment)
            {
                if (aLanguageElement.ElementType == LanguageElementType.Comment || aLanguageElement.ElementType == LanguageElementType.XmlDocComment)
                    return false;
            }

            // A node that continues an earlier one (CompletesPrevious) can also match through the
            // node FirstCompletedNode returns for it, so a chain tail counts as the same kind as
            // its head.
            if (aLanguageElement.CompletesPrevious)
            {
                LanguageElement lFirstCompletedNode = FirstCompletedNode(aLanguageElement, false);
                if (lFirstCompletedNode != null)
                {
                    if (lFirstCompletedNode.ElementType == aTypeToMatch)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns false only when element is a plain comment or doc comment and lNodeToMatch is
        /// not of that same comment kind; every other pairing passes.
        /// </summary>
        private bool XmlCommentMatch(LanguageElement lNodeToMatch, LanguageElement element)
        {
            if (lNodeToMatch.ElementType != LanguageElementType.Comment && element.ElementType == LanguageElementType.Comment)
                return false;

            if (lNodeToMatch.ElementType != LanguageElementType.XmlDocComment && element.ElementType == LanguageElementType.XmlDocComment)
                return false;

            return true;

        }

        /// <summary>
        /// Returns the last link of the continuation chain that starts at stopNode by following
        /// NextCodeSibling while each sibling continues the previous one. For example, from a try
        /// node followed by catch and finally it returns the finally. A node with no continuing
        /// sibling is returned as is, and null gives null.
        /// </summary>
        private LanguageElement LastCompletedNode(LanguageElement stopNode)
        {
            if (stopNode == null)
                return null;

            LanguageElement lTestNode = stopNode.NextCodeSibling;
            if (lTestNode != null)
            {
                while (lTestNode.CompletesPrevious)
                {
                    stopNode = lTestNode;
                    lTestNode = stopNode.NextCodeSibling;
                    if (lTestNode == null)
                        break;
                }
            }

            return stopNode;
        }

        /// <summary>
        /// Walks PreviousCodeSibling back to the head of a continuation chain. When
        /// doNotChangeStartNode is false an Else start node is returned immediately, so an else is
        /// not pulled back to its if; with true the Else is walked back like any other continuing
        /// node. The result is null when a continuing node has no previous code sibling.
        /// </summary>
        private LanguageElement FirstCompletedNode(LanguageElement startNode, bool doNotChangeStartNode)
        {
            if (startNode == null)
                return null;

            if (!doNotChangeStartNode)
                if (startNode is Else)
                    return startNode;

            while (startNode != null && startNode.CompletesPrevious)
            {
                startNode = startNode.PreviousCodeSibling;
            }

            return startNode;
        }

        /// <summary>
        /// Returns the earliest sibling in the run of same-kind siblings that ends at startNode.
        /// The start is first moved to its chain head, and each step back lands on a chain head, so
        /// whole if/else or try/catch chains are crossed at once.
        /// </summary>
        private LanguageElement FirstSimilarSibling(LanguageElement startNode)
        {
            if (startNode == null)
                return null;

            if (startNode.CompletesPrevious)
                startNode = FirstCompletedNode(startNode, false);

            if (startNode == null)
                return null;

            RegionDirective parentRegion = startNode.ParentRegion;
            LanguageElementType startNodeElementType = startNode.ElementType;

            LanguageElement testNode = startNode;
            LanguageElement returnNode = startNode;

            while (testNode != null && TypesMatch(startNodeElementType, testNode))
            {
                returnNode = testNode;
                // Comment runs step through every sibling with PreviousSibling, while other kinds
                // step with PreviousCodeSibling.
                if (startNodeElementType == LanguageElementType.Comment)
                {
                    testNode = testNode.PreviousSibling;
                }
                else
                    testNode = testNode.PreviousCodeSibling;

                if (testNode != null)
                    if (testNode.CompletesPrevious)
                        testNode = FirstCompletedNode(testNode, false);

                // When the start lies inside a region, a candidate outside that region's range
                // ends the walk, so the run never crosses a region directive.
                if (parentRegion != null && testNode != null)
                {
                    if (!parentRegion.Contains(testNode.Range))
                        testNode = null;
                }
            }

            return returnNode;
        }

        /// <summary>
        /// Mirror of FirstSimilarSibling that finds the last sibling of the run beginning at
        /// startNode. The loop cursor is the local named xmlPrologue, and firstCompletedNode holds
        /// the head of the cursor's chain, which is what gets type-tested.
        /// </summary>
        private LanguageElement LastSimilarSibling(LanguageElement startNode)
        {
            if (startNode == null)
                return null;

            LanguageElement originalStartNode = startNode;

            if (startNode.CompletesPrevious)
                startNode = FirstCompletedNode(startNode, false);

            if (startNode == null)
                return null;


            RegionDirective parentRegion = startNode.ParentRegion;
            LanguageElementType startNodeElementType = startNode.ElementType;

            LanguageElement testNode = startNode;
            LanguageElement firstCompletedNode = testNode;
            LanguageElement xmlPrologue = originalStartNode;
            // The result starts as the unnormalized original node, so when the loop never
            // advances, the caller gets back exactly the node it passed in, even if that node
            // continues a chain.
            LanguageElement returnNode = originalStartNode;

            while (xmlPrologue != null && firstCompletedNode != null && TypesMatch(startNodeElementType, firstCompletedNode))
            {
                returnNode = xmlPrologue;
                if (startNodeElementType == LanguageElementType.Comment)
                {
                    xmlPrologue = xmlPrologue.NextSibling;
                }
                else
                {
                    xmlPrologue = xmlPrologue.NextCodeSibling;
                }
                // After each step the cursor jumps to the end of its chain while the type test
                // uses the chain head, so the recorded stop is the last link of a whole chain such
                // as the finally of a try statement.
                xmlPrologue = LastCompletedNode(xmlPrologue);
                firstCompletedNode = FirstCompletedNode(xmlPrologue, false);

                if (xmlPrologue != null)
                {
                    if (parentRegion != null && !parentRegion.Contains(xmlPrologue.Range))
                        xmlPrologue = null;
                }
            }

            return returnNode;
        }

        /// <summary>
        /// True only when stepping NextSibling from startNode reaches stopNode and every node on
        /// the way, stopNode included, matches aType. If stopNode is not a later sibling, the walk
        /// runs out at null and the result is false; a null argument also gives false.
        /// </summary>
        private bool RangeMatchesType(LanguageElement startNode, LanguageElement stopNode, LanguageElementType aType)
        {
            if (startNode == null || stopNode == null)
                return false;

            while (startNode != stopNode && startNode != null && TypesMatch(aType, startNode))
            {
                startNode = startNode.NextSibling;
            }
            return (startNode == stopNode && TypesMatch(aType, stopNode));
        }

        private bool IsComment(LanguageElement aNode)
        {
            if (aNode == null)
                return false;

            return (aNode.ElementType == LanguageElementType.Comment || aNode.ElementType == LanguageElementType.XmlDocComment);
        }

        /// <summary>
        /// Tests whether the selected siblings form one kind. When the first node is a comment and
        /// the plain test fails, the test is repeated from the first code sibling after it, using
        /// that sibling's type, so a leading comment above a run of fields still counts as similar.
        /// startNode is dereferenced without a null check, so callers must pass a node.
        /// </summary>
        protected bool ChildNodesInRangeAreSimilar(LanguageElement startNode, LanguageElement stopNode)
        {
            LanguageElementType aType = startNode.ElementType;
            if (RangeMatchesType(startNode, stopNode, aType))
                return true;

            if (IsComment(startNode))
            {
                LanguageElement lNextNode = startNode.NextCodeSibling;
                if (lNextNode != null)
                {
                    LanguageElementType bType = lNextNode.ElementType;
                    if (bType != aType)
                        if (RangeMatchesType(lNextNode, stopNode, bType))
                            return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Finds the next larger node pair when the selection resolves to a single node. The first
        /// group of branches returns as soon as a rule applies. Later steps widen to attached
        /// support elements, the owning member, the whole initializer, and finally a sibling run.
        /// Results go out through the ref parameters, which may already hold values from earlier
        /// steps when a branch falls through.
        /// </summary>
        private void ExpandSelectionAroundNode(LanguageElement aNode, ref LanguageElement newStartNode, ref LanguageElement newStopNode)
        {
            if (aNode != null)
            {
                // The node sits inside its parent's qualifier chain, so an expression node is
                // expanded from itself to the element its GetEndElement returns, covering the rest
                // of the qualified chain in one step.
                if (aNode.Parent is IHasQualifier && CanBeReached(aNode.Parent as IHasQualifier, aNode))
                {
                    Expression expr = aNode as Expression;
                    if (expr != null)
                    {
                        newStartNode = expr;
                        newStopNode = expr.GetEndElement();
                        return;
                    }
                }
                else if (aNode is IHasQualifier && (aNode as IHasQualifier).Qualifier != null)
                {
                    Expression expr = aNode as Expression;
                    if (expr != null && !expr.MatchesSelection())
                    {
                        newStartNode = expr.GetStartElement();
                        newStopNode = expr;
                        return;
                    }
                }
                else if (aNode is TextString)
                {
                    LanguageElement textNode = CodeRush.Source.GetNodeAt(aNode.Range.Start);
                    newStartNode = textNode;
                    newStopNode = textNode;
                    return;
                }
                else if (aNode.ContainsSelection() && !aNode.MatchesSelection())
                {
                    if (aNode is IHasQualifier)
                    {
                        LanguageElement qualifier = (aNode as IHasQualifier).Qualifier;
                        if (qualifier != null)
                        {
                            newStartNode = qualifier;
                            newStopNode = aNode;
                            return;
                        }
                    }

                    newStartNode = aNode;
                    newStopNode = aNode;
                    return;
                }
                else if (aNode is Comment && aNode.MatchesSelection())
                {
                    Comment comment = (Comment)aNode;
                    if (comment.CommentType == CommentType.Normal && (comment.NextConnectedComment != null || comment.PreviousConnectedComment != null))
                    {
                        newStartNode = comment;
                        newStopNode = comment;
                        Comment lTestNode;

                        lTestNode = comment;
                        while (lTestNode.PreviousConnectedComment != null)
                        {
                            lTestNode = lTestNode.PreviousConnectedComment;
                            newStartNode = lTestNode;
                        }

                        lTestNode = comment;
                        while (lTestNode.NextConnectedComment != null)
                        {
                            lTestNode = lTestNode.NextConnectedComment;
                            newStopNode = lTestNode;
                        }
                        return;
                    }
                }
                else if (aNode is DevExpress.CodeRush.StructuralParser.Attribute && aNode.MatchesSelection())
                {
                    newStartNode = FirstCompletedNode(aNode.Parent, false);
                    newStopNode = newStartNode;
                    return;
                }

                // When the node continues a chain, or its next code sibling continues it (the node
                // is a chain head such as an if with an else), the whole chain is selected.
                // Passing true makes an Else walk back to its if.
                LanguageElement completedNode = null;
                if (aNode.CompletesPrevious)
                    completedNode = aNode as LanguageElement;
                else
                {
                    LanguageElement lTestNode = aNode.NextCodeSibling;
                    if (lTestNode != null)
                        if (lTestNode.CompletesPrevious)
                            completedNode = lTestNode;

                }
                if (completedNode != null)
                {
                    newStartNode = FirstCompletedNode(completedNode, true);
                    newStopNode = LastCompletedNode(completedNode);
                    return;
                }
            }
            // For code elements, GetFullRangeNodes widens to attached comments, doc comment and
            // attributes; the result is used only when it differs from the bare element.
            if (aNode is CodeElement)
            {
                GetFullRangeNodes((CodeElement)aNode, out newStartNode, out newStopNode);
                if (aNode != newStartNode || aNode != newStopNode)
                    return;
            }
            // For a comment, doc comment or attribute attached to a code element, the run of
            // adjacent support elements with the same target is tried first. When that run is only
            // this node, the target's full range is used.
            if (aNode is SupportElement)
            {
                LanguageElement lTargetNode = ((SupportElement)aNode).TargetNode;
                if (lTargetNode != null)
                    if (lTargetNode is CodeElement)
                    {
                        IncreaseSelectionAroundSupportElements((SupportElement)aNode, lTargetNode, out newStartNode, out newStopNode);
                        if (newStartNode != newStopNode)
                            return;

                        GetFullRangeNodes((CodeElement)lTargetNode, out newStartNode, out newStopNode);
                        if (aNode != newStartNode || aNode != newStopNode)
                            return;
                    }
            }
            // A type reference that names a member's type grows straight to the member.
            if (aNode is TypeReferenceExpression && aNode.Parent is Member)
            {
                newStartNode = aNode.Parent;
                newStopNode = aNode.Parent;
                return;
            }
            // When an earlier step selected the expression of an initializer, the whole
            // InitializedValue is selected instead, so the next expansion takes the initializer as
            // one unit.
            if (aNode != null && aNode.Parent is InitializedValue)
            {
                InitializedValue lInitializedValue = (InitializedValue)aNode.Parent;
                Expression lInitializedValueExpression = lInitializedValue.Expression;
                if (lInitializedValueExpression == newStartNode || lInitializedValueExpression == newStopNode)
                {
                    newStartNode = lInitializedValue;
                    newStopNode = lInitializedValue;
                    return;
                }
            }
            // Fallback when no special rule applied: grow to the surrounding run of similar
            // siblings, or beyond, using the node as both ends.
            IncreaseSiblingExpansion(aNode, aNode, ref newStartNode, ref newStopNode);
        }

        /// <summary>
        /// Walks siblings in one direction while they are support elements aimed at the same target
        /// and returns the farthest one reached. If element itself does not target target, element
        /// is returned unchanged, and null in either argument gives null.
        /// </summary>
        private SupportElement GetSupportElement(SupportElement element, LanguageElement target, bool previous)
        {
            if (element == null || target == null)
                return null;

            var supportElement = element;
            while (element != null && element.TargetNode == target)
            {
                supportElement = element;
                if (previous)
                    element = supportElement.PreviousSibling as SupportElement;
                else
                    element = supportElement.NextSibling as SupportElement;
            }
            return supportElement;
        }

        /// <summary>
        /// Produces the span of contiguous support elements sharing one target, for example several
        /// attribute sections plus a comment above a method. A lone support element yields start
        /// equal to stop, which the caller reads as no growth.
        /// </summary>
        private void IncreaseSelectionAroundSupportElements(SupportElement element, LanguageElement target, out LanguageElement newStart, out LanguageElement newStop)
        {
            newStart = element;
            newStop = element;

            if (element == null || target == null)
                return;

            newStart = GetSupportElement(element, target, true);
            newStop = GetSupportElement(element, target, false);
        }

        /// <summary>
        /// True when target appears in element's qualifier chain, starting at element's own
        /// qualifier, so element itself never matches. The walk ends at the first qualifier that
        /// does not implement IHasQualifier. For example, if element's qualifier is Q1 and Q1's
        /// qualifier is Q2, the result is true for Q1 or Q2 and false for element.
        /// </summary>
        private bool CanBeReached(IHasQualifier element, LanguageElement target)
        {
            if (element == null || target == null)
                return false;

            IHasQualifier qualifier = element.Qualifier as IHasQualifier;
            while (qualifier != null)
            {
                if (qualifier == target)
                    return true;
                qualifier = qualifier.Qualifier as IHasQualifier;
            }

            return false;
        }

        /// <summary>
        /// Handles selections whose ends fall on different, non-sibling nodes. The checks run in
        /// order: start is tested with Parents against stop, then stop against start, and only if
        /// both fail does the source service pick a sibling pair for the two nodes.
        /// </summary>
        private void ExpandSelectionAroundNonSiblings(LanguageElement startNode, LanguageElement stopNode, ref LanguageElement newStartNode, ref LanguageElement newStopNode)
        {
            // In this case the start node alone is expanded, as if it were the whole selection.
            if (startNode.Parents(stopNode))
            {
                ExpandSelectionAroundNode(startNode, ref newStartNode, ref newStopNode);
                return;
            }

            if (stopNode.Parents(startNode))
            {
                // Both ends are qualified expressions and start lies in stop's qualifier chain.
                // When stop is itself inside its parent's chain, the range runs from start to
                // start's end element, but only if that actually moves the end. Otherwise, if
                // start has a qualifier, the range runs from start's start element to stop's end
                // element.
                if (startNode is IHasQualifier && stopNode is IHasQualifier && CanBeReached(stopNode as IHasQualifier, startNode))
                {
                    if (stopNode.Parent is IHasQualifier && CanBeReached(stopNode.Parent as IHasQualifier, stopNode))
                    {
                        newStartNode = startNode;
                        newStopNode = (startNode as Expression).GetEndElement();
                        if (newStopNode != startNode)
                            return;
                    }
                    else if ((startNode as IHasQualifier).Qualifier != null)
                    {
                        if (startNode is Expression)
                            newStartNode = ((Expression)startNode).GetStartElement();
                        else
                            newStartNode = startNode;

                        if (stopNode is Expression)
                            newStopNode = ((Expression)stopNode).GetEndElement();
                        else
                            newStopNode = stopNode;

                        return;
                    }
                }


                // When the selection sits strictly inside stop, stop is selected first; otherwise
                // the sibling run around stop is used.
                if (stopNode.ContainsSelection() && !stopNode.MatchesSelection())
                {
                    newStartNode = stopNode;
                    newStopNode = stopNode;
                    return;
                }
                else
                    IncreaseSiblingExpansion(stopNode, stopNode, ref newStartNode, ref newStopNode);
            }
            else
                CodeRush.Source.GetParentsThatAreSiblings(startNode, stopNode, out newStartNode, out newStopNode);
        }

        /// <summary>
        /// Grows a node pair by escalating levels. It first tries the run of similar siblings
        /// around the pair. If that adds nothing, it tries all siblings, then the parent when the
        /// start is a detail node, and then the parent's whole continuation chain. A final check
        /// merges generic type arguments into their owning type reference.
        /// </summary>
        private void IncreaseSiblingExpansion(LanguageElement startNode, LanguageElement stopNode, ref LanguageElement newStartNode, ref LanguageElement newStopNode)
        {
            LanguageElement lTransitionNode = null;
            CodeElement lNewStartCodeNode;
            // When the start is a comment followed inside the range by a code sibling, the similar
            // run of that code sibling is used if it starts before the comment. Otherwise a
            // leading comment would cut the run short at itself.
            if (IsComment(startNode))
            {
                LanguageElement lNextNode = startNode.NextCodeSibling;
                if (lNextNode != null)
                {
                    if (lNextNode == stopNode || lNextNode.EndsBefore(stopNode))
                    {
                        LanguageElement theSiblingBefore = FirstSimilarSibling(lNextNode);
                        if (theSiblingBefore != null)
                            if (theSiblingBefore.StartsBefore(startNode))
                                lTransitionNode = theSiblingBefore;
                    }
                }
            }
            if (lTransitionNode == null)
                newStartNode = FirstSimilarSibling(startNode);
            else
                newStartNode = lTransitionNode;

            // When the new start is a code element with a doc comment or attached comments, the
            // start widens to include them, limited to the parent region's range.
            // SourceRange.Empty means no limit.
            lNewStartCodeNode = newStartNode as CodeElement;
            if (HasSupportElements(lNewStartCodeNode))
            {
                LanguageElement lNewFullRangedStartNode;
                LanguageElement lNewFullRangedStopNode;
                var parentRegion = lNewStartCodeNode.ParentRegion;
                GetFullRangeNodesInRange(lNewStartCodeNode, parentRegion == null ? SourceRange.Empty : parentRegion.Range, out lNewFullRangedStartNode, out lNewFullRangedStopNode);
                if (newStartNode != lNewFullRangedStartNode)
                    newStartNode = lNewFullRangedStartNode;
            }

            newStopNode = LastSimilarSibling(stopNode);

            // Nothing grew from the sibling run. For example, a selection covering all three
            // fields of a class that has only fields gets the same pair back, falls past
            // FirstSibling/LastSibling, and ends at the class's chain.
            if (newStartNode == startNode && newStopNode == stopNode)
            {
                newStartNode = startNode.FirstSibling;
                newStopNode = stopNode.LastSibling;
                if (newStartNode == startNode && newStopNode == stopNode)
                {
                    if (startNode.IsDetailNode)
                    {
                        newStartNode = startNode.Parent;
                        newStopNode = stopNode.Parent;
                    }
                    if (newStartNode == startNode && newStopNode == stopNode)
                    {
                        // A parent with an empty range is skipped, so the pair never collapses
                        // onto a node that occupies no text.
                        LanguageElement lStopNodeParent = stopNode.Parent;
                        if (lStopNodeParent != null)
                            if (!lStopNodeParent.Range.IsEmpty)
                            {
                                newStartNode = FirstCompletedNode(stopNode.Parent, false);
                                newStopNode = LastCompletedNode(newStartNode);
                            }
                    }
                }
            }
                        
            // When the new ends are exactly the first and last type arguments of one generic type
            // reference with two or more arguments, the whole reference is selected instead. For
            // example, with both arguments of Dictionary<string, int> selected, the result is the
            // full Dictionary<string, int>. With a single argument this merge is not applied.
            if (newStartNode is TypeReferenceExpression && newStopNode is TypeReferenceExpression && newStartNode.Parent == newStopNode.Parent
                 && newStartNode.Parent is TypeReferenceExpression)
            {
                TypeReferenceExpression parentRef = (TypeReferenceExpression)newStartNode.Parent;
                int count = parentRef.TypeArguments.Count;
                if (count > 1)
                {
                    TypeReferenceExpression firstChild = parentRef.TypeArguments[0];
                    TypeReferenceExpression lastChild = parentRef.TypeArguments[count - 1];
                    if (firstChild == newStartNode && lastChild == newStopNode)
                    {
                        newStartNode = newStopNode = newStartNode.Parent;
                    }
                }
            }          
        }

        /// <summary>
        /// Makes the proposed range cover the old one. A single new node whose range strictly
        /// encloses the original selection is accepted at once. Otherwise DefineNewStartStopNodes
        /// climbs until the start begins at or before the old start and the stop ends at or after
        /// the old stop, for at most 1000 rounds.
        /// </summary>
        private void MakeSureExpandedNodesReallyExpandSelection(SourceRange selectionRange, LanguageElement startNode, LanguageElement stopNode, ref LanguageElement newStartNode, ref LanguageElement newStopNode)
        {
            if (newStartNode == null || newStopNode == null)
                return;

            if (startNode == stopNode && newStartNode == newStopNode)
            {
                SourceRange newRange = newStartNode.Range;
                if (newRange.Start < selectionRange.Start && newRange.End > selectionRange.End)
                    return;
            }

            int n = 0;
            bool bNewStartIsInvalid = !IsNewStartNodeValid(newStartNode, startNode);
            bool bNewEndIsInvalid = !IsNewEndNodeValid(newStopNode, stopNode);
            while ((bNewStartIsInvalid || bNewEndIsInvalid) && n < 1000)
            {
                DefineNewStartStopNodes(ref newStartNode, ref newStopNode);
                n = n + 1;
                bNewStartIsInvalid = !IsNewStartNodeValid(newStartNode, startNode);
                bNewEndIsInvalid = !IsNewEndNodeValid(newStopNode, stopNode);
            }
        }

        /// <summary>
        /// Sharing the old start point counts as valid except for a region directive, so a region
        /// that starts exactly where the selection starts makes the loop climb further.
        /// </summary>
        private bool IsNewStartNodeValid(LanguageElement newStartNode, LanguageElement startNode)
        {
            if (newStartNode == null)
                return false;

            if (newStartNode.SameStartPoint(startNode) && !(newStartNode is RegionDirective))
                return true;

            return newStartNode.StartsBefore(startNode); ;
        }

        /// <summary>
        /// The new stop is valid when it ends where the old stop ends or later.
        /// </summary>
        private bool IsNewEndNodeValid(LanguageElement newStopNode, LanguageElement stopNode)
        {
            if (newStopNode == null)
                return false;

            if (newStopNode.SameEndPoint(stopNode))
                return true;

            return newStopNode.EndsAfter(stopNode);
        }

        /// <summary>
        /// Climbs one level. A region endpoint is replaced by the node found at the region's top or
        /// bottom. Any other start moves to the chain head of its parent, and the stop becomes the
        /// end of that new start's chain, so the pair collapses onto one chain.
        /// </summary>
        private void DefineNewStartStopNodes(ref LanguageElement newStartNode, ref LanguageElement newStopNode)
        {
            if (newStartNode is RegionDirective)
                newStartNode = CodeRush.Source.GetNodeAt(((RegionDirective)newStartNode).Range.Top);
            else
                newStartNode = FirstCompletedNode(newStartNode.Parent, false);

            if (newStopNode is RegionDirective)
                newStopNode = CodeRush.Source.GetNodeAt(((RegionDirective)newStopNode).Range.Bottom);
            else
                newStopNode = LastCompletedNode(newStartNode);
        }

        /// <summary>
        /// Handles selections whose ends are siblings. If they already span every sibling, the
        /// parent chain is taken. Otherwise the code tries attached support elements still outside
        /// the selection, then a run of similar siblings, and finally all siblings.
        /// </summary>
        private void ExpandSelectionAroundSiblings(LanguageElement startNode, LanguageElement stopNode, ref LanguageElement newStartNode, ref LanguageElement newStopNode)
        {
            if (startNode.FirstSibling == startNode && stopNode.LastSibling == stopNode)
            {
                newStartNode = FirstCompletedNode(startNode.Parent, false);
                newStopNode = LastCompletedNode(newStartNode);
                return;
            }

            if (CanExpandSelectionArroundCodeElement(startNode, stopNode))
                ExpandSelectionArroundCodeElement(startNode, stopNode, ref newStartNode, ref newStopNode);
            else if (ChildNodesInRangeAreSimilar(startNode, stopNode))
            {
                IncreaseSiblingExpansion(startNode, stopNode, ref newStartNode, ref newStopNode);
            }
            else
            {
                // For mixed siblings inside a region, the siblings just inside the region's start
                // and end are used, so the selection grows to the region's contents and not past
                // it.
                RegionDirective region = stopNode.ParentRegion;
                if (region == null)
                {
                    newStartNode = stopNode.FirstSibling;
                    newStopNode = stopNode.LastSibling;
                }
                else
                {
                    newStartNode = stopNode.GetSiblingAfter(region.Range.Start.Line, region.Range.Start.Offset);
                    newStopNode = stopNode.GetSiblingBefore(region.Range.End.Line, region.Range.End.Offset);
                }
            }
        }

        /// <summary>
        /// Picks the code element behind the pair and widens to its attached support elements,
        /// counting only those inside its parent region when it has one.
        /// </summary>
        private void ExpandSelectionArroundCodeElement(LanguageElement startNode, LanguageElement stopNode, ref LanguageElement newStartNode, ref LanguageElement newStopNode)
        {
            CodeElement codeElement = GetCodeElement(startNode, stopNode);

            if (codeElement == null)
                return;

            RegionDirective parentRegion = codeElement.ParentRegion;

            if (parentRegion != null)
                GetFullRangeNodesInRange(codeElement, parentRegion.Range, out newStartNode, out newStopNode);
            else
                GetFullRangeNodesInRange(codeElement, SourceRange.Empty, out newStartNode, out newStopNode);
        }

        /// <summary>
        /// Climbs from testNode to its highest ancestor that neither starts before startNode nor
        /// ends after endNode. The result is the largest node still within the selected nodes'
        /// span; with no parent, testNode is returned.
        /// </summary>
        private LanguageElement GetParentInRange(LanguageElement testNode, LanguageElement startNode, LanguageElement endNode)
        {
            if (testNode == null)
                return null;

            LanguageElement lParent = testNode.Parent;
            while (lParent != null && !(lParent.StartsBefore(startNode) || lParent.EndsAfter(endNode)))
            {
                testNode = lParent;
                lParent = lParent.Parent;
            }

            return testNode;
        }

        private void CorrectNodesWithSelectedStopNode(TextViewSelection textSelection, ref LanguageElement startNode, ref LanguageElement stopNode)
        {
            //
            // If an Expression node with the selection start is whitespace before a new statement (start of an Expression node), the end of the Expression is stop node.
            // Must move the "stop node" to the "start node".

            if (startNode == null || stopNode == null)
                return;
            // All three conditions must hold: the selection equals the stop node's range exactly,
            // the stop node continues a chain, and the start node is its immediate previous code
            // sibling.
            if (textSelection.LogicalRange != stopNode.Range || !stopNode.CompletesPrevious || stopNode.PreviousCodeSibling != startNode)
                return;
            startNode = stopNode;
        }

        /// <summary>
        /// Maps the logical selection's start and end to tree nodes and normalizes them. A null or
        /// non-existent selection yields two nulls, which ExpandSelection treats as a caret with no
        /// selection.
        /// </summary>
        private void GetNodesInSelection(TextViewSelection textSelection, out LanguageElement startNode, out LanguageElement stopNode)
        {
            startNode = null;
            stopNode = null;

            if (textSelection == null)
                return;
            if (!textSelection.Exists)
            {
                startNode = null;
                stopNode = null;
                return;
            }

            SourcePoint startPoint = textSelection.LogicalRange.Start;
            SourcePoint stopPoint = textSelection.LogicalRange.End;
            startNode = CodeRush.Source.GetNodeAt(startPoint.Line, startPoint.Offset);
            stopNode = CodeRush.Source.GetNodeAt(stopPoint.Line, stopPoint.Offset);

            CorrectNodesWithSelectedStopNode(textSelection, ref startNode, ref stopNode);

            // Qualified pairs where stop is tested with Parents against start return here, before
            // the region and ancestor adjustments can move them off the qualifier chain.
            if (startNode is IHasQualifier && stopNode is IHasQualifier && stopNode.Parents(startNode))
                return;


            // When the node at an endpoint contains the region directive found at that point, the
            // region itself becomes the endpoint, so selected region markers are treated as a
            // unit.
            RegionDirective startRegion = CodeRush.Source.GetRegionAt(startPoint.Line, startPoint.Offset);
            RegionDirective stopRegion = CodeRush.Source.GetRegionAt(stopPoint.Line, stopPoint.Offset);
            if (startRegion != null && startNode.Contains(startRegion.Range))
                startNode = startRegion;

            if (stopRegion != null && stopNode.Contains(stopRegion.Range))
                stopNode = stopRegion;

            // The stop climb uses the start node already updated on the line above, so both climbs
            // are bounded by the same pair.
            startNode = GetParentInRange(startNode, startNode, stopNode);
            stopNode = GetParentInRange(stopNode, startNode, stopNode);
                        
            if (startNode != null && stopNode != null)
            {
                // The stop climbs while it is deeper than the start and ends exactly where its
                // parent ends. For example, a closing element that shares its end with its block
                // gives way to the block.
                while (stopNode.Parent != null && stopNode.IsDeeperThan(startNode) && stopNode.SameEndPoint(stopNode.Parent))
                {
                    stopNode = stopNode.Parent;
                }
            }
        }

        /// <summary>
        /// Returns the outermost ancestor of elementType that starts at the same point as
        /// startNode. It is null when the nearest such ancestor starts elsewhere or none exists.
        /// The upward walk stops after 1000 steps.
        /// </summary>
        private LanguageElement GetParentWithMatchingStartPoint(LanguageElementType elementType, LanguageElement startNode)
        {
            LanguageElement candidate = startNode.GetParent(elementType);
            if (candidate != null)
            {
                if (!startNode.SameStartPoint(candidate))
                    return null;

                LanguageElement higherCandidate = candidate.GetParent(elementType);
                int stopCounter = 0;
                while (higherCandidate != null && startNode.SameStartPoint(higherCandidate) && stopCounter < 1000)
                {
                    candidate = higherCandidate;
                    higherCandidate = higherCandidate.GetParent(elementType);
                    stopCounter++;
                }
            }
            return candidate;
        }

        /// <summary>
        /// A lone, exactly selected element reference directly inside a markup extension expression
        /// grows to that expression.
        /// </summary>
        private void ExpandToMarkupExtensionExpresionIfAppropriate(ref LanguageElement startNode, ref LanguageElement stopNode)
        {
            if (startNode == null)
                return;

            if (stopNode == null)
                return;

            if (startNode != stopNode)
                return;

            ElementReferenceExpression ere = startNode as ElementReferenceExpression;
            if (ere == null || startNode.Parent == null ||
                startNode.Parent.ElementType != LanguageElementType.MarkupExtensionExpression)
                return;

            if (!ere.MatchesSelection())
                return;

            startNode = startNode.Parent;
            stopNode = startNode;
        }

        /// <summary>
        /// For a non-expression node, the pair becomes the outermost ancestor that begins at the
        /// same point. The types are tried in a fixed order: assignment, conditional expression,
        /// unary expression, member reference, conditional statement. The first type that yields an
        /// ancestor wins, and expressions are left unchanged.
        /// </summary>
        private void ExpandToAssignmentOrExpressionIfAppropriate(ref LanguageElement startNode, ref LanguageElement stopNode)
        {
            if (startNode == null)
                return;

            if (stopNode == null)
                return;

            if (startNode is Expression)
                return;

            LanguageElement candidate = GetParentWithMatchingStartPoint(LanguageElementType.Assignment, startNode);
            if (candidate == null)
            {
                candidate = GetParentWithMatchingStartPoint(LanguageElementType.ConditionalExpression, startNode);

                if (candidate == null)
                {
                    candidate = GetParentWithMatchingStartPoint(LanguageElementType.UnaryExpression, startNode);
                }

                if (candidate == null)
                {
                    candidate = GetParentWithMatchingStartPoint(LanguageElementType.MemberReferenceExpression, startNode);
                }

                if (candidate == null)
                {
                    candidate = GetParentWithMatchingStartPoint(LanguageElementType.ConditionalStatement, startNode);
                }

                if (candidate == null)
                    return;
            }

            startNode = candidate;
            stopNode = candidate;
        }

        /// <summary>
        /// A single qualified expression keeps its start, and its stop moves to its end element, so
        /// the whole chain after it is selected.
        /// </summary>
        private void ExpandToElementReferenceIfAppropriate(ref LanguageElement startNode, ref LanguageElement stopNode)
        {
            if (startNode == null)
                return;

            if (stopNode == null)
                return;

            if (startNode == stopNode)
                if (startNode is IHasQualifier && startNode is Expression)
                    stopNode = ((Expression)startNode).GetEndElement();

        }

        /// <summary>
        /// Turns the node pair into text points and applies the selection. Overrides run in a fixed
        /// order and a later one replaces an earlier one's points: region end, parameter list
        /// close, HTML attribute value, HTML paragraph, then XML doc comment text.
        /// </summary>
        private void SelectAppropriateRange(TextView view, LanguageElement start, LanguageElement end)
        {
            if (view == null || start == null || end == null)
                return;

            SourcePoint startPoint, endPoint;
            startPoint = start.Range.Start.Clone();
            endPoint = end.Range.End.Clone();

            if (end is RegionDirective)
            {
                endPoint = ((RegionDirective)end).Range.End.Clone();
            }

            if (start is IHasQualifier && end is IHasQualifier && CanBeReached(end as IHasQualifier, start))
            {
                endPoint = end.Range.End.Clone();
            }

            // When a child of a method selects through its last parameter (and the start is not
            // itself a parameter), the end moves to the close of the parameter parentheses.
            if (start.Parent is Method && end is Param && end.LastSibling == end && !(start is Param))
            {
                endPoint = ((Method)start.Parent).ParamCloseRange.End.Clone();
            }

            // Inside a single HTML attribute, a selection strictly within the value grows to
            // exactly the value before the whole attribute is selected.
            HtmlAttribute hta = start as HtmlAttribute;
            if (hta != null && start == end)
            {
                SourceRange attrValueRange = hta.ValueRange;
                SourceRange sel = view.Selection.LogicalRange;

                if (attrValueRange != sel && attrValueRange.Contains(sel))
                {
                    startPoint = attrValueRange.Start;
                    endPoint = attrValueRange.End;
                }
            }


            SourceRange newRange;
            if (ExpandForHtmlTextParagraph(view, start, end, out newRange))
            {
                if (!newRange.IsEmpty)
                {
                    startPoint = newRange.Start;
                    endPoint = newRange.End;
                }
            }

            if (ExpandSelectionInsideXMLDocComment(view, start, end, out newRange))
            {
                if (!newRange.IsEmpty)
                {
                    startPoint = newRange.Start;
                    endPoint = newRange.End;
                }
            }


            view.Selection.Set(startPoint, endPoint, true);
        }

        #region Expand Selection in Text Comment node

        /// <summary>
        /// Word expansion in doc comments applies only to one non-empty XmlText node inside an
        /// XmlDocComment with a single-line selection, and only when the node's text is non-empty
        /// after its leading line terminator is removed.
        /// </summary>
        private bool CanExpandSelectionInsideXMLDocComment(TextView view, LanguageElement start, LanguageElement end)
        {
            if (view == null || start != end)
                return false;

            XmlText node = start as XmlText;
            if (node == null || node.Range.IsEmpty)
                return false;

            if (node.GetParent(LanguageElementType.XmlDocComment) == null)
                return false;

            if (view.Selection.LogicalRange.LineCount > 1)
                return false;

            // The leading line terminator is removed before the text is tested.
            string nodeText = CodeRush.StrUtil.RemoveLeadingLineTerminator(node.Text);

            if (string.IsNullOrEmpty(nodeText))
                return false;

            return true;
        }

        /// <summary>
        /// Bounds the selection's line for word expansion using 1-based columns. By default the
        /// bounds are 1 to the line length plus 1, narrowed to the text node's start or end when
        /// these fall on the line. For example, on a 15-character line where the node starts at
        /// offset 5 and ends on a later line, the bounds are 5 to 16. The result is empty when the
        /// selection leaves the bounds or already equals them.
        /// </summary>
        private SourceRange GetXMLDocCommentTextRange(TextView view, LanguageElement element, SourceRange selection)
        {
            int line = selection.Start.Line;
            string lineText = view.TextDocument.GetText(line);

            if (string.IsNullOrEmpty(lineText))
                return SourceRange.Empty;

            int firstOffset = 1;
            int lastOffset = lineText.Length + 1;

            XmlText comment = element as XmlText;

            if (comment.Range.Start.Line == line)
                firstOffset = comment.Range.Start.Offset;

            if (comment.Range.End.Line == line)
                lastOffset = comment.Range.End.Offset;

            if (lineText.Length < firstOffset || selection.Start.Offset < firstOffset ||
                 selection.End.Offset > lastOffset || (selection.Start.Offset == firstOffset && selection.End.Offset == lastOffset))
                return SourceRange.Empty;

            return new SourceRange(line, firstOffset, line, lastOffset);
        }

        /// <summary>
        /// Expands a one-line selection inside textRange by tokens. It finds the word or separator
        /// tokens under each end. If their union is larger and neither is a separator, that union
        /// is the result. Otherwise both sides step outward to the next word tokens until the range
        /// outgrows the selection, and the method returns false when neither side can move.
        /// </summary>
        private bool ExpandSelectionAroundText(TextView view, SourceRange selection, SourceRange textRange, out SourceRange paraRange, TextSelectionWatcher watcher)
        {
            paraRange = selection;

            string text = view.TextDocument.GetText(textRange);
            var ranges = GetTextTokens(text, textRange.Start.Line, textRange.Start.Offset);

            if (ranges == null || ranges.Count == 0)
                return false;

            SourceRange possibleStart, possibleStop;
            GetCurrentStartAndStop(ranges, selection, out possibleStart, out possibleStop);

            paraRange = SourceRange.Union(possibleStart, possibleStop);
            // Example: in "hello world", a caret inside "hello" returns the range of "hello". With
            // "hello" already selected, the union is contained, so the start stays (no earlier
            // word) and the stop moves to "world", giving "hello world".
            if (selection.Contains(paraRange) || ranges[possibleStart] == TokenType.Separator || ranges[possibleStop] == TokenType.Separator)
            {
                var possiblePreviousStart = possibleStart;
                var possibleNextStop = possibleStop;
                if (ranges[possibleStart] == TokenType.Separator)
                    possiblePreviousStart = GetPreviosTextRange(ranges, possiblePreviousStart);

                if (ranges[possibleStop] == TokenType.Separator)
                    possibleNextStop = GetNextStopTextRange(ranges, possibleNextStop);

                paraRange = SourceRange.Union(possiblePreviousStart, possibleNextStop);

                while (selection.Contains(paraRange))
                {
                    possiblePreviousStart = GetPreviosTextRange(ranges, possiblePreviousStart);
                    possibleNextStop = GetNextStopTextRange(ranges, possibleNextStop);
                    if (possiblePreviousStart == possibleStart && possibleNextStop == possibleStop)
                        return false;

                    // The watcher may move the proposed ends. If it undoes both moves, expansion
                    // stops with false so the loop cannot spin.
                    if (watcher != null)
                    {
                        TextSelectionWatcherEventArgs ea = new TextSelectionWatcherEventArgs(view, possiblePreviousStart,
                                                                                             possibleNextStop, possibleStart,
                                                                                             possibleStop, ranges);

                        watcher(ea);

                        possiblePreviousStart = ea.NewStart;
                        possibleNextStop = ea.NewStop;

                        if (possiblePreviousStart == possibleStart && possibleNextStop == possibleStop)
                            return false;
                    }

                    possibleStart = possiblePreviousStart;
                    possibleStop = possibleNextStop;
                    paraRange = SourceRange.Union(possiblePreviousStart, possibleNextStop);
                }
                return true;
            }
            
            return true;
        }

        /// <summary>
        /// Entry point for doc comment word expansion. Any exception is logged and reported as no
        /// expansion, so SelectAppropriateRange keeps its node-based points.
        /// </summary>
        private bool ExpandSelectionInsideXMLDocComment(TextView view, LanguageElement start, LanguageElement end, out SourceRange paraRange)
        {
            paraRange = SourceRange.Empty;
            try
            {
                if (!CanExpandSelectionInsideXMLDocComment(view, start, end))
                    return false;
               
                SourceRange selection = view.Selection.LogicalRange;
                SourceRange textRange = GetXMLDocCommentTextRange(view, start, selection);

                if (textRange.IsEmpty)
                    return false;

                return ExpandSelectionAroundText(view, selection, textRange, out paraRange,                                                
                                                    new TextSelectionWatcher(XMLDocCommentTextSelectionWatcher));
            }
            catch (Exception exc)
            {                
                DevExpress.CodeRush.Diagnostics.Templates.Log.SendException(exc);
                return false;
            }
        }

        /// <summary>
        /// Keeps the start where it is when it would move onto the first token and that token's
        /// text equals the active language's XMLDocCommentBegin. This applies only when the stop is
        /// moving too, so a growing selection leaves the comment marker out.
        /// </summary>
        private void XMLDocCommentTextSelectionWatcher(TextSelectionWatcherEventArgs ea)
        {
            if (ea.PossibleStart == ea.CurrentStart && ea.PossibleStop == ea.CurrentStop)
                return;
            
            if (!ea.IsFirstTextRange(ea.PossibleStart))
                return;

            if (ea.PossibleStop == ea.CurrentStop)
                return;

            if (ea.View.TextDocument.GetText(ea.PossibleStart) == CodeRush.Language.ActiveExtension.XMLDocCommentBegin)
                ea.NewStart = ea.CurrentStart;            
        }

        /// <summary>
        /// Returns the first Text token after stopRange in the order the dictionary enumerates its
        /// keys, which GetTextTokens fills from left to right. When stopRange is last, absent, or
        /// followed only by separators, it is returned unchanged.
        /// </summary>
        private SourceRange GetNextStopTextRange(Dictionary<SourceRange, TokenType> ranges, SourceRange stopRange)
        {
            if (ranges == null || ranges.Count == 0)
                return stopRange;

            bool skipLoop = true;

            foreach (var range in ranges.Keys)
            {
                if (skipLoop)
                    skipLoop = (range != stopRange);
                else
                {
                    if (ranges[range] == TokenType.Text)
                        return range;
                }
            }
            return stopRange;
        }

        /// <summary>
        /// Returns the last Text token before startRange in enumeration order, or startRange itself
        /// when it is the first token or no word precedes it.
        /// </summary>
        private SourceRange GetPreviosTextRange(Dictionary<SourceRange, TokenType> ranges, SourceRange startRange)
        {
            if (ranges == null || ranges.Count == 0)
                return startRange;

            var key = startRange;
            foreach (var range in ranges.Keys)
            {
                if (range == startRange)
                    break;
                if (ranges[range] == TokenType.Text)
                    key = range;
            }

            return key;
        }

        /// <summary>
        /// Finds the tokens containing the selection's start and end. When more than one token
        /// contains a point, as adjacent tokens can at a shared boundary, the last Text token among
        /// them wins. An empty selection, or a point that no token contains, leaves that end equal
        /// to the selection.
        /// </summary>
        private void GetCurrentStartAndStop(Dictionary<SourceRange, TokenType> ranges, SourceRange selection, out SourceRange startRange, out SourceRange stopRange)
        {
            startRange = stopRange = selection;

            if (ranges == null || ranges.Count == 0 || selection.IsEmpty)
                return;

            var start = new List<SourceRange>();
            var stop = new List<SourceRange>();

            foreach (var range in ranges.Keys)
            {
                if (range.Contains(selection.Start))
                    start.Add(range);

                if (range.Contains(selection.End))
                    stop.Add(range);
            }

            if (start.Count == 1)
                startRange = start[0];
            else
            {
                for (int i = 0; i < start.Count; i++)
                {
                    if (ranges[start[i]] == TokenType.Text)
                        startRange = start[i];
                }
            }

            if (stop.Count == 1)
                stopRange = stop[0];
            else
            {
                for (int i = 0; i < stop.Count; i++)
                {
                    if (ranges[stop[i]] == TokenType.Text)
                        stopRange = stop[i];
                }
            }
        }

        private Dictionary<SourceRange, TokenType> GetTextTokens(string text, int line, int startOffset)
        {
            var words = text.Split(new string[] { " ", "." }, StringSplitOptions.RemoveEmptyEntries);

            if (words == null || words.Length == 0)
                return null;

            int stopOffset = startOffset + text.Length - 1;

            List<SourceRange> range = new List<SourceRange>();
            int startIndex = 0;
            for (int i = 0; i < words.Length; i++)
            {
                // Each search starts after the previous word, so repeated words such as "a a" map
                // to successive occurrences rather than the first one twice.
                var pointer = text.IndexOf(words[i], startIndex);
                if (pointer < 0)
                    break;

                startIndex = pointer + words[i].Length;

                var sr = new SourceRange(line, pointer + startOffset, line, startIndex + startOffset);
                range.Add(sr);
            }

            if (range.Count == 0)
                return null;

            var ret = new Dictionary<SourceRange, TokenType>();
            startIndex = 0;

            SourceRange rr = range[startIndex];
            int xb = rr.Start.Offset;
            // Text that begins with a space or dot gets a leading Separator from the start offset
            // to the first word.
            if (startOffset < xb)
            {
                ret.Add(new SourceRange(line, startOffset, line, xb), TokenType.Separator);
            }

            while (startIndex < range.Count)
            {
                SourceRange rangeKey = range[startIndex];
                ret.Add(rangeKey, TokenType.Text);
                if (startIndex + 1 < range.Count)
                {
                    var range2 = range[startIndex + 1];
                    ret.Add(new SourceRange(line, rangeKey.End.Offset, line, range2.Start.Offset), TokenType.Separator);
                }
                else
                {
                    if (rangeKey.End.Offset < stopOffset)
                        ret.Add(new SourceRange(line, rangeKey.End.Offset, line, stopOffset), TokenType.Separator);
                }
                startIndex++;
            }

            return ret;
        }

        #endregion

        #region Expand Selection for HtmlTextParagraphs

        /// <summary>
        /// Inside a single HTML text node with a selection strictly within it, the selection grows
        /// to the paragraph bounded by blank lines, clipped to the node. It fails when the
        /// paragraph is empty, equals the selection, or lies within it.
        /// </summary>
        private bool ExpandForHtmlTextParagraph(TextView view, LanguageElement start, LanguageElement end, out SourceRange textEditorSelection)
        {
            textEditorSelection = SourceRange.Empty;

            HtmlText htmlText = start as HtmlText;

            if (htmlText == null || start != end)
                return false;

            SourceRange htmlTextRange = htmlText.Range;
            SourceRange selection = view.Selection.LogicalRange;

            if (htmlTextRange == selection || !htmlTextRange.Contains(selection))
                return false;

            TextDocument document = view.TextDocument;
            SourceRange paragraphRange = ExpandToParagraph(document, htmlTextRange, selection);

            if (paragraphRange.IsEmpty || paragraphRange == selection || selection.Contains(paragraphRange))
                return false;

            textEditorSelection = paragraphRange;
            return true;
        }

        /// <summary>
        /// The paragraph found from blank lines is clipped to bounds, and an inverted or
        /// zero-length result becomes SourceRange.Empty.
        /// </summary>
        private SourceRange ExpandToParagraph(TextDocument document, SourceRange bounds, SourceRange selection)
        {
            SourcePoint startPoint = GetTextParagraphStart(document, selection.Start);
            SourcePoint stopPoint = GetTextParagraphEnd(document, selection.End);

            if (startPoint < bounds.Start)
                startPoint = bounds.Start;

            if (stopPoint > bounds.End)
                stopPoint = bounds.End;

            if (stopPoint <= startPoint)
                return SourceRange.Empty;

            return new SourceRange(startPoint, stopPoint);
        }

        private int GetNextLineNumber(int line, LineMoveDirection option)
        {
            if (option == LineMoveDirection.Up)
                line--;
            else
                line++;

            return line;
        }

        /// <summary>
        /// A line counts as empty when GetText returns null or only whitespace.
        /// </summary>
        private bool IsLineTextEmpty(TextDocument document, int line)
        {
            string lineText = document.GetText(line);

            if (lineText == null)
                return true;

            return string.IsNullOrEmpty(lineText.Trim());
        }

        private int GetNearestEmptyLine(TextDocument document, int line, LineMoveDirection option)
        {
            while (!IsLineTextEmpty(document, line))
            {
                line = GetNextLineNumber(line, option);

                if (line <= 0 || line > document.LineCount)
                    return line;
            }

            return line;
        }

        private SourcePoint GetTextParagraphStart(TextDocument document, SourcePoint point)
        {
            if (document == null)
                return SourcePoint.Empty;

            int selectionLine = point.Line;
            int tempLine = -1;

            if (IsLineTextEmpty(document, selectionLine))
                tempLine = document.GetEndEmptyLinePoint(point).Line;
            else
                tempLine = GetNearestEmptyLine(document, selectionLine, LineMoveDirection.Up);

            int line = tempLine + 1;

            if (line > document.LineCount)
            {
                string lastLine = document.GetText(line);
                return new SourcePoint(line, lastLine.Length);
            }

            int column = 1;
            string whiteSpaces = CodeRush.Documents.GetLeadingWhiteSpace(line);
            if (!string.IsNullOrEmpty(whiteSpaces))
                column = whiteSpaces.Length + 1;

            return new SourcePoint(line, column);
        }

        private SourcePoint GetTextParagraphEnd(TextDocument document, SourcePoint point)
        {
            if (document == null)
                return SourcePoint.Empty;

            int selectionLine = point.Line;
            int line = -1;

            if (IsLineTextEmpty(document, selectionLine))
                line = document.GetStartEmptyLinePoint(point).Line;
            else
                line = GetNearestEmptyLine(document, selectionLine, LineMoveDirection.Down);

            return new SourcePoint(line, 1);
        }

        #endregion

        private bool HasDocComment(CodeElement element)
        {
            return (element != null) && (element.DocComment != null);
        }

        private bool HasAttributeSections(CodeElement element)
        {
            return (element != null) && (element.AttributeSectionsCount > 0);
        }

        private bool HasAttachedComments(CodeElement element)
        {
            return (element != null) && (element.CommentCount > 0);
        }

        /// <summary>
        /// Counts only the doc comment and attached comments, not attribute sections; callers that
        /// also need attributes test HasAttributeSections separately.
        /// </summary>
        private bool HasSupportElements(CodeElement element)
        {
            return HasDocComment(element) || HasAttachedComments(element);
        }

        /// <summary>
        /// True only when supportElement is codeElement's doc comment or one of its attached
        /// comments.
        /// </summary>
        private bool IsSupportedBy(CodeElement codeElement, SupportElement supportElement)
        {
            if (codeElement == null || supportElement == null)
                return false;

            if (!HasSupportElements(codeElement))
                return false;

            bool isDocSupportElement = false;

            if (HasDocComment(codeElement))
                isDocSupportElement = (codeElement.DocComment == supportElement);

            bool isSupportElementComment = false;

            if (HasAttachedComments(codeElement))
                isSupportElementComment = codeElement.Comments.Contains(supportElement);

            return (isDocSupportElement || isSupportElementComment);
        }

        /// <summary>
        /// Returns the first entry of the attached comment list, or null when there is none.
        /// </summary>
        private Comment GetTopComment(CodeElement element)
        {
            if (element == null)
                return null;

            if (element.CommentCount == 0)
                return null;

            return element.Comments[0];
        }

        /// <summary>
        /// Returns the last entry of the attached comment list, or null when there is none.
        /// </summary>
        private Comment GetBottomComment(CodeElement element)
        {
            if (element == null)
                return null;

            if (element.CommentCount == 0)
                return null;

            return element.Comments[element.CommentCount - 1];
        }

        /// <summary>
        /// Spans from the top of the earliest attached element to the bottom of the last one, as
        /// chosen by GetFullRangeNodes.
        /// </summary>
        private SourceRange GetFullRange(CodeElement element)
        {
            if (element == null)
                return SourceRange.Empty;

            LanguageElement lStartNode;
            LanguageElement lStopNode;

            GetFullRangeNodes(element, out lStartNode, out lStopNode);

            SourcePoint topPoint = lStartNode.Range.Top;
            SourcePoint bottomPoint = lStopNode.Range.Bottom;

            return new SourceRange(topPoint, bottomPoint);
        }

        /// <summary>
        /// Collects the doc comment, attached comments and attribute sections, and keeps the
        /// topmost and bottommost of those whose ranges lie inside range. An empty range accepts
        /// all of them, and with no support elements both outputs stay the element itself.
        /// </summary>
        private void GetFullRangeNodesInRange(CodeElement element, SourceRange range, out LanguageElement startNode, out LanguageElement stopNode)
        {
            startNode = element;
            stopNode = element;
            if (element == null)
                return;

            List<SupportElement> aSupportElements = new List<SupportElement>();
            if (HasDocComment(element))
                aSupportElements.Add(element.DocComment);

            if (HasAttachedComments(element))
                foreach (Comment c in element.Comments)
                    aSupportElements.Add(c);

            if (HasAttributeSections(element))
                foreach (SupportElement s in element.AttributeSections)
                    aSupportElements.Add(s);

            if (aSupportElements.Count == 0)
                return;

            foreach (SupportElement s in aSupportElements)
            {
                if (range.IsEmpty || range.Contains(s.Range))
                {
                    if (s.Range.Top < startNode.Range.Top)
                        startNode = s;

                    if (s.Range.Bottom > stopNode.Range.Bottom)
                        stopNode = s;
                }
            }
        }

        /// <summary>
        /// Starts from the extremes of the attached comments, then lets the doc comment and then
        /// the first attribute section take the start when they lie above it. Inside a region they
        /// take it regardless, so the attribute section, checked last, wins there. The stop only
        /// ever comes from attached comments.
        /// </summary>
        private void GetFullRangeNodes(CodeElement element, out LanguageElement startNode, out LanguageElement stopNode)
        {
            startNode = element;
            stopNode = element;
            if (element == null)
                return;
            RegionDirective parentRegion = element.ParentRegion;
            GetCommentFullRangeNodes(element, out startNode, out stopNode);
            if (HasDocComment(element))
            {
                XmlDocComment docComment = element.DocComment;
                if (docComment.Range.Top < startNode.Range.Top || parentRegion != null)
                    startNode = docComment;
            }
            if (HasAttributeSections(element))
            {
                LanguageElement attributeSection = element.AttributeSections[0] as LanguageElement;
                if (attributeSection.Range.Top < startNode.Range.Top || parentRegion != null)
                    startNode = attributeSection;
            }
        }

        /// <summary>
        /// The start becomes the doc comment when there is one, and the stop is always the element.
        /// </summary>
        private void GetXmlFullRangeNodes(CodeElement element, out LanguageElement startNode, out LanguageElement stopNode)
        {
            startNode = element;
            stopNode = element;
            if (element == null)
                return;
            if (HasDocComment(element))
                startNode = element.DocComment;
        }

        /// <summary>
        /// Spans the element's attributes, indexing the last one by AttributeSectionsCount.
        /// </summary>
        private void GetAttributeSectionFullRangeNodes(CodeElement element, out LanguageElement startNode, out LanguageElement stopNode)
        {
            startNode = element;
            stopNode = element;
            if (element == null)
                return;

            if (HasAttributeSections(element))
            {
                startNode = element.Attributes[0] as LanguageElement;
                stopNode = element.Attributes[element.AttributeSectionsCount - 1] as LanguageElement;
            }
        }

        /// <summary>
        /// Moves the start to the first attached comment only if it lies above the element, and the
        /// stop to the last one only if it lies below.
        /// </summary>
        private void GetCommentFullRangeNodes(CodeElement element, out LanguageElement startNode, out LanguageElement stopNode)
        {
            startNode = element;
            stopNode = element;
            if (element == null)
                return;
            if (HasAttachedComments(element))
            {
                Comment lTopComment = GetTopComment(element);
                if (lTopComment.Range.Top < startNode.Range.Top)
                {
                    startNode = lTopComment;
                }
                Comment lBottomComment = GetBottomComment(element);
                if (lBottomComment.Range.Bottom > stopNode.Range.Bottom)
                {
                    stopNode = lBottomComment;
                }
            }
        }

        /// <summary>
        /// True when the region encloses the element's full range but not its parent's range, so
        /// the region wraps this element and not its whole container. At the top level the parent
        /// test is dropped.
        /// </summary>
        private bool IsRegionAroundNode(RegionDirective region, CodeElement element)
        {
            if (region == null || element == null)
                return false;

            LanguageElement parent = element.Parent;

            if (parent == null || parent is SourceFile)
                return region.Contains(GetFullRange(element));
            else
                return (region.Contains(GetFullRange(element)) && (!region.Contains(parent.Range)));
        }

        /// <summary>
        /// For non-code elements the region must sit tightly around the element: its first line
        /// directly above the element's first line and its last line directly below the element's
        /// last line.
        /// </summary>
        private bool IsRegionAroundNode(RegionDirective region, LanguageElement element)
        {
            if (region == null || element == null)
                return false;

            if (element is CodeElement)
                return IsRegionAroundNode(region, (CodeElement)element);
            else
                return (region.StartLine == element.StartLine - 1) && (region.EndLine == element.EndLine + 1);
        }

        /// <summary>
        /// True when a doc comment can still be taken into the selection: either there is no
        /// region, or the comment and element lie inside the region and the comment is not yet
        /// selected. A true result stops ExpandSelection from jumping to the whole region.
        /// </summary>
        private bool SupportXmlElementsCanBeSelected(TextViewSelection selection, RegionDirective region, CodeElement codeElement)
        {
            if (codeElement == null)
                return false;

            if (HasDocComment(codeElement))
            {
                if (region == null)
                    return true;

                LanguageElement startNode;
                LanguageElement stopNode;
                GetXmlFullRangeNodes(codeElement, out startNode, out stopNode);

                if (selection == null)
                    return (region.Contains(startNode) && (region.Contains(stopNode)));
                else
                    return (region.Contains(startNode) && (region.Contains(stopNode)) && (!selection.Contains(startNode.Range)));
            }
            else
                return false;
        }

        /// <summary>
        /// Same test as the doc comment version but for attribute sections, ranged by
        /// GetAttributeSectionFullRangeNodes.
        /// </summary>
        private bool SupportAttributeElementsCanBeSelected(TextViewSelection selection, RegionDirective region, CodeElement codeElement)
        {
            if (codeElement == null && region == null)
                return false;

            if (HasAttributeSections(codeElement))
            {
                if (region == null)
                    return true;

                LanguageElement startNode;
                LanguageElement stopNode;
                GetAttributeSectionFullRangeNodes(codeElement, out startNode, out stopNode);

                if (selection == null)
                    return (region.Contains(startNode) && (region.Contains(stopNode)));
                else
                    return (region.Contains(startNode) && (region.Contains(stopNode)) && (!selection.Contains(startNode.Range)));
            }
            else
                return false;
        }

        /// <summary>
        /// Same test for attached comments. The test uses HasSupportElements, which also counts a
        /// doc comment.
        /// </summary>
        private bool SupportCommentElementsCanBeSelected(TextViewSelection selection, RegionDirective region, CodeElement codeElement)
        {
            if (region == null && codeElement == null)
                return false;

            if (HasSupportElements(codeElement))
            {
                if (region == null)
                    return true;

                LanguageElement startNode;
                LanguageElement stopNode;
                GetCommentFullRangeNodes(codeElement, out startNode, out stopNode);

                if (selection == null)
                    return (region.Contains(startNode) && (region.Contains(stopNode)));
                else
                    return (region.Contains(startNode) && (region.Contains(stopNode)) && (!selection.Contains(startNode.Range)));
            }
            else
                return false;
        }

        /// <summary>
        /// Returns the active node, except when the caret sits exactly at the start of its next
        /// sibling; that sibling is returned, so a caret between two adjacent nodes takes the one
        /// on the right.
        /// </summary>
        private LanguageElement GetActiveNode()
        {
            LanguageElement active = CodeRush.Source.Active;
            if (active == null)
            {
                return null;
            }
            LanguageElement next = active.NextSibling;
            if (next == null)
            {
                return active;
            }
            SourcePoint caret = CodeRush.Caret.SourcePoint;
            if (next.Range.Start == caret)
            {
                return next;
            }
            return active;
        }

        /// <summary>
        /// Among linked identifiers found in range, returns the one containing the caret, or the
        /// first one when none does.
        /// </summary>
        private ILinkedIdentifier GetActiveLinkedIdentifier(SourceRange range)
        {
            TextDocument document = CodeRush.Documents.ActiveTextDocument;

            if (document == null)
                return null;

            ILinkedIdentifier[] identifiers = CodeRush.LinkedIdentifiers.Find(document, range);

            if (identifiers == null || identifiers.Length < 1)
                return null;

            foreach (ILinkedIdentifier value in identifiers)
            {
                if (value.Range.Contains(CodeRush.Caret.SourcePoint))
                    return value;
            }

            return identifiers[0];
        }

        /// <summary>
        /// Selects elementRange only when it encloses the selection and is strictly larger. An
        /// equal or non-enclosing range returns false so normal expansion continues.
        /// </summary>
        private bool ExpandSelectionAtActiveLinkOrField(TextView view, TextViewSelection selection, SourceRange elementRange)
        {
            if (view == null || selection == null)
                return false;

            SourceRange elementLogicalRange = elementRange.LogicalRange;
            SourceRange selectionLogicalRange = selection.LogicalRange;

            if (elementLogicalRange.Start <= selectionLogicalRange.Start && elementLogicalRange.End >= selectionLogicalRange.End)
            {
                if (elementLogicalRange.Start != selectionLogicalRange.Start || elementLogicalRange.End != selectionLogicalRange.End)
                {
                    view.Selection.Set(elementRange, true);
                    return true;
                }
                else
                    return false;
            }

            return false;
        }

        /// <summary>
        /// True when the pair are siblings and a same-kind neighbour just before or after them lies
        /// inside the region, so the selection can still grow within the region before taking all
        /// of it.
        /// </summary>
        private bool SiblingsCanBeSelected(RegionDirective directive, LanguageElement start, LanguageElement stop)
        {
            if (!start.IsSibling(stop))
                return false;

            LanguageElement previousStart = start.PreviousSibling;
            LanguageElement nextStop = stop.NextSibling;

            if (previousStart != null && directive.Contains(previousStart))
                if (TypesMatch(start.ElementType, previousStart))
                    return true;

            if (nextStop != null && directive.Contains(nextStop))
                if (TypesMatch(stop.ElementType, nextStop))
                    return true;

            return false;
        }



        /// <summary>
        /// When the start is a bottom-positioned comment belonging to its parent block and lying
        /// outside that block's BlockRange, the start moves to the block. The stop moves too when
        /// the block contains it, so a trailing comment is never selected without its block.
        /// </summary>
        private void ExpandStartSupportElement(ref LanguageElement newStartNode, ref LanguageElement newStopNode)
        {
            Comment rangeTop = newStartNode as Comment;

            if (rangeTop == null)
                return;

            if (rangeTop.Position != SupportElementPosition.Bottom)
                return;

            DelimiterCapableBlock lTargetNode = rangeTop.Parent as DelimiterCapableBlock;

            if (lTargetNode == null)
                return;

            if (lTargetNode != rangeTop.TargetNode)
                return;

            SourceRange blockRange = lTargetNode.BlockRange;

            if (blockRange.Contains(rangeTop.Range))
                return;

            newStartNode = lTargetNode;

            if (lTargetNode.Contains(newStopNode))
                newStopNode = lTargetNode;

            return;
        }

        #endregion
        #region Public methods
        /// <summary>
        /// Main expand command. It computes a node pair from either the caret or the existing
        /// selection, passes the pair through adjustments, then lets an active linked identifier or
        /// text field take precedence before selecting the final range.
        /// </summary>
        public void ExpandSelection()
        {
            TextViewSelection textSelection = CodeRush.TextViews.Active.Selection;
            if (textSelection == null)
                return;
            // Once the whole document is selected, nothing larger exists, so the command does
            // nothing.
            if (EntireFileIsSelected(textSelection))
                return;

            LanguageElement startNode = null;
            LanguageElement stopNode = null;
            LanguageElement newStartNode = null;
            LanguageElement newStopNode = null;

            GetNodesInSelection(textSelection, out startNode, out stopNode);
            // With no selection, the text is reparsed and the active node taken. The active
            // region, then a non-empty string, then a comment each replace the candidate when the
            // candidate contains them, so the innermost of these wins.
            if (startNode == null && stopNode == null)
            {
                CodeRush.Source.ParseIfTextChanged();
                newStartNode = GetActiveNode();

                RegionDirective activeRegion = CodeRush.Source.ActiveRegion;

                if (activeRegion != null)
                {
                    if (newStartNode == null || newStartNode.Contains(activeRegion))
                        newStartNode = activeRegion;
                }

                TextString textString = CodeRush.Source.ActiveString;
                if (textString != null)
                {
                    if (newStartNode == null || newStartNode.Contains(textString))
                    {
                        if (!CodeRush.StrUtil.IsNullOrEmpty(textString.EscapedValue))
                            newStartNode = textString;
                    }
                }

                Comment comment = CodeRush.Source.ActiveComment;
                if (comment != null)
                {
                    if (newStartNode == null || newStartNode.Contains(comment))
                    {
                        newStartNode = comment;
                    }
                }

                newStopNode = newStartNode;
            }
            else if (startNode != null && stopNode != null)
            {
                // Keeps the element's parent region as the target only when the region wraps the
                // element tightly and no support element, sibling or code element growth remains.
                // In that case the whole region is selected next.
                CodeElement codeElement = GetCodeElement(startNode, stopNode);
                RegionDirective ruleRegion = null;
                if (codeElement != null)
                {
                    ruleRegion = codeElement.ParentRegion;
                    if (ruleRegion == null || (!IsRegionAroundNode(ruleRegion, codeElement)) ||
                         (SupportXmlElementsCanBeSelected(textSelection, ruleRegion, codeElement)) ||
                         (SupportCommentElementsCanBeSelected(textSelection, ruleRegion, codeElement)) ||
                         (SupportAttributeElementsCanBeSelected(textSelection, ruleRegion, codeElement)) ||
                         (SiblingsCanBeSelected(ruleRegion, startNode, stopNode)) ||
                         (CanExpandSelectionArroundCodeElement(startNode, stopNode)))
                        ruleRegion = null;
                }

                if (ruleRegion != null && ruleRegion.Contains(startNode) && ruleRegion.Contains(stopNode))
                {
                    newStartNode = ruleRegion;
                    newStopNode = ruleRegion;
                }
                else if (startNode == stopNode)
                {
                    ExpandSelectionAroundNode(startNode, ref newStartNode, ref newStopNode);
                }
                else if (startNode.IsSibling(stopNode))
                {
                    ExpandSelectionAroundSiblings(startNode, stopNode, ref newStartNode, ref newStopNode);
                }
                else if (startNode is RegionDirective || stopNode is RegionDirective)
                {
                    // When one end is a region directive, the selection grows to the parent of the
                    // other end.
                    if (startNode is RegionDirective)
                    {
                        newStopNode = stopNode.Parent;
                        newStartNode = newStopNode;
                    }
                    else
                        if (stopNode is RegionDirective)
                        {
                            newStartNode = startNode.Parent;
                            newStopNode = newStartNode;
                        }
                }
                else
                {
                    ExpandSelectionAroundNonSiblings(startNode, stopNode, ref newStartNode, ref newStopNode);
                }
                // If no rule produced nodes, the common parent of both ends is used.
                if (newStartNode == null && newStopNode == null)
                {
                    newStartNode = CodeRush.Source.GetCommonParent(startNode, stopNode);
                    newStopNode = newStartNode;
                }

                // The coverage check is skipped only when both new ends are qualified expressions.
                if (!(newStartNode is IHasQualifier) || !(newStopNode is IHasQualifier))
                {
                    MakeSureExpandedNodesReallyExpandSelection(textSelection.Range, startNode, stopNode, ref newStartNode, ref newStopNode);
                }
            }

            // With no usable nodes, the host's Select All command runs instead.
            if (newStartNode == null || newStopNode == null)
            {
                CodeRush.Command.Execute("Edit.SelectAll");
                return;
            }

            // Adjustment passes run in this fixed order, each one receiving the pair left by the
            // one before.
            ExpandToMarkupExtensionExpresionIfAppropriate(ref newStartNode, ref newStopNode);
            ExpandToAssignmentOrExpressionIfAppropriate(ref newStartNode, ref newStopNode);
            ExpandToElementReferenceIfAppropriate(ref newStartNode, ref newStopNode);
            ExpandToBottomRegionIfAppropriate(ref newStartNode, ref newStopNode);
            ExpandToParentsRegionsIfAppropriate(ref newStartNode, ref newStopNode);
            ExpandStartSupportElement(ref newStartNode, ref newStopNode);
            CheckParamRangeIntersections(textSelection, ref newStartNode, ref newStopNode);
            TextView view = TextView.Active;

            // While linked identifiers are active, the identifier under the caret is selected
            // first if it encloses the selection. Otherwise the active text field is tried the
            // same way.
            if (CodeRush.LinkedIdentifiers.Active)
            {
                ILinkedIdentifier linkedIdentifier = GetActiveLinkedIdentifier(new SourceRange(newStartNode.Range.Start, newStopNode.Range.End));
                if (linkedIdentifier != null && ExpandSelectionAtActiveLinkOrField(view, textSelection, linkedIdentifier.Range))
                    return;
            }
            else
            {
                TextField activeField = view.TextDocument.TextFields.GetActiveField();
                if (activeField != null && ExpandSelectionAtActiveLinkOrField(view, textSelection, activeField.Range))
                    return;
            }

            SelectAppropriateRange(view, newStartNode, newStopNode);
            EventNexus.OnFeatureInvoked("Selection Tools", "Selection Increase");
        }

        /// <summary>
        /// If a whole method was chosen while the selection sits strictly inside its parentheses,
        /// the parameters, first to last, are selected instead. Otherwise, when the new start lies
        /// inside a method's parentheses but the stop does not, the start moves to the method so
        /// the range is not cut inside the parameter list.
        /// </summary>
        private void CheckParamRangeIntersections(TextViewSelection selection, ref LanguageElement lNewStartNode, ref LanguageElement lNewStopNode)
        {
            if (lNewStartNode == null || lNewStopNode == null)
                return;

            var aStartMethod = lNewStartNode as Method;
            if (aStartMethod != null && lNewStartNode == lNewStopNode

                && selection.LogicalRange != aStartMethod.ParensRange
                && aStartMethod.ParensRange.Contains(selection.LogicalRange)
                && aStartMethod.Parameters != null && aStartMethod.Parameters.Count > 0
                )
            {
                lNewStartNode = aStartMethod.Parameters[0];
                lNewStopNode = aStartMethod.Parameters[aStartMethod.Parameters.Count - 1];
                return;
            }

            Method newStartMethod = lNewStartNode.GetParentMethod();
            Method newStopMethod = lNewStopNode.GetParentMethod();

            if (newStartMethod == null || newStopMethod == null || (newStartMethod != newStopMethod))
                return;

            Method aMethod = newStartMethod;
            SourceRange paramsRange = aMethod.ParensRange;

            if (paramsRange.Contains(lNewStartNode.Range.Start) && (!paramsRange.Contains(lNewStopNode.Range.Start)))
                lNewStartNode = aMethod;
        }

        /// <summary>
        /// When the two ends lie in different regions, they widen to those regions. If only one
        /// side has a region, that end takes it. If one region contains the other, both ends take
        /// the outer region; otherwise each end takes its own region.
        /// </summary>
        private void ExpandToParentsRegionsIfAppropriate(ref LanguageElement lNewStartNode, ref LanguageElement lNewStopNode)
        {
            if (lNewStartNode == lNewStopNode)
                return;

            RegionDirective startRegion = lNewStartNode as RegionDirective;
            RegionDirective stopRegion = lNewStopNode as RegionDirective;

            if (startRegion == null)
                startRegion = lNewStartNode.ParentRegion;

            if (stopRegion == null)
                stopRegion = lNewStopNode.ParentRegion;

            if (startRegion == stopRegion)
                return;

            if (startRegion == null)
            {
                lNewStopNode = stopRegion;
                return;
            }

            if (stopRegion == null)
            {
                lNewStartNode = startRegion;
                return;
            }

            if (startRegion.Contains(stopRegion.Range))
            {
                lNewStopNode = startRegion;
                lNewStartNode = startRegion;
                return;
            }

            if (stopRegion.Contains(startRegion.Range))
            {
                lNewStopNode = stopRegion;
                lNewStartNode = stopRegion;
                return;
            }

            lNewStopNode = stopRegion;
            lNewStartNode = startRegion;
        }

        /// <summary>
        /// When the stop lies in a region directly inside a class and the range reaches that
        /// region's start, the stop becomes the region. The start becomes its own region only if
        /// its parent is not a class, it begins at or after that region's start, and the stop was
        /// just moved.
        /// </summary>
        private void ExpandToBottomRegionIfAppropriate(ref LanguageElement lNewStartNode, ref LanguageElement lNewStopNode)
        {
            if ((lNewStartNode is RegionDirective) || (lNewStopNode is RegionDirective) || (lNewStartNode == lNewStopNode))
                return;

            bool lStopNodeWasRegion = false;

            if (lNewStopNode.ParentRegion != null)
                if (lNewStopNode.Parent is Class)
                {
                    LanguageElement lParentRegion = lNewStopNode.ParentRegion;
                    SourcePoint lRangeStart = lParentRegion.Range.Start;
                    if (lNewStartNode.Range.Start <= lRangeStart)
                        if (lNewStopNode.Range.End >= lRangeStart)
                            if (lParentRegion is RegionDirective)
                            {
                                lNewStopNode = lParentRegion;
                                lStopNodeWasRegion = true;
                            }
                }

            if (lNewStartNode.ParentRegion == null)
                return;

            if (lNewStartNode.Parent is Class)
                return;

            LanguageElement lParentRegionNew = lNewStartNode.ParentRegion;
            SourcePoint lRangeStartNew = lParentRegionNew.Range.Start;
            if (lNewStartNode.Range.Start >= lRangeStartNew)
                if (lNewStartNode.Range.End >= lRangeStartNew)
                    if (lParentRegionNew is RegionDirective)
                        if (lStopNodeWasRegion)
                            lNewStartNode = lParentRegionNew;
        }

        private bool CanExpandSelectionArroundCodeElement(LanguageElement lCurrentStartNode, LanguageElement lCurrentStopNode)
        {
            return CanExpandSelectionArroundCodeElement(GetCodeElement(lCurrentStartNode, lCurrentStopNode), lCurrentStartNode, lCurrentStopNode);
        }

        /// <summary>
        /// True when the code element has any doc comment, attribute section or attached comment,
        /// and its full range nodes inside its region differ from the current pair.
        /// </summary>
        private bool CanExpandSelectionArroundCodeElement(CodeElement codeElement, LanguageElement lCurrentStartNode, LanguageElement lCurrentStopNode)
        {
            if (codeElement == null || lCurrentStartNode == null || lCurrentStopNode == null)
                return false;

            if (!(HasDocComment(codeElement) || HasAttributeSections(codeElement) || HasAttachedComments(codeElement)))
                return false;

            RegionDirective region = codeElement.ParentRegion;
            LanguageElement lNewStartNode;
            LanguageElement lNewStopNode;

            if (region != null)
                GetFullRangeNodesInRange(codeElement, region.Range, out lNewStartNode, out lNewStopNode);
            else
                GetFullRangeNodesInRange(codeElement, SourceRange.Empty, out lNewStartNode, out lNewStopNode);

            return (lNewStartNode != lCurrentStartNode || lNewStopNode != lCurrentStopNode);
        }

        /// <summary>
        /// Prefers the start if it is a code element, then the stop, then the target of a start
        /// support element, then the target of a stop support element.
        /// </summary>
        private CodeElement GetCodeElement(LanguageElement lCurrentStartNode, LanguageElement lCurrentStopNode)
        {
            if (lCurrentStartNode is CodeElement)
                return (CodeElement)lCurrentStartNode;
            if (lCurrentStopNode is CodeElement)
                return (CodeElement)lCurrentStopNode;

            var codeElement = GetCodeElement(lCurrentStartNode as SupportElement);
            if (codeElement != null)
                return codeElement;

            return GetCodeElement(lCurrentStopNode as SupportElement);
        }

        private CodeElement GetCodeElement(SupportElement element)
        {
            if (element == null)
                return null;

            return element.TargetNode as CodeElement;
        }

        /// <summary>
        /// Compares both the raw and the logical selection range with the document range, so either
        /// form counts.
        /// </summary>
        public bool EntireFileIsSelected(TextViewSelection textSelection)
        {
            if (textSelection == null)
                return false;

            SourceRange fileRange = textSelection.TextDocument.Range;

            return (fileRange == textSelection.Range || fileRange == textSelection.LogicalRange);
        }

        /// <summary>
        /// Each saved marker is later popped and restored by RestorePreviousSelection.
        /// </summary>
        public void SaveSelection()
        {
            SelectionStack.Push(new SelectionMarker());
        }

        /// <summary>
        /// Reads the backing field instead of the property, so a missing stack is not created just
        /// to find it empty.
        /// </summary>
        public void RestorePreviousSelection()
        {
            if (_SelectionStack == null || _SelectionStack.Count == 0)
                return;

            SelectionMarker selectionMarker = _SelectionStack.Pop() as SelectionMarker;
            if (selectionMarker != null)
            {
                selectionMarker.Restore();
            }
        }
        #endregion  
      
        #region Expand/Reduce Selection

        /// <summary>
        /// The flag stays set through both calls and is cleared in finally, so caret events from
        /// this change leave the stack intact even when expansion throws. Saving first lets Reduce
        /// return to exactly this selection.
        /// </summary>
        private void cmdSelectionExpand_Execute(ExecuteEventArgs ea)
        {
            _ChangingSelectionInternally = true;
            try
            {
                SaveSelection();
                ExpandSelection();
            }
            finally
            {
                _ChangingSelectionInternally = false;
            }
        }

        /// <summary>
        /// A caret move with a reason, made outside the expand command, discards the saved history,
        /// so Reduce after an unrelated move does nothing.
        /// </summary>
        private void AdvancedSelectionsPlugIn_CaretMoved(CaretMovedEventArgs ea)
        {
            if ((_ChangingSelectionInternally) || (ea.Reason == CaretMovedReason.None))
                return;
            _SelectionStack = null;
        }

        private void cmdSelectionReduce_Execute(ExecuteEventArgs ea)
        {
            RestorePreviousSelection();
            EventNexus.OnFeatureInvoked("Selection Tools", "Selection Reduce");
        }

        /// <summary>
        /// Null means no saved history; the SelectionStack property creates it on first push.
        /// </summary>
        private Stack _SelectionStack = null;
        public Stack SelectionStack
        {
            get
            {
                if (_SelectionStack == null)
                {
                    _SelectionStack = new Stack();
                }
                return _SelectionStack;
            }
        }

        /// <summary>
        /// Extends the selection backwards to the start of the nearest element that begins before
        /// the selection start. Set receives the old end first and the new start second.
        /// </summary>
        private void actSelectionIncludePreviousElement_Execute(ExecuteEventArgs ea)
        {
            TextViewSelection textSelection = CodeRush.TextViews.Active.Selection;
            if (textSelection == null)
                return;

            SourcePoint p1 = textSelection.LogicalRange.Start;
            int column = p1.Offset;
            int line = p1.Line;
            LanguageElement node = CodeRush.Source.GetNodeAt(line, column);
            if (node == null)
                return;

            LanguageElement newStart = null;
            // When the node under the start point begins before that point, its own start is the
            // target.
            if (node.StartsBefore(line, column))
            {
                newStart = node;
            }
            else
            {
                newStart = node.PreviousSibling;
                if (newStart == null)
                {
                    newStart = node.Parent;
                    SourcePoint sav = new SourcePoint(line, column);
                    int loopCnt = 0; // Prevent infinite loop if missing parents!
                    // The climb takes previous siblings, or parents when there is none, until a
                    // node starts before the point. If 5000 steps pass, newStart is cleared and
                    // the command leaves the selection unchanged.
                    while (newStart != null && newStart.Range.Start >= sav)
                    {
                        LanguageElement prevSib = newStart.PreviousSibling;
                        if (prevSib != null)
                        {
                            newStart = prevSib;
                        }
                        else
                        {
                            newStart = newStart.Parent;
                        }
                        loopCnt++;
                        if (loopCnt > 5000)
                        {
                            newStart = null;
                            break;
                        }
                    }
                }
            }

            if (newStart == null)
                return;

            SaveSelection();
            SourcePoint p2 = textSelection.LogicalRange.End;
            int column2 = p2.Offset;
            int line2 = p2.Line;
            textSelection.Set(line2, column2, newStart.StartLine, newStart.StartOffset);

            EventNexus.OnFeatureInvoked("Selection Tools", "Select/Include Previous Element");
        }

        /// <summary>
        /// Extends the selection forwards to the end of the nearest element that ends after the
        /// selection end. Set receives the old start first and the new end second.
        /// </summary>
        private void actSelectionIncludeNextElement_Execute(ExecuteEventArgs ea)
        {
            TextViewSelection textSelection = CodeRush.TextViews.Active.Selection;
            if (textSelection == null)
                return;

            SourcePoint p1 = textSelection.LogicalRange.End;
            int column = p1.Offset;
            int line = p1.Line;
            LanguageElement node = CodeRush.Source.GetNodeAt(line, column);
            if (node == null)
                return;

            LanguageElement newStop = null; //Start with this node
            newStop = node;
            // Steps to next siblings, climbing to the parent when none is left, until a node ends
            // after the point. Reaching a null parent returns without saving or changing the
            // selection.
            while (!newStop.EndsAfter(line, column))
            {
                LanguageElement nextSib = newStop.NextSibling;
                if (nextSib == null)// No sibling!  Climb!
                {
                    newStop = newStop.Parent;
                    if (newStop == null)
                        return;
                }
                else
                    newStop = nextSib;
            }

            SaveSelection();
            SourcePoint p2 = textSelection.LogicalRange.Start;
            int column2 = p2.Offset;
            int line2 = p2.Line;
            textSelection.Set(line2, column2, newStop.EndLine, newStop.EndOffset);

            EventNexus.OnFeatureInvoked("Selection Tools", "Select/Include Next Element");
        }

        #endregion
    }
}
