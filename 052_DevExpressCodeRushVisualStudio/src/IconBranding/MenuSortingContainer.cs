/*
 * Sorts light-bulb menu entries into three lists: CodeRush items, top Visual Studio items and
 * other Visual Studio items. It also holds a set of conflicting item names. Every add goes through
 * AddItemCore, which also records each entry's menu item against its provider so GetProvider can
 * look it up later. GetCRGroups groups the CodeRush items by provider, and IsValid is true only
 * when there is at least one CodeRush item.
 */
using System.Collections.Generic;
using System.Linq;

using Microsoft.VisualStudio.Text;
using System.Windows.Controls;
using System.Windows;


using DevExpress.CodeRush.Foundation;
using System.ComponentModel.Composition;
using System.Windows.Automation;
using Microsoft.VisualStudio.Text.Editor;
using Microsoft.VisualStudio.Utilities;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.PlatformUI;
using Microsoft.VisualStudio.Shell;

namespace DevExpress.CodeRush.VisualStudio.IconBranding {
    class MenuSortingContainer {
        /// <summary>
        /// Unlike the other lists, this one can be replaced; items in a replacement list never pass
        /// through AddItemCore, so their providers are not recorded.
        /// </summary>
        public List<ActionInfo> CRItems { get; set; } = new List<ActionInfo>();
        public List<ActionInfo> TopVSItems { get; } = new List<ActionInfo>();
        public List<ActionInfo> VSItems { get; } = new List<ActionInfo>();
        public HashSet<string> ConflictedItems { get; } = new HashSet<string>();
        public void AddCRItem(ActionInfo actionInfo) {
            AddItemCore(actionInfo, CRItems);
        }
        public void AddTopVSItem(ActionInfo actionInfo) {
            AddItemCore(actionInfo, TopVSItems);
        }
        public void AddVSItem(ActionInfo actionInfo) {
            AddItemCore(actionInfo, VSItems);
        }
        /// <summary>
        /// Null arguments are ignored. If the same MenuItem is added more than once, the provider
        /// from the last add wins.
        /// </summary>
        public void AddItemCore(ActionInfo actionInfo, List<ActionInfo> infos) {
            if(actionInfo == null || infos == null)
                return;
            infos.Add(actionInfo);
            if(actionInfo.MenuItem != null)
                groupsByProvider[actionInfo.MenuItem] = actionInfo.Provider;
        }

        /// <summary>
        /// Returns null, not an empty sequence, when there are no CodeRush items. Groups appear in
        /// the order each provider is first met.
        /// </summary>
        public IEnumerable<IGrouping<object, ActionInfo>> GetCRGroups() {
            if(CRItems.Count == 0)
                return null;
            return CRItems.GroupBy(a => a.Provider);
        }
        Dictionary<MenuItem, object> groupsByProvider = new Dictionary<MenuItem, object>();
        /// <summary>
        /// Returns null both for an unknown menu item and for one that was recorded with a null
        /// provider. A null menuItem makes ContainsKey throw.
        /// </summary>
        public object GetProvider(MenuItem menuItem) {
            if(!groupsByProvider.ContainsKey(menuItem))
                return null;
            return groupsByProvider[menuItem];
        }
        public bool IsValid {
            get {
                return CRItems.Any();
            }
        }
    }
}
