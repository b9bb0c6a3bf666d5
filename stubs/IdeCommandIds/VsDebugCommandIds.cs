// Stand-in for the IDE's debugger command table (the debug command set {C9DD4A59-47FB-11d2-83E7-00C04F9902C1}):
// the ids that no served SDK header holds. Their values are the stand-in's own, free in the header's debugger range
// (VsDbgCmd.h leaves 0x165-0x170 unused); the IDE's own command table gives the real ones.
namespace Microsoft.VisualStudio {
    public static class VsDebugCommandIds {
        /// <summary>The editor's data-tip inspection of the expression under the mouse.</summary>
        public const int InspectDataTips = 0x0166;
        /// <summary>Quick watch opened on the expression being edited.</summary>
        public const int EditQuickWatch = 0x0167;
    }
}
