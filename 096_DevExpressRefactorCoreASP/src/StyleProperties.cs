namespace DevExpress.Refactor.Core.ASP {
	using System;
	using System.Collections.Generic;
	using System.Text;
	using DevExpress.CodeRush.StructuralParser;

	/// <summary>
	/// The style attributes of ASP.NET server controls (Width, BackColor, Font-Bold, ...) and the
	/// CSS declarations they stand for. A flag attribute (Font-Bold, Font-Italic, Font-Underline,
	/// Font-Overline, Font-Strikeout) counts only when it is set to True.
	/// </summary>
	public class StyleProperties {
		static readonly Dictionary<string, string> _Properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) {
			{ "BackColor", "background-color" },
			{ "BorderColor", "border-color" },
			{ "BorderStyle", "border-style" },
			{ "BorderWidth", "border-width" },
			{ "ForeColor", "color" },
			{ "Height", "height" },
			{ "Width", "width" },
			{ "Font-Names", "font-family" },
			{ "Font-Name", "font-family" },
			{ "Font-Size", "font-size" },
		};
		static readonly Dictionary<string, KeyValuePair<string, string>> _Flags = new Dictionary<string, KeyValuePair<string, string>>(StringComparer.OrdinalIgnoreCase) {
			{ "Font-Bold", new KeyValuePair<string, string>("font-weight", "bold") },
			{ "Font-Italic", new KeyValuePair<string, string>("font-style", "italic") },
			{ "Font-Underline", new KeyValuePair<string, string>("text-decoration", "underline") },
			{ "Font-Overline", new KeyValuePair<string, string>("text-decoration", "overline") },
			{ "Font-Strikeout", new KeyValuePair<string, string>("text-decoration", "line-through") },
		};

		/// <summary>True when the attribute is a style attribute with this value.</summary>
		public bool Contains(string name, string value) {
			if (string.IsNullOrEmpty(name))
				return false;
			if (_Properties.ContainsKey(name))
				return !string.IsNullOrEmpty(value);
			if (_Flags.ContainsKey(name))
				return string.Equals((value ?? string.Empty).Trim(), "true", StringComparison.OrdinalIgnoreCase);
			return false;
		}
		/// <summary>The CSS property the attribute stands for, or an empty string.</summary>
		public string GetCssPropertyName(string name) {
			string property;
			if (name != null && _Properties.TryGetValue(name, out property))
				return property;
			KeyValuePair<string, string> flag;
			if (name != null && _Flags.TryGetValue(name, out flag))
				return flag.Key;
			return string.Empty;
		}
		/// <summary>
		/// The CSS value of the attribute: a flag's CSS value; a bare number of a length (Width="100")
		/// in pixels; else the value as it stands.
		/// </summary>
		public string GetCssPropertyValue(string name, string value) {
			KeyValuePair<string, string> flag;
			if (name != null && _Flags.TryGetValue(name, out flag))
				return flag.Value;
			value = (value ?? string.Empty).Trim();
			double number;
			if (IsLength(name) && double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number))
				return value + "px";
			return value;
		}
		static bool IsLength(string name) {
			return string.Equals(name, "Width", StringComparison.OrdinalIgnoreCase) ||
				string.Equals(name, "Height", StringComparison.OrdinalIgnoreCase) ||
				string.Equals(name, "BorderWidth", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// The CSS declarations of the style attributes among these ("width: 100px; color: Red;"),
		/// the text decorations of several flags joined in one declaration.
		/// </summary>
		public string GetStyleCode(HtmlAttributeCollection attributes) {
			if (attributes == null)
				return string.Empty;
			List<string> names = new List<string>();
			Dictionary<string, string> values = new Dictionary<string, string>();
			foreach (HtmlAttribute attribute in attributes) {
				if (attribute == null || !Contains(attribute.Name, attribute.Value))
					continue;
				string property = GetCssPropertyName(attribute.Name);
				string value = GetCssPropertyValue(attribute.Name, attribute.Value);
				if (values.ContainsKey(property)) {
					if (property == "text-decoration")
						values[property] += " " + value;
					continue;
				}
				names.Add(property);
				values[property] = value;
			}
			StringBuilder code = new StringBuilder();
			foreach (string property in names) {
				if (code.Length > 0)
					code.Append(' ');
				code.Append(property).Append(": ").Append(values[property]).Append(';');
			}
			return code.ToString();
		}
	}
}
