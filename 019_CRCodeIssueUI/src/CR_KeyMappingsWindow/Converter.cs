using System.ComponentModel;
using Media = System.Windows.Media;

namespace CR_KeyMappingsWindow
{
    /// <summary>
    /// Turns the options page's GDI colours and fonts into the WPF ones the key mapping window draws with, and back.
    /// </summary>
    public static class Converter
    {
        public static System.Drawing.Color ToGdiColor(Media.Color color)
        {
            return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        public static Media.Color ToMediaColor(System.Drawing.Color color)
        {
            return Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        public static Media.FontFamily ToMediaFontFamily(System.Drawing.FontFamily family)
        {
            return new Media.FontFamily(family.Name);
        }

        public static System.Windows.FontStyle GetMediaFontStyle(System.Drawing.Font font)
        {
            return font.Italic ? System.Windows.FontStyles.Italic : System.Windows.FontStyles.Normal;
        }

        public static System.Windows.FontWeight GetMediaFontWeight(System.Drawing.Font font)
        {
            return font.Bold ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal;
        }
    }

    /// <summary>
    /// What the page's property grid edits for the selected group or item: the
    /// object's own browsable properties, with its WPF colours shown as GDI colours, which the grid's colour editor takes.
    /// </summary>
    public class PropertyObjectWrapper : CustomTypeDescriptor
    {
        readonly object _Target;

        PropertyObjectWrapper(object target)
        {
            _Target = target;
        }

        public static PropertyObjectWrapper Create(object target)
        {
            return new PropertyObjectWrapper(target);
        }

        public object Target
        {
            get { return _Target; }
        }

        public override PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }

        public override PropertyDescriptorCollection GetProperties(System.Attribute[] attributes)
        {
            PropertyDescriptorCollection result = new PropertyDescriptorCollection(null);
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(_Target, new System.Attribute[] { BrowsableAttribute.Yes }))
                result.Add(new WrappedProperty(property, _Target));
            return result;
        }

        public override object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        class WrappedProperty : PropertyDescriptor
        {
            readonly PropertyDescriptor _Property;
            readonly object _Target;

            public WrappedProperty(PropertyDescriptor property, object target)
                : base(property)
            {
                _Property = property;
                _Target = target;
            }

            bool IsMediaColor
            {
                get { return _Property.PropertyType == typeof(Media.Color); }
            }

            public override System.Type ComponentType { get { return typeof(PropertyObjectWrapper); } }
            public override bool IsReadOnly { get { return _Property.IsReadOnly; } }
            public override System.Type PropertyType { get { return IsMediaColor ? typeof(System.Drawing.Color) : _Property.PropertyType; } }
            public override bool CanResetValue(object component) { return false; }
            public override void ResetValue(object component) { }
            public override bool ShouldSerializeValue(object component) { return false; }

            public override object GetValue(object component)
            {
                object value = _Property.GetValue(_Target);
                return IsMediaColor ? (object)CR_KeyMappingsWindow.Converter.ToGdiColor((Media.Color)value) : value;
            }

            public override void SetValue(object component, object value)
            {
                _Property.SetValue(_Target, IsMediaColor ? (object)CR_KeyMappingsWindow.Converter.ToMediaColor((System.Drawing.Color)value) : value);
                OnValueChanged(component, System.EventArgs.Empty);
            }
        }
    }
}
