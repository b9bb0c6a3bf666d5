/*
 * Builds an HTML report of test results in a temporary file. ClearResults writes a styled header
 * using the option colours, and MakeTestResults or AppendTestResults then add one table per test
 * method. Each result is filtered by status and given a title. The message, the exception text and
 * a stack trace split into namespace, type and method parts follow it. Child results are nested
 * recursively as list items, with per-status icons saved as temporary PNG files. The status filter
 * and icon paths are cached until ClearResults or CleanUp, and CleanUp deletes the report and icon
 * files.
 */
using System;
using System.Text;
using System.Drawing;
using System.Web;
using System.IO;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Collections.Generic;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Testing;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Messages;
using System.Drawing.Imaging;


namespace CR_UnitTestRunner
{
	/// <summary>
	/// The report path survives ClearResults calls; a new temporary path is chosen only at
	/// construction or after CleanUp has set it to null.
	/// </summary>
	public class DetailsReportHelper
	{
#region template

		/// <summary>
		/// Header written by ClearResults, with %BGCOLOR% and %LINKCOLOR% replaced by option
		/// colours; body and html are left open, so appended tables follow inside the body.
		/// </summary>
		private const string STR_InitFile =
@"
<html>
  <style type=""text/css"">
    pre, font {
      padding: 0px;
      margin: 0px;
    }
    font {
      font-family: Arial;
      font-size: 12;
    }
    a:link, a:visited, a:active, a:hover {
      color: %LINKCOLOR%;
      text-decoration: none;
      font-weight: bold;
      font-family:Arial;
    }
    a.linkstyle:link, a.linkstyle:visited, a.linkstyle:active, a.linkstyle:hover
    {
      color:inherit;
    }
    a.linkstyle:hover
    {
      color:inherit;
    	text-decoration: underline;
    }
    font.titlestyle
    {
      font-size: 15;
    }
  </style>
  <body bgcolor=""%BGCOLOR%"">
";

		/// <summary>
		/// {0} is the parameter type, {1} the parameter name, and {2} and {3} are their colours.
		/// </summary>
		private const string STR_ParametersFormat = "<font color=\"{2}\">{0}</font> <font color=\"{3}\">{1}</font>";
		/// <summary>
		/// {0} is the method name in bold, {1} the already formatted parameter list, {2} the method
		/// colour and {3} the parentheses colour.
		/// </summary>
		private const string STR_MethodFormat = "<font color=\"{2}\"><b>{0}</b></font><font color=\"{3}\">(</font>{1}<font color=\"{3}\">)</font>";
		/// <summary>
		/// The href joins file path and line with '*', {2} is the displayed file name and {3} the
		/// colour of the word 'in'.
		/// </summary>
		private const string STR_LinkToFileFormat = "<font color=\"{3}\"> in </font><a class=\"linkstyle\" style=\"font-size: 12;\" href=\"{0}*{1}\">{2}</a>";
		/// <summary>
		/// Uses the same file*line href; {3} receives the %COLOR% marker, which the status title
		/// methods later replace with the status colour.
		/// </summary>
		private const string STR_LinkToElementFormat = "<a class=\"linkstyle\" style=\"color: {3}; font-size: 15;\" href=\"{0}*{1}\">{2}</a>";
		/// <summary>
		/// {0} is the namespace with coloured dots, {1} the type, {2} the method HTML, and {3} to
		/// {5} the dot, namespace and type colours.
		/// </summary>
		private const string STR_LineFormat = "<font color=\"{3}\"><font color=\"{4}\">{0}</font>.<font color=\"{5}\">{1}</font>.</font>{2}";
		/// <summary>
		/// Extra style for a child list item, making the bullet the status icon saved as a local
		/// file.
		/// </summary>
		private const string STR_ListStyleImage = "list-style-image: url('file:///{0}');";
		/// <summary>
		/// {0} is the child's HTML and {1} the optional list-style-image from GetImage.
		/// </summary>
		private const string STR_LiStyle = "<li style=\"border-style: dotted; border-width: 1px; margin: 8px 0px 0px 0px; {1}\">{0}</li>";
		/// <summary>
		/// {0} is the status colour, {1} the test name and {2} a phrase such as 'has failed'.
		/// </summary>
		private const string STR_ResultTitle = "<font color=\"{0}\" style=\"font-size: 14;\"><b>{1} {2}</b></font>";

