/*
 * Wraps one int so it can be serialized with ISerializable, written under the key "Value" by
 * GetObjectData and read back by the protected constructor. Implicit conversions let it stand in
 * for an int in both directions.
 */
using System;
using System.Runtime.Serialization;

namespace DevExpress.CodeRush.Core {
    [Serializable]
    public class IntSerializedObject : ISerializable {
        /// <summary>
        /// -1 is kept when the parameterless constructor is used, matching the result of converting
        /// null.
        /// </summary>
        private int _Value = -1;

        protected IntSerializedObject(SerializationInfo info, StreamingContext context) {
            // The key must match the one written in GetObjectData.
            Value = (int)info.GetValue("Value", typeof(int));
        }
        public IntSerializedObject() { }
        public IntSerializedObject(int value) {
            Value = value;
        }
        public static implicit operator int(IntSerializedObject obj) {
            // A null wrapper converts to -1 instead of throwing.
            if (obj == null)
                return -1;
            return obj.Value;
        }
        public static implicit operator IntSerializedObject(int value) {
            return new IntSerializedObject(value);
        }
        public int Value {
            get { return _Value; }
            set { _Value = value; }
        }
        public override string ToString() {
            return Value.ToString();
        }
        public void GetObjectData(SerializationInfo info, StreamingContext context) {
            info.AddValue("Value", Value);
        }
    }
}
