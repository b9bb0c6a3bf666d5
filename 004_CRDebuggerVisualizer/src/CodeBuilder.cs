/*
 * Turns values read from a debugger into CodeRush syntax-tree expressions that rebuild them as
 * source code: typed literals, casts, enum member references or constructor calls.
 * GenerateValueExpression reads the CLR type name of a value and passes it to one generator for
 * that type. The scalar generators parse the value's display text. The date and time generators
 * read named child values such as Year or Ticks instead. Each generator builds its type names
 * through the GenerateTypeReferenceExpression overloads, which read the shared options for
 * built-in keywords, full qualification and the global qualifier. Unsupported types, and missing
 * or empty child values, give null instead of an expression.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Dm = EnvDTE;
using Dt = DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Extensions;

namespace CR_DebuggerVisualizer
{
	/// <summary>
	/// The only state is the options object passed to the constructor, so two builders with
	/// different options can produce different source for the same value.
	/// </summary>
	class CodeBuilder
	{
		/// <summary>
		/// Read by the options-driven type reference overload, by GenerateInitializedVariable and
		/// by the three date and time generators. The readonly field keeps this reference for the
		/// builder's lifetime.
		/// </summary>
		private readonly CodeBuilderOptions _Options;

		/// <summary>
		/// The reference is stored without a null check, so null options only fail later, at the
		/// first member that reads a flag.
		/// </summary>
		public CodeBuilder(CodeBuilderOptions options)
		{
			_Options = options;
		}
		/// <summary>
		/// Dispatch compares type name strings in a fixed order, with the enum test first. Char,
		/// Guid, Version and the date and time types can also return null when their input text or
		/// child values do not fit. The date and time branches receive the whole runtime value,
		/// because they read its children rather than its display text.
		/// </summary>
		public Dt.Expression GenerateValueExpression(IRuntimeValue runtimeValue, Dt.ITypeElement staticType, LanguageExtensionBase language)
		{
			string currentValue = runtimeValue.Value;
			// A null value is passed through as the debugger's own display text, so its spelling
			// is whatever the debugger shows for null.
			if (runtimeValue.IsNull)
				return new Dt.PrimitiveExpression(currentValue);
			// This full CLR name is what the string comparisons below match against, unless the
			// static type replaces it on the next step.
			string runtimeType = runtimeValue.ClrType;
			// For a built-in runtime type, the declared static type (unless it is System.Object) is used for dispatch instead,
			// so an enum whose value reports its underlying type is still routed to the enum
			// branch below.
			if (language.SupportsCheckBuiltInType && staticType != null && staticType.FullName != "System.Object" && CodeRush.Language.IsBuiltInType(runtimeType, language))
				runtimeType = staticType.FullName;
			// The enum test looks at the static type, not the runtime name. When the built-in
			// check could not run, the enum reference is built from the unchanged runtime name.
			if (staticType is Dt.IEnumerationElement)
				return GenerateEnumValue(language, currentValue, runtimeType);
			else if (runtimeType == "System.Char")
				return GenerateSystemCharValue(language, currentValue);
			else if (runtimeType == "System.String")
				return GenerateSystemStringValue(language, currentValue);
			else if (runtimeType == "System.Boolean")
				return GenerateSystemBooleanValue(language, currentValue);
			else if (runtimeType == "System.Int16")
				return GenerateSystemInt16Value(language, currentValue);
			else if (runtimeType == "System.UInt16")
				return GenerateSystemUInt16Value(language, currentValue);
			else if (runtimeType == "System.Int32")
				return GenerateSystemInt32Value(language, currentValue);
			else if (runtimeType == "System.UInt32")
				return GenerateSystemUInt32Value(language, currentValue);
			else if (runtimeType == "System.Int64")
				return GenerateSystemInt64Value(language, currentValue);
			else if (runtimeType == "System.UInt64")
				return GenerateSystemUInt64Value(language, currentValue);
			else if (runtimeType == "System.Byte")
				return GenerateSystemByteValue(language, currentValue);
			else if (runtimeType == "System.SByte")
				return GenerateSystemSByteValue(language, currentValue);
			else if (runtimeType == "System.Single")
				return GenerateSystemSingleValue(language, currentValue);
			else if (runtimeType == "System.Double")
				return GenerateSystemDoubleValue(language, currentValue);
			else if (runtimeType == "System.Decimal")
				return GenerateSystemDecimalValue(language, currentValue);
			else if (runtimeType == "System.Guid")
				return GenerateSystemGuidValue(language, currentValue);
			else if (runtimeType == "System.DateTime")
				return GenerateSystemDateTimeValue(language, runtimeValue);
			else if (runtimeType == "System.DateTimeOffset")
				return GenerateSystemDateTimeOffsetValue(language, runtimeValue);
			else if (runtimeType == "System.TimeSpan")
				return GenerateSystemTimeSpanValue(language, runtimeValue);
			else if (runtimeType == "System.Version")
				return GenerateSystemVersionValue(language, currentValue);
			else if (runtimeType == "System.Object")
				return GenerateSystemObjectValue(language, currentValue);
			else return null;
		}
		/// <summary>
		/// Unlike the options-driven overload, this one always prefixes the whole name with the
		/// global qualifier, whatever the options say. When checking is requested and the name is
		/// built in, it is first replaced by the name that GetFullTypeName returns.
		/// </summary>
		public Dt.TypeReferenceExpression GenerateTypeReferenceExpression(string fullTypeName, LanguageExtensionBase language, bool checkForBuiltInType)
		{
			if (checkForBuiltInType && language.SupportsCheckBuiltInType && CodeRush.Language.IsBuiltInType(fullTypeName, language))
			{
				fullTypeName = CodeRush.Language.GetFullTypeName(fullTypeName, language);
			}
			// The qualifier is attached to the complete dotted name, so the result reads as
			// global:: followed by the full name in C#, or Global. followed by it in Basic.
			Dt.Expression qualifier = GenerateGlobalQualifier(language);
			Dt.TypeReferenceExpression typeRef = new Dt.TypeReferenceExpression(fullTypeName);
			typeRef.Qualifier = qualifier;
			return typeRef;
		}
		/// <summary>
		/// The checks run in a fixed order: built-in keyword, short name, full name without prefix,
		/// global-qualified name. Example with FullyQualifyTypes and UseGlobalQualifier set:
		/// "System.Collections.ArrayList" has length 28 and a short name of length 9, so the
		/// namespace is the first 28 - 9 - 1 = 18 characters, "System.Collections", and the result
		/// is global::System.Collections.ArrayList.
		/// </summary>
		public Dt.TypeReferenceExpression GenerateTypeReferenceExpression(string fullTypeName, LanguageExtensionBase language)
		{
			// The UseBuiltInTypes flag is forwarded here, so the stripped name can be tested as a
			// built-in type name on the next line.
			string typeName = CodeRush.Source.StripNamespace(fullTypeName, _Options.UseBuiltInTypes);
			if (_Options.UseBuiltInTypes && CodeRush.Language.IsBuiltInType(typeName, language))
			{
				return new Dt.TypeReferenceExpression(typeName);
			}
			// When FullyQualifyTypes is off, the short name is returned without a qualifier, and
			// UseGlobalQualifier has no effect.
			if (!_Options.FullyQualifyTypes)
			{
				return new Dt.TypeReferenceExpression(typeName);
			}
			if (!_Options.UseGlobalQualifier)
			{
				return new Dt.TypeReferenceExpression(fullTypeName);
			}
			// A name with no namespace has nothing to split off. Without this check the Substring
			// below would get a length of -1 and throw.
			if (typeName == fullTypeName)
			{
				return new Dt.TypeReferenceExpression(fullTypeName);
			}
			// The trailing ".ShortName" is cut off, and the remaining namespace text is hung under
			// the global qualifier as one reference.
			Dt.QualifiedElementReference namespaceReference = new Dt.QualifiedElementReference(GenerateGlobalQualifier(language), fullTypeName.Substring(0, fullTypeName.Length - typeName.Length - 1), Dt.SourceRange.Empty);
			Dt.TypeReferenceExpression typeRef = new Dt.TypeReferenceExpression(typeName);
			typeRef.Qualifier = namespaceReference;
			return typeRef;
		}
		/// <summary>
		/// Returns null rather than throwing, so a caller can pass in the result of
		/// GenerateValueExpression directly even when that result is null for an unsupported type.
		/// </summary>
		public Dt.AssignmentExpression GenerateAssignmentExpression(string variableName, Dt.Expression value)
		{
			if (String.IsNullOrEmpty(variableName) || value == null)
				return null;
			return new Dt.AssignmentExpression(new Dt.ElementReferenceExpression(variableName), "=", value);
		}
		/// <summary>
		/// Only UseBuiltInTypes changes the declared type name. FullyQualifyTypes and
		/// UseGlobalQualifier are not consulted, so the name is either the stripped name or the
		/// full name as given.
		/// </summary>
		public Dt.InitializedVariable GenerateInitializedVariable(string variableName, string fullTypeName, Dt.Expression value)
		{
			if (String.IsNullOrEmpty(variableName) || String.IsNullOrEmpty(fullTypeName) || value == null)
				return null;
			string typeName = fullTypeName;
			if (_Options.UseBuiltInTypes)
				typeName = CodeRush.Source.StripNamespace(fullTypeName, true);
			return new Dt.InitializedVariable(typeName, variableName, value);
		}
		/// <summary>
		/// Appends 1, 2, 3 and so on until the name is free. Example: "item" with "item" and
		/// "item1" reserved gives "item2". The list is only read, never added to, so a caller that
		/// wants the next call to avoid this name must add it to the list itself.
		/// </summary>
		public string FormatUniqueName(string variableName, IList<string> reservedNames)
		{
			int i = 0;
			string testName = variableName;
			while (reservedNames.Contains(testName))
			{
				i++;
				testName = variableName + i;
			}
			return testName;
		}
		/// <summary>
		/// Basic languages get the Global keyword as a plain element reference. Every other
		/// language gets the global alias form.
		/// </summary>
		public Dt.ElementReferenceExpression GenerateGlobalQualifier(LanguageExtensionBase language)
		{
			if (CodeRush.Language.IsBasicLanguage(language.LanguageID))
				return new Dt.ElementReferenceExpression("Global");
			return new Dt.QualifiedAliasExpression("global");
		}
		/// <summary>
		/// Both the cast and its operand are wrapped in parentheses, giving ((Type)(expr)). This
		/// keeps precedence correct both around the cast and inside it. The type goes through the
		/// global-qualified overload, so casts ignore the qualification options.
		/// </summary>
		public Dt.Expression GenerateCastExpression(Dt.Expression expression, string typeName, LanguageExtensionBase language)
		{
			return new Dt.ParenthesizedExpression(
					new Dt.TypeCastExpression(
						GenerateTypeReferenceExpression(
							typeName,
							language,
							true),
						new Dt.ParenthesizedExpression(expression)));
		}
		/// <summary>
		/// The expression is built with no source text, only a typed value. The language's code
		/// generator then writes the literal from that value rather than copying the debugger's
		/// text.
		/// </summary>
		private Dt.PrimitiveExpression GeneratePrimitiveLiteral(object currentValue, Dt.PrimitiveType primitiveType)
		{
			return new Dt.PrimitiveExpression(null)
			{ PrimitiveType = primitiveType, PrimitiveValue = currentValue };
		}
		/// <summary>
		/// The integer generators parse with the default integer style and the current culture.
		/// Text that does not parse, such as a hexadecimal display "0x0000000A", is wrapped
		/// unchanged in a cast to the target type instead of being dropped.
		/// </summary>
		private Dt.Expression GenerateSystemInt16Value(LanguageExtensionBase language, string currentValue)
		{
			short result;
			if (Int16.TryParse(currentValue, out result))
				return GeneratePrimitiveLiteral(result, Dt.PrimitiveType.Int16);
			return new Dt.TypeCastExpression(GenerateTypeReferenceExpression("System.Int16", language), new Dt.PrimitiveExpression(currentValue));
		}
		private Dt.Expression GenerateSystemUInt16Value(LanguageExtensionBase language, string currentValue)
		{
			ushort result;
			if (UInt16.TryParse(currentValue, out result))
				return GeneratePrimitiveLiteral(result, Dt.PrimitiveType.UInt16);
			return new Dt.TypeCastExpression(GenerateTypeReferenceExpression("System.UInt16", language), new Dt.PrimitiveExpression(currentValue));
		}
		/// <summary>
		/// Same scheme as Int16. A decimal display such as "42" becomes a typed Int32 literal, and
		/// any other text becomes a cast of that text to Int32.
		/// </summary>
		private Dt.Expression GenerateSystemInt32Value(LanguageExtensionBase language, string currentValue)
		{
			int result;
			if (Int32.TryParse(currentValue, out result))
				return GeneratePrimitiveLiteral(result, Dt.PrimitiveType.Int32);
			return new Dt.TypeCastExpression(GenerateTypeReferenceExpression("System.Int32", language), new Dt.PrimitiveExpression(currentValue));
		}
		private Dt.Expression GenerateSystemUInt32Value(LanguageExtensionBase language, string currentValue)
		{
			uint result;
			if (UInt32.TryParse(currentValue, out result))
				return GeneratePrimitiveLiteral(result, Dt.PrimitiveType.UInt32);
			return new Dt.TypeCastExpression(GenerateTypeReferenceExpression("System.UInt32", language), new Dt.PrimitiveExpression(currentValue));
		}
		private Dt.Expression GenerateSystemInt64Value(LanguageExtensionBase language, string currentValue)
		{
			long result;
			if (Int64.TryParse(currentValue, out result))
				return GeneratePrimitiveLiteral(result, Dt.PrimitiveType.Int64);
			return new Dt.TypeCastExpression(GenerateTypeReferenceExpression("System.Int64", language), new Dt.PrimitiveExpression(currentValue));
		}
		/// <summary>
		/// A negative display for UInt64 fails TryParse and so reaches the cast branch with its
		/// text unchanged.
		/// </summary>
		private Dt.Expression GenerateSystemUInt64Value(LanguageExtensionBase language, string currentValue)
		{
			ulong result;
			if (UInt64.TryParse(currentValue, out result))
				return GeneratePrimitiveLiteral(result, Dt.PrimitiveType.UInt64);
			return new Dt.TypeCastExpression(GenerateTypeReferenceExpression("System.UInt64", language), new Dt.PrimitiveExpression(currentValue));
		}
		private Dt.Expression GenerateSystemByteValue(LanguageExtensionBase language, string currentValue)
		{
			byte result;
			if (Byte.TryParse(currentValue, out result))
				return GeneratePrimitiveLiteral(result, Dt.PrimitiveType.Byte);
			return new Dt.TypeCastExpression(GenerateTypeReferenceExpression("System.Byte", language), new Dt.PrimitiveExpression(currentValue));
		}
		private Dt.Expression GenerateSystemSByteValue(LanguageExtensionBase language, string currentValue)
		{
			sbyte result;
			if (SByte.TryParse(currentValue, out result))
				return GeneratePrimitiveLiteral(result, Dt.PrimitiveType.SByte);
			return new Dt.TypeCastExpression(GenerateTypeReferenceExpression("System.SByte", language), new Dt.PrimitiveExpression(currentValue));
		}
		/// <summary>
		/// The floating-point and decimal generators parse with NumberStyles.Number under the
		/// invariant culture. That style accepts a sign, a decimal point and thousands separators
		/// but no exponent. So "1.5" becomes a typed literal, while "1.5E-05" fails to parse and is
		/// emitted as a cast of that raw text.
		/// </summary>
		private Dt.Expression GenerateSystemSingleValue(LanguageExtensionBase language, string currentValue)
		{
			float result;
			if (Single.TryParse(currentValue, NumberStyles.Number, CultureInfo.InvariantCulture, out result))
				return GeneratePrimitiveLiteral(result, Dt.PrimitiveType.Single);
			return new Dt.TypeCastExpression(GenerateTypeReferenceExpression("System.Single", language), new Dt.PrimitiveExpression(currentValue));
		}
		private Dt.Expression GenerateSystemDoubleValue(LanguageExtensionBase language, string currentValue)
		{
			double result;
			if (Double.TryParse(currentValue, NumberStyles.Number, CultureInfo.InvariantCulture, out result))
				return GeneratePrimitiveLiteral(result, Dt.PrimitiveType.Double);
			return new Dt.TypeCastExpression(GenerateTypeReferenceExpression("System.Double", language), new Dt.PrimitiveExpression(currentValue));
		}
		private Dt.Expression GenerateSystemDecimalValue(LanguageExtensionBase language, string currentValue)
		{
			decimal result;
			if (Decimal.TryParse(currentValue, NumberStyles.Number, CultureInfo.InvariantCulture, out result))
				return GeneratePrimitiveLiteral(result, Dt.PrimitiveType.Decimal);
			return new Dt.TypeCastExpression(GenerateTypeReferenceExpression("System.Decimal", language), new Dt.PrimitiveExpression(currentValue));
		}
		/// <summary>
		/// Builds a three-part dotted reference: global qualifier, then the type's full name, then
		/// the display text as the member name. Example: type NS.Color with text "Red" gives
		/// global::NS.Color.Red.
		/// </summary>
		private Dt.Expression GenerateEnumValue(LanguageExtensionBase language, string currentValue, string fullTypeName)
		{
			return new Dt.QualifiedElementReference(new Dt.QualifiedElementReference(GenerateGlobalQualifier(language), fullTypeName, Dt.SourceRange.Empty), currentValue, Dt.SourceRange.Empty);
		}
		/// <summary>
		/// The display text is wrapped in double quotes with no escaping and passed as the single
		/// argument to the Guid constructor.
		/// </summary>
		private Dt.Expression GenerateSystemGuidValue(LanguageExtensionBase language, string currentValue)
		{
			Dt.ExpressionCollection args = new Dt.ExpressionCollection();
			args.Add(new Dt.PrimitiveExpression("\"" + currentValue + "\""));
			return new Dt.ObjectCreationExpression(
				GenerateTypeReferenceExpression(
					"System.Guid", language),
				args);
		}
		/// <summary>
		/// In ticks mode this emits a one-argument constructor from the Ticks child. Otherwise all
		/// seven component children must be present and non-empty, or the result is null. The time
		/// arguments are emitted only when at least one of them is nonzero, giving three, six or
		/// seven arguments. A midnight value gives the three-argument form, and a value with
		/// nonzero milliseconds gives the seven-argument form.
		/// </summary>
		private Dt.Expression GenerateSystemDateTimeValue(LanguageExtensionBase language, IRuntimeValue currentValue)
		{
			if (currentValue == null)
				return null;
			if (_Options.UseTicksForDateTime)
			{
				IRuntimeValue ticks = currentValue.GetChildValue("Ticks");
				if (ticks == null || String.IsNullOrEmpty(ticks.Value))
					return null;
				Dt.ExpressionCollection args1 = new Dt.ExpressionCollection();
				args1.Add(new Dt.PrimitiveExpression(ticks.Value));
				return new Dt.ObjectCreationExpression(
					GenerateTypeReferenceExpression(
						"System.DateTime", language), args1);
			}
			IRuntimeValue year = currentValue.GetChildValue("Year");
			if (year == null || String.IsNullOrEmpty(year.Value))
				return null;
			IRuntimeValue month = currentValue.GetChildValue("Month");
			if (month == null || String.IsNullOrEmpty(month.Value))
				return null;
			IRuntimeValue day = currentValue.GetChildValue("Day");
			if (day == null || String.IsNullOrEmpty(day.Value))
				return null;
			IRuntimeValue hour = currentValue.GetChildValue("Hour");
			if (hour == null || String.IsNullOrEmpty(hour.Value))
				return null;
			IRuntimeValue minute = currentValue.GetChildValue("Minute");
			if (minute == null || String.IsNullOrEmpty(minute.Value))
				return null;
			IRuntimeValue second = currentValue.GetChildValue("Second");
			if (second == null || String.IsNullOrEmpty(second.Value))
				return null;
			IRuntimeValue millisecond = currentValue.GetChildValue("Millisecond");
			if (millisecond == null || String.IsNullOrEmpty(millisecond.Value))
				return null;
			Dt.ExpressionCollection args = new Dt.ExpressionCollection();
			args.Add(new Dt.PrimitiveExpression(year.Value));
			args.Add(new Dt.PrimitiveExpression(month.Value));
			args.Add(new Dt.PrimitiveExpression(day.Value));
			// Zero is tested textually, so only the exact text "0" suppresses an argument.
			bool hasMillisecondValue = !(millisecond.Value == "0");
			if (hasMillisecondValue || hour.Value != "0" || minute.Value != "0" || second.Value != "0")
			{
				args.Add(new Dt.PrimitiveExpression(hour.Value));
				args.Add(new Dt.PrimitiveExpression(minute.Value));
				args.Add(new Dt.PrimitiveExpression(second.Value));
				if (hasMillisecondValue)
					args.Add(new Dt.PrimitiveExpression(millisecond.Value));
			}
			return new Dt.ObjectCreationExpression(
				GenerateTypeReferenceExpression(
					"System.DateTime", language), args);
		}
		/// <summary>
		/// Unlike DateTime, the non-ticks form always emits all six date and time components, adds
		/// milliseconds only when they are not "0", and ends with the offset. The possible forms
		/// are (ticks, offset), six components plus offset, or seven components plus offset.
		/// </summary>
		private Dt.Expression GenerateSystemDateTimeOffsetValue(LanguageExtensionBase language, IRuntimeValue currentValue)
		{
			if (currentValue == null)
				return null;
			if (_Options.UseTicksForDateTime)
			{
				IRuntimeValue ticks = currentValue.GetChildValue("Ticks");
				if (ticks == null || String.IsNullOrEmpty(ticks.Value))
					return null;
				IRuntimeValue offset = currentValue.GetChildValue("Offset");
				if (offset == null || String.IsNullOrEmpty(offset.Value))
					return null;
				// The offset child goes through the TimeSpan generator, so it follows the same
				// ticks option. In ticks mode the offset argument is itself built from the Offset
				// child's Ticks value.
				Dt.Expression timespan = GenerateSystemTimeSpanValue(language, offset);
				if (timespan == null)
					return null;
				Dt.ExpressionCollection args = new Dt.ExpressionCollection();
				args.Add(new Dt.PrimitiveExpression(ticks.Value));
				args.Add(timespan);
				return new Dt.ObjectCreationExpression(
					GenerateTypeReferenceExpression(
						"System.DateTimeOffset", language), args);
			}
			IRuntimeValue year = currentValue.GetChildValue("Year");
			if (year == null || String.IsNullOrEmpty(year.Value))
				return null;
			IRuntimeValue month = currentValue.GetChildValue("Month");
			if (month == null || String.IsNullOrEmpty(month.Value))
				return null;
			IRuntimeValue day = currentValue.GetChildValue("Day");
			if (day == null || String.IsNullOrEmpty(day.Value))
				return null;
			IRuntimeValue hour = currentValue.GetChildValue("Hour");
			if (hour == null || String.IsNullOrEmpty(hour.Value))
				return null;
			IRuntimeValue minute = currentValue.GetChildValue("Minute");
			if (minute == null || String.IsNullOrEmpty(minute.Value))
				return null;
			IRuntimeValue second = currentValue.GetChildValue("Second");
			if (second == null || String.IsNullOrEmpty(second.Value))
				return null;
			IRuntimeValue millisecond = currentValue.GetChildValue("Millisecond");
			if (millisecond == null || String.IsNullOrEmpty(millisecond.Value))
				return null;
			// The offset is read after the other six components. Any missing component still
			// returns null before the offset is read.
			IRuntimeValue offset0 = currentValue.GetChildValue("Offset");
			if (offset0 == null || String.IsNullOrEmpty(offset0.Value))
				return null;
			Dt.Expression timespan0 = GenerateSystemTimeSpanValue(language, offset0);
			if (timespan0 == null)
				return null;
			Dt.ExpressionCollection args0 = new Dt.ExpressionCollection();
			args0.Add(new Dt.PrimitiveExpression(year.Value));
			args0.Add(new Dt.PrimitiveExpression(month.Value));
			args0.Add(new Dt.PrimitiveExpression(day.Value));
			args0.Add(new Dt.PrimitiveExpression(hour.Value));
			args0.Add(new Dt.PrimitiveExpression(minute.Value));
			args0.Add(new Dt.PrimitiveExpression(second.Value));
			if (millisecond.Value != "0")
				args0.Add(new Dt.PrimitiveExpression(millisecond.Value));
			args0.Add(timespan0);
			return new Dt.ObjectCreationExpression(
				GenerateTypeReferenceExpression(
					"System.DateTimeOffset", language), args0);
		}
		/// <summary>
		/// In ticks mode this needs only the Ticks child. Otherwise all five component children
		/// must be present and non-empty, or the result is null.
		/// </summary>
		private Dt.Expression GenerateSystemTimeSpanValue(LanguageExtensionBase language, IRuntimeValue currentValue)
		{
			if (currentValue == null)
				return null;
			if (_Options.UseTicksForDateTime)
			{
				IRuntimeValue ticks = currentValue.GetChildValue("Ticks");
				if (ticks == null || String.IsNullOrEmpty(ticks.Value))
					return null;
				Dt.ExpressionCollection args1 = new Dt.ExpressionCollection();
				args1.Add(new Dt.PrimitiveExpression(ticks.Value));
				return new Dt.ObjectCreationExpression(
					GenerateTypeReferenceExpression(
						"System.TimeSpan", language), args1);
			}
			IRuntimeValue days = currentValue.GetChildValue("Days");
			if (days == null || String.IsNullOrEmpty(days.Value))
				return null;
			IRuntimeValue hours = currentValue.GetChildValue("Hours");
			if (hours == null || String.IsNullOrEmpty(hours.Value))
				return null;
			IRuntimeValue minutes = currentValue.GetChildValue("Minutes");
			if (minutes == null || String.IsNullOrEmpty(minutes.Value))
				return null;
			IRuntimeValue seconds = currentValue.GetChildValue("Seconds");
			if (seconds == null || String.IsNullOrEmpty(seconds.Value))
				return null;
			IRuntimeValue milliseconds = currentValue.GetChildValue("Milliseconds");
			if (milliseconds == null || String.IsNullOrEmpty(milliseconds.Value))
				return null;
			Dt.ExpressionCollection args = new Dt.ExpressionCollection();
			// Days and milliseconds are left out when they are "0". This gives the three argument
			// form (h, m, s), the four argument form (d, h, m, s) or the five argument form. A
			// zero day with nonzero milliseconds still emits the day, giving the five argument
			// form. The comparison is textual, so only the exact text "0" counts as zero.
			if (days.Value != "0" || milliseconds.Value != "0")
			{
				args.Add(new Dt.PrimitiveExpression(days.Value));
			}
			args.Add(new Dt.PrimitiveExpression(hours.Value));
			args.Add(new Dt.PrimitiveExpression(minutes.Value));
			args.Add(new Dt.PrimitiveExpression(seconds.Value));
			if (milliseconds.Value != "0")
			{
				args.Add(new Dt.PrimitiveExpression(milliseconds.Value));
			}
			return new Dt.ObjectCreationExpression(
				GenerateTypeReferenceExpression(
					"System.TimeSpan", language), args);
		}
		/// <summary>
		/// Only the text before the first space is used. Example: "97 'a'" gives "97", which parses
		/// to the typed literal (char)97, that is 'a'. Text with no space returns null. A prefix
		/// that does not parse is emitted as a cast of that prefix to Char.
		/// </summary>
		private Dt.Expression GenerateSystemCharValue(LanguageExtensionBase language, string currentValue)
		{
			int indexOfSpace = currentValue.IndexOf(" ");
			if (indexOfSpace != -1)
			{
				int result;
				if (Int32.TryParse(currentValue.Substring(0, indexOfSpace), out result))
					return GeneratePrimitiveLiteral((char)result, Dt.PrimitiveType.Char);
				return new Dt.TypeCastExpression(GenerateTypeReferenceExpression("System.Char", language), new Dt.PrimitiveExpression(currentValue.Substring(0, indexOfSpace)));
			}
			return null;
		}
		/// <summary>
		/// The display text is used as the expression unchanged. Unlike Guid and Version, no quotes
		/// are added here, so any quoting and escaping come from the debugger's text.
		/// </summary>
		private Dt.Expression GenerateSystemStringValue(LanguageExtensionBase language, string currentValue)
		{
			return new Dt.PrimitiveExpression(currentValue);
		}
		/// <summary>
		/// Passed through unchanged as well, so the literal's spelling follows the debugger's
		/// display rather than the target language.
		/// </summary>
		private Dt.Expression GenerateSystemBooleanValue(LanguageExtensionBase language, string currentValue)
		{
			return new Dt.PrimitiveExpression(currentValue);
		}
		/// <summary>
		/// The first and last characters are dropped, and the rest is quoted as the constructor
		/// argument. Example: "{1.0}" has length 5, so Substring(1, 3) gives "1.0", and the result
		/// is a Version constructor with the argument "1.0". Text of two characters or fewer, or
		/// null, returns null.
		/// </summary>
		private Dt.Expression GenerateSystemVersionValue(LanguageExtensionBase language, string currentValue)
		{
			if (currentValue != null && currentValue.Length > 2)
			{
				Dt.ExpressionCollection args = new Dt.ExpressionCollection();
				args.Add(new Dt.PrimitiveExpression("\"" + currentValue.Substring(1, currentValue.Length - 2) + "\""));
				return new Dt.ObjectCreationExpression(
					GenerateTypeReferenceExpression(
						"System.Version", language), args);
			}
			return null;
		}
		/// <summary>
		/// The display text is ignored, and every value reaching this branch becomes a
		/// parameterless construction of a new object.
		/// </summary>
		private Dt.Expression GenerateSystemObjectValue(LanguageExtensionBase language, string currentValue)
		{
			return new Dt.ObjectCreationExpression(
				GenerateTypeReferenceExpression(
					"System.Object", language));
		}
	}
}
