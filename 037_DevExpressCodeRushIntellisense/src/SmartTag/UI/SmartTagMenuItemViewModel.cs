/*
 * A view model for one entry in a smart tag menu, wrapping a single ISuggestedAction and exposing
 * its text, icon, preview and nested actions to bindings. Nested actions are fetched lazily on the
 * first read of HasNestedActions or View. They become child view models whose parent is this item,
 * sorted by the session's rules and published through a CollectionViewSource with the first child
 * selected. Keyboard commands go first to the selected child of an open list submenu, then to the
 * presenter's view model, then to the commit, submenu and navigation handling here. A commit
 * invokes the action and dismisses the smart tag session.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using DevExpress.CodeAnalysis.UI.AlternativeSearching;
using DevExpress.CodeRush.Foundation.Intellisense;
using DevExpress.CodeRush.Foundation.Intellisense.SmartTag;
using DevExpress.CodeRush.Foundation.Intellisense.SmartTag.UI;
using DevExpress.CodeRush.Intellisense.UI;
using IRMouseWheelEventArgs = DevExpress.CodeRush.Intellisense.IntelliRush.IRMouseWheelEventArgs;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Wpf;
using DevExpress.Mvvm;
using File = System.IO.File;
using DevExpress.CodeRush.Intellisense.SmartTag.UI;
using DevExpress.CodeRush.Foundation.Navigation;
using System.Linq.Expressions;
using Log = DevExpress.CodeRush.Platform.Diagnostics.Log;
using System.Windows.Data;
using IListBoxNavigationService = DevExpress.CodeRush.Intellisense.UI.IListBoxNavigationService;
using System.Threading;
using DevExpress.CodeRush.Foundation.SmartTag.UI;

namespace DevExpress.CodeRush.Intellisense.SmartTag.UI
{
    public class SmartTagMenuItemViewModel : PresenterPropertiesOwner, ICommandTarget, ISearchItem, IHasIsSelectedProperty
    {
        /// <summary>
        /// Set on the first collection attempt and never reset, so GetNestedActions is requested at
        /// most once per item, even when it returned no task.
        /// </summary>
        bool collectingStarted;
        bool isSelected;
        bool descriptionCanBeOpened;
        bool isSubmenuOpen;
        FrameworkElement presenter;
        ISuggestedAction suggestedAction;
        IEnumerable<ISuggestedAction> nestedActions;
        CollectionViewSource collectionViewSource;
        SmartTagMenuItemViewModel selectedItem;
        /// <summary>
        /// Holds HasNestedActionsChanged subscribers through a WeakReferenceEvent rather than an
        /// ordinary delegate field.
        /// </summary>
        readonly WeakReferenceEvent<EventHandler> hasNestedActionsChangedEvent = new WeakReferenceEvent<EventHandler>();
        object preview;
        /// <summary>
        /// Non-null while a preview request has been started; it is not cleared when the task
        /// finishes, so a preview that came back null is not requested again.
        /// </summary>
        CancellationTokenSource previewCancellationTokenSource;
        ICommand commitCommand;
        /// <summary>
        /// Fixed at construction and handed to every child view model, so a whole menu tree shares
        /// one layout mode.
        /// </summary>
        readonly bool isTreeViewLayout;
        /// <summary>
        /// Cache for GetParentSmartTagMenuViewModel; it is filled only once a SmartTagMenuViewModel
        /// ancestor is found.
        /// </summary>
        SmartTagMenuViewModel smartTagMenuViewModel;

        public SmartTagMenuItemViewModel(object parent, ISuggestedAction suggestedAction, bool isTreeViewLayout = false) : base(parent)
        {
            this.isTreeViewLayout = isTreeViewLayout;
            this.suggestedAction = suggestedAction;
        }
        void Select(SmartTagMenuItemViewModel model)
        {
            SelectedItem = model;
        }

        /// <summary>
        /// Walks up the ParentViewModel chain and returns the first SmartTagMenuViewModel ancestor;
        /// the walk stops at the first parent that is not an ISupportParentViewModel, and a miss
        /// yields null and is retried on the next call.
        /// </summary>
        SmartTagMenuViewModel GetParentSmartTagMenuViewModel()
        {
            if (smartTagMenuViewModel != null)
                return smartTagMenuViewModel;
            ISupportParentViewModel vm = this;
            while (vm != null)
            {
                object parent = vm.ParentViewModel;
                if (parent is SmartTagMenuViewModel)
                {
                    smartTagMenuViewModel = parent as SmartTagMenuViewModel;
                    return smartTagMenuViewModel;
                }
                vm = parent as ISupportParentViewModel;
            }
            return smartTagMenuViewModel;
        }

        void SelectFirstItem()
        {
            if (collectionViewSource != null)
                SelectItem(() => collectionViewSource.SelectFirst());
        }

        /// <summary>
        /// The action moves the view's current item, and the new current item is then copied into
        /// SelectedItem; a null CurrentItem clears the selection.
        /// </summary>
        void SelectItem(Action action)
        {
            if (collectionViewSource == null || collectionViewSource.View == null)
                return;
            action();
            Select((SmartTagMenuItemViewModel)collectionViewSource.View.CurrentItem);
        }
        void SelectLastItem()
        {
            if (collectionViewSource != null)
                SelectItem(() => collectionViewSource.SelectLast());
        }
        void SelectRelativeItem(int relativeIndex)
        {
            if (collectionViewSource != null)
                SelectItem(() => collectionViewSource.SelectRelative(relativeIndex, true));
        }
        /// <summary>
        /// Continuation target for the GetNestedActions task; reading task.Result rethrows a fault
        /// or cancellation as an exception, and the default isInMainThread of false makes the
        /// overload below marshal through BeginInvoke.
        /// </summary>
        void SetNestedActions(System.Threading.Tasks.Task<IEnumerable<ISuggestedAction>> task)
        {
            SetNestedActions(task.Result);
        }

        /// <summary>
        /// Sorting happens only when the list is non-empty, the session supplies at least one rule
        /// and the first item's action implements ISearchItem; only that first item is checked.
        /// </summary>
        void SortIfNeeded(List<SmartTagMenuItemViewModel> list)
        {
            if (list == null || !list.Any())
                return;
            ISortingRule[] rules = GetSortingRules();
            if (rules == null || rules.Length == 0)
                return;
            if (!(list[0].SuggestedAction is ISearchItem))
                return;
            list.Sort(new SortingComparer(rules, null) { Reverse = true });
        }

        /// <summary>
        /// Returns null as soon as the session, its properties or its rule list is missing, which
        /// SortIfNeeded treats as "do not sort".
        /// </summary>
        ISortingRule[] GetSortingRules()
        {
            var session = GetSession();
            if (session == null)
                return null;
            var properties = session.Properties;
            if (properties == null)
                return null;
            var rules = properties.SortingRules;
            if (rules == null)
                return null;
            return rules.ToArray();
        }

        /// <summary>
        /// The sequence is stored even when it is empty, so NestedActionsCollected becomes true,
        /// but an empty or null sequence leaves collectionViewSource null and HasNestedActions
        /// false.
        /// </summary>
        void SetNestedActions(IEnumerable<ISuggestedAction> nestedActions, bool isInMainThread = false)
        {
            this.nestedActions = nestedActions;
            if (this.nestedActions != null && this.nestedActions.Any())
            {
                // Builds the child view models with this item as their parent, sorts them, then
                // raises the change notifications before selecting the first child; any exception
                // is logged instead of thrown.
                Action action = () =>
                {
                    try
                    {
                        collectionViewSource = new CollectionViewSource();
                        var list = this.nestedActions.Select(x => new SmartTagMenuItemViewModel(this, x, isTreeViewLayout)).ToList();
                        SortIfNeeded(list);
                        collectionViewSource.Source = list;
                        OnHasNestedActionsChanged();
                        SelectFirstItem();
                    }
                    catch (Exception ex)
                    {
                        Log.SendException(ex);
                    }
                };
                // A synchronous run lets a property getter that triggered collection return the
                // fresh result; otherwise the work is queued through BeginInvoke.
                if (isInMainThread)
                {
                    action();
                    return;
                }
                BeginInvoke(action);
            }
        }

        void OnHasNestedActionsChanged()
        {
            // Bindings on HasNestedActions and View re-read their values, which now see the new
            // collectionViewSource.
            RaisePropertiesChanged("HasNestedActions", "View");
            hasNestedActionsChangedEvent.FireEvents(this, EventArgs.Empty);
        }

        /// <summary>
        /// The request uses a default CancellationToken, so it cannot be cancelled from here.
        /// </summary>
        void StartCollectingIfNeeded(bool isInMainThread = false)
        {
            if (collectingStarted)
            {
                return;
            }
            collectingStarted = true;
            var task = suggestedAction.GetNestedActions(new CancellationToken());
            if (task != null)
            {
                // When called from a getter with an already completed task, the children are built
                // right away so the getter's own return value includes them; otherwise the result
                // arrives later through the change notifications.
                if (isInMainThread && task.IsCompleted)
                {
                    SetNestedActions(task.Result, isInMainThread);
                    return;
                }
                task.ContinueWith(SetNestedActions);
            }
        }
        /// <summary>
        /// The null-conditional yields null when no provider is found, and every caller checks for
        /// that.
        /// </summary>
        ISmartTagSession GetSession()
        {
            return ServiceContainer.GetRequiredService<ISmartTagSessionProvider>(ServiceSearchMode.PreferLocal)?.Session;
        }

        /// <summary>
        /// The session is dismissed in finally, so the menu closes even if applying fails; when a
        /// dispatcher service is present the action itself runs later, after the dismissal.
        /// </summary>
        bool HandleCommit()
        {
            try
            {
                ApplySuggestedAction();
            }
            finally
            {
                var session = GetSession();
                if (session != null)
                {
                    session.Dismiss();
                }
            }
            return true;
        }

        /// <summary>
        /// Lets a custom presenter's view model handle keys before this item does; a presenter
        /// whose DataContext is not an ICommandTarget handles nothing.
        /// </summary>
        bool CommandExecutedByPresenterViewModel(KeyboardCommand command, string typedString)
        {
            ICommandTarget commandTarget = PresenterViewModel as ICommandTarget;
            return commandTarget != null && commandTarget.ExecuteCommand(command, typedString);
        }
        bool CommandExecutedBySelectedItem(KeyboardCommand command, string typedString)
        {
            var selectedItem = SelectedItem;
            if (selectedItem != null && selectedItem.ExecuteCommand(command, typedString))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Cancels and forgets a running preview request, so that while preview is still null the
        /// next BuildPreviewIfNeeded starts a new one.
        /// </summary>
        void CancelBuildPreview()
        {
            if (previewCancellationTokenSource != null)
            {
                previewCancellationTokenSource.Cancel();
                previewCancellationTokenSource = null;
            }
        }
        void BuildPreviewIfNeeded()
        {
            // A build is skipped when a preview already exists, there is no action, or a request
            // is already pending.
            if (preview != null || suggestedAction == null || previewCancellationTokenSource != null)
            {
                return;
            }
            previewCancellationTokenSource = new CancellationTokenSource();
            var task = suggestedAction.GetPreview(previewCancellationTokenSource.Token);
            if (task == null)
                return;
            // The continuation runs whatever the task outcome; t.Result then rethrows a fault or
            // cancellation inside the try, where it is logged.
            task.ContinueWith(
                         t =>
                         {
                             BeginInvoke(
                                 new Action(() =>
                                         {
                                             try
                                             {
                                                 var result = t.Result;
                                                 // A FrameworkElement preview gets this item as the
                                                 // parent of its DataContext view model, when that
                                                 // view model supports one.
                                                 if (result != null && result is FrameworkElement)
                                                 {
                                                     var vm = ((FrameworkElement)result).DataContext as ISupportParentViewModel;
                                                     if (vm != null)
                                                         vm.ParentViewModel = this;
                                                 }
                                                 Preview = t.Result;
                                             }
                                             catch (Exception ex)
                                             {
                                                 Log.SendException(ex);
                                             }
                                         }
                                     )
                                 );
                         }).ConfigureAwait(false);
        }
        /// <summary>
        /// Becomes true once SetNestedActions has run, even when the sequence was empty.
        /// </summary>
        bool NestedActionsCollected { get { return nestedActions != null; } }
        object PresenterViewModel
        {
            get
            {
                if (Presenter != null)
                    return Presenter.DataContext;
                return null;
            }
        }
        /// <summary>
        /// Exceptions from the action are logged and not propagated, so callers such as
        /// HandleCommit always continue.
        /// </summary>
        internal void InvokeSuggestedAction()
        {
            try
            {
                if (suggestedAction != null)
                    suggestedAction.Invoke(new CancellationToken());
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        internal CollectionViewSource CollectionViewSource
        {
            get { return collectionViewSource; }
        }

        public void ApplySuggestedAction()
        {
            try
            {
                // With a dispatcher service the invocation is queued instead of run inline;
                // without one it happens immediately on the calling thread.
                if (DispatcherService != null)
                    DispatcherService.BeginInvoke(() =>
                    {
                        InvokeSuggestedAction();
                    });
                else
                    InvokeSuggestedAction();
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }
        #region ICommandTarget
        public IListBoxNavigationService ListBoxNavigationService
        {
            get { return this.GetService<IListBoxNavigationService>(); }
        }
        /// <summary>
        /// Routing order: the selected child of an open list submenu, then the presenter's view
        /// model, then Commit, Left and Right, and finally navigation keys. For example, Right on a
        /// closed item with children in list layout opens the submenu.
        /// </summary>
        public virtual bool ExecuteCommand(KeyboardCommand command, string typedString)
        {
            if (IsSubmenuOpen && !isTreeViewLayout && CommandExecutedBySelectedItem(command, typedString))
            {
                return true;
            }
            if (CommandExecutedByPresenterViewModel(command, typedString))
            {
                return true;
            }
            if (command == KeyboardCommand.Commit)
            {
                return HandleCommit();
            }
            // Left only acts while this item's submenu is open; tree layout hands the key to the
            // tree service, list layout closes the submenu.
            if (command == KeyboardCommand.Left)
            {
                if (!IsSubmenuOpen)
                    return false;
                if (isTreeViewLayout && TreeViewNavigationService != null)
                {
                    TreeViewNavigationService.HandleLeft();
                    return true;
                }
                if (ListBoxNavigationService == null)
                    return false;
                ListBoxNavigationService.CloseSubMenu();
                return true;
            }
            else if (command == KeyboardCommand.Right)
            {
                // Reading HasNestedActions may start collection; Right is refused when the submenu
                // is already open or there are no children to show.
                if (IsSubmenuOpen || !HasNestedActions)
                    return false;
                if (isTreeViewLayout && TreeViewNavigationService != null)
                {
                    TreeViewNavigationService.HandleRight();
                    return true;
                }
                if (ListBoxNavigationService == null)
                    return false;
                ListBoxNavigationService.OpenSubMenu();
                return true;
            }
            return ExecuteNavigationCommand(command);
        }
        public ITreeViewNavigationService TreeViewNavigationService
        {
            get { return this.GetService<ITreeViewNavigationService>(); }
        }

        /// <summary>
        /// Navigation keys apply only inside an open submenu that has children, and a tree
        /// navigation service, when present, takes them over from list selection.
        /// </summary>
        internal bool ExecuteNavigationCommand(KeyboardCommand command)
        {
            if (!IsSubmenuOpen || !HasNestedActions)
                return false;
            switch (command)
            {
                case KeyboardCommand.Up:
                    {
                        if (TreeViewNavigationService != null)
                            TreeViewNavigationService.HandleUp();
                        else
                            SelectRelativeItem(-1);
                        return true;
                    }
                case KeyboardCommand.PageUp:
                    {
                        if (TreeViewNavigationService != null)
                            TreeViewNavigationService.HandlePageUp();
                        else
                            SelectRelativeItem(-10);
                        return true;
                    }
                case KeyboardCommand.Down:
                    {
                        if (TreeViewNavigationService != null)
                            TreeViewNavigationService.HandleDown();
                        else
                            SelectRelativeItem(1);
                        return true;
                    }
                case KeyboardCommand.PageDown:
                    {
                        if (TreeViewNavigationService != null)
                            TreeViewNavigationService.HandlePageDown();
                        else
                            SelectRelativeItem(10);
                        return true;
                    }
                case KeyboardCommand.Home:
                    {
                        if (TreeViewNavigationService != null)
                            TreeViewNavigationService.Home();
                        else
                            SelectFirstItem();
                        return true;
                    }
                case KeyboardCommand.End:
                    {
                        if (TreeViewNavigationService != null)
                            TreeViewNavigationService.End();
                        else
                            SelectLastItem();
                        return true;
                    }
            }
            return false;
        }

        public void PreprocessMouseWheel(IRMouseWheelEventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// No separator is shown outside a SmartTagMenuViewModel parent or on its first item; after
        /// that, the action's own decorations decide, with a fallback for the "Everything" entry.
        /// </summary>
        public bool SeparatorBefore
        {
            get
            {
                SmartTagMenuViewModel viewModel = Parent as SmartTagMenuViewModel;
                if (viewModel == null)
                    return false;
                if (viewModel.IsFirstItem(this))
                    return false;
                ISuggestedActionDecorations decorations = suggestedAction as ISuggestedActionDecorations;
                if (decorations != null)
                    return decorations.HasSeparatorBefore;
                if (suggestedAction is SuggestedActionImpl && DisplayText == "Everything")
                    return true;
                return false;
            }
        }
        public string DisplayText { get { return suggestedAction.DisplayText; } }
        /// <summary>
        /// The first read may start collection; the result is true only once the collection source
        /// holds at least one item, so it reads false while a background request is still running.
        /// </summary>
        public bool HasNestedActions
        {
            get
            {
                if (!NestedActionsCollected)
                    StartCollectingIfNeeded(true);
                return (collectionViewSource?.Source as IEnumerable<object>)?.Any() == true;
            }
        }
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                SetProperty(ref isSelected, value, () => IsSelected);
            }
        }
        public bool DescriptionCanBeOpened
        {
            get { return descriptionCanBeOpened; }
            set
            {
                SetProperty(ref descriptionCanBeOpened, value, () => DescriptionCanBeOpened);
            }
        }
        public bool IsSubmenuOpen
        {
            get { return isSubmenuOpen; }
            set
            {
                SetProperty(ref isSubmenuOpen, value, () => IsSubmenuOpen);
            }
        }

        public object Parent { get { return ((ISupportParentViewModel)this).ParentViewModel; } }

        /// <summary>
        /// The presenter is cached once non-null; a null result is requested again on every read,
        /// and a failure is logged and reported as null.
        /// </summary>
        public FrameworkElement Presenter
        {
            get
            {
                if (presenter != null)
                    return presenter;
                try
                {
                    IActionPresenterProvider presenterProvider = suggestedAction as IActionPresenterProvider;
                    if (presenterProvider == null)
                        return null;
                    presenter = presenterProvider.GetPresenter();
                    if (presenter != null)
                    {
                        // The presenter's view model gets this item as its parent, which lets it
                        // reach this item's services and context.
                        ISupportParentViewModel supportParentViewModel = presenter.DataContext as ISupportParentViewModel;
                        if (supportParentViewModel != null)
                            supportParentViewModel.ParentViewModel = this;
                    }
                    return presenter;
                }
                catch (Exception ex)
                {
                    Log.SendException(ex);
                    return null;
                }
            }
        }
        public ISuggestedAction SuggestedAction { get { return suggestedAction; } }
        /// <summary>
        /// Like HasNestedActions, the first read may start collection; the view stays null until
        /// children exist.
        /// </summary>
        public System.ComponentModel.ICollectionView View
        {
            get
            {
                if (!NestedActionsCollected)
                    StartCollectingIfNeeded(true);
                return collectionViewSource?.View;
            }
        }

        public SmartTagMenuItemViewModel SelectedItem
        {
            get { return selectedItem; }
            set
            {
                SetProperty(ref selectedItem, value, () => SelectedItem);
            }
        }


        public ICommand CommitCommand
        {
            get
            {
                // Created on first use and reused afterwards; executing it applies the action
                // without dismissing the session.
                if (commitCommand == null)
                    commitCommand = new DelegateCommand(ApplySuggestedAction);
                return commitCommand;
            }
        }

        public ImageSource IconSource
        {
            get 
            {
                // A failure inside the action's IconSource is logged, and the icon is treated as
                // absent.
                try
                {
                    return suggestedAction?.IconSource;
                }
                catch (Exception ex)
                {
                    Log.SendException(ex);
                    return null;
                }
            }
        }
        public ICommand SelectCommand { get; set; }

        public object ImageMoniker { get { return (suggestedAction as IHasImageMoniker)?.ImageMoniker; } }
        public bool HasMoniker
        {
            get
            {
                IHasImageMoniker hasImageMoniker = suggestedAction as IHasImageMoniker;
                return hasImageMoniker != null && hasImageMoniker.HasMoniker;
            }
        }
        public event EventHandler HasNestedActionsChanged
        {
            add { hasNestedActionsChangedEvent.AddHandler(value); }
            remove { hasNestedActionsChangedEvent.RemoveHandler(value); }
        }
        /// <summary>
        /// Reading the preview starts the asynchronous build; the getter returns null until the
        /// result is set from the dispatched continuation.
        /// </summary>
        public object Preview
        {
            get
            {
                BuildPreviewIfNeeded();
                return preview;
            }
            set
            {
                // HasDescription is raised together with Preview because it is derived from the
                // preview value.
                SetProperty(ref preview, value, () => Preview, () =>
                {
                    RaisePropertyChanged("HasDescription");
                });
            }
        }
        /// <summary>
        /// Reading HasDescription also starts the preview build, so binding to it alone is enough
        /// to fetch the preview.
        /// </summary>
        public bool HasDescription
        {
            get
            {
                BuildPreviewIfNeeded();
                return preview != null;
            }
        }
        /// <summary>
        /// Filter and sort text come from the wrapped action when it is an ISearchItem and are null
        /// otherwise.
        /// </summary>
        string ISearchItem.FilterText { get { return (suggestedAction as ISearchItem)?.FilterText; } }
        string ISearchItem.SortText { get { return (suggestedAction as ISearchItem)?.SortText; } }
        public override string ToString()
        {
            return DisplayText;
        }
    }
}
