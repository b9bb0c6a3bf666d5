/*
 * Base for duplicate-code vectors: a fixed key array paired with a same-length array of doubles.
 * Subclasses only decide how a key maps to an index. The by-key accessors go through that mapping
 * and quietly pass over keys that map to a negative index.
 */
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication {
    public abstract class BaseDuplicateCodeVectorData : IDuplicateCodeVectorData {
        private object[] _Keys;
        private double[] _Data;

        public BaseDuplicateCodeVectorData(object[] keys) {
            _Keys = keys;
            // The array length comes from the key array and never changes, and all components
            // start at 0.0.
            _Data = new double[keys.Length];
        }


        public abstract int GetComponentIndex(object componentKey);

        public object GetComponentKey(int index) {
            return _Keys[index];
        }

        public void SetValueByKey(object componentKey, double value) {
            int index = GetComponentIndex(componentKey);
            // Setting an unknown key does nothing, with no exception.
            if (index < 0)
                return;
            SetValue(index, value);
        }

        /// <summary>
        /// The index is not checked here. A value outside 0..ComponentCount-1 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public void SetValue(int index, double value) {
            _Data[index] = value;
        }

        public double GetValueByKey(object componentKey) {
            int index = GetComponentIndex(componentKey);
            if (index < 0)
                return 0;
            return GetValue(index);
        }

        public double GetValue(int index) {
            return _Data[index];
        }

        public int ComponentCount {
            get { return _Data.Length; }
        }
    }
}
