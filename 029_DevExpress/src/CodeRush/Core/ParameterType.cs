/*
 * Defines the kinds of value a parameter can hold and converts values of each kind to and from
 * text. A static registry starts with string, integer, boolean and float kinds, in that order.
 * Further ParameterType subclasses can be added or removed by type at runtime. Lookups by index or
 * by Name read that shared list, so registration changes what they return. Each kind also supplies
 * an empty default and, optionally, a fixed list of drop-down choices.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using DevExpress.CodeRush.Core.Design;

namespace DevExpress.CodeRush.Core
{
    [TypeConverter(typeof(ParameterTypeConverter))]
    public abstract class ParameterType
    {
        /// <summary>
        /// Holds one instance per registration, not per type, so registering a type twice yields
        /// two entries.
        /// </summary>
        private static readonly ArrayList _ParameterTypes;

        static ParameterType()
        {
            _ParameterTypes = new ArrayList();
            _ParameterTypes.Add(new StringParameterType());
            _ParameterTypes.Add(new IntegerParameterType());
            _ParameterTypes.Add(new BooleanParameterType());
            _ParameterTypes.Add(new FloatParameterType());
        }

        /// <summary>
        /// The index is a position in registration order, from 0 to ParameterTypeCount - 1; for
        /// example, 2 is Boolean until an earlier entry is removed. Out-of-range indexes throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        internal static ParameterType GetParameterType(int index)
        {
            return (ParameterType)_ParameterTypes[index];
        }

        /// <summary>
        /// Does a linear, case-sensitive match on Name; the first match wins, and no match returns
        /// null.
        /// </summary>
        internal static ParameterType GetParameterType(string name)
        {
            foreach (ParameterType parameterType in _ParameterTypes)
                if (parameterType.Name == name) return parameterType;

            return null;
        }

        internal static int ParameterTypeCount { get { return _ParameterTypes.Count; } }
        
        public static void RegisterParameterType(Type parameterType)
        {
            if (parameterType == null)
                throw new ArgumentNullException("parameterType");

            // IsSubclassOf is false for ParameterType itself, so only true descendants pass. The
            // type must also be non-abstract with a public parameterless constructor, or
            // Activator.CreateInstance throws.
            if (!parameterType.IsSubclassOf(typeof(ParameterType)))
                throw new System.ArgumentException("parameterType must descend from ParameterType", "parameterType");

            _ParameterTypes.Add((ParameterType)Activator.CreateInstance(parameterType));
        }

        public static void UnregisterParameterType(Type parameterType)
        {
            if (parameterType == null)
                throw new ArgumentNullException("parameterType");

            if (!parameterType.IsSubclassOf(typeof(ParameterType)))
                throw new ArgumentException("parameterType must descend from ParameterType", "parameterType");

            // Walks backwards so that RemoveAt never shifts an unvisited entry into the current
            // index. It removes every instance whose exact type matches, built-ins included, but
            // not instances of further subclasses.
            for (int i = _ParameterTypes.Count - 1; i >= 0; i--)
            {
                if (_ParameterTypes[i].GetType() == parameterType)
                    _ParameterTypes.RemoveAt(i);
            }
        }

        /// <summary>
        /// Returns null unless a subclass overrides it; BooleanParameterType overrides it here.
        /// </summary>
        public virtual object[] GetDropDownValues()
        {
            return null;
        }

        public abstract object ValueFromString(string text);
        public abstract string ValueToString(object value);

        public override string ToString()
        {
            return Name;
        }

        public virtual object EmptyValue
        {
            get { return null; }
        }

        public abstract string Name { get; }
        public virtual bool SupportsDropDown
        {
            get { return false; }
        }

        public virtual bool ExclusiveDropDown
        {
            get { return false; }
        }
    }

    public class StringParameterType : ParameterType
    {
        public override object ValueFromString(string text)
        {
            return text;
        }

        /// <summary>
        /// A non-string value throws InvalidCastException; null passes through as null.
        /// </summary>
        public override string ValueToString(object value)
        {
            return (string)value;
        }

        public override object EmptyValue
        {
            get { return String.Empty; }
        }

        public override string Name
        {
            get { return "String"; }
        }
    }
    public class IntegerParameterType : ParameterType
    {
        /// <summary>
        /// Read in the invariant culture; text that is no whole number throws FormatException.
        /// </summary>
        public override object ValueFromString(string text)
        {
            // NumberStyles.Integer allows only surrounding whitespace and a leading sign, so " -42
            // " gives -42 but "1,000" fails.
            return Int32.Parse(text, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture);
        }

        public override string ValueToString(object value)
        {
            // Convert.ToInt32 rounds fractions to even, so 2.5 becomes "2" and 3.5 becomes "4";
            // null gives null.
            return value == null ? null : Convert.ToInt32(value).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public override object EmptyValue
        {
            get { return 0; }
        }

        public override string Name
        {
            get { return "Integer"; }
        }
    }

    public class BooleanParameterType : ParameterType
    {
        /// <summary>
        /// "True" or "False" in any case; anything else throws FormatException.
        /// </summary>
        public override object ValueFromString(string text)
        {
            return Boolean.Parse(text);
        }

        public override string ValueToString(object value)
        {
            // Writes "True" or "False", which ValueFromString reads back unchanged.
            return value == null ? null : Convert.ToBoolean(value).ToString();
        }

        public override object EmptyValue
        {
            get { return false; }
        }

        public override string Name
        {
            get { return "Boolean"; }
        }

        public override bool SupportsDropDown
        {
            get { return true; }
        }

        /// <summary>
        /// Together with GetDropDownValues, this limits the choices to true and false.
        /// </summary>
        public override bool ExclusiveDropDown
        {
            get { return true; }
        }

        public override object[] GetDropDownValues()
        {
            return new object[] { true, false };
        }
    }

    public class FloatParameterType : ParameterType
    {
        /// <summary>
        /// Read in the invariant culture, so the decimal separator is always a point.
        /// </summary>
        public override object ValueFromString(string text)
        {
            // NumberStyles.Float also accepts exponents, so "1e3" gives 1000.0, but it rejects
            // thousands separators.
            return Double.Parse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
        }

        public override string ValueToString(object value)
        {
            // The "R" format writes enough digits for the text to parse back to the same double;
            // for example, 0.1 gives "0.1".
            return value == null ? null : Convert.ToDouble(value).ToString("R", System.Globalization.CultureInfo.InvariantCulture);
        }

        public override object EmptyValue
        {
            get { return 0.0; }
        }

        public override string Name
        {
            get { return "Float"; }
        }
    }
}
