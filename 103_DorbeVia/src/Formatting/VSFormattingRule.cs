/*
 * Copies one on/off Visual Studio setting onto a matching CodeRush formatting rule. Load reads the
 * named property from an EnvDTE property set and keeps it as a bool. Assign then writes that
 * value, inverted if requested, to a rule only when a value was loaded and the rule's name equals
 * the analog name, so Load must run first.
 */
using System;
using FormattingRule = DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting.BaseFormattingRule;
using Property = EnvDTE.Property;

namespace DorbeVia.Formatting
{
	class VSFormattingRule
	{
		string _VSRuleName;
		string _CRAnalogRuleName;
		bool _VSValue;
		bool _VSValueLoaded = false;
		bool _InversedValue;

		public VSFormattingRule(string vsRuleName, string crAnalogRuleName)
		{
			_VSRuleName = vsRuleName;
			_CRAnalogRuleName = crAnalogRuleName;
		}
		public VSFormattingRule(string vsRuleName, string crAnalogRuleName, bool inversedValue)
			: this(vsRuleName, crAnalogRuleName) { _InversedValue = inversedValue; }

		public void Load(EnvDTE.Properties properties)
		{
			if (properties == null)
				return;
			Property property = properties.Item(_VSRuleName);
			if (property == null)
				return;
			Object vsValue = property.Value;
			// The value goes through an integer first, so zero maps to false and any other number
			// to true.
			int intValue = Convert.ToInt32(vsValue);
			_VSValue = Convert.ToBoolean(intValue);
			_VSValueLoaded = true;
		}
		public void Assign(FormattingRule rule)
		{
			if (_VSValueLoaded && rule != null && rule.Name == _CRAnalogRuleName)
			{
				if (_InversedValue)
					rule.Value = !_VSValue;
				else
					rule.Value = _VSValue;
			}
		}

		public string VSRuleName { get { return _VSRuleName; } }
		public string CRRuleName { get { return _CRAnalogRuleName; } }
		public bool IsLoaded { get { return _VSValueLoaded; } }
		public bool VSValue { get { return _VSValue; } }
	}
}
