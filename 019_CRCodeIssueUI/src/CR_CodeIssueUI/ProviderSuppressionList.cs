/*
 * Keeps an ordered list of per-provider suppression records and answers whether a provider is
 * suppressed in a given scope. Records are found by provider name with a case-sensitive,
 * first-match search. Suppress and Enable create a record on first use, while IsSuppressed only
 * reads. The list persists either to a DecoupledStorage, as a count plus one section name per
 * record, or to an XML element with one child per record. In both cases ProviderSuppression writes
 * and reads its own data, and loading clears the list before filling it.
 */
using System;
using System.Xml;
using System.IO.IsolatedStorage;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Messages;
using System.Collections.Generic;

namespace CR_CodeIssueUI
{
    public class ProviderSuppressionList : ICollection<ProviderSuppression>
    {
        const string StrGeneral = "General";
        const string StrCount = "Count";
        const string StrProvider = "Provider";
        const string StrProviderSection = "ProviderSection";
        const string STR_ProviderSuppressionList = "ProviderSuppressionList";

        /// <summary>
        /// Backing list; its insertion order is the order used by the indexer, Save and Write.
        /// Nothing stops two records from having the same provider name, and then lookups return
        /// the earlier one.
        /// </summary>
        List<ProviderSuppression> _Suppressions;

        public ProviderSuppressionList()
        {
            _Suppressions = new List<ProviderSuppression>();
        }

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region ICollection<ProviderSuppression> Members 
        bool ICollection<ProviderSuppression>.IsReadOnly { get { return false; } }
        #endregion

        /// <summary>
        /// Linear search with an ordinal, case-sensitive comparison; returns null when no record
        /// has that name.
        /// </summary>
        public ProviderSuppression GetSuppression(string providerName)
        {
            return _Suppressions.Find(delegate(ProviderSuppression suppression)
            {
                return string.Compare(suppression.ProviderName, providerName, false) == 0;
            });
        }

        /// <summary>
        /// Always appends a new record, even if one with the same name exists. Suppress and Enable
        /// avoid duplicates by calling GetSuppression first.
        /// </summary>
        public ProviderSuppression Add(string providerName)
        {
            ProviderSuppression group = new ProviderSuppression();
            group.ProviderName = providerName;
            Add(group);
            return group;
        }

        public void Add(ProviderSuppression item)
        {
            _Suppressions.Add(item);
        }

        public void AddRange(IEnumerable<ProviderSuppression> items)
        {
            if (items == null)
                return;
            foreach (ProviderSuppression item in items)
                Add(item);
        }

        public bool Contains(ProviderSuppression item)
        {
            return _Suppressions.Contains(item);
        }

        public void CopyTo(ProviderSuppression[] array, int arrayIndex)
        {
            _Suppressions.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// When no record matches, null is passed on and List.Remove returns false.
        /// </summary>
        public bool Remove(string providerName)
        {
            ProviderSuppression suppression = GetSuppression(providerName);
            return Remove(suppression);
        }
        
        public bool Remove(ProviderSuppression item)
        {
            return _Suppressions.Remove(item);
        }

        public IEnumerator<ProviderSuppression> GetEnumerator()
        {
            return _Suppressions.GetEnumerator();
        }

        public void Clear()
        {
            _Suppressions.Clear();
        }

        /// <summary>
        /// Expects the layout Save writes: General/Count, then General/Provider0 to
        /// Provider{Count-1}, each naming the section where that record keeps its own data.
        /// </summary>
        public void Load(DecoupledStorage storage)
        {
            _Suppressions.Clear();
            int count = storage.ReadInt32(StrGeneral, StrCount);
            for (int n = 0; n < count; ++n)
            {
                string section = storage.ReadString(StrGeneral, StrProvider + n);
                ProviderSuppression item = new ProviderSuppression();
                item.Load(section, storage);
                _Suppressions.Add(item);
            }
        }

        public void Save(DecoupledStorage storage)
        {
            // Example with two records: Count = 2, Provider0 = ProviderSection0 and Provider1 =
            // ProviderSection1, and each record saves itself under its section. Keys left by an
            // earlier, longer save are not removed, but Load reads only up to Count, so they are
            // ignored.
            storage.WriteInt32(StrGeneral, StrCount, _Suppressions.Count);
            int num = _Suppressions.Count;
            for (int n = 0; n < num; ++n)
            {
                string section = StrProviderSection + n;
                storage.WriteString(StrGeneral, StrProvider + n, section);
                _Suppressions[n].Save(section, storage);
            }
        }

        public void Suppress(string providerName, string scope)
        {
            // Creates the record on demand, so a scope can be suppressed for a provider that has
            // no record yet.
            ProviderSuppression suppression = GetSuppression(providerName);
            if (suppression == null)
                suppression = Add(providerName);
            suppression.Suppress(scope);
        }

        public void Enable(string providerName, string scope)
        {
            ProviderSuppression suppression = GetSuppression(providerName);
            if (suppression == null)
                suppression = Add(providerName);
            suppression.Enable(scope);
        }

        public bool IsSuppressed(string providerName, string scope)
        {
            // A provider with no record counts as not suppressed in any scope, and no record is
            // created here.
            ProviderSuppression suppression = GetSuppression(providerName);
            if (suppression == null)
                return false;
            return suppression.IsSuppressed(scope);
        }

        #region IO

        public XmlNode Write(XmlDocument doc)
        {
            if (doc == null)
                return null;
            XmlElement node = doc.CreateElement(STR_ProviderSuppressionList);
            foreach (ProviderSuppression suppression in _Suppressions)
            {
                XmlNode subNode = suppression.Write(doc);
                node.AppendChild(subNode);
            }
            return node;
        }

        /// <summary>
        /// Clears the list before checking the element name, so a node with the wrong name leaves
        /// the list empty rather than unchanged. Each child node is handed to a new
        /// ProviderSuppression and added without a duplicate-name check.
        /// </summary>
        public void Read(XmlNode node)
        {
            if (node == null)
                return;
            Clear();
            if (node.Name != STR_ProviderSuppressionList)
                return;
            foreach (XmlNode suppressionNode in node.ChildNodes)
            {
                ProviderSuppression suppresion = new ProviderSuppression();
                suppresion.Read(suppressionNode);
                Add(suppresion);
            }
        }
        #endregion

        public int Count { get { return _Suppressions.Count; } }
        public ProviderSuppression this[int index] { get { return _Suppressions[index]; } }
        /// <summary>
        /// Uses the same lookup as GetSuppression, so an unknown name gives null instead of an
        /// exception.
        /// </summary>
        public ProviderSuppression this[string providerName] { get { return GetSuppression(providerName); } }
    }
}
