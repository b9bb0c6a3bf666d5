/*
 * Times training-window methods through CodeRush's profiling service. Enter opens a task named
 * after the calling method and keeps it in a static dictionary, and Exit, called from that same
 * method, removes and ends it, so the two calls must come in pairs inside one method.
 * LogConditions records a one-off, uniquely named task instead.
 */
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace CR_TrainingWindow
{
    public class ProfilingHelper
    {
        #region Profiling
        #region Fields
        /// <summary>
        /// Open tasks keyed by formatted caller name, one entry per name, so nested calls from
        /// methods sharing a name share the task opened first.
        /// </summary>
        static Dictionary<string, IProfilingTask> _Tasks = new Dictionary<string, IProfilingTask>();
        #endregion

        #region FormatName
        static string FormatName(string name)
        {
            return string.Format("Training window - {0}", name);
        }
        #endregion

        #region GetMethodName
        static string GetMethodName()
        {
            // Frame 0 is this method and frame 1 is Enter or Exit, so frame 2 is the method that
            // called them.
            StackTrace trace = new StackTrace(0);
            StackFrame frame = trace.GetFrame(2);
            return frame.GetMethod().Name;
        }
        #endregion

        #region Probes
        public static void Enter()
        {
            string taskName = GetMethodName();
            taskName = FormatName(taskName);
            if (!NeedToProfile)
                return;
            // A task for this name is already open, and the first Exit from any method of that
            // name will end it.
            if (_Tasks.ContainsKey(taskName))
                return;
            IProfilingTask task = CodeRush.Profiling.Task(taskName);
            _Tasks.Add(taskName, task);
        }

        public static void LogConditions(string condition)
        {
            if (!NeedToProfile)
                return;
            // A fresh GUID makes every task name unique, and ending the task at once records just
            // the event together with the condition text.
            string token = FormatName(Guid.NewGuid().ToString());
            IProfilingTask task = CodeRush.Profiling.Task(string.Format("{0}-{1}", token, condition));
            if (task != null)
                task.End();
        }

        public static void Exit()
        {
            string taskName = GetMethodName();
            taskName = FormatName(taskName);
            // Exit does not check NeedToProfile; it ends whatever Enter stored and returns quietly
            // when nothing was stored.
            if (!_Tasks.ContainsKey(taskName))
                return;
            IProfilingTask task = _Tasks[taskName];
            _Tasks.Remove(taskName);
            task.End();
        }
        #endregion

        #region NeedToProfile
        public static bool NeedToProfile
        {
            get
            {
                return CodeRush.Profiling != null && CodeRush.Profiling.NeedProfileTrainingWindow;
            }
        }
        #endregion

        #endregion
    }
}
