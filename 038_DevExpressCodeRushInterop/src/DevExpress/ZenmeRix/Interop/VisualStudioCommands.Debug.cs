namespace DevExpress.ZenmeRix.Interop
{
    using Microsoft.VisualStudio;

    public static partial class VisualStudioCommands
    {
        /// <summary>
        /// The debugger's commands of the standard command set (StandardCommandSet97).
        /// </summary>
        public enum ECMD
        {
            STOPDEBUGGING = cmdidStop,
            STEPINTO = cmdidStepInto,
            STEPOVER = cmdidStepOver,
            STEPOUT = cmdidStepOut,
            SETNEXTSTATEMENT = cmdidSetNextStatement,
            STARTDEBUGGING = cmdidStart,
            RESTART = cmdidRestart,
        }

        #region VsDebugCommandSet Command IDs
        public const int cmdidBreakpointsWindow         = 0x0100;
        public const int cmdidWatchWindow               = 0x0300;
        public const int cmdidInspectDataTips           = VsDebugCommandIds.InspectDataTips;
        public const int cmdidEditQuickWatch            = VsDebugCommandIds.EditQuickWatch;
        #endregion
    }
}
