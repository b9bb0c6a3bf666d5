/*
 * Wraps one ICompletion for the completion list UI and gathers its method overloads lazily.
 * Collection is requested from the completion set's overloads collector, which is handed
 * GetOverloadsFunc to fetch the methods and SetOverloadsAction to store them; SetOverloads then
 * sorts them into SubCompletionModel items and puts them into a CollectionViewSource whose Source
 * change re-selects an item and raises change notifications. A null _Members field means
 * collection has not finished, and the Items, Members, View, HasOverrides and MaxSubmenuWidth
 * getters each start it on first use. Clear detaches the Source handler and drops the held
 * references.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.Mvvm;
using DevExpress.CodeRush.Foundation.CodeCompletion;
namespace DevExpress.CodeRush.Intellisense.UI {
    public class CompletionModel : BaseCompletionModel, ICompletionModel {
        IIntelliRushService service;
        public CompletionModel(IIntelliRushService service, CompletionSetViewModel completionSet, ICompletion completion) {
            CompletionSetViewModel = completionSet;
            OriginalCompletion = completion;
            Type = completion.Type;
            this.service = service;
            // For types that have no overloads, an empty array marks members as already collected,
            // so no getter starts a collection.
            if (!NeedGetMembers())
                _Members = new IMethod[0];
            // Only methods start collecting at once; Create, Override, Arguments and Impl
            // completions wait for the first getter that needs members.
            if (!IsMembersCollected && Type == CompletionType.Method)
                StartCollectingIfNeeded();
            CommitCommand = new DelegateCommand(OnCommit);
            SelectCommand = new DelegateCommand(OnSelect);
        }
        IListBoxMouseProcessorService mouseProcessor;
        public event EventHandler OverloadsCollected;
        /// <summary>
        /// Guards against asking the collector twice while a request is pending; SetOverloads
        /// resets it.
        /// </summary>
        bool CollectingStarted;
        /// <summary>
        /// Reclassifies a method completion as a field when its first overload's element is a
        /// Roslyn parameter or local symbol, which can only be checked after overloads arrive.
        /// </summary>
        void CorrectType() {
            if (Type != CompletionType.Method) return;
            IMethod firstMethod = Members.FirstOrDefault();
            if (firstMethod == null) return;
            Microsoft.CodeAnalysis.ISymbol symbol = firstMethod.Element as Microsoft.CodeAnalysis.ISymbol;
            if (symbol == null) return;
            if (symbol.Kind == Microsoft.CodeAnalysis.SymbolKind.Parameter || symbol.Kind == Microsoft.CodeAnalysis.SymbolKind.Local)
                Type = CompletionType.Field;
        }
        /// <summary>
        /// Returns null until members are collected, because the Members getter yields an empty
        /// array meanwhile. With several overloads and the sorted list in place, its first entry is
        /// used, the one with the fewest parameters.
        /// </summary>
        internal IMethod GetMethodToInsert() {
            if (Members == null || !Members.Any())
                return null;
            if (Members.Count() > 1) {
                SubCompletionModel model = OverloadsSource?.FirstOrDefault();
                if (model != null && model.Method != null)
                    return model.Method;
            }
            return Members.FirstOrDefault();
        }
        /// <summary>
        /// Measures every overload's display text with the presenter style's run properties; null
        /// when there are no items or no measurement service, which MaxSubmenuWidth turns into 0
        /// without caching.
        /// </summary>
        double? GetMaxSubmenuWidth() {
            if (Items == null || !Items.Any())
                return null;
            if (service.UIMeasurements == null)
                return null;
            System.Windows.Media.TextFormatting.TextRunProperties runProps = CompletionPresenterStyle.TextRunProperties;
            return service.UIMeasurements.GetMaxWidth(service.VisualElement, 
                (from x in Items.Cast<SubCompletionModel>() select x.DisplayText).ToList(),
                runProps);
        }
        /// <summary>
        /// Index records each overload's position after sorting, so it follows OverloadsComparison
        /// rather than the searcher's order.
        /// </summary>
        IEnumerable<SubCompletionModel> MembersToOverloads(IEnumerable<IMethod> members) {
            List<SubCompletionModel> result = new List<SubCompletionModel>();
            foreach (IMethod member in members)
                result.Add(new SubCompletionModel(service, member));
            result.Sort(OverloadsComparison);
            for (int i = 0; i < result.Count; i++) {
                result[i].Index = i;
                result[i].CollectDescriptionItemsIfNeeded();
            }
            return result;
        }
        bool NeedGetMembers() {
            return OriginalCompletion != null && 
                (Type == CompletionType.Create ||
                Type == CompletionType.Override ||
                Type == CompletionType.Method ||
                Type == CompletionType.Arguments ||
                Type == CompletionType.Impl);
        }
        /// <summary>
        /// Marks the original completion as selected in the session's selected set before
        /// committing this model; any exception is logged and does not leave the command.
        /// </summary>
        void OnCommit() {
            try {
                service.Session.SelectedCompletionSet.SelectCompletion(OriginalCompletion, true, true);
                service.CommitCompletion(this);
            }
            catch (Exception e) {
                Log.SendException(e);
            }
        }
        void OnSelect() {
            try {
                CompletionSetViewModel.CanCommit = true;
            }
            catch (Exception e) {
                Log.SendException(e);
            }
        }
        void OverridesSourceChanged(object sender, EventArgs e) {
            HandleOverridesSourceChanged();
        }
        /// <summary>
        /// Stores the overloads, corrects the type from them and only then raises
        /// OverloadsCollected, so handlers see the final Members and Type. A null service means
        /// Clear has run, and the result is dropped.
        /// </summary>
        void SetOverloadsAction(IEnumerable<IMethod> members) {
            if (service == null)
                return;
            try {
                SetOverloads(members);
                CorrectType();
                OnOverloadsCollected(this, EventArgs.Empty);
            }
            catch(Exception e) { 
                Log.SendException(e);
            }
        }
        /// <summary>
        /// Yields an empty sequence when the service, the overload searcher or the completion is
        /// missing, when the searcher returns null, or when it throws, the exception being logged.
        /// </summary>
        IEnumerable<IMethod> GetOverloadsFunc() {
            IEnumerable<IMethod> result = Enumerable.Empty<IMethod>();
            try {
                if(service == null || service.OverloadSearcher == null)
                    return result;
                if (OriginalCompletion == null)
                    return result;
                result = service.OverloadSearcher.GetOverloads(OriginalCompletion.DisplayText, Type);
                if (result == null)
                    return Enumerable.Empty<IMethod>();
            }
            catch (Exception e) {
                Log.SendException(e);
            }
            return result;
        }
        /// <summary>
        /// When the completion set has no collector the flag stays false, so each later getter call
        /// tries again.
        /// </summary>
        void StartCollectingIfNeeded() {
            if (CollectingStarted == true)
                return;
            IOverloadsCollector overloadsCollector = CompletionSetViewModel?.OverloadsCollector;
            if (overloadsCollector != null) {
                CollectingStarted = true;
                overloadsCollector.CollectOverloads(GetOverloadsFunc, SetOverloadsAction);
            }
        }
        /// <summary>
        /// True once SetOverloads has run or the constructor found no members are needed; a null
        /// member list passed to SetOverloads still counts, as it is replaced with an empty
        /// sequence.
        /// </summary>
        internal bool IsMembersCollected {
            get { return _Members != null; }
        }
        /// <summary>
        /// Prefers the text parts service's task; without the service or a task, the description
        /// text becomes a single text part.
        /// </summary>
        protected override Task<IEnumerable<ITextPart>> GetDescriptionItems(CancellationToken cancellationToken = default(CancellationToken)) {
            if (service != null && service.TextPartsService != null) {
                Task<IEnumerable<ITextPart>> task = service.TextPartsService.GetDescriptionItems(OriginalCompletion, cancellationToken);
                if (task != null)
                    return task;
            }
            return Task.FromResult((IEnumerable<ITextPart>)new ITextPart[] { new TextPart(OriginalCompletion?.Description) });
        }
        protected override void OnDescriptionCanBeOpenedChanged() {
            if (DescriptionCanBeOpened)
                RaisePropertyChanged("HasDescription");
        }
        protected virtual void OnOverloadsCollected(object sender,EventArgs e) {
            OverloadsCollected?.Invoke(sender, e);
        }
        /// <summary>
        /// The Source handler is removed before Source is set to null, so clearing does not run
        /// HandleOverridesSourceChanged on a half-cleared model. Removing it also lets the property
        /// descriptor drop its reference to the handler.
        /// </summary>
        internal void Clear() {
            if (overloads != null) {
                DependencyPropertyDescriptor collectionViewSourceDescriptor =
                    DependencyPropertyDescriptor.FromProperty(CollectionViewSource.SourceProperty, typeof(CollectionViewSource));
                if (collectionViewSourceDescriptor != null)
                    collectionViewSourceDescriptor.RemoveValueChanged(overloads, OverridesSourceChanged);
                IEnumerable<SubCompletionModel> subCompletions = overloads.Source as IEnumerable<SubCompletionModel>;
                if (subCompletions != null)
                    foreach (SubCompletionModel subModel in subCompletions)
                        subModel.Clear();
                overloads.Source = null;
            }
            SelectedItem = null;
            mouseProcessor = null;
            service = null;
            OriginalCompletion = null;
            CompletionSetViewModel = null;
            ServiceContainer.Clear();
        }
        /// <summary>
        /// Keeps the selection when it is still among the overloads and otherwise selects the first
        /// one, or null if there are none, then notifies the bindings that depend on the overload
        /// list.
        /// </summary>
        internal void HandleOverridesSourceChanged() {
            if (SelectedItem == null || !Items.Contains(SelectedItem))
                SelectedItem = Items.FirstOrDefault();
            RaisePropertiesChanged(nameof(HasOverrides), nameof(View), nameof(MaxSubmenuWidth));
        }
        /// <summary>
        /// Orders overloads by parameter count, so (int) precedes (int, string); at an equal count
        /// the first pair of parameters whose ToString texts differ decides, compared
        /// case-sensitively. A null model or one without a method sorts first.
        /// </summary>
        internal int OverloadsComparison(SubCompletionModel first, SubCompletionModel second) {
            if (first == second)
                return 0;
            if (first == null || first.Method == null)
                return -1;
            if (second == null || second.Method == null)
                return 1;
            int firstParametersCount = first.Method.Parameters.Count();
            int secondParametersCount = second.Method.Parameters.Count();
            if (firstParametersCount < secondParametersCount)
                return -1;
            if (firstParametersCount > secondParametersCount)
                return 1;
            IEnumerator<IParameter> firstParameters = first.Method.Parameters.GetEnumerator();
            IEnumerator<IParameter> secondParameters = second.Method.Parameters.GetEnumerator();
            while (firstParameters.MoveNext() && secondParameters.MoveNext()) {
                IParameter parameter = firstParameters.Current;
                IParameter otherParameter = secondParameters.Current;
                if (parameter == otherParameter)
                    continue;
                if (parameter == null)
                    return -1;
                if (otherParameter == null)
                    return 1;
                int result = string.Compare(parameter.ToString(), otherParameter.ToString(), false);
                if (result != 0)
                    return result;
            }
            return 0;
        }
        internal void RaiseHasDescriptionChanged() {
            RaisePropertyChanged("HasDescription");
        }
        /// <summary>
        /// Overloads.Source is replaced only when there are at least two members; with none or one
        /// it keeps its previous value, which is the empty array from Overloads at first.
        /// </summary>
        internal void SetOverloads(IEnumerable<IMethod> members, bool post = true) {
            Members = members;
            if (Members == null)
                Members = Enumerable.Empty<IMethod>();
            if (Members.Count() > 1) {
                SubCompletionModel[] overrides = MembersToOverloads(Members).ToArray();
                // The array is built on the calling thread; when post is true and a service
                // exists, only the Source assignment, with the change handler it triggers, is
                // posted to the service's synchronization context.
                if (!post || service == null) {
                    Overloads.Source = overrides;
                }
                else {
                    service.SynchronizationContext.Post(delegate (object state) {
                        Overloads.Source = overrides;
                    }, null);
                }
            }
            CollectingStarted = false;
        }
        public double CallHintMaxWidth {
            get { return service.CallHintMaxWidth; }
        }
        public ICompletionPresenterStyle CompletionPresenterStyle {
            get { return service?.CompletionPresenterStyle; }
        }
        public CompletionType Type {
            get;
            private set;
        }
        public string Description {
            get { return OriginalCompletion?.Description; }
        }
        public string DisplayText {
            get { return OriginalCompletion?.DisplayText; }
        }
        public override bool HasDescription {
            get {
                if (!DescriptionCanBeOpened)
                    return false;
                if (string.IsNullOrEmpty(Description))
                    return false;
                return DescriptionItems != null; 
            }
        }
        /// <summary>
        /// The counter makes Any stop at the second item, so this is true for two or more overloads
        /// without enumerating the rest.
        /// </summary>
        public virtual bool HasOverrides {
            get {
                if (!IsMembersCollected)
                    StartCollectingIfNeeded();
                int counter = 0;
                if (Items == null)
                    return false;
                return Items.Any((x) => ++counter > 1);
            }
        }
        public System.Windows.Media.ImageSource IconSource {
            get { return OriginalCompletion?.IconSource; }
        }
        public object IconMoniker {
            get { return OriginalCompletion?.IconMoniker; }
        }
        /// <summary>
        /// An empty array until overloads of two or more methods are stored, and null after Clear.
        /// </summary>
        public IEnumerable<object> Items {
            get {
                if (!IsMembersCollected)
                    StartCollectingIfNeeded();
                return Overloads.Source as IEnumerable<object>;
            }
        }
        /// <summary>
        /// A width once measured is reused on every later call; while collecting, or when there is
        /// nothing to measure, 0 is returned and measuring is retried next time.
        /// </summary>
        public double MaxSubmenuWidth {
            get {
                if (maxSubmenuWidth.HasValue)
                    return maxSubmenuWidth.Value;
                if (!IsMembersCollected) {
                    StartCollectingIfNeeded();
                    return 0;
                }
                maxSubmenuWidth = GetMaxSubmenuWidth();
                if (maxSubmenuWidth.HasValue)
                    return maxSubmenuWidth.Value;
                return 0;
            }
        }
        IEnumerable<IMethod> _Members;
        /// <summary>
        /// Reads as an empty array while collection is pending; the setter raises a change
        /// notification for Members.
        /// </summary>
        public IEnumerable<IMethod> Members {
            get {
                if(!IsMembersCollected) {
                    StartCollectingIfNeeded();
                    return new IMethod[0];
                }
                return _Members;
            }
            set { SetProperty(ref _Members, value, () => Members); }
        }
        public ICompletion OriginalCompletion { get; private set; }
        public CompletionSetViewModel CompletionSetViewModel { get; private set; }
        CollectionViewSource overloads;
        /// <summary>
        /// Created on first access with an empty array as Source and a handler for Source changes,
        /// which Clear removes again.
        /// </summary>
        public CollectionViewSource Overloads {
            get {
                if (overloads == null) {
                    overloads = new CollectionViewSource();
                    overloads.Source = new SubCompletionModel[0];
                    DependencyPropertyDescriptor collectionViewSourceDescriptor =
                        DependencyPropertyDescriptor.FromProperty(CollectionViewSource.SourceProperty, typeof(CollectionViewSource));
                    collectionViewSourceDescriptor.AddValueChanged(overloads, OverridesSourceChanged);
                }
                return overloads;
            }
        }
        public System.Windows.Input.ICommand CommitCommand { get; set; }
        public System.Windows.Input.ICommand SelectCommand { get; set; }
        object _SelectedItem;
        /// <summary>
        /// Raises a change notification on every assignment, even when the value is the same.
        /// </summary>
        public object SelectedItem {
            get { return _SelectedItem; }
            set {
                _SelectedItem = value;
                RaisePropertyChanged(nameof(SelectedItem));
            }
        }
        public System.Windows.Media.TextFormatting.TextRunProperties TextRunProperties {
            get { return CompletionPresenterStyle?.TextRunProperties; }
        }
        public ICollectionView View {
            get {
                if (!IsMembersCollected)
                    StartCollectingIfNeeded();
                return Overloads.View;
            }
        }
        Nullable<double> maxSubmenuWidth;
        /// <summary>
        /// Fetched from the service container on first use and kept until Clear resets it.
        /// </summary>
        public IListBoxMouseProcessorService MouseProcessor {
            get {
                if (mouseProcessor == null)
                    mouseProcessor = this.ServiceContainer.GetService<IListBoxMouseProcessorService>();
                return mouseProcessor;
            }
        }
        public override string ToString() {
            return DisplayText;
        }
        /// <summary>
        /// Null until Overloads has been created, and after Clear.
        /// </summary>
        public IEnumerable<SubCompletionModel> OverloadsSource {
            get { return overloads?.Source as IEnumerable<SubCompletionModel>; }
        }
    }
}
