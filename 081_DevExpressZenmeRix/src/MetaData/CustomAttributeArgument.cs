namespace DevExpress.ZenmeRix.MetaData {
	/// <summary>
	/// One fixed or named argument of a custom attribute. Named arguments carry the field or
	/// property name they set.
	/// </summary>
	public class CustomAttributeArgument {
		readonly CustomAttributeArgumentType _Type;
		readonly object _Value;
		public CustomAttributeArgument(CustomAttributeArgumentType type, object value) {
			_Type = type;
			_Value = value;
		}
		public CustomAttributeArgumentType Type {
			get { return _Type; }
		}
		public object Value {
			get { return _Value; }
		}
		/// <summary>
		/// Name of the field or property a named argument sets; null for a fixed argument.
		/// </summary>
		public string FieldOrPropName { get; set; }
		public IMemberInfo FieldOrProperty { get; set; }
		public bool IsField { get; set; }
		public ITypeInfo AttributeType { get; set; }
	}
}
