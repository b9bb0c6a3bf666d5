/*
 * Searches the Visual Studio main window's WPF menu tree for entries whose text matches the Quick
 * Launch query, and reports each match to the search callback. OnStartSearch collects lower-cased
 * query tokens. AsyncSearch runs the walk on the UI thread through ThreadHelper.Generic.Invoke.
 * ProcessSearchQuery takes the DataContext of the first Menu in the visual tree as the root
 * DataSource, and the two ProcessQuery overloads recurse through the Items collections, building a
 * DataSourceWrapper parent chain as they go. Every level checks TaskStatus and throws
 * SerchStoppedException once the task is stopped; AsyncSearch swallows that exception to unwind
 * the whole recursion.
 */
using Microsoft.Internal.VisualStudio.PlatformUI;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevExpress.CodeRush.VSCore12.QuickLaunchIntegration {
    public class SearchTask:VsSearchTask {
        /// <summary>
        /// Kept so that ReportResult can send each SearchResult back to the caller that started
        /// this task.
        /// </summary>
        private IVsSearchProviderCallback callback;
        private CodeRushMenuSearchProvider provider;
        public SearchTask(CodeRushMenuSearchProvider provider, uint dwCookie, IVsSearchQuery query, IVsSearchProviderCallback callback) : base(dwCookie, query, callback) {
            this.provider = provider;
            this.callback = callback;
        }

        /// <summary>
        /// Reads at most 20 tokens from the query, drops null or empty parsed text, and lower-cases
        /// the rest; tokens Open and File become ["open", "file"], matching how IsFiltered
        /// lower-cases the menu text.
        /// </summary>
        List<string> GetTalkenList() {
            var result = new List<string>();
            IVsSearchToken[] tokens = new IVsSearchToken[20];
            uint count = SearchQuery.GetTokens(20, tokens);
            // Bounding by both count and the array length keeps the index inside the 20-slot
            // buffer whatever count GetTokens returns.
            for(int i = 0; i < count && i < tokens.Length; i++) {
                IVsSearchToken token = tokens[i];
                if(token != null && !String.IsNullOrEmpty(token.ParsedTokenText))
                    result.Add(token.ParsedTokenText.ToLower());
            }
            return result;
        }

        protected override void OnStartSearch() {
            if(TaskStatus == VSConstants.VsSearchTaskStatus.Stopped)
                return;
            var talkens = GetTalkenList();
            // A query with no usable tokens completes through the base class without walking the
            // menus, so nothing is reported.
            if(talkens == null || talkens.Count == 0) {
                base.OnStartSearch();
                return;
            }
            // Status is checked again because the task can be stopped while the tokens are being
            // read.
            if(TaskStatus != VSConstants.VsSearchTaskStatus.Stopped)
                AsyncSearch(talkens);
        }

        void AsyncSearch(List<string> talkens) {
            if(talkens == null || talkens.Count == 0)
                return;
            if(TaskStatus == VSConstants.VsSearchTaskStatus.Stopped)
                return;
            ThreadHelper.Generic.Invoke(() => {
                try {
                    ProcessSearchQuery(
                        dataSource => {
                            if(!DataSourceWrapper.IsEnabled(dataSource))
                                return false;
                            if(!DataSourceWrapper.IsExecutable(dataSource)) {
                                var items = GetChildren(dataSource);
                                if(items == null || items.Count == 0)
                                    return false;
                                if(items != null && items.Count == 1 && !DataSourceWrapper.IsExecutable(items[0] as Microsoft.Internal.VisualStudio.PlatformUI.DataSource)) {
                                    DataSourceWrapper.UpdateItems(dataSource);
                                    items = GetChildren(dataSource);
                                }
                                if(items != null && items.Count == 1 && !DataSourceWrapper.IsExecutable(items[0] as Microsoft.Internal.VisualStudio.PlatformUI.DataSource))
                                    return false;
                            }
                            string name = GetName(dataSource);
                            return !String.IsNullOrEmpty(name);
                        },
                        wrapper => wrapper == null ? false : IsFiltered(wrapper.Text, talkens));
                }
                catch(Exception ex) {
                    // A stop only unwinds the walk; any other exception propagates out of the
                    // UI-thread call.
                    if(ex is SerchStoppedException)
                        return;
                    else
                        throw;
                }
            });
            // Reached after a normal finish and after a stop alike, because the stop exception is
            // caught inside the delegate.
            base.OnStartSearch();
        }
        /// <summary>
        /// True when every token occurs in the lower-cased text in token order and without overlap.
        /// For "Refactor Rename" with ["ref", "ren"], "ref" is found at 0, the search resumes at 3,
        /// and "ren" is found at 9, so the result is true. ["ren", "ref"] finds "ren" at 9, resumes
        /// at 12, then fails.
        /// </summary>
        bool IsFiltered(string text, List<string> talkens) {
            if(String.IsNullOrEmpty(text) || talkens == null || talkens.Count == 0)
                return false;
            text = text.ToLower();
            int length = talkens.Count;
            int startIndex = 0;
            for(int i = 0; i < length; i++) {
                string talken = talkens[i];
                if(String.IsNullOrEmpty(talken))
                    return false;
                int index = text.IndexOf(talken, startIndex);
                if(index < 0)
                    return false;
                startIndex = index + talken.Length;
            }
            return true;
        }
        /// <summary>
        /// Returns quietly when there is no menu or no DataSource context, so such a search reports
        /// nothing.
        /// </summary>
        void ProcessSearchQuery(Predicate<DataSource> query, Predicate<DataSourceWrapper> canReportResultFor) {
            if(query == null)
                return;
            Menu mainMenu = FindMenu(System.Windows.Application.Current.MainWindow);
            if(mainMenu == null)
                return;
            DataSource dataSource = mainMenu.DataContext as DataSource;
            if(dataSource == null)
                return;
            var items = GetChildren(dataSource);
            if(TaskStatus == VSConstants.VsSearchTaskStatus.Stopped) 
                throw new SerchStoppedException();
            // A null parent marks top-level menu items, which start the wrapper parent chain.
            ProcessQuery(query, canReportResultFor, items, null);
        }
        /// <summary>
        /// Entries that are not DataSource objects are skipped. Each remaining entry is tested with
        /// the same predicate and parent.
        /// </summary>
        void ProcessQuery(Predicate<DataSource> isSearchTarget, Predicate<DataSourceWrapper> canReportResultFor, DataSourceCollection items, DataSourceWrapper parent) {
            if(isSearchTarget == null || items == null || items.Count == 0)
                return;
            foreach(var item in items) {
                var dataSource = item as DataSource;
                if(dataSource == null)
                    continue;
                ProcessQuery(isSearchTarget, canReportResultFor, dataSource, parent);
            }
        }
        /// <summary>
        /// A matching item with one non-executable child, even after UpdateItems, is reported as a
        /// leaf. A matching item with other children recurses into them under a looser predicate. A
        /// childless match is reported. A non-matching item with children passes its own wrapper
        /// down as the parent, so deeper results keep their full menu path.
        /// </summary>
        void ProcessQuery(Predicate<DataSource> isSearchTarget, Predicate<DataSourceWrapper> canReportResultFor, DataSource item, DataSourceWrapper parent) {
            if(isSearchTarget == null || item == null)
                return;
            if(TaskStatus == VSConstants.VsSearchTaskStatus.Stopped)
                throw new SerchStoppedException();
            var items = GetChildren(item);
            if(isSearchTarget(item)) {
                var wrapper = new DataSourceWrapper(item) { Parent = parent };
                if(items != null && items.Count == 1 && !DataSourceWrapper.IsExecutable(items[0] as Microsoft.Internal.VisualStudio.PlatformUI.DataSource)) {
                    DataSourceWrapper.UpdateItems(item);
                    items = GetChildren(item);
                }
                if(items != null && items.Count == 1 && !DataSourceWrapper.IsExecutable(items[0] as Microsoft.Internal.VisualStudio.PlatformUI.DataSource)) {
                    if(canReportResultFor(wrapper))
                        ReportResult(wrapper);
                    return;
                }
                else if(items != null && items.Count > 0) {
                    foreach(var subItem in items) {
                        var dataSource = subItem as DataSource;
                        // Below a matched item, descendants only need to be non-null, named and
                        // enabled, so every entry under a matching menu is considered.
                        Predicate<DataSource> nextPredicat = obj => {
                            return obj != null && !String.IsNullOrEmpty(GetName(obj)) && DataSourceWrapper.IsEnabled(obj);
                        };
                        ProcessQuery(nextPredicat, canReportResultFor, dataSource, wrapper);
                    }
                }
                else if (canReportResultFor(wrapper)) {
                    ReportResult(wrapper);
                    return;
                }
            }
            else if(items != null && items.Count > 0)
                ProcessQuery(isSearchTarget, canReportResultFor, items, new DataSourceWrapper(item) { Parent = parent });
        }
        /// <summary>
        /// Each result is wrapped with the provider, passed to the callback, and counted in
        /// SearchResults.
        /// </summary>
        void ReportResult(DataSourceWrapper wrapper) {
            var item = new SearchResult(provider, wrapper);
            callback.ReportResult(this, item);
            SearchResults++;
        }
        /// <summary>
        /// Returns null, never an empty collection, for a null parent, a missing Items property, a
        /// non-collection value or an empty list.
        /// </summary>
        DataSourceCollection GetChildren(DataSource parent) {
            if(parent == null)
                return null;
            if(!DataSourceWrapper.HasProperty(parent, PropertyNames.Items))
                return null;
            var items = parent.GetValue(PropertyNames.Items) as DataSourceCollection;
            if(items == null || items.Count == 0)
                return null;
            return items;
        }
        /// <summary>
        /// Returns an empty string for null or nameless items; callers here only test it for
        /// emptiness.
        /// </summary>
        static string GetName(DataSource datasource) {
            string result = String.Empty;
            if(datasource == null)
                return result;
            result = DataSourceWrapper.GetText(datasource);
            if(String.IsNullOrEmpty(result))
                return result;
            return result.ToLower();
        }
        /// <summary>
        /// The accept-all predicate makes this return the first Menu in depth-first order over the
        /// visual tree.
        /// </summary>
        static Menu FindMenu(DependencyObject obj) {
            Predicate<Menu> predicate = menu => true;
            return FindMenu(obj, predicate);
        }
        /// <summary>
        /// The search descends only into children that are not Menus; a Menu rejected by the
        /// predicate is not searched further. It returns null when nothing qualifies.
        /// </summary>
        static Menu FindMenu(DependencyObject obj, Predicate<Menu> predicate) {
            int count = VisualTreeHelper.GetChildrenCount(obj);
            for(int i = 0; i < count; i++) {
                var child = VisualTreeHelper.GetChild(obj, i);
                var menu = child as Menu;
                if(menu == null)
                    menu = FindMenu(child, predicate);
                if(menu != null && predicate(menu))
                    return menu;
            }
            return null;
        }
    }
    /// <summary>
    /// Thrown only to abandon the recursive menu walk once the search task is stopped.
    /// </summary>
    class SerchStoppedException:Exception {
        public SerchStoppedException():base() { }
    }
    public sealed class VerbNames {
        public VerbNames() { }
        internal static string Execute = "Execute";
        internal static string UpdateItems = "UpdateItems";
    }
}
