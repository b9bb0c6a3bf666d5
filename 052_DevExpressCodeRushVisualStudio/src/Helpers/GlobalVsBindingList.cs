/*
 * Builds a cached list of the keyboard bindings Visual Studio reports for its commands, and finds
 * the bindings that clash with a given one- or two-chord shortcut. LoadFromVs walks the DTE
 * command collection and turns each string binding into a VsShortcut through LoadBindings.
 * GetConflicts first reloads when the needReloadFromVs flag is set, then filters the cached
 * entries with the inherited HasConflicts test and an ICommandRegistrationCheck. The flag starts
 * true and is cleared only after a load finishes. Setting NeedReloadFromVs from outside forces a
 * fresh read on the next query.
 */
using System;
using DevExpress.CodeRush.VisualStudio.Commands;
using DevExpress.CodeRush.Platform.Diagnostics;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace DevExpress.CodeRush.VisualStudio.Helpers
{
    public class GlobalVsBindingList : VsBindingList
    {
        #region Fields
        /// <summary>
        /// True until LoadFromVs completes; GetConflicts checks it so that loading happens lazily.
        /// </summary>
        private bool needReloadFromVs;
        private IServiceProvider serviceProvider;
        #endregion

        #region Ctor
        public GlobalVsBindingList(IServiceProvider serviceProvider)
        {
            this.serviceProvider = serviceProvider;
            // Construction does not read from Visual Studio; the first GetConflicts call does,
            // unless a factory method has already loaded the list.
            needReloadFromVs = true;
        }
        #endregion

        #region Helping methods
        private bool CanGetCommandBindings(EnvDTE.Command command)
        {
            return (command != null) && !string.IsNullOrEmpty(command.Name);
        }

        private void LoadFromVs()
        {
            // Clearing first means a reload replaces the entries rather than appending to them. If
            // the DTE service is unavailable, the list stays empty and the flag stays set, so the
            // next query tries again.
            Clear();
            EnvDTE.DTE dte = serviceProvider.GetService(typeof(SDTE)) as EnvDTE.DTE;
            if (dte == null)
            {
                return;
            }

            foreach (EnvDTE.Command command in dte.Commands)
            {
                // A failure on one command is logged and skipped, so the remaining commands still
                // load.
                try
                {
                    if (!CanGetCommandBindings(command))
                    {
                        continue;
                    }
                    // Bindings is expected as an object array; any other shape skips the command.
                    object[] bindings = command.Bindings as object[];
                    if (bindings == null)
                    {
                        continue;
                    }

                    LoadBindings(command, bindings);
                }
                catch (Exception exc)
                {
                    Log.SendException(exc);
                }
            }

            needReloadFromVs = false;
        }

        /// <summary>
        /// Each string entry becomes one VsShortcut, and non-string entries are ignored. Duplicates
        /// are not filtered here.
        /// </summary>
        private void LoadBindings(EnvDTE.Command command, object[] bindings)
        {
            if (bindings == null || bindings.Length == 0)
            {
                return;
            }
            string name = command.Name;
            string guid = command.Guid;
            int id = command.ID;
            foreach (object o in bindings)
            {
                string binding = o as string;
                if (binding != null)
                {
                    VsShortcut shortcut = new VsShortcut(binding, name, guid, id);
                    Add(shortcut);
                }
            }
        }
        #endregion

        #region Query methods
        public VsBindingList GetConflicts(ICommandRegistrationCheck check, Platform.ShortcutBase firstKey, Platform.ShortcutBase secondKey, string actionName)
        {
            if (needReloadFromVs)
            {
                LoadFromVs();
            }

            VsBindingList result = new VsBindingList();
            foreach(VsShortcut binding in this)
            {
                // A binding is reported only if its keys match and its command is not already the
                // one registered for actionName, so the action's own binding is not counted
                // against it. AddIfNeeded drops entries equal to ones already collected.
                if (HasConflicts(binding, firstKey, secondKey) && !check.IsCommandRegisteredForAction(binding.CommandName, actionName))
                {
                    result.AddIfNeeded(binding);
                }
            }

            return result;
        }
        #endregion

        #region Static factory methods
        public static GlobalVsBindingList LoadFromVisualStudio()
        {
            return LoadFromVisualStudio(ServiceProvider.GlobalProvider);
        }

        /// <summary>
        /// Loads eagerly, so the returned list is filled and its flag cleared unless the DTE
        /// service was missing.
        /// </summary>
        public static GlobalVsBindingList LoadFromVisualStudio(IServiceProvider serviceProvider)
        {
            GlobalVsBindingList result = new GlobalVsBindingList(serviceProvider);
            result.LoadFromVs();
            return result;
        }
        #endregion

        #region Public properties
        public bool NeedReloadFromVs
        {
            get { return needReloadFromVs; }
            set { needReloadFromVs = value; }
        }
        #endregion
    }
}
