using System;

namespace DevExpress.CodeRush.Core
{
	/// <summary>
	/// Supports embedding of code within group of code statements.
	/// The embedded code is allowed for code refactoring.
	/// </summary>
	public class Embedding : ICloneable
	{ 
		/// <summary>Specifies that a code embedding should be placed after the longest line.</summary>
		public const int AfterLongestLine = -2;
        /// <summary>Refers to the indent value in the first line of the selection, if set to the <see cref="Indent">Indent</see> property.</summary>
		public const int UseIndentFromFirstLine = -2;
		#region Private data members.
		private const string STR_AdjustSelection = "AdjustSelection";
		private const string STR_CaretPosition = "CursorPosition";
		private const string STR_Name = "Name";
		private const string STR_Type = "Type";
		private const string STR_Bottom = "Bottom";
		private const string STR_IndentSelection = "IndentSelection";
		private const string STR_Top = "Top";
		private const string STR_BeginGroup = "BeginGroup";
		private const string STR_Caption = "Caption";
		private const string STR_VisibleOnMenu = "VisibleOnMenu";
		private const string STR_Left = "Left";
		private const string STR_Right = "Right"; 
		private const string STR_RightColumn = "RightColumn";
		private const string STR_LeftColumn = "LeftColumn";		private string _Name = "";
		private const string STR_ModifyEmptyLines = "ModifyEmptyLines";
		private const string STR_Style = "Style";
		private const string STR_FormatStyle = "FormatStyle";
		private EmbeddingCollection _Collection;
		private FormatStyle _FormatStyle;
		private PostEmbeddingSelectionAdjustment _AdjustSelection;
		private PostEmbeddingCaretPosition _CaretPosition;
		private bool _IndentSelection = true;
		private string _Left;
		private string _Right;
		private int _LeftColumn;
		private int _RightColumn;
		private EmbeddingStyle _Style;
		private bool _ModifyEmptyLines;
		private string[] _Bottom;
		private string[] _Top;
		private bool _VisibleOnMenu = true;
		private string _Caption;
		private bool _BeginGroup;
		#endregion
		/// <summary>
		/// Embedding class constructor.
		/// </summary>
		public Embedding()
		{
		}
		/// <summary>
		/// Embedding class constructor.
		/// </summary>
		/// <param name="aName">Embedding name.</param>
		public Embedding(string aName)
		{
			// The caption starts equal to the name. That link is what lets the Name setter keep
			// the two in step later.
			_Name = aName;
            _Caption = _Name;
		}
		#region Protected methods
		/// <summary>
		/// Tells the owning collection about every change. An embedding not yet added to a
		/// collection raises nothing.
		/// </summary>
		protected void OnChanged(){
			if (_Collection != null)
				_Collection.OnEmbeddingChanged(this);
		}
		#endregion
		#region Internal methods.
		/// <summary>
		/// An internal method.
		/// </summary>
		/// <param name="collection"></param>
		protected internal void SetCollection(EmbeddingCollection collection){ 
			_Collection = collection;
		}
		#endregion
		#region Public methods.
		/// <summary>
		/// An public virtual method to load Embadding.
		/// </summary>
		/// <param name="storage">Container where Embadding data will be restored .</param>
		/// <param name="section">Specifies the section within the storage to load settings.</param>
		public virtual void LoadFromStorage(DecoupledStorage storage, string section)
		{
			// Loading assigns fields directly, so no change notification is raised, and the
			// collection link is left untouched.
			_Left = storage.ReadString(section, STR_Left, "");
			_Right = storage.ReadString(section, STR_Right, "");
			_LeftColumn = storage.ReadInt32(section, STR_LeftColumn, 0);
			_RightColumn = storage.ReadInt32(section, STR_RightColumn, 0);
			_FormatStyle = (FormatStyle)storage.ReadEnum(section, STR_FormatStyle, typeof(FormatStyle), FormatStyle.Default);
			_ModifyEmptyLines = storage.ReadBoolean(section, STR_ModifyEmptyLines, false);
			_Style = (EmbeddingStyle)storage.ReadEnum(section, STR_Style, typeof(EmbeddingStyle), EmbeddingStyle.TopBottom);
			_Bottom = storage.ReadStrings(section, STR_Bottom, new string[0]);
			// These two settings are stored as integers and cast back. Values outside the enum
			// ranges are not checked.
			_AdjustSelection = (PostEmbeddingSelectionAdjustment)storage.ReadInt32(section, STR_AdjustSelection, 0);
			_CaretPosition = (PostEmbeddingCaretPosition)storage.ReadInt32(section, STR_CaretPosition, 0);
			// A missing key yields false here, while a new instance starts with IndentSelection
			// true.
			_IndentSelection = (bool)storage.ReadBoolean(section, STR_IndentSelection, false);
			// Name must be read before Caption, because a missing caption falls back to the name
			// read here.
			_Name = storage.ReadString(section, STR_Name, "");
			_Top = storage.ReadStrings(section, STR_Top, new string[0]);
			_BeginGroup = (bool)storage.ReadBoolean(section, STR_BeginGroup, false);
			// When no caption is stored, it becomes the name loaded above.
			_Caption = (string)storage.ReadString(section, STR_Caption, _Name);
			_VisibleOnMenu = (bool)storage.ReadBoolean(section, STR_VisibleOnMenu, true);
		}
		/// <summary>
		/// Save values of class to the storage.
		/// </summary>
		/// <param name="storage">Container where Embadding data will be stored .</param>
		/// <param name="section">Specifies the section within the storage to save settings.</param>
		public virtual void SaveToStorage(DecoupledStorage storage, string section){
			storage.WriteString(section, STR_Left, _Left);
			storage.WriteString(section, STR_Right, _Right);
			storage.WriteStrings(section, STR_Bottom, _Bottom);
			storage.WriteInt32(section, STR_LeftColumn, _LeftColumn);
			storage.WriteInt32(section, STR_RightColumn, _RightColumn);
			storage.WriteEnum(section, STR_FormatStyle, _FormatStyle);
			storage.WriteBoolean(section, STR_ModifyEmptyLines, _ModifyEmptyLines);
			storage.WriteEnum(section, STR_Style, _Style);
			// Written as integers to match the ReadInt32 calls in LoadFromStorage. Changing either
			// side alone would break round-tripping.
			storage.WriteInt32(section, STR_AdjustSelection, (int)_AdjustSelection);
			storage.WriteInt32(section, STR_CaretPosition, (int)_CaretPosition);
			storage.WriteBoolean(section, STR_IndentSelection, _IndentSelection);
			storage.WriteString(section, STR_Name, _Name);
			storage.WriteStrings(section, STR_Top, _Top);
			storage.WriteBoolean(section, STR_BeginGroup, _BeginGroup);
			storage.WriteString(section, STR_Caption, _Caption);
			storage.WriteBoolean(section, STR_VisibleOnMenu, _VisibleOnMenu);
		}
		/// <summary>
		/// Provides the Embedding.
		/// </summary>
		public void Embed(){
			// With no active text document, nothing happens.
			TextDocument document = CodeRush.Documents.ActiveTextDocument;
			if (document == null)
				return;
			document.EmbedSelection(this);
		}		/// <summary>
		/// Return the Embedding caption.
		/// </summary>
		public override string ToString(){
			return _Caption;
		}
		#endregion
		#region Public properties
		/// <summary>Collection of Embeddings.</summary>
		public EmbeddingCollection Collection{
			get { return _Collection; }
		}
        /// <summary>This settings determines how a code selection would be adjusted after an embedding is applied.</summary>
        public PostEmbeddingSelectionAdjustment AdjustSelection {
			get { return _AdjustSelection; }
			set {
				if (_AdjustSelection != value) {
					_AdjustSelection = value;
					OnChanged();
				}
			}
		}
		/// <summary>Determines whether a group header line should be shown before the line containing the embedding.</summary>
		public bool BeginGroup {
			get { return _BeginGroup; }
			set {
				if (_BeginGroup != value) {
					_BeginGroup = value;
					OnChanged();
				}
			}
		}
		/// <summary>Specifies the bottom block of the code surrounding the selection.</summary>
		public string[] Bottom {
			get { return _Bottom; }
			set {
				// The comparison is by reference, so assigning a different array with equal
				// contents still raises a change. Changing elements of the current array in place
				// raises none.
				if (_Bottom != value){ 
					_Bottom = value;
					OnChanged();
				}
			}
		}
        /// <summary>The caption of the embedding shown in menus.</summary>
        public string Caption {
			get { return _Caption; }
			set {
				if (_Caption != value){
					_Caption = value;
					OnChanged();
				}
			}
		}        /// <summary>Manages caret position within the text of an embedding after the embedding is applied.</summary>
        public PostEmbeddingCaretPosition CaretPosition {
			get { return _CaretPosition; }
			set {
				if (_CaretPosition != value){
					_CaretPosition = value;
					OnChanged();
				}
			}
		}        /// <summary>According to this property the code embedding is applied.</summary>
        public EmbeddingStyle Style {
			get { return _Style; }
			set {
				if (_Style == value)
					return;
				_Style = value;
				OnChanged();
			}
		}
		/// <summary>
		/// Gets or sets the formating style used for applying the embedding.
		/// </summary>
		public FormatStyle FormatStyle {
			get { return _FormatStyle; }
			set {
				if (_FormatStyle == value)
					return;
				_FormatStyle = value;
				OnChanged();
			}
		}
		#region Calculated properties.
        /// <summary>Returns whether the embedding contains the left and right scope.</summary>
        /// <value><b>true</b> if the embedding has either <b>Surround</b> or <b>LeftRight</b> style.</value>
        public bool HasLeftRightSupport {
			get { return Style == EmbeddingStyle.LeftRight || Style == EmbeddingStyle.LeftRightWithStartEnd || Style == EmbeddingStyle.Surround; }
		}
        /// <summary>Returns whether the embedding contains the start and end of a code bracket.</summary>
        /// <value><b>true</b> if the embedding has either <b>LeftRightWithStartEnd</b> or <b>StartEnd</b> style.</value>
        public bool HasStartEndSupport {
			get { return Style == EmbeddingStyle.LeftRightWithStartEnd || Style == EmbeddingStyle.StartEnd; }
		}
        /// <summary>Returns whether the embedding contains the start and end of a code bracket or the <see cref="Embedding.Top">Top</see> and the <see cref="Embedding.Bottom">Bottom</see> code blocks.</summary>
        /// <value><b>true</b> if the embedding is not has <b>LeftRight</b> style.</value>
		public bool HasTopBottomOrStartEndSupport {
			// True for every style except LeftRight.
			get { return Style == EmbeddingStyle.Surround || Style == EmbeddingStyle.TopBottom || Style == EmbeddingStyle.LeftRightWithStartEnd || Style == EmbeddingStyle.StartEnd; }
		}
        /// <summary>Returns whether the embedding contains the <see cref="Embedding.Top">Top</see> and the <see cref="Embedding.Bottom">Bottom</see> code blocks.</summary>
        /// <value><b>true</b> if the embedding has either <b>Surround</b> or <b>TopBottom</b> style.</value>
        public bool HasTopBottomSupport {
			get { return Style == EmbeddingStyle.Surround || Style == EmbeddingStyle.TopBottom; }
		}        /// <summary>Specifies whether to indent a code block in the selection area.</summary>
        public bool IndentSelection {
			get { return _IndentSelection; }
			set {
				if (_IndentSelection == value) 
					return;
				_IndentSelection = value;
				OnChanged();
			}
		}        /// <summary>Specifies the left part of the code surrounding the selection.</summary>
        public string Left {
			get { return _Left; }
			set {
				if (_Left == value) 
					return;
				_Left = value;
				OnChanged();
			}
		}
        /// <summary>If the <see cref="Embedding.Style">Style</see> property is set to any value that returns <b>true</b> to the <see cref="Embedding.HasLeftRightSupport">HasLeftRightSupport</see> property, the <b>LeftColumn</b> property holds the column where the left code begins.</summary>
		public int LeftColumn {
			get { return _LeftColumn; }
			set {
				if (_LeftColumn == value)
					return;
				_LeftColumn = value;
				OnChanged();
			}
		}
		/// <summary>Manages empty lines within code selection if embedding is applied.</summary>
		public bool ModifyEmptyLines {
			get { return _ModifyEmptyLines; }
			set {
				if (_ModifyEmptyLines == value)
					return;
				_ModifyEmptyLines = value;
				OnChanged();
			}
		}        /// <summary>The name of the embedding.</summary>
        public string Name {
			get { return _Name; }
			set {
				// When the caption still equals the old name, it follows the rename. This raises a
				// second change notification. A caption that was edited separately is kept.
				if (_Name != value){ 
					string oldName = _Name;
					_Name = value;
					OnChanged();
					if (_Caption == oldName){
						_Caption = _Name;
						OnChanged();
					}
				}
			}
		}        /// <summary>Manages right part of the code surrounding the selection.</summary>
        public string Right {
			get { return _Right; }
			set {
				if (_Right == value) 
					return;
				_Right = value;
				OnChanged();
			}
		}
        /// <summary>If the <see cref="Embedding.Style">Style</see> property is set to any value that returns <b>true</b> to the <see cref="Embedding.HasLeftRightSupport">HasLeftRightSupport</see> property, the <b>RightColumn</b> property defines the column where the right code begins.</summary>
		public int RightColumn {
			get { return _RightColumn; }
			set {
				if (_RightColumn == value)
					return;
				_RightColumn = value;
				OnChanged();
			}
		}
        /// <summary>Specifies the top block of the code surrounding the selection.</summary>
        public string[] Top {
			get { return _Top; }
			set {
				// Same reference comparison as Bottom.
				if (_Top != value){ 
					_Top = value;
					OnChanged();
				}
			}
		}        /// <summary>Specifies whether the embedding should be available from an embedding menu.</summary>
        public bool VisibleOnMenu {
			get { return _VisibleOnMenu; }
			set { 
				// Unlike the other setters, this one notifies even when the value is unchanged.
				_VisibleOnMenu = value; 
				OnChanged();
			}
		}
		#endregion
		#endregion
		#region Static public methods.
		/// <summary>
		/// Provides a new instance of the embedding object.
		/// </summary>
		/// <param name="aStorage">Container where Embedding data will be restored .</param>
		/// <param name="aSection">Specifies the section within the storage to load settings.</param>
		/// <returns>New embedding object.</returns>
		public static Embedding FromStorage(DecoupledStorage aStorage, string aSection){
			// Creates a detached embedding. LoadFromStorage overrides in subclasses are not used
			// here, since the base type is always constructed.
			Embedding embedding = new Embedding();
			embedding.LoadFromStorage(aStorage, aSection);
			return embedding;
		}
		#endregion
		#region ICloneable Members
        /// <summary>Supports cloning (creating a copy of an existing Embedding object).</summary>
        /// <seealso cref="ICloneable"/>.
        public Embedding Clone(){
			// The clone gets no collection, so its changes notify nobody until it is added to one.
			Embedding result = new Embedding();
			result._AdjustSelection = _AdjustSelection;
			result._BeginGroup = _BeginGroup;
			result._Left = _Left;
			result._Right = _Right;
			result._LeftColumn = _LeftColumn;
			result._RightColumn = _RightColumn;
			result._ModifyEmptyLines = _ModifyEmptyLines;
			result._Style = _Style;
			result._FormatStyle = _FormatStyle;
			result._VisibleOnMenu = _VisibleOnMenu;
			// The arrays are duplicated so that editing the clone's lines cannot alter this
			// embedding.
			result._Bottom = CodeRush.StrUtil.DuplicateArray(_Bottom);
			result._Caption = _Caption;
			result._CaretPosition = _CaretPosition;
			result._IndentSelection = _IndentSelection;
			// Inside a collection, the clone gets a name that is unique there. A clone of a
			// free-standing embedding keeps the same name.
			string uniqueName = _Name;
			if(_Collection != null)
				uniqueName = _Collection.GetUniqueName(uniqueName);
			result._Name = uniqueName;
			result._Top = CodeRush.StrUtil.DuplicateArray(_Top);
			return result;
		}
        /// <summary>This method supports the CodeRush.NET infrastructure and is not intended to be used directly from your code. Call the strongly typed version of the <see cref="DevExpress.CodeRush.Core.Embedding.Clone()"/> to clone an object.</summary>
        object System.ICloneable.Clone() {
			return Clone();
		}
		#endregion
	}
}
