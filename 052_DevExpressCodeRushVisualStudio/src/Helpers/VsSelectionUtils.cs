/*
 * Reads the current selection in the Visual Studio shell and answers questions about it: the
 * selected item's canonical name, whether an item is a physical file, and which project it belongs
 * to. GetActiveHierarchyAndSelection is the base step. It turns the raw COM pointers from
 * IVsMonitorSelection into a managed IVsHierarchy and an item ID, and the other methods build on
 * that output. Shell calls wrapped in ErrorHandler.ThrowOnFailure raise exceptions on a failing
 * HRESULT instead of returning error codes.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace DevExpress.CodeRush.VisualStudio.Helpers
{
    public static class VsSelectionUtils
    {
        /// <summary>
        /// The nil item ID means nothing is selected, and the root ID means the hierarchy itself
        /// rather than an item. Both are treated as no usable selection.
        /// </summary>
        private static bool IsValidSelection(IVsHierarchy hierarchy, uint itemId)
        {
            return (hierarchy != null) && (itemId != VSConstants.VSITEMID_NIL && itemId != VSConstants.VSITEMID_ROOT);
        }

        public static void GetActiveHierarchyAndSelection(out IVsHierarchy hierarchy, out uint selectedItemID)
        {
            IntPtr hierarchyPtr;
            IntPtr selectionPtr;
            IVsMultiItemSelect multiItemSelect;

            // The selection service is fetched and cast in one step; a failing HRESULT throws here
            // before any pointer needs releasing.
            ErrorHandler.ThrowOnFailure(((IVsMonitorSelection)Package.GetGlobalService(typeof(SVsShellMonitorSelection))).GetCurrentSelection(out hierarchyPtr, out selectedItemID, out multiItemSelect, out selectionPtr));
            try
            {
                hierarchy = hierarchyPtr == IntPtr.Zero ? null : (IVsHierarchy)Marshal.GetObjectForIUnknown(hierarchyPtr);
            }
            finally
            {
                // Releases the raw references returned by GetCurrentSelection, both when wrapping
                // succeeds and when it throws; the managed wrapper holds its own reference. The
                // multi-item selection object is not used.
                if (hierarchyPtr != IntPtr.Zero)
                {
                    Marshal.Release(hierarchyPtr);
                }
                if (selectionPtr != IntPtr.Zero)
                {
                    Marshal.Release(selectionPtr);
                }
            }
        }

        /// <summary>
        /// Returns null when the selection is empty or is the hierarchy root; otherwise returns the
        /// canonical name the hierarchy reports for the item.
        /// </summary>
        public static string GetPathOfCurrentlySelectedItem()
        {
            string result = null;
            IVsHierarchy activeHierarchy;
            uint itemId;
            GetActiveHierarchyAndSelection(out activeHierarchy, out itemId);
            if (IsValidSelection(activeHierarchy, itemId))
            {
                ErrorHandler.ThrowOnFailure(activeHierarchy.GetCanonicalName(itemId, out result));               
            }
            return result;
        }

        public static bool IsPhysicalFile(IVsHierarchy activeHierarchy, uint itemId)
        {
            bool result = false;
            if (IsValidSelection(activeHierarchy, itemId))
            {
                Guid guid;
                // The result is true only when the item's type GUID equals
                // GUID_ItemType_PhysicalFile.
                activeHierarchy.GetGuidProperty(itemId, (int)__VSHPROPID.VSHPROPID_TypeGuid, out guid);
                result = guid == VSConstants.GUID_ItemType_PhysicalFile;
            }
            return result;
        }

        public static IVsProject GetActiveHierarchyProject()
        {
            IVsHierarchy hierarchy;
            uint itemId;
            VsSelectionUtils.GetActiveHierarchyAndSelection(out hierarchy, out itemId);
            return GetHierarchyItemProject(hierarchy, itemId);
        }

        /// <summary>
        /// Works through a project reference string: the solution maps the item to a projref, then
        /// maps the projref back to its project hierarchy. That hierarchy is returned only if it
        /// implements IVsProject, otherwise null.
        /// </summary>
        public static IVsProject GetHierarchyItemProject(IVsHierarchy hierarchy, uint itemId)
        {
            IVsSolution solution = (IVsSolution)Package.GetGlobalService(typeof(SVsSolution));

            string projref;
            ErrorHandler.ThrowOnFailure(solution.GetProjrefOfItem(hierarchy, itemId, out projref));

            IVsHierarchy hierarchyItem;
            string name;
            VSUPDATEPROJREFREASON[] updateReasons = new VSUPDATEPROJREFREASON[0];
            ErrorHandler.ThrowOnFailure(solution.GetProjectOfProjref(projref, out hierarchyItem, out name, updateReasons));
            return hierarchyItem as IVsProject;
        }
    }
}
