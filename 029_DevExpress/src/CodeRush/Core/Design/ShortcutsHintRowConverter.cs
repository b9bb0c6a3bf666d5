using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;

namespace DevExpress.CodeRush.Core.Design
{
	/// <summary>
	/// Opens a shortcuts hint row in the property grid; in designer code a row is created with
	/// its parameterless constructor and its properties are then set one by one.
	/// </summary>
	public class ShortcutsHintRowConverter : ExpandableObjectConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(InstanceDescriptor) || base.CanConvertTo(context, destinationType);
		}
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(InstanceDescriptor) && value is ShortcutsHintRow)
				return new InstanceDescriptor(typeof(ShortcutsHintRow).GetConstructor(Type.EmptyTypes), null, false);
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
