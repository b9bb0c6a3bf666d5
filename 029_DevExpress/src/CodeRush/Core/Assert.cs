using System;
using System.Text;
using System.Diagnostics.CodeAnalysis;

namespace DevExpress.CodeRush.Core
{
    #region Assert Class (Modeled on NUnit.Framework.Assert class)
    /// <summary>
    /// A set of assertion methods useful for writing tests.
    /// </summary>
    public sealed class Assert
    {
        private Assert()
        {
        }

        private static string TestName
        {
            get
            {
                // When no test is running, the name is an empty string, and messages then end with
                // "at " followed by nothing.
                StringBuilder sb = new StringBuilder();

                if ((CodeRush.Test.RunningTest != null))
                {
                    TestInfo ti = CodeRush.Test.RunningTest;
                    // RunningTest is read twice. The null check on the local guards against it
                    // being cleared between the two reads.
                    if (ti != null)
                    {
                        sb.Append(ti.Method.ToString());
                        sb.Append(" at ");
                        sb.Append(ti.Target.ToString());
                    }
                }

                return sb.ToString();
            }
        }

        private static string GetFormattedMessage(string value, string expectedValue)
        {
            // The actual and expected values are passed to the report in reversed order compared
            // with this method's parameters.
            string assertReport = ComparisonReportHelper.GetHTMLReport(expectedValue, value, true);

            // When the HTML report is empty or null, this falls back to the plain Expected/But-was
            // text.
            if(CodeRush.StrUtil.IsNullOrEmpty(assertReport))
                return GetMessage(value, expectedValue);

            return string.Format("{0}\r\n\r\nat {1}", assertReport, TestName);
        }

        private static string GetMessage(object value, object expectedValue)
        {
            return string.Format("Expected:\r\n\r\n{0}\r\n\r\nBut was:\r\n\r\n{1}\r\n\r\nat {2}", expectedValue, value, TestName);
        }

        private static string GetMessage(string value, string expectedValue, ResultFormatOptions formatOptions)
        {
            // Whitespace rendering is applied before any HTML formatting, so the HTML report
            // compares the already rendered text.
            if((formatOptions & ResultFormatOptions.ShowWhitespace) == ResultFormatOptions.ShowWhitespace)
            {
                // Tabs are rendered using the editor tab size of the active language, so the same
                // strings can produce different messages under different settings.
                int tabStop = CodeRush.VSSettings.TextEditor[CodeRush.Language.Active].TabSize;

                // Null values skip the line splitting and pass through unchanged into the message.
                if(value != null)
                {
                    string[] valueLines = CodeRush.StrUtil.SplitLines(value);
                    CodeRush.StrUtil.ShowWhitespace(valueLines, tabStop);
                    value = CodeRush.StrUtil.JoinLines(valueLines);
                }

                if(expectedValue != null)
                {
                    string[] expectedValueLines = CodeRush.StrUtil.SplitLines(expectedValue);
                    CodeRush.StrUtil.ShowWhitespace(expectedValueLines, tabStop);
                    expectedValue = CodeRush.StrUtil.JoinLines(expectedValueLines);
                }
            }

            // The ShowWhitespace and HtmlFormatting flags combine: either, both or neither may be
            // set.
            if((formatOptions & ResultFormatOptions.HtmlFormatting) == ResultFormatOptions.HtmlFormatting)
                return GetFormattedMessage(value, expectedValue);

            return GetMessage(value, expectedValue);
        }

        /// <summary>
        /// Asserts that an expression <i>is-true</i>.
        /// </summary>
        /// <param name="expression">Test assertion</param>
        /// <exception cref="TestException">Assert does not succeed.</exception>
        public static void IsTrue(bool expression)
        {
            // The default message is built eagerly, even when the assertion passes, and that reads
            // the running test on every call.
            IsTrue(expression, string.Format("Assertion failed at {0}", TestName));
        }

        /// <summary>
        /// Asserts that an expression <i>is-true</i>.
        /// </summary>
        /// <param name="expression">Test assertion</param>
        /// <param name="message">Message to display in event of failure</param>
        /// <exception cref="TestException">Assert does not succeed.</exception>
        public static void IsTrue(bool expression, string message)
        {
            if (!expression)
                Fail(message);
        }

