using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace DevExpress.CodeRush.Foundation.Parameters {
	/// <summary>
	/// An action's or provider's parameters, found by name (ignoring case). Values are given as
	/// one text, separated by commas unless a separator is named; a value may be quoted to hold
	/// the separator. Values beyond the parameters are dropped; parameters past the values keep
	/// their defaults.
	/// </summary>
	public class ParameterCollection : Collection<Parameter> {
		public Parameter this[string name] {
			get { return this.FirstOrDefault(p => String.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)); }
		}

		public Parameter DefineParameter(string name, string description, string defaultValue, bool optional) {
			Parameter parameter = new Parameter(new StringParameterType()) {
				Name = name,
				Description = description,
				DefaultValue = defaultValue,
				Optional = optional
			};
			Add(parameter);
			return parameter;
		}

		public void AssignValues(string values, string separator) {
			ClearValues();
			if (String.IsNullOrEmpty(values))
				return;
			string[] items = Split(values, String.IsNullOrEmpty(separator) ? "," : separator);
			for (int i = 0; i < Math.Min(Count, items.Length); i++)
				this[i].AssignValue(items[i]);
		}

		public void ClearValues() {
			foreach (Parameter parameter in this)
				parameter.ClearValue();
		}

		public string GetString(string name) {
			Parameter parameter = this[name];
			return parameter == null ? String.Empty : parameter.ValueAsStr ?? String.Empty;
		}

		static string[] Split(string values, string separator) {
			var items = new System.Collections.Generic.List<string>();
			var current = new System.Text.StringBuilder();
			bool quoted = false;
			for (int i = 0; i < values.Length; i++) {
				char c = values[i];
				if (c == '"') {
					if (quoted && i + 1 < values.Length && values[i + 1] == '"') {
						current.Append('"');
						i++;
					}
					else
						quoted = !quoted;
				}
				else if (!quoted && String.CompareOrdinal(values, i, separator, 0, separator.Length) == 0) {
					items.Add(current.ToString().Trim());
					current.Clear();
					i += separator.Length - 1;
				}
				else
					current.Append(c);
			}
			items.Add(current.ToString().Trim());
			return items.ToArray();
		}
	}
}
