/*
 * Stores named values of any type in one Hashtable. Every typed Add method writes to that table,
 * and every typed Get method reads through GetValue and casts the result.
 */
using System;
using Microsoft.VisualStudio.TestTools.Execution;
using System.Collections;

namespace CR_VSTesting
{
    [Serializable]
    class ContextAccessor : IContextAccessor
    {
        Hashtable _HashTable = new Hashtable();

        #region IContextAccessor Members

        /// <summary>
        /// Hashtable.Add throws ArgumentException when the key is already present, so a key has to
        /// be removed before it is added again.
        /// </summary>
        public void AddDoubleValue(string key, double value)
        {
            _HashTable.Add(key, value);
        }

        public void AddIntValue(string key, int value)
        {
            _HashTable.Add(key, value);
        }

        public void AddObject(string key, object value)
        {
            _HashTable.Add(key, value);
        }

        public void AddStringValue(string key, string value)
        {
            _HashTable.Add(key, value);
        }

        /// <summary>
        /// A missing key gives null, and unboxing null to double or int throws, so the numeric
        /// getters need the key to exist.
        /// </summary>
        public double GetDoubleValue(string key)
        {
            return (double)GetValue(key);
        }

        public System.Collections.IDictionaryEnumerator GetEnumerator()
        {
            return _HashTable.GetEnumerator();
        }

        public int GetIntValue(string key)
        {
            return (int)GetValue(key);
        }

        public object GetObject(string key)
        {
            return GetValue(key);
        }

        public string GetStringValue(string key)
        {
            return (string)GetValue(key);
        }

        /// <summary>
        /// The indexer returns null for a key that isn't stored, and the catch turns the exception
        /// for a null key into null too.
        /// </summary>
        private object GetValue(string key)
        {
            try
            {
                return _HashTable[key];
            }
            catch
            {
                return null;
            }
        }

        public void RemoveValue(string key)
        {
            _HashTable.Remove(key);
        }

        public int Count
        {
            get { return _HashTable.Count; }
        }
        #endregion
    }
}
