/*
 * Bridges Gallio/MbUnit test data and run results to CodeRush test objects. GetNativeTestMethod
 * turns a test-case TestData into a NativeTestMethod. It fills the key from the test Id, the
 * parameter types from the test's parameters, and the categories from the test and every ancestor
 * that a depth-first search from the root finds. After a step runs, GetParameters recovers
 * argument text from the step's full name through SeparateParams and ParseCSV. It keeps that text
 * only when the count equals the stored parameter types. Other helpers read named log streams, map
 * Gallio statuses and inspect a fixture method's attributes through reflection.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Reflection;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Testing;
using Gallio.Common.Markup;
using Gallio.Common.Reflection;
using Gallio.Model.Schema;
using Gallio.Model.Tree;
using Gallio.Common.Markup.Tags;
using Gallio.Runner.Events;
using Gallio.Runner.Reports;
using Gallio.Runner.Reports.Schema;

namespace CR_MbUnitTesting
{
    public static class Helper
    {
        /// <summary>
        /// Gallio test log stream names; GetStreamsContent leaves the first three out of its
        /// combined text.
        /// </summary>
        public const string STR_ConsoleOutput = "ConsoleOutput";
        public const string STR_ConsoleError = "ConsoleError";
        public const string STR_Failures = "Failures";
        public const string STR_Warnings = "Warnings";

        /// <summary>
        /// Created on first use by GetSharedStringBuilder and kept in this static field afterwards.
        /// </summary>
        private static SharedStringBuilderManager _Manager = null;

        /// <summary>
        /// Depth-first search for test by reference identity. The stack holds the path from the
        /// root to the node being examined: each child is pushed before recursing and popped when
        /// its subtree fails. On success the stack holds exactly the chain from root to test.
        /// </summary>
        private static bool FindTest(Stack<TestData> stackParents, TestData test)
        {
            TestData item = stackParents.Peek();
            if ((object)item == (object)test)
                return true;

            if (item.Children == null)
                return false;

            foreach(TestData child in item.Children)
            {
                stackParents.Push(child);

                if (FindTest(stackParents, test))
                    return true;

                stackParents.Pop();
            }

            return false;
        }

        /// <summary>
        /// Yields test first, then each ancestor, ending with root, by popping the path FindTest
        /// leaves on the stack; it yields nothing when test is not under root. For root R with
        /// child F and test T under F, the stack ends as R,F,T and yields T, F, R. As an iterator,
        /// it runs the search only when enumeration starts.
        /// </summary>
        public static IEnumerable<TestData> GetParents(TestData root, TestData test)
        {
            Stack<TestData> stackParents = new Stack<TestData>();
            stackParents.Push(root);

            if (!FindTest(stackParents, test))
                yield break;

            while(stackParents.Count > 0)
            {
                TestData item = stackParents.Pop();
                yield return item;
            }
        }

        /// <summary>
        /// Collects the Category metadata values of the test and its ancestors, nearest first,
        /// keeping the first occurrence of each value; the list is empty when test is not found
        /// under root.
        /// </summary>
        public static List<string> GetCategories(TestData test, TestData root)
        {
            List<string> categories = new List<string>();
            foreach(TestData testData in GetParents(root, test))
            {
                IList<string> values = testData.Metadata["Category"];
                if (values == null)
                    continue;

                if (values.Count <= 0)
                    continue;

                foreach(string s in values)
                {
                    if (!categories.Contains(s))
                        categories.Add(s);
                }
            }

            return categories;
        }

        /// <summary>
        /// Returns null for a missing or non-test-case node, and also when building throws, after
        /// passing the exception to the listener if there is one.
        /// </summary>
        public static NativeTestMethod GetNativeTestMethod(TestData test, IUnitTestExecuteListener listener, TestData root)
        {
            if (test == null)
                return null;

            if (!test.IsTestCase)
                return null;

            try
            {
                if (string.IsNullOrEmpty(GetFullName(test)))
                    return null;

                CodeReference reference = test.CodeReference;
                // Backticks in generic type names become apostrophes, e.g. Fixture`1 becomes
                // Fixture'1, the same form GetFullName produces.
                NativeTestMethod testMethod =
                    new NativeTestMethod(string.IsNullOrEmpty(reference.TypeName)
                                             ? string.Empty
                                             : reference.TypeName.Replace("`", "'"), reference.MemberName);

                // The Gallio test Id becomes the native key that TestFilter compares against
                // descriptor Ids.
                testMethod.NativeKey = GetNativeKey(test);
                SetParametersTypes(testMethod, test);

                IEnumerable<string> categories = GetCategories(test, root);
                if (categories != null)
                    testMethod.Categories = categories;

                return testMethod;
            }
            catch(Exception exception)
            {
                if(listener != null)
                    listener.LogException(exception);
                return null;
            }
        }

        /// <summary>
        /// Resolves the fixture type through the types cache and adds it on first lookup; names
        /// that do not resolve are not cached and are looked up again on each call. A static test
        /// factory method sets ForceDinamic and takes the test name as its description, while a
        /// dynamic factory only sets the description; the static check runs first.
        /// </summary>
        public static void SetProperties(NativeTestMethod testMethod, TestData testData, Assembly assembly,
            ref Dictionary<string, Type> types)
        {
            if (testMethod == null || testData == null)
                return;

            CodeReference reference = testData.CodeReference;
            if (assembly == null)
                return;

            string typeName = reference.TypeName;
            
            if (string.IsNullOrEmpty(typeName))
                return;

            if (types == null)
                types = new Dictionary<string, Type>();

            Type type;
            if(!types.TryGetValue(typeName, out type))
            {
                type = GetTypeByName(typeName, assembly);
                if (type == null)
                    return;

                types.Add(typeName, type);
            }

            string methodName = reference.MemberName;
            if(HasAttr(type, methodName, "MbUnit.Framework.StaticTestFactoryAttribute"))
            {
                testMethod.ForceDinamic = true;
                testMethod.Description = testData.Name;
                return;
            }

            if(HasAttr(type, methodName, "MbUnit.Framework.DynamicTestFactoryAttribute"))
            {
                testMethod.Description = testData.Name;
                return;
            }
        }

        public static string GetNativeKey(TestData test)
        {
            if (test == null)
                return null;

            return test.Id;
        }

        /// <summary>
        /// Records each parameter's full value type name in order. With no parameters, or if any
        /// parameter's code element is not a slot, it returns without setting ParametersTypes at
        /// all.
        /// </summary>
        private static void SetParametersTypes(NativeTestMethod testMethod, TestData test)
        {
            if (testMethod == null)
                return;

            if (test == null)
                return;

            if (test.Parameters.Count <= 0)
                return;

            List<string> list = new List<string>();

            for (int i = 0; i < test.Parameters.Count; i++)
            {
                ISlotInfo slotInfo = test.Parameters[i].CodeElement as ISlotInfo;
                if (slotInfo == null)
                    return;

                string fullName = slotInfo.ValueType.FullName;
                list.Add(fullName);
            }

            testMethod.ParametersTypes = list.ToArray();
        }

        public static void SetParameters(NativeTestMethod testMethod, TestStepEventArgs e)
        {
            string[] parameters = GetParameters(testMethod, e.TestStepRun);
            if(parameters != null)
                testMethod.Parameters = parameters;
        }

        /// <summary>
        /// Returns the argument texts only when the method has stored parameter types and the step
        /// name yields exactly that many values, otherwise null. With two types and a step named
        /// Fixture.Add(1,2) it returns 1 and 2, while Fixture.Add(1) gives null.
        /// </summary>
        public static string[] GetParameters(NativeTestMethod testMethod, TestStepRun step)
        {
            if (testMethod == null)
                return null;

            if (testMethod.ParametersTypes == null)
                return null;

            if (step == null)
                return null;

            int numParameters = testMethod.ParametersTypes.Length;

            if (numParameters == 0)
                return null;

            string[] text = GetParameters(step);
            if (text == null)
                return null;

            if (text.Length != numParameters)
                return null; ;

            return text;
        }

        public static string[] GetParameters(TestStepRun step)
        {
            if (step == null)
                return null;

            if (step.Step == null)
                return null;

            // Takes the span from the first opening parenthesis to the last closing one,
            // inclusive, so parentheses inside arguments stay in it; Fix.M(a,(b)) gives (a,(b)),
            // which later parses to a and (b).
            string text = step.Step.FullName;

            int pos1 = text.IndexOf("(");

            if (pos1 < 0)
                return null;

            int pos2 = text.LastIndexOf(")");
            if (pos2 < 0)
                return null;

            if (pos1 >= pos2)
                return null;

            string parametersString = text.Substring(pos1, pos2 - pos1 + 1);
            if (string.IsNullOrEmpty(parametersString))
                return null;

            string[] parameters;
            if (!SeparateParams(ref parametersString, out parameters))
                return null;

            return parameters;
        }

        public static string GetFullName(TestData test)
        {
            if (test == null)
                return null;

            CodeReference reference = test.CodeReference;

            return GetFullName(reference);
        }

        /// <summary>
        /// Joins the type and member names with a dot after turning backticks into apostrophes; a
        /// missing type name still leaves the dot, as in .Method.
        /// </summary>
        public static string GetFullName(CodeReference codeReference)
        {
            string s = string.IsNullOrEmpty(codeReference.TypeName)
                            ? string.Empty
                            : codeReference.TypeName.Replace("`", "'");

            return string.Format("{0}.{1}", s, codeReference.MemberName);
        }

        /// <summary>
        /// Returns the body text of the first stream with the given name, or null when the step,
        /// its log, the stream or its body is missing.
        /// </summary>
        public static string GetStreamContent(TestStepRun step, string streamName)
        {
            StructuredStream stream = GetStream(step, streamName);
            if (stream == null)
                return null;

            if (stream.Body != null)
                return stream.Body.ToString();

            return null;
        }

        /// <summary>
        /// Joins every stream except console output, console error and failures as the name, a
        /// colon, a newline and the body, with one newline between entries and trailing line breaks
        /// trimmed. The result is an empty string, not null, when every stream is skipped or has no
        /// body.
        /// </summary>
        public static string GetStreamsContent(TestStepRun step)
        {
            if (step == null || step.TestLog == null || step.TestLog.Streams.Count == 0)
                return null;

            string text = "";
            foreach(StructuredStream stream in step.TestLog.Streams)
            {
                if (stream.Name == STR_ConsoleOutput)
                    continue;
                if (stream.Name == STR_ConsoleError)
                    continue;
                if (stream.Name == STR_Failures)
                    continue;

                if (stream.Body == null)
                    continue;

                if(!string.IsNullOrEmpty(text))
                    text += "\n";

                text = text + stream.Name + ":\n" + stream.Body.ToString();
            }

            return text.TrimEnd(new char[] {'\n', '\r'});
        }

        public static StructuredStream GetStream(TestStepRun step, string streamName)
        {
            if (step == null)
                return null;

            if (step.TestLog == null)
                return null;

            if (string.IsNullOrEmpty(streamName))
                return null;

            foreach(StructuredStream stream in step.TestLog.Streams)
            {
                if (stream.Name == streamName)
                    return stream;
            }

            return null;
        }

        /// <summary>
        /// Inconclusive results are reported as failures; any status not listed here maps to
        /// Unknown.
        /// </summary>
        public static TestStatus GetTestStatus(Gallio.Model.TestStatus status)
        {
            switch(status)
            {
                case Gallio.Model.TestStatus.Passed:
                    return TestStatus.Passed;
                case Gallio.Model.TestStatus.Skipped:
                    return TestStatus.Skipped;
                case Gallio.Model.TestStatus.Inconclusive:
                case Gallio.Model.TestStatus.Failed:
                    return TestStatus.Failed;
                default:
                    return TestStatus.Unknown;
            }
        }

        private static SharedStringBuilder GetSharedStringBuilder()
        {
            if (_Manager == null)
                _Manager = new SharedStringBuilderManager();
            return _Manager.Request();
        }

        /// <summary>
        /// Splits on commas that lie outside quoted strings and bracketed arrays, then trims each
        /// token. A token counts as quoted or as an array only when its first character after the
        /// previous comma is a quote or an opening bracket. A quote preceded by a backslash does
        /// not close a string, and a closing bracket inside a quoted array element does not end the
        /// array. For example 1,"a,b",[2,"]"] gives 1, "a,b" and [2,"]"]. An empty input yields one
        /// empty token.
        /// </summary>
        public static string[] ParseCSV(string commaSeparatedString)
        {
            StringCollection sc = new StringCollection();
            SharedStringBuilder ssb = GetSharedStringBuilder();
            bool inString = false;
            bool inArray = false;
            bool inArrayString = false;

            for (int pos = 0; pos < commaSeparatedString.Length; pos++)
            {
                if ((ssb.Length == 0) && (commaSeparatedString[pos] == '\"'))
                {
                    ssb.Append(commaSeparatedString[pos]);
                    inString = true;
                }
                else if ((ssb.Length == 0) && (commaSeparatedString[pos] == '['))
                {
                    ssb.Append(commaSeparatedString[pos]);
                    inArray = true;
                }
                else if (inString == true)
                {
                    if ((commaSeparatedString[pos] == '\"') && (commaSeparatedString[pos - 1] != '\\'))
                        inString = false;
                    ssb.Append(commaSeparatedString[pos]);
                }
                else if (inArray == true)
                {
                    char c = commaSeparatedString[pos];
                    if (inArrayString)
                    {
                        if ((c == '\"') && (commaSeparatedString[pos - 1] != '\\'))
                        {
                            inArrayString = false;
                            ssb.Append(commaSeparatedString[pos]);
                        }
                        else
                        {
                            ssb.Append(commaSeparatedString[pos]);
                        }
                    }
                    else
                    { 
                        if (c == '\"')
                            inArrayString = true;
                        if (c == ']')
                            inArray = false;
                        ssb.Append(commaSeparatedString[pos]);
                    }
                }
                else if (commaSeparatedString[pos] == ',')
                {
                    // Tokens split on commas are trimmed, and so is the final token.
                    string s1 = ssb.ToString().Trim();
                    sc.Add(s1);
                    ssb.Length = 0;
                }
                else
                {
                    ssb.Append(commaSeparatedString[pos]);
                }
            }

            sc.Add(ssb.ToString().Trim());

            string[] returnArray = new string[sc.Count];
            sc.CopyTo(returnArray, 0);
            return returnArray;
        }

        /// <summary>
        /// Splits the parenthesised argument list off text and parses it with ParseCSV. When there
        /// is no argument list, it returns false and parameters is ParseCSV of an empty string, a
        /// single empty token.
        /// </summary>
        public static bool SeparateParams(ref string text, out string[] parameters)
        {
            string parametersString;
            bool returnValue = SeparateParams(ref text, out parametersString);

            parameters = ParseCSV(parametersString);
            return returnValue;
        }

        /// <summary>
        /// Succeeds only when text contains '(' and ends with ')'. Then parameters gets what lies
        /// between the first '(' and the final ')', and text is cut back to what precedes that '('.
        /// For Add(1,2), text becomes Add and parameters becomes 1,2. Otherwise text is unchanged
        /// and parameters is empty.
        /// </summary>
        public static bool SeparateParams(ref string text, out string parameters)
        {
            int pos1 = text.IndexOf("(");
            if (pos1 > -1 && text.EndsWith(")"))
            {
                parameters = text.Substring(pos1 + 1);
                parameters = parameters.Substring(0, parameters.Length - 1);

                text = text.Substring(0, pos1);

                return true;
            }
            else
            {
                parameters = string.Empty;
                return false;
            }
        }

        /// <summary>
        /// Cuts failures at the first occurrence of stack and trims the line breaks left before it.
        /// Empty inputs or an absent stack leave failures unchanged, and any exception is
        /// swallowed.
        /// </summary>
        public static void RemoveStackTrace(ref string failures, string stack)
        {
            try
            {
                if (string.IsNullOrEmpty(failures))
                    return;

                if (string.IsNullOrEmpty(stack))
                    return;

                int pos = failures.IndexOf(stack);
                if (pos < 0)
                    return;

                failures = failures.Remove(pos);
                failures = failures.TrimEnd(new char[] { '\n', '\r' });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Always returns a visitor: an empty one when the stream, its body or its contents are
        /// missing, otherwise one that each top-level tag has accepted in order.
        /// </summary>
        public static DXTagVisitorImpl VisitStream(TestStepRun step, string streamName)
        {
            StructuredStream stream = GetStream(step, streamName);
            if (stream == null)
                return new DXTagVisitorImpl();

            if (stream.Body == null)
                return new DXTagVisitorImpl();

            if (stream.Body.Contents == null || stream.Body.Contents.Count == 0)
                return new DXTagVisitorImpl();

            DXTagVisitorImpl returnValue = new DXTagVisitorImpl();
            foreach(Tag tag in stream.Body.Contents)
            {
                tag.Accept(returnValue);
            }

            return returnValue;
        }

        /// <summary>
        /// Looks the name up without throwing, so an unknown type gives null.
        /// </summary>
        public static Type GetTypeByName(string typeNmae, Assembly assembly)
        {
            if (assembly == null)
                return null;

            if (string.IsNullOrEmpty(typeNmae))
                return null;

            return assembly.GetType(typeNmae, false);
        }

        /// <summary>
        /// True when the public method found by name on the fixture type directly carries an
        /// attribute whose full type name equals one of the given names; attributes are not
        /// searched through inheritance.
        /// </summary>
        public static bool HasAttr(Type fixtureType, string methodName, params string[] attrFullNames)
        {
            if (fixtureType == null)
                return false;

            if (string.IsNullOrEmpty(methodName))
                return false;

            if (attrFullNames == null || attrFullNames.Length == 0)
                return false;

            MethodInfo mi = fixtureType.GetMethod(methodName);
            if (mi == null)
                return false;

            object[] atributes = mi.GetCustomAttributes(false);
            if (atributes == null)
                return false;

            if (atributes.Length <= 0)
                return false;

            foreach(object o in atributes)
            {
                string attrName = o.GetType().FullName;

                foreach(string s in attrFullNames)
                {
                    if (string.Compare(s, attrName) == 0)
                        return true;
                }
            }

            return false;
        }
    }
}
