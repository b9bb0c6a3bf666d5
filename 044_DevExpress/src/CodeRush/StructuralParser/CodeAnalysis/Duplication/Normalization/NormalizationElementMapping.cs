/*
 * Keeps a two-way correspondence between original code elements and their normalized counterparts,
 * plus a one-way map from normalized names back to original names. RegisterElement fills two
 * dictionaries that are kept in step. ReplaceNormalization swaps in a new normalized element while
 * keeping both directions consistent. The Get methods look up either direction and return null, or
 * the name they were given, when nothing is registered.
 */
using System.Collections.Generic;
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization
{
    public class NormalizationElementMapping
    {
        public NormalizationElementMapping()
        {
            _OriginalNormalizationMap = new Dictionary<IElement, IElement>();
            _NormalizationOriginalMap = new Dictionary<IElement, IElement>();
        }

        public void RegisterElement(IElement original, IElement normalization)
        {
            // A null on either side is ignored and nothing is registered; Add throws if the same
            // original or the same normalization is registered twice.
            if ((original == null) || (normalization == null))
                return;

            _OriginalNormalizationMap.Add(original, normalization);
            _NormalizationOriginalMap.Add(normalization, original);
        }

        public void AddNormalizationName(string normalizationName, string originalName)
        {
            if (string.IsNullOrEmpty(normalizationName) || string.IsNullOrEmpty(originalName))
                return;

            // The name map is created on first use, so lookups must allow for it still being null.
            if (_NormalizationOriginalNamesMap == null)
                _NormalizationOriginalNamesMap = new Dictionary<string, string>();

            // A repeated normalized name overwrites its earlier original name, so the last
            // registration wins.
            if (_NormalizationOriginalNamesMap.ContainsKey(normalizationName))
                _NormalizationOriginalNamesMap[normalizationName] = originalName;
            else
                _NormalizationOriginalNamesMap.Add(normalizationName, originalName);
        }

        public void ReplaceNormalization(IElement oldElement, IElement newElement)
        {
            IElement original = GetOriginal(oldElement);
            // Only an element already registered as a normalization can be replaced; otherwise
            // nothing changes.
            if (original == null)
                return;
            _OriginalNormalizationMap[original] = newElement;
            // The reverse map is rekeyed from the old element to the new one; Add throws if the
            // new element is already registered as a normalization.
            _NormalizationOriginalMap.Remove(oldElement);
            _NormalizationOriginalMap.Add(newElement, original);
        }

        public IElement GetOriginal(IElement normalization)
        {
            if (normalization == null)
                return null;
            IElement result;
            return _NormalizationOriginalMap.TryGetValue(normalization, out result) ? result : null;
        }

        public IElement GetNormalization(IElement original)
        {
            if (original == null)
                return null;
            IElement result;
            return _OriginalNormalizationMap.TryGetValue(original, out result) ? result : null;
        }

        public string GetOriginalName(string name)
        {
            // Null, empty or unmapped names come back unchanged.
            if (string.IsNullOrEmpty(name) || (_NormalizationOriginalNamesMap == null))
                return name;
            string originalName;
            return _NormalizationOriginalNamesMap.TryGetValue(name, out originalName) ? originalName : name;
        }

        public IEnumerable<IBaseVariable> GetOriginalVariables()
        {
            Dictionary<IElement, IElement>.KeyCollection keys = _OriginalNormalizationMap.Keys;
            return NormalizationUtils.ConvertTo<IBaseVariable>(keys);
        }
        private Dictionary<IElement, IElement> _OriginalNormalizationMap;
        private Dictionary<IElement, IElement> _NormalizationOriginalMap;
        private Dictionary<string, string> _NormalizationOriginalNamesMap;
    }
}
