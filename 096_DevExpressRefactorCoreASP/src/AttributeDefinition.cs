namespace DevExpress.Refactor.Core.ASP {
	/// <summary>
	/// An attribute a style refactoring writes on an element in place of its inline style: its
	/// name and value, and its text (name="value"), in which the value starts name.Length + 2
	/// characters after the attribute.
	/// </summary>
	public class AttributeDefinition {
		public AttributeDefinition(string name, string value) {
			Name = name ?? string.Empty;
			Value = value ?? string.Empty;
		}
		public string Name { get; private set; }
		public string Value { get; private set; }
		/// <summary>The attribute's text: name="value".</summary>
		public virtual string AttributeString {
			get { return Name + "=\"" + Value + "\""; }
		}
		public override string ToString() {
			return AttributeString;
		}
	}

	/// <summary>class="value": the element takes a class style.</summary>
	public class AttributeClassDefinition : AttributeDefinition {
		public AttributeClassDefinition(string value) : base("class", value) { }
	}

	/// <summary>id="value": the element takes an id style.</summary>
	public class AttributeIDDefinition : AttributeDefinition {
		public AttributeIDDefinition(string value) : base("id", value) { }
	}

	/// <summary>CssClass="value": a server control takes a class style.</summary>
	public class AttributeCssClassDefinition : AttributeDefinition {
		public AttributeCssClassDefinition(string value) : base("CssClass", value) { }
	}
}
