/*
 * Wraps one Visual Studio CommandBarControl and forwards most properties and actions straight to
 * it. Enumerations are converted through EnumConverter, and the control's one-based Index is
 * shifted to the zero-based Index exposed here. Setting Enabled remembers the requested value. If
 * the COM assignment throws, it is retried every 100 ms on a Windows Forms timer until an
 * assignment succeeds or the control is deleted. MoveTo replaces the wrapped control with the one
 * Move returns, carrying its Enabled state and SortedIndex across. Identity rests on the wrapped
 * object: Equals compares it and GetHashCode uses its InstanceId.
 */
namespace DevExpress.CodeRush.VisualStudio.Menus.Impl10
{
    using System;
    using EnvDTE;
    using Microsoft.VisualStudio.CommandBars;

    /// <summary>
    /// Represents a Visual Studio menu control.
    /// </summary>
    public class MenuControl10 : MenuControl
    {
        #region Fields

        /// <summary>
        /// The wrapped control, replaced by MoveTo with the control object that Move returns.
        /// </summary>
        CommandBarControl _Control;
        /// <summary>
        /// A retry timer that exists only while a failed Enabled assignment is pending.
        /// </summary>
        System.Windows.Forms.Timer _EnableTimer;
        /// <summary>
        /// The last requested Enabled value. The retry timer reapplies it, so a newer request
        /// replaces an older pending one.
        /// </summary>
        bool _Enable;
        /// <summary>
        /// Stays -1 until assigned; MoveTo copies it to the wrapper of the moved control.
        /// </summary>
        private int _SortedIndex = -1;

        #endregion

        #region Constructors