		/// <summary>
		/// Marker that GetLinkToElement places in the test link; each title method swaps it for its
		/// own status colour.
		/// </summary>
		private const string STR_ColorReplacer = "%COLOR%";
#endregion template
		/// <summary>
		/// Temporary .html path; it is null after CleanUp, so the next ClearResults picks a new
		/// one.
		/// </summary>
		private string _HtmlResultFile;
		private TestRunnerWindowOptions _Options;
		/// <summary>
		/// Built lazily from the Details show options and reset by ClearResults, so changed options
		/// take effect on the next report.
		/// </summary>
		private TestStatusFilter _StatusFilter;
		/// <summary>
		/// Saved icon file per status, so each status image is written to disk once until
		/// CleanUpImages.
		/// </summary>
		private Dictionary<TestStatus, string> _Images;
		/// <summary>
		/// Created on first use in SplitStackLine and reused for every later frame.
		/// </summary>
		private Regex _SplitStackLineRegex;

		#region c-tor

		/// <summary>
		/// Calls ClearResults at once, so the report file exists with its header as soon as the
		/// helper is built; the colour lookups need options to be non-null.
		/// </summary>
		public DetailsReportHelper(TestRunnerWindowOptions options)
		{
			_Options = options;

			ClearResults();
		}

		#endregion

		private static Encoding GetHtmlResultFileEncoding()
		{
			// UTF-16 is used for the initial write and for every append, so the whole file has one
			// encoding.
			return Encoding.Unicode;
		}

		/// <summary>
		/// Renders every top-level result of the test as a table row with the same linked name,
		/// then optionally re-indents the whole text.
		/// </summary>
		private String GetHtmlFormattedResult(TestMethod test)
		{
			StringBuilder builder = new StringBuilder();
			foreach (TestResult testResult in test.TestResults)
				GetHtmlFormattedResult(builder, testResult, GetLinkToElement(test), 0);
			return FormatHtml(builder.ToString());
		}

		/// <summary>
		/// Pretty-prints only when NeedFormat is set. Before each opening tag other than br it
		/// starts a new line and indents two spaces per depth level; each closing tag lowers the
		/// depth. Example: '&lt;tr&gt;&lt;td&gt;x&lt;/td&gt;&lt;/tr&gt;' gives '&lt;tr&gt;' at
		/// depth 3 (six spaces), then a new line with '&lt;td&gt;' at depth 4, and
		/// 'x&lt;/td&gt;&lt;/tr&gt;' stays on that line.
		/// </summary>
		private string FormatHtml(string htmlText)
		{
			if (string.IsNullOrEmpty(htmlText))
				return htmlText;

			if (!NeedFormat)
				return htmlText;

			StringBuilder builder = new StringBuilder();

			int Indent = 2;
			for(int ch = 0; ch < htmlText.Length; ch++)
			{
				if (htmlText[ch] == '<')
				{
					int ind = htmlText.IndexOfAny(new char[] { '>', ' ' }, ch);
					// The tag name runs up to the first space or '>', so '<br>' leaves the depth
					// unchanged and starts no new line.
					if (htmlText.Substring(ch + 1, ind - ch - 1) != "br")
						if (htmlText[ch + 1] == '/')
							Indent--;
						else
						{
							Indent++;
							if (builder.Length > 0)
								builder.Append(Environment.NewLine);
							for (int i = 0; i < Indent; i++)
								builder.Append("  ");
						}
				}
				builder.Append(htmlText[ch]);
			}
			return builder.ToString();
		}

