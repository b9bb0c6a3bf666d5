/*
 * A combo box for picking a member scope. It lists each MemberScope value allowed by
 * AvailableScopes under a display name for the current Language, and owner-draws every entry with
 * an icon and text. Construction allows every enum value, builds the items and selects Private.
 * Changing Language or AvailableScopes rebuilds the list through RefreshItems, which tries to keep
 * the current selection. Scope reads and writes the selection through the item wrappers.
 */
using System;
using System.Drawing;
using System.ComponentModel;

using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;

namespace DevExpress.CodeRush.UserControls
{
  public class ScopeComboBox : DevExpress.ZenmeRix.Controls.XtraEditors.XtraUserControl
  {
    /// <summary>
    /// Wraps a scope so the combo shows its display name through ToString; the constructor computes
    /// the name with a null language, and FillItems overwrites it with the name for the current
    /// language.
    /// </summary>
    private class ScopeWrapper
    {
      private MemberScope  _MemberScope;
      private string       _DisplayName;

      public ScopeWrapper(MemberScope scope)
      {
        _MemberScope = scope;
        _DisplayName = Utils.GetMemberScopeDisplayName(scope, null);
      }

      public override string ToString()
      {
        return _DisplayName;
      }

      public MemberScope MemberScope
      {
        get { return _MemberScope; }
      }

      public string DisplayName
      {
        get { return _DisplayName; }
        set { _DisplayName = value; }
      }
    }

    string _Language;
    /// <summary>
    /// Null means every scope is allowed, because IsAvailable returns true for that case.
    /// </summary>
    CodeRush.Core.MemberScope[] _AvailableScopes;
    private DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit cmbScopes;
    private System.ComponentModel.Container components = null;

