namespace DevExpress.CodeRush.Foundation.Templates {
	/// <summary>A template by name.</summary>
	public class Template {
		public Template(string name) {
			Name = name;
		}
		public string Name { get; }
	}

	/// <summary>What a template expands to: its text, where «Caret» marks the caret's place and «Field(text)» a text field.</summary>
	public class TemplateData {
		public string Expansion { get; set; }
	}

	/// <summary>A template to expand, with its name and data.</summary>
	public class TemplateInfo {
		public Template Template { get; set; }
		public string TemplateName { get; set; }
		public TemplateData TemplateData { get; set; }
	}
}
