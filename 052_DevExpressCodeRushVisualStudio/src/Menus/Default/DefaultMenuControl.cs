/*
 * Implements the MenuControl contract with no underlying menu: every action method does nothing,
 * every setter discards its value, and every getter returns a fixed default. It is the base class
 * for the button, combo box and popup variants. DefaultMenuManager returns it from CreateControl,
 * CreateControlForCommand and GetControl. The control always reports itself alive, but invisible,
 * disabled, without a caption and without a command. Callers can use it in place of a real
 * control.
 */
using System;
using DevExpress.CodeRush.Platform;
using EnvDTE;
using System.ComponentModel;

namespace DevExpress.CodeRush.VisualStudio.Menus.Default
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class DefaultMenuControl : MenuControl
    {
        #region MenuControl Members
        /// <summary>
        /// There is no backing item, so deleting removes nothing.
        /// </summary>
        protected override void DeleteControl()
        {
        }

        public override void CopyTo(MenuBar bar, int index)
        {
        }

        /// <summary>
        /// There is no command behind the control, so Execute runs nothing.
        /// </summary>
        public override void Execute()
        {
        }

        public override void MoveTo(MenuBar bar, int index)
        {
        }

        public override void Reset()
        {
        }

        public override void SetFocus()
        {
        }

        /// <summary>
        /// Always reports alive, so code that checks IsAlive before use keeps treating the control
        /// as valid.
        /// </summary>
        protected internal override bool IsAlive
        {
            get { return true; }
        }

        public override bool BeginGroup
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public override bool BuiltIn
        {
            get { return false; }
        }

        public override string Caption
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

        /// <summary>
        /// No command is associated, so callers reading Command get null and must handle it.
        /// </summary>
        public override Command Command
        {
            get { return null; }
        }

        public override string DescriptionText
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

        public override bool Enabled
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public override int Height
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        public override int HelpContextID
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        public override string HelpFile
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

        public override int ID
        {
            get { return 0; }
        }

        public override int Index
        {
            get { return 0; }
        }

        public override bool IsPriorityDropped
        {
            get { return false; }
        }

        public override ControlOLEUsage OLEUsage
        {
            get
            {
                return ControlOLEUsage.Unknown;
            }
            set
            {
            }
        }

        public override string OnAction
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

        public override string Parameter
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

        /// <summary>
        /// Each read builds a new DefaultMenuBar, so Parent is never null, but two reads give
        /// different objects.
        /// </summary>
        public override MenuBar Parent
        {
            get
            {
                return new DefaultMenuBar();
            }
        }

        public override int Priority
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        public override string Tag
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

        public override string TooltipText
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

        public override ControlType Type
        {
            get { return ControlType.Unknown; }
        }

        public override bool Visible
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public override int Width
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }

        /// <summary>
        /// SortedIndex reads -1 while Index reads 0, and its setter discards the value.
        /// </summary>
        public override int SortedIndex
        {
            get { return -1; }
            set { }
        }
        #endregion
    }
}
