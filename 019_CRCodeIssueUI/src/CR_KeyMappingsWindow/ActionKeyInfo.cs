/*
 * Wraps a CodeRush command with a description and exposes it to WPF data binding as one entry of a
 * key mappings window. Labels built by GetWPFLabel use the instance as their DataContext and flip
 * Focused on mouse enter and leave, which raises PropertyChanged. The matching binding and the
 * wide description are cached lazily in _Binding and _WideDescription; Reset, Assign and
 * CalcAvailability clear these caches so they are computed again. Color and the font properties
 * read through ParentGroup, so SetParentGroup must run before any of them is read.
 */
namespace CR_KeyMappingsWindow
{
  public class ActionKeyInfo : CommandInfo, System.ComponentModel.INotifyPropertyChanged
  {
    #region Fields
    #region Constants
    private const string STR_Description = "Description";
    #endregion
    private string _Description;
    private bool _Focused = false;
    private string _WideDescription;

    /// <summary>
    /// Stays null until SetParentGroup is called; Color and the font properties dereference it
    /// without a check.
    /// </summary>
    private ActionKeyInfoGroup _ParentGroup = null;
    /// <summary>
    /// Cached result of GetAvailableBinding; null means either not searched yet or no match, so a
    /// missing binding is searched for again on every call.
    /// </summary>
    private DevExpress.CodeRush.Core.ICommandKeyBinding _Binding;
    #endregion
    protected ActionKeyInfo(DevExpress.CodeRush.Core.DecoupledStorage storage, string section)
      : base(storage, section)
    {
    }
    public ActionKeyInfo(string displayCommand, string description)
      : base(displayCommand)
    {
      _Description = description;
    }
    /// <summary>
    /// Enabled means CodeRush reports at least one key for DisplayCommand; a null collection counts
    /// as disabled.
    /// </summary>
    private bool IsEnabledShortcut()
    {
      System.Collections.Specialized.NameValueCollection bindings = DevExpress.CodeRush.Core.CodeRush.Key.GetAllBindings(DisplayCommand);
      return bindings != null && bindings.HasKeys();
    }
    /// <summary>
    /// Uses only the first entry of Bindings, preferring the description of the action it names.
    /// Falls back to Description when there are no bindings, the action is unknown, or its
    /// description is empty.
    /// </summary>
    private string GetWideDescription()
    {
      System.Collections.Generic.List<DevExpress.CodeRush.Core.ICommandKeyBinding> available = new System.Collections.Generic.List<DevExpress.CodeRush.Core.ICommandKeyBinding>(Bindings);
      if (available.Count == 0)
        return Description;
      DevExpress.CodeRush.Core.ICommandKeyBinding binding = available[0];
      DevExpress.CodeRush.Core.Action action = DevExpress.CodeRush.Core.CodeRush.Actions[binding.Command];
      if (action != null && !string.IsNullOrEmpty(action.Description))
        return action.Description;
      return Description;
    }
    /// <summary>
    /// Returns null for disabled entries, so callers must handle a missing label. The description
    /// and shortcut labels both come from here and differ only by the style passed in.
    /// </summary>
    protected System.Windows.Controls.Label GetWPFLabel(System.Windows.Style style)
    {
      if (!Enabled)
        return null;
      System.Windows.Controls.Label label = new System.Windows.Controls.Label();

      label.Style = style;
      label.DataContext = this;
      label.MouseEnter += new System.Windows.Input.MouseEventHandler(label_MouseEnter);
      label.MouseLeave += new System.Windows.Input.MouseEventHandler(label_MouseLeave);
      return label;
    }

    private void label_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
    {
      Focused = false;
    }

    private void label_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
    {
      Focused = true;
    }

    /// <summary>
    /// Copies alpha, red, green and blue unchanged, so a System.Drawing color keeps its
    /// transparency in WPF.
    /// </summary>
    private System.Windows.Media.Color GetMediaColor(System.Drawing.Color color)
    {
      return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
    }

