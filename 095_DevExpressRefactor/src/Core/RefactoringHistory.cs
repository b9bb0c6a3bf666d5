/*
 * Records which refactorings the user picks and reorders offered refactorings by that usage,
 * through one lazily created shared instance. SortRefactorings remembers the offered set and keys
 * it by a string built from the sorted provider context strings. Track then records the chosen
 * provider's use both under that set key and on its own, and forgets the set. Usage data lives in
 * an ObjectUsageHistoryWithContext that is loaded from and saved to decoupled storage.
 */
using System;
using System.Collections;
using System.Text;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;

namespace DevExpress.Refactor.Core {
    #region RefactoringHistory
    public sealed class RefactoringHistory {
        private static RefactoringHistory _Instance;
        private ObjectUsageHistoryWithContext _History = new ObjectUsageHistoryWithContext();
        private ArrayList _Refactorings = new ArrayList();
        
        #region Constructor
        private RefactoringHistory() {
        }  
        #endregion

        #region Private methods
        /// <summary>
        /// Maps each item to its provider context string and sorts the strings, so the same set of
        /// providers yields the same list whatever order they were offered in. An item that is not
        /// a RefactoringProviderBase maps to an empty string.
        /// </summary>
        private ArrayList GetContextList(ArrayList refactorings) {
            if (refactorings == null || refactorings.Count == 0)
                return null;

            ArrayList result = new ArrayList();
            
            for(int i = 0; i < refactorings.Count; i++) {
                RefactoringProviderBase provider = refactorings[i] as RefactoringProviderBase;
                string context = GetRefactoringContext(provider);
                result.Add(context);
            }
            result.Sort(Comparer.Default);
            return result;
        }

        private string GetRefactoringContext(ArrayList refactorings) {
            if (refactorings == null || refactorings.Count == 0)
                return string.Empty;

            ArrayList contextList = GetContextList(refactorings);
            if (contextList == null)
                return string.Empty;

            StringBuilder builder = new StringBuilder();
            string prefix = "|";
            // Only the first entry gets the leading separator, so the context strings 'Extract'
            // and 'Rename' produce '|Extract|Rename|'.
            for (int i = 0; i < contextList.Count; i++) {
                builder.AppendFormat("{0}{1}|", prefix, contextList[i]);
                prefix = string.Empty;
            }
            return builder.ToString();
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Reads the refactorings history from the storage specified.
        /// </summary>
        public void LoadHistory(IDecoupledStorage storage) {
            _History.Load(storage);
        }

        /// <summary>
        /// Writes the refactorings history into the storage specified.
        /// </summary>
        public void SaveHistory(IDecoupledStorage storage) {
            _History.Save(storage);
        }

        public void Clear() {
            _History.Clear();
            _Refactorings.Clear();
        }

        /// <summary>
        /// Sorts the specific range by usage in the current context.
        /// </summary>
        public RefactoringProviderBase[] SortRefactorings(RefactoringProviderBase[] refactorings) {
            _Refactorings.Clear();
            _Refactorings.AddRange(refactorings);

            string context = GetRefactoringContext(_Refactorings);
            // RefactoringUsageComparer uses the set key built from the offered providers together
            // with the stored history. The set stays in _Refactorings so that a following Track
            // can record usage under the same key.
            _Refactorings.Sort(new RefactoringUsageComparer(_History, context));
            return (RefactoringProviderBase[])_Refactorings.ToArray(typeof(RefactoringProviderBase));
        }

        /// <summary>
        /// Tracks the refactoring usage.
        /// </summary>
        public void Track(RefactoringProviderBase refactoring) {
            if (refactoring == null)
                return;

            string context = GetRefactoringContext(_Refactorings);
            string refContext = GetRefactoringContext(refactoring);
            // The set key is an empty string, never null, when no SortRefactorings call has come
            // since the last Track or Clear. In that case the contextual use is skipped and only
            // the standalone use is recorded.
            if (context != null && context.Length > 0)
                _History.Use(context, refContext);
            _History.Use(refContext);
            // Clearing here means a second Track without a new SortRefactorings records only the
            // standalone use.
            _Refactorings.Clear();
        }
        #endregion

        public static string GetRefactoringContext(RefactoringProviderBase provider) {
            if (provider == null)
                return string.Empty;
            string name = provider.ProviderName;
            
            // A content provider's context string is appended directly to its name, so one
            // provider name can yield several distinct keys.
            if (provider is ContentProvider) {
                ContentProvider contentProvider = ((ContentProvider)provider);
                string providerContext = contentProvider.GetContextString();
                if (providerContext != null && providerContext.Length > 0)
                    name += providerContext;
            }
            return name;
        }
        
        public static RefactoringHistory Instance {
            get {
                if (_Instance == null)
                    _Instance = new RefactoringHistory();
                return _Instance;
            }
        }
    }
    #endregion
}
