/*
 * Presents one IntelliSense completion entry to the UI and, for methods and fields, looks up
 * related declarations in the background. For methods it builds a sorted list of overload
 * sub-entries. Property getters such as Items, Members, View, HasOverrides and MaxSubmenuWidth
 * start that lookup lazily on first read. The result comes back through SetOverloads, which posts
 * the new Overrides.Source to the synchronization context. The Source change then fires
 * OverridesSourceChanged, which fixes the selection and raises notifications so bindings re-read.
 * Keyboard navigation moves the current item of the Overrides view and keeps SelectedItem in step
 * with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Threading.Tasks;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.Mvvm;
using Microsoft.VisualStudio.Language.Intellisense;
using System.Windows.Media;
using System.Windows.Input;
using DevExpress.CodeRush.StructuralParser;
using System.ComponentModel;
using System.Threading;
using System.Windows.Documents;
using DevExpress.CodeRush.Core;
using Action = System.Action;
using Completion = Microsoft.VisualStudio.Language.Intellisense.Completion;

namespace DevExpress.IntelliRush.Core {
	public class CompletionModel : ItemViewModel {
		List<string> _CamelCaseParts;
		bool CollectingStarted;
		/// <summary>
		/// Null means members have not been collected yet; IsMembersCollected is defined as
		/// non-null, so any assigned value, even an empty one, ends lazy collection.
		/// </summary>
		IEnumerable<IMethod> _Members;
		object _SelectedItem;
		string _Description;
		CollectionViewSource _Overrides;
		IIntellisenseCompletionManager intellisenseCompletionManager;
		/// <summary>
		/// Cached result of GetMaxSubmenuWidth; it stays null until a measurement succeeds, so it
		/// is recomputed on later reads until then.
		/// </summary>
		double? maxSubmenuWidth;
		ICallHintMaxWidthProvider _CallHintMaxWidthProvider;
		public CompletionModel(object parentViewModel, Completion completion, string language)
			: base(parentViewModel) {
			OriginalCompletion = completion;
			// The completion type is resolved before NeedGetMembers runs, because that check
			// depends on it.
			if(IntellisenseCompletionManager != null) {
				CompletionType = IntellisenseCompletionManager.GetCompletionType(completion, language);
			}
			// Entries that are not methods, extension methods or fields get an empty member list
			// up front, so they count as collected and never start a background lookup.
			if(!NeedGetMembers()) {
				_Members = new IMethod[] { };
			}
			// In the designer, ten placeholder sub-entries with no method element give the
			// overload list visible content.
			if(IsInDesignMode) {
				List<SubCompletionModel> overrides = new List<SubCompletionModel>();
				for(int i = 0; i < 10; i++) {
					overrides.Add(new SubCompletionModel(this, null));
				}
				Overrides.Source = overrides;
			}
			CommitCommand = new DelegateCommand(OnCommit);
			SelectCommand = new DelegateCommand(OnSelect);
		}
		void OnCommit() {
			// The completion is selected before it is committed; failures are logged and not
			// rethrown to the command caller.
			try {
				Context.Intellisense.SelectCompletion(OriginalCompletion);
				Context.Intellisense.CommitCompletion(this, null);
			} catch(Exception ex) {
				Log.SendException(ex);
			}
		}
		void OnSelect() {
			try {
				ParentCompletionSetViewModel.CanCommit = true;
			} catch(Exception ex) {
				Log.SendException(ex);
			}
		}
		bool IsMembersCollected { get { return _Members != null; } }
		public string DisplayText { 
			get { return OriginalCompletion.DisplayText; }
		}
		public ImageSource IconSource {
			get { return OriginalCompletion.IconSource; }
		}
		public string Description {
			get {
				// Native IntelliSense reads the description synchronously. Otherwise the first
				// read returns null and a pool task fetches it; SetDescription then raises
				// HasDescription so bindings read the stored text.
				if(_Description == null) {
					if(Context.IsNativeIntellisense)
						_Description = OriginalCompletion.Description;
					else {
						Task.Factory.StartNew(() => OriginalCompletion.Description, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default)
							.ContinueWith(SetDescription);
					}
				}
				return _Description;
			}
		}
		void SetDescription(Task<string> task) {
			_Description = task.Result;
			RaisePropertyChanged(() => HasDescription);
		}
		internal void Clear() {
			// Removes the value-changed handler added in the Overrides getter and drops the view
			// source; the next read of Overrides builds a fresh one and hooks it again.
			var dpd = DependencyPropertyDescriptor.FromProperty(CollectionViewSource.SourceProperty, typeof(CollectionViewSource));
			if(_Overrides != null) {
				dpd.RemoveValueChanged(_Overrides, OverridesSourceChanged);
				_Overrides = null;
			}
		}
		public CompletionType CompletionType { get; private set; }
		public Microsoft.VisualStudio.Language.Intellisense.Completion OriginalCompletion { get; private set; }
		public List<string> CamelCaseParts {
			get {
				if(_CamelCaseParts == null) {
					_CamelCaseParts = GetCamelCaseParts(DisplayText);
				}
				return _CamelCaseParts;
			}
		}
		/// <summary>
		/// Reading this starts member collection if needed and returns whatever Source holds now,
		/// which is the empty array until overloads arrive.
		/// </summary>
		public IEnumerable<object> Items {
			get {
				if(!IsMembersCollected)
					StartCollectingIfNeeded();
				return Overrides.Source as IEnumerable<object>;
			}
		}
		public IEnumerable<IMethod> Members {
			get {
				// Returns a new empty array, not null, while collection is pending, so callers can
				// enumerate safely.
				if(!IsMembersCollected) {
					StartCollectingIfNeeded();
					return new IMethod[] { };
				}
				return _Members;
			}
			set {
				SetProperty(ref _Members, value, () => Members);
			}
		}
		public ICollectionView View {
			get {
				if(!IsMembersCollected)
					StartCollectingIfNeeded();
				return Overrides.View;
			}
		}
		public CollectionViewSource Overrides {
			get {
				// Created lazily with an empty source. Changes to SourceProperty are watched
				// through a DependencyPropertyDescriptor, so any later Source assignment runs
				// OverridesSourceChanged.
				if(_Overrides == null) {
					_Overrides = new CollectionViewSource();
					_Overrides.Source = new SubCompletionModel[] { };
					var dpd = DependencyPropertyDescriptor.FromProperty(CollectionViewSource.SourceProperty, typeof(CollectionViewSource));
					dpd.AddValueChanged(_Overrides, OverridesSourceChanged);
				}
				return _Overrides;
			}
		}
		public virtual bool HasOverrides {
			get {
				if(!IsMembersCollected)
					StartCollectingIfNeeded();
				int counter = 0;
				// The counter is local to each call, and Any stops at the second item. For
				// example, with items a and b the lambda sees 1 (false) and then 2 (true), so true
				// means at least two overloads.
				return Items.Any(x => ++counter > 1);
			}
		}
		public object SelectedItem {
			get { return _SelectedItem; }
			set { SetProperty(ref _SelectedItem, value, () => SelectedItem); }
		}
		void OverridesSourceChanged(object sender, EventArgs e) {
			HandleOverridesSourceChanged();
		}
		internal void HandleOverridesSourceChanged() {
			// Keeps the selection valid after the source is replaced. A missing or stale selection
			// falls back to the first item, or to null when the list is empty.
			if(SelectedItem == null || !Items.Contains(SelectedItem))
				SelectedItem = Items.FirstOrDefault();
			RaisePropertyChanged(() => HasOverrides);
			RaisePropertyChanged(() => View);
			RaisePropertyChanged(() => MaxSubmenuWidth);
		}
		void SelectItem(Action action) {
			// The user-selection flag is set only while the move runs, and the finally block
			// clears it even if the move throws. Afterwards SelectedItem is synced to the view's
			// current item.
			if(ListBoxMouseProcessorService != null)
				ListBoxMouseProcessorService.SetUserSelectionInvoked(true);
			try {
				action();
				SelectedItem = View.CurrentItem;
			} finally {
				if(ListBoxMouseProcessorService != null)
					ListBoxMouseProcessorService.SetUserSelectionInvoked(false);
			}
		}
		void SelectRelativeItem(int relativeIndex) {
			SelectItem(() => {
				Overrides.SelectRelative(relativeIndex);
			});
		}
		void SelectFirstItem() {
			SelectItem(() => {
				Overrides.SelectFirst();
			});
		}
		void SelectLastItem() {
			SelectItem(() => {
				Overrides.SelectLast();
			});
		}
		bool NeedGetMembers() {
			if(OriginalCompletion == null)
				return false;
			// Only these three kinds have declarations to look up; a null completion never
			// triggers a lookup.
			return CompletionType == CompletionType.Method || CompletionType == CompletionType.ExtensionMethod || CompletionType == CompletionType.Field;
		}
		void StartCollectingIfNeeded() {
			// The flag stops repeated property reads from starting duplicate lookups. Fields look
			// up their declaration so the type can be corrected; other kinds look up methods by
			// display text.
			if(CollectingStarted)
				return;
			CollectingStarted = true;
			if(CompletionType == CompletionType.Field) {
				Task.Factory.StartNew(() => Context.Engine.FindFieldDeclaration(OriginalCompletion.DisplayText))
					.ContinueWith(CorrectCompletionType);
			} else
				Task.Factory.StartNew(() => Context.Engine.FindMethods(OriginalCompletion.DisplayText))
					.ContinueWith(SetOverloads);
		}
		void CorrectCompletionType(Task<IElement> task) {
			IElement declaration = task.Result;
			if(declaration == null)
				return;
			// Parameters, and local declarations whose parent is not a type, are reclassified as
			// Variable. A null result or any other declaration leaves the type as Field.
			if(declaration is IParameterElement) {
				CompletionType = CompletionType.Variable;
				return;
			}
			ILocalDeclaration localDeclaration = declaration as ILocalDeclaration;
			if(localDeclaration == null || localDeclaration.Parent is ITypeElement)
				return;
			CompletionType = CompletionType.Variable;
		}
		void SetOverloads(Task<IEnumerable<IMethod>> task) {
			SetOverloads(task.Result);
		}
		internal void SetOverloads(IEnumerable<IMethod> members, bool post = true) {
			Members = members;
			// Overloads are built only when there are two or more members; a single match leaves
			// the Overrides source untouched. With post true the Source assignment is queued on
			// the provider's synchronization context, and with false it happens on the calling
			// thread.
			if(Members.Count() > 1) {
				var overrides = MembersToOverrides(Members).ToArray();
				if(!post)
					Overrides.Source = overrides;
				else {
					SynchronizationContextProvider.SynchronizationContext.Post(state => {
						Overrides.Source = overrides;
					}, null);
				}
			}
			// Clearing the flag lets a later read start another lookup; Members is already
			// non-null here, so IsMembersCollected normally prevents that.
			CollectingStarted = false;
		}
		IEnumerable<SubCompletionModel> MembersToOverrides(IEnumerable<IMethod> members) {
			List<SubCompletionModel> overrides = new List<SubCompletionModel>();
			foreach(var iMethod in members) {
				overrides.Add(new SubCompletionModel(this, iMethod));
			}
			overrides.Sort(OverridesComparison);
			return overrides;
		}
		/// <summary>
		/// Identical references are equal, and a null entry or null method element sorts first.
		/// Otherwise fewer parameters come first: Foo(int) precedes Foo(int, string) because 1 &lt;
		/// 2. Equal counts compare parameters pairwise by their culture-sensitive ToString text,
		/// and the first difference decides.
		/// </summary>
		internal int OverridesComparison(SubCompletionModel first, SubCompletionModel second) {
			if(first == second)
				return 0;
			if(first == null || first.MethodElement == null)
				return -1;
			if(second == null || second.MethodElement == null)
				return 1;
			int firstParamsCount = first.MethodElement.Parameters.Count();
			int secondParamsCount = second.MethodElement.Parameters.Count();
			if(firstParamsCount < secondParamsCount)
				return -1;
			if(firstParamsCount > secondParamsCount)
				return 1;
			var firstEnumerator = first.MethodElement.Parameters.GetEnumerator();
			var secondEnumerator = second.MethodElement.Parameters.GetEnumerator();
			while(firstEnumerator.MoveNext() && secondEnumerator.MoveNext()) {
				var firstCurrent = firstEnumerator.Current;
				var secondCurrent = secondEnumerator.Current;
				if(firstCurrent != secondCurrent) {
					if(firstCurrent == null)
						return -1;
					else if(secondCurrent == null)
						return 1;
					var diff = String.Compare(firstCurrent.ToString(), secondCurrent.ToString());
					if(diff != 0)
						return diff;
				}
			}
			return 0;
		}
		/// <summary>
		/// Splits before each uppercase letter after the start of the current part, so a leading
		/// capital never makes an empty part. Tracing "getHTTP" gives "get", "H", "T", "T", "P".
		/// Null or empty input gives an empty list.
		/// </summary>
		internal static List<string> GetCamelCaseParts(string text) {
			List<string> parts = new List<string>();
			if(String.IsNullOrEmpty(text))
				return parts;
			int startIndex = 0;
			int i = 0;
			for(; i < text.Length; i++) {
				if(Char.IsUpper(text[i]) && i > startIndex) {
					parts.Add(text.Substring(startIndex, i - startIndex));
					startIndex = i;
				}
			}
			parts.Add(text.Substring(startIndex, i - startIndex));
			return parts;
		}
		internal static CompletionType GetCompletionType(Completion completion, bool isNativeIntellisense) {
			if(completion == null)
				return CompletionType.Unknown;
			string completionType;
			// A "Variable Initializers" property takes priority over the icon text.
			if(completion.Properties.TryGetProperty<string>("CompletionType", out completionType) && completionType == "Variable Initializers")
				return CompletionType.VariableInitializers;
			CompletionType result = CompletionType.Unknown;
			string iconAutomationText = completion.IconAutomationText;
			if(string.IsNullOrEmpty(iconAutomationText))
				return result;
			// Native icon texts are matched exactly against the listed values, and unlisted values
			// stay Unknown.
			if(isNativeIntellisense) {
				switch(iconAutomationText) {
					case "90":
						result = CompletionType.Namespace;
						break;
					case "0":
					case "1":
					case "3":
					case "4":
						result = CompletionType.Class;
						break;
					case "108":
					case "109":
					case "111":
					case "112":
						result = CompletionType.Struct;
						break;
					case "48":
					case "49":
					case "51":
					case "52":
						result = CompletionType.Interface;
						break;
					case "18":
					case "19":
					case "21":
					case "22":
						result = CompletionType.Enum;
						break;
					case "12":
					case "13":
					case "15":
					case "16":
						result = CompletionType.Delegate;
						break;
					case "72":
					case "73":
					case "75":
					case "76":
						result = CompletionType.Method;
						break;
					case "220":
					case "221":
						result = CompletionType.ExtensionMethod;
						break;
					case "102":
					case "103":
					case "105":
					case "106":
						result = CompletionType.Property;
						break;
					case "42":
					case "43":
					case "45":
					case "46":
						result = CompletionType.Field;
						break;
					case "30":
					case "31":
					case "33":
					case "34":
						result = CompletionType.Event;
						break;
					case "138":
						result = CompletionType.Variable;
						break;
					case "205":
						result = CompletionType.Snippet;
						break;
				}
			} else {
				// Other icon texts are matched by prefix in this order, and the first match wins.
				// "Parameter" and "Local" must match exactly; anything else stays Unknown.
				if(iconAutomationText.StartsWith("Namespace"))
					result = CompletionType.Namespace;
				else if(iconAutomationText.StartsWith("Class"))
					result = CompletionType.Class;
				else if(iconAutomationText.StartsWith("Struct"))
					result = CompletionType.Struct;
				else if(iconAutomationText.StartsWith("Interface"))
					result = CompletionType.Interface;
				else if(iconAutomationText.StartsWith("Enum"))
					result = CompletionType.Enum;
				else if(iconAutomationText.StartsWith("Delegate"))
					result = CompletionType.Delegate;
				else if(iconAutomationText.StartsWith("Method"))
					result = CompletionType.Method;
				else if(iconAutomationText.StartsWith("ExtensionMethod"))
					result = CompletionType.ExtensionMethod;
				else if(iconAutomationText.StartsWith("Event"))
					result = CompletionType.Event;
				else if(iconAutomationText.StartsWith("Property"))
					result = CompletionType.Property;
				else if(iconAutomationText.StartsWith("Field"))
					result = CompletionType.Field;
				else if(iconAutomationText == "Parameter" || iconAutomationText == "Local")
					result = CompletionType.Variable;
				else if(iconAutomationText.StartsWith("Snippet"))
					result = CompletionType.Snippet;
			}
			return result;
		}
		/// <summary>
		/// These service lookups run again on every access; only the completion manager and the
		/// call-hint provider are cached.
		/// </summary>
		IUIMeasurements UIMeasurements { get { return ServiceContainer.GetService<IUIMeasurements>(); } }
		IListBoxMouseProcessorService ListBoxMouseProcessorService { get { return ServiceContainer.GetService<IListBoxMouseProcessorService>(); } }
		ISynchronizationContextProvider SynchronizationContextProvider { get { return ServiceContainer.GetService<ISynchronizationContextProvider>(); } }
		IIntellisenseCompletionManager IntellisenseCompletionManager {
			get {
				if(intellisenseCompletionManager == null) {
					intellisenseCompletionManager = ServiceContainer.GetService<IIntellisenseCompletionManager>();
				}
				return intellisenseCompletionManager;
			}
		}
		public ICommand CommitCommand { get; set; }
		public ICommand SelectCommand { get; set; }
		double? GetMaxSubmenuWidth() {
			// Returns null when there are no items or a required service is missing;
			// MaxSubmenuWidth then reports 0 and will try to measure again on later reads.
			if(Items == null || !Items.Any() || IntellisenseUIContext == null || UIMeasurements == null)
				return null;
			var textRunProperties = IntellisenseUIContext.CompletionPresenterStyle.CompletionTextRunProperties;
			// The items must be SubCompletionModel instances for the Cast; their display texts are
			// measured using the presenter's completion text style.
			return UIMeasurements.GetMaxWidth(Context.VisualElement, Items.Cast<SubCompletionModel>().Select(x => x.DisplayText).ToList(), textRunProperties);
		}
		protected override IEnumerable<Inline> GetDescriptionItems() {
			// Without the text-parts service, the description is shown as a single plain run.
			if(TextPartsService != null)
				return TextPartsService.GetDescriptionItems(OriginalCompletion);
			else
				return new Run[] { new Run() { Text = OriginalCompletion.Description } };
		}
		public bool ExecuteNavigationCommand(IntelliRushKeyboardCommand command) {
			// Returns true when the key was handled here. Up and Down move one item and PageUp and
			// PageDown move ten. Home and End are handled only when Context.HandleHomeEnd is set;
			// otherwise false leaves the key to the caller.
			switch(command) {
				case IntelliRushKeyboardCommand.Up:
					SelectRelativeItem(-1);
					return true;
				case IntelliRushKeyboardCommand.PageUp:
					SelectRelativeItem(-10);
					return true;
				case IntelliRushKeyboardCommand.Down:
					SelectRelativeItem(1);
					return true;
				case IntelliRushKeyboardCommand.PageDown:
					SelectRelativeItem(10);
					return true;
				case IntelliRushKeyboardCommand.Home:
					if(!Context.HandleHomeEnd)
						return false;
					SelectFirstItem();
					return true;
				case IntelliRushKeyboardCommand.End:
					if(!Context.HandleHomeEnd)
						return false;
					SelectLastItem();
					return true;
			}
			return false;
		}
		public double MaxSubmenuWidth {
			get {
				if(maxSubmenuWidth != null)
					return maxSubmenuWidth.Value;
				// Returns 0 while members are pending rather than caching a width from the empty
				// placeholder list.
				if(!IsMembersCollected) {
					StartCollectingIfNeeded();
					return 0;
				}
				maxSubmenuWidth = GetMaxSubmenuWidth();
				if(maxSubmenuWidth != null)
					return maxSubmenuWidth.Value;
				return 0;
			}
		}
		public override bool HasDescription {
			get {
				// Only the entry the parent list has selected reports a description. Reading
				// Description here may itself start the asynchronous fetch.
				if(!IsSelected)
					return false;
				return !string.IsNullOrEmpty(Description);
			}
		}
		bool IsSelected { get { return ParentCompletionSetViewModel.SelectedItem == this; } }
		public void PreprocessMouseWheel(MouseWheelEventArgs e) {
			if(ListBoxMouseProcessorService != null)
				ListBoxMouseProcessorService.PreprocessMouseWheel(e);
		}
		public CompletionSetViewModel ParentCompletionSetViewModel {
			get { return ParentViewModel as CompletionSetViewModel; }
		}
		public CompletionPresenterStyle CompletionPresenterStyle {
			get {
				if(IntellisenseUIContext != null)
					return IntellisenseUIContext.CompletionPresenterStyle;
				return null;
			}
		}
		ICallHintMaxWidthProvider CallHintMaxWidthProvider {
			get {
				if(_CallHintMaxWidthProvider == null)
					_CallHintMaxWidthProvider = ServiceContainer.GetService<ICallHintMaxWidthProvider>();
				return _CallHintMaxWidthProvider;
			}
		}
		public double CallHintMaxWidth {
			get {
				return CallHintMaxWidthProvider.CallHintMaxWidth;
			}
		}
		/// <summary>
		/// HasDescription depends on the parent's selection, which this class does not observe, so
		/// its change notice has to be raised from outside.
		/// </summary>
		internal void RaiseHasDescriptionChanged() {
			RaisePropertyChanged(() => HasDescription);
		}
	}
}
