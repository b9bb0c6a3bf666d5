/*
 * Collects Visual Studio key bindings and checks shortcuts against them. The base list tests chord
 * prefixes, removes duplicates and formats its entries. The global subclass fills itself from
 * every command in the environment and reloads lazily after a Tools Options command runs. It
 * returns the available bindings that conflict with a shortcut and belong to commands not
 * registered for a given action.
 */
using System;
using System.Text;
using System.Collections.Generic;
using EnvDTE;

namespace DevExpress.CodeRush.Core
{
    public class VsBindingList : List<VsBinding>
    {
        public bool HasFirstKey(ShortcutBase firstKey)
        {
            if (firstKey == null)
                return false;

            // Only two-key bindings whose first key matches count, so true means the shortcut
            // starts an available chord.
            foreach (VsBinding binding in this)
                if (binding.FirstKey != null && binding.FirstKey.Conflicts(firstKey) &&
                    binding.SecondKey != null && binding.IsAvailable)
                    return true;
            return false;
        }

        public void AddIfNeeded(VsBinding binding)
        {
            // Duplicates are found with VsBinding.Equals, in a linear scan.
            foreach (VsBinding found in this)
                if (found.Equals(binding))
                    return;
            Add(binding);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            foreach (VsBinding binding in this)
            {
                // Each binding gives one line, for example "Edit.Copy : Ctrl+C", followed by ", "
                // and the second key when one exists.
                sb.AppendFormat("{0} : {1}", binding.CommandName, binding.FirstKey);
                if (binding.SecondKey != null)
                    sb.AppendFormat(", {0}", binding.SecondKey);
                sb.Append("\r\n");
            }
            return sb.ToString();
        }
    }

    internal class GlobalVsBindingList : VsBindingList
    {
        private bool _NeedReloadFromVs;

        public GlobalVsBindingList()
        {
            _NeedReloadFromVs = true;
            // This subscription to a static event lasts until CleanUp is called.
            EventNexus.CommandExecuted += CommandExecuted;
        }

        private bool CanGetCommandBindings(Command command)
        {
            return command != null && !string.IsNullOrEmpty(command.Name);
        }

        private void LoadFromVs()
        {
            // The list is rebuilt from scratch. A command that throws is logged and skipped, so
            // one bad command does not stop the others from loading.
            Clear();
            EnvDTE.DTE appObj = CodeRush.ApplicationObject;
            foreach (Command command in appObj.Commands)
            {
                try
                {
                    if (!CanGetCommandBindings(command))
                        continue;

                    // Binding entries that are not strings are ignored by LoadBindings.
                    object[] commandBindings = command.Bindings as object[];
                    if (commandBindings != null)
                        LoadBindings(command.Name, commandBindings);
                }
                catch (Exception ex) { DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.Core.Log>.SendException(ex); }
            }
            _NeedReloadFromVs = false;
        }

        private void LoadBindings(string commandName, object[] bindings)
        {
            if (bindings == null || bindings.Length == 0)
                return;
            foreach (object obj in bindings)
            {
                string binding = obj as string;
                if (binding != null)
                {
                    VsBinding item = new VsBinding(binding, commandName);
                    Add(item);
                }
            }
        }

        public void CleanUp()
        {
            EventNexus.CommandExecuted -= CommandExecuted;
        }

        public VsBindingList GetConflicts(ShortcutBase firstKey, ShortcutBase secondKey, string actionName)
        {
            // The reload happens here, on demand, rather than when the options change.
            if (_NeedReloadFromVs)
                LoadFromVs();
            VsBindingList conflicts = new VsBindingList();
            // A binding is reported only if its keys conflict, its command is available, and that
            // command is not already mapped to actionName.
            foreach (VsBinding binding in this)
                if (binding.HasConflicts(firstKey, secondKey) && binding.IsAvailable && !CodeRush.Command.IsCommandRegisteredForAction(binding.CommandName, actionName))
                    conflicts.AddIfNeeded(binding);
            return conflicts;
        }

        public static GlobalVsBindingList LoadFromVisualStudio()
        {
            GlobalVsBindingList bindingList = new GlobalVsBindingList();
            bindingList.LoadFromVs();
            return bindingList;
        }

        private void CommandExecuted(CommandExecutedEventArgs ea)
        {
            // Only Tools Options commands mark the list stale, since bindings may be changed
            // there.
            if(!ea.IsToolsOptions)
                return;
            _NeedReloadFromVs = true;
        }
    }
}