        /// <summary>
        /// Rejects null so that Control holds a value from the start; Initialize runs once the
        /// control is stored.
        /// </summary>
        internal MenuControl10(CommandBarControl control)
        {
            if (control == null)
                throw new ArgumentNullException("control");

            _Control = control;
            Initialize();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Each call first cancels any pending retry. If the assignment throws, a new 100 ms timer
        /// is started whose tick calls this method again. That call stops the timer and tries
        /// again, and on another failure it starts a fresh timer, so retries repeat until one
        /// assignment goes through.
        /// </summary>
        private void SetEnable(bool enable)
        {
            StopTimerIfNeeded();
            try
            {
                Control.Enabled = enable;
            }
            catch
            {
                _EnableTimer = new System.Windows.Forms.Timer();
                _EnableTimer.Interval = 100;
                _EnableTimer.Tick += new EventHandler(EnableTimer_Tick);
                _EnableTimer.Start();
            }
        }

        /// <summary>
        /// Detaches the tick handler and drops the timer. The removal matches because delegates
        /// built from the same method and target compare equal.
        /// </summary>
        private void StopTimerIfNeeded()
        {
            if (_EnableTimer == null)
                return;

            _EnableTimer.Stop();
            _EnableTimer.Tick -= new EventHandler(EnableTimer_Tick);
            _EnableTimer = null;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Stops any retry first so that no tick touches the control after deletion. A failure to
        /// delete is logged and not rethrown.
        /// </summary>
        protected override void DeleteControl()
        {
            StopTimerIfNeeded();
            try
            {
                Control.Delete(false);
            }
            catch (Exception ex)
            {
                DevExpress.CodeRush.Platform.Diagnostics.Log.SendException(ex);
            }
        }
        #endregion

        #region protected properties

        /// <summary>
        /// Reading InstanceId throws once the underlying COM control is gone, so any exception
        /// there means the control is no longer alive. The value itself is unused.
        /// </summary>
        protected internal override bool IsAlive
        {
            get
            {
                try
                {
                    int id = Control.InstanceId;
                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        #endregion

        #region Internal and Private properties

        /// <summary>
        /// Throws ObjectDisposedException when no control is held.
        /// </summary>
        public CommandBarControl Control
        {
            get
            {
                if (_Control == null)
                    throw new ObjectDisposedException("Control");

                return _Control;
            }
        }


        internal virtual void SaveState()
        {
        }

        internal virtual void RestoreState()
        {
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Equal only for wrappers of exactly the same runtime type that hold the same control
        /// reference, so a MenuControl10 and a subclass never compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (obj.GetType() != this.GetType())
                return false;

            return this._Control == ((MenuControl10)obj)._Control;
        }

        /// <summary>
        /// Uses the control's InstanceId, the same key MenuManager10.GetControl uses to look
        /// wrappers up.
        /// </summary>
        public override int GetHashCode()
        {
            return Control.InstanceId;
        }

        public override string ToString()
        {
            return Control.Caption;
        }

        /// <summary>
        /// A null bar or a negative index becomes Type.Missing, so the COM call treats it as
        /// omitted. Otherwise the zero-based index is shifted, so 0 becomes position 1. A non-null
        /// bar must be a MenuBar10.
        /// </summary>
        public override void CopyTo(MenuBar bar, int index)
        {
            object Bar = bar != null ? ((MenuBar10)bar).Bar : System.Type.Missing;
            object Index = index >= 0 ? index + 1 : System.Type.Missing;
            Control.Copy(Bar, Index);
        }

        public override void Execute()
		{
			Control.Execute();
		}

        /// <summary>
        /// Skips the move when the target is the current parent and the control already sits at the
        /// requested index. When no bar is given, the parent is used as the target and the same
        /// index check applies. Move returns a new control, which replaces the wrapped one. Enabled
        /// is restored on it if it changed, and the manager's wrapper for the new control receives
        /// this SortedIndex.
        /// </summary>
        public override void MoveTo(MenuBar bar, int index)
        {
            object Bar = bar != null ? ((MenuBar10)bar).Bar : System.Type.Missing;
            object Index = index >= 0 ? index + 1 : System.Type.Missing;
            CommandBar parent = Control.Parent;

            if (parent != null && Bar == parent && index >= 0)
                if (this.Index == index)
                    return;

            if (parent != null && Bar == System.Type.Missing)
            {
                Bar = parent;
                if (index >= 0)
                    if (this.Index == index)
                        return;
            }

            // Captured before the move so the new control can be given the same enabled state.
            bool enabled = _Control.Enabled;

            _Control = Control.Move(Bar, Index);

            if (_Control.Enabled != enabled)
                _Control.Enabled = enabled;

            MenuManager.ActiveManager.GetControl(_Control).SortedIndex = this.SortedIndex;
        }

        public override void Reset()
        {
            Control.Reset();
        }

        public override void SetFocus()
        {
            Control.SetFocus();
        }

        #endregion

        #region Public properties

        public override bool BeginGroup
        {
            get
            {
                return Control.BeginGroup;
            }
            set
            {
                Control.BeginGroup = value;
            }
        }

        public override bool BuiltIn
        {
            get { return Control.BuiltIn; }
        }

        public override string Caption
        {
            get
            {
                return Control.Caption;
            }
            set
            {
                Control.Caption = value;
            }
        }

        /// <summary>
        /// Resolves the command in two steps. CommandInfo gives the group and id for this control,
        /// then Commands.Item looks the command up by them. Either failure is logged and yields
        /// null rather than throwing.
        /// </summary>
        public override Command Command
        {
            get
            {
                Commands cmds = ((MenuManager10)MenuManager.ActiveManager).DTE.Commands;
                string group;
                int id;

                try
                {
                    cmds.CommandInfo(Control, out group, out id);
                }
                catch (Exception ex)
                {
                    DevExpress.CodeRush.Platform.Diagnostics.Log.SendException("Could not retrieve command for MenuControl.", ex);
                    return null;
                }

                try
                {
                    return cmds.Item(group, id);
                }
                catch (Exception ex)
                {
                    DevExpress.CodeRush.Platform.Diagnostics.Log.SendException(
                        string.Format("Could not retrieve command for MenuControl (group = {0}, id = {1})", group, id), ex);
                    return null;
                }
            }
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

        /// <summary>
        /// The getter reads the control directly, so it can differ from the requested value while a
        /// retry is pending.
        /// </summary>
        public override bool Enabled
        {
            get { return Control.Enabled; }
            set
            {
                _Enable = value;
                SetEnable(_Enable);
            }
        }

        public override int Height
        {
            get { return Control.Height; }
            set { Control.Height = value; }
        }

        public override int HelpContextID
        {
            get { return Control.HelpContextId; }
            set { Control.HelpContextId = value; }
        }

        public override string HelpFile
        {
            get { return Control.HelpFile; }
            set { Control.HelpFile = value; }
        }

        public override int ID
        {
            get { return Control.Id; }
        }

        /// <summary>
        /// The control's Index is one-based, so position 1 is returned as 0.
        /// </summary>
        public override int Index
        {
            get { return Control.Index - 1; }
        }

        public override bool IsPriorityDropped
        {
            get { return Control.IsPriorityDropped; }
        }

        public override ControlOLEUsage OLEUsage
        {
            get
            {
                return EnumConverter.ToControlOLEUsage(Control.OLEUsage);
            }
            set
            {
                Control.OLEUsage = EnumConverter.ToMsoControlOLEUsage(value);
            }
        }

        /// <summary>
        /// When the control rejects the property, the getter returns a marker string and the setter
        /// drops the value instead of throwing.
        /// </summary>
        public override string OnAction
        {
            get
            {
                try
                {
                    return Control.OnAction;
                }
                catch
                {
                    return "<<property not supported>>";
                }
            }
            set
            {
                try
                {
                    Control.OnAction = value;
                }
                catch
                {
                }
            }
        }

        public override string Parameter
        {
            get
            {
                return Control.Parameter;
            }
            set
            {
                Control.Parameter = value;
            }
        }

        /// <summary>
        /// Looks the parent up through the active manager, which reuses a stored wrapper for the
        /// bar when it finds one.
        /// </summary>
        public override MenuBar Parent
        {
            get
            {
                return MenuManager.ActiveManager.GetBar(Control.Parent);
            }
        }

        public override int Priority
        {
            get
            {
                return Control.Priority;
            }
            set
            {
                Control.Priority = value;
            }
        }

        public override string Tag
        {
            get
            {
                return Control.Tag;
            }
            set
            {
                Control.Tag = value;
            }
        }

        public override string TooltipText
        {
            get
            {
                return Control.TooltipText;
            }
            set
            {

            }
        }

        public override ControlType Type
        {
            get
            {
                return EnumConverter.ToControlType(Control.Type);
            }
        }

        public override bool Visible
        {
            get
            {
                return Control.Visible;
            }
            set
            {
                Control.Visible = value;
            }
        }

        public override int Width
        {
            get
            {
                return Control.Width;
            }
            set
            {
                Control.Width = value;
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Each tick retries with the latest requested value.
        /// </summary>
        void EnableTimer_Tick(object sender, EventArgs e)
        {
            SetEnable(_Enable);
        }

        #endregion

        #region ISortable Members

        public override int SortedIndex
        {
            get { return _SortedIndex; }
            set { _SortedIndex = value; }
        }
        #endregion
    }
}
