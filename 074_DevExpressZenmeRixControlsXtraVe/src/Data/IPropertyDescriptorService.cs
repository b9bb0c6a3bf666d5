/*
 * Declares a service that returns property descriptors for a source object, a descriptor context
 * and an attribute filter.
 */
using System;
using System.ComponentModel;

namespace DevExpress.ZenmeRix.Controls.XtraVerticalGrid.Data {
	public interface IPropertyDescriptorService {
		PropertyDescriptorCollection GetProperties(object source, ITypeDescriptorContext context, Attribute[] attributes);
	}
}
