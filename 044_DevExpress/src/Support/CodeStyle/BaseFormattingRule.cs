using System;

namespace DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting {
	/// <summary>
	/// One formatting rule of a language: its name (the text the options page shows), category, kind
	/// of value and default. Each rule is a class of its own with a parameterless constructor, so a
	/// copy is made by creating the rule's type again.
	/// </summary>
	public abstract class BaseFormattingRule {
		object _Value;

		protected BaseFormattingRule(string name, FormattingCategory category, FormattingOption editOption, object defaultValue)
			: this(name, category, null, editOption, defaultValue, null) {
		}
		protected BaseFormattingRule(string name, FormattingCategory category, string subCategory, FormattingOption editOption, object defaultValue, string description) {
			Name = name;
			Category = category;
			SubCategory = subCategory;
			EditOption = editOption;
			DefaultValue = Convert(editOption, defaultValue);
			Description = description;
			_Value = DefaultValue;
		}

		static object Convert(FormattingOption editOption, object value) {
			switch (editOption) {
				case FormattingOption.Numeric:
					return System.Convert.ToInt32(value);
				case FormattingOption.Text:
					return value == null ? string.Empty : value.ToString();
				default:
					return value != null && System.Convert.ToBoolean(value);
			}
		}

		public string Name { get; private set; }
		public FormattingCategory Category { get; private set; }
		/// <summary>The group the rule is shown under within its category; null for none.</summary>
		public string SubCategory { get; private set; }
		public string Description { get; private set; }
		public FormattingOption EditOption { get; private set; }
		public object DefaultValue { get; private set; }
		/// <summary>The current value, kept as the rule's kind of value (an editor's decimal becomes an integer).</summary>
		public object Value {
			get { return _Value; }
			set { _Value = Convert(EditOption, value); }
		}
		public bool BoolValue { get { return EditOption == FormattingOption.YesNo && (bool)_Value; } }
		/// <summary>True when a yes/no rule is on, or a numeric rule is not zero.</summary>
		public bool Enabled { get { return EditOption == FormattingOption.Numeric ? IntValue != 0 : BoolValue; } }
		public int IntValue { get { return EditOption == FormattingOption.Numeric ? (int)_Value : 0; } }
		public int DefaultIntValue { get { return EditOption == FormattingOption.Numeric ? (int)DefaultValue : 0; } }
		public string StringValue { get { return _Value.ToString(); } }
		public virtual string GetDisplayText() {
			return Name;
		}
		public override string ToString() {
			return Name;
		}
	}
}
