/*
 * Expands template strings into a text document by splitting each string into a sequence of text
 * commands and running them at a moving insertion point. The plugin registers itself as the
 * expansion engine when it starts. Insert checks its arrays, opens an expansion scope, creates a
 * helper and raises before and after events around the work. It expands each string from the last
 * sorted point back to the first, so text inserted at a later point does not shift the points
 * before it. GetNextTextCommand walks a string and returns bracketed commands, plain text runs, or
 * single lines wrapped in NewLineAlignCommand when alignment is on. Alignment state is shared
 * between the two template commands and the parser. Counters and a helper stack let nested Insert
 * calls raise start and finish events only at the outermost level.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Text;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;

namespace VeldeTro {
	/// <summary>
	/// Inserts its text and then the indentation for the following line. The indentation comes
	/// either from a column number or from a fixed whitespace string, depending on which
	/// constructor was used.
	/// </summary>
	[ToolboxItem(false)]
	public class NewLineAlignCommand : TextCommand {
		/// <summary>
		/// The 1-based column the next line should start at; it is read only when _UseIndent is
		/// true.
		/// </summary>
		private int _Column;
		private string _LeadingWhiteSpace;
		private bool _UseIndent;
		/// <summary>
		/// A buffer that is reused and emptied after each execute, so the same instance can run
		/// more than once.
		/// </summary>
		private StringBuilder _IndentBuilder;
		public NewLineAlignCommand(string args, int column) : base(args) {
			_UseIndent = true;
			_Column = column;
			CommandName = "New-line alignment";
		}
		/// <summary>
		/// When space is null, nothing is appended after the text.
		/// </summary>
		public NewLineAlignCommand(string args, string space) : base(args) {
			_UseIndent = false;
			_LeadingWhiteSpace = space;
			CommandName = "New-line alignment";
		}
		public override void OnExecute(ExecuteTextCommandEventArgs e) {
			if(_IndentBuilder == null) {
				_IndentBuilder = new StringBuilder();
			}
			if(_UseIndent) {
				DevExpress.CodeRush.Core.LanguageSettings settings = CodeRush.VSSettings.GetLanguageSettings(CodeRush.Language.Active);
				if(settings != null && settings.InsertTabs) {
					// With tabs on, column 9 and tab size 4, this appends (9 - 1) / 4 = 2 tabs.
					// Integer division drops any remainder, so column 7 gives a single tab.
					_IndentBuilder.Append('\t', (_Column - 1) / settings.TabSize);
				} else {
					// Column 9 gives 8 spaces, and column 1 gives none.
					_IndentBuilder.Append(' ', _Column - 1);
				}
			} else {
				if(_LeadingWhiteSpace != null) {
					_IndentBuilder.Append(_LeadingWhiteSpace);
				}
			}
			// The text comes first because it ends with the newline, which places the indentation
			// at the start of the next line.
			e.InsertionPoint.Insert(CommandArgs + _IndentBuilder.ToString());
			_IndentBuilder.Length = 0;
		}
		public string Text {
			get { return CommandArgs; }
		}
	}

	/// <summary>
	/// Inserts its argument text verbatim at the insertion point.
	/// </summary>
	[ToolboxItem(false)]
	public class TextExpansionCommand : TextCommand {
		public TextExpansionCommand(string args) : base(args) {
			CommandName = "Text Insertion";
		}
		public override void OnExecute(ExecuteTextCommandEventArgs e) {
			e.InsertionPoint.Insert(CommandArgs);
		}
		public string Text {
			get { return CommandArgs; }
		}
	}


	public class TextExpansionEnginePlugin : StandardPlugIn, ITextExpansionEngine {
		/// <summary>
		/// These event args objects are created lazily, reused across calls and cleared after each
		/// event.
		/// </summary>
		private BeforeTextExpansionEventArgs _BeforeExpansionArgs;
		private AfterTextExpansionEventArgs _AfterExpansionArgs;

		/// <summary>
		/// Decides whether plain text is split per line for alignment. AlignNewLines sets it, and
		/// it is reset to true before every expansion.
		/// </summary>
		private bool _AlignLines;
		/// <summary>
		/// The nesting depth of BeginExpansion calls that CleanUpExpansion has not yet matched.
		/// </summary>
		private int _InsertCount;
		/// <summary>
		/// Counts before events not yet matched by after events.
		/// </summary>
		private int _ExpansionCount;
		/// <summary>
		/// A value set by SetLeadingWhiteSpace. While it is null, new lines align to the helper's
		/// start column instead.
		/// </summary>
		private string _LeadingWhiteSpace;

		/// <summary>
		/// Makes ClearTextFieldsInActiveDocument do its work at most once per outermost expansion.
		/// BeginExpansion rearms it.
		/// </summary>
		private bool _TextFieldsAreCleared;

		private TextCommand txtAlignNewLines;
		private TextCommand txtSetLeadingWhiteSpace;
		private System.ComponentModel.IContainer components;

		public TextExpansionEnginePlugin() {
			InitializeComponent();
		}

		public override void InitializePlugIn() {
			base.InitializePlugIn();
			CodeRush.Interfaces.RegisterExpansionEngine(this);
		}

		public override void FinalizePlugIn() {
			CodeRush.Interfaces.UnregisterExpansionEngine();
			base.FinalizePlugIn();
		}
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			DevExpress.CodeRush.Core.Parameter parameter1 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.BooleanParameterType());
			DevExpress.CodeRush.Core.Parameter parameter2 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
			this.txtAlignNewLines = new DevExpress.CodeRush.Core.TextCommand(this.components);
			this.txtSetLeadingWhiteSpace = new DevExpress.CodeRush.Core.TextCommand(this.components);
			((System.ComponentModel.ISupportInitialize)(this.txtAlignNewLines)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtSetLeadingWhiteSpace)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// txtAlignNewLines
			// 
			this.txtAlignNewLines.CommandName = "AlignNewLines";
			this.txtAlignNewLines.Description = "Enables or disables new line alignment. If line aligning is disabled, the templat" +
				"e expanding will be inserted as is without any additional characters.";
			parameter1.DefaultValue = true;
			parameter1.Description = "Set this to true to disable line alignments when expanding a template.";
			parameter1.Name = "flag";
			parameter1.Optional = false;
			this.txtAlignNewLines.Parameters.Add(parameter1);
			this.txtAlignNewLines.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtAlignNewLines_Execute);
			// 
			// txtSetLeadingWhiteSpace
			// 
			this.txtSetLeadingWhiteSpace.CommandName = "SetLeadingWhiteSpace";
			this.txtSetLeadingWhiteSpace.Description = "This text command sets leading white space for the rest of\r\nthe expansion.";
			parameter2.DefaultValue = "";
			parameter2.Description = "The string that will be added to each line of the expansion.";
			parameter2.Name = "space";
			parameter2.Optional = false;
			this.txtSetLeadingWhiteSpace.Parameters.Add(parameter2);
			this.txtSetLeadingWhiteSpace.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtSetLeadingWhiteSpace_Execute);
			((System.ComponentModel.ISupportInitialize)(this.txtAlignNewLines)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtSetLeadingWhiteSpace)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}

		/// <summary>
		/// The parameter is compared with "true" ignoring case, and any other value turns alignment
		/// off. A call with no parameters leaves the setting unchanged.
		/// </summary>
		private void txtAlignNewLines_Execute(ExecuteTextCommandEventArgs ea) {
			if(ea.Parameters.Length == 0) {
				return;
			}
			if(string.Compare(ea.Parameters[0], "true", true) == 0) {
				_AlignLines = true;
			} else {
				_AlignLines = false;
			}
		}

		/// <summary>
		/// Any non-null value switches later lines from column alignment to this string.
		/// </summary>
		private void txtSetLeadingWhiteSpace_Execute(ExecuteTextCommandEventArgs ea) {
			if(ea.Parameters.Length == 0) {
				return;
			}
			_LeadingWhiteSpace = ea.Parameters[0];
		}

		/// <summary>
		/// The event is raised only when the count returns to zero. In a nested call, outer before
		/// gives 1 and inner before gives 2. Inner after then drops it to 1 with no event, and
		/// outer after drops it to 0 and raises the event.
		/// </summary>
		private void OnAfterTextExpansion(SourcePoint[] locations, string[] expansions, SourceRange[] ranges, TextExpansionHelper helper) {
			if(_AfterExpansionArgs == null) {
				_AfterExpansionArgs = new AfterTextExpansionEventArgs();
			}
			--_ExpansionCount;
			if(_ExpansionCount == 0) {
				_AfterExpansionArgs.SetValues(locations, expansions, helper, ranges);
				EventNexus.OnAfterTextExpansion(_AfterExpansionArgs);
				_AfterExpansionArgs.ClearValues();
			}
		}

		/// <summary>
		/// Returns the Cancel value that handlers set. The count rises even when the expansion is
		/// cancelled, and Insert's finally block balances it.
		/// </summary>
		private bool OnBeforeTextExpansion(SourcePoint[] locations, string[] expansions, TextExpansionHelper helper) {
			if(_BeforeExpansionArgs == null) {
				_BeforeExpansionArgs = new BeforeTextExpansionEventArgs();
			}
			_BeforeExpansionArgs.SetValues(locations, expansions, helper);
			++_ExpansionCount;
			EventNexus.OnBeforeTextExpansion(_BeforeExpansionArgs);
			bool returnValue = _BeforeExpansionArgs.Cancel;
			_BeforeExpansionArgs.ClearValues();
			return returnValue;
		}

		private void OnExecuteTextCommand(TextCommand command, TextExpansionHelper helper, string[] parameters) {
			command.OnExecute(new ExecuteTextCommandEventArgs(helper, parameters));
		}

		private string ExpandStringProviders(string expansion) {
			return CodeRush.Strings.Expand(expansion);
		}

		/// <summary>
		/// Returns the command that starts at index and moves index past it. It returns null at the
		/// end of the string, which ends ExpandText's loop. parameters stays null unless the
		/// command has a parenthesised list.
		/// </summary>
		private TextCommand GetNextTextCommand(string expansion, ref int index, out string[] parameters) {
			parameters = null;
			if(index >= expansion.Length || index < 0) {
				return null;
			}
			int nextComandBeginIndex;
			int newLineIndex;
			string commandText;
			if(expansion[index] == CodeRush.Constants.TextCommandBegin) {
				nextComandBeginIndex = expansion.IndexOf(CodeRush.Constants.TextCommandEnd, index);
				if(nextComandBeginIndex < 0) {
					throw new Exception(string.Format("CodeRush.Templates.GetNext(): Unterminated command found in {0}.", expansion));
				}
				// For a bracketed Foo(a, b), the trimmed text is Foo(a, b), the name becomes Foo,
				// and "a, b" goes to the CSV parser.
				commandText = expansion.Substring(index + 1, nextComandBeginIndex - index - 1).Trim();
				index = nextComandBeginIndex + 1;
				int parenIndex = commandText.IndexOf('(');
				if(parenIndex > -1 && commandText.EndsWith(")")) {
					string paramString = commandText.Substring(parenIndex + 1);
					paramString = paramString.Substring(0, paramString.Length - 1);
					commandText = commandText.Substring(0, parenIndex);
					parameters = CodeRush.StrUtil.ParseCSV(paramString, true);
				}
				// The lookup tries registered commands first, then the factory. An unknown name
				// becomes a TextExpansionCommand that inserts the formatted name.
				TextCommand result = CodeRush.TextCommands[commandText];
				if(result == null) {
					if(!TextCommandFactory.Contains(commandText)) {
						string expandedText = CodeRush.TextCommands.Format(commandText);
						return new TextExpansionCommand(expandedText);
					}
					result = TextCommandFactory.CreateInstance(commandText);
				}
				return result;
			} else {
				// A plain text run ends at the next command marker or at the end of the string.
				nextComandBeginIndex = expansion.IndexOf(CodeRush.Constants.TextCommandBegin, index);
				if(nextComandBeginIndex < 0) {
					nextComandBeginIndex = expansion.Length;
				}
				newLineIndex = expansion.IndexOf("\n", index);
				if(newLineIndex < 0) {
					newLineIndex = expansion.Length;
				}
				// Example with alignment on: for "ab\ncd" starting at 0, the newline is at 2. This
				// returns "ab\n" and sets index to 3. The next call returns "cd" as a plain
				// TextExpansionCommand.
				if(newLineIndex < nextComandBeginIndex && _AlignLines) {
					commandText = expansion.Substring(index, newLineIndex - index + 1);
					index = newLineIndex + 1;
					if(_LeadingWhiteSpace == null) {
						// StartColumn is set by SetStartColumn before each string is expanded.
						return new NewLineAlignCommand(commandText, _Helper.StartColumn);
					} else {
						return new NewLineAlignCommand(commandText, _LeadingWhiteSpace);
					}
				}
				commandText = expansion.Substring(index, nextComandBeginIndex - index);
				index = nextComandBeginIndex;
				return new TextExpansionCommand(commandText);
			}
		}

		/// <summary>
		/// Any current helper is pushed so that DisposeHelper can restore it after a nested Insert.
		/// All helpers share one _Positions table.
		/// </summary>
		private void CreateHelper(TextView view, TextDocument document) {
			if(document == null) {
				throw new ArgumentNullException("document");
			}
			if(view == null) {
				throw new ArgumentNullException("view");
			}
			if(view.TextDocument != document && document.ActiveView != view) {
				throw new ArgumentException("view.TextDocument must be the same as document", "view");
			}
			if(_Helper != null) {
				if(_HelperStack == null) {
					_HelperStack = new Stack();
				}
				_HelperStack.Push(_Helper);
			}
			if(_Positions == null) {
				_Positions = new Hashtable();
			}
			_Helper = new TextExpansionHelper(view, document, _Positions);
		}

		/// <summary>
		/// Must pair with CreateHelper. When no outer helper remains, every edit point in
		/// _Positions is disposed and the table is dropped.
		/// </summary>
		private void DisposeHelper() {
			if(_Helper == null) {
				throw new InvalidOperationException("Cannot dispose TextExpansionHelper because there hasn't been one created.");
			} else {
				_Helper.Dispose();
				_Helper = null;
			}
			if(_HelperStack != null) {
				_Helper = (TextExpansionHelper)_HelperStack.Pop();
				if(_HelperStack.Count == 0) {
					_HelperStack = null;
				}
			}
			if(_Helper == null) {
				foreach(EditPoint additionalPosition in _Positions.Values) {
					additionalPosition.Dispose();
				}
				_Positions.Clear();
				_Positions = null;
			}
		}

		/// <summary>
		/// Runs the commands in order against the helper. The returned value is the string after
		/// provider expansion, not the inserted text.
		/// </summary>
		private string ExpandText(string expansion, TextExpansionHelper helper) {
			expansion = ExpandStringProviders(expansion);
			TextCommand command;
			int index = 0;
			do {
				string[] parameters;
				command = GetNextTextCommand(expansion, ref index, out parameters);
				if(command != null) {
					OnExecuteTextCommand(command, helper, parameters);
				}
			} while(command != null);
			return expansion;
		}

		/// <summary>
		/// Returns SourceRange.Empty when nothing was inserted, for example with no document, no
		/// active view or a cancelled expansion.
		/// </summary>
		public SourceRange Insert(TextDocument textDoc, SourcePoint insertionPos, string expansion, bool allowCancel, bool format) {
			SourceRange[] resultRanges = Insert(textDoc, new SourcePoint[] { insertionPos }, new string[] { expansion }, allowCancel, format);
			if(resultRanges == null || resultRanges.Length == 0) {
				return SourceRange.Empty;
			}
			return resultRanges[0];
		}

		public SourceRange[] Insert(TextDocument document, SourcePoint[] insertionPoints, string[] expansions, bool allowCancel, bool format) {
			if(insertionPoints == null) {
				throw new ArgumentNullException("insertionPoints");
			}
			if(insertionPoints.Length == 0) {
				throw new ArgumentException("insertionPoints cannot be empty.", "insertionPoints");
			}
			if(expansions == null) {
				throw new ArgumentNullException("expansions");
			}
			if(expansions.Length == 0) {
				throw new ArgumentException("expansions cannot be empty.", "expansions");
			}
			if(insertionPoints.Length != expansions.Length) {
				throw new InvalidOperationException("insertionPoints and expansions must have the same length.");
			}
			// Every exit after this point, including early returns and exceptions, passes through
			// EndExpansion.
			BeginExpansion();
			try {
				SourceRange[] resultRanges = new SourceRange[0];
				if(document == null) {
					return resultRanges;
				}
				TextView view = document.ActiveView;
				if(view == null) {
					return resultRanges;
				}
				CreateHelper(view, document);
				try {
					try {
						bool cancel = OnBeforeTextExpansion(insertionPoints, expansions, _Helper);
						// The before event is always raised, but its cancel is honoured only when
						// allowCancel is true.
						if(allowCancel & cancel) {
							return resultRanges;
						}

						int count = expansions.Length;
						// Points are sorted with their original indexes. A duplicate point makes
						// SortedList.Add throw.
						SortedList sortedPoints = new SortedList();
						for(int i = 0; i < insertionPoints.Length; i++) {
							sortedPoints.Add(insertionPoints[i], i);
						}
						EditPoint[] editPoints = new EditPoint[count];
						int[] indexes = new int[count];
						SourcePoint[] points = new SourcePoint[count];
						sortedPoints.Keys.CopyTo(points, 0);
						for(int i = 0; i < points.Length; i++) {
							// Empty points get no edit point. They later expand wherever the
							// helper's insertion point currently is, which is the end of the
							// previous expansion.
							if(!points[i].IsEmpty) {
								editPoints[i] = CodeRush.EditPoints.New(_Helper.TextDocument, points[i]);
							}
							indexes[i] = (int)sortedPoints[points[i]];
						}

						Tuple<EditPoint, EditPoint>[] positions = new Tuple<EditPoint, EditPoint>[count];
						try {
							// Works from the last sorted point back to the first.
							for(int i = count - 1; i >= 0; i--) {
								SourcePoint insertionPoint;
								if(editPoints[i] != null) {
									insertionPoint = editPoints[i].ToSourcePoint();
								} else {
									insertionPoint = points[i];
								}
								int originalIndex = indexes[i];
								if(insertionPoint == SourcePoint.Empty) {
									insertionPoint = _Helper.InsertionPoint.ToSourcePoint();
								} else {
									_Helper.InsertionPoint.Move(insertionPoint);
								}
								// Each string starts with fresh alignment settings and its own
								// start column.
								_Helper.SetStartColumn();
								_AlignLines = true;
								_LeadingWhiteSpace = null;

								ExpandText(expansions[originalIndex], _Helper);

								// The range runs from the original point to where the insertion
								// point ended. It is stored at the original index, so results
								// follow the input order.
								positions[originalIndex] = new Tuple<EditPoint, EditPoint>(CodeRush.EditPoints.New(_Helper.TextDocument, insertionPoint), _Helper.InsertionPoint.Clone());
							}

							int ranges = positions.Length;
							resultRanges = new SourceRange[ranges];
							for(int i = 0; i < ranges; i++) {
								Tuple<EditPoint, EditPoint> point = positions[i];
								resultRanges[i] = new SourceRange(point.Item1.ToSourcePoint(), point.Item2.ToSourcePoint());
							}

							// Ranges that are only a point are skipped. Each formatted range is
							// replaced by the context range the formatter reports.
							if(format) {
								for(int i = count - 1; i >= 0; i--) {
									int index = indexes[i];
									if(!resultRanges[index].IsPoint) {
										SourceRange formatContext;
										document.Format(resultRanges[index], true, out formatContext);
										resultRanges[index] = formatContext;
									}
								}
							}

						} finally {
							// The result ranges already hold plain SourcePoint values, so the edit
							// points can be disposed here.
							foreach(EditPoint editPoint in editPoints) {
								if(editPoint != null) {
									editPoint.Dispose();
								}
							}
							foreach(Tuple<EditPoint, EditPoint> position in positions) {
								if(position != null && position.Item1 != null) {
									position.Item1.Dispose();
								}
								if(position != null && position.Item2 != null) {
									position.Item2.Dispose();
								}
							}
						}
					} finally {
						// Receives an empty array if the expansion was cancelled or failed before
						// the ranges were built.
						OnAfterTextExpansion(insertionPoints, expansions, resultRanges, _Helper);
					}
					return resultRanges;
				} finally {
					DisposeHelper();
				}
			} finally {
				EndExpansion();
			}
		}

		/// <summary>
		/// Only the outermost call locks linked identifier deletion, raises the started event and
		/// rearms text field clearing.
		/// </summary>
		public void BeginExpansion() {
			_AlignLines = true;
			_LeadingWhiteSpace = null;
			++_InsertCount;
			if(_InsertCount == 1) {
				CodeRush.LinkedIdentifiers.LockDelete();
				EventNexus.OnTextExpansionsStarted();
				_TextFieldsAreCleared = false;
			}
		}

		/// <summary>
		/// The flag is set in finally, so even a call that finds no document or fields turned off
		/// blocks later calls in the same expansion.
		/// </summary>
		public void ClearTextFieldsInActiveDocument() {
			if(_TextFieldsAreCleared){
				return;
			}
			try{
				TextDocument document = CodeRush.Documents.ActiveTextDocument;
				if(document != null)
				{
					if(!document.ClearFieldsOnExpanding){
						return;
					}
					document.LastActiveField = null;
					document.TextFieldTarget = null;
					if(document.TextFieldCount <= 0){
						return;
					}
					document.TextFields.Clear();
				}
			} finally {
				_TextFieldsAreCleared = true;
			}
		}

		/// <summary>
		/// Mirrors BeginExpansion. At the outermost level it also resets the expansion count,
		/// unlocks and invalidates linked identifiers, clears insertion points and raises the
		/// finished event.
		/// </summary>
		private void CleanUpExpansion() {
			_AlignLines = true;
			_LeadingWhiteSpace = null;
			--_InsertCount;
			if(_InsertCount == 0) {
				_ExpansionCount = 0;
				CodeRush.LinkedIdentifiers.UnlockDelete();
				TextDocument document = CodeRush.Documents.ActiveTextDocument;
				if(document != null) {
					CodeRush.LinkedIdentifiers.Invalidate(document);
					document.ClearInsertionPoints();
				}
				EventNexus.OnTextExpansionsFinished();
			}
		}

		/// <summary>
		/// Cancelling cleans up exactly as EndExpansion does.
		/// </summary>
		public void CancelExpansion() {
			CleanUpExpansion();
		}

		public void EndExpansion() {
			CleanUpExpansion();
		}

		public bool IsExpanding {
			get { return _InsertCount > 0; }
		}

		/// <summary>
		/// Holds the outer helpers of nested Insert calls; it is null when there are none.
		/// </summary>
		private Stack _HelperStack;
		private TextExpansionHelper _Helper;

		public TextExpansionHelper CurrentHelper {
			get { return _Helper; }
		}

		/// <summary>
		/// Holds edit points shared by every helper. It is disposed once the last helper is gone.
		/// </summary>
		private Hashtable _Positions;
	}
}
