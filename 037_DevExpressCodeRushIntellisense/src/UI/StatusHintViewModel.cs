/*
 * Supplies the text runs for a status hint shown by a bound view. HierarchyItems is a fixed legend
 * set once in the constructor that explains Shift and Ctrl with a number key. Items is replaced by
 * OnShow, OnHide, OnFilterChanged and OnHierarchyActive, and SetProperty raises the change
 * notification the view needs to update. The Apply link in the filter-changed text raises
 * ApplyFilterRequested.
 */
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.Mvvm;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;

namespace DevExpress.CodeRush.Intellisense.UI
{
    public class StatusHintViewModel : ViewModelBase
    {
        IEnumerable<Run> hierarchyItems;
        IEnumerable<Inline> items;
        public StatusHintViewModel()
        {
            this.HierarchyItems = GetHierarchyItems();
        }
        /// <summary>
        /// The iterator methods here are lazy, so each enumeration by the view builds new Run
        /// objects rather than reusing earlier ones.
        /// </summary>
        IEnumerable<Run> GetHierarchyItems()
        {
            yield return new Run("Shift+");
            yield return new Run("num") { FontWeight = FontWeights.SemiBold };
            yield return new Run(" = include ancestors ");
            yield return new Run("↑") { FontWeight = FontWeights.Bold };
            // This CRLF run splits the legend into two lines.
            yield return new Run("\r\n");
            yield return new Run("Ctrl+");
            yield return new Run("num") { FontWeight = FontWeights.SemiBold };
            yield return new Run(" = include descendants ");
            yield return new Run("↓") { FontWeight = FontWeights.Bold };
        }
        IEnumerable<Run> GetItemsOnHide()
        {
            yield return new Run("Tap ");
            yield return new Run("Ctrl") { FontWeight = FontWeights.SemiBold };
            yield return new Run(" for options.");
        }
        IEnumerable<Inline> GetItemsOnFilterChanged()
        {
            yield return new Run("Press ");
            yield return new Run("Enter") { FontWeight = FontWeights.SemiBold };
            yield return new Run(" to ");
            // Focusable false keeps a click on the link from moving keyboard focus onto it.
            var applyFilter = new Hyperlink(new Run("Apply"))
            {
                Focusable = false,
            };
            applyFilter.MouseDown += (s, e) =>
            {
                // Marking the event handled stops it from routing further up the element tree.
                e.Handled = true;
                OnApplyFilter();
            };
            yield return applyFilter;
            yield return new Run(" filter or ");
            yield return new Run("tap ");
            yield return new Run("Ctrl") { FontWeight = FontWeights.SemiBold };
            yield return new Run(" to hide this hint.");
        }
        IEnumerable<Run> GetItemsOnShow()
        {
            yield return new Run("Tap ");
            yield return new Run("Ctrl") { FontWeight = FontWeights.SemiBold };
            yield return new Run(" to hide this hint.");
        }
        /// <summary>
        /// With "A" and "B" this yields "A -&gt; B entries only". A null or empty second name gives
        /// "A entries only".
        /// </summary>
        IEnumerable<Run> GetItemsOnHierarchyActive(string name, string secondName = null)
        {
            yield return new Run(name) { FontWeight = FontWeights.SemiBold };
            if(!string.IsNullOrEmpty(secondName))
            {
                yield return new Run(" -> ") { FontWeight = FontWeights.SemiBold };
                yield return new Run(secondName) { FontWeight = FontWeights.SemiBold };
            }
            yield return new Run(" entries only");
        }
        public event EventHandler ApplyFilterRequested;

        /// <summary>
        /// Exceptions thrown by subscribers are logged rather than escaping into the mouse event.
        /// </summary>
        void OnApplyFilter()
        {
            try
            {
                ApplyFilterRequested?.Invoke(this, EventArgs.Empty);
            }
            catch(Exception ex)
            {
                Log.SendException(ex);
            }
        }
        public void OnHierarchyActive(string name, string secondName = null)
        {
            this.Items = GetItemsOnHierarchyActive(name, secondName);
        }
        public void OnShow()
        {
            this.Items = GetItemsOnShow();
        }
        public void OnHide()
        {
            this.Items = GetItemsOnHide();
        }
        public void OnFilterChanged()
        {
            this.Items = GetItemsOnFilterChanged();
        }
        #region xml
        public IEnumerable<Run> HierarchyItems
        {
            get { return this.hierarchyItems; }
            set { SetProperty(ref this.hierarchyItems, value, () => HierarchyItems); }
        }
        public IEnumerable<Inline> Items
        {
            get { return this.items; }
            set { SetProperty(ref this.items, value, () => Items); }
        }
        #endregion
    }
}
