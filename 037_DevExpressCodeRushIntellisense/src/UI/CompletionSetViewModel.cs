using System.Collections.Generic;
using DevExpress.CodeRush.Foundation.CodeCompletion;
using DevExpress.Mvvm;

namespace DevExpress.CodeRush.Intellisense.UI {
    /// <summary>
    /// One completion list (tab) of the session: an entry model for each of the list's completions, which collect
    /// their overloads in the background, in order, through the list's own collector.
    /// </summary>
    public class CompletionSetViewModel : ViewModelBase {
        bool canCommit;
        public CompletionSetViewModel(IIntelliRushService service, ICompletionSet completionSet) {
            CompletionSet = completionSet;
            OverloadsCollector = new OverloadsCollector();
            Completions = new Dictionary<ICompletion, CompletionModel>();
            foreach (ICompletion completion in completionSet.Completions)
                if (!Completions.ContainsKey(completion))
                    Completions.Add(completion, new CompletionModel(service, this, completion));
        }
        public ICompletionSet CompletionSet { get; private set; }
        public IOverloadsCollector OverloadsCollector { get; private set; }
        public Dictionary<ICompletion, CompletionModel> Completions { get; private set; }
        /// <summary>
        /// Whether the selected entry may be committed (set once the user has chosen an entry).
        /// </summary>
        public bool CanCommit {
            get { return canCommit; }
            set { SetProperty(ref canCommit, value, nameof(CanCommit)); }
        }
    }
}
