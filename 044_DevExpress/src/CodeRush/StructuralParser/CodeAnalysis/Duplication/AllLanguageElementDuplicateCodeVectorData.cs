/*
 * Gives a duplicate-code vector one component for each LanguageElementType value. The static
 * constructor builds a single key array and a key-to-index map, and all instances share them.
 * GetComponentIndex then resolves a boxed enum value to its position in that array.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication {
    public class AllLanguageElementDuplicateCodeVectorData : BaseDuplicateCodeVectorData {
        private static readonly object[] _Types;
        private static readonly Dictionary<object, int> _TypeIndexMap;

        /// <summary>
        /// Runs once per process, before first use. Components follow the order that Enum.GetNames
        /// returns, so the index of an element type is its position in that list.
        /// </summary>
        static AllLanguageElementDuplicateCodeVectorData() {
            _TypeIndexMap = new Dictionary<object, int>();
            List<object> types = new List<object>();
            string[] names = Enum.GetNames(typeof(LanguageElementType));
            int index = 0;
            foreach (string name in names) {
                object typeValue = Enum.Parse(typeof(LanguageElementType), name);
                types.Add(typeValue);
                // Boxed enums compare by value, so any boxed LanguageElementType finds its entry.
                // A plain int with the same number is a different key and is not found.
                _TypeIndexMap.Add(typeValue, index);
                index++;
            }
            _Types = types.ToArray();
        }

        /// <summary>
        /// Every instance passes the same shared key array. The base class then gives each instance
        /// its own zeroed value array of that length.
        /// </summary>
        public AllLanguageElementDuplicateCodeVectorData()
            : base(_Types) {
        }

        /// <summary>
        /// Returns -1 for a key that is not in the map. The base class's by-key accessors treat -1
        /// as "no such component".
        /// </summary>
        public override int GetComponentIndex(object componentKey) {
            int index;
            if (_TypeIndexMap.TryGetValue(componentKey, out index))
                return index;
            return -1;
        }
    }
}