    public ScopeComboBox()
    {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();
      // Must follow InitializeComponent because it fills and selects cmbScopes' items.
      InitializeVariables();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing && components != null ) {
        components.Dispose();
      }
      base.Dispose( disposing );
    }



    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.cmbScopes = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
      ((System.ComponentModel.ISupportInitialize)(this.cmbScopes.Properties)).BeginInit();
      this.SuspendLayout();
      // 
      // cmbScopes
      // 
      this.cmbScopes.Dock = System.Windows.Forms.DockStyle.Top;
      this.cmbScopes.EditValue = "Private";
      this.cmbScopes.Location = new System.Drawing.Point(0, 0);
      this.cmbScopes.Name = "cmbScopes";
      this.cmbScopes.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
                                                                                                                       new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(ButtonPredefines.Combo)});
      this.cmbScopes.Properties.TextEditStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
      this.cmbScopes.Size = new System.Drawing.Size(184, 20);
      this.cmbScopes.TabIndex = 0;
      this.cmbScopes.DrawItem += new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxDrawItemEventHandler(this.cmbScopes_DrawItem);
      // 
      // ScopeComboBox
      // 
      this.Controls.Add(this.cmbScopes);
      this.Name = "ScopeComboBox";
      this.Size = new System.Drawing.Size(184, 20);
      ((System.ComponentModel.ISupportInitialize)(this.cmbScopes.Properties)).EndInit();
      this.ResumeLayout(false);
    }
    #endregion


    private void InitializeVariables()
    {
      _Language        = string.Empty;
      _AvailableScopes = new DevExpress.CodeRush.Core.MemberScope[0];

      FillAvailableScopes();
      RefreshItems();
      // Selects Private, or index 0 if Private is not in the list.
      SetScope(MemberScope.Private);
    }

    /// <summary>
    /// Indices into the SourceModelImages list used by DrawItem; any other scope, such as Unknown,
    /// gets -1, and no icon is drawn for it.
    /// </summary>
    private int MemberScopeToImageIndex(MemberScope scope)
    {
      switch (scope) {
        case MemberScope.Private :
          return 33;
        case MemberScope.Family :
          return 35;
        case MemberScope.Assembly :
          return 28;
        case MemberScope.FamilyOrAssembly :
          return 117;
        case MemberScope.Public :
          return 109;
      }
      return -1;
    }

    private void FillAvailableScopes()
    {
      // Copies every enum value, Unknown included, so by default every scope is available.
      System.Array values = System.Enum.GetValues(typeof(MemberScope));
      _AvailableScopes = new MemberScope[values.Length];
      int i = 0;
      foreach (MemberScope scope in values) {
        _AvailableScopes[i] = scope;
        i ++;
      }
    }

    private void RefreshItems()
    {
      // The selection is captured before Clear because Scope reads it from the items; the finally
      // block restores it even if FillItems throws, and SetScope falls back to index 0 when the
      // old scope is no longer listed.
      MemberScope scope = Scope;

      try {
        cmbScopes.Properties.Items.Clear();
        FillItems();
      } finally {
        Scope = scope;
      }
    }

    private bool IsAvailable(MemberScope scope)
    {
      if (_AvailableScopes == null)
        return true;

      // Linear search; for example, with AvailableScopes set to {Private, Public}, Family returns
      // false.
      for (int i = 0; i < _AvailableScopes.Length; i ++) 
        if(_AvailableScopes[i] == scope) 
          return true;

      return false;
    }

    private void FillItems()
    {
      System.Array values = System.Enum.GetValues(typeof(MemberScope));
      // Items follow enum declaration order, not the order of AvailableScopes, and a scope listed
      // twice in AvailableScopes still yields one item.
      foreach (MemberScope scope in values) {
        if (IsAvailable(scope)) {
          ScopeWrapper scopeWrapper = new ScopeWrapper(scope);
          scopeWrapper.DisplayName = Utils.GetMemberScopeDisplayName(scope, _Language);
          cmbScopes.Properties.Items.Add(scopeWrapper);
        }
      }
    }

    private MemberScope GetScope(int index)
    {
      // An index of -1 (no selection) or one past the end yields Unknown.
      if (index < 0 || index > cmbScopes.Properties.Items.Count - 1)
        return MemberScope.Unknown;
      return (this.cmbScopes.Properties.Items[index] as ScopeWrapper).MemberScope;
    }

    private void SetScope(MemberScope scope)
    {
      // The first matching wrapper wins; with no match, the loop falls through to index 0.
      for (int i = 0; i < cmbScopes.Properties.Items.Count; i ++) {
        ScopeWrapper scopeWrapper = this.cmbScopes.Properties.Items[i] as ScopeWrapper;
        if (scopeWrapper != null && scopeWrapper.MemberScope == scope) {
          cmbScopes.SelectedIndex = i;
          return;
        }
      }

      cmbScopes.SelectedIndex = 0;
    }

    private void DrawOverlayTransparentRect(Graphics graphics, Color color, Rectangle boundsRect)
    {
      // An alpha of 80 out of 255 lays the background color partly over the icon, fading it in
      // unselected rows.
      using (Brush brush = new SolidBrush(Color.FromArgb(80, color)))
        graphics.FillRectangle(brush, boundsRect);
    }

    private void DrawItem(Graphics g, Rectangle bounds, bool isSelected, MemberScope scope)
    {
      System.Windows.Forms.ImageList sourceModelImages = DevExpress.CodeRush.Core.CodeRush.Resources.SourceModelImages;
      int imageWidth = sourceModelImages.ImageSize.Width;
      int imageHeight = sourceModelImages.ImageSize.Height;
      int xDelta = 2;
      // Centers the icon vertically; for example, a bounds height of 20 and an image height of 16
      // give a yDelta of 2.
      int yDelta = (int)((bounds.Height - imageHeight) / 2.0);
      Rectangle imageRect = new Rectangle(bounds.X + xDelta, bounds.Y + yDelta, imageWidth, imageHeight);
      // Text starts after the icon plus two 2-pixel gaps; for example, a 16-pixel image at
      // bounds.X 0 puts the text at x 20 with width bounds.Width - 20.
      Rectangle textRect = new Rectangle(bounds.X + imageRect.Width + 2*xDelta, bounds.Y, bounds.Width - imageRect.Width - 2*xDelta, bounds.Height);

      SolidBrush backBrush;
      SolidBrush foreBrush;
      if (isSelected) {
        backBrush = new SolidBrush(SystemColors.Highlight);
        foreBrush = new SolidBrush(SystemColors.HighlightText);
      }
      else {
        backBrush = new SolidBrush(cmbScopes.BackColor);
        foreBrush = new SolidBrush(cmbScopes.ForeColor);
      }

      // The finally block disposes both brushes created above even if drawing throws.
      try {
        int imageIndex = MemberScopeToImageIndex(scope);
        g.FillRectangle(backBrush, bounds);
        if (imageIndex >= 0)
          g.DrawImage(sourceModelImages.Images[imageIndex], imageRect);
        // The text is recomputed for the current language rather than read from the wrapper's
        // DisplayName.
        g.DrawString(Utils.GetMemberScopeDisplayName(scope,_Language), cmbScopes.Font, foreBrush, textRect);
        if (!isSelected)
          DrawOverlayTransparentRect(g, cmbScopes.BackColor, imageRect);
      }
      finally {
        backBrush.Dispose();
        foreBrush.Dispose();
      }
    }

    private void cmbScopes_DrawItem(object sender, DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxDrawItemEventArgs e)
    {
      // Tests the Selected flag alone, so Selected combined with any other state flag is drawn as selected.
      bool isSelected = ((e.State & System.Windows.Forms.DrawItemState.Selected) == System.Windows.Forms.DrawItemState.Selected);
      ScopeWrapper scopeWrapper = e.Item as ScopeWrapper;
      if (scopeWrapper == null)
        return;
      DrawItem(e.Graphics, e.Bounds, isSelected, scopeWrapper.MemberScope);
      // Handled is set only for wrapper items; any other item returns early and is left to the
      // editor's default drawing.
      e.Handled = true;
    }

    [Description("Specifies the scope for member.")]
    [Category("Data")]
    public MemberScope Scope
    {
      // Returns Unknown when nothing is selected.
      get { return this.GetScope(cmbScopes.SelectedIndex); }
      set { this.SetScope(value); }
    }

    [Description("Gets or sets language ID.")]
    [Category("Language")]
    public string Language
    {
      get { return _Language; }
      set 
      {
        // Skips the rebuild when the value is unchanged, compared as strings.
        if (_Language == value)
          return;
        _Language = value;
        RefreshItems();
      }
    }

    public MemberScope[] AvailableScopes
    {
      get { return _AvailableScopes; }
      set
      {
        // The array reference is stored as given; null makes every scope available, and later
        // edits to the array take effect only at the next refresh.
        _AvailableScopes = value;
        RefreshItems();
      }
    }
  }  
}
