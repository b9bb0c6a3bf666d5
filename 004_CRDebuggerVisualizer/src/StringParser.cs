/*
 * Turns exception text into ExceptionInfo objects. ParseExceptionDetailsString reads exception
 * details that may hold nested sections separated by "InnerException:" lines.
 * ParseCodeRushExceptionDetailsString reads a layout of "Type:", "Message:" and "ParamName:" lines
 * followed by a call stack. ParseCallStackString wraps a bare call stack, and
 * ParseStackFrameArguments unwraps a bracketed argument list. Each regex is built on first use and
 * cached in a static field. Both exception parsers fill in a missing parameter name using the same
 * fallback order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;
using DevExpress.CodeRush.Core.CallStack;
using TypeInfo = DevExpress.CodeRush.Core.CallStack.TypeInfo;
using DevExpress.CodeRush.Core;


namespace CR_DebuggerVisualizer
{
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Internal.")]
	[SuppressMessage("Microsoft.StyleCop.CSharp.ReadabilityRules", "SA1126:PrefixCallsCorrectly", Justification = "Internal.")]
	[SuppressMessage("Microsoft.Design", "CA1055:UriReturnValuesShouldNotBeStrings")]
	internal static class StringParser
	{
		/// <summary>
		/// ParseExceptionDetailsString reads the named groups type, unhandled, hresult, message,
		/// source, customProperties and stackTrace. A group that did not take part in the match
		/// gives an empty string from Match.Result.
		/// </summary>
		private const string STR_ExceptionDetails = @"\A(?>[\s-[\r\n]]*)(?<type>[^\s{};:=]+)?(?(type)(?<unhandled>\s.*)?)(\r?\n(?>\s*)(?!HResult|Message|S(ource|tackTrace))(?>.*))*(\r?\n(?>\s*)HResult[:=][\s-[\r\n]]*(?<hresult>[-\d]+)[\s-[\r\n]]*)?(?(hresult)(\r?\n(?>\s*)(?!HResult|Message|S(ource|tackTrace))(?>.*))*)(\r?\n(?>\s*)Message[:=](?<message>([^\r\n]|\r?\n(?!(?>\s*)(S(ource|tackTrace)[:=]|\Z)))*))?(\r?\n(?>\s*)Source[:=](?<source>[^\r\n]+))?(\r?\n(?<customProperties>(?>\s*)\w+(?<!StackTrace)[:=](([^\r\n]|\r?\n)(?![\s-[\r\n]]*StackTrace[:=]))*))?(\r?\n(?>\s*)StackTrace[:=](?>[\s-[\n]]*)\n(?<stackTrace>(?>(.|\n)*)))?(\r?\n(?>\s*))*\Z";

		//Type = first string. StackTrace = last string.
		//"(\r?\n(?>\s*)(?!HResult|Message|S(ource|tackTrace))(?>.*))*" means any line except Message, Source and StackTrace

		private const string STR_ExceptionDetailsSplit = @"^(?>\s)*InnerException:";
		//Matches InnerException: at a line start; Split removes it from the resulting array.

		private const string STR_CodeRushExceptionDetails = @"((?>\s)*((Message:\s(?<message>([^\r\n]|\r?\n(?!\s*(Type|Source|ParamName|Target(\sSite)?):))*))|(ParamName:\s(?<paramName>\S*))|(Type:\s(?<type>\S+))|(Source:\s(?<source>([^\r\n]|\r?\n(?!\s*(Type|ParamName|Message|Target(\sSite)?):))*))|(Target(\sSite)?:\s?[^\r\n]*))\s*\r?\n)*\s*(Call\sStack|Stack\sTrace):\s*\r?\n(?<stackTrace>(.|\r?\n(?!\r?\n))*)";
		//"(ParamName:\s(?<paramName>\S*))|(whatever)*\r\n" - means on that line we can have either "ParamName:" or anything else (like Message, Target Site, etc).
		//"Call\sStack:\s*" means at least one line follows the "Call Stack:".


		private const string STR_ParameterNameRegex = @"^(?>\s)*(ParamName|Parameter\sname)[:=](?>\s)*(?<paramName>\S*)(?>\s)*$";

		private const string STR_AnyLine = @"(\r?\n(?>\s*)(?!HResult|Message|S(ource|tackTrace))(?>.*))*";
		//We deal with non-CRLF matches: "." by default means any character but not "\n", so we have to use "\n" instead.
		//"(?>.*)" means any text
		//For complete EXCEPTION_DETAILS_STRING we need "(?>.|\n)*" - any text including breaks because "Message" and "Stack Trace" are multiline fields.
		//To be able to insert anything into the message, all included subexpressions must begin with "\r?\n". 
		//"(?>\s*)" matches $MultiLineWhiteSpace$ as an atomic (possessive) group to increase performance.
		//"(?!HResult|Message|S(ource|tackTrace))" ignores lines beginning with "HResult", "Message",  "Source" and "StackTrace"


		/// <summary>
		/// Returns the expression to
		/// recognize.CrLfAnd "Type: Value" Grouped
		/// </summary>
		private static Regex _ExceptionDetailsStringRegex;
		private static Regex ExceptionDetailsStringRegex
		{
			get
			{
				// ExplicitCapture keeps only the named groups, and Compiled makes the first use
				// costlier in exchange for faster later matches.
				if (_ExceptionDetailsStringRegex == null)
					_ExceptionDetailsStringRegex = new Regex(STR_ExceptionDetails , RegexOptions.Multiline | RegexOptions.ExplicitCapture | RegexOptions.Compiled);
				return _ExceptionDetailsStringRegex;
			}
		}

		private static Regex _ExceptionDetailsSplitStringRegex;//This global field to achieve best performance for a single Regex.
		private static Regex ExceptionDetailsSplitStringRegex
		{
			get
			{
				// Multiline lets ^ match at every line start, so each "InnerException:" line
				// becomes a split point.
				if (_ExceptionDetailsSplitStringRegex == null)
					_ExceptionDetailsSplitStringRegex = new Regex(STR_ExceptionDetailsSplit , RegexOptions.Multiline | RegexOptions.ExplicitCapture | RegexOptions.Compiled);
				return _ExceptionDetailsSplitStringRegex;
			}
		}

		/// <summary>
		/// Returns the expression to
		/// recognize.CrLfAnd "Type: Value" Grouped
		/// </summary>
		private static Regex _CodeRushExceptionDetailsStringRegex;
		private static Regex CodeRushExceptionDetailsStringRegex
		{
			get
			{
				if (_CodeRushExceptionDetailsStringRegex == null)
					_CodeRushExceptionDetailsStringRegex = new Regex(STR_CodeRushExceptionDetails, RegexOptions.Multiline | RegexOptions.ExplicitCapture | RegexOptions.Compiled);
				return _CodeRushExceptionDetailsStringRegex;
			}
		}

		/// <summary>
		/// Returns the expression to
		/// recognize Parameter name from the message.
		/// </summary>
		private static Regex _ParameterNameRegex;
		private static Regex ParameterNameRegex
		{
			get
			{
				// With Multiline, ^ and $ bound a single line, so a "ParamName:" or "Parameter
				// name:" line is found even inside a multi-line message.
				if (_ParameterNameRegex == null)
					_ParameterNameRegex = new Regex(STR_ParameterNameRegex, RegexOptions.Multiline | RegexOptions.ExplicitCapture | RegexOptions.Compiled);
				return _ParameterNameRegex;
			}
		}

		[SuppressMessage("Microsoft.StyleCop.CSharp.ReadabilityRules", "SA1111:ClosingParenthesisMustBeOnLineOfLastParameter", Justification = "Make code to be readable.")]
		public static ExceptionInfo ParseExceptionDetailsString(string exceptionDetails)
		{
			// After the split, parts[0] holds the outermost exception and each later part holds
			// the next inner one.
			string[] parts = ExceptionDetailsSplitStringRegex.Split(exceptionDetails);
			if (parts == null || parts.Length == 0)
				return null;
			ExceptionInfo result = null;
			// Iterates backwards so each new ExceptionInfo takes the previously built, deeper one
			// as Inner, leaving the outermost as the result. Blank parts and parts that fail to
			// match are skipped, and the chain continues past them.
			for (int i = parts.Length - 1; i >= 0; i--)
				if (!string.IsNullOrWhiteSpace(parts[i]))
				{
					Match m = ExceptionDetailsStringRegex.Match(parts[i]);
					if (m != null && m.Success)
					{
						string type = m.Result("${type}");

						TypeInfo typeInfo = CallStackParser.ParseTypeString(type);
						// Only the outermost part must have a type name ending in "Exception". If
						// it fails, the whole parse returns null even when inner parts were built.
						if (i == 0 && (typeInfo == null || string.IsNullOrEmpty(typeInfo.Name) || !typeInfo.Name.EndsWith("Exception")))
							return null;

						string hResult = m.Result("${hresult}");
						string message = m.Result("${message}");
						string source = m.Result("${source}");
						string stackTrace = m.Result("${stackTrace}");
						// The check is case-sensitive and looks only at the text after the type on
						// the first line.
						bool unhandled = m.Result("${unhandled}").Contains("unhandled");
						string customProperties = m.Result("${customProperties}");
						CallStackInfo callStack = CallStackParser.ParseStackTrace(stackTrace);

						// Fallback order for the name: a parameter line in the custom properties,
						// then in the message, then "index" for IndexOutOfRangeException, then the
						// sole parameter of the top frame for argument exceptions. For example, an
						// ArgumentNullException with no name line whose top frame is Foo(string s)
						// gets "s".
						string parameterName = string.Empty;
						Match parameterNameMatch = ParameterNameRegex.Match(customProperties);
						if (parameterNameMatch != null && parameterNameMatch.Success)
							parameterName = parameterNameMatch.Result("${paramName}");
						if (string.IsNullOrEmpty(parameterName))
						{
							parameterNameMatch = ParameterNameRegex.Match(message);
							if (parameterNameMatch != null && parameterNameMatch.Success)
								parameterName = parameterNameMatch.Result("${paramName}");
						}
						// The comparison is exact on the raw type text, so any other spelling of
						// the type name gets no default here.
						if (string.IsNullOrEmpty(parameterName) && type == "System.IndexOutOfRangeException")
							parameterName = "index";
						if(string.IsNullOrEmpty(parameterName) && ExceptionHelper.IsArgumentException(typeInfo) && callStack != null && callStack.Count > 0)
						{
							StackLineInfo topCalled = callStack[0];
							if(topCalled.Parameters != null && topCalled.Parameters.Count == 1)
								parameterName = topCalled.Parameters[0].Name;
						}
						result = new ExceptionInfo
						{
							Message = message,
							Type = type,
							Source = source,
							StackTrace = callStack,
							HResult = hResult,
							Unhandled = unhandled,
							Inner = result,
							ParameterName = parameterName
						};
					}
				}
			return result;
		}

		[SuppressMessage("Microsoft.StyleCop.CSharp.ReadabilityRules", "SA1111:ClosingParenthesisMustBeOnLineOfLastParameter", Justification = "Make code to be readable.")]
		public static ExceptionInfo ParseCodeRushExceptionDetailsString(string exceptionDetails)
		{
			// The header lines are optional, but a match needs a "Call Stack:" or "Stack Trace:"
			// header followed by at least one line.
			Match m = CodeRushExceptionDetailsStringRegex.Match(exceptionDetails);
			if (m == null || !m.Success)
				return null;

			string type = m.Result("${type}");
			TypeInfo typeInfo = CallStackParser.ParseTypeString(type);
			// The type check always applies here. The result carries no HResult, Unhandled flag or
			// Inner exception.
			if (typeInfo == null || string.IsNullOrEmpty(typeInfo.Name) || !typeInfo.Name.EndsWith("Exception"))
				return null;

			string message = m.Result("${message}");
			string source = m.Result("${source}");
			CallStackInfo callStack = CallStackParser.ParseStackTrace(m.Result("${stackTrace}"));

			// The parameter name is taken from a ParamName line first, then from the message, then
			// from the same defaults as the other parser.
			string parameterName = m.Result("${paramName}");
			if (string.IsNullOrEmpty(parameterName))
			{
				Match parameterNameMatch = ParameterNameRegex.Match(message);
				if (parameterNameMatch != null && parameterNameMatch.Success)
					parameterName = parameterNameMatch.Result("${paramName}");
			}
			if (string.IsNullOrEmpty(parameterName) && type == "System.IndexOutOfRangeException")
				parameterName = "index";
			if (string.IsNullOrEmpty(parameterName) && ExceptionHelper.IsArgumentException(typeInfo) && callStack != null && callStack.Count > 0)
			{
				StackLineInfo topCalled = callStack[0];
				if (topCalled.Parameters != null && topCalled.Parameters.Count == 1)
					parameterName = topCalled.Parameters[0].Name;
			}
			return new ExceptionInfo
					   {
						   Message = message,
						   Type = type,
						   Source = source,
						   StackTrace = callStack,
						   ParameterName = parameterName
					   };
		}

		[SuppressMessage("Microsoft.StyleCop.CSharp.ReadabilityRules", "SA1111:ClosingParenthesisMustBeOnLineOfLastParameter", Justification = "Make code to be readable.")]
		public static ExceptionInfo ParseCallStackString(string callStack)
		{
			// Source comes from the first frame with a non-empty module, or is empty when no frame
			// has one.
			CallStackInfo callStackInfo = CallStackParser.ParseCallStackString(callStack);
			if (callStackInfo == null)
				return null;
			StackLineInfo callingStackLineInfo = callStackInfo.FirstOrDefault(s => !string.IsNullOrEmpty(s.Module));
			return new ExceptionInfo
					   {
						   Source = callingStackLineInfo != null ? callingStackLineInfo.Module : string.Empty,
						   StackTrace = callStackInfo
					   };
		}

		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
		public static IEnumerable<ParameterInfo> ParseStackFrameArguments(string arguments)
		{
			// The first and last characters are dropped without checking them; for example, "(1,
			// 2)" becomes "1, 2", and "()" becomes an empty string.
			if (string.IsNullOrEmpty(arguments) || arguments.Length < 2)
				return Enumerable.Empty<ParameterInfo>();

			return CallStackParser.ParseParametersString(arguments.Substring(1, arguments.Length - 2));
		}
	}
}
