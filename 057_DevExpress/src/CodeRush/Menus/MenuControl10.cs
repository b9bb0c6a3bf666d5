/*
 * Wraps one Visual Studio command bar control and passes most property reads and writes straight
 * to it, converting between the zero-based indexes callers use and the one-based positions of the
 * command bar object. Setting Enabled goes through SetEnable: if the write throws, a 100 ms
 * WinForms timer calls SetEnable again with the latest requested value until a write succeeds.
 * MoveTo replaces the wrapped object with the one the move returns, so Equals and GetHashCode
 * follow the new object afterwards. GetHashCode returns the control's InstanceId, the same value
 * MenuManager10.GetControl passes to FindObject.
 */
using System;
using Microsoft.VisualStudio.CommandBars;
using DevExpress.CodeRush.Diagnostics.Menus;
using System.Threading;
using EnvDTE;
using System.Windows.Forms;

namespace DevExpress.CodeRush.Menus
{
    public class MenuControl10 : MenuControl
    {
        /// <summary>
        /// The wrapped command bar object, set by the constructor and replaced by MoveTo; the
        /// Control property throws if it is null.
        /// </summary>
        private CommandBarControl _Control;
        private System.Windows.Forms.Timer _EnableTimer;
        /// <summary>
        /// Last value given to the Enabled setter; each timer retry rereads it, so the newest
        /// request wins.
        /// </summary>
        private bool _Enable;

        internal MenuControl10(CommandBarControl control)
        {
            if (control == null)
                throw new ArgumentNullException("control");
            _Control = control;
            Initialize();
        }

