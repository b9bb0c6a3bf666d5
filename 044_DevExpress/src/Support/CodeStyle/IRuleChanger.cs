using System;

namespace DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting {
	/// <summary>
	/// Changes formatting rules until it is disposed, which gives them their old values back.
	/// </summary>
	public interface IRuleChanger : IDisposable {
		/// <summary>Gives the named rule the value; false when the rules have no rule of that name.</summary>
		bool AddRuleValue(string ruleName, object newValue);
	}
}
