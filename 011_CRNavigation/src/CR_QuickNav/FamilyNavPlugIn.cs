/*
 * Adds five caret-navigation commands that move through the parsed code tree: next sibling,
 * previous sibling, parent, first child and last child. The designer section creates the actions
 * and wires each Execute handler. Each handler starts from the element at the caret, picks a
 * target node, moves the caret to its start and reports the feature use. The sibling commands
 * first climb to the outermost element that starts where the caret element starts, so they step
 * over whole constructs rather than their first inner part.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Resources;

using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Menus;
using System.Windows.Forms;

namespace CR_QuickNav
{
    public class FamilyNavPlugIn : StandardPlugIn
    {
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
        /// Every action is created inside the components container, so disposing the container in
        /// Dispose releases all five.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FamilyNavPlugIn));
            this.cmdNavNextSibling = new DevExpress.CodeRush.Core.Action(this.components);
            this.cmdNavPreviousSibling = new DevExpress.CodeRush.Core.Action(this.components);
            this.cmdNavParent = new DevExpress.CodeRush.Core.Action(this.components);
            this.cmdNavFirstChild = new DevExpress.CodeRush.Core.Action(this.components);
            this.cmdNavLastChild = new DevExpress.CodeRush.Core.Action(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.cmdNavNextSibling)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdNavPreviousSibling)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdNavParent)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdNavFirstChild)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdNavLastChild)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // cmdNavNextSibling
            // 
            this.cmdNavNextSibling.ActionName = "NavNextSibling";
            this.cmdNavNextSibling.CommonMenu = VsCommonBar.None;
            this.cmdNavNextSibling.Description = "Moves the caret to the next language element.";
            this.cmdNavNextSibling.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.cmdNavNextSibling.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.cmdNavNextSibling_Execute);
            // 
            // cmdNavPreviousSibling
            // 
            this.cmdNavPreviousSibling.ActionName = "NavPreviousSibling";
            this.cmdNavPreviousSibling.CommonMenu = VsCommonBar.None;
            this.cmdNavPreviousSibling.Description = "Moves the caret to the previous language element.";
            this.cmdNavPreviousSibling.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.cmdNavPreviousSibling.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.cmdNavPreviousSibling_Execute);
            // 
            // cmdNavParent
            // 
            this.cmdNavParent.ActionName = "NavParent";
            this.cmdNavParent.CommonMenu = VsCommonBar.None;
            this.cmdNavParent.Description = "Moves the caret to the parent language element.";
            this.cmdNavParent.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.cmdNavParent.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.cmdNavParent_Execute);
            // 
            // cmdNavFirstChild
            // 
            this.cmdNavFirstChild.ActionName = "NavFirstChild";
            this.cmdNavFirstChild.CommonMenu = VsCommonBar.None;
            this.cmdNavFirstChild.Description = "Moves the caret to the first child node of this language element.";
            this.cmdNavFirstChild.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.cmdNavFirstChild.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.cmdNavFirstChild_Execute);
            // 
            // cmdNavLastChild
            // 
            this.cmdNavLastChild.ActionName = "NavLastChild";
            this.cmdNavLastChild.CommonMenu = VsCommonBar.None;
            this.cmdNavLastChild.Description = "Moves the caret to the last child node of this language element.";
            this.cmdNavLastChild.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.cmdNavLastChild.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.cmdNavLastChild_Execute);
            ((System.ComponentModel.ISupportInitialize)(this.cmdNavNextSibling)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdNavPreviousSibling)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdNavParent)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdNavFirstChild)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmdNavLastChild)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion
        #region Dispose
        // This method overrides Dispose in your base class.
        // It is included here to show you how to perform finalization.
        // This project template assumes you wish to enclose resources declared in
        // this plug-in class and your code below within a single component.
        // This allows the plug-in host to destroy the entire plug-in by disposing the single
        // component it is loosely coupled with through events and contracts.
        protected override void Dispose(bool aDisposing)
        {
            if (aDisposing)
            {
                if (components != null)
                {
                    components.Dispose();
                    // All components (like action instances) declared in the "Component Designer generated code"
                    // are disposed here
                }
            }
            base.Dispose(aDisposing);
        }
        #endregion
        // End of ZenmeRix-generated code.

        private DevExpress.CodeRush.Core.Action cmdNavNextSibling;
        private DevExpress.CodeRush.Core.Action cmdNavPreviousSibling;
        private DevExpress.CodeRush.Core.Action cmdNavParent;
        private DevExpress.CodeRush.Core.Action cmdNavFirstChild;
        private DevExpress.CodeRush.Core.Action cmdNavLastChild;
        private IContainer components;

        public FamilyNavPlugIn()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Does nothing when no text view is active or the target is null, for example a missing
        /// sibling or child.
        /// </summary>
        private void MoveToNodeStart(LanguageElement aLanguageElement)
        {
            if (aLanguageElement == null)
                return;
            if (CodeRush.TextViews.Active == null)
                return;
            DevExpress.CodeRush.Core.CodeRush.Caret.MoveTo(aLanguageElement.Range.Start);
        }

        /// <summary>
        /// Moving to a parent that starts exactly at the caret would leave the caret where it is,
        /// so the method climbs further, at most five levels. For example, with the caret at a
        /// statement whose parent block starts at the same point, it goes on to the next ancestor.
        /// It returns without moving if it runs out of parents.
        /// </summary>
        private void MoveToParentNodeStart(LanguageElement aLanguageElement)
        {
            if (aLanguageElement == null)
                return;
            var startPoint = DevExpress.CodeRush.Core.CodeRush.Caret.SourcePoint;
            var nodeStartPoint = aLanguageElement.Range.Start;

            for (int i = 5; ((startPoint == nodeStartPoint) && (i > 0)); nodeStartPoint = aLanguageElement.Range.Start, i--)
            {
                aLanguageElement = aLanguageElement.Parent;
                if (aLanguageElement == null)
                    return;
            }
            MoveToNodeStart(aLanguageElement);
        }

        /// <summary>
        /// Replaces the element by its parent as long as the parent begins at the same point and is
        /// not a namespace. The result is the outermost construct that starts where the caret
        /// element starts.
        /// </summary>
        private LanguageElement GetFarthersParent(LanguageElement element)
        {
            if (element == null)
                return null;
            LanguageElement result = element;
            while (result != null)
            {
                if (result.Parent != null && result.Parent.ElementType != LanguageElementType.Namespace && (result.Range.Start == result.Parent.Range.Start))
                    result = result.Parent;
                else
                    return result;
            }
            return result;
        }

        public void MoveUp(LanguageElement sourceElement, LanguageElement target)
        {
            if (target == null)
                return;
            MoveToNodeStart(target);
        }

        /// <summary>
        /// With no target, it retries with the parent's next code sibling, recursing upward until a
        /// target exists or no parent remains.
        /// </summary>
        public void MoveDown(LanguageElement sourceElement, LanguageElement target)
        {
            if (target == null)
            {
                sourceElement = sourceElement.Parent;
                if (sourceElement == null)
                    return;
                MoveDown(sourceElement, sourceElement.NextCodeSibling);
                return;
            }
            MoveToNodeStart(target);
        }

        /// <summary>
        /// NextSibling is used directly, so at the last sibling the target is null and the caret
        /// stays put, though the feature is still reported.
        /// </summary>
        private void cmdNavNextSibling_Execute(ExecuteEventArgs ea)
        {
            var selection = DevExpress.CodeRush.Core.CodeRush.Source.Active;
            selection = GetFarthersParent(selection);
            if (selection != null)
            {
                MoveToNodeStart(selection.NextSibling);
                DevExpress.CodeRush.Core.EventNexus.OnFeatureInvoked("Navigation", "Move to Next Sibling");
            }
        }

        private void cmdNavPreviousSibling_Execute(ExecuteEventArgs ea)
        {
            var selection = DevExpress.CodeRush.Core.CodeRush.Source.Active;
            selection = GetFarthersParent(selection);
            if (selection != null)
            {
                MoveUp(selection, selection.PreviousSibling);
                DevExpress.CodeRush.Core.EventNexus.OnFeatureInvoked("Navigation", "Move to Previous Sibling");
            }
        }

        /// <summary>
        /// Starts from the parent of the caret element and lets MoveToParentNodeStart climb further
        /// when that parent begins at the caret.
        /// </summary>
        private void cmdNavParent_Execute(ExecuteEventArgs ea)
        {
            var selection = DevExpress.CodeRush.Core.CodeRush.Source.Active;
            if (selection != null)
            {
                MoveToParentNodeStart(selection.Parent);
                DevExpress.CodeRush.Core.EventNexus.OnFeatureInvoked("Navigation", "Move to Parent");
            }
        }

        /// <summary>
        /// Goes through MoveDown, so an element with no children moves the caret to its parent's
        /// next code sibling instead.
        /// </summary>
        private void cmdNavFirstChild_Execute(ExecuteEventArgs ea)
        {
            var selection = DevExpress.CodeRush.Core.CodeRush.Source.Active;
            if (selection != null)
            {
                MoveDown(selection, selection.FirstChild);
                DevExpress.CodeRush.Core.EventNexus.OnFeatureInvoked("Navigation", "Move to First Child");
            }
        }

        /// <summary>
        /// Has no fallback: with no children the caret stays where it is.
        /// </summary>
        private void cmdNavLastChild_Execute(ExecuteEventArgs ea)
        {
            var selection = DevExpress.CodeRush.Core.CodeRush.Source.Active;
            if (selection != null)
            {
                MoveToNodeStart(selection.LastChild);
                DevExpress.CodeRush.Core.EventNexus.OnFeatureInvoked("Navigation", "Move to Last Child");
            }
        }
    }
}
