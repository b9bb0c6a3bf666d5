/*
 * Stores constant values by row id in two separate maps, one for constant fields and one for
 * optional parameters, so the same id can hold a value in each. Adding interns string values and
 * keeps the first value stored for an id. Lookups return false for ids that were never added.
 */
using System.Collections.Generic;

namespace DevExpress.ZenmeRix.MetaData.Internal
{
    #region ElementConstantIndex

    internal class ElementConstantIndex
    {
        private Dictionary<int, object> _Fields = new Dictionary<int, object>();
        private Dictionary<int, object> _Parameters = new Dictionary<int, object>();

        public ElementConstantIndex()
        {
        }

        /// <summary>
        /// Only strings go through the shared string pool, so equal constants share one instance;
        /// other values, including null, pass through unchanged.
        /// </summary>
        private static object InternString(object obj)
        {
            string objString = obj as string;

            if (objString != null)
            {
                return ScopeManager.Strings.InternString(objString);
            }

            return obj;
        }

        private void AddValue(int rid, object value, Dictionary<int, object> table)
        {
            // The first value wins: a repeated id is ignored instead of letting Dictionary.Add
            // throw.
            if (table.ContainsKey(rid))
            {
                return;
            }

            table.Add(rid, InternString(value));
        }

        private bool TryGetValue(int rid, Dictionary<int, object> table, out object value)
        {
            return table.TryGetValue(rid, out value);
        }

        public void AddConstantFieldValue(int rid, object value)
        {
            AddValue(rid, value, _Fields);
        }

        public bool TryGetConstantFieldValue(int rid, out object value)
        {
            return _Fields.TryGetValue(rid, out value);
        }

        public void AddOptionalParameterValue(int rid, object value)
        {
            AddValue(rid, value, _Parameters);
        }

        public bool TryGetOptionalParameterValue(int rid, out object value)
        {
            return _Parameters.TryGetValue(rid, out value);
        }
    }

    #endregion ElementConstantIndex
}
