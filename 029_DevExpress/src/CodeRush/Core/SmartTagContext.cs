using EnvDTE;
using Expression = DevExpress.CodeRush.StructuralParser.Expression;
using DevExpress.CodeRush.StructuralParser;
using Debug=System.Diagnostics.Debug;
using DevExpress.CodeRush.Core.Replacement;
using System.Collections.Generic;

namespace DevExpress.CodeRush.Core
{
	/// <summary>
	/// Содержит основную информацию о контексте интеллектуальных тегов.
	/// </summary>
	public class SmartTagContext
	{
		private ElementBuilder _Builder;

		//Text document related properties
		private TextDocument _TextDocument;
		//Text view related properties
		private TextView _TextView;
		private TextViewCaret _Caret;
		//Caret and selection related properties
		private SourcePoint _CaretPoint;
		//Element dependent properties
		private LanguageElement _Element;
		private LanguageElement _CodeActive;
		private LanguageElement _MethodOrProperty;
		private LanguageElement _MethodOrPropertyAccessor;
		private LanguageElement _ClassInterfaceOrStruct;
		private Method _Method;

		private LanguageElement[] _SelectedNodes;
		private Expression _SelectedExpression;
		private char _LeftChar;
		private char _RightChar;
		private string _ActiveLanguage;
		private bool _SelectionExists;
		private bool _InSingleFile;
		private TextViewSelection _Selection;
		private SourceRange _SelectionRange;
		private SourceRange _TextViewRange;
		private	bool _SupressSelectionDetecting;
	
		private bool _InMacroCall;
		CascadeReplacementManager _CascadeManager;
		private Dictionary<IMemberElement, ScopeHash> _MembersHash;

		/// <summary>
		/// Per-declaration cache that maps a scope element to the members found for that
		/// declaration within it, each paired with its SearchTarget.
		/// </summary>
		private class ScopeHash : Dictionary<LanguageElement, Dictionary<IMemberElement, SearchTarget>>
		{
		}
		#region cstors
		/// <summary>
		/// Every field starts cleared. The parameterless form holds nothing until Update is called.
		/// </summary>
		public SmartTagContext()
		{
			Clear();
		}

		/// <summary>
		/// A null view makes Update fall back to the active view and document.
		/// </summary>
		public SmartTagContext(TextView textView, SourcePoint caretPoint, SourceRange selectionRange) : this()
		{
			Update(textView, caretPoint, selectionRange);
		}

		public SmartTagContext(SourcePoint caretPoint, SourceRange selectionRange) : this(null, caretPoint, selectionRange)
		{
		}

		/// <summary>
		/// An empty selection range means the view's own selection is read instead.
		/// </summary>
		public SmartTagContext(SourcePoint caretPoint) : this(null, caretPoint, SourceRange.Empty)
		{
		}
		#endregion

		/// <summary>
		/// An element whose project is not a ProjectElement, or is the misc project, counts as
		/// single-file. A null element does not.
		/// </summary>
		bool IsInSingleFile(LanguageElement element)
		{
			if (element == null)
				return false;

			ProjectElement project = element.Project as ProjectElement;
			return project == null || project.IsMiscProject;
		}

		void InitializeCommonFields(TextView textView)
		{
			if (textView != null)
			{
				_TextView = textView;

				_TextDocument = textView.TextDocument;
				// The language comes from the view's document when there is one, otherwise from
				// the active language.
				_ActiveLanguage = _TextDocument != null
					? textView.TextDocument.Language
					: CodeRush.Language.Active;
			}
			else
			{
				// Without an explicit view, the active view and document are used, and either may
				// be null.
				_TextView = CodeRush.TextViews.Active;
				_TextDocument = CodeRush.Documents.ActiveTextDocument;
				_ActiveLanguage = CodeRush.Language.Active;
			}
			_Builder = CodeRush.Language.GetElementBuilder(_ActiveLanguage);
			_TextViewRange = GetTextViewRange(_TextView);
		}