		/// <summary>
		/// Appends one result; at dipLevel 0 it is wrapped in a table row. A result rejected by the
		/// status filter is dropped together with all its children. Otherwise the title comes
		/// first, then the message, exception text and stack trace, then the children at dipLevel +
		/// 1.
		/// </summary>
		private void GetHtmlFormattedResult(StringBuilder builder, TestResult testResult, string testName, int dipLevel)
		{
			if (testResult == null)
				return;

			if (!StatusFilter.Match(testResult))
				return;

			if (dipLevel == 0)
				builder.Append("<tr><td nowrap>");

			string fullTestName = testName;
			string[] parameters = testResult.Parameters;
			// Example: name Add with parameters 1 and 2 becomes 'Add(1, 2)'.
			if (parameters != null)
				fullTestName += string.Format("({0})", string.Join(", ", parameters));

			// Each title method checks the status itself, so these three calls append at most one
			// title.
			AddIgnoredTitle(builder, testResult, fullTestName);
			AddFailedTitle(builder, testResult, fullTestName);
			AddPassedTitle(builder, testResult, fullTestName);

			AppendMessage(builder, testResult);

			if (!string.IsNullOrEmpty(testResult.ExceptionMessage))
				builder.AppendFormat("<pre><font color=\"{1}\">{0}</font></pre>", HttpUtility.HtmlEncode(testResult.ExceptionMessage), TextColor);

			GetHtmlStackTrace(builder, testResult.StackTrace);

			if (testResult.Children != null && testResult.Children.Length > 0)
				builder.Append(GetChildrenHtmlFormattedResult(testResult, testName, dipLevel));

			if (dipLevel == 0)
				builder.Append("</td></tr>");
		}

		/// <summary>
		/// Skipped when there is neither a message nor an assert result. Otherwise the message,
		/// with expected and actual parts coloured by ComparisonColor, is written in bold, and any
		/// separate expected text follows in its own block.
		/// </summary>
		private void AppendMessage(StringBuilder builder, TestResult testResult)
		{
			if (string.IsNullOrEmpty(testResult.Message) && testResult.AssertResult == null)
				return;

			string expected;
			string message = TestResultControl.ColorExpectedAndWas(testResult, out expected, ComparisonColor);
			builder.AppendFormat("<br><pre style = \"color: {1}\"><b>{0}</b></pre>", message, TextColor);
			if (!string.IsNullOrEmpty(expected))
				builder.AppendFormat("<pre><font color=\"{1}\">{0}</font></pre>", expected, TextColor);
		}

		private void AddFailedTitle(StringBuilder builder, TestResult testResult, string formattedTestName)
		{
			if (testResult == null)
				return;
			if (testResult.Status != TestStatus.Failed)
				return;
			// Replacing the marker inside the element link makes the linked name take the title's
			// colour.
			formattedTestName = formattedTestName.Replace(STR_ColorReplacer, ErrorColor);
			builder.AppendFormat(STR_ResultTitle, ErrorColor, formattedTestName, "has failed");
		}

		private void AddPassedTitle(StringBuilder builder, TestResult testResult, String formattedTestName)
		{
			if (testResult == null)
				return;
			if (testResult.Status != TestStatus.Passed)
				return;
			formattedTestName = formattedTestName.Replace(STR_ColorReplacer, PassedColor);
			builder.AppendFormat(STR_ResultTitle, PassedColor, formattedTestName, "has passed");
		}

		private void AddIgnoredTitle(StringBuilder builder, TestResult testResult, String formattedTestName)
		{
			if (testResult == null)
				return;
			if (testResult.Status != TestStatus.Ignored)
				return;
			formattedTestName = formattedTestName.Replace(STR_ColorReplacer, IgnoreColor);
			builder.AppendFormat(STR_ResultTitle, IgnoreColor, formattedTestName, "has been ignored");
		}

