/*
 * Keeps a registry of monitors, storing each in an insertion-ordered list and in a name-keyed
 * table so that Add and Remove keep the two in step. Names must be unique: Add rejects a duplicate
 * before touching either collection, and Remove finds a monitor by its current name. InitializeAll
 * walks the list from first added to last, and FinalizeAll walks it in reverse, so monitors are
 * torn down in the opposite order to their setup. A failure in one monitor's Name or hook is
 * logged, and the loop moves on to the next monitor.
 */
using System;
using System.Collections;
using System.ComponentModel;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.ZenmeRix.Collections;

namespace DevExpress.CodeRush.Core
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class MonitorManager
    {
        /// <summary>
        /// Created on first access by MonitorsByIndex; it holds monitors in the order Add was
        /// called, which sets the initialization order.
        /// </summary>
        ArrayList _MonitorsByIndex;
        ArrayList MonitorsByIndex
        {
            get
            {
                if (_MonitorsByIndex == null)
                    _MonitorsByIndex = new ArrayList();
                return _MonitorsByIndex;
            }
        }

        Hashtable _MonitorsByName;
        Hashtable MonitorsByName
        {
            get
            {
                if (_MonitorsByName == null)
                    _MonitorsByName = DictionaryFactory.CreateAdaptiveHash();
                return _MonitorsByName;
            }
        }

        public void Add(Monitor value)
        {
            if (value == null)
                throw new ArgumentNullException("value");
            // The check runs before either collection changes, so a rejected monitor leaves both
            // collections unchanged.
            if (MonitorsByName.ContainsKey(value.Name))
                throw new ArgumentException(String.Format("There is already a monitor with the name, \"{0}\"", value.Name), "value");

            MonitorsByIndex.Add(value);
            MonitorsByName.Add(value.Name, value);
        }

        public void Remove(Monitor value)
        {
            if (value == null)
                throw new ArgumentNullException("value");
            // Only the name is checked; the list removal then drops the first entry that equals
            // value.
            if (!MonitorsByName.ContainsKey(value.Name))
                throw new ArgumentException(String.Format("There is no monitor with the name, \"{0}\"", value.Name), "value");

            MonitorsByIndex.Remove(value);
            MonitorsByName.Remove(value.Name);
        }
        public void InitializeAll(InitializeCause cause)
        {
            // Count is read once, so the loop covers the monitors present when the call began.
            int count = Count;
            if (count == 0)
                return;

            Log.Send("Initializing monitors...");
            for (int i = 0; i < count; i++)
            {
                Monitor monitor = this[i];
                if (monitor == null)
                {
                    Log.SendWarningWithStackTrace("Null monitor encountered at index {0}.", i);
                    continue;
                }
                string name;
                try
                {
                    name = monitor.Name;
                }
                catch (Exception ex)
                {
                    Log.SendException(String.Format("An exception occurred while attempting to call {0} for the monitor at index {1}.", "Monitor.Name", i), ex);
                    // Without a name the monitor can't be identified in the log, so its hook is
                    // skipped.
                    continue;
                }
                Log.Send("Initializing '{0}'...", name);
                try
                {
                    monitor.InitializeMonitor(cause);
                    Log.SendMsg(ImageTypeClass.Success, "'{0}' successfully initialized.", name);
                }
                catch (Exception ex)
                {
                    // The exception is logged and swallowed so that later monitors still
                    // initialize.
                    Log.SendException(String.Format("An exception occured while attempting to call {0} for the '{1}' monitor.", "Monitor.InitializeMonitor()", name), ex);
                    Log.SendMsg(ImageTypeClass.Failure, "'{0}' *NOT* initialized properly.", name);
                }
            }
        }
        public void FinalizeAll(FinalizeCause cause)
        {
            int count = Count;
            if (count == 0)
                return;

            Log.Send("Finalizing monitors...");
            // Reverse order: with monitors A, B and C added in that order, C finalizes first and A
            // last.
            for (int i = count - 1; i >= 0; i--)
            {
                Monitor monitor = this[i];
                if (monitor == null)
                {
                    Log.SendWarningWithStackTrace("Null monitor encountered at index {0}.", i);
                    continue;
                }
                string name;
                try
                {
                    name = monitor.Name;
                }
                catch (Exception ex)
                {
                    Log.SendException(String.Format("An exception occurred while attempting to call {0} for the monitor at index {1}.", "Monitor.Name", i), ex);
                    continue;
                }
                Log.Send("Finalizing '{0}'...", name);
                try
                {
                    monitor.FinalizeMonitor(cause);
                    Log.SendMsg(ImageTypeClass.Success, "'{0}' successfully finalized.", name);
                }
                catch (Exception ex)
                {
                    Log.SendException(String.Format("An exception occured while attempting to call {0} for the '{1}' monitor.", "Monitor.FinalizeMonitor()", name), ex);
                    Log.SendMsg(ImageTypeClass.Failure, "'{0}' *NOT* finalized properly.", name);
                }
            }
        }
        public int Count { get { return MonitorsByIndex.Count; } }
        public Monitor this[int index] { get { return MonitorsByIndex[index] as Monitor; } }
        /// <summary>
        /// Hashtable returns null for an unknown key, so this yields null rather than throwing,
        /// while the int indexer throws for an index outside 0..Count-1.
        /// </summary>
        public Monitor this[string name] { get { return MonitorsByName[name] as Monitor; } }
    }
}
