using System;
using System.Drawing;
using System.ComponentModel; 
 
namespace DevExpress.CodeRush.Core
{
  /// <summary>
  /// Every setter raises Changed only when the value actually differs, so assigning the current
  /// value is silent.
  /// </summary>
  public class ShortcutBase
  {
    protected bool _Alt;
    protected bool _Shift;
    protected bool _Ctrl;
    protected bool _Extended;
    protected int _KeyState;
    protected int _KeyCode;

    public ShortcutBase()
    {
    }//- ShortcutBase

    /// <summary>
    /// Copying Changed to a local first would guard against a handler unsubscribing between the
    /// null check and the call; here both read the field.
    /// </summary>
    protected virtual void OnChanged()
    {
      if (Changed != null)
        Changed(this, EventArgs.Empty);
    }

    public event EventHandler Changed;

    public bool Alt
    {
      get{ return _Alt; }
      set
      {
        if (_Alt == value)
          return;
        _Alt = value;
        OnChanged();
      }
    }

    public bool Shift
    {
      get{ return _Shift; }
      set
      {
        if (_Shift == value)
          return;
        _Shift = value;
        OnChanged();
      }
    }

    public bool Ctrl
    {
      get{ return _Ctrl; }
      set
      {
        if (_Ctrl == value)
          return;
        _Ctrl = value;
        OnChanged();
      }
    }

    public bool Extended
    {
      get{ return _Extended; }
      set
      {
        if (_Extended == value)
          return;
        _Extended = value;
        OnChanged();
      }
    }

    public int KeyState
    {
      get{ return _KeyState; }
      set
      {
        if (_KeyState == value)
          return;
        _KeyState = value;
        OnChanged();
      }
    }

    public int KeyCode
    {
      get{ return _KeyCode; }
      set
      {
        if (_KeyCode == value)
          return;
        _KeyCode = value;
        OnChanged();
      }
    }
  }// ShortcutBase		
  
	[System.ComponentModel.Designer(typeof(ShortcutsHintDesigner))]
	[System.ComponentModel.ToolboxItem(true)]
	public class ShortcutsHint : System.ComponentModel.Component
	{
		#region Declarations and Event
    private ShortcutsHintRows _Shortcuts = new ShortcutsHintRows();
    private AnimationSpeed _AnimationSpeed;
    private string _Title; 
    private string _UserGuidePage; 
    private string _FeatureDetail;
    /// <summary>
    /// Default header and separator texts; they are passed to the hint service on every Show, so
    /// changing them before Show changes what is drawn.
    /// </summary>
    private string _Key = "Key";
    private string _Behavior = "Behavior";
    private string _Undefined = "Undefined";
    private string _Or = " or ";

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    public event CalcRowSizeEventHandler CalcRowSize;
    public event CalcIconSizeEventHandler CalcIconSize;
    public event DrawRowEventHandler DrawRow;
    public event DrawIconEventHandler DrawIcon;
		#endregion
		
		public ShortcutsHint()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}//- ShortcutsHint

