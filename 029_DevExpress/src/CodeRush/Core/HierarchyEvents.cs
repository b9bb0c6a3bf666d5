/*
 * Listens to change notifications from one Visual Studio project hierarchy and acts only on item
 * additions, writing their details to the debug output. The constructor subscribes at once and
 * keeps the cookie that AdviseHierarchyEvents returns. Dispose hands that cookie back to
 * unsubscribe, so an instance should be disposed once it is no longer wanted. The other event
 * handlers just acknowledge with S_OK.
 */
using System;
using System.Diagnostics;
using DevExpress.CodeRush.Common;
using DevExpress.ZenmeRix.Win32;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace DevExpress.CodeRush.Core
{
    class HierarchyEvents : DisposableObject, IVsHierarchyEvents
    {
        private IVsHierarchy _Hierarchy;
        /// <summary>
        /// Subscription token from AdviseHierarchyEvents; it is the only handle Dispose has for
        /// unsubscribing.
        /// </summary>
        private uint _Cookie;

        public HierarchyEvents(IVsHierarchy hierarchy)
        {
            if (hierarchy == null)
                throw new ArgumentNullException("hierarchy");
            _Hierarchy = hierarchy;
            _Hierarchy.AdviseHierarchyEvents(this, out _Cookie);
        }

        /// <summary>
        /// Unsubscribing happens only on an explicit Dispose, not on the finalizer path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _Hierarchy.UnadviseHierarchyEvents(_Cookie);
        }

        /// <summary>
        /// Pads to eight hex digits, so item id 255 gives "0x000000FF".
        /// </summary>
        private string FormatItemId(uint itemid)
        {
            return "0x" + itemid.ToString("X8");
        }

        /// <summary>
        /// Returns an empty string when the hierarchy rejects the property request for this item.
        /// </summary>
        private string GetItemIdCaption(uint itemid)
        {
            object value;
            int hr = _Hierarchy.GetProperty(itemid, (int)__VSHPROPID.VSHPROPID_Caption, out value);
            if (HResult.Failed(hr))
                return String.Empty;
            return (string)value;
        }

        private string GetItemIdName(uint itemid)
        {
            object value;
            int hr = _Hierarchy.GetProperty(itemid, (int)__VSHPROPID.VSHPROPID_Name, out value);
            if (HResult.Failed(hr))
                return String.Empty;
            return (string)value;
        }

        /// <summary>
        /// Same lookup as GetItemIdCaption, but for the root item, which gives the caption of the
        /// hierarchy itself.
        /// </summary>
        private string GetHierarchyCaption()
        {
            object value;
            int hr = _Hierarchy.GetProperty((uint)VSConstants.VSITEMID.Root, (int)__VSHPROPID.VSHPROPID_Caption, out value);
            if (HResult.Failed(hr))
                return String.Empty;
            return (string)value;
        }

        #region IVsHierarchyEvents Members

        public int OnInvalidateIcon(IntPtr hicon)
        {
            return VSConstants.S_OK;
        }

        public int OnItemsAppended(uint itemidParent)
        {
            return VSConstants.S_OK;
        }

        public int OnInvalidateItems(uint itemidParent)
        {
            return VSConstants.S_OK;
        }

        public int OnItemDeleted(uint itemid)
        {
            return VSConstants.S_OK;
        }

        public int OnPropertyChanged(uint itemid, int propid, uint flags)
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Debug.WriteLine is conditional on DEBUG. In other builds these lines are not compiled
        /// in, including the property lookups in their arguments, and the handler only returns
        /// S_OK.
        /// </summary>
        public int OnItemAdded(uint itemidParent, uint itemidSiblingPrev, uint itemidAdded)
        {
            Debug.WriteLine("");
            Debug.WriteLine("OnItemAdded");
            Debug.WriteLine("  FormatItemId(itemidParent) = " + FormatItemId(itemidParent));
            Debug.WriteLine("  FormatItemId(itemidSiblingPrev) = " + FormatItemId(itemidSiblingPrev));
            Debug.WriteLine("  FormatItemId(itemidAdded) = " + FormatItemId(itemidAdded));
            Debug.WriteLine("  GetItemIdCaption(itemidAdded) = " + GetItemIdCaption(itemidAdded));
            Debug.WriteLine("  GetItemIdName(itemidAdded) = " + GetItemIdName(itemidAdded));
            Debug.WriteLine("  GetHierarchyCaption() = " + GetHierarchyCaption());
            return VSConstants.S_OK;
        }

        #endregion
    }
}