		SourceRange GetTextViewRange(TextView textView)
		{
			// With no view the range is empty rather than an error.
			if (textView == null)
				return SourceRange.Empty;

			int topLine;
			int bottomLine;
			textView.GetTopAndBottomLines(out topLine, out bottomLine);
			// A view that tells no visible lines (one with no WPF editor gives -1) is not narrowed either.
			if (topLine < 1)
				return SourceRange.Empty;
			// The end is the first column of the line after the last visible one. For example, top
			// 10 and bottom 40 give (10,1) to (41,1).
			return new SourceRange(topLine, 1, bottomLine + 1, 1);
	}

		void InitializeElementRelatedFields()
		{
			// Every lookup here starts from _Element and _CaretPoint, so both must already be set.
			_CodeActive = CodeRush.Source.GetCodeActive(_Element, _CaretPoint);
			_MethodOrProperty = CodeRush.Source.GetActiveMethodOrProperty(_Element);
			_MethodOrPropertyAccessor = CodeRush.Source.GetActiveMethodOrPropertyAccessor(_Element);
			_ClassInterfaceOrStruct = CodeRush.Source.GetActiveClassInterfaceOrStruct(_Element);
			_Method = CodeRush.Source.GetActiveMethod(_Element);
			_InSingleFile = IsInSingleFile(_Element);
			_InMacroCall = CodeRush.Source.InMacroCall(_Element);
			// A fresh cache and cascade manager are created on each update, so cached member
			// searches never carry over from an earlier update.
			_MembersHash = new Dictionary<IMemberElement, ScopeHash>();
			_CascadeManager = new CascadeReplacementManager();
			_CascadeManager.Context = this;
		}

		void InitializeCaretAndSelectionFields(SourcePoint caretPoint, SourceRange selectionRange)
		{
			// Surrounding characters are read only when a caret exists.
			_Caret = _TextView != null ? _TextView.Caret : null;
			_CaretPoint = caretPoint;
			// An empty caret point falls back to the caret's own position.
			if (_CaretPoint.IsEmpty && _Caret != null)
				_CaretPoint = _Caret.SourcePoint;
			if (_Caret != null)
				_Caret.GetSurroundingChars(out _LeftChar, out _RightChar);

			_Selection = _TextView != null ? _TextView.Selection : null;
			// An explicit range takes priority. Otherwise the view's logical selection is used, or
			// an empty range when there is no view.
			_SelectionRange = selectionRange.IsEmpty ? (_Selection != null ? _Selection.LogicalRange : SourceRange.Empty) : selectionRange;
			// A point-sized range, such as a bare caret, does not count as a selection.
			_SelectionExists = !_SelectionRange.IsEmpty && !_SelectionRange.IsPoint;

			if (!_SelectionExists)
			{
				_SelectedNodes = null;
				_SelectedExpression = null;
			}
			else
			{
				// Nodes and the expression are looked up only for a real selection. Otherwise both
				// are null.
				_SelectedNodes = CodeRush.Source.GetSelectedNodes(_TextDocument, _TextView, _SelectionRange);
				_SelectedExpression = CodeRush.Source.GetSelectedExpression(_TextDocument, _TextView, _SelectionRange);
			}

		}

		private object _LockObject = new object();
		Dictionary<IMemberElement, SearchTarget> GetDeclarationsFromCash(LanguageElement scope, IMemberElement declaration)
		{
			ScopeHash scopeHash;
			// A miss at either level returns null, which makes the caller run the search.
			if (!_MembersHash.TryGetValue(declaration, out scopeHash)) return null;

			Dictionary<IMemberElement, SearchTarget> declarations;
			if (!scopeHash.TryGetValue(scope, out declarations)) return null;

			return declarations;
		}

		void AddDeclarationsToCash(LanguageElement scope, IMemberElement declaration, Dictionary<IMemberElement, SearchTarget> declarations)
		{
			// Null search results are not cached, so the search runs again on the next call.
			if (declarations == null) return;

			ScopeHash scopeHash;
			if (!_MembersHash.TryGetValue(declaration, out scopeHash))
			{
				scopeHash = new ScopeHash();
				_MembersHash.Add(declaration, scopeHash);
			}

			if (!scopeHash.ContainsKey(scope)) scopeHash[scope] = declarations;
			else scopeHash.Add(scope, declarations);
		}

