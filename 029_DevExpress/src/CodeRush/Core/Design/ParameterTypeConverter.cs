using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;

namespace DevExpress.CodeRush.Core.Design
{
	/// <summary>
	/// Shows a parameter's type by name and offers the registered types to choose from; in
	/// designer code a type is written as a new instance of its class.
	/// </summary>
	public class ParameterTypeConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			string name = value as string;
			if (name == null)
				return base.ConvertFrom(context, culture, value);
			ParameterType result = ParameterType.GetParameterType(name.Trim());
			if (result == null)
				throw new ArgumentException(String.Format("'{0}' is no registered parameter type.", name));
			return result;
		}
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return destinationType == typeof(InstanceDescriptor) || base.CanConvertTo(context, destinationType);
		}
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			ParameterType parameterType = value as ParameterType;
			if (parameterType != null)
			{
				if (destinationType == typeof(string))
					return parameterType.Name;
				if (destinationType == typeof(InstanceDescriptor))
					return new InstanceDescriptor(parameterType.GetType().GetConstructor(Type.EmptyTypes), null);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}
		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			ParameterType[] types = new ParameterType[ParameterType.ParameterTypeCount];
			for (int i = 0; i < types.Length; i++)
				types[i] = ParameterType.GetParameterType(i);
			return new StandardValuesCollection(types);
		}
	}
}
