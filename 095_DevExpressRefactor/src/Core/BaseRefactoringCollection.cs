/*
 * Holds refactorings in a validated list and picks one of them for a given RefactoringContext.
 * Every insertion passes OnValidate, so the typed members and the indexer cast can assume each
 * stored item is a BaseRefactoring subclass. The selection methods ask each item's
 * CheckAvailability in list order and either keep the highest-ranked result or return the first
 * fully available one.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.Core;

namespace DevExpress.Refactor.Core {
    /// <summary>
    /// A collection of RefactoringProviderBase objects.
    /// </summary>
    public class BaseRefactoringCollection : CollectionBase {
        /// <summary>
        /// CollectionBase calls this before items are added, set or removed. IsSubclassOf is
        /// strict, so it rejects null, unrelated types and also an instance whose exact type is
        /// BaseRefactoring.
        /// </summary>
        protected override void OnValidate(object value) {
            if (value == null) {
                throw new ArgumentNullException("value");
            }
            if (!value.GetType().IsSubclassOf(typeof(BaseRefactoring))) {
                throw new ArgumentException("value must be a descendent of " + typeof(BaseRefactoring).FullName, "value");
            }
        }
        public int Add(BaseRefactoring value) {
            return(List.Add(value)); 
        } 
        public bool Contains(BaseRefactoring value) {
            return(List.Contains(value)); 
        } 
        public void CopyTo(BaseRefactoring[] array, int index) {
            List.CopyTo(array, index); 
        } 
        public int IndexOf(BaseRefactoring value) {
            return(List.IndexOf(value)); 
        } 
        public void Insert(int index, BaseRefactoring value) {
            List.Insert(index, value); 
        }
        public void Remove(BaseRefactoring value) {
            List.Remove(value); 
        }
        /// <summary>
        /// Ranks results by the order of the RefactoringAvailability enum. Because the comparison
        /// is strict, a later item with an equal result never replaces an earlier one. If nothing
        /// ranks above Unavailable, the method returns null with availability Unavailable.
        /// </summary>
        public BaseRefactoring GetBestRefactoring(RefactoringContext context, out RefactoringAvailability availability) {
            RefactoringAvailability currentAvailability = RefactoringAvailability.Unavailable;
            BaseRefactoring result = null;

            foreach (BaseRefactoring refactoring in this) {
                RefactoringAvailability availabilityResult = refactoring.CheckAvailability(context);
                if (currentAvailability < availabilityResult) {
                    currentAvailability = availabilityResult;
                    result = refactoring;
                }
            }
            availability = currentAvailability;
            return result;
        }

        public BaseRefactoring GetBestRefactoring(RefactoringContext context) {
            RefactoringAvailability availability;
            return GetBestRefactoring(context, out availability);
        }
        
        /// <summary>
        /// Unlike GetBestRefactoring, this skips items whose language check fails for the active
        /// language and accepts only an exact Available result. It returns the first match in list
        /// order, or null.
        /// </summary>
        public BaseRefactoring GetFirstAvailableRefactoring(RefactoringContext context) {
            foreach (BaseRefactoring refactoring in this) {
                if (refactoring.LanguageSupported(context.ActiveLanguage)) {
                    RefactoringAvailability availabilityResult = refactoring.CheckAvailability(context);
                    if (availabilityResult == RefactoringAvailability.Available)
                        return refactoring;
                }
            }
            return null;
        }
        public new BaseRefactoring this[int index] {
            get {
                return (BaseRefactoring)List[index];
            }
        }
    }
}
