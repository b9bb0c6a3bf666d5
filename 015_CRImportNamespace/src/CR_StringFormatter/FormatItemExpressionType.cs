/*
 * Declares five format item expression kinds; String is zero and the default.
 */
using System;

namespace CR_StringFormatter {
	public enum FormatItemExpressionType {
		String,
		Integer,
		Real,
		DateTime,
		Custom
	}
}