		internal IMemberElement[] GetCascadeDeclarations(LanguageElement scope, IMemberElement declaration, SearchTarget target)
		{
			// A null scope or declaration gives an empty array, never null.
			if (scope == null || declaration == null) return new IMemberElement[0];
			// Lookup, search and store happen under one lock, so two callers cannot both miss and
			// then add the same key.
			lock (_LockObject)
			{
				Dictionary<IMemberElement, SearchTarget> objects = GetDeclarationsFromCash(scope, declaration);
				if (objects == null)
				{
					CascadeMemberSearcher searcher = new CascadeMemberSearcher();
					objects = searcher.FindAllMembers(declaration, scope);
					AddDeclarationsToCash(scope, declaration, objects);
				}
				// Only the unfiltered member set is cached, so calls with different targets share
				// one search. Filtering runs every time.
				return CascadeMemberSearcher.FilterByTarget(objects, target);
			}

		}
		internal void Update(SourcePoint caretPoint)
		{
			Update(null, caretPoint, SourceRange.Empty);
		}
		internal void Update(TextView textView, SourcePoint caretPoint, SourceRange selectionRange)
		{
			// The node comes from the given view's document when possible, otherwise from the
			// active source.
			if (textView != null && textView.TextDocument != null)
				_Element = textView.TextDocument.GetNodeAt(caretPoint);
			else
				_Element = CodeRush.Source.GetNodeAt(caretPoint);

			// Order matters: the caret fields need _TextView from the common fields, and the
			// element fields need _CaretPoint.
			InitializeCommonFields(textView);
			InitializeCaretAndSelectionFields(caretPoint, selectionRange);
			InitializeElementRelatedFields();
		}
		internal void Update()
		{
			// Uses the active element and lets the caret and selection come from the active view.
			_Element = CodeRush.Source.Active;
			InitializeCommonFields(null);
			InitializeCaretAndSelectionFields(SourcePoint.Empty, SourceRange.Empty);
			InitializeElementRelatedFields();
		}

		/// <summary>
		/// SupressSelectionDetecting is left untouched, so suppression survives a clear.
		/// </summary>
		internal void Clear()
		{
			_TextDocument = null;
			_TextView = null;
			_Caret = null;
			_CaretPoint = SourcePoint.Empty;
			_Element = null;
			_CodeActive = null;
			_CascadeManager = null;
			_MembersHash = null;
			_MethodOrProperty = null;
			_MethodOrPropertyAccessor = null;
			_ClassInterfaceOrStruct = null;
			_Method = null;
			_SelectedNodes = null;
			_SelectedExpression = null;
			_LeftChar = '\0';
			_RightChar = '\0';
			_ActiveLanguage = null;
			_Builder = null;
			_SelectionExists = false;
			_SelectionRange = SourceRange.Empty;
			_TextViewRange = SourceRange.Empty;
			_Selection = null;
		}
		internal CascadeReplacementManager CascadeManager
		{
			get { return _CascadeManager; }
		}
		/// <summary>
		/// Gets the active TextDocument.
		/// </summary>
		public TextDocument TextDocument
		{
			get
			{
				return _TextDocument;
			}
		}
		public TextView TextView
		{
			get
			{
				return _TextView;
			}
		}
		/// <summary>
		/// Gets information about the caret in the active TextView.
		/// </summary>
		public TextViewCaret Caret
		{
			get
			{
				return _Caret;
			}
		}

		/// <summary>
		/// Gets the caret's location information as a SourcePoint.
		/// </summary>
		public SourcePoint CaretPoint
		{
			get
			{
				return _CaretPoint;
			}
		}
		/// <summary>
		/// Gets the language element at the caret.
		/// </summary>
		public LanguageElement Element
		{
			get
			{
				return _Element;
			}
		}

		/// <summary>
		/// Gets the innermost Code element.
		/// </summary>
		/// <value>LanguageElement</value>
		public LanguageElement CodeActive
		{
			get
			{
				return _CodeActive;
			}
		}

