using System;
using System.Runtime.InteropServices;
using DevExpress.ZenmeRix.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Xunit;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

[Collection("VisualStudioServices")]
public class VisualStudioCommandsTests
{
    // The shell's command name mapping knows Copy of the standard set 97 and nothing else.
    class NameMapping : IVsCmdNameMapping
    {
        public int MapGUIDIDToName(ref Guid pguidCmdGroup, uint dwCmdID, VSCMDNAMEOPTS CmdNamesOpts, out string pbstrCmdName)
        {
            bool known = pguidCmdGroup == VisualStudioCommands.CMDSETID_StandardCommandSet97 && dwCmdID == VisualStudioCommands.cmdidCopy;
            pbstrCmdName = known ? "Edit.Copy" : null;
            return known ? 0 : unchecked((int)0x80004005);
        }
        public int MapNameToGUIDID(string szCmdName, out Guid pguidCmdGroup, out uint pdwCmdID) { throw new NotSupportedException(); }
        public int EnumNames(VSCMDNAMEOPTS CmdNamesOpts, out IEnumString ppEnumString) { throw new NotSupportedException(); }
        public int GetLastUpdated(out uint pLastUpdated) { throw new NotSupportedException(); }
        public int EnumMacroNames(VSCMDNAMEOPTS MacroNamesOpts, out IEnumString ppEnumString) { throw new NotSupportedException(); }
    }
    class Shell : IOleServiceProvider
    {
        readonly NameMapping _Mapping = new NameMapping();
        public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
        {
            bool served = guidService == typeof(SVsCmdNameMapping).GUID;
            ppvObject = served ? Marshal.GetIUnknownForObject(_Mapping) : IntPtr.Zero;
            return served ? 0 : unchecked((int)0x80004002);
        }
    }

    [Fact]
    public void GetCommandName_NamesKnownCommands_AndGivesEmptyForOthers()
    {
        VisualStudioServices.Start(new Shell());
        try
        {
            Assert.Equal("Edit.Copy", VisualStudioCommands.GetCommandName(VisualStudioCommands.CMDSETID_StandardCommandSet97, VisualStudioCommands.cmdidCopy));
            Assert.Equal(string.Empty, VisualStudioCommands.GetCommandName(VisualStudioCommands.CMDSETID_StandardCommandSet2K, VisualStudioCommands.cmdidCopy));
        }
        finally
        {
            VisualStudioServices.Stop();
        }
    }
}
