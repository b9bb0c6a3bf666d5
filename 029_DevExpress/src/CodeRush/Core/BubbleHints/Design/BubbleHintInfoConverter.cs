using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;

namespace DevExpress.CodeRush.Core.BubbleHints.Design
{
	/// <summary>
	/// Opens a control's bubble hint in the property grid; in designer code the hint is created
	/// with its parameterless constructor and its properties are then set one by one.
	/// </summary>
	public class BubbleHintInfoConverter : ExpandableObjectConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(InstanceDescriptor) || base.CanConvertTo(context, destinationType);
		}
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(InstanceDescriptor) && value is BubbleHintInfo)
				return new InstanceDescriptor(typeof(BubbleHintInfo).GetConstructor(Type.EmptyTypes), null, false);
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