        /// <summary>
        /// Writes the enabled state, and if the command bar object throws, retries every 100 ms
        /// from a timer until a write succeeds. The old timer is stopped first, so this wrapper
        /// holds at most one retry timer, and a successful write leaves none running.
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
                _EnableTimer.Tick += EnableTimer_Tick;
                _EnableTimer.Start();
            }
        }

        /// <summary>
        /// Stops the retry timer and detaches its Tick handler so it can no longer call SetEnable;
        /// does nothing when no retry is pending.
        /// </summary>
        private void StopTimerIfNeeded()
        {
            if (_EnableTimer == null)
                return;
            _EnableTimer.Stop();
            _EnableTimer.Tick -= EnableTimer_Tick;
            _EnableTimer = null;
        }

        protected override void DeleteControl()
        {
            // A pending enable retry is stopped first so that no later Tick writes to the control
            // being deleted.
            StopTimerIfNeeded();
            try
            {
                // Failures are logged, not rethrown, so deleting a control that is already gone
                // does not break the caller.
                Control.Delete(false);
            }
            catch (Exception x)
            {
                try
                {
                    Log.SendException(x);
                }
                catch
                {
                    // don't let log exceptions propagate
                }
            }
        }

        /// <summary>
        /// True while the wrapped object still answers a property read; any exception from the
        /// probe gives false.
        /// </summary>
        protected override bool IsAlive
        {
            get
            {
                try
                {
                    // if the control's dead, this'll throw
                    if (Control.InstanceId == 0) { }

                    return true;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Every member reads the wrapped object through here, so a null _Control surfaces as
        /// ObjectDisposedException rather than NullReferenceException.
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

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (obj.GetType() != GetType())
                return false;
            // Two wrappers are equal only when they have exactly the same runtime type and hold
            // the same command bar object reference.
            return _Control == ((MenuControl10)obj)._Control;
        }

        public override int GetHashCode()
        {
            // InstanceId is also the key MenuManager10.GetControl uses to find a cached wrapper;
            // reading it goes through Control, so this throws once _Control is null.
            return Control.InstanceId;
        }

        public override string ToString()
        {
            return Control.Caption;
        }

        public override void CopyTo(MenuBar bar, int index)
        {
            // A null bar and a negative index both become Type.Missing, which leaves that choice
            // to the command bar object; the index is shifted to one-based, e.g. 0 becomes 1.
            Object oBar = (bar != null) ? ((MenuBar10)bar).Bar : System.Type.Missing;
            Object oIndex = (index >= 0) ? (object)(index + 1) : System.Type.Missing;

            Control.Copy(oBar, oIndex);
        }

        public override void Execute()
        {
            Control.Execute();
        }

        public override void MoveTo(MenuBar bar, int index)
        {
            // Same argument mapping as CopyTo: a null bar or negative index becomes Type.Missing,
            // and index 2 becomes position 3.
            Object oBar = (bar != null) ? ((MenuBar10)bar).Bar : (object)System.Type.Missing;
            Object oIndex = (index >= 0) ? (object)(index + 1) : System.Type.Missing;

            CommandBar oldBar = Control.Parent;
            // Nothing to do when the target is the current parent (compared by reference) and the
            // zero-based Index already equals the requested index.
            if (oldBar != null && oBar == oldBar && index >= 0 && this.Index == index)
                return;

            // With no bar given, the move stays within the current parent and is skipped when the
            // control is already at the requested index.
            if (oldBar != null && oBar == System.Type.Missing)
            {
                oBar = oldBar;
                if (index >= 0 && this.Index == index)
                    return;
            }

            // Move returns the control at its new place, which replaces _Control; the enabled
            // state is read beforehand and written back if the moved control reports a different
            // value.
            bool oldEnabled = _Control.Enabled;
            _Control = Control.Move(oBar, oIndex);
            if (_Control.Enabled != oldEnabled)
                _Control.Enabled = oldEnabled;

            // Looks up, or creates, the manager's wrapper for the moved control and copies this
            // SortedIndex onto it, so the sort position survives even when that wrapper is a
            // different instance.
            VSCore.Manager.Menus.GetControl(_Control).SortedIndex = this.SortedIndex;
        }

        internal virtual void SaveState()
        {
        }

        internal virtual void RestoreState()
        {
        }

        public override void Reset()
        {
            Control.Reset();
        }

        public override void SetFocus()
        {
            Control.SetFocus();
        }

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
            get
            {
                return Control.BuiltIn;
            }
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
        /// Resolves the command in two steps, each logged and turned into null on failure:
        /// CommandInfo yields the command group and numeric ID for this control, then Commands.Item
        /// looks the command up by that pair.
        /// </summary>
        public override Command Command
        {
            get
            {
                Commands commands = ((MenuManager10)VSCore.Manager.Menus).DTE.Commands;

                string group;
                int id;
                try
                {
                    commands.CommandInfo(Control, out group, out id);
                }

                catch (Exception x)
                {
                    Log.SendException("Could not retrieve command for MenuControl.", x);
                    return null;
                }

                try
                {
                    return commands.Item(group, id);
                }

                catch (Exception x)
                {
                    Log.SendException(String.Format("Could not retrieve command for MenuControl (group = {0}, id = {1})", group, id), x);
                    return null;
                }
            }
        }

        public override string DescriptionText
        {
            get
            {
                return String.Empty;
            }
            set
            {

            }
        }

        public override bool Enabled
        {
            get
            {
                return Control.Enabled;
            }
            set
            {
                _Enable = value;
                SetEnable(_Enable);
            }
        }

        public override int Height
        {
            get
            {
                return Control.Height;
            }
            set
            {
                Control.Height = value;
            }
        }

        public override int HelpContextID
        {
            get
            {
                return Control.HelpContextId;
            }
            set
            {
                Control.HelpContextId = value;
            }
        }

        public override string HelpFile
        {
            get
            {
                return Control.HelpFile;
            }
            set
            {
                Control.HelpFile = value;
            }
        }

        public override int ID
        {
            get { return Control.Id; }
        }

        public override int Index
        {
            get
            {
                // Converts the one-based command bar index to zero-based, e.g. 3 becomes 2; MoveTo
                // compares this value with the requested index.
                return Control.Index - 1;
            }
        }

        public override bool IsPriorityDropped
        {
            get
            {
                return Control.IsPriorityDropped;
            }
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

        public override string OnAction
        {
            get
            {
                // Some controls do not support OnAction; the getter returns a fixed placeholder
                // string instead of throwing, and the setter ignores the failure.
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

        public override MenuBar Parent
        {
            get
            {
                // Goes through the manager so that an existing MenuBar wrapper for the parent bar
                // is reused when one is cached.
                return VSCore.Manager.Menus.GetBar(Control.Parent);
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
                if (value == null)
                {
                    string dummy = string.Empty;
                }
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

        /// <summary>
        /// Retry callback for SetEnable; each tick either succeeds and stops the timer, or stops it
        /// and starts a fresh one.
        /// </summary>
        private void EnableTimer_Tick(object sender, EventArgs e)
        {
            SetEnable(_Enable);
        }

        /// <summary>
        /// -1 until a value is assigned; MoveTo copies it onto the moved control's wrapper.
        /// </summary>
        private int _SortedIndex = -1;

        public override int SortedIndex
        {
            get
            {
                return _SortedIndex;
            }

            set
            {
                _SortedIndex = value;
            }
        }
    }
}
