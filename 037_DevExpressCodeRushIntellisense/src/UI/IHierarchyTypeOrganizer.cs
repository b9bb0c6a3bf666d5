/*
 * Picks type symbols from a key and the Ctrl and Shift state, and tells whether that key
 * combination includes all types. It also turns a map from completion names to type symbols into a
 * map for columns.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Microsoft.CodeAnalysis;

namespace DevExpress.CodeRush.Intellisense.UI {
    public interface IHierarchyTypeOrganizer {
        IEnumerable<ITypeSymbol> GetTypes(Key key, bool ctrlPressing, bool shiftPressing);
        bool IsIncludeAll(Key key, bool ctrlPressing, bool shiftPressing);
        IDictionary<string, IEnumerable<ITypeSymbol>> GetColumnTypesMap(IDictionary<string, IEnumerable<ITypeSymbol>> map);
    }
}
