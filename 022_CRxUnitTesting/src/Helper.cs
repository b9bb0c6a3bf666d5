/*
 * Static helpers that translate between xUnit test objects and the runner's model. They map
 * statuses, extract names and namespaces, and reflect over the loaded assembly to describe each
 * test's parameter types. They also split a parenthesised argument list into values, keeping
 * quoted and bracketed values whole.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core.Testing;
using Xunit;
using System.Collections.Specialized;
using DevExpress.CodeRush.Core;
using System.Reflection;

namespace CR_xUnitTesting
{
	public sealed class Helper
	{
		const string STR_Dot = ".";
		/// <summary>
		/// Created lazily on first use in GetSharedStringBuilder and then reused.
		/// </summary>
		static SharedStringBuilderManager _Manager;

		public static TestStatus GetDXTestStatus(TestMethod testMethod)
		{
			if ((testMethod == null) || (testMethod.RunStatus == Xunit.TestStatus.NotRun))
			{
				return TestStatus.None;
			}
			
			if (testMethod.RunStatus == Xunit.TestStatus.Skip)
			{
				return TestStatus.Inconclusive;
			}
			
			if (testMethod.RunStatus == Xunit.TestStatus.Fail)
			{
				return TestStatus.Failed;
			}
			
			if (testMethod.RunStatus == Xunit.TestStatus.Pass)
			{
				return TestStatus.Succeeded;
			}

			return TestStatus.Failed;
		}

		public static string GetTestFullName(TestMethod method)
		{
			if (method == null || method.TestClass == null)
			{
				return string.Empty;
			}
			// Gives e.g. A.B.Tests.Check; the empty string when there is no test class.
			return method.TestClass.TypeName + Helper.STR_Dot + method.MethodName;
		}
		public static string GetNamespaceName(TestMethod method)
		{
			string typeName = GetTypeName(method);
			if (string.IsNullOrEmpty(typeName))
			{
				return null;
			}

			int lastDotIndex = typeName.LastIndexOf(Helper.STR_Dot);
			// A type name without a dot, or one starting with a dot, has no namespace; A.B.Tests
			// gives A.B.
			if (lastDotIndex <= 0)
			{
				return null;
			}

			return typeName.Substring(0, lastDotIndex);
		}

		public static string GetTypeName(TestMethod method)
		{
			if ((method == null) || (method.TestClass == null))
			{
				return null;
			}

			return method.TestClass.TypeName;
		}

		private static string GetParameterTypeFullName(Type paramType)
		{
			if (paramType == null)
			{
				return String.Empty;
			}

			if (!paramType.IsGenericType)
			{
				// Non-generic types use FullName, or Name when FullName is empty, as for a generic
				// parameter T.
				if (!String.IsNullOrEmpty(paramType.FullName))
				{
					return paramType.FullName;
				}
				return paramType.Name;
			}

			// Generic types keep only namespace and name, dropping type arguments: List<int> gives
			// System.Collections.Generic.List`1.
			return paramType.Namespace + "." + paramType.Name;
		}

		public static string[] GetParamTypes(Assembly assembly, TestMethod method)
		{
			if ((assembly == null) || (method == null))
			{
				return null;
			}

			string typeName = GetTypeName(method);
			string methodName = method.MethodName;
			
			if (String.IsNullOrEmpty(methodName) || String.IsNullOrEmpty(typeName))
			{
				return null;
			}

			Type type = assembly.GetType(typeName);

			if (type == null)
			{
				return null;
			}

			// GetMethods returns only public methods; with overloads, the first one found named
			// methodName is used.
			MethodInfo[] methods = type.GetMethods();

			foreach (MethodInfo methodInfo in methods)
			{
				if (methodInfo.Name == methodName)
				{
					ParameterInfo[] inputParams = methodInfo.GetParameters();
					if (inputParams != null)
					{
						List<string> paramTypes = new List<string>();
						foreach (ParameterInfo paramInfo in inputParams)
						{
							string typeFullName = GetParameterTypeFullName(paramInfo.ParameterType);
							// Nested types appear as Outer+Inner in reflection names; the plus is
							// turned into a dot.
							typeFullName = typeFullName.Replace("+", ".");
							paramTypes.Add(typeFullName);
						}

						return paramTypes.ToArray();
					}
				}
			}

			return null;
		}

		public static NativeTestMethod GetNativeTestMethod(Assembly assembly, TestMethod method)
		{
			NativeTestMethod nativeTestMethod = new NativeTestMethod(method.TestClass.TypeName, method.MethodName);

			string[] paramTypes = GetParamTypes(assembly, method);
			if ((paramTypes != null) && (paramTypes.Length > 0))
			{
				nativeTestMethod.ParametersTypes = paramTypes;
			}

			return nativeTestMethod;
		}

		private static SharedStringBuilder GetSharedStringBuilder()
		{
			if (_Manager == null)
			{
				_Manager = new SharedStringBuilderManager();
			}

			return _Manager.Request();
		}

		/// <summary>
		/// Splits on commas outside quoted and bracketed values, trimming each and keeping the
		/// quotes and brackets. For 1,"a,b",[x,"y]"] it yields 1, "a,b" and [x,"y]"]. An empty
		/// string yields one empty value.
		/// </summary>
		public static string[] ParseCSV(string commaSeparatedString)
		{
			StringCollection collection = new StringCollection();

			SharedStringBuilder strBuilder = GetSharedStringBuilder();
			bool openDblQuotes = false;
			bool openBoundings = false;
			bool openDblQuotesInline = false;

			for (int i = 0; i < commaSeparatedString.Length; i++)
			{
				// A quote or bracket opens a value only as its first character, so after a space
				// it stays literal text.
				if (strBuilder.Length == 0 && commaSeparatedString[i] == '"')
				{
					strBuilder.Append(commaSeparatedString[i]);
					openDblQuotes = true;
					continue;
				}
				
				if (strBuilder.Length == 0 && commaSeparatedString[i] == '[')
				{
					strBuilder.Append(commaSeparatedString[i]);
					openBoundings = true;
					continue;
				}

				// Inside a quoted value every character, commas included, is kept; only a quote
				// not preceded by a backslash ends it.
				if (openDblQuotes)
				{
					// close it
					if (commaSeparatedString[i] == '"' && commaSeparatedString[i - 1] != '\\')
					{
						openDblQuotes = false;
					}

					strBuilder.Append(commaSeparatedString[i]);
					continue;
				}

				if (openBoundings)
				{
					// Inside brackets a quoted part may hold ] without closing the brackets; the
					// first ] outside such quotes closes them.
					char current = commaSeparatedString[i];
					if (openDblQuotesInline)
					{
						// close it
						if (current == '"' && commaSeparatedString[i - 1] != '\\')
						{
							openDblQuotesInline = false;
							strBuilder.Append(commaSeparatedString[i]);
						}
						else
						{
							strBuilder.Append(commaSeparatedString[i]);
						}
					}
					else
					{
						// open it
						if (current == '"')
						{
							openDblQuotesInline = true;
						}

						if (current == ']')
						{
							openBoundings = false;
						}

						strBuilder.Append(commaSeparatedString[i]);
					}
					continue;
				}

				if (commaSeparatedString[i] == ',')
				{
					string temp = strBuilder.ToString().Trim();
					collection.Add(temp);
					strBuilder.Length = 0;
				}
				else
				{
					strBuilder.Append(commaSeparatedString[i]);
				}
			}

			// The text after the last separating comma is always added, so n separating commas
			// give n+1 values.
			collection.Add(strBuilder.ToString().Trim());

			string[] values = new string[collection.Count];
			collection.CopyTo(values, 0);

			return values;
		}

		public static bool SeparateParams(ref string text, out string[] parameters)
		{
			string stringParams;
			bool ret = SeparateParams(ref text, out stringParams);
			// Without parentheses stringParams is empty, so parameters holds one empty string.
			parameters = ParseCSV(stringParams);
			return ret;
		}

		public static bool SeparateParams(ref string text, out string parameters)
		{
			// Uses the first ( and requires a trailing ): Check(1,2) becomes Check with parameters
			// 1,2; M(a(b)) gives parameters a(b).
			int bracketStart = text.IndexOf("(");
			if(bracketStart > -1 && text.EndsWith(")"))
			{
				parameters = text.Substring(bracketStart + 1);
				parameters = parameters.Substring(0, parameters.Length - 1);
				text = text.Substring(0, bracketStart);
				return true;
			}
			parameters = string.Empty;
			return false;
		}
	}
}