		/// <summary>
		/// Gets the active Member.
		/// </summary>
		/// <value>Member. Returns the active Member, if one exists. Otherwise, Nothing.</value>
		public Member MethodOrProperty
		{
			get
			{
				// Null when the active element is not a Member.
				return _MethodOrProperty as Member;
			}
		}
		public LanguageElement MethodOrPropertyAccessor
		{
			get
			{
				return _MethodOrPropertyAccessor;
			}
		}
		/// <summary>
		/// Gets the active Class, Interface, or Struct.
		/// </summary>
		/// <value>LanguageElement. Returns the active Class, Interface, or Struct, if one exists. Otherwise, Nothing.</value>
		public LanguageElement ClassInterfaceOrStruct
		{
			get
			{
				return _ClassInterfaceOrStruct;
			}
		}

		///<summary>Gets the active Method.</summary>
		///<value>Method. Returns the active Method, if one exists. Otherwise, Nothing.</value>
		public Method Method
		{
			get
			{
				return _Method;
			}
		}

		/// <summary>
		/// Gets the current selection's logical nodes.
		/// </summary>
		/// <value>LanguageElement array. The current selection's logical nodes or an empty 
		/// array if there is no selection.</value>
		public LanguageElement[] SelectedNodes
		{
			get
			{
				// While suppressed, the selection getters report no selection. The stored values
				// stay intact.
				if(_SupressSelectionDetecting)
					return new LanguageElement[0];

				// Null, not an empty array, when there is no selection and detection is not
				// suppressed.
				return _SelectedNodes;
			}
		}
		/// <summary>
		/// Gets the outermost logical Expression fully enclosed by the current selection.
		/// </summary>
		/// <value>Expression. The outermost logical Expression fully enclosed by the selection,
		/// or Nothing if there is no selection.</value>
		public Expression SelectedExpression
		{
			get
			{
				if(_SupressSelectionDetecting)
					return null;

				return _SelectedExpression;
			}
		}

		/// <summary>
		/// Gets the character directly to the left of the caret.
		/// </summary>
		public char LeftChar
		{
			get
			{
				return _LeftChar;
			}
		}
		/// <summary>
		/// Gets the character directly to the right of the caret.
		/// </summary>
		public char RightChar
		{
			get
			{
				return _RightChar;
			}
		}
		public string ActiveLanguage
		{
			get
			{
				return _ActiveLanguage;
			}
		}
		public ElementBuilder Builder
		{
			get
			{
				return _Builder;
			}
		}
		/// <summary>
		/// Gets whether the selection isn't empty.
		/// </summary>
		public bool SelectionExists
		{
			get
			{
				if(_SupressSelectionDetecting)
					return false;

				return _SelectionExists;
			}
		}

		/// <summary>
		/// Gets whether the current file is not a project file.
		/// </summary>
		public bool InSingleFile
		{
			get
			{
				return _InSingleFile;
			}
		}

        /// <summary>
        /// Gets the selection of the active TextView.
        /// </summary>
        /// <value>TextViewSelection</value>
        public TextViewSelection Selection
		{
			get
			{
				if(_SupressSelectionDetecting)
					return null;

				return _Selection;
			}
		}

        /// <summary>
        /// Gets the source range of the active TextView's selection's logical element.
        /// </summary>
        /// <value>SourceRange</value>
        public SourceRange SelectionRange
		{
			get
			{
				if(_SupressSelectionDetecting)
					return SourceRange.Empty;

				return _SelectionRange;
			}
		}
		public SourceRange TextViewRange
		{
			get
			{
				return _TextViewRange;
			}
		}

		public bool SupressSelectionDetecting
		{
			get
			{
				return _SupressSelectionDetecting;
			}
			set
			{
				// Affects only the selection getters. Because stored selection data is kept,
				// turning it off restores the earlier answers.
				_SupressSelectionDetecting = value;
			}
		}
		/// <summary>
		/// Gets whether the element at the caret is inside a macro call.
		/// </summary>
		public bool InMacroCall
		{
			get
			{
				return _InMacroCall;
			}
		}
	}
}
