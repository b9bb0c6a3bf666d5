/*
 * Builds tooltip content for test results: a bold caption made of WPF inlines, plus a list of
 * results rendered as plain text. Results come in through the constructor or AddTestResult, and
 * ToString walks them in insertion order. For each result it writes expected and actual values,
 * the assert message, the exception message and the stack trace. Expected and actual values come
 * from the assert result when there is one, and are otherwise parsed from the message by
 * TestResultControl helpers.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Testing;
using System.Windows.Interop;
using System.Windows.Media;
using Microsoft.VisualStudio.OLE.Interop;
using Color = System.Windows.Media.Color;
using Point = System.Drawing.Point;
using System.Xml.Serialization;

namespace CR_UnitTestRunner
{
    public class ToolTipData
    {
        /// <summary>
        /// Created on the first added result, so both this field and TestResults stay null until
        /// then.
        /// </summary>
        List<TestResult> _TestResults;

        public List<Inline> Caption { get; set; }

        public IEnumerable<TestResult> TestResults { get { return _TestResults; } }

        public ToolTipData(string caption)
        {
            Caption = new List<Inline>();
            Caption.Add(new Run(caption) { FontWeight = FontWeights.Bold });
        }

        public ToolTipData(params Inline[] captions)
        {
            Caption = new List<Inline>();
            foreach (var caption in captions)
            {
                // Changes the caller's own inline objects, making each one bold.
                caption.FontWeight = FontWeights.Bold;
                Caption.Add(caption);
            }
        }

        public ToolTipData(string caption, TestResult result) :
            this(caption)
        {
            AddTestResult(result);
        }

        /// <summary>
        /// Writes "Expected:" and "But was:" lines with quotes stripped. Without an assert result,
        /// an empty message writes nothing and a message that cannot be parsed is written as it
        /// stands.
        /// </summary>
        void FormatComparisson(System.Text.StringBuilder stringBuilder, TestResult testResult)
        {
            if (testResult == null)
                return;
            string expectedText;
            string wasText;
            if (testResult.AssertResult != null)
            {
                expectedText = testResult.AssertResult.ValueExpected;
                wasText = testResult.AssertResult.ValueActual;
            }
            else
            {
                string message = testResult.Message;
                if (string.IsNullOrEmpty(message))
                    return;
                if (!TestResultControl.GetExpectedAndWasText(message, out expectedText, out wasText))
                {
                    stringBuilder.AppendLine(message);
                    return;
                }
            }
            expectedText = TestResultControl.RemoveQuotes(expectedText);
            wasText = TestResultControl.RemoveQuotes(wasText);
            stringBuilder.AppendLine("Expected: " + expectedText);
            stringBuilder.AppendLine("But was: " + wasText);
        }

        public void AddTestResult(TestResult result)
        {
            // Null results are dropped, so the list never holds null.
            if (result == null)
                return;
            if (_TestResults == null)
                _TestResults = new List<TestResult>();
            _TestResults.Add(result);
        }

        public override string ToString()
        {
            // Returns an empty string when no result was ever added.
            if (_TestResults == null)
                return string.Empty;
            var stringBuilder = new System.Text.StringBuilder();
            foreach (TestResult testResult in _TestResults)
            {
                FormatComparisson(stringBuilder, testResult);

                // The message's last line terminator is removed because AppendLine adds its own.
                if (testResult.AssertResult != null)
                    stringBuilder.AppendLine(CodeRush.StrUtil.RemoveLastLineTerminator(testResult.AssertResult.Message));
                if (!string.IsNullOrEmpty(testResult.ExceptionMessage))
                    stringBuilder.AppendLine(testResult.ExceptionMessage);
                if (!string.IsNullOrEmpty(testResult.StackTrace))
                    stringBuilder.AppendLine(testResult.StackTrace);
            }
            return stringBuilder.ToString();
        }

        public static Inline GetColoredText(string text, byte r, byte g, byte b)
        {
            return GetColoredText(text, Color.FromRgb(r, g, b));
        }

        public static Inline GetColoredText(string text, System.Drawing.Color color)
        {
            // Only the red, green and blue channels are passed on, and FromRgb makes the color
            // fully opaque, so an alpha of 128 becomes 255.
            return GetColoredText(text, color.R, color.G, color.B);
        }

        public static Inline GetColoredText(string text, Color color)
        {
            return new Run(text) { Foreground = new SolidColorBrush(color) };
        }
    }
}