		/// <summary>
		/// The container must not be null, since Add is called on it before InitializeComponent.
		/// </summary>
		public ShortcutsHint(System.ComponentModel.IContainer container)
		{
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			container.Add(this);
			InitializeComponent();
		}//- ShortcutsHint

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null )
					components.Dispose();
			}
			base.Dispose(disposing);
		}//- Dispose

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
      components = new System.ComponentModel.Container();
		}//- InitializeComponent
		#endregion

    #region Methods
    /// <summary>
    /// Use this method to programatically change the behavior of a specified ShortcutsHint.
    /// </summary>
    /// <param name="actionName">The name of the action to change.</param>
    /// <param name="newDescription">The new behavior description.</param>
    public void ChangeBehaviorDescription(string actionName, string newDescription)
    {
      _Shortcuts.ChangeBehaviorDescription(actionName, newDescription);
    }//- ChangeBehaviorDescription

    /// <summary>
    /// Hides this ShortcutsHint.
    /// </summary>
    public void Hide()
    {
      CodeRush.Hints.HideShortcutsHint(this);
    }//- Hide

    /// <summary>
    /// Hides this ShortcutsHint in slide-up or slide-down mode.
    /// </summary>
    /// <param name="slideDown">Specifies whether or not this ShortcutsHint should slide down before closing.</param>
    public void Hide(bool slideDown)
    {
      CodeRush.Hints.HideShortcutsHint(this, slideDown);
    }//- Hide

    /// <summary>
    /// Displays this ShortcutsHint.
    /// </summary>
    public void Show()
    {
      // Passes false for forceDisplay, so a hint the user chose not to show again stays hidden.
      CodeRush.Hints.ShowShortcutsHint(this, false, false, Key, Behavior, UndefinedText, OrText);
    }//- Show

    /// <summary>
    /// Displays this ShortcutsHint.
    /// </summary>
    /// <param name="forceDisplay">Whether or not this ShortcutsHint should be diplayed, even if the user said it should be "Do not show again."</param>
    public void Show(bool forceDisplay)
    {
      CodeRush.Hints.ShowShortcutsHint(this, forceDisplay, false, Key, Behavior, UndefinedText, OrText);
    }//- Show

    public void RefreshForm()
    {
      CodeRush.Hints.RefreshForm();
    }//- RefreshForm
    /// <summary>
    /// Raises the event only when a handler exists; the hint service can test
    /// HasCalcRowSizeHandlers first to skip building event arguments.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    virtual public void OnCalcRowSize(CalcRowSizeEventArgs ea)
    {
      if (this.HasCalcRowSizeHandlers)
        this.CalcRowSize(this, ea);
    }//- OnCalcRowSize
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    virtual public void OnCalcIconSize(CalcIconSizeEventArgs ea)
    {
      if (this.HasCalcIconSizeHandlers)
        this.CalcIconSize(this, ea);
    }//- OnCalcIconSize
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    virtual public void OnDrawRow(DrawRowEventArgs ea)
    {
      if (this.HasDrawRowHandlers)
        this.DrawRow(this, ea);
    }//- OnDrawRow
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    virtual public void OnDrawIcon(DrawIconEventArgs ea)
    {
      if (this.HasDrawIconHandlers)
        this.DrawIcon(this, ea);
    }//- OnDrawIcon
    #endregion

		#region Properties
    /// <summary>
    /// The DefaultValue is the AnimationSpeed value the field holds before any assignment.
    /// </summary>
    [System.ComponentModel.DefaultValue((AnimationSpeed)0),
    System.ComponentModel.Category("Appearance"),
    System.ComponentModel.Description("Determines whether this ShortcutsHint will slide into view smoothly, fast, or simply appear immediately without animation. For performance-intensive hints, set this property to None.")]
    public AnimationSpeed AnimationSpeed
    {
      get { return _AnimationSpeed; }
      // The equality guard has no side effect to skip here; unlike ShortcutBase no change event is
      // raised.
      set
      {
        if (_AnimationSpeed == value)
          return;
        _AnimationSpeed = value;
      }
    }//- AnimationSpeed

    [System.ComponentModel.Category("Behavior"),
    System.ComponentModel.Description("A path to the user guide page (or a page file name) containing more information about the feature this ShortcutsHint documents.")]
    public string UserGuidePage
    {
      get { return _UserGuidePage; }
      set
      {
        if (_UserGuidePage == value)
          return;
        _UserGuidePage = value;
      }
    }//- UserGuidePage

    [System.ComponentModel.Category("Appearance"),
    System.ComponentModel.Description("The title for the ShortcutsHint window."),
    System.ComponentModel.Localizable(true)]
    public string Title
    {
      get { return _Title; }
      set
      {
        if (_Title == value)
          return;
        _Title = value;
      }
    }//- Title

    /// <summary>
    /// See StorageKey for how this combines with Title.
    /// </summary>
    [System.ComponentModel.Category("Behavior"),
    System.ComponentModel.Description("The detail string to uniquely identify the feature this ShortcutsHint documents. If left empty, the Title of your ShortcutsHint will be used to determine persistence options, like whether this ShortcutsHint should be displayed."),
    System.ComponentModel.Localizable(true)]
    public string FeatureDetail
    {
      get { return _FeatureDetail; }
      set
      {
        if (_FeatureDetail == value)
          return;
        _FeatureDetail = value;
      }
    }//- FeatureDetail
    /// <summary>
    /// Content serialization makes the designer save the rows themselves, which is why the property
    /// has no setter.
    /// </summary>
    [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content),
		System.ComponentModel.Category("Appearance"),
		System.ComponentModel.Description("Shortcut binding descriptions for this ShortcutsHint."),
    Localizable(true)]
		public ShortcutsHintRows Shortcuts
		{
      get	{ return _Shortcuts; }
		}//- Shortcuts

    [System.ComponentModel.Category("Appearance"),
    System.ComponentModel.Description("The title for the ShortcutsHint key header."),
    System.ComponentModel.Localizable(true)]
    public string Key
    {
      get { return _Key; }
      set
      {
        if (_Key == value)
          return;
        _Key = value;
      }
    }//- Key

    [System.ComponentModel.Category("Appearance"),
    System.ComponentModel.Description("The title for the ShortcutsHint behavior header."),
    System.ComponentModel.Localizable(true)]
    public string Behavior
    {
      get { return _Behavior; }
      set
      {
        if (_Behavior == value)
          return;
        _Behavior = value;
      }
    }//- Behavior

    #region Public Non-browseable Properties
    /// <summary>The text to be displayed for rows with no defined keystrokes.</summary>
    [Browsable(false),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string UndefinedText
    {
      get { return _Undefined; }
      set { _Undefined = value; }
    }//- UndefinedText

    [Browsable(false),
    DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    /// <summary>The text to be used between multiple keystrokes in the same row.</summary>
    public string OrText
    {
      get { return _Or; }
      set { _Or = value; }
    }//- OrText

    /// <summary>Returns a value indicating whether or not this ShortcutsHint is currently visible.</summary>
    public bool Visible
    {
      get { return CodeRush.Hints.IsShortcutsHintVisible(this); }
    }//- Visible
    #endregion

    #region Internal Non-browseable Properties
    /// <summary>
    /// Gets a value indicating whether or not this ShortcutsHint has OnCalcRowSize event subscribers.
    /// </summary>
    [Browsable(false)]
    public bool HasCalcRowSizeHandlers
    {
      get { return (CalcRowSize != null); }
    }//- HasCalcRowSizeHandlers
    /// <summary>
    /// Gets a value indicating whether or not this ShortcutsHint has OnCalcIconSize event subscribers.
    /// </summary>
    [Browsable(false)]
    public bool HasCalcIconSizeHandlers
    {
      get { return (CalcIconSize != null); }
    }//- HasCalcIconSizeHandlers
    /// <summary>
    /// Gets a value indicating whether or not this ShortcutsHint has OnDrawRow event subscribers.
    /// </summary>
    [Browsable(false)]
    public bool HasDrawRowHandlers
    {
      get { return (DrawRow != null); }
    }//- HasDrawRowHandlers
    /// <summary>
    /// Gets a value indicating whether or not this ShortcutsHint has OnDrawIcon event subscribers.
    /// </summary>
    [Browsable(false)]
    public bool HasDrawIconHandlers
    {
      get { return (DrawIcon != null); }
    }//- HasDrawIconHandlers

    /// <summary>
    /// The key under which persistence options are stored; for example Title "Tabs" with detail
    /// "Nav" gives "Tabs.Nav", only detail gives "Nav", and neither gives "NoTitleSpecified".
    /// </summary>
    internal string StorageKey
    {
      get
      {
        string fullPath = "";
        // Null and empty Title are treated alike, so an empty title falls back to the detail.
        if (Title != null && Title.Length > 0)
        {
          fullPath = Title;
          if (_FeatureDetail != null && _FeatureDetail.Length > 0)
            fullPath = fullPath + "." + _FeatureDetail;
        }
        else
        {
          if (_FeatureDetail != null && _FeatureDetail.Length > 0)
            fullPath = _FeatureDetail;
          else
            fullPath = "NoTitleSpecified";
        }
        return fullPath;
      }//- get
    }
    #endregion
    #endregion
	}// ShortcutsHint

  /// <summary>
  /// Event argument for the ShortcutsHint DrawRow event.
  /// </summary>
  public class DrawRowEventArgs
  {
    /// <summary>
    /// Set Handled to true in a DrawRow handler to report that the row was drawn by the handler.
    /// </summary>
    private ShortcutsHintRow _Row;
    private bool _Handled;
    private Point _Location;
    private Size _Size;
    private Graphics _Gr;
    private Brush _BackgroundBrush;

    /// <summary>Initializes a new instance of the DrawRowEventArgs class.</summary>
    public DrawRowEventArgs()
    {
      _Handled = false;
      _Row = null;
      _Gr = null;
      _Location = Point.Empty;
      _Size = Size.Empty;
      _BackgroundBrush = null;
    }

    /// <summary>Initializes a new instance of the DrawRowEventArgs class.</summary>
    public DrawRowEventArgs(ShortcutsHintRow row, Graphics gr, Brush backgroundBrush, Point location, Size size)
    {
      _Handled = false;

      _BackgroundBrush = backgroundBrush;
      _Row = row;
      _Gr = gr;
      _Location = location;
      _Size = size;
    }

    /// <summary>Gets or sets the sender row.</summary>
    public ShortcutsHintRow Row
    {
      get { return _Row; }
      set { _Row = value; }
    }

    /// <summary>Gets or sets a value indicating whether the sender was handled.</summary>
    public bool Handled
    {
      get { return _Handled; }
      set { _Handled = value; }
    }

    /// <summary>Gets or sets the background painter's brush.</summary>
    public Brush BackgroundBrush
    {
      get { return _BackgroundBrush; }
      set { _BackgroundBrush = value; }
    }

    /// <summary>Gets or sets the row's location.</summary>
    public Point Location
    {
      get { return _Location; }
      set { _Location = value; }
    }

    /// <summary>Gets or sets the row's size.</summary>
    public Size Size
    {
      get { return _Size; }
      set { _Size = value; }
    }

    /// <summary>Gets or sets the sender graphics surface.</summary>
    public Graphics Gr
    {
      get { return _Gr; }
      set { _Gr = value; }
    }
  }// DrawRowEventArgs

  /// <summary>
  /// Event argument for the ShortcutsHint DrawIcon event.
  /// </summary>
  public class DrawIconEventArgs
  {
    /// <summary>
    /// Set Handled to true in a DrawIcon handler to report that the icon was drawn by the handler.
    /// </summary>
    private ShortcutsHintRow _Row;
    private bool _Handled;
    private Point _Location;
    private Graphics _Gr;

    /// <summary>Initializes a new instance of the DrawIconEventArgs class.</summary>
    public DrawIconEventArgs()
    {
      _Handled = false;
      _Row = null;
      _Gr = null;
      _Location = Point.Empty;
    }

    /// <summary>Initializes a new instance of the DrawIconEventArgs class.</summary>
    public DrawIconEventArgs(ShortcutsHintRow row, Graphics gr, Point location)
    {
      _Handled = false;

      _Row = row;
      _Gr = gr;
      _Location = location;
    }

    /// <summary>Gets or sets the sender row.</summary>
    public ShortcutsHintRow Row
    {
      get { return _Row; }
      set { _Row = value; }
    }

    /// <summary>Gets or sets a value indicating whether the sender was handled.</summary>
    public bool Handled
    {
      get { return _Handled; }
      set { _Handled = value; }
    }

    /// <summary>Gets or sets the icon's location.</summary>
    public Point Location
    {
      get { return _Location; }
      set { _Location = value; }
    }

    /// <summary>Gets or sets the sender graphics surface.</summary>
    public Graphics Gr
    {
      get { return _Gr; }
      set { _Gr = value; }
    }
  }// DrawIconEventArgs

  /// <summary>
  /// Event argument for the ShortcutsHint CalcRowSize event.
  /// </summary>
  public class CalcRowSizeEventArgs
  {
    private Graphics _Gr;
    private bool _Handled;
    private ShortcutsHintRow _Row;
    private int _RowWidth;
    private int _RowHeight;

    /// <summary>
    /// Initializes a new instance of the CalcRowSizeEventArgs class.
    /// </summary>
    public CalcRowSizeEventArgs(ShortcutsHintRow row, Graphics gr)
      : this(row, gr, 0, 0)
    { }

    /// <summary>
    /// Initializes a new instance of the CalcRowSizeEventArgs class.
    /// </summary>
    public CalcRowSizeEventArgs(ShortcutsHintRow row, Graphics gr, int rowWidth, int rowHeight)
    {
      _Handled = false;

      _Row = row;
      _Gr = gr;
      _RowWidth = rowWidth;
      _RowHeight = rowHeight;
    }

    /// <summary>
    /// Gets or sets the sender graphics surface.
    /// </summary>
    public Graphics gr
    {
      get { return _Gr; }
      set { _Gr = value; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the sender was handled.
    /// </summary>
    public bool Handled
    {
      get { return _Handled; }
      set { _Handled = value; }
    }

    /// <summary>
    /// Gets or sets the sender row.
    /// </summary>
    public ShortcutsHintRow Row
    {
      get { return _Row; }
      set { _Row = value; }
    }

    /// <summary>
    /// Gets or sets the row's width.
    /// </summary>
    public int RowWidth
    {
      get { return _RowWidth; }
      set { _RowWidth = value; }
    }

    /// <summary>
    /// Gets or sets the row's height.
    /// </summary>
    public int RowHeight
    {
      get { return _RowHeight; }
      set { _RowHeight = value; }
    }
  }// CalcRowSizeEventArgs
}
