using System;
using System.Collections;

namespace Refactor_Extractions {
    /// <summary>
    /// The order of extract method's target types in its menu: by type name, then by the name of
    /// the element that reaches the type; with parametersFirst, elements that are parameters come
    /// before the others.
    /// </summary>
    public class ExtractMethodToTypeTargetElementSorter : IComparer {
        readonly bool _ParametersFirst;

        public ExtractMethodToTypeTargetElementSorter(bool parametersFirst) {
            _ParametersFirst = parametersFirst;
        }

        public int Compare(object x, object y) {
            ExtractMethodToTypeTargetElement first = x as ExtractMethodToTypeTargetElement;
            ExtractMethodToTypeTargetElement second = y as ExtractMethodToTypeTargetElement;
            if (first == null || second == null)
                return first == second ? 0 : (first == null ? -1 : 1);
            if (_ParametersFirst && first.IsParam != second.IsParam)
                return first.IsParam ? -1 : 1;
            int result = string.Compare(first.TargetTypeName, second.TargetTypeName, StringComparison.OrdinalIgnoreCase);
            if (result != 0)
                return result;
            return string.Compare(first.Name, second.Name, StringComparison.OrdinalIgnoreCase);
        }
    }
}
