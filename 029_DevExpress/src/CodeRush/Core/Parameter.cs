namespace DevExpress.CodeRush.Core
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    /// <summary>
    /// A parameter of an action or command: its name, description and type, whether it may be
    /// left out, and the value a call assigned (parsed by its ParameterType). A parameter with no
    /// value assigned has a null Value, and its ValueAs* read DefaultValue instead.
    /// </summary>
    public partial class Parameter : ICloneable
    {
        private ParameterType _Type;
        private string _Name = string.Empty;
        private string _Description = string.Empty;
        private bool _Optional;
        private object _DefaultValue;
        private object _Value;

        public Parameter(ParameterType type)
        {
            if (type == null)
                throw new ArgumentNullException("type");
            _Type = type;
        }

        internal void AssignValue(string text)
        {
            _OriginalValue = text;
            _Value = _Type.ValueFromString(text);
        }
        internal void ClearValue()
        {
            _OriginalValue = null;
            _Value = null;
        }

        object CurrentValue
        {
            get { return _Value ?? _DefaultValue; }
        }

        public Parameter Clone()
        {
            Parameter result = new Parameter(_Type);
            result._Name = _Name;
            result._Description = _Description;
            result._Optional = _Optional;
            result._DefaultValue = _DefaultValue;
            result._Value = _Value;
            result._OriginalValue = _OriginalValue;
            return result;
        }
        object ICloneable.Clone()
        {
            return Clone();
        }

        public ParameterType Type
        {
            get { return _Type; }
        }
        public string Name
        {
            get { return _Name; }
            set { _Name = value ?? string.Empty; }
        }
        public string Description
        {
            get { return _Description; }
            set { _Description = value ?? string.Empty; }
        }
        [DefaultValue(false)]
        public bool Optional
        {
            get { return _Optional; }
            set { _Optional = value; }
        }
        public object DefaultValue
        {
            get { return _DefaultValue; }
            set { _DefaultValue = value; }
        }
        /// <summary>
        /// The assigned value, null when the last call passed none.
        /// </summary>
        [Browsable(false)]
        public object Value
        {
            get { return _Value; }
        }
        /// <summary>
        /// The value as text, as the parameter's type writes it; empty when there is none.
        /// </summary>
        [Browsable(false)]
        public string ValueAsStr
        {
            get
            {
                object value = CurrentValue;
                if (value == null)
                    return string.Empty;
                if (value is string)
                    return (string)value;
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }
        [Browsable(false)]
        public int ValueAsInt
        {
            get { return ToNumber<int>(CurrentValue, Convert.ToInt32); }
        }
        [Browsable(false)]
        public float ValueAsFloat
        {
            get { return ToNumber<float>(CurrentValue, Convert.ToSingle); }
        }
        [Browsable(false)]
        public bool ValueAsBool
        {
            get
            {
                object value = CurrentValue;
                if (value == null)
                    return false;
                if (value is bool)
                    return (bool)value;
                bool result;
                return bool.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture).Trim(), out result) && result;
            }
        }

        /// <summary>
        /// A number from the value; a value that is no number reads as zero.
        /// </summary>
        static T ToNumber<T>(object value, Func<object, IFormatProvider, T> convert) where T : struct
        {
            if (value == null)
                return default(T);
            try
            {
                string text = value as string;
                return convert(text != null ? text.Trim() : value, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return default(T);
            }
            catch (InvalidCastException)
            {
                return default(T);
            }
        }
    }
}