		/// <summary>
		/// Returns list-style-image CSS for the result's status icon, saving the 16x16 icon as a
		/// PNG on the first request per status. It returns an empty string when saving fails;
		/// nothing is cached then, so the next call tries again.
		/// </summary>
		private string GetImage(TestResult testResult)
		{
			if (testResult == null)
				return string.Empty;
			if (_Images == null)
				_Images = new Dictionary<TestStatus, string>();

			string file;
			if (_Images.TryGetValue(testResult.Status, out file))
				return string.Format(STR_ListStyleImage, file);

			Image image = DevExpress.CodeRush.StructuralParser.SharedImages.Images16x16.Images[ImagesHelper.GetIndex(testResult.Status)];

			using (Bitmap bitmap = new Bitmap(image))
				file = SaveImage(bitmap);
			if (string.IsNullOrEmpty(file))
				return string.Empty;

			_Images[testResult.Status] = file;
			return string.Format(STR_ListStyleImage, file);
		}

		/// <summary>
		/// Each child is rendered into its own builder, so a child hidden by the filter adds no
		/// list item. If no child survives, the result is an empty string and no empty &lt;ul&gt;
		/// is written.
		/// </summary>
		private string GetChildrenHtmlFormattedResult(TestResult testResult, string testName, int dipLevel)
		{
			string liItems = "";
			for (int i = 0; i < testResult.Children.Length; i++)
			{
				TestResult childTestResult = testResult.Children[i];
				StringBuilder childTestResults = new StringBuilder();
				GetHtmlFormattedResult(childTestResults, childTestResult, testName, dipLevel + 1);
				if (childTestResults.Length> 0)
					liItems += string.Format(STR_LiStyle, childTestResults.ToString(), GetImage(childTestResult));
			}
			return string.IsNullOrEmpty(liItems)
				? string.Empty
				: string.Format("<ul>{0}</ul>", liItems);
		}

		/// <summary>
		/// Dynamic tests and tests without a method file get a plain HTML-encoded name. Others get
		/// a link to the line of the name, coloured by the %COLOR% marker.
		/// </summary>
		private string GetLinkToElement(TestMethod test)
		{
			if (test == null)
				return "";
			return test is TestMethodDynamic || test.MethodFile == null
				? HttpUtility.HtmlEncode(test.Name)
				: string.Format(STR_LinkToElementFormat, test.MethodFile, test.NameRange.Top.Line, HttpUtility.HtmlEncode(test.Name), STR_ColorReplacer);
		}

		private Color GetLiBackgroundColor(int dipLevel)
		{
			Color color = GetBackgroundColor();
			return CodeRush.Color.Blend(Color.Blue, color, (byte)(dipLevel * 100 / 8));
		}

		/// <summary>
		/// Splits on CRLF or LF and drops empty lines. The frames are then shown grouped by type
		/// when DetailsInTreeView is set, or one per line otherwise.
		/// </summary>
		private void GetHtmlStackTrace(StringBuilder builder, string stack)
		{
			if (string.IsNullOrEmpty(stack))
				return;

			string[] stackLines = stack.Split(new string[] { Environment.NewLine, "\n" }, StringSplitOptions.RemoveEmptyEntries);
			if (Options.DetailsInTreeView)
				GetHtmlTreeStackLines(builder, stackLines);
			else
				foreach (string st in stackLines)
					GetHtmlLineStackLine(builder, st.Trim());
		}

		/// <summary>
		/// Frames that SplitStackLine rejects are skipped; each dot in the namespace is wrapped in
		/// the dot colour.
		/// </summary>
		private void GetHtmlLineStackLine(StringBuilder builder, string stack)
		{
			string namespaceName;
			string typeName;
			string methodHtmlFormated;
			if(!SplitStackLine(stack, out namespaceName, out typeName, out methodHtmlFormated))
				return;
			builder.AppendFormat(STR_LineFormat,
				namespaceName.Replace(".", string.Format("<font color=\"{0}\">.</font>", DotColor)), typeName, methodHtmlFormated,
				DotColor, NamespaceColor, TypeColor);
		}

