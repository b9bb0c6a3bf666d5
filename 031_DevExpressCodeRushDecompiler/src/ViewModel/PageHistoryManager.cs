/*
 * Tracks back/forward history of metadata locations, like a browser. The top of the navigation
 * stack is the current page, and pages stepped back over wait on the abandoned stack for Forward.
 * Recording a new page clears that forward trail. Every change, including toggling Enabled, fires
 * HistoryUpdate so listeners can refresh their back/forward state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DevExpress.CodeRush.Decompiler.DataModel;
using DevExpress.CodeRush.Decompiler.Language;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Wpf.TreeView.DataModel;
using DevExpress.CodeRush.Wpf.TreeView.Navigation;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.Decompiler.ViewModel
{
    /// <summary>
    /// A location is identified by the assembly's directory, its full name and a navigation path;
    /// AddItem leaves the scroll and selection fields unset. Being a struct, the equality used by
    /// Contains in Clear compares all fields.
    /// </summary>
    public struct PageHistoryItem
    {
        public double HorizontalScroll { get; set; }
        public double VerticalScroll { get; set; }
        public TextSpan Selection { get; set; }
        public string InitialDirectory { get; set; }
        public string TargetAssemblyFullName { get; set; }
        public string MetadataPath { get; set; }
        /// <summary>
        /// Empty is the default value, so IsEmpty checks only the three location strings.
        /// </summary>
        public bool IsEmpty => InitialDirectory == null && TargetAssemblyFullName == null && MetadataPath == null;
        public static PageHistoryItem Empty => new PageHistoryItem();
    }
    public class PageHistoryManager
    {
        Stack<PageHistoryItem> _NavigationHistory = new Stack<PageHistoryItem>();
        Stack<PageHistoryItem> _AbandonedItems = new Stack<PageHistoryItem>();
        bool _Enabled = true;
        public PageHistoryManager() { }
        public PageHistoryItem AddItem(IMetadataTreeListRow row)
        {
            // When history is disabled or the row is null, nothing is recorded and Empty is
            // returned.
            if (!_Enabled || row == null)
                return PageHistoryItem.Empty;
            var assembly = row.Owner;
            var pageHistoryItem = new PageHistoryItem
            {
                InitialDirectory = assembly.GetDirectory(),
                TargetAssemblyFullName = assembly.FullName,
                MetadataPath = new DevExpress.CodeRush.Decompiler.DataModel.NavigationPathBuilder().NavPath(row)
            };
            _NavigationHistory.Push(pageHistoryItem);
            if (_AbandonedItems.Count > 0)
                _AbandonedItems.Clear();
            FireHistoryUpdate();
            return pageHistoryItem;
        }
        public void Clear()
        {
            _NavigationHistory.Clear();
            _AbandonedItems.Clear();
            FireHistoryUpdate();
        }
        public void Clear(List<PageHistoryItem> deletedItems)
        {
            // ToArray lists items from top to bottom, so they are pushed back in reverse to keep
            // their order. For example, stack A,B,C with C on top and B deleted becomes A,C, with
            // C still current.
            PageHistoryItem[] navigationItems = _NavigationHistory.ToArray();
            _NavigationHistory.Clear();
            foreach (var item in Enumerable.Reverse(navigationItems))
                if (!deletedItems.Contains(item))
                    _NavigationHistory.Push(item);
            PageHistoryItem[] abandonedItems = _AbandonedItems.ToArray();
            _AbandonedItems.Clear();
            foreach (var item in Enumerable.Reverse(abandonedItems))
                if (!deletedItems.Contains(item))
                    _AbandonedItems.Push(item);
            FireHistoryUpdate();
        }

        public IEnumerable<PageHistoryItem> GetItems()
        {
            // Navigation items come first, top first, followed by abandoned items, top first.
            List<PageHistoryItem> result = new List<PageHistoryItem>();
            result.AddRange(_NavigationHistory);
            result.AddRange(_AbandonedItems);
            return result;
        }

        #region Properties
        public bool CanMoveForward => _Enabled && _AbandonedItems.Count > 0;
        /// <summary>
        /// Needs at least two items because the top one is the current page and Back must leave a
        /// page behind. For example, with pages A,B, Back moves B to the abandoned stack and
        /// returns A.
        /// </summary>
        public bool CanMoveBack => _Enabled && _NavigationHistory.Count > 1;
        public PageHistoryItem Current => _NavigationHistory.Count > 0 ? _NavigationHistory.Peek() : PageHistoryItem.Empty;
        #endregion Properties
        public PageHistoryItem Back()
        {
            if (!CanMoveBack)
                return PageHistoryItem.Empty;
            // Returns the new current page, not the one just left.
            var lastItem = _NavigationHistory.Peek();
            _AbandonedItems.Push(lastItem);
            _NavigationHistory.Pop();
            FireHistoryUpdate();
            return Current;
        }
        public PageHistoryItem Forward()
        {
            if (!CanMoveForward)
                return PageHistoryItem.Empty;
            var nextItem = _AbandonedItems.Peek();
            _NavigationHistory.Push(nextItem);
            _AbandonedItems.Pop();
            FireHistoryUpdate();
            return Current;
        }
        public event PageHistoryUpdateEventHandler HistoryUpdate;
        public void FireHistoryUpdate()
        {
            if (HistoryUpdate != null)
                HistoryUpdate();
        }
        public bool Enabled
        {
            get { return _Enabled; }
            set
            {
                _Enabled = value;
                FireHistoryUpdate();
            }
        }
    }
}
