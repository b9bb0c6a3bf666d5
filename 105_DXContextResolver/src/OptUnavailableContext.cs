/*
 * Options page that lists the remembered context defaults and lets the user flip each result or
 * delete entries. PreparePage and HandleOptionsChanged fill the list from the page's storage, and
 * edits change only the listed DefaultValue objects until CommitChanges writes the list back. The
 * plug-in opens the same storage through the static Storage property and reloads it when this page
 * reports changes, so the key layout here must match the plug-in's load and save code. Each row is
 * owner-drawn with a status icon in a narrow left column, and a click in that column toggles the
 * row.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;

namespace DX_ContextResolver
{[UserLevel(UserLevel.NewUser)]
public class OptUnavailableContext : DevExpress.CodeRush.Core.OptionsPage 
{
    private System.ComponentModel.IContainer components = null;
    private Label label1;
    private DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxControl lstDefaultValues;
    private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnDelete;
    /// <summary>
    /// Within a row, the icon column spans x = 1 to 15: a 1-pixel margin plus a 14-pixel icon
    /// width. Mouse hit testing and drawing both use these values.
    /// </summary>
    private const int INT_IconTopMargin = 1;
    private const int INT_IconLeftMargin = 1;
    private const int INT_IconWidth = 14;
    private const string STR_DeleteDefaultValue = "Delete default value for {0}?";
    private const string STR_ConfirmDeleteTitle = "Confirm Delete";
    private Label lblPageDescription;
    private ImageList imgsDefaultValues;

    public OptUnavailableContext()
    {
        // ZenmeRix-generated code...
        InitializeComponent();
    }

    protected override void Initialize()
    {
        base.Initialize();
    }

    public static string GetCategory()
    {
        return "Core";
    }

    public static string GetPageName()
    {
        return "Unavailable Contexts";
    }

    /// <summary>
    /// Static, so the plug-in can open the storage for this category and page without an instance
    /// of the page.
    /// </summary>
    public static DecoupledStorage Storage
    {
        get
        {
            return CodeRush.Options.GetStorage(GetCategory(), GetPageName());
        }
    }

    public override string Category
    {
        get
        {
            return GetCategory();
        }
    }

    public override string PageName
    {
        get
        {
            return GetPageName();
        }
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() 
    {
        this.components = new System.ComponentModel.Container();
        System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(OptUnavailableContext));
        this.label1 = new System.Windows.Forms.Label();
        this.lstDefaultValues = new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxControl();
        this.lblPageDescription = new System.Windows.Forms.Label();
        this.btnDelete = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
        this.imgsDefaultValues = new System.Windows.Forms.ImageList(this.components);
        ((System.ComponentModel.ISupportInitialize)(this.lstDefaultValues)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
        this.SuspendLayout();
        // 
        // label1
        // 
        this.label1.AutoSize = true;
        this.label1.Location = new System.Drawing.Point(5, 51);
        this.label1.Name = "label1";
        this.label1.Size = new System.Drawing.Size(76, 16);
        this.label1.TabIndex = 0;
        this.label1.Text = "Default values";
        // 
        // lstDefaultValues
        // 
        this.lstDefaultValues.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                    | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.lstDefaultValues.Location = new System.Drawing.Point(5, 72);
        this.lstDefaultValues.Name = "lstDefaultValues";
        this.lstDefaultValues.Size = new System.Drawing.Size(435, 394);
        this.lstDefaultValues.TabIndex = 1;
        this.lstDefaultValues.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lstDefaultValues_MouseDown);
        this.lstDefaultValues.DrawItem += new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxDrawItemEventHandler(this.lstDefaultValues_DrawItem);
        // 
        // lblPageDescription
        // 
        this.lblPageDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.lblPageDescription.Location = new System.Drawing.Point(5, 8);
        this.lblPageDescription.Name = "lblPageDescription";
        this.lblPageDescription.Size = new System.Drawing.Size(507, 48);
        this.lblPageDescription.TabIndex = 2;
        this.lblPageDescription.Text = "This page lists default values for contexts that may not always be available in t" +
    "he environment.";
        // 
        // btnDelete
        // 
        this.btnDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        this.btnDelete.Location = new System.Drawing.Point(448, 72);
        this.btnDelete.Name = "btnDelete";
        this.btnDelete.TabIndex = 3;
        this.btnDelete.Text = "Delete";
        this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
        // 
        // imgsDefaultValues
        // 
        this.imgsDefaultValues.ImageSize = new System.Drawing.Size(12, 12);
        this.imgsDefaultValues.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgsDefaultValues.ImageStream")));
        this.imgsDefaultValues.TransparentColor = System.Drawing.Color.Lime;
        // 
        // OptUnavailableContext
        // 
        this.Controls.Add(this.btnDelete);
        this.Controls.Add(this.lstDefaultValues);
        this.Controls.Add(this.label1);
        this.Controls.Add(this.lblPageDescription);
        this.Name = "OptUnavailableContext";
        this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptUnavailableContext_PreparePage);
        this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptUnavailableContext_CommitChanges);
        ((System.ComponentModel.ISupportInitialize)(this.lstDefaultValues)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        this.ResumeLayout(false);

    }
    #endregion

    protected override void Dispose(bool disposing) 
    {
        if (disposing && components != null)
            components.Dispose();
        base.Dispose(disposing);
    }

    /// <summary>
    /// The list is cleared first so that repeated loads never duplicate rows; missing values fall
    /// back to empty strings, Unavailable and false.
    /// </summary>
    private void Reload(DecoupledStorage storage)
    {
        this.lstDefaultValues.Items.Clear();
        int count = storage.ReadInt32("General", "Count", 0);
        for (int i = 0; i < count; i++)
        {
            string name = storage.ReadString("Defaults", "Name" + i.ToString(), "");
            string parameters = storage.ReadString("Defaults", "Params" + i.ToString(), "");
            ContextResult value = (ContextResult)storage.ReadEnum("Defaults", "Value" + i.ToString(), typeof(ContextResult), ContextResult.Unavailable);
            DefaultValue defaultValue = new DefaultValue(name, parameters, value);
            defaultValue.IgnoreParameters = storage.ReadBoolean("Defaults", "IgnoreParams" + i.ToString(), false);
            this.lstDefaultValues.Items.Add(defaultValue);
        }
    }

    protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
    {
        Reload(ea.Storage);
    }

    /// <summary>
    /// Reloading on prepare discards toggles and deletions that were never committed.
    /// </summary>
    private void OptUnavailableContext_PreparePage(object sender, OptionsPageStorageEventArgs ea)
    {
        Reload(ea.Storage);
    }

    private void OptUnavailableContext_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
    {
        // Entries are written at their list index. Deleting row 1 of 3 moves the old row 2 to
        // index 1, and Count becomes 2.
        ea.Storage.WriteInt32("General", "Count", this.lstDefaultValues.Items.Count);
        for (int i = 0; i < this.lstDefaultValues.Items.Count; i++)
        {
            DefaultValue defaultValue = this.lstDefaultValues.Items[i] as DefaultValue;
            if (defaultValue == null)
                continue;
            ea.Storage.WriteString("Defaults", "Name" + i.ToString(), defaultValue.Name);
            ea.Storage.WriteString("Defaults", "Params" + i.ToString(), defaultValue.Parameters);
            ea.Storage.WriteEnum("Defaults", "Value" + i.ToString(), defaultValue.ContextResult);
            ea.Storage.WriteBoolean("Defaults", "IgnoreParams" + i.ToString(), defaultValue.IgnoreParameters);
        }
    }

    private void lstDefaultValues_MouseDown(object sender, MouseEventArgs e)
    {
        // Only clicks strictly inside the icon column toggle a row: e.X from 2 to 14 passes, while
        // 1 or less and 15 or more are ignored.
        if ((e.X <= INT_IconLeftMargin) || (e.X >= INT_IconLeftMargin + INT_IconWidth))
            return;
        int index = lstDefaultValues.IndexFromPoint(new Point(e.X, e.Y));
        DefaultValue defaultValue = GetDefaultValue(index);
        if (defaultValue == null)
            return;
        if (defaultValue.ContextResult == ContextResult.Available)
            defaultValue.SetContextResult(ContextResult.Unavailable);
        else
            defaultValue.SetContextResult(ContextResult.Available);
        // Only that row is repainted, which redraws its icon for the new result.
        this.lstDefaultValues.Invalidate(this.lstDefaultValues.GetItemRectangle(index));

    }
    private DefaultValue GetDefaultValue(int index)
    {
        // Returns null for a negative index (such as no selection), for an index past the end, or
        // for an item that is not a DefaultValue.
        if ((index < 0) || (index >= this.lstDefaultValues.Items.Count))
            return null;
        return this.lstDefaultValues.Items[index] as DefaultValue;
    }

    private void btnDelete_Click(object sender, EventArgs e)
    {
        int index = this.lstDefaultValues.SelectedIndex;
        DefaultValue defaultValue = GetDefaultValue(index);
        if (defaultValue == null)
            return;
        string msg = string.Format(STR_DeleteDefaultValue, defaultValue.Name);
        if (MessageBox.Show(this, msg, STR_ConfirmDeleteTitle, MessageBoxButtons.YesNo) != DialogResult.Yes)
            return;
        // Bounds are checked again before RemoveAt, so it never receives an index outside the
        // list.
        if ((index < 0) || (index > this.lstDefaultValues.Items.Count - 1))
            return;
        // Removes the row only; storage changes when the page commits.
        this.lstDefaultValues.Items.RemoveAt(index);
    }

    private void lstDefaultValues_DrawItem(object sender, DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxDrawItemEventArgs e)
    {
        if (e.Index < 0)
            return;
        // The event is marked handled before the type check, so the list's default drawing is
        // suppressed for every row with a valid index.
        e.Handled = true;
        DefaultValue defaultValue = this.lstDefaultValues.Items[e.Index] as DefaultValue;
        if (defaultValue == null)
            return;
        Brush backBrush = e.Appearance.GetBackBrush(e.Cache);
        Brush foreBrush = e.Appearance.GetForeBrush(e.Cache);
        Rectangle r = e.Bounds;
        e.Graphics.FillRectangle(backBrush, r);
        int iconIndex;
        // Image 0 is used for Available, and image 1 for every other result, including Unknown.
        if (defaultValue.ContextResult == ContextResult.Available)
            iconIndex = 0;
        else
            iconIndex = 1;
        this.imgsDefaultValues.Draw(e.Graphics, INT_IconLeftMargin + r.Left, INT_IconTopMargin + r.Top, iconIndex);
        // Text starts after the icon column: for bounds with X = 0 and width 435, it is drawn from
        // X = 15 with width 420.
        r.X += (INT_IconLeftMargin + INT_IconWidth);
        r.Width -= (INT_IconLeftMargin + INT_IconWidth);
        e.Graphics.DrawString(defaultValue.ToString(), e.Appearance.GetFont(), foreBrush, r);
    }
}
}
