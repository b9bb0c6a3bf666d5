/*
 * Runs a Visual Studio command, or looks up its first shortcut, from the command's full name. Both
 * public methods get the DTE from VSServices.Instance and resolve the command through GetCommand.
 * They return quietly (null for GetCommandShortcut) whenever a service, the command or a binding
 * is missing.
 */
using EnvDTE;
using EnvDTE80;
using Microsoft.VisualStudio.Shell.Interop;

namespace DevExpress.CodeRush.VisualStudio.Helpers
{
    public class VSCommandsHelper
    {
        /// <summary>
        /// The name is first checked with the shell's command-name mapping service. Only when
        /// MapNameToGUIDID succeeds is the DTE Commands collection asked for the item, so a name
        /// the mapping rejects yields null without querying the DTE.
        /// </summary>
        private static Command GetCommand(DTE2 dte, string fullName)
        {
            if (dte == null || string.IsNullOrEmpty(fullName))
            {
                return null;
            }
            IVsServices services = VSServices.Instance;
            if (services == null)
            {
                return null;
            }
            IVsCmdNameMapping mapping = services.Query<SVsCmdNameMapping, IVsCmdNameMapping>();
            if (mapping == null)
            {
                return null;
            }
            uint commandID;
            System.Guid commandGuid;
            int result = mapping.MapNameToGUIDID(fullName, out commandGuid, out commandID);
            // A nonzero HRESULT means the mapping failed; the GUID and ID it returns are not used
            // further.
            if (result != 0)
            {
                return null;
            }
            return dte.Commands.Item(fullName, -1);
        }

        private static DTE2 GetDTE()
        {
            IVsServices services = VSServices.Instance;
            if (services == null)
            {
                return null;
            }
            return services.DTE;
        }
        /// <summary>
        /// Returns the first non-empty string in the command's Bindings array, or an empty string
        /// when the command, the array or every usable entry is missing.
        /// </summary>
        private static string GetFirstBinding(Command command)
        {
            if (command == null)
            {
                return string.Empty;
            }
            object[] bindings = command.Bindings as object[];
            if (bindings == null)
            {
                return string.Empty;
            }
            if (bindings == null || bindings.Length == 0)
            {
                return string.Empty;
            }
            foreach (object binding in bindings)
            {
                string bindingValue = binding as string;
                if (!string.IsNullOrEmpty(bindingValue))
                {
                    return bindingValue;
                }
            }
            return string.Empty;
        }

        public static void ExecuteCommand(string fullName)
        {
            DTE2 dte = GetDTE();
            if (dte == null)
            {
                return;
            }
            Command command = GetCommand(dte, fullName);
            if (command == null)
            {
                return;
            }
            object customIn = null;
            object customOut = null;
            // The command is raised by its GUID and ID with no input or output arguments.
            dte.Commands.Raise(command.Guid, command.ID, ref customIn, ref customOut);
        }

        public static VsShortcut GetCommandShortcut(string fullName)
        {
            DTE2 dte = GetDTE();
            if (dte == null)
            {
                return null;
            }
            Command command = GetCommand(dte, fullName);
            if (command == null)
            {
                return null;
            }
            // Only the first binding is used, so a command with several shortcuts reports just
            // one.
            string binding = GetFirstBinding(command);
            if (string.IsNullOrEmpty(binding))
            {
                return null;
            }
            return new VsShortcut(binding, command.Name, command.Guid, command.ID);
        }
    }
}
