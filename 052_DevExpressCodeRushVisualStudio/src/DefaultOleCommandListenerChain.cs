/*
 * Exported through MEF, this OLE command target fans Exec and QueryStatus out to
 * IOleCommandListener instances, both imported ones and ones registered at run time. The listener
 * list is built from the imports on first access and kept sorted by ascending Order, so
 * lower-order listeners are asked first. On each call only listeners that recognize the command
 * group take part, and the first one that claims the command decides the result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.InteropServices;
using DevExpress.CodeRush.VisualStudio.Commands;
using Microsoft.VisualStudio.OLE.Interop;

namespace DevExpress.CodeRush.VisualStudio
{
    [Export(typeof(IOleCommandListenerChain))]
    public class DefaultOleCommandListenerChain : IOleCommandListenerChain, IOleCommandTarget
    {
        const int OLECMDERR_E_NOTSUPPORTED = unchecked((int)0x80040100);
        const int OLECMDERR_E_UNKNOWNGROUP = unchecked((int)0x80040104);

        List<IOleCommandListener> allListeners;

        [ImportMany]
        internal List<IOleCommandListener> ImportedListeners { get; set; }

        public int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            var cmdGroup = pguidCmdGroup;
            var listeners = AllListeners.Where(x => x.IsKnownCmdGroup(cmdGroup)).ToList();
            if (!listeners.Any())
                return OLECMDERR_E_UNKNOWNGROUP;

            // Native VARIANT pointers are converted to managed objects once, and the same
            // variables are passed by ref to each listener in turn, so a listener that changes
            // them but declines still affects later listeners.
            object customIn = pvaIn != IntPtr.Zero ? Marshal.GetObjectForNativeVariant(pvaIn) : null;
            object customOut = pvaOut != IntPtr.Zero ? Marshal.GetObjectForNativeVariant(pvaOut) : null;

            foreach (var listener in listeners)
            {
                if (listener.Execute(pguidCmdGroup, nCmdID, nCmdexecopt, ref customIn, ref customOut))
                {
                    // The possibly changed output is written back into the caller's VARIANT only
                    // when a listener handles the command.
                    if (pvaOut != IntPtr.Zero)
                        Marshal.GetNativeVariantForObject(customOut, pvaOut);
                    return 0;//OK
                }
            }
            return OLECMDERR_E_NOTSUPPORTED;
        }

        public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
        {
            var cmdGroup = pguidCmdGroup;
            var listeners = AllListeners.Where(x => x.IsKnownCmdGroup(cmdGroup)).ToList();
            if (!listeners.Any())
                return OLECMDERR_E_UNKNOWNGROUP;
            int result;
            foreach (var listener in listeners)
            {
                // result matters only when a listener returns true; that value is handed straight
                // back to the caller.
                if (listener.QueryStatus(cmdGroup, cCmds, prgCmds, pCmdText, out result))
                    return result;
            }
            return OLECMDERR_E_NOTSUPPORTED;
        }

        public void RegisterListener(IOleCommandListener listener)
        {
            if (!AllListeners.Contains(listener))
            {
                AllListeners.Add(listener);
                SortListeners();
            }
        }

        private void SortListeners()
        {
            if (allListeners == null)
                return;
            // Null entries sort to the end, and the rest sort by ascending Order with equal orders
            // comparing as 0. List.Sort is not stable, so listeners with equal orders may swap
            // places.
            allListeners.Sort((first, second) =>
            {
                if (first == null && second == null)
                    return 0;
                if (first == null)
                    return 1;
                if (second == null)
                    return -1;
                return first.Order >= second.Order ? first.Order > second.Order ? 1 : 0 : -1;
            });
        }

        public void UnRegisterListener(IOleCommandListener listener)
        {
            if (AllListeners.Contains(listener))
                AllListeners.Remove(listener);
        }

        /// <summary>
        /// Lazily copies ImportedListeners, so imports must be satisfied before the first call;
        /// later changes to ImportedListeners are not seen.
        /// </summary>
        List<IOleCommandListener> AllListeners
        {
            get
            {
                if (allListeners == null)
                {
                    allListeners = ImportedListeners != null ? ImportedListeners.ToList() : new List<IOleCommandListener>();
                    SortListeners();
                }
                return allListeners;
            }
        }
    }
}
