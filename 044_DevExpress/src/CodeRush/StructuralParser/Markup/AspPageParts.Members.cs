namespace DevExpress.CodeRush.StructuralParser
{
	public partial class ControlDirective
	{
		/// <summary>The Language attribute: the language of the control's code.</summary>
		public string Language { get { return GetAttributeValue("Language"); } set { SetAttribute("Language", value); } }
		/// <summary>The Inherits attribute: the control's base class.</summary>
		public string Inherits { get { return GetAttributeValue("Inherits"); } set { SetAttribute("Inherits", value); } }
		void SetAttribute(string name, string value)
		{
			HtmlAttribute attribute = Attributes[name];
			if (attribute != null)
				attribute.Value = value;
			else
				AddAttribute(name, value);
		}
	}

	public partial class AspCodeEmbedding
	{
		/// <summary>The embedded code, as the markup generator writes it (the embedding's name).</summary>
		public virtual string Code { get { return Name; } set { Name = value; } }
	}

	public partial class RazorSection
	{
		string _Code = string.Empty;
		/// <summary>The markup of the section's body (its name is the section's).</summary>
		public override string Code { get { return _Code; } set { _Code = value ?? string.Empty; } }
	}
}