		/// <summary>
		/// Fills three parallel arrays with one entry per frame that SplitStackLine accepts, so
		/// index i in each refers to the same frame; null input gives three empty arrays.
		/// </summary>
		private void GetSeparatedStackLines(string[] stackLines, out string[] namespaces, out string[] types, out string[] members)
		{
			namespaces = new string[0];
			types = new string[0];
			members = new string[0];
			if (stackLines == null)
				return;
			List<string> nsList = new List<string>();
			List<string> typesList = new List<string>();
			List<string> membersList = new List<string>();

			foreach (string st in stackLines)
			{
				string nsName;
				string tpName;
				string mbName;
				if (SplitStackLine(st, out nsName, out tpName, out mbName))
				{
					nsList.Add(nsName);
					typesList.Add(tpName);
					membersList.Add(mbName);
				}
			}

			namespaces = nsList.ToArray();
			types = typesList.ToArray();
			members = membersList.ToArray();
		}

		/// <summary>
		/// Groups consecutive frames that share namespace and type under one heading, listing each
		/// method indented below it. A frame with an empty type produces an ellipsis line instead.
		/// Example: frames parsed as N.T, N.T and N.U give heading N.T with two methods, then a
		/// spacer row and heading N.U with one method.
		/// </summary>
		private void GetHtmlTreeStackLines(StringBuilder builder, string[] stackLines)
		{
			string[] namespaceNames;
			string[] typeNames;
			string[] methodHtmlFormateds;
			GetSeparatedStackLines(stackLines, out namespaceNames, out typeNames, out methodHtmlFormateds);

			int size = namespaceNames.Length;
			if(size == 0)
				return;
			builder.Append("<table cellspacing=\"0\" cellpading=\"0\"><tr><td height=6></td></tr><tr><td nowrap>");
			string cuNameOld = string.Empty;
			string ctNameOld = string.Empty;

			for(int i = 0; i < size; i++)
			{
				string ctName = typeNames[i];
				string cuName = namespaceNames[i];
				string meth = methodHtmlFormateds[i];
				if(string.IsNullOrEmpty(ctName) || string.IsNullOrEmpty(meth))
				{
					builder.Append("&middot;&middot;&middot;<br>");
					continue;
				}
				// The previous names start empty, so the first valid frame always opens a heading;
				// the row break and spacer are added only when i is not 0.
				if (cuNameOld != cuName || ctNameOld != ctName)
				{
					cuNameOld = cuName;
					ctNameOld = ctName;
					if(i != 0)
						builder.Append("</td></tr><tr><td height=6></td></tr><tr><td nowrap>");
					builder.AppendFormat("<font color=\"{0}\">{1}</font>" +
						"<font color=\"{2}\">.</font><font color=\"{3}\">{4}</font><br>",
						NamespaceColor, cuName.Replace(".", string.Format("<font color=\"{0}\">.</font>", DotColor)),
						DotColor, TypeColor, ctName);
				}
				builder.AppendFormat("&nbsp;&nbsp;&nbsp;&nbsp;{0}", meth);
			}
			builder.Append("</td></tr></table>");
		}

		/// <summary>
		/// Parses the line with TestResult.SplitStackLine and builds the method HTML from coloured
		/// parameter types and names, the bold method name and, when a file is known, an 'in file'
		/// link to the file and line. The parsed name is split at its last dot into namespace and
		/// type; with no dot both stay empty. Returns false for an empty line, or for a frame
		/// without a file when ShowStackOnlyIfFileExists is set.
		/// </summary>
		private bool SplitStackLine(string stack, out string @namespace, out string type, out string methodHtmlFormated)
		{
			@namespace = string.Empty;
			type = string.Empty;
			methodHtmlFormated = string.Empty;
			if(string.IsNullOrEmpty(stack))
				return false;
			string methodName;
			string methodNameFullName;
			string methodParameters;
			string fileName;
			string sourceLine;
			TestResult.SplitStackLine(stack, out methodName, out methodNameFullName, out methodParameters, out fileName, out sourceLine);
			bool existFileName = !string.IsNullOrEmpty(fileName);
			if (!existFileName && Options.ShowStackOnlyIfFileExists)
				return false;

			if (_SplitStackLineRegex == null)
				_SplitStackLineRegex = new Regex(@"(?<type>[\S]+)\s(?<name>[\S-[,]]+),?");

			Stopwatch watchReg = Stopwatch.StartNew();
			MatchCollection methodParams = _SplitStackLineRegex.Matches(methodParameters);
			int i = 0;
			string methodParametersHtmlFormatted = string.Empty;
			while (i < methodParams.Count)
			{
				methodParametersHtmlFormatted += string.Format(STR_ParametersFormat,
					methodParams[i].Result("${type}"), methodParams[i].Result("${name}"),
					TypeColor, ParameterNameColor);
				i++;
				// The comma goes only between parameters, never after the last one.
				if (i < methodParams.Count)
					methodParametersHtmlFormatted += string.Format("<font color=\"{0}\">, </font>", CommaColor);
			}
			watchReg.Stop();

			string name = methodName;
			// Example: 'NS.Sub.Type' gives namespace 'NS.Sub' and type 'Type'.
			i = name.LastIndexOf('.');
			if (i >= 0)
			{
				type = name.Substring(i + 1);
				@namespace = name.Remove(i);
			}
			methodHtmlFormated = string.Format(STR_MethodFormat, methodNameFullName, methodParametersHtmlFormatted, MemberColor, ParensColor);
			if (existFileName)
				methodHtmlFormated += string.Format(STR_LinkToFileFormat, fileName, sourceLine, Path.GetFileName(fileName), InColor);
			methodHtmlFormated += "<br>";
			return true;
		}

