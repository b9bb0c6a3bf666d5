using System;

namespace DevExpress.CodeRush.Foundation.Parameters {
	/// <summary>The kind of a parameter's value: turns the text the user gave into the value.</summary>
	public abstract class ParameterType {
		public abstract object Parse(string text);
	}

	public class StringParameterType : ParameterType {
		public override object Parse(string text) {
			return text;
		}
	}

	/// <summary>
	/// A parameter of an action or a provider: its value while the action runs, else its default.
	/// </summary>
	public class Parameter {
		object value;
		bool hasValue;

		public Parameter(ParameterType type) {
			Type = type ?? new StringParameterType();
		}

		public ParameterType Type { get; }
		public string Name { get; set; }
		public string Description { get; set; }
		public bool Optional { get; set; }
		public object DefaultValue { get; set; }

		public object Value {
			get { return hasValue ? value : DefaultValue; }
		}
		public string ValueAsStr {
			get {
				object result = Value;
				return result == null ? null : Convert.ToString(result);
			}
		}

		public void AssignValue(string text) {
			value = Type.Parse(text);
			hasValue = true;
		}
		public void ClearValue() {
			value = null;
			hasValue = false;
		}
	}
}
