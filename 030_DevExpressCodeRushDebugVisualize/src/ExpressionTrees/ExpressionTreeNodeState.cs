/*
 * Keeps a node's mouse-over, expanded, waiting-for-line-animation and focus state as bits of one
 * flags field. Each setter returns early when the value would not change and otherwise flips its
 * bits and raises a change event. IsExpanded and WaitingForLineAnimation share
 * CanDisplayChildrenChanged because CanDisplayChildren is computed from both of them.
 */
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.TextEditor;
using System;

namespace DevExpress.CodeRush.DebugVisualizer.ExpressionTrees {
    public class ExpressionTreeNodeState {
        /// <summary>
        /// Each member is a distinct power of two, so every state toggles independently; None, the
        /// default, means all booleans are false and Focus is NotFocused.
        /// </summary>
        [Flags]
        enum StateFlags {
            None              = 0,
            IsMouseOver       = 1, // MouseOver
            IsExpanded        = 2,
            WaitingForLineAnimation = 4,
            IsFocused         = 8,
            ChildIsFocused    = 16,
        }
        StateFlags flags;
        public bool IsMouseOver {
            get { return (flags & StateFlags.IsMouseOver) != 0; }
            set {
                if(IsMouseOver == value)
                    return;
                if(value)
                    flags |= StateFlags.IsMouseOver;
                else
                    flags &= ~StateFlags.IsMouseOver;
                OnIsMouseOverChanged(EventArgs.Empty);
            }
        }
        public ExpressionTreeNodeFocus Focus {
            get {
                // IsFocused is tested before ChildIsFocused, so Focused would win if both bits
                // were set; the setter keeps at most one of them.
                if((flags & StateFlags.IsFocused) != 0)
                    return ExpressionTreeNodeFocus.Focused;
                if((flags & StateFlags.ChildIsFocused) != 0)
                    return ExpressionTreeNodeFocus.ChildFocused;
                return ExpressionTreeNodeFocus.NotFocused;
            }
            set {
                if(Focus == value)
                    return;
                // Both focus bits are cleared first and at most one is set again, so NotFocused,
                // or any other value, leaves both clear.
                StateFlags flagsToClear = StateFlags.IsFocused | StateFlags.ChildIsFocused;
                StateFlags newState = flags & ~flagsToClear;
                switch(value) {
                    case ExpressionTreeNodeFocus.Focused:
                        newState |= StateFlags.IsFocused;
                        break;
                    case ExpressionTreeNodeFocus.ChildFocused:
                        newState |= StateFlags.ChildIsFocused;
                        break;
                }
                flags = newState;
                OnFocusChanged(EventArgs.Empty);
            }
        }
        public bool IsExpanded {
            get { return (flags & StateFlags.IsExpanded) != 0; }
            set {
                if(IsExpanded == value)
                    return;
                if(value)
                    flags |= StateFlags.IsExpanded;
                else
                    flags &= ~StateFlags.IsExpanded;
                // CanDisplayChildrenChanged fires even when CanDisplayChildren keeps its value,
                // e.g. collapsing a node that is still waiting for animation gives false before
                // and after.
                OnCanDisplayChildrenChanged(EventArgs.Empty);
            }
        }
        public bool WaitingForLineAnimation {
            get { return (flags & StateFlags.WaitingForLineAnimation) != 0; }
            set {
                if(WaitingForLineAnimation == value)
                    return;
                if(value)
                    flags |= StateFlags.WaitingForLineAnimation;
                else
                    flags &= ~StateFlags.WaitingForLineAnimation;
                OnCanDisplayChildrenChanged(EventArgs.Empty);
            }
        }
        public bool CanDisplayChildren {
            // Example: expanded and waiting gives false; clearing the wait flag then gives true
            // and raises CanDisplayChildrenChanged.
            get { return IsExpanded && !WaitingForLineAnimation; }
        }
        public event EventHandler FocusChanged;
        /// <summary>
        /// With no subscribers the null-conditional invoke does nothing; subclasses can override
        /// these to intercept notifications.
        /// </summary>
        protected virtual void OnFocusChanged(EventArgs e) {
            FocusChanged?.Invoke(this, e);
        }
        public event EventHandler IsMouseOverChanged;
        protected virtual void OnIsMouseOverChanged(EventArgs e) {
            IsMouseOverChanged?.Invoke(this, e);
        }
        public event EventHandler CanDisplayChildrenChanged;
        protected virtual void OnCanDisplayChildrenChanged(EventArgs e) {
            CanDisplayChildrenChanged?.Invoke(this, e);
        }
    }
}
