/*
 * A CodeRush plug-in registers two actions, GoToNextMember and GoToPrevMember, that move the caret
 * to a neighbouring member declaration in the active file. Each handler asks GetPointToJump for a
 * target in one direction. The search walks the file's source tree, filters nodes through
 * GetValidMember, then weighs the found member's name start against a class's closing brace, so
 * the brace can also be a stop. An empty SourcePoint means there is no target and the caret stays
 * put; otherwise the caret moves and the view scrolls to it.
 */
using System;
using System.ComponentModel;
using System.Drawing;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;

namespace CR_GoToNextMember
{
    public class GoToNextMemberPlugin : StandardPlugIn
    {

        #region Visual Component Designer generated code

        public GoToNextMemberPlugin()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Disposing the container also disposes both actions, because they were created inside it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Initialization

        /// <summary>
        /// Creates both actions inside the components container, names them and wires each Execute
        /// event to its handler; BeginInit and EndInit bracket the property setup.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();

            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GoToNextMemberPlugin));
            this.actGoToNextMember = new DevExpress.CodeRush.Core.Action(this.components);
            this.actGoToPrevMember = new DevExpress.CodeRush.Core.Action(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.actGoToNextMember)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actGoToPrevMember)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // actGoToNextMember
            // 
            this.actGoToNextMember.ActionName = "GoToNextMember";
            this.actGoToNextMember.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actGoToNextMember.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.actGoToNextMember.ToolbarItem.ButtonIsPressed = false;
            this.actGoToNextMember.ToolbarItem.Caption = null;
            this.actGoToNextMember.ToolbarItem.Image = null;
            this.actGoToNextMember.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actGoToNextMember_Execute);
            // 
            // actGoToPrevMember
            // 
            this.actGoToPrevMember.ActionName = "GoToPrevMember";
            this.actGoToPrevMember.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actGoToPrevMember.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.actGoToPrevMember.ToolbarItem.ButtonIsPressed = false;
            this.actGoToPrevMember.ToolbarItem.Caption = null;
            this.actGoToPrevMember.ToolbarItem.Image = null;
            this.actGoToPrevMember.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actGoToPrevMember_Execute);

            ((System.ComponentModel.ISupportInitialize)(this.actGoToNextMember)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actGoToPrevMember)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        #endregion
        private System.ComponentModel.IContainer components;
        private DevExpress.CodeRush.Core.Action actGoToNextMember;
        private DevExpress.CodeRush.Core.Action actGoToPrevMember;

        #endregion

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        #region Auxiliary function

        /// <summary>
        /// The caret moves first, then the view scrolls so that the new position is on screen.
        /// </summary>
        void NavigateToPoint(SourcePoint pointToJump)
        {
            CodeRush.Caret.MoveTo(pointToJump);
            CodeRush.TextViews.Active.EnsureLineOffsetIsVisible(pointToJump.Line, pointToJump.Offset);
        }
        /// <summary>
        /// Accepts only members that stand on their own. A null input, a non-member, anything
        /// nested in a method, property or event (such as a parameter) and local variables all
        /// return null.
        /// </summary>
        IMemberElement GetValidMember(IElement element)
        {
            // First of all, lets check either the element is a member 
            if (element == null)
                return null;
            IMemberElement member = element as IMemberElement;
            if (member == null)
                return null;

            // Check either a member inside of other member (like Method with one param is member, but params name also member)
            if ((member.ParentMethodOrPropertyOrEvent != null) && (member != member.ParentMethodOrPropertyOrEvent))
                return null;

            // Check either the member is a local varible
            IBaseVariable variable = member as IBaseVariable;
            if ((variable != null) && (variable.IsLocal))
                return null;

            return member;
        }
        /// <summary>
        /// Returns Empty when no element is active, and also for any direction other than Down or
        /// Up, since pointToJump keeps its initial value.
        /// </summary>
        SourcePoint GetPointToJump(MemberSearchDirection memberSearchDirection)
        {
            LanguageElement activeElement = CodeRush.Source.Active;
            if (activeElement == null)
                return SourcePoint.Empty;
            SourcePoint pointToJump = SourcePoint.Empty;
            switch (memberSearchDirection)
            {
                case MemberSearchDirection.Down:
                    pointToJump = GetPointToJumpDown(activeElement);
                    break;
                case MemberSearchDirection.Up:
                    pointToJump = GetPointToJumpUp(activeElement);
                    break;
            }
            return pointToJump;
        }
        IMemberElement GetNearesMemberUp(LanguageElement scope, SourcePoint targetPoint)
        {
            if (scope == null)
                return null;
            SourceTreeEnumerator enumerator = new SourceTreeEnumerator(scope);
            IMemberElement lastMember = null;
            while (enumerator.MoveNext())
            {
                IMemberElement member = GetValidMember(enumerator.Current as IElement);
                if (member != null)
                {
                    SourcePoint memberPoint = new SourcePoint(member.FirstNameRange.End.Line, member.FirstNameRange.End.Offset);
                    if ((memberPoint > targetPoint) || (memberPoint == targetPoint)) // If target point is greater or equals to current point than stop
                        return lastMember;
                    lastMember = member;
                }
            }
            return lastMember;
        }
        /// <summary>
        /// Returns the first valid member whose name starts strictly after targetPoint, so a caret
        /// already at a name start moves on to the next one; returns null if there is none.
        /// </summary>
        IMemberElement GetNearesMemberDown(LanguageElement scope, SourcePoint targetPoint)
        {
            if (scope == null)
                return null;
            SourceTreeEnumerator enumerator = new SourceTreeEnumerator(scope);
            while (enumerator.MoveNext())
            {
                IMemberElement member = GetValidMember(enumerator.Current as IElement);
                if (member != null)
                {
                    if (new SourcePoint(member.FirstNameRange.Start.Line, member.FirstNameRange.Start.Offset) > targetPoint)
                        return member;
                }
            }
            return null;
        }
        /// <summary>
        /// The file is taken from FileNode, or from the element itself when it is the SourceFile.
        /// </summary>
        SourcePoint GetPointToJumpUp(LanguageElement activeElement)
        {
            SourcePoint targetPoint = CodeRush.Caret.SourcePoint;
            SourceFile activeFile;
            if (activeElement.FileNode != null)
                activeFile = (SourceFile)activeElement.FileNode;
            else
                activeFile = activeElement as SourceFile;

            IMemberElement member = GetNearesMemberUp(activeFile, targetPoint);

            SourcePoint memberPoint = SourcePoint.Empty;
            if (member == null)
                return SourcePoint.Empty;
            memberPoint = new SourcePoint(member.FirstNameRange.Start.Line, member.FirstNameRange.Start.Offset);

            // Get Point of previos class end
            Class prevClass = member.ParentType as Class;
            // The class end is the start of its closing block, and any parent type that is not a
            // Class gives Empty.
            SourcePoint prevClassEnd = prevClass != null ? prevClass.BlockEnd.Start : SourcePoint.Empty;

            // First condition - when no members no classes, second when jumped to the same point or no members.
            if (prevClassEnd.IsEmpty)
                return memberPoint;
            if (memberPoint.IsEmpty)
                return prevClassEnd;
            // Choose the greatest point, when one of prev members is the end of class and last previous member is inside or above the class 
            // Third condition checks farther jump
            if ((prevClassEnd > memberPoint) && ( prevClassEnd.Line < targetPoint.Line))
                return prevClassEnd;
            return memberPoint;
        }
        /// <summary>
        /// Searches the whole file for the next member and compares it with the end of the class
        /// that contains the active element.
        /// </summary>
        SourcePoint GetPointToJumpDown(LanguageElement activeElement)
        {
            SourcePoint targetPoint = CodeRush.Caret.SourcePoint;
            IMemberElement member = GetNearesMemberDown(activeElement.FileNode, targetPoint);
            SourcePoint memberPoint = member == null ? SourcePoint.Empty : new SourcePoint(member.FirstNameRange.Start.Line, member.FirstNameRange.Start.Offset);

            // Get Point of current class end
            Class currentClass = activeElement.GetParentClass();
            SourcePoint currentClassEnd = currentClass != null ? currentClass.BlockEnd.Start : SourcePoint.Empty;

            // First condition - when no members no classes, second when jumped to the same point or no members.
            if (currentClassEnd.IsEmpty)
                return memberPoint;
            if (memberPoint.IsEmpty)
                return currentClassEnd;
            // Choose the lowest point, when current class end form above another member
            // Third condition checks farther jump
            if ((currentClassEnd < memberPoint) && (currentClassEnd > targetPoint))
                return currentClassEnd;
            return memberPoint;
        }
        #endregion 

        /// <summary>
        /// An empty point means nothing lies below, so the caret is left unchanged.
        /// </summary>
        private void actGoToNextMember_Execute(ExecuteEventArgs ea)
        {
            SourcePoint pointToJump = GetPointToJump(MemberSearchDirection.Down);
            if (pointToJump.IsEmpty)
                return;
            NavigateToPoint(pointToJump);
        }

        /// <summary>
        /// Same flow as the next-member handler, searching upward.
        /// </summary>
        private void actGoToPrevMember_Execute(ExecuteEventArgs ea)
        {
            SourcePoint pointToJump = GetPointToJump(MemberSearchDirection.Up);
            if (pointToJump.IsEmpty)
                return;
            NavigateToPoint(pointToJump);
        }

    }
}