		/// <summary>
		/// Returns an empty string for tests without results; otherwise wraps the rows in a
		/// borderless table followed by a rule in the border colour. An exception while rendering
		/// is logged and yields an empty string.
		/// </summary>
		private string GetTestResults(TestMethod test)
		{
			if (test == null || test.TestResults == null || test.TestResults.Length == 0)
				return string.Empty;
			try
			{
				string results = GetHtmlFormattedResult(test);
				return string.IsNullOrEmpty(results)
					? string.Empty
					: string.Format(@"<table border=""0"">{0}</table><hr size=""1"" color=""{1}"">", results, BorderColor);
			}
			catch(Exception ex)
			{
				Log.SendException(ex);
				return string.Empty;
			}
		}

		private string GetColor(ColorSetting color)
		{
			return ColorTranslator.ToHtml(color.Color);
		}

		private Color GetBackgroundColor()
		{
			return Colors[ColorElement.Background].Color;
		}

		/// <summary>
		/// Reserves a unique temporary name, deletes the empty file that GetTempFileName creates,
		/// and saves to the same name with a .png extension; on any failure it logs and returns
		/// null.
		/// </summary>
		private string SaveImage(Bitmap bitmap)
		{
			try
			{
				string file = Path.GetTempFileName();
				File.Delete(file);
				file = Path.ChangeExtension(file, ".png");
				bitmap.Save(file, ImageFormat.Png);
				return file;
			}
			catch(Exception ex)
			{
				Log.SendException(ex);
			}
			return null;
		}

		/// <summary>
		/// Deletes the file only if it exists; a failure is logged rather than thrown.
		/// </summary>
		private void CleanUpFile(string fileName)
		{
			if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
				try
				{
					File.Delete(fileName);
				}
				catch (Exception ex)
				{
					Log.SendException(ex);
				}
		}

		#region Properties
		/// <summary>
		/// Every colour property reads the options anew, so colour changes apply to the next
		/// rendered text.
		/// </summary>
		private WindowColorSettings Colors { get { return Options.Colors; } }

		private string ErrorColor { get { return GetColor(Colors[ColorElement.Error]); } }
		private string IgnoreColor { get { return GetColor(Colors[ColorElement.Ignore]); } }
		private string PassedColor { get { return GetColor(Colors[ColorElement.Passed]); } }
		private string ComparisonColor { get { return GetColor(Colors[ColorElement.Comparison]); } }

		private string TypeColor { get { return GetColor(Colors[ColorElement.Type]); } }
		private string MemberColor { get { return GetColor(Colors[ColorElement.Member]); } }
		private string NamespaceColor { get { return GetColor(Colors[ColorElement.Namespace]); } }
		private string DotColor { get { return GetColor(Colors[ColorElement.Dot]); } }
		private string CommaColor { get { return GetColor(Colors[ColorElement.Comma]); } }
		private string ParensColor { get { return GetColor(Colors[ColorElement.Parens]); } }
		private string InColor { get { return GetColor(Colors[ColorElement.In]); } }
		private string ParameterNameColor { get { return GetColor(Colors[ColorElement.ParameterName]); } }

