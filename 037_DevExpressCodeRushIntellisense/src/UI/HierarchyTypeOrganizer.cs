/*
 * Assigns the types of a hierarchy to the number keys D0 to D9 so that a key press can filter by
 * hierarchy level. GetColumnTypesMap gathers the distinct types from the input map and sorts them
 * deepest first. It gives one type to each key and puts any surplus on the last key used, then
 * fills keyTypesMap and returns labelled groups for display. GetTypes and MergeTypes read
 * keyTypesMap, so GetColumnTypesMap must run first. With Shift or Ctrl held, the selection widens
 * across neighbouring keys, and IsIncludeAll reports when that selection covers every key.
 */
using DevExpress.CodeRush.Intellisense.UI;
using Microsoft.CodeAnalysis;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;

namespace DevExpress.CodeRush.Intellisense.UI
{
    [Export(typeof(IHierarchyTypeOrganizer))]
    public class HierarchyTypeOrganizer : IHierarchyTypeOrganizer
    {
        /// <summary>
        /// Filled only by GetColumnTypesMap. Each digit key holds one type, except the last key
        /// used, which holds several when there are more than ten types.
        /// </summary>
        Dictionary<Key, IEnumerable<ITypeSymbol>> keyTypesMap;
        /// <summary>
        /// A key's index in this list is its column position: D0 is position 0, which holds the
        /// deepest type.
        /// </summary>
        List<Key> keys;

        [Import]
        private IWorkspaceState WorkspaceState { get; set; }

