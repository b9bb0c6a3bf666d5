/*
 * Wraps a code element so it can be shown as a tree-list node, supplying its icon, split display
 * text, node kind, summary and equality checks. Create builds an instance. When it is given a line
 * reader and the element has name ranges, the instance becomes a reference, and its text is the
 * source line cut into left, center and right parts around the referenced name. Text, node kind,
 * image index, range, language, tokens and summary are all computed on first read and cached in
 * fields. GetSummary and GetTotalRefCount walk the node's children through their INodeInfo tags,
 * so the tree should be complete before they are first called.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.TextBuffers;

namespace DevExpress.CodeRush.UserControls {
	using CodeRush = DevExpress.CodeRush.Core.CodeRush;

	public class ElementNodeInfo : INodeInfo
	{
		private NodeType _NodeType = NodeType.Unknown;
		private IElement _Element = null;
		private string _LeftText = string.Empty;
		private string _CenterText = string.Empty;
		private string _RightText = string.Empty;
		/// <summary>
		/// Set at the start of CalculateText so the three text getters compute only once; the
		/// setters alone leave it false, so a later getter read still recalculates and overwrites
		/// values set earlier.
		/// </summary>
		private bool _AlreadyCalculatedText = false;
        private bool _IsReference = false;

		/// <summary>
		/// -1 means not yet computed; it also stays -1 when there is no element, and Icon then
		/// returns null.
		/// </summary>
		int _ImageIndex = -1;
		/// <summary>
		/// Empty means not yet computed; Range keeps recomputing from NameRanges[0] on each read
		/// while the value stays empty.
		/// </summary>
		SourceRange _Range = SourceRange.Empty;
		private string _Summary;
		private TokenCollection _Tokens;

		protected ElementNodeInfo() { }

		/// <summary>
		/// Arguments that are not IElement become null, so this returns null for them.
		/// </summary>
		public static ElementNodeInfo Create(object element)
		{
			return Create(null, element as IElement);
		}

		public static ElementNodeInfo Create(IElement element)
		{
			return Create(null, element);
		}

		/// <summary>
		/// Returns null for a null element. Reference mode needs both a helper and at least one
		/// name range, because the text code reads NameRanges[0].
		/// </summary>
		public static ElementNodeInfo Create(LineReaderBase helper, IElement element)
		{
			if (element == null)
				return null;
			ElementNodeInfo elementNodeInfo = new ElementNodeInfo();
			elementNodeInfo._Element = element;
			if (helper != null && element.NameRanges.Count > 0)
			{
				elementNodeInfo._IsReference = true;
				elementNodeInfo._LineReader = helper;
			}
			return elementNodeInfo;
		}

		private void CalculateRange()
		{
			if (_Element == null)
				return;
			_Range = (SourceRange)_Element.NameRanges[0];
		}

		/// <summary>
		/// Cache of per-kind totals filled once by GetTotalRefCount.
		/// </summary>
		Dictionary<string, int> _ChildRefCount;
		string _LanguageID;
		LineReaderBase _LineReader;

		/// <summary>
		/// Adds up the children's counts key by key, recursing through their infos. For example,
		/// children reporting {Reference: 2} and {Reference: 3} give {Reference: 5}. A node without
		/// children yields an empty dictionary. The first result is cached, so later calls ignore
		/// the node argument and any children added since.
		/// </summary>
		public Dictionary<string, int> GetTotalRefCount(TreeListNode node)
		{
			if (_ChildRefCount != null)
				return _ChildRefCount;

			_ChildRefCount = new Dictionary<string, int>();

			foreach (TreeListNode child_node in node.Nodes)
			{
				if (child_node == null)
					continue;

				INodeInfo childInfo = child_node.Tag as INodeInfo;
				if (childInfo == null)
					continue;

				Dictionary<string, int> childRefCount = childInfo.GetTotalRefCount(child_node);

				if (childRefCount == null)
					continue;

				foreach (string key in childRefCount.Keys)
				{
					int value = childRefCount[key];
					int total_value;
					if (_ChildRefCount.TryGetValue(key, out total_value))
						_ChildRefCount[key] = total_value + value;
					else
						_ChildRefCount.Add(key, value);
				}
			}

			return _ChildRefCount;
		}

		/// <summary>
		/// Builds text such as "References: 5 in 2 files" from a key Reference with total 5 and two
		/// file children. A null node returns whatever is cached, possibly null, without computing
		/// anything.
		/// </summary>
		public virtual string GetSummary(TreeListNode node)
		{
			if (_Summary != null || node == null)
				return _Summary;

			string counts = "";
			string last_char = "";

			Dictionary<string, int> base_counts = GetTotalRefCount(node);
			if (base_counts != null)
			{
				foreach (string key in base_counts.Keys)
				{
					if (counts != "")
						counts += ", ";

					int value = base_counts[key];
					counts += string.Format("{0}s: {1}", key, value);

				}
			}

			NodeType this_type = NodeType;
			NodeType child_type = GetChildNodeType(node);
			int child_count = node.Nodes.Count;

			// The first child's kind chooses the suffix. Reference children add none, and for
			// other kinds only a type node gets a member count.
			switch (child_type)
			{
				case NodeType.Reference:
					break;
				case NodeType.File:
					if (child_count == 1)
						last_char = " in 1 file";
					else
						last_char = string.Format(" in {0} files", child_count);
					break;
				case NodeType.Type:
					if (child_count == 1)
						last_char = " in 1 type";
					else
						last_char = string.Format(" in {0} types", child_count);
					break;
				default:
					if (this_type == NodeType.Type)
					{
						if (child_count == 1)
							last_char = " in 1 member";
						else
							last_char = string.Format(" in {0} members", child_count);
					}
					break;
			}

			_Summary = string.Format("{0}{1}", counts, last_char);
			return _Summary;
		}

		/// <summary>
		/// Only the first child is inspected, on the assumption that all children share one kind.
		/// </summary>
		private NodeType GetChildNodeType(TreeListNode node)
		{
			if (node == null || node.FirstNode == null)
				return NodeType.Unknown;
			INodeInfo nodeInfo = node.FirstNode.Tag as INodeInfo;
			if (nodeInfo == null)
				return NodeType.Unknown;
			return nodeInfo.NodeType;
		}

		/// <summary>
		/// Marked done first so that every exit, including the early return, counts as calculated.
		/// The line reader is released after this single use.
		/// </summary>
		private void CalculateText()
		{
			_AlreadyCalculatedText = true;
			if (_LineReader != null)
			{
				string text = _LineReader.GetLineText(Line);
				_LineReader = null;
				SourceRange range = GetReferenceNameRange(_Element);
				// Offsets become zero-based string indexes. For the line "    Foo(bar);" with
				// offsets 5 and 8, start is 4 and end is 7, giving Left "" (after trimming),
				// Center "Foo" and Right "(bar);".
				int start = range.Start.Offset - 1;
				int end = range.End.Offset - 1;

				// If the line is empty or either bound falls outside it, the whole line goes to
				// CenterText and Left and Right stay empty.
				if (!IndexesAreValid(text, start, end))
				{
					CenterText = text;
					return;
				}

				LeftText = text.Substring(0, start);
				CenterText = text.Substring(start, end - start);
				RightText = text.Substring(end);
			}
			else
				CenterText = GetElementDisplayText();
		}

		/// <summary>
		/// For method calls, the name range of the call's Source is used, falling back to the
		/// element's own first range when that is empty. NameRanges[0] is read without a count
		/// check, so the element needs a name range.
		/// </summary>
		public static SourceRange GetReferenceNameRange(IElement element)
		{
			if (element == null)
				return SourceRange.Empty;

			SourceRange range = (SourceRange)element.NameRanges[0];

			IElement source = GetSourceElement(element);
			if (source == null)
				return range;

			range = (SourceRange)source.NameRanges[0];
			if (range.IsEmpty)
				range = (SourceRange)element.NameRanges[0];

			return range;
		}

		/// <summary>
		/// Returns the call's Source for method-call expressions or statements when it is set, and
		/// otherwise returns the element itself.
		/// </summary>
		private static IElement GetSourceElement(IElement reference)
		{
			if (reference is IMethodCallExpression)
			{
				IMethodCallExpression call_expr = (IMethodCallExpression)reference;
				if (call_expr.Source != null)
					return call_expr.Source;
			}
			else if (reference is IMethodCallStatement)
			{
				IMethodCallStatement call_statement = (IMethodCallStatement)reference;
				if (call_statement.Source != null)
					return call_statement.Source;
			}
			return reference;
		}

		/// <summary>
		/// An accessor under a property shows as "Name (getter)" when it is the property's
		/// GetMethod and as "Name (setter)" otherwise. Namespaces, files and members show their
		/// name. Other elements show the line of their first name range, taken from the open
		/// document or else read from the file, falling back first to the name and then to empty.
		/// </summary>
		private string GetElementDisplayText()
		{
			if (_Element == null)
				return string.Empty;

			if (_Element is IMemberElement)
			{
				IPropertyElement property = _Element.Parent as IPropertyElement;
				if (property != null)
				{
					if (property.GetMethod == _Element)
						return property.Name + " (getter)";
					else
						return property.Name + " (setter)";
				}
				return _Element.Name;
			}

			if (_Element is INamespaceElement || _Element is ISourceFile || MemberFilter.IsMember(_Element))
				return _Element.Name;

			string result = string.Empty;
			if (_Element.Files.Count > 0 && _Element.NameRanges.Count > 0)
			{
				SourceRange theRange = (SourceRange)_Element.NameRanges[0];
				SourceFile file = (SourceFile)_Element.Files[0];
				TextDocument document = (TextDocument)file.Document;
				if (document != null)
					result = document.GetText(theRange.Start.Line);
				else
				{
					SourcePoint start = theRange.Start;
					result = GetCodeLine(SourceModelUtils.GetSourceFileProxy(file), start.Line);
				}
			}
			if (result == null || result == string.Empty)
				result = _Element.Name;
			if (result == null)
				result = string.Empty;
			return result;
		}

		private static string GetCodeLine(SourceFile file, int lineNumber)
		{
			if (file == null)
				return string.Empty;
			FileLineReader fileLineReader = new FileLineReader(file);
			return fileLineReader.GetLineText(lineNumber);
		}

		private int Line
		{
			get 
			{
				SourceRange range = Range;
				return range.Start.Line;
			}
		}

		static bool IsValidIndex(string line, int index)
		{
			if (line == null || line.Length == 0)
				return false;
			return index >= 0 && index < line.Length;
		}

		/// <summary>
		/// end is exclusive, so the last index checked is end - 1. When start equals end and both
		/// are in range, the check passes and the center text is empty.
		/// </summary>
		static bool IndexesAreValid(string line, int start, int end)
		{
			if (line == null || line.Length == 0)
				return false;
			return IsValidIndex(line, start) && IsValidIndex(line, end - 1);
		}

		public IElement Element
		{
			get { return _Element; }
			set
			{
				if (_Element == value)
					return;
				_Element = value;
			}
		}
		/// <summary>
		/// Computed once and cached. Property accessors use the property's icon, and source files
		/// may be given an index chosen by their language.
		/// </summary>
		public int ImageIndex
		{
			get 
			{
				if (_ImageIndex == -1 && _Element != null)
				{
					IPropertyElement property = _Element.Parent as IPropertyElement;
					if (property == null)
					{
						_ImageIndex = _Element.ImageIndex;
						if (_Element is SourceFile)
						{
							string file_language = CodeRush.Language.GetFileLanguageID(_Element as SourceFile);
							if (CodeRush.Language.IsBasicLanguage(file_language))
								_ImageIndex = 74;
							else if (CodeRush.Language.IsBasicLanguage(file_language))
								_ImageIndex = 75;
							else if (CodeRush.Language.IsCSharpLanguage(file_language))
								_ImageIndex = 76;
						}

					}
					else
						_ImageIndex = property.ImageIndex;
				}
				return _ImageIndex;
			}
		}
		/// <summary>
		/// Null when there is no index or no image list.
		/// </summary>
		public Image Icon
		{
			get
			{
				int imageIndex = ImageIndex;
				if (imageIndex < 0)
					return null;
				ImageList list = CodeRush.Resources.SourceModelImages;
				if (list == null)
					return null;
				return list.Images[imageIndex];
			}
		}
		public Color CenterTextColor
		{
			get { return Color.Magenta; }
		}
		/// <summary>
		/// Taken from the extension of the first file; elements without files get "*Neutral*".
		/// _Element is read without a null check, so an element must be set.
		/// </summary>
		public string LanguageID
		{
			get 
			{
				if (_LanguageID == null)
				{
					if (_Element.Files.Count > 0)
					{
						ISourceFile file = _Element.Files[0];
						_LanguageID = CodeRush.Language.GetLanguageID(Path.GetExtension(file.FullName));
					}
					else
						_LanguageID = "*Neutral*";
				}
				return _LanguageID; 
			}
		}
		public bool IsReference
		{
			get { return _IsReference; }
		}
		public SourceFile File
		{
			get 
			{
				if (Element == null)
					return null;
				if (Element is SourceFile)
					return Element as SourceFile;
				else
					return Element.FirstFile as SourceFile;
			}
		}
		public SourceRange Range
		{
			get
			{
				if (_Range.IsEmpty)
					CalculateRange();
				return _Range;
			}
		}
		/// <summary>
		/// The tests run in sequence and each match overwrites the previous one, so the last
		/// matching test wins; for example, a reference whose element is a member reports Member.
		/// An Unknown result is recomputed on every read.
		/// </summary>
		public NodeType NodeType
		{
			get 
			{
				if (_NodeType == NodeType.Unknown)
				{
					if (IsReference)
						_NodeType = NodeType.Reference;
					if (Element is IMemberElement)
						_NodeType = NodeType.Member;
					if (Element is ITypeElement)
						_NodeType = NodeType.Type;
					if (Element is INamespaceElement)
						_NodeType = NodeType.Namespace;
					if (Element is ISourceFile)
						_NodeType = NodeType.File;
					if (Element is IProjectElement)
						_NodeType = NodeType.Project;
				}
				return _NodeType; 
			}
		}
		/// <summary>
		/// True when the text was not split around a name. Reading this triggers text calculation.
		/// </summary>
		public bool IsNotSplit
		{
			get { return (LeftText == null || LeftText.Length == 0) && (RightText == null || RightText.Length == 0); }
		}
		public string CenterText
		{
			get 
			{
				if (!_AlreadyCalculatedText)
					CalculateText();
				return _CenterText; 
			}
			set 
			{
				if (_CenterText == value)
					return;
				_CenterText = value;
			}
		}
		public string Text
		{
			get { return LeftText + CenterText + RightText; }
		}

		public string QuickText
		{
			get
			{
				if (_Element == null)
					return "{Reference}";

				return _Element.Name;
			}
		}
		public string LeftText
		{
			get 
			{
				if (!_AlreadyCalculatedText)
					CalculateText();
				return _LeftText; 
			}
			// Leading spaces and tabs are trimmed so source indentation is not shown.
			set 
			{
				if (_LeftText == value)
					return;
				_LeftText = value;
				if (_LeftText != null)
					_LeftText = _LeftText.TrimStart(new char[] { ' ', '\t' });
			}
		}

		public string RightText
		{
			get 
			{
				if (!_AlreadyCalculatedText)
					CalculateText();
				return _RightText; 
			}
			set 
			{
				if (_RightText == value)
					return;
				_RightText = value;
            }
		}

		public string Description => string.Empty;

        /// <summary>
        /// Tokenized from the full Text on first read and cached, so later text changes do not
        /// refresh the tokens.
        /// </summary>
        public TokenCollection Tokens
		{
			get
			{
				if (_Tokens == null)
					_Tokens = CodeRush.Language.GetTokens(Text, LanguageID);
				return _Tokens;
			}
		}

		/// <summary>
		/// Namespaces are keyed by name so that separate declarations of one namespace share a key;
		/// other elements are keyed by instance.
		/// </summary>
		public object GetNodeCacheKey()
		{
			if (_Element == null)
				return null;
			if (_Element is INamespaceElement)
				return _Element.Name;
			return _Element;
		}

		public bool HasSameInfo(INodeInfo checkInfo)
		{
			return InfoEquals(this, checkInfo as ElementNodeInfo);
		}

		/// <summary>
		/// Both infos must be ElementNodeInfo, and their elements must have the same ElementType.
		/// Files are compared by path, namespaces and namespace references by name, and all others
		/// by signature, each case-insensitively; an empty signature never matches.
		/// </summary>
		public static bool InfoEquals(ElementNodeInfo firstInfo, ElementNodeInfo secondInfo)
		{
			if (firstInfo == null || secondInfo == null)
				return false;
			IElement firstElement = firstInfo.Element;
			IElement secondElement = secondInfo.Element;
			if (firstElement == null || secondElement == null || firstElement.ElementType != secondElement.ElementType)
				return false;

			if (firstElement.ElementType == LanguageElementType.SourceFile)
			{
				SourceFile file1 = firstElement as SourceFile;
				SourceFile file2 = secondElement as SourceFile;
				return file1 != null && file2 != null && string.Compare(file1.FilePath, file2.FilePath, true) == 0;
			}

			if (firstElement.ElementType == LanguageElementType.NamespaceReference || 
				firstElement.ElementType == LanguageElementType.Namespace)
				return string.Compare(firstElement.Name, secondElement.Name, true) == 0;

			string firstSignature = SignatureBuilder.GetSignature(firstElement);
			string secondSignature = SignatureBuilder.GetSignature(secondElement);
			return !string.IsNullOrEmpty(firstSignature) && !string.IsNullOrEmpty(secondSignature) && string.Compare(firstSignature, secondSignature, true) == 0;
		}

		public LanguageElement GetNearestElement()
		{
			if (Element == null)
				return null;
			return Element.ToLanguageElement();
		}
	}
}