    #region Public Methods
    public DevExpress.CodeRush.Core.ICommandKeyBinding GetAvailableBinding()
    {
      if (_Binding != null)
        return _Binding;
      // The loop does not stop at a match, so when several bindings carry the same DisplayCommand
      // the last one is kept.
      foreach (DevExpress.CodeRush.Core.ICommandKeyBinding binding in DevExpress.CodeRush.Core.CodeRush.Key.GetAllContextAvailableBindings(DisplayCommand))
      {
        if (binding.DisplayCommand == DisplayCommand)
          _Binding = binding;
      }
      return _Binding;
    }
    public string GetCommandName()
    {
      // Returns the command of the first binding only, or null when the command has none.
      System.Collections.Generic.List<DevExpress.CodeRush.Core.ICommandKeyBinding> available = new System.Collections.Generic.List<DevExpress.CodeRush.Core.ICommandKeyBinding>(Bindings);
      if (available.Count == 0)
        return null;
      return available[0].Command;
    }
    public void SetParentGroup(ActionKeyInfoGroup group)
    {
      _ParentGroup = group;
    }
    public System.Windows.Controls.Label GetWPFDescriptionLabel(System.Windows.Style style)
    {
      return GetWPFLabel(style);
    }
    public System.Windows.Controls.Label GetWPFShortcutLabel(System.Windows.Style style)
    {
      return GetWPFLabel(style);
    }
    #endregion
    /// <summary>
    /// Gives callers only usable entries: null for missing storage or section, or when the loaded
    /// entry is not Valid.
    /// </summary>
    public static ActionKeyInfo Create(DevExpress.CodeRush.Core.DecoupledStorage storage, string section)
    {
      if ((storage == null) || (string.IsNullOrEmpty(section)))
        return null;
      ActionKeyInfo info = new ActionKeyInfo(storage, section);
      if (info.Valid)
        return info;
      return null;
    }
    public override void Load(DevExpress.CodeRush.Core.DecoupledStorage storage, string section)
    {
      // Base data loads first; the description is then read with an empty default, so a missing
      // key yields "" rather than null.
      base.Load(storage, section);
      if ((storage == null) || (string.IsNullOrEmpty(section)))
        return;
      _Description = storage.ReadString(section, STR_Description, "");
    }
    public override void Save(DevExpress.CodeRush.Core.DecoupledStorage storage, string section)
    {
      base.Save(storage, section);
      if ((storage == null) || (string.IsNullOrEmpty(section)))
        return;
      storage.WriteString(section, STR_Description, _Description);
    }
    public override void Reset()
    {
      base.Reset();
      // Clearing both caches makes the next read of IsAvailable or WideDescription compute them
      // again.
      _Binding = null;
      _WideDescription = null;
    }
    public void CalcAvailability()
    {
      // Forces a fresh search, because a binding found earlier would otherwise stay cached after
      // the context changes.
      _Binding = null;
      GetAvailableBinding();
    }

    #region Bind Properties
    #region ActionKey Properties
    public bool Enabled
    {
      get { return IsEnabledShortcut(); }
    }
    public bool IsAvailable
    {
      get { return GetAvailableBinding() != null; }
    }


    #region Browsable
    [System.ComponentModel.Browsable(false)]
    public ActionKeyInfoGroup ParentGroup
    {
      get { return _ParentGroup; }
    }
    #endregion Browsable
    #region Color
    public System.Windows.Media.Color Color
    {
      get { return ParentGroup.Color; }
    }
    #endregion Color
    #region Description
    [System.ComponentModel.Description("Gets or sets action key description or command name.")]
    [System.ComponentModel.Category("Action Key")]
    public string Description
    {
      get { return _Description; }
      set { _Description = value; }
    }
    #endregion Description
    #region Focused
    [System.ComponentModel.Browsable(false)]
    public bool Focused
    {
      get { return _Focused; }
      set
      {
        // Skips the event when the value does not change, so repeated mouse events do not notify
        // bindings again.
        if (_Focused == value)
          return;
        _Focused = value;
        OnPropertyChanged("Focused");
      }
    }
    #endregion Focused
    #region WideDescription
    public string WideDescription
    {
      get
      {
        // An empty or null result is not treated as cached, so in that case GetWideDescription
        // runs again on every read.
        if (!string.IsNullOrEmpty(_WideDescription))
          return _WideDescription;
        _WideDescription = GetWideDescription();
        return _WideDescription;
      }
    }
    #endregion WideDescription
    #region FontFamily
    public System.Windows.Media.FontFamily FontFamily
    {
      // Depends on both ParentGroup and its Parent being set.
      get { return Converter.ToMediaFontFamily(ParentGroup.Parent.ItemFont.FontFamily); }
    }
    #endregion FontFamily
    #region FontSize
    public double FontSize
    {
      get { return ParentGroup.Parent.ItemFontSize; }
    }
    #endregion FontSize
    #region FontStyle
    public System.Windows.FontStyle FontStyle
    {
      get { return Converter.GetMediaFontStyle(ParentGroup.Parent.ItemFont); }
    }
    #endregion FontStyle
    #region FontWeight
    public System.Windows.FontWeight FontWeight
    {
      get { return Converter.GetMediaFontWeight(ParentGroup.Parent.ItemFont); }
    }
    #endregion FontWeight
    #region ShortcutToolTipText
    public string ShortcutToolTipText
    {
      get
      {
        return string.Format("Change shortcut for {0}", DisplayCommand);
      }
    }
    #endregion ShortcutToolTipText
    #region DescriptionToolTipText
    public string DescriptionToolTipText
    {
      get
      {
        // Reading IsAvailable may scan the context bindings when nothing is cached yet.
        if (IsAvailable)
          return "Click to execute this action.";
        return "Not available in the current context.";
      }
    }
    #endregion DescriptionToolTipText
    #endregion ActionKey Properties

    #endregion Bind Properties
    #region Change Notification
    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    public override void Assign(CommandInfo shortcutNode)
    {
      // After the base state is copied, the old caches may describe a different command, so they
      // are cleared and the binding is looked up again.
      base.Assign(shortcutNode);
      _Binding = null;
      _WideDescription = null;
      GetAvailableBinding();
    }

    private void OnPropertyChanged(string property)
    {
      // With no subscribers there is nothing to notify, so no event arguments are created.
      if (PropertyChanged == null)
        return;
      System.ComponentModel.PropertyChangedEventArgs ev = new System.ComponentModel.PropertyChangedEventArgs(property);
      PropertyChanged(this, ev);
    }
    #endregion

  }
}
