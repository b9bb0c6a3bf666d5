namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The element builder's members safe rename calls (w101).</summary>
	public partial class ElementBuilder
	{
		/// <summary>A property without accessors, added to the parent; its accessors are added to it after.</summary>
		public Property AddProperty(LanguageElement parent, string type, string name)
		{
			return AddProperty(parent, type, name, null, null);
		}
		/// <summary>An attribute of the qualified name (System.Obsolete), added to the section.</summary>
		public Attribute AddAttribute(AttributeSection section, Expression qualifier, string name)
		{
			Attribute result = AddAttribute(section, name);
			if (qualifier != null)
				result.Qualifier = qualifier;
			return result;
		}
		/// <summary>An argument added to the attribute's arguments.</summary>
		public Expression AddArgument(Attribute attribute, Expression argument)
		{
			if (attribute != null && argument != null)
				attribute.AddArgument(argument);
			return argument;
		}
		/// <summary>A parameter passed by value added to an accessor's parameters (a setter's value); generic, so a call with a null parent stays the member's overload.</summary>
		public Param AddInParam<TAccessor>(TAccessor parent, string type, string name) where TAccessor : Accessor
		{
			Param result = BuildParameter(type, name, ArgumentDirection.In);
			if (parent != null)
				parent.AddParameter(result);
			return result;
		}
	}
}
