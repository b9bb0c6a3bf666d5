/*
 * Runs Visual Studio OLE commands from the emergency command set by matching a command ID to one
 * of the imported IAction instances and executing it. EmergencyImporter builds a small MEF
 * container from only three types: the default listener chain, this listener and the about-dialog
 * action. It fills its own listener-chain import from that container and returns itself as
 * IEmergencyServices.
 */
using Microsoft.VisualStudio.OLE.Interop;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using DevExpress.CodeRush.VisualStudio;
using DevExpress.CodeRush.VisualStudio.Commands;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.Platform;

namespace DevExpress.CodeRush.Package {
    [Export(typeof(IOleCommandListener))]
    class EmergencyCommandListener : IOleCommandListener, IHasOrder {
        [ImportMany]
        private List<IAction> EmergencyActions { get; set; }

        /// <summary>
        /// The ID map is rebuilt on every lookup from the package and emergency command-set GUIDs.
        /// The first action whose mapped ID equals commandId wins, and null means no match.
        /// </summary>
        private IAction GetEmergencyAction(uint commandId) {
            Guid packageGuid = GuidList.PackageGuid;
            Guid emergencyCmdSetGuid = GuidList.EmergencyCmdSetGuid;
            CommandRegistration registration = new CommandRegistration(packageGuid, emergencyCmdSetGuid);
            ActionToVsctCommandIdMap actionToVsctCommandIdMap = new ActionToVsctCommandIdMap(registration);
            return EmergencyActions.FirstOrDefault(a => actionToVsctCommandIdMap.GetCommandId(a) == commandId);
        }
        public bool Execute(Guid cmdGroup, uint cmdID, uint cmdexecopt, ref object varIn, ref object varOut) {
            IAction action = GetEmergencyAction(cmdID);
            if (action == null)
                return false;
            // Clears parameter values left over from an earlier run, so they do not leak into this
            // one.
            if (action.Parameters != null)
                action.Parameters.ClearValues();
            ActionExecuteInfo executeInfo = new ActionExecuteInfo();
            executeInfo.Option = ActionFlagsUtil.ToActionPromptOption((OLECMDEXECOPT)cmdexecopt);
            executeInfo.Input = varIn;
            executeInfo.Output = varOut;
            executeInfo.Handled = false;

            ((IExecutableAction)action).DoExecute(executeInfo);
            // The action may replace the output, so it is copied back to the ref argument before
            // Handled is returned.
            varOut = executeInfo.Output;
            return executeInfo.Handled;
        }

        public bool IsKnownCmdGroup(Guid cmdGroupGuid) {
            return cmdGroupGuid == GuidList.EmergencyCmdSetGuid;
        }

        /// <summary>
        /// Reports every command as supported without inspecting prgCmds or pCmdText.
        /// </summary>
        public bool QueryStatus(Guid cmdGroup, uint cmdsCount, OLECMD[] prgCmds, IntPtr pCmdText, out int result) {
            result = (int)tagOLECMDF.OLECMDF_SUPPORTED;
            return true;
        }

        public int Order {
            get { return 0; }
        }
    }
    class EmergencyImporter : IEmergencyServices {
        [Import]
        public IOleCommandListenerChain OleCommandListenerChain { get; set; }
        public static IEmergencyServices ImportEmergency() {
            CompositionService container = new TypeCatalog(new List<Type>()
            {
                typeof(DefaultOleCommandListenerChain),
                typeof(EmergencyCommandListener),
                typeof(DevExpress.CodeRush.Foundation.About.ShowAboutDialogAction)
            }).CreateCompositionService();
            EmergencyImporter importer = new EmergencyImporter();
            // SatisfyImportsOnce fills OleCommandListenerChain, and the container does not track
            // the importer for later recomposition.
            container.SatisfyImportsOnce(importer);
            return importer;
        }
    }

}
