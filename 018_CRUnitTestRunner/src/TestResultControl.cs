/*
 * Builds a WPF control that shows one unit test result: an expected/actual comparison with the
 * differing parts of the actual value in red, the assertion message, the exception message and a
 * smaller stack trace, all tinted from the CodeRush hint message color. The constructor passes
 * each piece to a SetText overload, which collapses any text block that gets no content. Expected
 * and actual values come from the structured assertion result when there is one. Otherwise they
 * are parsed from the raw message by three regexes tried in turn. ColorExpectedAndWas reuses that
 * parsing to emit HTML instead of inlines.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Testing;
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Linq;
using System.Text;
using System.Web;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Diagnostics;

namespace CR_UnitTestRunner {
    /// <summary>
    /// Interaction logic for TestResultControl.xaml
    /// </summary>
    public partial class TestResultControl : UserControl, IComponentConnector {
        /// <summary>
        /// These regexes are created on first use in GetExpectedAndWasText and reused after that.
        /// </summary>
        private static Regex _Regex1;
        private static Regex _Regex2;
        private static Regex _RegexMS;

        public TestResultControl() {
            InitializeComponent();
        }

        public TestResultControl(TestResult result)
            : this() {
            var colors = CodeRush.Hints.Appearance.Messages.Foreground;
            var mediaColor = new SolidColorBrush(Color.FromArgb(colors.A, colors.R, colors.G, colors.B));

            txtComparisson.Foreground = mediaColor;
            txtMessage.Foreground = mediaColor;
            txtException.Foreground = mediaColor;

            // The border and the stack trace use the same color at alpha 30 and 190, so they
            // appear fainter than the message text.
            border.BorderBrush = new SolidColorBrush(Color.FromArgb(30, colors.R, colors.G, colors.B));

            txtStackTrace.Foreground = new SolidColorBrush(Color.FromArgb(190, colors.R, colors.G, colors.B));

            SetText(txtComparisson, FormatComparisson(result));
            SetText(txtMessage, result.AssertResult != null ? CodeRush.StrUtil.RemoveLastLineTerminator(result.AssertResult.Message) : string.Empty);
            SetText(txtException, result.ExceptionMessage);
            SetText(txtStackTrace, result.StackTrace);
            
            // The stack trace is still visible only if SetText found non-empty text, so an empty
            // trace keeps its size.
            if (txtStackTrace.Visibility == Visibility.Visible)
                txtStackTrace.FontSize -= 2;
        }

        /// <summary>
        /// FormatComparisson is an iterator, so its parsing runs here during enumeration. A
        /// sequence that yields nothing collapses the block, while a null sequence leaves it
        /// unchanged.
        /// </summary>
        void SetText(TextBlock textBlock, IEnumerable<Inline> inlines) {
            if (inlines == null)
                return;

            bool isAssigned = false;
            foreach (var inline in inlines) {
                isAssigned = true;
                SetText(textBlock, inline);
            }

            if (isAssigned == false)
                textBlock.Visibility = Visibility.Collapsed;
        }

        void SetText(TextBlock textBlock, Inline inline) {
            if (textBlock == null || inline == null)
                return;

            textBlock.Inlines.Add(inline);
        }

        void SetText(TextBlock textBlock, string text) {
            if (String.IsNullOrEmpty(text)) {
                textBlock.Visibility = Visibility.Collapsed;
                return;
            }

            textBlock.Text = text;
        }

        /// <summary>
        /// Yields "Expected: …", a line break, " But was: " and then the diff runs of the actual
        /// value. If the message cannot be parsed, it yields the whole message as one plain run.
        /// </summary>
        IEnumerable<Inline> FormatComparisson(TestResult testResult) {
			if (testResult == null)
                yield break;

			string expected;
			string was;

			if (testResult.AssertResult != null) {
				expected = testResult.AssertResult.ValueExpected;
				was = testResult.AssertResult.ValueActual;
            }
            else {
                string message = testResult.Message;
				if (String.IsNullOrEmpty(message))
                    yield break;

				bool success = GetExpectedAndWasText(message, out expected, out was);
                if (success == false) {
                    yield return new Run(message);
                    yield break;
                }
            }


            // Surrounding quotes are stripped before diffing, so they are neither shown nor
            // compared.
            expected = RemoveQuotes(expected);
			was = RemoveQuotes(was);

            List<Inline> result = new List<Inline>();
            CompareExpectedAndWas(expected, was,
                (text) => {
                    result.Add(new Run(text));
                },
                (text) => {
                    Run run = new Run(text);
                    run.Foreground = new SolidColorBrush(Colors.Red);
                    result.Add(run);
                });

            yield return new Run("Expected: " + expected);
            yield return new LineBreak();
            yield return new Run(" But was: ");

            foreach (var inline in result)
                yield return inline;
        }

		/// <summary>
		/// Strips one pair of quotes only when both ends are quotes. For example, "\"ab\"" becomes
		/// "ab", while a lone "\"" is returned unchanged.
		/// </summary>
		internal static string RemoveQuotes(string text) {
			if (text.Length > 1 && text[0] == '"' && text[text.Length - 1] == '"')
				text = text.Substring(1, text.Length - 2);
			return text;
		}

		internal static bool GetExpectedAndWasText(string message, out string expected, out string was) {
			// Removes two characters, which is the length of a "\r\n" terminator.
			if (message.EndsWith(Environment.NewLine))
				message = message.Remove(message.Length - 2);

			expected = String.Empty;
			was = String.Empty;

			// Matches forms like "Expected: 5\r\n  But was:  6", giving expected "5" and was "6".
			// Any text before "Expected" goes to the message group, and was stops at the end of
			// its line.
			if (_Regex1 == null)
				_Regex1 = new Regex(@"((?<message>[\s\S]*)Expected[^:]*:\s*(?<expected>[\s\S]*)\r\n[\s\S]*was[^:]*:\s*(?<was>[^\n^\r]*))", RegexOptions.IgnoreCase);

			Match match = _Regex1.Match(message);
			if (match == null || match.Success == false) {

				// Fallback for the single-line form "Expected:<5>. Actual:<6>.".
				if (_RegexMS == null)
					_RegexMS = new Regex(@"(Expected[^:]*:\<(?<expected>[\s\S]*)>. Actual[^:]*:\<(?<was>[\s\S]*)>.)", RegexOptions.IgnoreCase);

				match = _RegexMS.Match(message);
				if(match == null || match.Success == false) {

					// Last fallback: "Expected: x" on one line, then a later "actual" label
					// followed by exactly three whitespace characters and the value.
					if (_Regex2 == null)
						_Regex2 = new Regex(@"(Expected[^:]*:\s(?<expected>[\s\S]*)\r\n[\s\S]*actual[^:]*:\s{3}(?<was>[\s\S]*))", RegexOptions.IgnoreCase);

					match = _Regex2.Match(message);
					if (match == null || match.Success == false) 
						return false;
				}
			}

			// Turns literal backslash-r-backslash-n sequences in the captured text into real
			// newlines.
			expected = match.Result("${expected}").Replace(@"\r\n", Environment.NewLine);
			was = match.Result("${was}").Replace(@"\r\n", Environment.NewLine);

			// A match with an empty group still reports failure, so callers show the raw message
			// instead.
			return !String.IsNullOrEmpty(expected) && !String.IsNullOrEmpty(was);
		}

		/// <summary>
		/// Walks only the actual string and compares position i with expected[i], with no
		/// alignment. For expected "abcd" and was "axcdz", it emits equal "a", changed "x", equal
		/// "cd" and changed "z". Extra expected characters are ignored. If the first characters
		/// differ, equalText receives an empty string. An empty actual string produces no calls.
		/// </summary>
		internal static void CompareExpectedAndWas(string expected, string was, Action<string> equalText, Action<string> changedText) {
			var builder = new StringBuilder();
			bool isEqual = true;
			for (int i = 0; i < was.Length; i++) {
				if (isEqual) {
					bool charEquals = i <= expected.Length - 1 && expected[i] == was[i];
					if (charEquals == false) {
						isEqual = false;
						equalText(builder.ToString());
						builder = new StringBuilder();
					}
				}

				// Switches back to equal as soon as the characters at the same index match again.
				if (isEqual == false && i < expected.Length && expected[i] == was[i]) {
					isEqual = true;

					changedText(builder.ToString());
					builder = new StringBuilder();
				}

				builder.Append(was[i]);
			}
			if (builder.Length > 0) {
				if (isEqual == false)
					changedText(builder.ToString());
				else
					equalText(builder.ToString());
			}
		}
		
        /// <summary>
        /// Returns HTML for the comparison and sets textMessage to the assertion message when there
        /// is an AssertResult. If parsing fails, it returns the raw message unencoded, and
        /// textMessage stays empty.
        /// </summary>
        internal static string ColorExpectedAndWas(TestResult testResult, out string textMessage, string color) {
            textMessage = string.Empty;
            if (testResult == null) 
                return string.Empty;

            string valueExpected, valueActual;
            if (testResult.AssertResult != null) {
                valueExpected = testResult.AssertResult.ValueExpected;
                valueActual = testResult.AssertResult.ValueActual;
                textMessage = testResult.AssertResult.Message;
            }
            else {
                // Collapses doubled line feeds so the parsing regexes see single line breaks.
                string message = testResult.Message.Replace("\n\n", "\n");
                bool success = GetExpectedAndWasText(message, out valueExpected, out valueActual);
                if (success == false) {
                    return message;
                }
            }


            // Encoding first makes markup characters in the values show up as literal text in the
            // HTML.
            valueExpected = HttpUtility.HtmlEncode(valueExpected);
            valueActual = HttpUtility.HtmlEncode(valueActual);

            StringBuilder stringBuilder = new StringBuilder();
            using (StringWriter w = new StringWriter(stringBuilder)) {
                using (System.Web.UI.HtmlTextWriter writer = new System.Web.UI.HtmlTextWriter(w)) {
                    ResultFormatting formatter = new ResultFormatting(writer, color);
                    formatter.Generate(valueExpected, valueActual);
                }
            }

            // The builder is read only after both writers are disposed, so all written output is
            // in it.
            return stringBuilder.ToString();
        }
    }
}
