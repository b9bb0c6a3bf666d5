/*
 * Wraps one code issue as a tree node payload: its icon, color, text split around the issue span,
 * tokens, and equality used for node matching. Language ID, range, text pieces, tokens and ref
 * counts are computed on first access and cached per instance. The appearance settings are one
 * static cache, dropped when the IDE theme changes and rebuilt on the next read. Text comes from
 * the line reader given at creation when there is one; otherwise the whole line is read from the
 * file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.TextBuffers;

namespace DevExpress.CodeRush.UserControls {
	using CodeRush = DevExpress.CodeRush.Core.CodeRush;
		public class IssueNodeInfo : INodeInfo {
				const int INT_IconSize = 14;
				/// <summary>
				/// Shared by all instances; null means it is rebuilt on the next IssueAppearance
				/// read.
				/// </summary>
				static IssueAppearanceSettings _IssueAppearance;
				CodeIssue _Issue;
				SourceFile _File;
				LineReaderBase _LineReader;
				/// <summary>
				/// The center holds the issue span on its line; left and right hold the text before
				/// and after it.
				/// </summary>
				string _LeftText = string.Empty, _CenterText = string.Empty, _RightText = string.Empty;
				SourceRange _Range = SourceRange.Empty;
				/// <summary>
				/// Set at the start of CalculateText, so the text is computed once even when that
				/// method returns early.
				/// </summary>
				bool _TextWasCalculated;
				TokenCollection _Tokens = null;
				string _LanguageID;
				Dictionary<string, int> _ChildRefCount;

				/// <summary>
				/// Clearing the cache makes icons and colors be recreated with the new theme the
				/// next time they are read.
				/// </summary>
				static void VSSettings_VSThemeChanged(object sender, EventArgs args) {
						_IssueAppearance = null;
				}

				internal static IssueAppearanceSettings IssueAppearance {
						get {
								if (_IssueAppearance == null) {
										_IssueAppearance = new IssueAppearanceSettings();
								}
								return _IssueAppearance;
						}
				}

				/// <summary>
				/// A static handler, subscribed once for the type rather than once per instance.
				/// </summary>
				static IssueNodeInfo() {
						CodeRush.VSSettings.VSThemeChanged += VSSettings_VSThemeChanged;
				}

				private IssueNodeInfo() { }

				/// <summary>
				/// Returns null only for a null issue; file and line reader may be null.
				/// </summary>
				public static IssueNodeInfo Create(LineReaderBase lineReader, SourceFile file, CodeIssue issue) {
						if (issue == null)
								return null;
						IssueNodeInfo info = new IssueNodeInfo();
						info._File = file;
						info._Issue = issue;
						info._LineReader = lineReader;
						return info;
				}

				/// <summary>
				/// The bitmap is 15x15, but only a 14x14 square is filled and drawn, so the right
				/// column and bottom row are left unpainted.
				/// </summary>
				private static Image CreateImage(CodeIssueType issueType) {
						Bitmap bitmap = new Bitmap(15, 15);
						Color backColor = IssueAppearance.DefaultBackgroundColor;
						using (Graphics g = Graphics.FromImage(bitmap)) {
								using (SolidBrush brush = new SolidBrush(backColor)) {
										g.FillRectangle(brush, new Rectangle(0, 0, INT_IconSize, INT_IconSize));
										CodeRush.Issues.DrawIcon(g, new Rectangle(0, 0, INT_IconSize, INT_IconSize), issueType);
								}
						}
						return bitmap;
				}

				/// <summary>
				/// Leaves _Range empty when there is no issue or its range is empty, so the Range
				/// getter tries again on each read.
				/// </summary>
				private void CalculateRange() {
						if (_Issue == null || _Issue.Range.IsEmpty)
								return;
						_Range = _Issue.Range;
				}

				/// <summary>
				/// Without a file, the "*Neutral*" ID is used instead of one derived from the file
				/// extension.
				/// </summary>
				private void CalculateLanguageID() {
						if (_LanguageID != null)
								return;
						if (_File != null)
							_LanguageID = CodeRush.Language.GetLanguageID(System.IO.Path.GetExtension(_File.FullName));
						else
							_LanguageID = "*Neutral*";
				}

				private bool IsValidIndex(string line, int index) {
						if (line == null || line.Length == 0)
								return false;
						return index >= 0 && index < line.Length;
				}

				/// <summary>
				/// end is exclusive, so the last character checked is end - 1. For a 10-character
				/// line with start 4 and end 10, indexes 4 and 9 are checked and both are valid.
				/// </summary>
				private bool IndexesAreValid(string line, int start, int end) {
						if (line == null || line.Length == 0)
								return false;
						return IsValidIndex(line, start) && IsValidIndex(line, end - 1);
				}

				private string GetCodeLine(SourceFile file, int lineNumber) {
						if (file == null)
								return string.Empty;
						FileLineReader lineReader = new FileLineReader(file);
						return lineReader.GetLineText(lineNumber);
				}

				private void CalculateText() {
						_TextWasCalculated = true;
						if (_LineReader != null) {
								string line = _LineReader.GetLineText(Line);
								// The reader is used once and then released; _TextWasCalculated
								// prevents any second pass.
								_LineReader = null;
								SourceRange range = _Issue.Range;
								// A span over several lines cannot be split on one line, so the
								// whole trimmed line becomes the center text.
								if (range.LineCount > 1) {
										// Sanity check
										_CenterText = line.Trim();
										return;
								}

								// Offsets are 1-based columns turned into 0-based indexes. For "
								// int x = y;" with offsets 7 to 8, start = 6 and end = 7. Left
								// becomes "int " after trimming, center becomes "x", and right
								// becomes " = y;".
								int start = range.Start.Offset - 1;
								int end = range.End.Offset - 1;

								if (!IndexesAreValid(line, start, end)) {
										_CenterText = line.Trim();
										return;
								}

								_LeftText = line.Substring(0, start);
								if (_LeftText != null)
									_LeftText = _LeftText.TrimStart(new char[] { ' ', '\t' });
								_CenterText = line.Substring(start, end - start);
								// When nothing remains on the left, indentation would lead the
								// center text, so it is trimmed there instead.
								if (string.IsNullOrEmpty(_LeftText) && _CenterText != null)
									_CenterText = _CenterText.TrimStart(new char[] { ' ', '\t' });
								_RightText = line.Substring(end);
								if (_RightText != null)
									_RightText = _RightText.TrimEnd(new char[] { ' ', '\t' });
						} else {
								// Without a reader, the whole line is read from the file proxy and
								// is not split.
								if (_File != null)
										_CenterText = GetCodeLine(SourceModelUtils.GetSourceFileProxy(_File), Line);
								else
										_CenterText = string.Empty;
						}
				}

				/// <summary>
				/// Tokenizes the joined Text with the issue's language ID, so reading tokens also
				/// forces the text to be calculated.
				/// </summary>
				private void CalculateTokens() {
						if (_Tokens != null)
								return;
						_Tokens = CodeRush.Language.GetTokens(Text, LanguageID);
				}

				/// <summary>
				/// The node argument is unused. A leaf counts itself once under its issue type
				/// name, for example {"Warning": 1}, and the result is cached.
				/// </summary>
				public Dictionary<string, int> GetTotalRefCount(TreeListNode node) {
						if (_ChildRefCount != null)
								return _ChildRefCount;
						_ChildRefCount = new Dictionary<string, int>();
						if (Issue == null)
								_ChildRefCount.Add("issue", 1);
						else
								_ChildRefCount.Add(Enum.GetName(typeof(CodeIssueType), Issue.Type), 1);
						
						return _ChildRefCount;
				}

				public string GetSummary(TreeListNode node) {
						if (Issue == null)
								return string.Empty;
						return Issue.Message;
				}

				public LanguageElement GetNearestElement() {
						if (File == null || Issue == null)
								return null;
						return LanguageElementRestorer.FindElement(File, Issue.Range, false);
				}

				/// <summary>
				/// Equal when both files share a path (ignoring case), both issues exist, and both
				/// messages and joined line texts match ignoring case. The range is not compared,
				/// so the same message on identical line text in one file counts as equal.
				/// Comparing Text forces text calculation on both sides.
				/// </summary>
				public static bool IssueEquals(IssueNodeInfo firstInfo, IssueNodeInfo secondInfo) {
						if (firstInfo == null || secondInfo == null)
								return false;

						#region Compare files
						SourceFile firstFile = firstInfo.File;
						SourceFile secondFile = secondInfo.File;
						if (firstFile == null || secondFile == null || string.Compare(firstFile.FilePath, secondFile.FilePath, true) != 0) {
								return false;
						}
						#endregion

						#region Compare issues
						CodeIssue firstIssue = firstInfo.Issue;
						CodeIssue secondIssue = secondInfo.Issue;
						return firstIssue != null && secondIssue != null &&
								string.Compare(firstIssue.Message, secondIssue.Message, true) == 0 &&
								string.Compare(firstInfo.Text, secondInfo.Text, true) == 0;
						#endregion
				}

				#region INodeInfo Members

				/// <summary>
				/// The issue object itself is the node cache key.
				/// </summary>
				public object GetNodeCacheKey() {
						return _Issue;
				}

				public bool HasSameInfo(INodeInfo checkInfo) {
						return IssueEquals(this, checkInfo as IssueNodeInfo);
				}

				#endregion			

				#region Image/Color properties
				/// <summary>
				/// Each icon is looked up by key in the shared appearance image list, so it follows
				/// the current theme.
				/// </summary>
				static Image ErrorIcon { get { return IssueAppearance.Icons.Images["error"]; } }
				static Image WarningIcon { get { return IssueAppearance.Icons.Images["warning"]; } }
				static Image HintIcon { get { return IssueAppearance.Icons.Images["hint"]; } }
				static Image DeadCodeIcon { get { return IssueAppearance.Icons.Images["deadcode"]; } }
				static Image DuplicateCodeIcon { get { return IssueAppearance.Icons.Images["duplicatecode"]; } }
				static Image CodeSmellIcon { get { return IssueAppearance.Icons.Images["codesmell"]; } }

				static Color ErrorColor { get { return IssueAppearance.ErrorColor; } }
				static Color WarningColor { get { return IssueAppearance.WarningColor; } }
				static Color HintColor { get { return IssueAppearance.HintColor; } }
				static Color DeadCodeColor { get { return IssueAppearance.DeadCodeColor; } }
				static Color DuplicateCodeColor { get { return IssueAppearance.DuplicateCodeColor; } }
				static Color CodeSmellColor { get { return IssueAppearance.CodeSmellColor; } }

				#endregion

				#region Private properties
				private int Line {
						get {
								SourceRange range = Range;
								return range.Start.Line;
						}
				}
				#endregion

				#region INodeInfo Members
				public CodeIssue Issue { get { return _Issue; } }

				/// <summary>
				/// Unknown types fall back to the hint icon.
				/// </summary>
				public Image Icon {
						get {
								if (_Issue == null)
										return null;
								switch (_Issue.Type) {
										case CodeIssueType.Error:
												return ErrorIcon;
										case CodeIssueType.Warning:
												return WarningIcon;
										case CodeIssueType.Hint:
												return HintIcon;
										case CodeIssueType.DeadCode:
												return DeadCodeIcon;
										case CodeIssueType.DuplicateCode:
												return DuplicateCodeIcon;
										case CodeIssueType.CodeSmell:
												return CodeSmellIcon;
										default:
												return HintIcon;
								}
						}
				}
				/// <summary>
				/// Magenta marks a missing issue or an unlisted issue type.
				/// </summary>
				public Color CenterTextColor {
						get {
								if (_Issue == null)
										return Color.Magenta;
								switch (_Issue.Type) {
										case CodeIssueType.Error:
												return ErrorColor;
										case CodeIssueType.Warning:
												return WarningColor;
										case CodeIssueType.Hint:
												return HintColor;
										case CodeIssueType.DeadCode:
												return DeadCodeColor;
										case CodeIssueType.DuplicateCode:
												return DuplicateCodeColor;
										case CodeIssueType.CodeSmell:
												return CodeSmellColor;
										default:
												return Color.Magenta;
								}
						}
				}
				/// <summary>
				/// Issue nodes report Reference; node matching compares NodeType before
				/// HasSameInfo.
				/// </summary>
				public NodeType NodeType { get { return NodeType.Reference; } }
				public string LanguageID {
						get {
								if (_LanguageID == null)
										CalculateLanguageID();
								return _LanguageID;
						}
				}
				public SourceFile File { get { return _File; } }
				public SourceRange Range {
						get {
								if (_Range.IsEmpty)
										CalculateRange();
								return _Range;
						}
				}
				public string Text { get { return LeftText + CenterText + RightText; } }
				/// <summary>
				/// Used by AddNode as the node's only column value, with "CodeIssue" as the
				/// fallback.
				/// </summary>
				public string QuickText {
						get {
								if (_Issue == null || _Issue.Provider == null || _Issue.Provider.DisplayName == null)
										return "CodeIssue";
								else
										return _Issue.Provider.DisplayName;
						}
				}
				public string CenterText {
						get {
								if (!_TextWasCalculated)
										CalculateText();
								return _CenterText;
						}
				}
				public string LeftText {
						get {
								if (!_TextWasCalculated)
										CalculateText();
								return _LeftText;
						}
				}
				public string RightText {
						get {
								if (!_TextWasCalculated)
										CalculateText();
								return _RightText;
						}
				}
				public string Description {
						get {
								if (_Issue == null || _Issue.Provider == null)
										return string.Empty;
								return _Issue.Provider.DisplayName;
						}
				}
				/// <summary>
				/// True when the whole text sits in the center, such as for a multi-line span or
				/// invalid offsets.
				/// </summary>
				public bool IsNotSplit { get { return string.IsNullOrEmpty(LeftText) && string.IsNullOrEmpty(RightText); } }

				public TokenCollection Tokens {
						get {
								if (_Tokens == null)
										CalculateTokens();
								return _Tokens;
						}
				}
				#endregion
		}
}