		private string LinkColor { get { return GetColor(Colors[ColorElement.Link]); } }
		private string TextColor { get { return GetColor(Colors[ColorElement.Text]); } }
		private string BackgroundColor { get { return ColorTranslator.ToHtml(GetBackgroundColor()); } }
		private string BorderColor { get { return GetColor(Colors[ColorElement.Separator]); } }

		/// <summary>
		/// Built once by combining, as flags, the statuses allowed by the three Details show
		/// options; with none set the mask is zero.
		/// </summary>
		private TestStatusFilter StatusFilter
		{
			get
			{
				if (_StatusFilter != null)
					return _StatusFilter;

				TestStatus matches = 0;
				if (Options.DetailsShowFailed)
					matches |= TestStatus.Failed;
				if(Options.DetailsShowIgnored)
					matches |= TestStatus.Ignored;
				if (Options.DetailsShowPassed)
					matches |= TestStatus.Passed;
				_StatusFilter =  new TestStatusFilter(matches);
				return _StatusFilter;
			}
		}

		/// <summary>
		/// When true, FormatHtml re-indents each test's HTML.
		/// </summary>
		internal bool NeedFormat { get; set; }
		public string HtmlResultFile { get { return _HtmlResultFile; } }
		public TestRunnerWindowOptions Options { get { return _Options; } }
		#endregion

		#region Public methods

		/// <summary>
		/// Restarts the report with a fresh header, then appends the HTML of every test in one
		/// write; a test with no output adds an empty line.
		/// </summary>
		public void MakeTestResults(TestMethodCollection tests)
		{
			ClearResults();
			if (tests == null)
				return;

			StringBuilder builder = new StringBuilder();
			foreach (TestMethod one in tests)
				builder.AppendLine(GetTestResults(one));
			using (StreamWriter writer = new StreamWriter(HtmlResultFile, true, GetHtmlResultFileEncoding()))
				writer.WriteLine(builder.ToString());
		}

		/// <summary>
		/// Appends one test's HTML to the existing report. Returns false and writes nothing when
		/// the test yields no HTML: no results, all results filtered out, or a logged failure.
		/// </summary>
		public bool AppendTestResults(TestMethod test)
		{
			string result = GetTestResults(test);
			if (string.IsNullOrEmpty(result))
				return false;
			using (StreamWriter writer = new StreamWriter(HtmlResultFile, true, GetHtmlResultFileEncoding()))
				writer.WriteLine(result);
			return true;
		}

		/// <summary>
		/// Resets the status filter, picks a temporary .html path if none is set, and overwrites
		/// the file with a header in the current colours. Appends rely on this header, and the
		/// constructor calls it first.
		/// </summary>
		public void ClearResults()
		{
			_StatusFilter = null;

			string fileInit = STR_InitFile.Replace("%BGCOLOR%", BackgroundColor).Replace("%LINKCOLOR%", LinkColor);
			if (string.IsNullOrEmpty(HtmlResultFile))
			{
				string file = Path.GetTempFileName();
				File.Delete(file);
				_HtmlResultFile = Path.ChangeExtension(file, ".html");
			}
			try
			{
				File.WriteAllText(HtmlResultFile, fileInit, GetHtmlResultFileEncoding());
			}
			catch
			{
			}
		}

		/// <summary>
		/// Deletes the report and every cached icon file and clears the path, so a later
		/// ClearResults creates a new temporary file.
		/// </summary>
		public void CleanUp()
		{
			CleanUpFile(_HtmlResultFile);
			CleanUpImages();

			_HtmlResultFile = null;
		}

		private void CleanUpImages()
		{
			if (_Images == null)
				return;
			foreach (KeyValuePair<TestStatus, string> pair in _Images)
				CleanUpFile(pair.Value);
			_Images = null;
		}
		#endregion
	}
}
