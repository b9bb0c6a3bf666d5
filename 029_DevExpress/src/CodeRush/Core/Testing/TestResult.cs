/*
 * Records the outcome of one test, or of a tree of sub-results, and renders it as a text report. A
 * leaf holds its own status, message, exception details and parameter values. A node with children
 * ignores its own status and derives one from the children through GetStatus, and step counting
 * and SetChanged likewise recurse down to the leaves. GetOutputMessage walks the tree to build an
 * indented report of failures and ignored results, rewriting each stack trace line through
 * SplitStackLine into a "file(line, 0) : Class.Method(params)" form.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Collections;

namespace DevExpress.CodeRush.Core.Testing
{
	[Serializable]
    public class TestResult
    {
        /// <summary>
        /// The result's own status. The Status getter returns it only while there are no children,
        /// so a value set on a parent stays hidden until its children are gone.
        /// </summary>
        private TestStatus _Status;
        private string _Message;
        private string _ExceptionMessage;
        private string _StackTrace;
        private string _Source;
        private string _TargetSiteName;
        private string _ModuleName;
        /// <summary>
        /// String forms of the test's arguments, or null when there were none; ToString and the
        /// report header show them as "(a, b)".
        /// </summary>
        private string[] _Parameters;
        private List<TestResult> _Children;
        /// <summary>
        /// Built on the first SplitStackLine call and reused by every later call.
        /// </summary>
        private static Regex _StackLineRegex;

        public double Duration
        {
            get;
            set;
        }

        public TestResult(TestStatus status)
			: this(status, string.Empty) { }

        public TestResult(TestStatus status, string message)
			: this(status, message, null) { }

        public TestResult(TestStatus testStatus, Exception ex)
			: this(testStatus, ex.Message, ex) { Duration = Double.NaN; }

        public TestResult(TestStatus status, string message, Exception exception)
        {
            this._Status = status;
            this._Message = message;
            if (exception == null)
				return;
            SetExceptionFields(exception);
        }

        /// <summary>
        /// Joins the parameters into one parenthesised list, e.g. ["1", "null"] gives "(1, null)".
        /// It returns an empty string when there are no parameters.
        /// </summary>
        private string GetParametersString()
        {
            string result = string.Empty;
            if (Parameters == null || Parameters.Length == 0)
                return result;
            result += "(";
            for (int i = 0; i < Parameters.Length; ++i)
            {
                result += Parameters[i];
                result += (i != Parameters.Length - 1 ? ", " : ")");
            }
            return result;
        }

        /// <summary>
        /// Recursively clones each child, so the copy shares no child objects with the original. A
        /// null list stays null.
        /// </summary>
        private List<TestResult> CloneChildren()
        {
            if (_Children == null)
                return null;
            List<TestResult> result = new List<TestResult>();
            foreach (TestResult tr in this._Children)
            {
                TestResult child = tr.Clone();
                result.Add(child);
            }
            return result;
        }

        private string FormatStackTraceForOutput()
        {
            if (string.IsNullOrEmpty(StackTrace))
                return string.Empty;
            // Splits on both the platform newline and a bare "\n" and drops empty pieces, so
            // traces with either line ending yield one entry per frame.
            string[] lines = StackTrace.Split(new string[] { Environment.NewLine, "\n" }, StringSplitOptions.RemoveEmptyEntries);
            StringBuilder builder = new StringBuilder();
            foreach (string line in lines)
                FormatStackLineForOutput(builder, line);
            return builder.ToString();
        }

        private void FormatStackLineForOutput(StringBuilder builder, string line)
        {
            if (builder == null || string.IsNullOrEmpty(line))
                return;
            string fullClassName;
            string methodName;
            string parameters;
            string file;
            string lineNumber;
            SplitStackLine(line, out fullClassName, out methodName, out parameters, out file, out lineNumber);
            // Frames that don't match the pattern, or carry no file part, give an empty file and
            // are left out of the output entirely.
            if (string.IsNullOrEmpty(file))
                return;
            // Emits a "file(line, 0) : Class.Method(params)" line with a fixed column of 0.
            builder.AppendFormat("{0}({1}, 0) : {2}.{3}({4})\r\n", file, lineNumber, fullClassName, methodName, parameters);
        }

        /// <summary>
        /// Removes empty lines and the leading whitespace of each line, then indents every line by
        /// two spaces per level. For example, with tabCount 1 the text "  a\n\n b" becomes "  a"
        /// and "  b" joined by the platform newline.
        /// </summary>
        private string GetTabedString(string source, int tabCount)
        {
            string spaces = new string(' ', tabCount * 2);
            string[] lines = source.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < lines.Length; ++i)
            {
                string line = lines[i];
                while (line.Length > 0 && char.IsWhiteSpace(line[0]))
                    line = line.Remove(0, 1);
                lines[i] = spaces + line;
            }
            return string.Join(Environment.NewLine, lines);
        }

        private string GetOutputMessage(string testName, int tabCount)
        {
            // Results that passed or are still pending report nothing, and neither do their
            // children. For a parent this test uses the status derived from its children.
            if (this.Status == TestStatus.Passed || this.Status == TestStatus.PassedWithChanges || this.Status == TestStatus.Pending)
                return string.Empty;
            string spaces = new string(' ', tabCount * 2);
            StringBuilder result = new StringBuilder();
            string hasResult = (this.Status == TestStatus.Ignored) ? "been ignored:" : "failed:";
            string parameters = GetParametersString();
            // The header line is indented at the current level, while the message, exception and
            // stack trace below it sit one level deeper. Without a test name the header shows only
            // the parameter list, and with neither it is left out.
            if (!string.IsNullOrEmpty(testName))
                result.AppendFormat("{3}{0}{1} has {2}\r\n", testName, parameters, hasResult, spaces);
            else if (!string.IsNullOrEmpty(parameters))
                result.AppendFormat("{2}{0} has {1}\r\n", parameters, hasResult, spaces);
            if (!string.IsNullOrEmpty(this.Message))
                result.AppendFormat("{0}\r\n", GetTabedString(this.Message, tabCount + 1));
            if (AssertResult != null)
            {
                // A null expected or actual value prints as <null> and an empty one as <empty>, so
                // the two cases can be told apart. These lines are not indented.
                result.AppendFormat("Expected: {0}\r\n", AssertResult.ValueExpected == null ? "<null>" : AssertResult.ValueExpected == string.Empty ? "<empty>" : AssertResult.ValueExpected);
                result.AppendFormat(" But was: {0}\r\n", AssertResult.ValueActual == null ? "<null>" : AssertResult.ValueActual == string.Empty ? "<empty>" : AssertResult.ValueActual);
                if (!string.IsNullOrEmpty(AssertResult.Message))
                    result.AppendLine(AssertResult.Message.Trim());
            }
            if (!string.IsNullOrEmpty(ExceptionMessage))
                result.AppendFormat("{0}\r\n", GetTabedString(ExceptionMessage, tabCount + 1));
            if (!string.IsNullOrEmpty(StackTrace))
                result.AppendFormat("{0}\r\n", GetTabedString(FormatStackTraceForOutput(), tabCount + 1));
            if (Children != null)
                foreach (TestResult res in Children)
                    result.Append(res.GetOutputMessage(testName, tabCount + 1));
            return result.ToString();
        }

        public void SetExceptionFields(Exception ex)
        {
            string targetSiteName = string.Empty;
            string moduleName = string.Empty;
            // TargetSite can be null, for example when the exception was never thrown; in that
            // case the target site and module names stay empty.
            MethodBase method = ex.TargetSite;
            if (method != null)
            {
                targetSiteName = method.Name;
                Module module = method.Module;
                if (module != null)
                    moduleName = module.Name;
            }
            string message = ex.GetType().FullName;
            // The exception text follows the type name on a new line, unless it equals the result
            // message, which would only repeat it.
            if (!string.IsNullOrEmpty(ex.Message) && ex.Message != this._Message)
                message += "\n" + ex.Message;
            SetExceptionFields(message, ex.StackTrace, ex.Source, targetSiteName, moduleName);
        }
        public void SetExceptionFields(string message, string stackTrace, string source, string targetSiteName, string moduleName)
        {
            this._ExceptionMessage = message;
            this._StackTrace = stackTrace;
            this._Source = source;
            this._TargetSiteName = targetSiteName;
            this._ModuleName = moduleName;
        }

        public TestResult Clone()
        {
            TestResult result = new TestResult(_Status);
            result._Message = _Message;
            result._ExceptionMessage = _ExceptionMessage;
            result._StackTrace = _StackTrace;
            result._Source = _Source;
            result._TargetSiteName = _TargetSiteName;
            result._ModuleName = _ModuleName;
            // Both objects share the same parameter array, since only the reference is assigned.
            result._Parameters = _Parameters;
            result._Children = CloneChildren();
            result.Duration = this.Duration;
            if (AssertResult != null)
                result.AssertResult = AssertResult.Clone();
            return result;
        }
        public void SetStackTrace(string stack)
        {
            this._StackTrace = stack;
        }
        public void SetParameters(object[] parametes)
        {
            // Both null and zero-length input store null, so ToString falls back to the status
            // name.
            if (parametes == null || parametes.Length == 0)
            {
                this._Parameters = null;
                return;
            }
            this._Parameters = new string[parametes.Length];
            for (int i = 0; i < parametes.Length; ++i)
            {
                // A null argument is recorded as the text "null" rather than calling ToString on
                // it.
                if (parametes[i] == null)
                {
                    this._Parameters[i] = "null";
                    continue;
                }
                this._Parameters[i] = parametes[i].ToString();
            }
        }

        public override string ToString()
        {
            // Shows the parameter list when there is one, and otherwise the status name.
            return (this.Parameters == null) ? Status.ToString() : GetParametersString();
        }

        public string GetOutputMessage(string testName)
        {
            string result = GetOutputMessage(testName, 0);
            // A trailing newline is added only to a non-empty report, so results that have nothing
            // to report add no blank lines.
            if (!string.IsNullOrEmpty(result))
                result += Environment.NewLine;
            return result;
        }

        public string Message
        {
            get
            {
                return _Message;
            }
        }

        public static void SplitStackLine(string line, out string fullClassName, out string methodName, out string parameters, out string file, out string lineNumber)
        {
            fullClassName = string.Empty;
            methodName = string.Empty;
            parameters = string.Empty;
            file = string.Empty;
            lineNumber = string.Empty;
            Stopwatch sw = Stopwatch.StartNew();
            if (_StackLineRegex == null)
            {
                _StackLineRegex = new Regex(@"([^\s]{1,10}\s)(?<fullClassName>.+)(\.)(?<methodName>[^\.]*)(\()(?<parameters>[^\)]*)(\))((\s[^\s]{1,10}\s)(?<fileName>.+)(:[^\s]{1,10} )(?<lineNumber>[\d]*))?", RegexOptions.Singleline);
            }
            Match match = _StackLineRegex.Match(line);
            // If the line doesn't match, every out value stays an empty string.
            if (!match.Success)
                return;
            fullClassName = match.Result("${fullClassName}");
            methodName = match.Result("${methodName}");
            parameters = match.Result("${parameters}");
            file = match.Result("${fileName}");
            lineNumber = match.Result("${lineNumber}");
            sw.Stop();
        }
        public void AddChild(TestResult child)
        {
            if (child == null)
                return;
            if (_Children == null)
                _Children = new List<TestResult>();
            // Duplicates are detected with Contains. Because this class doesn't override Equals,
            // adding the same instance twice keeps only one entry.
            if (_Children.Contains(child))
                return;
            _Children.Add(child);
        }
        public void AddChildren(IEnumerable<TestResult> children)
        {
            if (children == null)
                return;
            foreach (TestResult child in children)
                this.AddChild(child);
        }
        /// <summary>
        /// Counts only the leaves whose status shares a bit with key; a parent's own status is
        /// never counted. For example, a parent with a Failure leaf and a Passed leaf gives 1 for
        /// key Failure.
        /// </summary>
        public int GetStepsCount(TestStatus key)
        {
            if (Children == null || Children.Length == 0)
                return (this.Status & key) == 0 ? 0 : 1;
            int count = 0;
            foreach (TestResult child in Children)
                count += child.GetStepsCount(key);
            return count;
        }
        public void GetStepsCounts(TestStatus[] keys, int[] counts)
        {
            // Mismatched or missing arrays are ignored silently. Counts are added to the values
            // already in the array, so the caller must start from zero.
            if (keys == null || keys.Length == 0 || counts == null || counts.Length != keys.Length)
                return;
            if (Children == null || Children.Length == 0)
            {
                TestStatus status = Status;
                for (int i = 0; i < keys.Length; ++i)
                    if ((keys[i] & status) != 0)
                        ++counts[i];
                return;
            }
            foreach (TestResult child in Children)
                child.GetStepsCounts(keys, counts);
        }

        public void SetChanged()
        {
            if (Children == null || Children.Length == 0)
            {
                // Only leaves change: a failure becomes FailedWithChanges and a pass becomes
                // PassedWithChanges. Ignored and pending leaves keep their status.
                if (_Status == TestStatus.Failure || _Status == TestStatus.FailedWithChanges)
                {
                    _Status = TestStatus.FailedWithChanges;
                    return;
                }
                if (_Status == TestStatus.Passed || _Status == TestStatus.PassedWithChanges)
                {
                    _Status = TestStatus.PassedWithChanges;
                    return;
                }
            }
            else
            {
                foreach (TestResult child in Children)
                {
                    child.SetChanged();
                }
            }
        }

        /// <summary>
        /// The first Failure or FailedWithChanges found is returned at once. Otherwise Pending
        /// ranks above Ignored, then PassedWithChanges, then Passed, so [Passed, Ignored,
        /// PassedWithChanges] gives Ignored. A null or empty sequence counts as Pending. Statuses
        /// not named in the switch set no flag.
        /// </summary>
        public static TestStatus GetStatus(IEnumerable<TestResult> results)
        {
            if (results == null)
                return TestStatus.Pending;
            bool hasIgnored = false;
            bool hasChanged = false;
            bool hasPending = false;
            bool isEmpty = true;
            foreach (TestResult result in results)
            {
                isEmpty = false;
                switch (result.Status)
                {
                    case TestStatus.Failure:
                    case TestStatus.FailedWithChanges:
                        return result.Status;
                    case TestStatus.Ignored:
                        hasIgnored = true;
                        break;
                    case TestStatus.PassedWithChanges:
                        hasChanged = true;
                        break;
                    case TestStatus.Pending:
                        hasPending = true;
                        break;
                }
            }
            if (isEmpty)
                return TestStatus.Pending;
            if (!hasPending)
            {
                if (!hasIgnored)
                {
                    if (!hasChanged)
                        return TestStatus.Passed;
                    return TestStatus.PassedWithChanges;
                }
                return TestStatus.Ignored;
            }
            return TestStatus.Pending;
        }

        public string ExceptionMessage
        {
            get
            {
                return _ExceptionMessage;
            }
        }

        public string ModuleName
        {
            get
            {
                return _ModuleName;
            }
        }

        public string Source
        {
            get
            {
                return _Source;
            }
        }

        public TestStatus Status
        {
            get
            {
                if (_Children == null || _Children.Count == 0)
                    return _Status;
                return TestResult.GetStatus(_Children);
            }
            // Writes the stored status even when there are children, where it has no effect on the
            // value read back.
            set
            {
                _Status = value;
            }
        }

        public AssertResult AssertResult
        {
            get;
            set;
        }

        public string StackTrace
        {
            get
            {
                return _StackTrace;
            }
        }

        public string TargetSiteName
        {
            get
            {
                return _TargetSiteName;
            }
        }
        public string[] Parameters
        {
            get
            {
                return _Parameters;
            }
        }

        /// <summary>
        /// Returns a new array on each access, so changing it doesn't alter the stored children.
        /// Use AddChild to add a child.
        /// </summary>
        public TestResult[] Children
        {
            get
            {
                return _Children == null ? null : _Children.ToArray();
            }
        }
    }
}