        /// <summary>
        /// Asserts that an expression <i>is-true</i>.
        /// </summary>
        /// <param name="expression">Test assertion</param>
        /// <param name="format">Message to display in event of failure</param>
        /// <param name="args">Arguments used in Format</param>
        public static void IsTrue(bool expression, string format, params object[] args)
        {
            // string.Format runs before the check, so a malformed format string throws
            // FormatException even when the expression is true.
            IsTrue(expression, string.Format(format, args));
        }

        /// <summary>
        /// Asserts that an expression <i>is-false</i>.
        /// </summary>
        /// <param name="expression">Test assertion</param>
        /// <exception cref="TestException">Assert does not succeed.</exception>
        public static void IsFalse(bool expression)
        {
            IsFalse(expression, string.Format("Assertion failed at {0}", TestName));
        }

        /// <summary>
        /// Asserts that an expression <i>is-false</i>.
        /// </summary>
        /// <param name="expression">Test assertion</param>
        /// <param name="message">Message to display in event of failure</param>
        /// <exception cref="TestException">Assert does not succeed.</exception>
        public static void IsFalse(bool expression, string message)
        {
            IsTrue(!expression, message);
        }

        /// <summary>
        /// Asserts that an expression <i>is-false</i>.
        /// </summary>
        /// <param name="expression">Test assertion</param>
        /// <param name="format">Message to display in event of failure</param>
        /// <param name="args">Arguments used in Format</param>
        public static void IsFalse(bool expression, string format, params object[] args)
        {
            IsTrue(!expression, string.Format(format, args));
        }

        /// <summary>
        /// Asserts that an object <i>is-not-null</i>.
        /// </summary>
        /// <param name="obj">Test assertion</param>
        /// <exception cref="TestException">Assert does not succeed.</exception>
        public static void IsNotNull(object obj)
        {
            IsNotNull(obj, string.Format("Expected not null, but was null at {0}", TestName));
        }

        /// <summary>
        /// Asserts that an object <i>is-not-null</i>.
        /// </summary>
        /// <param name="obj">Test assertion</param>
        /// <param name="message">Message to display in event of failure</param>
        /// <exception cref="TestException">Assert does not succeed.</exception>
        public static void IsNotNull(object obj, string message)
        {
            IsTrue(obj != null, message);
        }

        /// <summary>
        /// Asserts that an object <i>is-not-null</i>.
        /// </summary>
        /// <param name="obj">Test assertion</param>
        /// <param name="format">Message to display in event of failure</param>
        /// <param name="args">Arguments used in Format</param>
        public static void IsNotNull(object obj, string format, params object[] args)
        {
            IsNotNull(obj, string.Format(format, args));
        }

        /// <summary>
        /// Asserts that an object <i>is-null</i>.
        /// </summary>
        /// <param name="obj">Test assertion</param>
        /// <exception cref="TestException">Assert does not succeed.</exception>
        public static void IsNull(object obj)
        {
            IsNull(obj, string.Format("Expected null, but was not null at {0}", TestName));
        }

        /// <summary>
        /// Asserts that an object <i>is-null</i>.
        /// </summary>
        /// <param name="obj">Test assertion</param>
        /// <param name="message">Message to display in event of failure</param>
        /// <exception cref="TestException">Assert does not succeed.</exception>
        public static void IsNull(object obj, string message)
        {
            IsTrue(obj == null, message);
        }

        /// <summary>
        /// Asserts that an object <i>is-null</i>.
        /// </summary>
        /// <param name="obj">Test assertion</param>
        /// <param name="format">Message to display in event of failure</param>
        /// <param name="args">Arguments used in Format</param>
        public static void IsNull(object obj, string format, params object[] args)
        {
            IsNull(obj, string.Format(format, args));
        }

        /// <summary>
        /// Asserts that an object <i>is-equal-to</i> another object.
        /// </summary>
        /// <param name="value">Test assertion</param>
        /// <param name="expectedValue">Value that the test assertion should equal</param>
        /// <exception cref="TestException">Assert does not succeed.</exception>
        public static void AreEqual(object value, object expectedValue)
        {
            // The failure message is built on every call, including when the assertion passes.
            AreEqual(value, expectedValue, GetMessage(value, expectedValue));
        }

