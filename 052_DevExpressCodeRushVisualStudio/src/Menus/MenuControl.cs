/*
 * Defines the base for a single menu control. Subclasses supply the actual copy, move, execute and
 * delete work. The convenience overloads forward to CopyTo and MoveTo with a null bar and/or index
 * -1, so a subclass decides what those values mean. Delete unregisters the control from the active
 * MenuManager before the subclass removes the real control, and it does nothing once shutdown has
 * started.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.CodeRush.VisualStudio.Menus
{
    public abstract class MenuControl : MenuObject, IMenuControl
    {
        protected abstract void DeleteControl();
        public abstract void CopyTo(MenuBar bar, int index);
        public abstract void Execute();
        public abstract void MoveTo(MenuBar bar, int index);
        public abstract void Reset();
        public abstract void SetFocus();

        public abstract bool BeginGroup { get; set; }
        public abstract bool BuiltIn { get; }
        public abstract string Caption { get; set; }
        public abstract EnvDTE.Command Command { get; }
        public abstract string DescriptionText { get; set; }
        public abstract bool Enabled { get; set; }
        public abstract int Height { get; set; }
        public abstract int HelpContextID { get; set; }
        public abstract string HelpFile { get; set; }
        public abstract int ID { get; }
        public abstract int Index { get; }
        public abstract bool IsPriorityDropped { get; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public abstract ControlOLEUsage OLEUsage { get; set; }
        public abstract string OnAction { get; set; }
        public abstract string Parameter { get; set; }
        public abstract MenuBar Parent { get; }
        public abstract int Priority { get; set; }
        public abstract string Tag { get; set; }
        public abstract string TooltipText { get; set; }
        public abstract ControlType Type { get; }
        public abstract bool Visible { get; set; }
        public abstract int Width { get; set; }
        public abstract int SortedIndex { get; set; }

        /// <summary>
        /// Left empty, so a manager that clears or removes this control has nothing extra to
        /// release for it.
        /// </summary>
        protected internal override void CleanUp()
        {
        }

        /// <summary>
        /// Passes a null bar, leaving it to the subclass's CopyTo to choose the target.
        /// </summary>
        public void Copy(int index)
        {
            this.CopyTo(null, index);
        }

        public void CopyToEnd( MenuBar bar )
        {
            // Uses -1 as the index for the end position, the same value the other *ToEnd overloads
            // pass.
            CopyTo(bar, -1);
        }

        public void CopyToEnd()
        {
            this.CopyTo(null, -1);
        }

        /// <summary>
        /// Deletes the control and first unregisters it from the active manager. RemoveObject calls
        /// CleanUp only when the control is still alive, and then DeleteControl removes the
        /// underlying control.
        /// </summary>
        public void Delete()
        {
            // StopMenuManager sets this flag before shutting the manager down, so any Delete
            // called from then on returns without touching the manager or the control.
            if (MenuManager.IsVSShuttingDown)
                return;

            if (MenuManager.ActiveManager != null)
            {
                MenuManager.ActiveManager.RemoveObject(this);
            }
            DeleteControl();
        }

        public void MoveTo(int index)
        {
            // Like Copy, passes a null bar so the subclass's MoveTo chooses the target bar.
            this.MoveTo(null, index);
        }

        public void MoveToEnd( MenuBar bar )
        {
            MoveTo(bar, -1);
        }

        public void MoveToEnd()
        {
            this.MoveTo((MenuBar) null, -1);
        }
    }
}
