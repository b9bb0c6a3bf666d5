/*
 * A list box of CategoryItem entries whose template may supply add, edit and remove buttons, found
 * by name in OnApplyTemplate. Add and edit only raise AddNewItem and EditItem for the host to act
 * on, while remove deletes the selected item from Items itself. Selecting a CategoryItem copies it
 * into the read-only SelectedCategory property and raises CategoryChanged. LoadFromInfos and
 * GetInfos convert between the item list and CategoryInfo records through the ControlEx
 * extensions, which carry images as PNG bytes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;

namespace DevExpress.CodeRush.WPFUserControls {
    [TemplatePart(Name = STR_AddCategoryButtonName, Type = typeof(Button))]
    [TemplatePart(Name = STR_RemoveCategoryButtonName, Type = typeof(Button))]
    [TemplatePart(Name = STR_EditCategoryButtonName, Type = typeof(Button))]
    [TemplatePart(Name = STR_CustomControlsPanelName, Type = typeof(Button))]
    public class CategoryList : ListBox {
        #region fields
        /// <summary>
        /// These names must match the template element names exactly, spelling included.
        /// </summary>
        public const string STR_AddCategoryButtonName = "btnAddIem";
        public const string STR_RemoveCategoryButtonName = "btnDeleteIem";
        public const string STR_EditCategoryButtonName = "btnEditIem";
        public const string STR_CustomControlsPanelName = "pnlCustomControlsParel";

        private Button _AddButton;
        private Button _RemoveButton;
        private Button _EditButton;
        private Panel _CustomControlsPanel;
        public static readonly DependencyProperty SelectedCategoryProperty
            = DependencyProperty.Register("SelectedCategory", typeof(CategoryItem), typeof(CategoryList), null);

        public static readonly DependencyProperty CanEditProperty
            = DependencyProperty.Register("CanEdit", typeof(bool), typeof(CategoryList), null);
        public static readonly DependencyProperty ShowCaptionProperty
            = DependencyProperty.Register("ShowCaption", typeof(bool), typeof(CategoryList), null);
        #endregion
        static CategoryList() {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CategoryList), new FrameworkPropertyMetadata(typeof(CategoryList)));
        }

        #region commands' processing
        /// <summary>
        /// Null is ignored. Items can only be changed this way when the list is filled through
        /// Items rather than ItemsSource, since WPF throws otherwise.
        /// </summary>
        private void RemoveItem(object item) {
            if(item != null)
                Items.Remove(item);
        }
        /// <summary>
        /// True only for a CategoryItem whose generated container is selected; an item without a
        /// realized container, such as one virtualized out of view, reports false.
        /// </summary>
        private bool GetCommandAvailability(object obj) {
            var item = obj as CategoryItem;
            if(item == null)
                return false;
            var lvItem = ItemContainerGenerator.ContainerFromItem(item) as ListBoxItem;
            return lvItem != null && lvItem.IsSelected;
        }
        /// <summary>
        /// These command handlers treat the command parameter as the target item, and CanExecute
        /// allows the command only while that item is the selected one.
        /// </summary>
        private void RemoveItemCanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = GetCommandAvailability(e.Parameter);
        }
        private void RemoveItemHandler(object sender, ExecutedRoutedEventArgs e) {
            var item = e.Parameter;
            RemoveItem(item);
        }
        private void EditItemCanExecute(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = GetCommandAvailability(e.Parameter);
        }
        #endregion

        #region event handlers
        public event EventHandler CategoryChanged;
        public event EventHandler AddNewItem;
        public event EventHandler<ItemEventArgs> EditItem;
        #region ui events
        /// <summary>
        /// Edit passes SelectedItem, which may be null, so EditItem subscribers must handle a null
        /// item; remove with no selection does nothing.
        /// </summary>
        private void ehAddButtonClick(object sender, RoutedEventArgs e) {
            OnAddNewItem();
        }
        private void ehEditButtonClick(object sender, RoutedEventArgs e) {
            OnEditItem(SelectedItem);
        }
        private void ehRemoveButtonClick(object sender, RoutedEventArgs e) {
            RemoveItem(SelectedItem);
        }
        #endregion
        /// <summary>
        /// Only a CategoryItem selection updates SelectedCategory and raises CategoryChanged.
        /// Clearing the selection or selecting another item type keeps the previous
        /// SelectedCategory and raises nothing.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e) {
            base.OnSelectionChanged(e);
            var item = this.SelectedItem as CategoryItem;
            if(item != null) {
                SelectedCategory = item;
                if(CategoryChanged != null)
                    CategoryChanged(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// The list adds nothing itself here; any new item has to come from AddNewItem subscribers.
        /// </summary>
        protected void OnAddNewItem() {
            if(AddNewItem != null)
                AddNewItem(this, EventArgs.Empty);
        }
        protected void OnEditItem(object item) {
            if(EditItem != null)
                EditItem(this, new ItemEventArgs(item));
        }
        #endregion

        #region overrides
        /// <summary>
        /// Detaches from the previous template's buttons before fetching the new ones, so a
        /// reapplied template neither keeps handlers on discarded buttons nor doubles them. A new
        /// delegate removes the old subscription because delegates compare by target and method,
        /// and missing parts are simply skipped.
        /// </summary>
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();

            if(_AddButton != null) {
                _AddButton.Click -= new RoutedEventHandler(ehAddButtonClick);
            }
            if(_RemoveButton != null) {
                _RemoveButton.Click -= new RoutedEventHandler(ehRemoveButtonClick);
            }
            if(_EditButton != null) {
                _EditButton.Click -= new RoutedEventHandler(ehEditButtonClick);
            }

            _AddButton = GetTemplateChild(STR_AddCategoryButtonName) as Button;
            _RemoveButton = GetTemplateChild(STR_RemoveCategoryButtonName) as Button;
            _EditButton = GetTemplateChild(STR_EditCategoryButtonName) as Button;

            _CustomControlsPanel = GetTemplateChild(STR_CustomControlsPanelName) as Panel;
            
            if(_AddButton != null) {
                _AddButton.Click += new RoutedEventHandler(ehAddButtonClick);
            }
            if(_RemoveButton != null) {
                _RemoveButton.Click += new RoutedEventHandler(ehRemoveButtonClick);
            }
            if(_EditButton != null) {
                _EditButton.Click += new RoutedEventHandler(ehEditButtonClick);
            }
        }
        #endregion

        /// <summary>
        /// Selects the first item whose Text equals the argument by case-sensitive ordinal
        /// comparison, and no match leaves the selection as is. Every item must be a CategoryItem,
        /// since the cast result is dereferenced.
        /// </summary>
        public void SetActiveCategory(string text) {
            for(var i = 0; i < Items.Count; i++) {
                if((Items[i] as CategoryItem).Text == text) {
                    SelectedIndex = i;
                    break;
                }
            }
        }
        /// <summary>
        /// Clears first, so a null sequence leaves the list empty; null entries are skipped and the
        /// rest keep their order.
        /// </summary>
        public void LoadFromInfos(IEnumerable<DevExpress.ZenmeRix.Achievements.CategoryInfo> infos) {
            Items.Clear();
            if(infos == null)
                return;
            foreach(DevExpress.ZenmeRix.Achievements.CategoryInfo info in infos) {
                if(info == null)
                    continue;
                var item = info.ToItem();
                if(item != null)
                    Items.Add(item);
            }
        }
        /// <summary>
        /// Returns a new list built from the current items, skipping anything that is not a
        /// CategoryItem.
        /// </summary>
        public IEnumerable<DevExpress.ZenmeRix.Achievements.CategoryInfo> GetInfos(){
            var result = new List<DevExpress.ZenmeRix.Achievements.CategoryInfo>();
            foreach(object itemObj in Items) {
                var item = itemObj as CategoryItem;
                if(item != null) {
                    var info = item.ToInfo();
                    if(info != null)
                        result.Add(info);
                }
            }
            return result;
        }
        #region props
        /// <summary>
        /// The private setter means only OnSelectionChanged assigns it, but as a dependency
        /// property it can still be bound one-way.
        /// </summary>
        public CategoryItem SelectedCategory {
            get { return (CategoryItem)GetValue(SelectedCategoryProperty); }
            private set { SetValue(SelectedCategoryProperty, value); }
        }
        public bool CanEdit {
            get { return (bool)GetValue(CanEditProperty); }
            set { SetValue(CanEditProperty, value); }
        }
        public bool ShowCaption {
            get { return (bool)GetValue(ShowCaptionProperty); }
            set { SetValue(ShowCaptionProperty, value); }
        }
        /// <summary>
        /// Template panel for host-added controls; it is null until the template is applied, or if
        /// the template lacks it.
        /// </summary>
        public Panel CustomControlsPanel {
            get { return _CustomControlsPanel; }
        }
        #endregion
    }

    /// <summary>
    /// Converters between info records and list items: Name maps to Text, and the image travels as
    /// PNG bytes, decoded by PngImageFromStream and re-encoded with a PngBitmapEncoder, so a round
    /// trip re-encodes the picture.
    /// </summary>
    public static class ControlEx {
        public static CategoryItem ToItem(this DevExpress.ZenmeRix.Achievements.CategoryInfo info) {
            return new CategoryItem() {
                Text = info.Name,
                Image = ColorProcessing.ImageProcessing.PngImageFromStream(info.Image)
            };
        }
        public static DevExpress.ZenmeRix.Achievements.CategoryInfo ToInfo(this CategoryItem item) {
            byte[] iconImage = ColorProcessing.ImageProcessing.GetStream(item.Image, new System.Windows.Media.Imaging.PngBitmapEncoder());
            return new DevExpress.ZenmeRix.Achievements.CategoryInfo(item.Text, iconImage);
        }
        public static LevelItem ToItem(this DevExpress.ZenmeRix.Achievements.LevelInfo info) {
            return new LevelItem() {
                Text = info.Name,
                Image = ColorProcessing.ImageProcessing.PngImageFromStream(info.Image)
            };
        }
        public static DevExpress.ZenmeRix.Achievements.LevelInfo ToInfo(this LevelItem item) {
            byte[] iconImage = ColorProcessing.ImageProcessing.GetStream(item.Image, new System.Windows.Media.Imaging.PngBitmapEncoder());
            return new DevExpress.ZenmeRix.Achievements.LevelInfo(item.Text, iconImage);
        }
    }

}
