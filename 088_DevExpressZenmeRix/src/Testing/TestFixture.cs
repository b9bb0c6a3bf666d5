/*
 * Builds an editor test bed from one marked-up test file, then offers assertions that compare the
 * edited code with expected code. SetUp calls PrepareFile. PrepareFile creates a solution and
 * project, splits the test file into one or more source files and strips out the `<<:name:>>`
 * markers, remembering where each one stood. OpenTestFiles then opens each file, and CreateMarkers
 * turns the remembered positions into caret and selection, linked identifiers, text fields, block
 * ranges, text commands and named edit points. Tests then run and call the AssertResults,
 * AssertLinks, AssertFields or AssertSelections families, which usually compare a "Test" element
 * or file against a "Result" one. TearDown closes the document and solution and disposes the named
 * edit points.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Threading;
using DevExpress.CodeRush;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.StructuralParser;
using Microsoft.Win32;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.TextBuffers;
using Stream = System.IO.Stream;

namespace DevExpress.ZenmeRix.Testing
{
	/// <summary>
	/// Abstract base for plug-in tests; derived fixtures supply FixtureName and Language, and may
	/// override the virtual hooks for custom markers, references and text-command support.
	/// </summary>
	public abstract class TestFixture : StandardPlugIn
	{
		#region inner classes
		/// <summary>
		/// Opened is 0, so a freshly allocated array of states means every document stays open.
		/// </summary>
		enum DocumentFinalState { Opened = 0, Closed }
		#endregion

		//////////////////////////////////////////////////////////////////////////////
		#region private constants

		private const string STR_CaretMarker = "caret";
		private const string STR_AnchorMarker = "anchor";
		private const string STR_TargetMarker = "target";
		private const string STR_LinkStartMarker = "linkStart";
		private const string STR_LinkEndMarker = "linkEnd";
		private const string STR_FieldStartMarker = "fieldStart";
		private const string STR_FieldEndMarker = "fieldEnd";
		private const string STR_FileStartMarker = "fileStart";
		private const string STR_FileEndMarker = "fileEnd";
		private const string STR_TextCommandStartMarker = "textCommandStart";
		private const string STR_TextCommandEndMarker = "textCommandEnd";

		private const string STR_MLinkStart = "mLinkStart";
		private const string STR_MLinkEnd = "mLinkEnd";
		private const string STR_BlockStartMarker = "blockStart";
		private const string STR_BlockEndMarker = "blockEnd";

		/// <summary>
		/// Every marker in a test file is written as prefix, name, suffix; for example a caret
		/// marker is `&lt;&lt;:caret:&gt;&gt;`, and its 11 characters are removed from the text
		/// before the file is saved.
		/// </summary>
		private const string STR_MarkerPrefix = "<<:";
		private const string STR_MarkerSuffix = ":>>";
		private const string STR_Marker = "marker";

		#endregion

		//////////////////////////////////////////////////////////////////////////////
		#region private objects

		private TestProvider _TestProvider;
		private SourceFile _ActiveFileNode;
		private TextDocument _ActiveDocument;
		private TextView _ActiveView;
		private SolutionElement _ActiveSolution;
		/// <summary>
		/// Holds only the plain named markers of the document processed most recently, because
		/// CreateMarkers clears it for each file; caret and anchor are removed from it again by
		/// PositionCaretAndSelection.
		/// </summary>
		private Dictionary<string, EditPoint> _Markers = new Dictionary<string, EditPoint>();
		private bool _ContainsLinks;
		private bool _ContainsFields;
		private TestSolution m_Solution;
		/// <summary>
		/// Positions of all markers of the current document, in marker order; it is filled and
		/// nulled inside CreateMarkers, so CreateLink, CreateField, AddBlockRange and
		/// ExpandTextCommand work only while that method runs.
		/// </summary>
		private List<SourcePoint> _Points;
		/// <summary>
		/// Created lazily by the BlockRanges property and emptied in TearDown.
		/// </summary>
		private SourceRangeCollection _BlockRanges;

		#endregion

		//////////////////////////////////////////////////////////////////////////////
		#region abstract members

		protected abstract string FixtureName { get; }
		/// <summary>
		/// When this returns Unspecified, AddProject derives the language from the test file
		/// extension instead.
		/// </summary>
		protected abstract Language Language { get; }

		#endregion

		//////////////////////////////////////////////////////////////////////////////
		#region creation
		public TestFixture()
		{
			// FixtureName is read during this base constructor, so a derived override must not
			// rely on fields set by the derived constructor.
			Initialize();
		}

		private void Initialize()
		{
			// The provider is configured between the nested BeginInit and EndInit calls, with this
			// component as its target, so it is registered under the fixture name.
			_TestProvider = new TestProvider();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(_TestProvider)).BeginInit();

			((ProviderBase)_TestProvider).ProviderName = FixtureName;
			((PlugInExtension)_TestProvider).Register = true;
			((TestProviderBase)_TestProvider).Target = (System.ComponentModel.Component)this;

			((System.ComponentModel.ISupportInitialize)(_TestProvider)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}

		#endregion

		//////////////////////////////////////////////////////////////////////////////
		#region common interface

		private bool IsOptionSet(AssertResultsOptions target, AssertResultsOptions option)
		{
			// True only when every bit of option is present in target.
			return ((target & option) == option);
		}

		private void SetActiveDocument(TextDocument document)
		{
			_ActiveDocument = document;
		}

		private void SetActiveView(TextView view)
		{
			_ActiveView = view;
		}

		private void SetFileNode(SourceFile node)
		{
			_ActiveFileNode = node;
		}

		private void SetSolution(SolutionElement solution)
		{
			_ActiveSolution = solution;
		}

		private bool PositionCaretAndSelection()
		{
			bool caretExist = ContainsMarker(STR_CaretMarker);
			bool anchorExist = ContainsMarker(STR_AnchorMarker);

			if (caretExist)
			{
				if (anchorExist)
				{
					EditPoint caret = GetMarker(STR_CaretMarker);
					EditPoint anchor = GetMarker(STR_AnchorMarker);
					ActiveSelection.Set(anchor.ToSourcePoint(), caret.ToSourcePoint());
				}
				else
				{
					EditPoint caret = GetMarker(STR_CaretMarker);
					ActiveCaret.MoveTo(caret.ToSourcePoint());
				}
			}
			else
			{
				ActiveCaret.MoveTo(1, 1);
			}

			// Both names are dropped from the named-marker map, so later lookups such as
			// MoveToTarget never see them.
			ClearMarkerFromCache(STR_CaretMarker);
			ClearMarkerFromCache(STR_AnchorMarker);

			return caretExist;
		}

		/// <summary>
		/// Ranges whose text is identical share one linked list, keyed by that text in linkLists;
		/// for example two ranges that both read "count" are placed in the same list, so they track
		/// each other's renames. Negative indexes or missing storage leave the document untouched.
		/// </summary>
		private void CreateLink(ILinkedIdentifierStorage storage, Hashtable linkLists,
			int start, int end)
		{

			if	(	(storage == null) || 
					(linkLists == null) || 
					(start < 0) || 
					(end < 0)	)
				return;

			_ContainsLinks = true;

			// start and end are marker ordinals, not text offsets; they index the positions that
			// BindMarkerPoints built.
			SourceRange sourceRange = new SourceRange(GetSourcePointFromIndex(start, _Points), GetSourcePointFromIndex(end, _Points));
			string text = ActiveDocument.GetText(sourceRange);
			// The Hashtable indexer returns null for a missing key, which triggers creation of a
			// new list.
			ILinkedIdentifierList linkedIdentifierList = linkLists[text] as ILinkedIdentifierList;

			if	(linkedIdentifierList == null)
			{
				linkedIdentifierList = storage.NewList();
				linkedIdentifierList.Options = LinkedIdentifierListOptions.TrackingNameChanges;
				linkLists.Add(text, linkedIdentifierList);
			}

			linkedIdentifierList.Add(sourceRange);
		}

		/// <summary>
		/// Turns a fieldStart/fieldEnd pair into a text field spanning the two marker positions and
		/// records that the document contains fields.
		/// </summary>
		private void CreateField(int start, int end)
		{
			if	( (start < 0) || (end < 0) )
				return;

			_ContainsFields = true;

			SourcePoint startPoint = GetSourcePointFromIndex(start, _Points);
			SourcePoint endPoint = GetSourcePointFromIndex(end, _Points);

			EditPoint startEditPoint = CodeRush.EditPoints.New(ActiveDocument, startPoint);
			EditPoint endEditPoint = CodeRush.EditPoints.New(ActiveDocument, endPoint);

			TextField field = new TextField(startEditPoint, endEditPoint);
			ActiveDocument.TextFields.Add(field);
		}

		/// <summary>
		/// Adds a range to a container that may span several documents. Containers are keyed by the
		/// first marker parameter in mLinkContainers, which OpenTestFiles shares across all files,
		/// so ranges with the same key in different files join one container.
		/// </summary>
		private void CreateMultiLink(string lMarkerText, Hashtable mLinkContainers, int start, int end)
		{
			if	( (mLinkContainers == null) ||
					(start < 0) || 
					(end < 0)	)
				return;

			_ContainsLinks = true;

			// The start marker text carries the parameters, split by the string utility: source
			// key, target key and propagation name, each optional.
			string[] parameters = RetriveParameters(lMarkerText);

			string sourceGUID = string.Empty;
			if ((parameters != null) && (parameters.Length != 0))
				sourceGUID = parameters[0];

			string targetGuid = string.Empty;
			if ((parameters != null) && (parameters.Length > 1))
				targetGuid = parameters[1];

			// A missing or unparseable third parameter falls back to StartAssigned instead of
			// failing the test.
			Propagation propagation = Propagation.StartAssigned;
			if ((parameters != null) && (parameters.Length > 2))
			{
				try
				{
					propagation = (Propagation)Enum.Parse(typeof(Propagation), parameters[2]);
				}
				catch
				{
					propagation = Propagation.StartAssigned;
				}
			}

			IMultiDocumentLinkedIdentifierContainter container = null;
			// An empty source key is a valid key here, so all parameterless multi-links share one
			// container.
			if(mLinkContainers.ContainsKey(sourceGUID))
				container = mLinkContainers[sourceGUID] as IMultiDocumentLinkedIdentifierContainter;

			if(container == null)
			{
				container = CodeRush.LinkedIdentifiers.NewMultiDocumentContainer();
				mLinkContainers.Add(sourceGUID, container);
			}

			if (container == null)
				return;

			SourceRange sourceRange = new SourceRange(GetSourcePointFromIndex(start, _Points), GetSourcePointFromIndex(end, _Points));
			// The range is tied to the active source file, so this must run while the document
			// being marked is active.
			FileSourceRange fsr = new FileSourceRange(CodeRush.Source.ActiveSourceFile, sourceRange);
			container.Add(fsr, LinkType.ImportantIdentifier, propagation, targetGuid);
		}

		/// <summary>
		/// Returns null for null or empty text; callers treat null as having no parameters.
		/// </summary>
		private string[] RetriveParameters(string text)
		{
			if	(	(text == null) ||
					(text.Length == 0) )
				return null;

			string[] result;
			CodeRush.StrUtil.SeparateParams(ref text, out result);
			return result;
		}

		private SourcePoint GetSourcePointFromIndex(int index)
		{
			// The marker position from PrepareTestFile is zero-based while the edit point is
			// created at index + 1, which converts it to the editor's position numbering.
			EditPoint editPoint = CodeRush.EditPoints.New(ActiveDocument, index + 1);
			try
			{
				return editPoint.ToSourcePoint();
			}
			finally
			{
				editPoint.Dispose();
			}
		}

		/// <summary>
		/// Out-of-range or missing lists give SourcePoint.Empty rather than an exception.
		/// </summary>
		private SourcePoint GetSourcePointFromIndex(int index, List<SourcePoint> points)
		{
			if	(	(points == null)  ||
					(index < 0)  ||
					(index >= points.Count) )
				return SourcePoint.Empty;

			return points[index];
		}

		private bool ContainsMarker(string text)
		{
			return _Markers.ContainsKey(text);
		}

		/// <summary>
		/// Builds the full marker form, for example "fieldEnd" becomes
		/// `&lt;&lt;:fieldEnd:&gt;&gt;`.
		/// </summary>
		private string FormatMarkerText(string text)
		{
			return string.Format("{0}{1}{2}", STR_MarkerPrefix, text, STR_MarkerSuffix);
		}

		private EditPoint GetMarker(string text)
		{
			if (!ContainsMarker(text))
				return null;

			return _Markers[text];
		}

		private void ClearMarkerFromCache(string text)
		{
			if (!ContainsMarker(text))
				return;

			_Markers.Remove(text);
		}

		/// <summary>
		/// Recursively deletes the entire directory structure
		/// </summary>
		/// <param name="path">Path to top-level folder to delete</param>
		private void DeleteDirectory(string path)
		{
			DeleteDirectory(new DirectoryInfo(path));
		}

		/// <summary>
		/// Recursively deletes the entire directory structure
		/// </summary>
		/// <param name="info">DirectoryInfo of the top-level folder to delete</param>
		private static void DeleteDirectory(DirectoryInfo info)
		{
			if(info == null) throw new ArgumentNullException("info");

			// Failures are swallowed and the delete is retried, so this returns only once the
			// directory no longer exists.
			while(info.Exists) {
				try {
					info.Delete(true);
				}
					// we may not have permission to delete, try again
				catch {}
			}
		}

		/// <summary>
		/// Finds the first marker at or after idx. markerIndex is the position of its prefix and
		/// markerText the name between prefix and suffix; both stay -1 and empty when no complete
		/// marker follows.
		/// </summary>
		private void GetNextMarkerIndex(string code, int idx, out int markerIndex, out string markerText)
		{
			markerIndex = -1;
			markerText = string.Empty;

			if	( (code == null) || (code.Length == 0) || (idx >= code.Length) )
				return;

			// A prefix without a later suffix leaves markerIndex at -1, which ends the scan in
			// GetMarkerIndexes.
			int start = code.IndexOf(STR_MarkerPrefix, idx);
			if	(start >= 0)
			{
				int end = code.IndexOf(STR_MarkerSuffix, start);
				if (end >= 0)
				{
					markerIndex = start;
					markerText = code.Substring(start + STR_MarkerPrefix.Length, end - start - STR_MarkerPrefix.Length);
				}
			}

			// Expand markerText to the length of entire command.
			if (SupportTextCommands && markerText == STR_TextCommandStartMarker)
			{
				string startString = FormatMarkerText(STR_TextCommandEndMarker);

				int offset = code.IndexOf(startString, markerIndex);
				if (offset >= 0)
				{
					// For `<<:textCommandStart:>>foo<<:textCommandEnd:>>` at index 0, offset is 25
					// and the length is 25 + 20 - 0 - 3 - 3 = 39, giving
					// "textCommandStart:>>foo<<:textCommandEnd"; re-wrapping it in prefix and
					// suffix reproduces the whole 45-character span, so the scan skips the command
					// body.
					markerText = code.Substring(
						markerIndex + STR_MarkerPrefix.Length,
						offset + startString.Length - markerIndex - STR_MarkerPrefix.Length - STR_MarkerSuffix.Length);
				}
			}
		}

		/// <summary>
		/// Returns marker names keyed by their offset in the unstripped code; SortedList keeps them
		/// ascending, which PrepareTestFile relies on when subtracting the lengths already removed.
		/// </summary>
		private SortedList GetMarkerIndexes(string code)
		{
			SortedList markerIndexes = new SortedList();

			string markerText;
			int markerIndex;

			int idx = 0;
			while(true)
			{
				GetNextMarkerIndex(code, idx, out markerIndex, out markerText);
				// An empty name, as in `<<::>>`, also ends the scan, leaving any later markers in
				// the text.
				if((markerIndex < 0) || string.IsNullOrEmpty(markerText)) break;
				markerIndexes.Add(markerIndex, markerText);
				// The scan resumes right after the full marker, so the body of an expanded text
				// command is not scanned again.
				idx = markerIndex + FormatMarkerText(markerText).Length;
			}

			return markerIndexes;
		}

		/// <summary>
		/// Writes fileCode without its markers to filePath, replacing any existing file, and
		/// returns marker names keyed by their position in the stripped text.
		/// </summary>
		private NameValueCollection PrepareTestFile(string filePath, string fileCode)
		{
			if (File.Exists(filePath))
				File.Delete(filePath);

			string directory = Path.GetDirectoryName(filePath);
			if (!Directory.Exists(directory))
				Directory.CreateDirectory(directory);

			NameValueCollection markers = new NameValueCollection();
			Hashtable usedMarkers = new Hashtable();

			SortedList markerIndexes = GetMarkerIndexes(fileCode);
			int realPos;
			IList markerIndexList = markerIndexes.GetKeyList();
			IList markerTextList = markerIndexes.GetValueList();

			// totalThrow is the number of characters removed so far, which converts an original
			// offset into an offset in the shrinking builder.
			int totalThrow = 0;
			StringBuilder builder = new StringBuilder(fileCode);
			for (int j = 0; j < markerIndexList.Count; j++)
			{
				// Example: for "ab<<:caret:>>cd<<:x:>>e" the caret at 2 stays at 2 (key "2.1"),
				// then totalThrow becomes 11 and the marker at 15 lands at 4 (key "4.1"); the
				// saved text is "abcde".
				realPos = (int)markerIndexList[j] - totalThrow;
				int markerLength = FormatMarkerText((string)markerTextList[j]).Length;
				builder.Remove((int)realPos, markerLength);

				// Markers that end up at one position get increasing suffixes, so
				// `a<<:linkStart:>><<:caret:>>b` yields keys "1.1" and "1.2" and the
				// NameValueCollection keeps one key per marker in document order.
				int num = 0;
				string markerKey;
				do
				{
					num = num + 1;
					markerKey = string.Format("{0}.{1}", realPos, num);
				} while (usedMarkers.ContainsKey(markerKey));
				usedMarkers.Add(markerKey, markerKey);
				markers.Add(markerKey, (string)markerTextList[j]);
				totalThrow += markerLength;
			}

			// Uses the same code page as the reader in SeparateFiles, so characters survive the
			// split-and-write round trip.
			using (StreamWriter streamWriter = new StreamWriter(filePath, false, Encoding.GetEncoding(1252)))
			{
				streamWriter.Write(builder.ToString());
				streamWriter.Flush();
			}

			return markers;
		}

		/// <summary>
		/// Keeps the folder of basePath and uses the extension of basePath only when newName has
		/// none; for base "t\Sample.cs", "Helper" becomes "t\Helper.cs" while "Helper.vb" stays
		/// "t\Helper.vb".
		/// </summary>
		private string ChangeFileName(string basePath, string newName)
		{
			string baseExtension = Path.GetExtension(basePath);
			string basefolder = Path.GetDirectoryName(basePath);
			string newFileExtension = Path.GetExtension(newName);

			if (string.IsNullOrEmpty(newFileExtension))
				newName = string.Format("{0}{1}", newName, baseExtension);
			
			string result = Path.Combine(basefolder, newName);
			return result;
		}

		/// <summary>
		/// Returns the trimmed text between the first two double quotes, or an empty string when
		/// there are fewer than two.
		/// </summary>
		private string GetFileName(string text)
		{
			if (CodeRush.StrUtil.IsNullOrEmpty(text))
				return string.Empty;

			string quote = "\"";
			int index = text.IndexOf(quote, 0);
			if (index < 0)
				return string.Empty;
			index += quote.Length;
			int endIndex = text.IndexOf(quote, index);
			if (endIndex < 0)
				return string.Empty;

			return text.Substring(index, endIndex - index).Trim();
		}

		/// <summary>
		/// Reads the next fileStart/fileEnd block from idx, advancing idx past it. Returns false at
		/// the end of input or when the start marker has no parameters. A second parameter that
		/// parses as false marks the document to be closed after setup.
		/// </summary>
		private bool GetNextFile(string code, ref int idx, out string fileName, out string fileCode, out DocumentFinalState state)
		{
			fileName = string.Empty;
			fileCode = string.Empty;
			state = DocumentFinalState.Opened;

			// fileCode receives the body between the start marker and the end marker, while the
			// returned text is the parameter part of the start marker.
			string text = GetNameWithParameters(code, ref idx, STR_FileStartMarker, STR_FileEndMarker, out fileCode);
			if (idx < 0)
				return false;

			string[] parameters = RetriveParameters(text);
			if ((parameters == null) || (parameters.Length < 1))
				return false;

			string file = parameters[0];
			bool docShouldBeOpened;
			if (parameters.Length > 1 &&
				 !string.IsNullOrEmpty(parameters[1]) &&
				 Boolean.TryParse(parameters[1], out docShouldBeOpened) && !docShouldBeOpened)
				state = DocumentFinalState.Closed;

			fileName = GetFileName(file);

			return true;
		}

		/// <summary>
		/// Returns the text between `&lt;&lt;:` plus startMarkerName and the next suffix, and puts
		/// the text after that suffix up to the formatted end marker into subText. idx moves past
		/// the end marker, or becomes -1 when no start marker follows.
		/// </summary>
		private string GetNameWithParameters(string code, ref int idx, string startMarkerName, string endMarkerName, out string subText)
		{
			subText = string.Empty;

			string fsm = STR_MarkerPrefix + startMarkerName;
			string fem = FormatMarkerText(endMarkerName);
			idx = code.IndexOf(fsm, idx);
			if (idx < 0)
				return string.Empty;

			// Both searches begin at the start marker, so the suffix found is the one closing this
			// start marker and the end marker is the first one after it.
			int markerEndIndex = code.IndexOf(STR_MarkerSuffix, idx);
			int outMarkerStartIndex = code.IndexOf(fem, idx);
			if ((markerEndIndex < 0) || (outMarkerStartIndex < 0))
				return string.Empty;

			int markerEndBeginningIndex = idx + fsm.Length;
			int subTextStartIndex = markerEndIndex + STR_MarkerSuffix.Length;
			string rString = code.Substring(subTextStartIndex, outMarkerStartIndex - subTextStartIndex);
			subText = rString;
			idx = outMarkerStartIndex + fem.Length;

			return code.Substring(markerEndBeginningIndex, markerEndIndex - markerEndBeginningIndex);
		}

		/// <summary>
		/// Splits the test file into separate sources. Without any file marker the whole file
		/// becomes one source at its own path. Otherwise each block becomes a file beside the test
		/// file, and the parallel output arrays give path, code and final state for each.
		/// </summary>
		private string[] SeparateFiles(string filePath, out string[] createdFilePaths, out DocumentFinalState[] stayOpened)
		{
			string fileStartMarker = "<<:fileStart";
			string allCode;
			using (StreamReader streamReader = new StreamReader(filePath, Encoding.GetEncoding(1252)))
			{
				allCode = streamReader.ReadToEnd();
			}

			if (allCode.IndexOf(fileStartMarker) < 0)
			{
				createdFilePaths = new string[] { filePath };
				stayOpened = new DocumentFinalState[1];
				return new string[] { allCode };
			}

			ArrayList codes = new ArrayList();
			ArrayList paths = new ArrayList();
			ArrayList isOpenedList = new ArrayList();

			int id = 0;
			int startIdx = 0;
			string name;
			string code;
			DocumentFinalState isOpened = DocumentFinalState.Opened;

			string filePath_ = string.Empty;
			string mainCode = string.Empty;
			DocumentFinalState mainState = DocumentFinalState.Opened;

			// The loop ends at the first block that GetNextFile rejects, so any blocks after it
			// are ignored.
			while (GetNextFile(allCode, ref startIdx, out name, out code, out isOpened))
			{
				string fileName = Path.GetFileNameWithoutExtension(filePath);
				string actualName = name;
				// Unnamed blocks are numbered after the test file name, so for "Sample.cs" they
				// become Sample1, Sample2 and so on.
				if (CodeRush.StrUtil.IsNullOrEmpty(actualName))
				{
					id = id + 1;
					actualName = string.Format("{0}{1}", fileName, id);
				}

				// The block named Test is held back and appended last, so it is opened last and
				// becomes the active document.
				if (actualName == "Test")
				{
					filePath_ = ChangeFileName(filePath, actualName);
					mainCode = code;
					mainState = isOpened;
				}
				else
				{
					codes.Add(code);
					paths.Add(ChangeFileName(filePath, actualName));
					isOpenedList.Add(isOpened);
				}
			}

			if (!CodeRush.StrUtil.IsNullOrEmpty(filePath_))
			{
				codes.Add(mainCode);
				paths.Add(filePath_);
				isOpenedList.Add(mainState);
			}

			createdFilePaths = (String[])paths.ToArray(typeof(string));
			stayOpened = (DocumentFinalState[])isOpenedList.ToArray(typeof(DocumentFinalState));

			return (String[])codes.ToArray(typeof(string));
		}

		/// <summary>
		/// Splits the test file and writes each piece, returning one marker collection per created
		/// file in the same order as createdFilePaths.
		/// </summary>
		private NameValueCollection[] PrepareTestFiles(string testFilePath, out string[] createdFilePaths, out DocumentFinalState[] docsState)
		{
			string[] codes = SeparateFiles(testFilePath, out createdFilePaths, out docsState);
			int count = createdFilePaths.Length;
			NameValueCollection[] markers = new NameValueCollection[count];

			for (int i = 0; i < count; i++)
				markers[i] = PrepareTestFile(createdFilePaths[i], codes[i]);

			return markers;
		}


		private bool MarkerIsLink(string markerText)
		{
			return MarkerIsLinkStart(markerText) || MarkerIsLinkEnd(markerText);
		}

		private bool MarkerIsLinkStart(string markerText)
		{
			return (markerText == STR_LinkStartMarker);
		}

		private bool MarkerIsLinkEnd(string markerText)
		{
			return (markerText == STR_LinkEndMarker);
		}

		/// <summary>
		/// Uses a prefix check because a multi-link start marker may carry parameters after its
		/// name, while the end marker must match exactly.
		/// </summary>
		private bool MarkerIsMultiLink(string lMarkerText)
		{
			if (string.IsNullOrEmpty(lMarkerText))
				return false;
			return lMarkerText.StartsWith(STR_MLinkStart);
		}

		private bool MarkerIsMultiLinkEnd(string markerText)
		{
			return (markerText == STR_MLinkEnd);
		}

		private bool MarkerIsField(string markerText)
		{
			return MarkerIsFieldStart(markerText) || MarkerIsFieldEnd(markerText);
		}

		private bool MarkerIsFieldStart(string markerText)
		{
			return (markerText == STR_FieldStartMarker);
		}

		private bool MarkerIsFieldEnd(string markerText)
		{
			return (markerText == STR_FieldEndMarker);
		}

		/// <summary>
		/// Turns the marker collection of the active document into editor state. It binds each
		/// marker position to a SourcePoint, then walks the markers in document order and
		/// dispatches each one by name. Start and end markers of the same kind must alternate; a
		/// second start or an unmatched end throws InvalidOperationException.
		/// </summary>
		private void CreateMarkers(NameValueCollection markers, Hashtable mLinkContainers)
		{
			if (_Markers == null)
				_Markers = new Dictionary<string, EditPoint>();

			_Markers.Clear();

			if	(	(markers == null) ||
					(markers.Count == 0)	)
				return;

			int linkStart = -1;
			int fieldStart = -1;
			int mLinkStart = -1;
			int blockStart = -1;
			string lMarkerText = string.Empty;
			// One storage and one linkLists table per document, so plain links are grouped only
			// within a document.
			ILinkedIdentifierStorage storage = CodeRush.LinkedIdentifiers.GetStorage(ActiveDocument);
			Hashtable linkLists = new Hashtable();

			// Entry i of _Points is the position of marker i, because BindMarkerPoints reads the
			// keys in the same order.
			_Points = BindMarkerPoints(markers);

			try
			{
				for (int i = 0; i < markers.Count; i++)
				{
					// Each key is unique, so every entry holds exactly one value.
					string markerText = markers.GetValues(i)[0];

					// The plain "marker" name drops an editor marker at that position instead of
					// being stored as a named point.
					if (markerText == STR_Marker)
						CodeRush.Markers.Drop(ActiveDocument, GetSourcePointFromIndex(i, _Points));
					else if (MarkerIsLinkStart(markerText))
					{
						if (linkStart >= 0)
							throw new InvalidOperationException("A <<:linkStart:>> tag was found but <<:linkEnd:>> was expected.");
						linkStart = i;
					}
					else if (MarkerIsLinkEnd(markerText))
					{
						if (linkStart < 0)
							throw new InvalidOperationException("A <<:linkEnd:>> tag was found without a matching <<:linkStart:>> tag.");
						CreateLink(storage, linkLists, linkStart, i);
						linkStart = -1;
					}
					else if (MarkerIsFieldStart(markerText))
					{
						if (fieldStart >= 0)
							throw new InvalidOperationException("A <<:fieldStart:>> tag was found but <<:fieldEnd:>> was expected.");
						fieldStart = i;
					}
					else if (MarkerIsFieldEnd(markerText))
					{
						if (fieldStart < 0)
							throw new InvalidOperationException("A <<:fieldEnd:>> tag was found without a matching <<:fieldStart:>> tag.");
						CreateField(fieldStart, i);
						fieldStart = -1;
					}
					else if (MarkerIsMultiLink(markerText))
					{
						if (mLinkStart >= 0)
							throw new InvalidOperationException("A <<:mLinkStart:>> tag was found but <<:mLinkEnd:>> was expected.");
						mLinkStart = i;
						lMarkerText = markerText;
					}
					else if (MarkerIsMultiLinkEnd(markerText))
					{
						if (mLinkStart < 0)
							throw new InvalidOperationException("A <<:mLinkEnd:>> tag was found without a matching <<:mLinkStart:>> tag.");
						CreateMultiLink(lMarkerText, mLinkContainers, mLinkStart, i);
						mLinkStart = -1;
						lMarkerText = string.Empty;
					}
					else if (markerText == STR_BlockStartMarker)
					{
						if (blockStart >= 0)
							throw new InvalidOperationException("A <<:blockStart:>> tag was found but <<:blockEnd:>> was expected.");
						blockStart = i;
					}
					else if (markerText == STR_BlockEndMarker)
					{
						if (blockStart < 0)
							throw new InvalidOperationException("A <<:blockEnd:>> tag was found without a matching <<:blockStart:>> tag.");
						AddBlockRange(blockStart, i);
						blockStart = -1;
					}
					else if (SupportTextCommands && MarkerIsTextCommand(markerText))
						ExpandTextCommand(markerText, i);
					else if (!MarkerIsLink(markerText) && !MarkerIsField(markerText) && !ContainsMarker(markerText))
					{
						// Any remaining name becomes a named edit point; when a name repeats, only
						// its first occurrence is kept, and the fourth argument names the edit
						// point after the marker.
						EditPoint editPoint = CodeRush.EditPoints.New(ActiveDocument, _Points[i], true, markerText);
						_Markers.Add(markerText, editPoint);
					}
				}
			}
			finally
			{
				// Bound points follow text inserted by text-command expansion, so binding is
				// removed here and the list is discarded even when a marker pair throws.
				if (PointBindingNeeded)
					foreach (SourcePoint point in _Points)
						point.RemoveBinding();
				_Points = null;
			}
		}

		/// <summary>
		/// Adds a block range between two marker positions to BlockRanges; it also sets the flag
		/// that ContainsFields reports.
		/// </summary>
		private void AddBlockRange(int start, int end)
		{
			if (start < 0 || end < 0)
				return;

			_ContainsFields = true;

			SourcePoint startPoint = GetSourcePointFromIndex(start, _Points);
			SourcePoint endPoint = GetSourcePointFromIndex(end, _Points);

			BlockRanges.Add(new SourceRange(startPoint, endPoint));
		}

		/// <summary>
		/// Parses the offset before the dot in each key, so "4.2" gives offset 4, and converts it
		/// into a SourcePoint of the active document.
		/// </summary>
		private List<SourcePoint> BindMarkerPoints(NameValueCollection markers)
		{
			List<SourcePoint> points = new List<SourcePoint>();
			if (markers == null || markers.Count == 0)
				return points;

			for (int i = 0; i < markers.Count; i++)
			{
				string key = markers.Keys[i];
				int pos = key.IndexOf('.');
				int index = (pos >= 0) ? int.Parse(key.Substring(0, pos)) : int.Parse(key);
				SourcePoint point = GetSourcePointFromIndex(index);
				// Binding lets the point move with later edits, which is needed only when text
				// commands insert text while markers are still being processed.
				if (PointBindingNeeded)
					point.BindToCode(ActiveDocument);

				points.Add(point);
			}

			return points;
		}

		private void ExpandTextCommand(string markerText, int markerIndex)
		{
			int leftCommandLenth = STR_TextCommandStartMarker.Length + STR_MarkerSuffix.Length;
			int rightCommandLength = STR_MarkerPrefix.Length + STR_TextCommandEndMarker.Length;

			// Strips "textCommandStart:>>" (19 characters) and "<<:textCommandEnd" (17
			// characters); for the 39-character text "textCommandStart:>>foo<<:textCommandEnd"
			// this leaves "foo".
			string expansionText = markerText.Substring(leftCommandLenth, markerText.Length - leftCommandLenth - rightCommandLength);
			SourcePoint itemToReplaceStart = GetSourcePointFromIndex(markerIndex, _Points);

			// Markers nested inside the command body are rewritten into the editor's own
			// text-command delimiters before expansion.
			expansionText = expansionText.Replace(STR_MarkerPrefix, CodeRush.Constants.TextCommandBegin.ToString());
			expansionText = expansionText.Replace(STR_MarkerSuffix, CodeRush.Constants.TextCommandEnd.ToString());

			// The expansion is inserted at the position of the command's start marker, which is
			// why marker points must be bound while this runs.
			CodeRush.TextExpansions.Insert(ActiveDocument, itemToReplaceStart, expansionText, false, true);
		}

		private bool MarkerIsTextCommand(string markerText)
		{
			return markerText.StartsWith(STR_TextCommandStartMarker) &&
				 markerText.EndsWith(STR_TextCommandEndMarker);
		}

		/// <summary>
		/// Called once per opened document, after caret positioning and before parsing, with the
		/// named markers of that document.
		/// </summary>
		protected virtual void ProcessCustomMarkers(Dictionary<string, EditPoint> markers)
		{
		}

		/// <summary>
		/// Reports the first differing character within the common length; "abcX" against expected
		/// "abcY" gives "abc&lt;---Expected Y but was X.", and when one line is a prefix of the
		/// other the result is empty.
		/// </summary>
		private string GetLinesDifference(string line, string expectedLine, bool ignoreCase)
		{
			for (int i = System.Math.Min(line.Length, expectedLine.Length), j = 0; j < i; j++)
			{
				if(String.Compare(line[j].ToString(), expectedLine[j].ToString(), ignoreCase) != 0)
					return line.Substring(0, j) + "<---" + string.Format("Expected {0} but was {1}.\r\n", expectedLine[j], line[j]);
			}

			return string.Empty;
		}

		/// <summary>
		/// Compares line counts first, then returns a message for the first differing line,
		/// numbered from 1; an empty string means the texts match.
		/// </summary>
		private string GetDifference(string text, string expectedText, bool ignoreCase)
		{
			string[] s1 = CodeRush.StrUtil.SplitLines(text);
			string[] s2 = CodeRush.StrUtil.SplitLines(expectedText);

			if	(s1.Length != s2.Length)
				return string.Format("Expected {0} lines but was {1}.", s2.Length, s1.Length);

			for (int i = 0; i < s1.Length; i++)
			{
				if(String.Compare(s1[i], s2[i], ignoreCase) != 0)
				{
					string Diff = GetLinesDifference(s1[i], s2[i], ignoreCase);
					return string.Format("Lines {0} are different.\r\nExpected:\r\n{1}\r\nBut was\r\n{2}\r\n{3}", i + 1, s2[i], s1[i], Diff);
				}
			}

			return string.Empty;
		}

		private ILinkedIdentifierInfo[] GetLinksFromElement(IElement element)
		{
			SourceFile file = element is SourceFile ? element as SourceFile : element.FirstFile as SourceFile;
			ILinkedIdentifierInfo[] links = CodeRush.LinkedIdentifiers.FindLinkRanges(file.FilePath, (SourceRange)element.FirstRange);
			return links;
		}

		/// <summary>
		/// Same lookup as GetLinksFromElement, but keeps only the first link for each range, so one
		/// expected range counts once however many lists contain it.
		/// </summary>
		private ILinkedIdentifierInfo[] GetTestLinksFromElement(IElement element)
		{
			SourceFile file = element is SourceFile ? element as SourceFile : element.FirstFile as SourceFile;
			ILinkedIdentifierInfo[] allLinks = CodeRush.LinkedIdentifiers.FindLinkRanges(file.FilePath, (SourceRange)element.FirstRange);

			// Filter out duplicate links
			Hashtable hash = new Hashtable();
			List<ILinkedIdentifierInfo> filteredLinks = new List<ILinkedIdentifierInfo>();
			foreach (ILinkedIdentifierInfo linkInfo in allLinks)
			{
				if (hash.ContainsKey(linkInfo.Range))
					continue;
				filteredLinks.Add(linkInfo);
				hash.Add(linkInfo.Range, null);
			}

			return filteredLinks.ToArray();
		}

		private TextField[] GetFieldsFromElement(LanguageElement value)
		{
			TextDocument document = value.Document as TextDocument;
			Assert.IsNotNull(document, "document is null");

			TextFields fields = document.TextFields;
			if (fields == null)
				return new TextField[] { };

			ArrayList result = new ArrayList();

			for (int i = 0; i < fields.Count; i++)
			{
				TextField field = fields[i];
				SourceRange fieldValueRange = field.Range;

				// A field is counted when either of its ends lies inside the element, so fields
				// that only partly overlap the element are included.
				if	(	(!value.Range.Contains(fieldValueRange.Start)) &&
						(!value.Range.Contains(fieldValueRange.End))	)
					continue;

				result.Add(field);
			}
			return (TextField[])result.ToArray(typeof(TextField));
		}

		/// <summary>
		/// Marker positions are bound to code only in fixtures that support text commands.
		/// </summary>
		private bool PointBindingNeeded
		{
			get { return SupportTextCommands; }
		}

		#endregion

		//////////////////////////////////////////////////////////////////////////////
		#region asserts

		private string TrimAllWhiteSpaces(string text)
		{
			// Removes every whitespace character, so "a b\tc" becomes "abc".
			string result = string.Empty;

			if (text == null || text.Length == 0)
				return result;

			int count = text.Length;
			for (int i = 0; i < count; i++)
			{
				if (Char.IsWhiteSpace(text[i]))
					continue;

				result += text[i];
			}

			return result;
		}

		private void AssertCodeIsEqual(LanguageElement value, LanguageElement expectedValue, AssertResultsOptions options)
		{
			AssertCodeIsEqual(value, expectedValue, true, options);
		}

		/// <summary>
		/// Reads whole lines, from the start line through range.Height lines, through a text buffer
		/// for the file; the column offsets of the range are ignored.
		/// </summary>
		private string GetText(string fileName, SourceRange range)
		{
			ITextBuffer buffer = CodeRush.TextBuffers.Open(fileName);
			Assert.IsNotNull(buffer, string.Format("Can not open buffer for {0}", fileName));
			string[] lines = new string[range.Height];

			for (int i = 0; i < range.Height; i++)
			{
				lines[i] = buffer.GetLine(range.Start.Line + i);
			}

			return CodeRush.StrUtil.JoinLines(lines);
		}

		/// <summary>
		/// Reads from the open document when the element has one, otherwise from the element's file
		/// on disk.
		/// </summary>
		private string GetText(LanguageElement element, SourceRange range)
		{
			TextDocument document = element.Document as TextDocument;

			if(document != null)
			{
				string[] lines = document.GetLines(range.Start.Line, range.Height);
				return CodeRush.StrUtil.JoinLines(lines);
			}

			SourceFile sourceFile = element.FileNode;
			if (element is SourceFile)
				sourceFile = (SourceFile)element;

			Assert.IsNotNull(sourceFile);
			return GetText(sourceFile.Name, range);
		}

		/// <summary>
		/// Case and whitespace options normalise both texts before a single equality assertion.
		/// </summary>
		private void AssertCodeIsEqual(string valueText, string expectedText, AssertResultsOptions options)
		{
			if (IsOptionSet(options, AssertResultsOptions.IgnoreCase))
			{
				valueText = valueText.ToLower();
				expectedText = expectedText.ToLower();
			}

			if (IsOptionSet(options, AssertResultsOptions.IgnoreWhiteSpaces))
			{
				valueText = TrimAllWhiteSpaces(valueText);
				expectedText = TrimAllWhiteSpaces(expectedText);
			}

			Assert.AreEqual(valueText, expectedText, ResultFormatOptions.ColateWithExisting);
		}

		private void AssertCodeIsEqual(LanguageElement value, LanguageElement expectedValue, bool useElementRange, AssertResultsOptions options)
		{
			Assert.IsNotNull(value, "value is null");
			Assert.IsNotNull(expectedValue, "expectedValue is null");

			SourceRange valueRange = value.Range;
			SourceRange expectedValueRange = expectedValue.Range;
			// When the element range is not wanted and both elements are delimited blocks, only
			// their inner block code ranges are compared.
			if (!useElementRange && value is DelimiterCapableBlock && expectedValue is DelimiterCapableBlock)
			{
				valueRange = ((DelimiterCapableBlock)value).BlockCodeRange;
				expectedValueRange = ((DelimiterCapableBlock)expectedValue).BlockCodeRange;
			}

			string text = GetText(value, valueRange);
			string expectedText = GetText(expectedValue, expectedValueRange);
			AssertCodeIsEqual(text, expectedText, options);
		}

		private void AssertTypesAreEqual(object value, object expectedValue)
		{
			Assert.IsNotNull(value, "value is null");
			Assert.IsNotNull(expectedValue, "expectedValue is null");

			Assert.AreEqual(value.GetType().FullName, expectedValue.GetType().FullName);
		}

		/// <summary>
		/// Checks runtime types first, then optionally compares code, then recurses through detail
		/// nodes and child nodes in parallel by index.
		/// </summary>
		private void AssertElementsAreEqual(LanguageElement value, LanguageElement expectedValue, AssertResultsOptions options)
		{
			Assert.IsNotNull(value, "value is null");
			Assert.IsNotNull(expectedValue, "expectedValue is null");

			AssertTypesAreEqual(value, expectedValue);

			if (IsOptionSet(options, AssertResultsOptions.CompareCode))
				AssertCodeIsEqual(value, expectedValue, options);

			// A count mismatch forces a plain text comparison, so the failure message shows the
			// differing code.
			if (value.DetailNodeCount != expectedValue.DetailNodeCount)
				AssertCodeIsEqual(value, expectedValue, AssertResultsOptions.Default);

			for (int i = 0; i < value.DetailNodeCount; i++)
				AssertElementsAreEqual((LanguageElement)value.DetailNodes[i], (LanguageElement)expectedValue.DetailNodes[i], options);

			AssertChildrenAreEqual(value, expectedValue, options);
		}

		private void AssertChildrenAreEqual(LanguageElement value, LanguageElement expectedValue, AssertResultsOptions options)
		{
			Assert.IsNotNull(value, "value is null");
			Assert.IsNotNull(expectedValue, "expectedValue is null");

			// As with detail nodes, differing child counts trigger a text comparison of the two
			// elements.
			if (value.NodeCount != expectedValue.NodeCount)
				AssertCodeIsEqual(value, expectedValue, AssertResultsOptions.Default);

			for (int i = 0; i < value.NodeCount; i++)
				AssertElementsAreEqual((LanguageElement)value.Nodes[i], (LanguageElement)expectedValue.Nodes[i], options);
		}

		private SourceRange AdjustSourceRangeLines(SourceRange range, int lineAdjustment)
		{
			return new SourceRange(range.Start.Line + lineAdjustment, range.Start.Offset, range.End.Line + lineAdjustment, range.End.Offset);
		}

		private void AssertFieldsAreEqual(LanguageElement value, LanguageElement expectedValue)
		{
			Assert.IsNotNull(value, "value is null");
			Assert.IsNotNull(expectedValue, "expectedValue is null");

			TextField[] valueFields = GetFieldsFromElement(value);
			Assert.IsNotNull(valueFields, "valueFields is null");
			TextField[] expectedValueFields = GetFieldsFromElement(expectedValue);
			Assert.IsNotNull(expectedValueFields, "expectedValueFields is null");
			Assert.AreEqual(valueFields.Length, expectedValueFields.Length, "TextFields counts are different. Expected {0} but was {1}.", expectedValueFields.Length, valueFields.Length);

			if (valueFields.Length == 0 && expectedValueFields.Length == 0)
				return;

			for (int i = 0; i < expectedValueFields.Length; i++)
			{
				TextField expectedField = expectedValueFields[i];
				string expectedText = expectedField.Text;
				SourceRange expectedRange = AdjustSourceRangeLines(expectedField.Range, -((DocumentElement)expectedValue).StartLine);
				bool foundField = false;
				for (int j = 0; j < valueFields.Length; j++)
				{
					TextField valueField = valueFields[j];
					string valueText = valueField.Text;
					foundField = AdjustSourceRangeLines(valueField.Range, -((DocumentElement)value).StartLine) == expectedRange && valueText == expectedText;
					if (foundField)
						break;
				}
				// The reported range is shifted back into the coordinates of the tested element,
				// so it can be found in the tested code.
				Assert.IsTrue(foundField, "Could not find a field with Range = {0} and Text = '{1}'.", AdjustSourceRangeLines(expectedRange, ((DocumentElement)value).StartLine), expectedText);
			}
		}

		/// <summary>
		/// Each file must have exactly one open view; the selection is compared only when the
		/// expected selection spans text, so an empty or single-point expected selection passes.
		/// </summary>
		private void AssertSelectionsAreEqual(SourceFile file, SourceFile expectedFile)
		{
			Assert.IsNotNull(file, "file is null");
			Assert.IsNotNull(expectedFile, "expectedFile is null");

			TextDocument document = CodeRush.Documents.GetTextDocument(file.FilePath);
			TextDocument expectedDocument = CodeRush.Documents.GetTextDocument(expectedFile.FilePath);

			Assert.IsNotNull(document, "document is null");
			Assert.IsNotNull(expectedDocument, "expectedDocument is null");

			TextView[] views = document.GetTextViews();
			TextView[] expectedViews = expectedDocument.GetTextViews();

			Assert.IsNotNull(views, "views is null");
			Assert.IsTrue(views.Length == 1, "views count is not equal 1");
			Assert.IsNotNull(expectedViews, "expectedViews is null");
			Assert.IsTrue(expectedViews.Length == 1, "expectedViews count is not equal 1");

			TextView view = views[0];
			TextView expectedView = expectedViews[0];

			Assert.IsNotNull(document, "view is null");
			Assert.IsNotNull(expectedDocument, "expectedView is null");

			TextViewSelection selection = view.Selection;
			TextViewSelection expectedSelection = expectedView.Selection;

			Assert.IsNotNull(view, "selection is null");
			Assert.IsNotNull(expectedView, "expectedSelection is null");

			SourceRange range = selection.Range.LogicalRange;
			SourceRange expectedRange = expectedSelection.Range.LogicalRange;

			if (!expectedRange.IsEmpty && !expectedRange.IsPoint)
				Assert.IsTrue(range == expectedRange, "Selections ranges are different. Expected range = {0} but was {1}.", expectedRange, range);
		}

		/// <summary>
		/// Like AssertFieldsAreEqual but for linked identifiers: counts must match and every
		/// expected link must have one with equal text at the same element-relative range. Expected
		/// links are de-duplicated by range while tested links are not.
		/// </summary>
		private void AssertLinksAreEqual(LanguageElement value, LanguageElement expectedValue)
		{
			Assert.IsNotNull(value, "value is null");
			Assert.IsNotNull(expectedValue, "expectedValue is null");

			ILinkedIdentifierInfo[] valueLinks = GetLinksFromElement(value);
			Assert.IsNotNull(valueLinks, "valueLinks is null");
			ILinkedIdentifierInfo[] expectedValueLinks = GetTestLinksFromElement(expectedValue);
			Assert.IsNotNull(expectedValueLinks, "expectedValueLinks is null");
			Assert.AreEqual(valueLinks.Length, expectedValueLinks.Length, "Link counts are different. Expected {0} but was {1}.", expectedValueLinks.Length, valueLinks.Length);

			if (valueLinks.Length == 0 && expectedValueLinks.Length == 0)
				return;

			for (int i = 0; i < expectedValueLinks.Length; i++)
			{
				ILinkedIdentifierInfo expectedLinkInfo = expectedValueLinks[i];
				string expectedText = expectedLinkInfo.Text;
				SourceRange expectedRange = AdjustSourceRangeLines(expectedLinkInfo.Range, -((DocumentElement)expectedValue).StartLine);
				bool foundLink = false;
				for (int j = 0; j < valueLinks.Length; j++)
				{
					ILinkedIdentifierInfo valueLinkInfo = valueLinks[j];
					string valueText = valueLinkInfo.Text;
					foundLink = AdjustSourceRangeLines(valueLinkInfo.Range, -((DocumentElement)value).StartLine) == expectedRange && valueText == expectedText;
					if (foundLink)
						break;
				}
				Assert.IsTrue(foundLink, "Could not find a link with Range = {0} and Text = '{1}'.", AdjustSourceRangeLines(expectedRange, ((DocumentElement)value).StartLine), expectedText);
			}
		}

		/// <summary>
		/// Looks only at the direct children of the file and returns the first whose name matches
		/// exactly.
		/// </summary>
		private LanguageElement FindElementInRoot(SourceFile scope, string name)
		{
			foreach (LanguageElement node in scope.Nodes)
				if (node.Name == name)
					return node;

			return null;
		}
		#endregion

		//////////////////////////////////////////////////////////////////////////////
		#region convenience methods

		protected bool FindFile(string name, out SourceFile file)
		{
			return FindFile(name, out file, true);
		}

		/// <summary>
		/// Searches all files of the active project and returns the first whose name matches
		/// case-insensitively, with or without its extension depending on cropExtension.
		/// </summary>
		protected bool FindFile(string name, out SourceFile file, bool cropExtension)
		{
			file = null;
			if (CodeRush.StrUtil.IsNullOrEmpty(name))
				return false;

			IList<SourceFile> files = CodeRush.Source.ActiveProject.AllFiles;
			foreach (SourceFile currentFile in files)
			{
				if (currentFile != null)
				{
					string fileName = cropExtension ? Path.GetFileNameWithoutExtension(currentFile.Name) : Path.GetFileName(currentFile.Name);
					if (string.Compare(fileName, name, true) == 0)
					{
						file = currentFile;
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Activates the named project file and refreshes the cached document, view and parsed file
		/// node, failing the test if the file cannot be found or opened.
		/// </summary>
		protected void ActivateFile(string name)
		{
			if (string.IsNullOrEmpty(name))
				return;

			SourceFile file;
			FindFile(name, out file);
			Assert.IsNotNull(file, string.Format("Can't find file in project {0}", name));
			CodeRush.File.Activate(file.Name);
			UpdateDocumentAndView();
			Assert.IsNotNull(ActiveDocument, string.Format("Can't open/activate document {0}", name));
			SetFileNode((SourceFile)ActiveDocument.FileNode);
		}

		/// <summary>
		/// Retrieves all blocks of fields on Document.
		/// </summary>
		/// <param name="document">Document to work with.</param>
		/// <returns>A field's ranges collection.</returns>
		private SourceRangeCollection GetAllFields(TextDocument document)
		{
			// Ranges are stored as tab-expanded columns, so once tabs become spaces each stored
			// column equals the new offset and RestoreFields can use the stored ranges directly.
			SourceRangeCollection collection = new SourceRangeCollection();

			if (document == null)
				return collection;

			for (int i = 0; i < document.TextFields.Count; i++)
			{
				SourceRange fr = document.TextFields[i].Range;
				int startColumn = document.OffsetToTabColumn(fr.Start.Line, fr.Start.Offset);
				int endColumn = document.OffsetToTabColumn(fr.End.Line, fr.End.Offset);
				collection.Add(new SourceRange(fr.Start.Line, startColumn, fr.End.Line, endColumn));
			}

			return collection;
		}

		/// <summary>
		/// Retrieves all blocks of links on Document.
		/// </summary>
		/// <param name="document">Document to work with.</param>
		/// <returns>A links' ranges collection.</returns>
		protected SourceRangeCollection GetAllLinks(TextDocument document)
		{
			SourceRangeCollection collection = new SourceRangeCollection();

			if (document == null)
				return collection;

			// Like GetAllFields, converts each link range to tab-expanded columns so it survives
			// untabifying.
			ILinkedIdentifier[] linkedIds = CodeRush.LinkedIdentifiers.Find(document, document.Range);

			if (linkedIds == null)
				return collection;

			for (int i = 0; i < linkedIds.Length; i++)
			{
				SourceRange lr = linkedIds[i].Range;
				int startColumn = document.OffsetToTabColumn(lr.Start.Line, lr.Start.Offset);
				int endColumn = document.OffsetToTabColumn(lr.End.Line, lr.End.Offset);
				collection.Add(new SourceRange(lr.Start.Line, startColumn, lr.End.Line, endColumn));
			}

			return collection;
		}

		private void RestoreFields(TextDocument document, SourceRangeCollection ranges)
		{
			if (document == null || ranges == null)
				return;

			int count = ranges.Count;
			for (int i = 0; i < count; i++)
			{
				// Recreates one field per saved range; the original field objects were cleared
				// before untabifying.
				EditPoint startEditPoint = CodeRush.EditPoints.New(document, ranges[i].Start);
				EditPoint endEditPoint = CodeRush.EditPoints.New(document, ranges[i].End);

				TextField field = new TextField(startEditPoint, endEditPoint);
				document.TextFields.Add(field);
			}
		}

		private void RestoreLinks(TextDocument document, SourceRangeCollection ranges)
		{
			if (document == null || ranges == null || ranges.Count == 0)
				return;

			// All restored ranges are added to one new list, so any earlier grouping of links into
			// separate lists is not kept.
			ILinkedIdentifierList linkedIdentifierList = CodeRush.LinkedIdentifiers.GetStorage(document).NewList(LinkedIdentifierListOptions.TrackingNameChanges);
			int count = ranges.Count;
			for (int i = 0; i < count; i++)
			{
				linkedIdentifierList.Add(ranges[i]);
			}
		}

		public SourceFile FindTestFile()
		{
			SourceFile file;
			if (!FindFile("Test", out file))
				return null;

			return file;
		}

		public SourceFile FindResultFile()
		{
			SourceFile file;
			if (!FindFile("Result", out file))
				return null;

			return file;
		}

		protected void AssertResults()
		{
			AssertResults(AssertResultsOptions.Default);
		}

		/// <summary>
		/// In two-file mode, with files named Test and Result, the files themselves are compared;
		/// otherwise the top-level elements named Test and Result of the active file are compared.
		/// Element comparison takes precedence, and code comparison runs only when CompareElements
		/// is absent.
		/// </summary>
		protected void AssertResults(AssertResultsOptions options)
		{
			SourceFile testFile = null;
			SourceFile resultFile = null;

			if (FindFile("Test", out testFile) && FindFile("Result", out resultFile))
			{
				if (IsOptionSet(options, AssertResultsOptions.CompareElements))
				{
					AssertChildrenAreEqual(testFile, resultFile, options);
					return;
				}

				if (IsOptionSet(options, AssertResultsOptions.CompareCode))
					AssertCodeIsEqual(testFile, resultFile, false, options);
			}
			else
			{
				LanguageElement test = FindElementInRoot(ActiveFileNode, "Test");
				Assert.IsNotNull(test, "Could not locate \"Test\"");
				LanguageElement result = FindElementInRoot(ActiveFileNode, "Result");
				Assert.IsNotNull(result, "Could not locate \"Result\"");

				if (IsOptionSet(options, AssertResultsOptions.CompareElements))
				{
					AssertChildrenAreEqual(test, result, options);
					return;
				}

				if (IsOptionSet(options, AssertResultsOptions.CompareCode))
					AssertCodeIsEqual(test, result, false, options);
			}
		}

		/// <summary>
		/// Compares a named top-level element of one file with one of another file; file names are
		/// matched including their extensions.
		/// </summary>
		protected void AssertResults(string testFileName, string testNamespace, string resultFileName, string resultNamespace, AssertResultsOptions options)
		{
			Assert.IsFalse(string.IsNullOrEmpty(testNamespace));
			Assert.IsFalse(string.IsNullOrEmpty(resultNamespace));

			SourceFile testFile = null;
			SourceFile resultFile = null;
			Assert.IsTrue(FindFile(testFileName, out testFile, false) && FindFile(resultFileName, out resultFile, false));

			LanguageElement test = FindElementInRoot(testFile, testNamespace);
			Assert.IsNotNull(test, string.Format("Could not locate \"{0}\"", testNamespace));
			LanguageElement result = FindElementInRoot(resultFile, resultNamespace);
			Assert.IsNotNull(result, string.Format("Could not locate \"{0}\"", resultNamespace));

			if (IsOptionSet(options, AssertResultsOptions.CompareElements))
			{
				AssertChildrenAreEqual(test, result, options);
				return;
			}

			if (IsOptionSet(options, AssertResultsOptions.CompareCode))
				AssertCodeIsEqual(test, result, false, options);
		}

		protected void AssertResults(SourceRange valueRange, SourceRange expectedValue, AssertResultsOptions options)
		{
			TextDocument document = CodeRush.Documents.ActiveTextDocument;
			Assert.IsNotNull(document, "ActiveTextDocument is null");
			AssertResults(document.FullName, valueRange, expectedValue, options);
		}

		/// <summary>
		/// Both ranges are read from the same file, so this compares two regions of one document
		/// line by line.
		/// </summary>
		protected void AssertResults(string fileName, SourceRange valueRange, SourceRange expectedValue, AssertResultsOptions options)
		{
			Assert.IsFalse(valueRange.IsEmpty, "valueRange is empty");
			Assert.IsFalse(expectedValue.IsEmpty, "expectedValue is empty");
			Assert.IsFalse(string.IsNullOrEmpty(fileName), "fileName is empty");

			string valueText = GetText(fileName, valueRange);
			string expectedText = GetText(fileName, expectedValue);
			AssertCodeIsEqual(valueText, expectedText, options);
		}

		protected void AssertSelections()
		{
			AssertSelections("Test", "Result");
		}

		/// <summary>
		/// Does nothing unless both files exist.
		/// </summary>
		protected void AssertSelections(string test, string result)
		{
			SourceFile testFile = null;
			SourceFile resultFile = null;

			if (FindFile(test, out testFile) && FindFile(result, out resultFile))
				AssertSelectionsAreEqual(testFile, resultFile);
		}

		protected void AssertLinks()
		{
			AssertLinks("Test", "Result", false);
		}

		protected void AssertLinks(string testFileName, string resultFileName)
		{
			AssertLinks(testFileName, resultFileName, true);
		}

		/// <summary>
		/// Falls back to the Test and Result elements of the active file when either file is
		/// missing; with checkFilesOnly set, a missing file fails the test first.
		/// </summary>
		protected void AssertLinks(string testFileName, string resultFileName, bool checkFilesOnly)
		{
			SourceFile testFile = null;
			SourceFile resultFile = null;

			if (FindFile(testFileName, out testFile) && FindFile(resultFileName, out resultFile))
			{
				AssertLinksAreEqual(testFile, resultFile);
				return;
			}

			if (checkFilesOnly)
			{
				Assert.IsNotNull(testFile, string.Format("Can't locate file {0}", Path.GetFileName(testFileName)));
				Assert.IsNotNull(resultFile, string.Format("Can't locate file {0}", Path.GetFileName(resultFileName)));
			}

			LanguageElement test = FindElementInRoot(ActiveFileNode, "Test");
			Assert.IsNotNull(test, "Could not locate \"Test\"");
			LanguageElement result = FindElementInRoot(ActiveFileNode, "Result");
			Assert.IsNotNull(result, "Could not locate \"Result\"");
			AssertLinksAreEqual(test, result);
		}

		protected void AssertFields()
		{
			SourceFile testFile = null;
			SourceFile resultFile = null;

			if (FindFile("Test", out testFile) && FindFile("Result", out resultFile))
			{
				AssertFieldsAreEqual(testFile, resultFile);
				return;
			}

			LanguageElement test = FindElementInRoot(ActiveFileNode, "Test");
			Assert.IsNotNull(test, "Could not locate \"Test\"");
			LanguageElement result = FindElementInRoot(ActiveFileNode, "Result");
			Assert.IsNotNull(result, "Could not locate \"Result\"");
			AssertFieldsAreEqual(test, result);
		}

		protected void Untabify()
		{
			Untabify(ActiveDocument);
		}

		private IEnumerable<ISavedSelection> SaveViewSelections(TextDocument document)
		{
			return Array.ConvertAll<TextView, ISavedSelection>(document.GetTextViews(false), view => view.Selection.Save());
		}

		/// <summary>
		/// Saves every view's selection, removes links and fields, untabifies the whole document,
		/// then restores links and fields from their column ranges. The selections are restored and
		/// disposed even when this fails, and the document is reparsed afterwards.
		/// </summary>
		protected void Untabify(TextDocument document)
		{
			IEnumerable<ISavedSelection> savedSelections = SaveViewSelections(document);
			try
			{
				SourceRangeCollection links = GetAllLinks(document);
				SourceRangeCollection fields = GetAllFields(document);

				// Links and fields are removed first so that untabifying does not leave them on
				// shifted ranges; they are recreated from the saved column ranges.
				CodeRush.LinkedIdentifiers.BreakAllLinksInRange(document, document.Range);
				document.TextFields.Clear();
				document.Untabify(document.Range);

				RestoreLinks(document, links);
				RestoreFields(document, fields);
			}
			finally
			{
				foreach (ISavedSelection savedSelection in savedSelections)
				{
					savedSelection.Restore();
					((IDisposable)savedSelection).Dispose();
				}
			}

			ParseIfTextChanged(document);
		}

		/// <summary>
		/// Each document is activated before it is untabified; the originally active document is
		/// reactivated afterwards unless it was disposed meanwhile.
		/// </summary>
		protected void UntabifyAllDocuments()
		{
			TextDocument activeDocument = ActiveDocument;
			foreach (TextDocument document in CodeRush.Documents.AllTextDocuments)
			{
				document.Activate();
				Untabify(document);
			}

			if (activeDocument.IsDisposing || activeDocument.IsDisposed)
				return;

			CodeRush.Documents.Activate(activeDocument);
		}

		protected void Format()
		{
			Format(ActiveDocument);
		}

		protected void Format(TextDocument document)
		{
			if (document == null)
				return;

			document.Format();
			ParseIfTextChanged(document);
		}

		protected void FormatAllDocuments()
		{
			foreach (TextDocument document in CodeRush.Documents.AllTextDocuments)
			{
				// XAML documents are skipped.
				if (!CodeRush.Language.IsXAMLLanguage(document.LanguageExtension.LanguageID))
					Format(document);
			}
		}

		protected void ForceParse()
		{
			ForceParse(ActiveDocument);
		}

		protected void ForceParse(TextDocument document)
		{
			// Inserting and deleting one space leaves the text unchanged but marks the document as
			// changed, so the following call really reparses it.
			document.InsertText(1, 1, " ");
			document.DeleteText(1, 1, 1, 2);
			document.ParseIfTextChanged();

			if (document == ActiveDocument)
				SetFileNode((SourceFile)ActiveDocument.FileNode);
		}

		protected void ForceParseAllDocuments()
		{
			foreach (TextDocument document in CodeRush.Documents.AllTextDocuments)
				ForceParse(document);
		}

		protected void ParseIfTextChanged()
		{
			ParseIfTextChanged(ActiveDocument);
		}

		/// <summary>
		/// The cached file node is refreshed only for the active document, and the assertion still
		/// requires a cached file node after parsing any document.
		/// </summary>
		protected void ParseIfTextChanged(TextDocument document)
		{
			if (document == null)
				return;

			document.ParseIfTextChanged();
			if (document == _ActiveDocument)
				_ActiveFileNode = (SourceFile)_ActiveDocument.FileNode;

			Assert.IsNotNull(_ActiveFileNode);
		}

		/// <summary>
		/// Syncs the active project's symbols when there is a project and then raises the
		/// solution-parsed event in either case.
		/// </summary>
		protected void SyncProjectSymbols()
		{
			ProjectElement project = CodeRush.Source.ActiveProject;
			if (project != null)
				project.SyncProjectSymbolsAfterWait();

			EventNexus.OnSolutionParsed();
		}

		/// <summary>
		/// Uses the target marker of the most recently prepared document; without one the caret
		/// stays where it is.
		/// </summary>
		protected void MoveToTarget()
		{
			if (!_Markers.ContainsKey(STR_TargetMarker))
				return;

			EditPoint target = _Markers[STR_TargetMarker];
			ActiveCaret.MoveTo(target.ToSourcePoint());
		}

		protected void SetUpHelper(TestHelper helper)
		{
			if (helper == null)
				return;

			helper.SetActiveDocument(ActiveDocument);
			helper.SetActiveView(ActiveView);
		}

		/// <summary>
		/// Applies code style only for a specific language, then editor settings and options, and
		/// reloads options; OnRestoreOptions undoes the same steps.
		/// </summary>
		protected void OnUpdateOptions(TestHelper helper)
		{
			if (helper == null)
				return;

			if (Language != Language.Unspecified)
				helper.UpdateCodeStyle(Language);

			helper.UpdateVSSettings(Language);
			helper.UpdateOptions();
			helper.ReloadOptions();
		}

		protected void OnRestoreOptions(TestHelper helper)
		{
			if (helper == null)
				return;

			helper.RestoreVSSettings();
			helper.RestoreOptions();
			helper.ReloadOptions();
		}

		protected void OnAfterExecute(TestHelper helper)
		{
			if (helper == null)
				return;

			helper.AfterExecute();
		}

		protected virtual void AddCustomReference(TestProject project)
		{
		}

		#endregion

		//////////////////////////////////////////////////////////////////////////////
		#region test file handling

		protected override void Dispose(bool disposing)
		{
			// The provider is disposed only on explicit disposal, and the field is cleared so the
			// provider is not used again.
			if (disposing)
			{
				_TestProvider.Dispose();
				_TestProvider = null;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Matching is case-sensitive, so ".CS" gives Unspecified.
		/// </summary>
		private Language GetLanguageFromFileExt(string extension)
		{
			switch (extension)
			{
				case ".cs":
					return Language.CSharp;
				case ".vb":
					return Language.Basic;
				case ".cpp":
					return Language.CPlusPlus;
				case ".aspx":
				case ".html":
				case ".htm":
					return Language.ASP;
				case ".js":
					return Language.JavaScript;
				default:
					return Language.Unspecified;
			}
		}

		private TestProject AddProject(TestSolution solution, string testFilePath)
		{
			Language language = Language;
			if (language == Language.Unspecified)
				language = GetLanguageFromFileExt(Path.GetExtension(testFilePath));

			TestProject project = solution.AddProject(language);
			// Each language gets its own default references before the AddCustomReference hook
			// runs.
			if (language == Language.XAML)
			{
				project.AddReference("PresentationFramework");
				project.AddReference("PresentationCore");
				project.AddReference("WindowsBase");
			}
			else if (language == Language.ASP)
			{
				project.AddReference("System.Web");
			}
			else
			{
				project.AddReference("System.Drawing");
				project.AddReference("System.Windows.Forms");
				project.AddReference("System.Xml");
			}

			AddCustomReference(project);
			return project;
		}

		/// <summary>
		/// Opens every prepared file in order and applies its markers. Multi-link containers are
		/// shared across the files, and the selection of the document that had a caret is restored
		/// at the end. Files marked as closed are saved and closed, unless they held the caret.
		/// </summary>
		private void OpenTestFiles(TestProject project, string testFilePath)
		{
			string[] createdFilePaths = null;
			DocumentFinalState[] docsState = null;
			// Suppression is paired with the restore in the finally block, so it is undone even
			// when marker processing throws.
			CodeRush.VSSettings.SuppressVBPrettyListing();
			Hashtable mLinkContainers = new Hashtable();
			ISavedSelection caretSelection = null;
			TextDocument caretDocument = null;

			try
			{
				NameValueCollection[] markers = PrepareTestFiles(testFilePath, out createdFilePaths, out docsState);
				for (int i = 0; i < markers.Length; i++)
				{
					EnvDTE.ProjectItem projectItem = project.AddFromFileCopy(createdFilePaths[i]);
					// If the first view kind gives no window, the second one is tried.
					EnvDTE.Window window = projectItem.Open("{7651A701-06E5-11D1-8EBD-00A0C90F26EA}");
					if (window == null)
						window = projectItem.Open("{7651A703-06E5-11D1-8EBD-00A0C90F26EA}");

					// Disk-file events are off only around activation of the copied file.
					DiskFilesWatcher.EnableEvents = false;
					window.Activate();
					DiskFilesWatcher.EnableEvents = true;

					UpdateDocumentAndView();
					// Markers must be created after the new document is active, because
					// CreateMarkers, CreateMultiLink and text-command expansion all work on the
					// active document.
					CreateMarkers(markers[i], mLinkContainers);

					// These settings keep the fields created from markers from being cleared or
					// shrunk by later edits during the test.
					_ActiveDocument.ClearFieldsOnExpanding = false;
					_ActiveDocument.TextFields.MakeEndPointsPushable();

					bool caretPositioned = PositionCaretAndSelection();
					ProcessCustomMarkers(_Markers);
					ParseIfTextChanged(_ActiveDocument);
					((SourceFile)_ActiveDocument.FileNode).Open();

					// A document with a caret is never closed, even if its file block asked for
					// it.
					if (caretPositioned)
					{
						caretDocument = _ActiveDocument;
						caretSelection = _ActiveDocument.ActiveViewSelection.Save();
					}
					else if (docsState != null && docsState.Length > i && docsState[i] == DocumentFinalState.Closed)
					{
						_ActiveDocument.Close(EnvDTE.vsSaveChanges.vsSaveChangesYes);
					}

					EventNexus.OnDocumentActivated(_ActiveDocument);
				}
			}
			finally
			{
				CodeRush.VSSettings.RestoreVBPrettyListing();
				// With a single file its document is already active; with several, the caret
				// document is reactivated and the cached document and view are refreshed to match.
				if (createdFilePaths != null && createdFilePaths.Length > 1)
				{
					if (caretDocument != null)
					{
						caretDocument.Activate();
						if (caretSelection != null)
						{
							caretSelection.Restore();
							((IDisposable)caretSelection).Dispose();
						}
					}

					SetActiveDocument(CodeRush.Documents.ActiveTextDocument);
					SetActiveView(CodeRush.Documents.ActiveTextView);
				}
			}
		}

		private void UpdateDocumentAndView()
		{
			SetActiveDocument(CodeRush.Documents.ActiveTextDocument);
			// Polls every 100 milliseconds until a view is active, with no upper limit on the
			// wait.
			do
			{
				SetActiveView(CodeRush.TextViews.Active);
				if (_ActiveView == null)
					Thread.Sleep(100);
			} while (_ActiveView == null);
		}

		private void CloseSolution()
		{
			bool canClear = AssemblyReferenceManager.Instance.CanClear;
			// CanClear is overridden only for the close and then restored, so
			// ClearReferencesAfterRun affects just this solution.
			AssemblyReferenceManager.Instance.CanClear = ClearReferencesAfterRun;
			try
			{
				m_Solution.Close();
			}
			finally
			{
				AssemblyReferenceManager.Instance.CanClear = canClear;
			}
		}

		/// <summary>
		/// Resets the link and field flags for every test; only tests that use a test file get a
		/// solution, a project and opened files, after which the active file, solution and project
		/// symbols are set up.
		/// </summary>
		protected virtual void PrepareFile()
		{
			TestInfo runningTest = CodeRush.Test.RunningTest;
			_ContainsLinks = false;
			_ContainsFields = false;

			if (!runningTest.UsesTestFile)
				return;

			string testFilePath = CodeRush.Test.RunningTest.TestFilePath;
			m_Solution = TestSolution.Create();
			TestProject project = AddProject(m_Solution, testFilePath);
			OpenTestFiles(project, testFilePath);

			SetFileNode((SourceFile)_ActiveDocument.FileNode);
			SetSolution(_ActiveFileNode.Solution as SolutionElement);
			SyncProjectSymbols();
		}

		protected virtual void CleanUpFile()
		{
			if (m_Solution != null)
			{
				if (_ActiveDocument != null)
				{
					// The document count taken before closing lets the method log a message when
					// closing does not reduce it.
					int documentCount = CodeRush.Documents.Count;
					if (!_ActiveDocument.IsDisposed)
						_ActiveDocument.Close(EnvDTE.vsSaveChanges.vsSaveChangesYes);

					if (CodeRush.Documents.Count >= documentCount)
						Log.SendMsg("Leaked document");
				}
				else
					Log.SendMsg("_ActiveDocument is null");

				CloseSolution();
			}

			// Named edit points of the last document are disposed here; markers removed earlier,
			// such as caret and anchor, are not in the map.
			foreach (EditPoint editPoint in _Markers.Values)
				editPoint.Dispose();

			_Markers.Clear();
			_ContainsLinks = false;
			_ContainsFields = false;
			_ActiveDocument = null;
			_ActiveView = null;
			_ActiveFileNode = null;
			_ActiveSolution = null;
		}

		#endregion

		//////////////////////////////////////////////////////////////////////////////
		#region properties

		protected virtual bool ClearReferencesAfterRun
		{
			// Read by CloseSolution to decide whether assembly references may be cleared when the
			// solution closes.
			get { return true; }
		}

		protected SourceRangeCollection BlockRanges
		{
			get
			{
				if (_BlockRanges == null)
					_BlockRanges = new SourceRangeCollection();
				return _BlockRanges;
			}
		}

		protected TestProvider TestProvider
		{
			get { return _TestProvider; }
		}

		protected LanguageElement ActiveElement
		{
			get
			{
				LanguageElement element = CodeRush.Source.Active;
				Assert.IsNotNull(element, "ActiveElement is null");
				return element;
			}
		}

		protected SourceFile ActiveFileNode
		{
			get
			{
				Assert.IsNotNull(_ActiveFileNode, "ActiveFileNode is null");
				return _ActiveFileNode;
			}
		}

		protected TextDocument ActiveDocument
		{
			get
			{
				// Asserts rather than returning null, so using this before PrepareFile has opened
				// a document fails the test immediately.
				Assert.IsNotNull(_ActiveDocument, "ActiveDocument is null");
				return _ActiveDocument;
			}
		}

		protected TextView ActiveView
		{
			get
			{
				Assert.IsNotNull(_ActiveView, "ActiveView is null");
				return _ActiveView;
			}
		}

		protected TextViewCaret ActiveCaret
		{
			get { return ActiveView.Caret; }
		}

		protected TextViewSelection ActiveSelection
		{
			get { return ActiveView.Selection; }
		}

		protected SolutionElement ActiveSolution
		{
			get { return _ActiveSolution; }
		}

		protected TestSolution Solution
		{
			get { return m_Solution; }
		}

		protected bool ContainsLinks
		{
			get { return _ContainsLinks; }
		}

		protected bool ContainsFields
		{
			get { return _ContainsFields; }
		}

		protected virtual bool SupportTextCommands
		{
			// Overriding this to true enables text-command markers and binds marker positions to
			// code while markers are processed.
			get { return false; }
		}

		#endregion

		//////////////////////////////////////////////////////////////////////////////
		#region public interface

		public void AssertResults(string firstFileName, string secondFileName)
		{
			AssertResults(firstFileName, secondFileName, true);
		}

		/// <summary>
		/// Compares the children of the two files with default options; cropExtension controls
		/// whether the names are matched without their extensions.
		/// </summary>
		public void AssertResults(string firstFileName, string secondFileName, bool cropExtension)
		{
			SourceFile firstFile = null;
			SourceFile secondFile = null;
			Assert.IsTrue(FindFile(firstFileName, out firstFile, cropExtension), "Could not locate {0} file.", firstFileName);
			Assert.IsTrue(FindFile(secondFileName, out secondFile, cropExtension), "Could not locate {0} file.", secondFileName);
			AssertChildrenAreEqual(firstFile, secondFile, AssertResultsOptions.Default);
		}

		public void AssertFileResult(string fileName, string expectedCode)
		{
			SourceFile file = null;
			Assert.IsTrue(FindFile(fileName, out file, false), "Could not locate {0} file.", fileName);

			string extension = Path.GetExtension(fileName);
			// GetTempFileName creates an empty file; the expected code goes to a sibling path with
			// the tested file's extension so the parser picks the right language, and both paths
			// are deleted afterwards.
			string baseTempPath = Path.GetTempFileName();
			string tempFilePath = Path.ChangeExtension(baseTempPath, extension);
			try
			{
				using (StreamWriter streamWriter = new StreamWriter(new FileStream(tempFilePath, FileMode.Create), Encoding.GetEncoding(1252)))
				{
					streamWriter.Write(expectedCode);
					streamWriter.Flush();
				}

				// The expected code is parsed from disk without being opened in the editor, then
				// compared structurally with the project file.
				SourceFile expectedFile = CodeRush.Language.Parse(tempFilePath) as SourceFile;
				AssertChildrenAreEqual(file, expectedFile, AssertResultsOptions.Default);
			}
			finally
			{
				File.Delete(tempFilePath);
				File.Delete(baseTempPath);
			}
		}

		[SetUp]
		public virtual void SetUp()
		{
			// The fixture name is set before OnSetUp, and the idle timer is disabled before any
			// files are opened.
			OptionsWatcher.Instance.FixtureName = FixtureName;
			OptionsWatcher.Instance.OnSetUp();
			CodeRush.DisableIdleTimer();
			PrepareFile();
		}

		[TearDown]
		public virtual void TearDown()
		{
			// Tear-down runs in the reverse order of SetUp: block ranges and files are cleared
			// first, then the idle timer is resumed and the options watcher is notified.
			BlockRanges.Clear();
			CleanUpFile();
			CodeRush.ResumeIdleTimer();
			OptionsWatcher.Instance.OnTearDown();
		}

		#endregion
	}
}
