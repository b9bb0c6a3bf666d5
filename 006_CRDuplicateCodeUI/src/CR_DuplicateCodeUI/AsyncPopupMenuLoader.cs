/*
 * Fills a popup submenu whose items are produced by work that a derived class supplies.
 * PrepareSubMenu enables the submenu and links a placeholder button with the loading caption. The
 * derived class passes an action to CalculateMenuItemsAsync and reports through
 * SubMenuItemsLoaded, which links the produced items, or SubMenuItemsNotAvailable, which
 * recaptions the placeholder. Both reports go through the base class's Invoke, built on the
 * ISynchronizeInvoke given to the constructor. CloseSubMenu removes the placeholder and every item
 * from the last load from the BarManager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Platform;
using DevExpress.CodeRush.StaticAnalysisTools;
namespace CR_DuplicateCodeUI
{
    public class AsyncPopupMenuLoader : SimpleBackgroundThreadWorker
    {
        private const string StrChecking = "Checking";
        private const string StrFinished = "Finished";
        private const string StrLoading = "Loading ...";
        private const string StrNotAvailable = "Not Available";

        private BarManager _BarManager;
        private BarSubItem _BarSubItem;
        private BarButtonItem _CalculationItem;
        private List<BarItem> _MenuItems = new List<BarItem>();

        public AsyncPopupMenuLoader(ISynchronizeInvoke syncInvoke, BarManager barManager, BarSubItem subItem)
            : base(syncInvoke)
        {
            if (barManager == null)
            {
                throw new ArgumentNullException("barManager");
            }
            if (subItem == null)
            {
                throw new ArgumentNullException("subItem");
            }
            _BarManager = barManager;
            _BarSubItem = subItem;
        }

        private void SetBarItems(BarSubItem subItem, IEnumerable<BarItem> barItems)
        {
            // Keeping a private copy lets RemoveOldBarItems later remove exactly the items linked
            // here, even if the caller's sequence changes.
            _MenuItems = new List<BarItem>(barItems);

            foreach (BarItem item in _MenuItems)
            {
                // The placeholder is already linked by AddCalculationItem, so linking it again
                // here would duplicate it.
                if (item != _CalculationItem)
                {
                    subItem.AddItem(item);
                }
            }
        }

        private void AddCalculationItem()
        {
            // Dropping any earlier placeholder first means repeated PrepareSubMenu calls leave
            // only one placeholder in the manager.
            RemoveCalculationItem();
            _CalculationItem = new BarButtonItem(BarManager, LoadingCaption);
            _BarSubItem.AddItem(_CalculationItem);
        }

        private void RemoveCalculationItem()
        {
            if (_CalculationItem != null)
            {
                _BarManager.Items.Remove(_CalculationItem);
            }
            _CalculationItem = null;
        }

        private void RemoveBarItems(BarManager barManager, IEnumerable<BarItem> barItems)
        {
            // Iterating a copy keeps removals from barManager.Items from altering the sequence
            // being enumerated, for example when barItems is that same collection.
            List<BarItem> itemsCopy = new List<BarItem>(barItems);
            foreach (BarItem item in itemsCopy)
            {
                barManager.Items.Remove(item);
            }
        }

        private void RemoveOldBarItems()
        {
            _BarSubItem.ClearLinks();
            if (_MenuItems != null)
            {
                RemoveBarItems(_BarManager, _MenuItems);
                _MenuItems.Clear();
            }
        }

        private void SetBarItems(IEnumerable<BarItem> barItems)
        {
            SetBarItems(_BarSubItem, barItems);
        }

        private void NotAvailable()
        {
            // After CloseSubMenu has cleared the placeholder, a late report does nothing.
            if (_CalculationItem != null)
            {
                _CalculationItem.Caption = NotAvailableCaption;
            }
        }

        protected BarButtonItem GetCalculationItem()
        {
            return _CalculationItem;
        }

        protected void CalculateMenuItemsAsync(SimpleAction action)
        {
            RunWork(() =>
            {
                LogInfo(StrChecking);
                // Locking on the shared BarManager keeps two calculations for the same manager
                // from running their actions at once.
                lock (_BarManager)
                {
                    StartWork(1);
                    try
                    {
                        // A null action is allowed and only produces the progress and log calls.
                        RunInTryCatch(() =>
                        {
                            if (action != null)
                            {
                                action.Invoke();
                            }
                        });
                    }
                    finally
                    {
                        // Runs in finally, so the single work unit from StartWork(1) is marked as
                        // progressed even when the action fails.
                        ProgressWork(1);
                    }
                }
                LogInfo(StrFinished);
            }, new BackgroundThreadWorkState(StrChecking));
        }

        protected void SubMenuItemsLoaded(IEnumerable<BarItem> barItems)
        {
            Invoke(() =>
            {
                SetBarItems(barItems);
            });
        }

        protected void SubMenuItemsNotAvailable()
        {
            Invoke(() =>
            {
                NotAvailable();
            });
        }

        public void PrepareSubMenu()
        {
            _BarSubItem.Enabled = true;
            AddCalculationItem();
        }

        public void CloseSubMenu()
        {
            RemoveCalculationItem();
            RemoveOldBarItems();
        }

        protected BarManager BarManager
        {
            get
            {
                return _BarManager;
            }
        }

        /// <summary>
        /// Virtual so a derived loader can supply its own placeholder text; both captions are read
        /// only when the placeholder is made or marked unavailable.
        /// </summary>
        protected virtual string LoadingCaption
        {
            get
            {
                return StrLoading;
            }
        }

        protected virtual string NotAvailableCaption
        {
            get
            {
                return StrNotAvailable;
            }
        }
    }
}
