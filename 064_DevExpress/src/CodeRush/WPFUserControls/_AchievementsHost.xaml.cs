/*
 * A WPF user control that shows a list of achievement presenters, filtered by state (all, opened,
 * next) and by category, beside a category list and two small filter menus. Data is either pushed
 * in through Load(achievements, categories) or pulled by Reload, which raises GetAchievementData
 * and loads what the handler puts into the args. The StateFilter and CategoryName dependency
 * properties drive the view: their change callbacks update which menu item is selected and rebuild
 * the achievement list from the stored array. DisplayOptions decides which state menu items are
 * visible and resets StateFilter to the first visible one. Click and selection handlers are
 * attached on the first Loaded event.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace DevExpress.CodeRush.WPFUserControls
{
    public partial class AchievementsHost : UserControl
    {
        /// <summary>
        /// Defaults to All. Its change callback updates the state menu and rebuilds the list; the
        /// CLR setter is private, so within this class it is set by the menu clicks and by
        /// FilterAchievementsMenuItems.
        /// </summary>
        public static readonly DependencyProperty StateFilterProperty = DependencyProperty.Register("StateFilter", 
            typeof(AchievementStateFilter), 
            typeof(AchievementsHost),
            new PropertyMetadata(AchievementStateFilter.All, OnStateFilterChanged));

        /// <summary>
        /// An empty or null value means no category filter; any other value keeps only achievements
        /// whose CategoryName matches it exactly.
        /// </summary>
        public static readonly DependencyProperty CategoryNameProperty = DependencyProperty.Register("CategoryName",
            typeof(string),
            typeof(AchievementsHost),
            new PropertyMetadata(string.Empty, OnCategoryNameChanged));

        /// <summary>
        /// Defaults to null, so FilterAchievementsMenuItems does not run until a non-null options
        /// object is assigned.
        /// </summary>
        public static readonly DependencyProperty DisplayOptionsProperty = DependencyProperty.Register("DisplayOptions",
            typeof(AchievementsDisplayOptions),
            typeof(AchievementsHost),
            new PropertyMetadata(null, OnAchievementsDisplayOptionsChanged));

        /// <summary>
        /// Registered without metadata, so it defaults to Visibility.Visible (the enum's zero
        /// value) and setting it runs no code in this class.
        /// </summary>
        public static readonly DependencyProperty RefreshButtonVisibilityProperty = DependencyProperty.Register("RefreshButtonVisibility",
            typeof(Visibility),
            typeof(AchievementsHost));
        
        /// <summary>
        /// Holds the last loaded achievements; every filter change rebuilds the visible list from
        /// this array, and a null array leaves the list empty.
        /// </summary>
        private AchievementPresenter[] _Achievements;
        private CategoryItem[] _Categories;

        public AchievementsHost()
        {
            InitializeComponent();
            Loaded += new RoutedEventHandler(AchievementsListUserControl_Loaded);
            // Makes bindings under root resolve against this control's own properties.
            root.DataContext = this;
        }

        /// <summary>
        /// These static callbacks forward to the instance methods with the old and new values cast
        /// to their property types.
        /// </summary>
        private static void OnStateFilterChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((AchievementsHost)obj).OnStateFilterChanged((AchievementStateFilter)args.OldValue, (AchievementStateFilter)args.NewValue);
        }

        private static void OnCategoryNameChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((AchievementsHost)obj).OnCategoryNameChanged((string)args.OldValue, (string)args.NewValue);
        }

        private static void OnAchievementsDisplayOptionsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            ((AchievementsHost)obj).OnAchievementsDisplayOptionsChanged((AchievementsDisplayOptions)args.OldValue, (AchievementsDisplayOptions)args.NewValue);
        }

        /// <summary>
        /// Hides all three state items, shows the ones DisplayOptions enables, then gives every
        /// visible item except the first a separator. Example: with Opened and Next enabled and All
        /// disabled, Opened gets no separator, Next gets one, and StateFilter becomes Opened.
        /// </summary>
        private void FilterAchievementsMenuItems()
        {
            // The order of this list sets which visible item becomes the default and which one
            // goes without a separator.
            List<TextMenuItemUserControl> items = new List<TextMenuItemUserControl>();
            items.Add(mAllAchievements);
            items.Add(mOpenedAchievements);
            items.Add(mNextAchievements);

            foreach (TextMenuItemUserControl item in items)
                item.Visibility = Visibility.Collapsed;

            if (DisplayOptions.All)
                mAllAchievements.Visibility = Visibility.Visible;

            if (DisplayOptions.Opened)
                mOpenedAchievements.Visibility = Visibility.Visible;
            
            if (DisplayOptions.Next)
                mNextAchievements.Visibility = Visibility.Visible;

            TextMenuItemUserControl defaultItem = null;
            bool showSeparator = false;

            foreach (TextMenuItemUserControl item in items)
            {
                if (item.Visibility != Visibility.Collapsed)
                {
                    if (defaultItem == null)
                        defaultItem = item;

                    item.ShowSeparator = showSeparator;
                    if (!showSeparator)
                        showSeparator = true;
                }
            }

            // With no item visible, defaultItem is null and the filter falls back to All; if
            // StateFilter already holds the chosen value, no change callback runs and the list is
            // not rebuilt.
            StateFilter = GetStateFilterForControl(defaultItem);
        }

        /// <summary>
        /// Matches by reference against the three menu items; null or any other control maps to
        /// All.
        /// </summary>
        private AchievementStateFilter GetStateFilterForControl(TextMenuItemUserControl menuItem)
        {
            if (menuItem == mAllAchievements)
                return AchievementStateFilter.All;

            if (menuItem == mOpenedAchievements)
                return AchievementStateFilter.Opened;

            if (menuItem == mNextAchievements)
                return AchievementStateFilter.Next;

            return AchievementStateFilter.All;
        }

        /// <summary>
        /// Exactly one of the three items ends up selected, the one matching the current
        /// StateFilter.
        /// </summary>
        private void UpdateAchievementsMenu()
        {
            mAllAchievements.IsSelected = StateFilter == AchievementStateFilter.All ? true : false;
            mNextAchievements.IsSelected = StateFilter == AchievementStateFilter.Next ? true : false;
            mOpenedAchievements.IsSelected = StateFilter == AchievementStateFilter.Opened ? true : false;
        }

        /// <summary>
        /// Null or empty CategoryName selects the all-categories item; any other value selects the
        /// selected-category item.
        /// </summary>
        private void UpdateCategoriesMenu()
        {
            mAllCategories.IsSelected = string.IsNullOrEmpty(CategoryName) == true ? true : false;
            mSelectedCategories.IsSelected = string.IsNullOrEmpty(CategoryName) == false ? true : false;
        }

        /// <summary>
        /// An achievement counts as next when it is not achieved and either has no group, is first
        /// in its group (GetPrev returns null), or follows an achieved one. Example: in a group A1
        /// (achieved), A2, A3, only A2 qualifies, because A3 follows the unachieved A2.
        /// </summary>
        private bool IsNearestOpenedAchievement(AchievementPresenter ach)
        {
            if (ach == null || ach.IsAchieved == true)
                return false;

            if (ach.Group == null)
                return true;

            AchievementPresenter prev = ach.Group.GetPrev(ach);
            if (prev == null || prev.IsAchieved == true)
                return true;

            return false;
        }

        /// <summary>
        /// Rebuilds the list from _Achievements, skipping null entries; a null predicate admits
        /// every presenter. The finally block selects the first item even when the predicate or
        /// AddAchievement throws.
        /// </summary>
        private void UpdateAchievementsUI(Predicate<AchievementPresenter> check)
        {
            ucAchievements.Items.Clear();
            
            if (_Achievements == null)
                return;


            try
            {
                foreach (AchievementPresenter presenter in _Achievements)
                {
                    if (presenter == null)
                        continue;


                    if (check == null || check(presenter))
                        ucAchievements.AddAchievement(presenter);
                }
            }
            finally
            {
                if (ucAchievements.Items.Count > 0)
                    ucAchievements.SelectedIndex = 0;
            }
        }

        private void UpdateAchievementsUI()
        {
            // Combines the state filter and the category filter into one predicate, so each
            // rebuild applies both.
            UpdateAchievementsUI
            (
                delegate(AchievementPresenter a)
                {
                    if (a == null)
                        return false;


                    // Opened keeps only achieved entries.
                    if (this.StateFilter == AchievementStateFilter.Opened && a.IsAchieved == false)
                        return false;

                    if (this.StateFilter == AchievementStateFilter.Next && !IsNearestOpenedAchievement(a))
                        return false;


                    // string.Compare with ignoreCase false is case-sensitive, so "Navigation" and
                    // "navigation" do not match.
                    if (string.IsNullOrEmpty(this.CategoryName) == false && string.Compare(a.CategoryName, this.CategoryName, false) != 0)
                        return false;

                    return true;
                }
            );
        }

        private void UpdateCategoriesUI(CategoryItem[] categories)
        {
            // Clearing the items can change the selection and, through
            // uxCategories_SelectionChanged, set CategoryName to empty; the saved name is written
            // back afterwards.
            string name = CategoryName;
            ClearCategoriesUI();
            CategoryName = name;


            if (categories == null)
                return;

            foreach (CategoryItem item in categories)
            {
                if (item == null)
                    continue;


                // Items are added in array order, with null entries skipped.
                this.uxCategories.Items.Add(item);
            }
        }

        private void DecorateFilterText(TextBlock block, bool isSelected)
        {
            if (block == null)
                return;


            Color foreground = Colors.LightGray;
            TextDecorationCollection textDecorations = null;

            if (isSelected)
            {
                foreground = Colors.LightGreen;
                textDecorations = TextDecorations.Underline;
            }

            block.Foreground = new SolidColorBrush(foreground);
            block.TextDecorations = textDecorations;
        }

        /// <summary>
        /// Returns the selected category's text, or the first item's text when nothing is selected,
        /// or an empty string when the list is empty.
        /// </summary>
        private string GetActiveCategoryName()
        {
            CategoryItem category = this.uxCategories.SelectedItem as CategoryItem;
            if (category == null)
            {
                if (this.uxCategories.Items.Count == 0)
                    return string.Empty;

                category = this.uxCategories.Items[0] as CategoryItem;
            }

            return category.Text;
        }

        private void ClearCategoriesUI()
        {
            this.uxCategories.Items.Clear();
        }

        private void ClearAchievementsUI()
        {
            ucAchievements.Items.Clear();
        }

        /// <summary>
        /// Achievements are rebuilt first with the current filters; UpdateCategoriesUI then refills
        /// the categories while keeping CategoryName.
        /// </summary>
        private void LoadInternal(AchievementPresenter[] achievements, CategoryItem[] categories)
        {
            _Achievements = achievements;
            _Categories = categories;

            UpdateAchievementsUI();
            UpdateCategoriesUI(categories);
        }

        /// <summary>
        /// ClearAll resets CategoryName to empty, so the name is saved first and restored after
        /// loading; with no subscriber the control stays cleared and the category filter stays
        /// empty.
        /// </summary>
        private void Reload()
        {
            string name = CategoryName;
            ClearAll();

            if (GetAchievementData != null)
            {
                AchievementHostDataArgs args = new AchievementHostDataArgs();
                // The handler must fill the args before returning; null arrays leave the matching
                // list empty.
                this.GetAchievementData(this, args);

                LoadInternal(args.Achievements, args.Categories);

                CategoryName = name;
            }
        }

        private void AchievementsListUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing here keeps the handlers below from being attached again if the control
            // is loaded a second time.
            this.Loaded -= new RoutedEventHandler(AchievementsListUserControl_Loaded);

            this.MouseDown += new MouseButtonEventHandler(root_MouseDown);
            this.btnRefresh.Click += new RoutedEventHandler(btnRefresh_Click);
            this.mAllAchievements.Click += new EventHandler(mAllAchievements_Click);
            this.mOpenedAchievements.Click += new EventHandler(mOpenedAchievements_Click);
            this.mNextAchievements.Click += new EventHandler(mNearesAchievements_Click);
            this.mAllCategories.Click += new EventHandler(mAllCategories_Click);
            this.mSelectedCategories.Click += new EventHandler(mSelectedCategories_Click);
            this.uxCategories.SelectionChanged += new SelectionChangedEventHandler(uxCategories_SelectionChanged);
            this.ucAchievements.SelectionChanged += new SelectionChangedEventHandler(ucAchievements_SelectionChanged);
        }

        /// <summary>
        /// Raised by Reload, which runs from Load() and from the refresh button.
        /// </summary>
        public event EventHandler<AchievementHostDataArgs> GetAchievementData;

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            this.Reload();
        }

        private void root_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void ucAchievements_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            object item = ucAchievements.SelectedItem;
        }

        /// <summary>
        /// Returns the selected presenter's Text, or an empty string when no AchievementPresenter
        /// is selected.
        /// </summary>
        public string SelectedAchievement
        {
            get
            {
                AchievementPresenter presenter = ucAchievements.SelectedItem as AchievementPresenter;
                if (presenter == null)
                    return string.Empty;


                return presenter.Text;
            }
        }

        public AchievementsDisplayOptions DisplayOptions
        {
            get
            {
                return (AchievementsDisplayOptions)GetValue(DisplayOptionsProperty);
            }

            set
            {
                SetValue(DisplayOptionsProperty, value);
            }
        }
    
        public AchievementStateFilter StateFilter
        {
            get
            {
                return (AchievementStateFilter)GetValue(StateFilterProperty);
            }

            private set
            {
                SetValue(StateFilterProperty, value);
            }
        }

        public string CategoryName
        {
            get
            {
                return (string)GetValue(CategoryNameProperty);
            }

            private set
            {
                SetValue(CategoryNameProperty, value);
            }
        }

        public Visibility RefreshButtonVisibility
        {
            get
            {
                return (Visibility)GetValue(AchievementsHost.RefreshButtonVisibilityProperty);
            }

            set
            {
                SetValue(AchievementsHost.RefreshButtonVisibilityProperty, value);
            }
        }
    
        /// <summary>
        /// Each click only sets the property; the dependency property callback does the menu and
        /// list update, and it runs only when the value actually changes.
        /// </summary>
        private void mAllAchievements_Click(object sender, EventArgs e)
        {
            this.StateFilter = AchievementStateFilter.All;
        }

        private void mOpenedAchievements_Click(object sender, EventArgs e)
        {
            this.StateFilter = AchievementStateFilter.Opened;
        }

        private void mNearesAchievements_Click(object sender, EventArgs e)
        {
            this.StateFilter = AchievementStateFilter.Next;
        }

        private void mAllCategories_Click(object sender, EventArgs e)
        {
            this.CategoryName = string.Empty;
        }

        /// <summary>
        /// Applies the category that is selected in the category list, or the first one when none
        /// is selected.
        /// </summary>
        private void mSelectedCategories_Click(object sender, EventArgs e)
        {
            this.CategoryName = GetActiveCategoryName();
        }

        private void uxCategories_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.CategoryName = GetActiveCategoryName();
        }

        /// <summary>
        /// Both steps read StateFilter, which already holds newFilter when this runs.
        /// </summary>
        protected void OnStateFilterChanged(AchievementStateFilter oldFilter, AchievementStateFilter newFilter)
        {
            UpdateAchievementsMenu();
            UpdateAchievementsUI();
        }

        /// <summary>
        /// The menu and the list read CategoryName, which already holds newName.
        /// </summary>
        protected void OnCategoryNameChanged(string oldName, string newName)
        {
            UpdateCategoriesMenu();
            UpdateAchievementsUI();
        }

        protected void OnAchievementsDisplayOptionsChanged(AchievementsDisplayOptions oldOpt, AchievementsDisplayOptions newOpt)
        {
            FilterAchievementsMenuItems();
        }

        /// <summary>
        /// Pulls fresh data through GetAchievementData, whereas the overload below takes the arrays
        /// directly.
        /// </summary>
        public void Load()
        {
            Reload();
        }

        /// <summary>
        /// Unlike Load(), this keeps the current CategoryName, so the existing category filter
        /// applies to the new data.
        /// </summary>
        public void Load(AchievementPresenter[] achievements, CategoryItem[] categories)
        {
            LoadInternal(achievements, categories);
        }

        /// <summary>
        /// _Achievements is set to null before CategoryName is reset, so the rebuild that the reset
        /// triggers leaves the list empty.
        /// </summary>
        public void ClearAll()
        {
            _Achievements = null;
            _Categories = null;

            this.CategoryName = string.Empty;

            ClearAchievementsUI();
            ClearCategoriesUI();
        }
    }

    /// <summary>
    /// Filled by a GetAchievementData handler; Reload passes both arrays on to LoadInternal.
    /// </summary>
    public class AchievementHostDataArgs : EventArgs
    {
        public AchievementHostDataArgs()
        {
        }

        public AchievementPresenter[] Achievements
        {
            get;
            set;
        }

        public CategoryItem[] Categories
        {
            get;
            set;
        }
    }
}
