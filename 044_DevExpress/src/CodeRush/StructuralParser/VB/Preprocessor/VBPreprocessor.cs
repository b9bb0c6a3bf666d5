using System;
using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.VisualBasic;

namespace DevExpress.CodeRush.StructuralParser.VB.Preprocessor
{
	/// <summary>
	/// The Visual Basic preprocessor's constant expressions (#Const and the project's compilation
	/// constants), evaluated by Roslyn's Visual Basic compiler as it reads /define values.
	/// </summary>
	public static class VBPreprocessor
	{
		const string ValueName = "VBPreprocessorValue__";

		/// <summary>
		/// The value of a constant expression ("True", "9.0", "DEBUG And VBC_VER >= 8", "\"x\"" ...)
		/// under the constants given: a bool, a string, an IntNum, a FloatNum or Nothing. Null when the
		/// expression can't be read or uses what isn't constant.
		/// </summary>
		public static object GetExpressionValue(string expression, Dictionary<string, object> defines)
		{
			if (string.IsNullOrEmpty(expression))
				return null;
			List<KeyValuePair<string, object>> symbols = new List<KeyValuePair<string, object>>();
			if (defines != null)
				foreach (KeyValuePair<string, object> define in defines)
					symbols.Add(new KeyValuePair<string, object>(define.Key, ToCompilerValue(define.Value)));
			IEnumerable<Diagnostic> diagnostics;
			IReadOnlyDictionary<string, object> result = VisualBasicCommandLineParser.ParseConditionalCompilationSymbols(ValueName + "=" + expression, out diagnostics, symbols);
			foreach (Diagnostic diagnostic in diagnostics)
				if (diagnostic.Severity == DiagnosticSeverity.Error)
					return null;
			object value;
			if (!result.TryGetValue(ValueName, out value))
				return null;
			return FromCompilerValue(value);
		}

		static object ToCompilerValue(object value)
		{
			if (value is Nothing)
				return null;
			IntNum intNum = value as IntNum;
			if (intNum != null)
				return intNum.Item;
			FloatNum floatNum = value as FloatNum;
			if (floatNum != null)
				return (double)floatNum.Item;
			return value;
		}
		static object FromCompilerValue(object value)
		{
			if (value == null)
				return new Nothing();
			if (value is bool || value is string)
				return value;
			if (value is char)
				return value.ToString();
			if (value is double || value is float || value is decimal)
			{
				FloatNum floatNum = new FloatNum();
				floatNum.Item = Convert.ToDecimal(value);
				return floatNum;
			}
			if (value is IConvertible && !(value is DateTime))
			{
				IntNum intNum = new IntNum();
				intNum.Item = Convert.ToInt64(value);
				return intNum;
			}
			return value;
		}
	}
}