        public HierarchyTypeOrganizer()
        {
            this.keyTypesMap = new Dictionary<Key, IEnumerable<ITypeSymbol>>();
            this.keys = new List<Key>();
            keys.Add(Key.D0);
            keys.Add(Key.D1);
            keys.Add(Key.D2);
            keys.Add(Key.D3);
            keys.Add(Key.D4);
            keys.Add(Key.D5);
            keys.Add(Key.D6);
            keys.Add(Key.D7);
            keys.Add(Key.D8);
            keys.Add(Key.D9);
        }
        /// <summary>
        /// Counts the type plus each base class up to the root, and null gives 0. For class C : B,
        /// Depth(C) is 3 (C, B, object). Interfaces have no base type, so their depth is 1.
        /// </summary>
        int Depth(ITypeSymbol type)
        {
            if (type == null)
                return 0;
            return Depth(type.BaseType) + 1;
        }
        /// <summary>
        /// Sorts by depth only, and equal depths compare as 0. List.Sort is not stable, so types of
        /// the same depth end up in no fixed order.
        /// </summary>
        int TypesComparison(ITypeSymbol type1, ITypeSymbol type2)
        {
            int depth1 = Depth(type1);
            int depth2 = Depth(type2);
            if (depth1 < depth2)
                return -1;
            if (depth1 > depth2)
                return 1;
            return 0;
        }
        /// <summary>
        /// A null map gives an empty array, and null types and duplicates across groups are
        /// dropped.
        /// </summary>
        IEnumerable<ITypeSymbol> GetAllTypes(IDictionary<string, IEnumerable<ITypeSymbol>> map)
        {
            if (map == null)
                return new ITypeSymbol[] { };
            HashSet<ITypeSymbol> typesSet = new HashSet<ITypeSymbol>();
            foreach(var pair in map)
            {
                foreach(ITypeSymbol type in pair.Value)
                {
                    if (type == null)
                        continue;
                    if (!typesSet.Contains(type))
                        typesSet.Add(type);
                }
            }

            List<ITypeSymbol> types = new List<ITypeSymbol>(typesSet);
            types.Sort(TypesComparison);
            // The sort puts the shallowest type first, so Reverse makes index 0 the most-derived
            // type.
            return types.Select(x => x).Reverse().ToArray();
        }
        /// <summary>
        /// Without a semantic model the bare Name is used. Otherwise the name is shortened for the
        /// current position, for example leaving out namespaces that are already in scope.
        /// </summary>
        string GetName(ITypeSymbol type)
        {
            if (type == null)
                return null;
            if (WorkspaceState?.SemanticModel == null)
                return type.Name;
            return type.ToMinimalDisplayString(WorkspaceState.SemanticModel, WorkspaceState.Position);
        }
        /// <summary>
        /// Shift adds the groups from this key up to D9, which hold shallower types. Ctrl adds the
        /// groups from D0 up to this key, which hold deeper types. Both together cover every filled
        /// key. With D3 and Shift, groups D3 to D9 are merged. An empty union returns null.
        /// </summary>
        IEnumerable<ITypeSymbol> MergeTypes(Key key, bool shiftPressing, bool ctrlPressing)
        {
            // Keys outside D0..D9, like keys with no filled entry, yield null.
            int index = keys.IndexOf(key);
            if (index == -1)
                return null;
            HashSet<ITypeSymbol> typesSet = new HashSet<ITypeSymbol>();
            if (shiftPressing)
            {
                for (int i = index; i < keys.Count; i++)
                {
                    IEnumerable<ITypeSymbol> types;
                    if (keyTypesMap.TryGetValue(keys[i], out types))
                        if (types != null)
                            typesSet.UnionWith(types);
                }
            }
            if (ctrlPressing)
            {
                for (int i = 0; i <= index; i++)
                {
                    IEnumerable<ITypeSymbol> types;
                    if (keyTypesMap.TryGetValue(keys[i], out types))
                        if (types != null)
                            typesSet.UnionWith(types);
                }
            }
            if (typesSet.Count == 0)
                return null;
            return typesSet.ToArray();
        }
        /// <summary>
        /// With no modifier, only the group stored for exactly this key is returned. MergeTypes
        /// takes shift before ctrl, the reverse of this signature's order.
        /// </summary>
        public IEnumerable<ITypeSymbol> GetTypes(Key key, bool ctrlPressing, bool shiftPressing)
        {
            if (shiftPressing || ctrlPressing)
                return MergeTypes(key, shiftPressing, ctrlPressing);
            IEnumerable<ITypeSymbol> types;
            if (keyTypesMap.TryGetValue(key, out types))
                return types;
            // Null when the key has no entry, so the caller leaves the filter as it is.
            return null;
        }
        /// <summary>
        /// Shift+D0 spans from position 0 to the end. Ctrl spans from 0 up to the key, so it covers
        /// everything on the key that LastOrDefault returns from the map. With an empty map, the
        /// default pair's Key is Key.None.
        /// </summary>
        public bool IsIncludeAll(Key key, bool ctrlPressing, bool shiftPressing)
        {
            if (shiftPressing && key == Key.D0)
                return true;
            if (ctrlPressing)
            {
                if (key == keyTypesMap.LastOrDefault().Key)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Rebuilds keyTypesMap and returns each display label mapped to the types behind that key.
        /// </summary>
        public IDictionary<string, IEnumerable<ITypeSymbol>> GetColumnTypesMap(IDictionary<string, IEnumerable<ITypeSymbol>> map)
        {
            Dictionary<string, IEnumerable<ITypeSymbol>> result = new Dictionary<string, IEnumerable<ITypeSymbol>>();
            IEnumerable<ITypeSymbol> types = GetAllTypes(map);
            // An empty input returns before Clear, so keyTypesMap keeps the groups from the
            // previous call.
            if (types == null || types.Count() == 0)
                return result;
            // minIndex is the number of keys used. modulo is how many types exceed the ten keys,
            // and it is negative when there are fewer types. With 12 types, minIndex is 10 and
            // modulo is 2; with 4 types, they are 4 and -6.
            int minIndex = Math.Min(types.Count(), keys.Count);
            int modulo = types.Count() - keys.Count;
            this.keyTypesMap.Clear();
            for (int i = 0; i < minIndex; i++)
            {
                string representation = null;
                ITypeSymbol[] typeArray = null;
                // Only the last key used takes the surplus. With 12 types, i = 9 gets an array of
                // 3 holding types 9, 10 and 11.
                if(i == minIndex - 1 && modulo > 0)
                {
                    // The overflow label is numbered i, like the plain labels below.
                    representation = string.Format("{0} {1} and above", i, GetName(types.ElementAt(i)));
                    typeArray = new ITypeSymbol[modulo + 1];
                    for (int m = 0; m < modulo + 1; m++)
                    {
                        typeArray[m] = types.ElementAt((minIndex + m) - 1);
                    }
                }
                else
                {
                    // Each label starts with its position, so labels stay unique as dictionary
                    // keys even when two types display the same name.
                    representation = string.Format("{0} {1}", i, GetName(types.ElementAt(i)));
                    typeArray = new ITypeSymbol[] { types.ElementAt(i) };
                }
                this.keyTypesMap.Add(keys[i], typeArray);
                result.Add(representation, typeArray);
            }

            return result;
        }
    }
}