        /// <summary>
        /// Asserts that an object <i>is-equal-to</i> another object.
        /// </summary>
        /// <param name="value">Test assertion</param>
        /// <param name="expectedValue">Value that the test assertion should equal</param>
        /// <param name="formatOptions">Options controlling how <paramref name="value"/> and <paramref name="expectedValue"/> are formatted in the failure message</param>
        /// <exception cref="TestException">Assert does not succeed.</exception>
        public static void AreEqual(string value, string expectedValue, ResultFormatOptions formatOptions)
        {
            // The formatted message, including any HTML diff, is computed before equality is
            // checked.
            AreEqual(value, expectedValue, GetMessage(value, expectedValue, formatOptions));
        }

        /// <summary>
        /// Asserts that an object <i>is-equal-to</i> another object.
        /// </summary>
        /// <param name="value">Test assertion</param>
        /// <param name="expectedValue">Value that the test assertion should equal</param>
        /// <param name="message">Message to display in event of failure</param>
        /// <exception cref="TestException">Assert does not succeed.</exception>
        public static void AreEqual(object value, object expectedValue, string message)
        {
            // object.Equals treats two nulls as equal and a single null as unequal, then defers to
            // value.Equals, so boxed numbers of different types are never equal.
            IsTrue(object.Equals(value, expectedValue), message);
        }

        /// <summary>
        /// Asserts that an object <i>is-equal-to</i> another object.
        /// </summary>
        /// <param name="value">Test assertion</param>
        /// <param name="expectedValue">Value that the test assertion should equal</param>
        /// <param name="format">Message to display in event of failure</param>
        /// <param name="args">Arguments used in Format</param>
        public static void AreEqual(object value, object expectedValue, string format, params object[] args)
        {
            AreEqual(value, expectedValue, string.Format(format, args));
        }

        /// <summary>
        /// Asserts that an object <i>is-not-equal-to</i> another object.
        /// </summary>
        /// <param name="value">Test assertion</param>
        /// <param name="expectedValue">Value that the test assertion should not equal</param>
        /// <exception cref="TestException">Assert does not succeed.</exception>
        public static void AreNotEqual(object value, object expectedValue)
        {
            AreNotEqual(value, expectedValue, string.Format("{0} equals to {1} at {2}", value, expectedValue, TestName));
        }

        /// <summary>
        /// Asserts that an object <i>is-not-equal-to</i> another object.
        /// </summary>
        /// <param name="value">Test assertion</param>
        /// <param name="expectedValue">Value that the test assertion should not equal</param>
        /// <param name="message">Message to display in event of failure</param>
        /// <exception cref="TestException">Assert does not succeed.</exception>
        public static void AreNotEqual(object value, object expectedValue, string message)
        {
            // This is the exact inverse of AreEqual's test, so two nulls make this assertion fail.
            IsFalse(object.Equals(value, expectedValue), message);
        }

        /// <summary>
        /// Asserts that an object <i>is-not-equal-to</i> another object.
        /// </summary>
        /// <param name="value">Test assertion</param>
        /// <param name="expectedValue">Value that the test assertion should not equal</param>
        /// <param name="format">Message to display in event of failure</param>
        /// <param name="args">Arguments to be used in formatting message</param>
        /// <exception cref="TestException">Assert does not succeed.</exception>
        public static void AreNotEqual(object value, object expectedValue, string format, params object[] args)
        {
            AreNotEqual(value, expectedValue, string.Format(format, args));
        }

        /// <summary>
        /// Throws an <see cref="TestException"/> with no message.
        /// </summary>
        public static void Fail()
        {
            Fail(string.Format("{0} has failed.", TestName));
        }

        /// <summary>
        /// Throws an <see cref="TestException"/> with the message that is passed in.
        /// </summary>
        /// <param name="message">The message to display in event of failure</param>
        public static void Fail(string message)
        {
            // Every failure path in this class ends here, so a failed assertion always surfaces as
            // a TestException.
            throw new TestException(message);
        }

        /// <summary>
        /// Throws an <see cref="TestException"/> with the message that is passed in.
        /// </summary>
        /// <param name="format">The message to display in event of failure</param>
        /// <param name="args">Arguments used in Format</param>
        public static void Fail(string format, params object[] args)
        {
            Fail(string.Format(format, args));
        }
    }
    #endregion
}
