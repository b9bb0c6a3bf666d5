using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System;

namespace CR_Embedding
{
  public class EmbeddingPicture : UserControl
  {
    private const int INT_Width = 31;
    private const int INT_Height = 20;
    private int _Index;
    private bool _Checked;
    private ButtonState _ButtonState;

    private IContainer components;
    private ImageList imageList;
    private static EmbeddingPictureCollection _KnownButtons = new EmbeddingPictureCollection();

    public EmbeddingPicture()
    {
      InitializeComponent();
      _KnownButtons.Add(this);
    }

    public void PaintButton(Graphics graphics)
    {
      Rectangle lButtonRect = new Rectangle(0, 0, INT_Width, INT_Height);
      int lIndexX = INT_Width * _Index;
      int lIndexY = (int)_ButtonState * INT_Height;
      Rectangle lSourceRect = new Rectangle(lIndexX, lIndexY, INT_Width, INT_Height);
      graphics.DrawImage(imageList.Images[0], lButtonRect, lSourceRect, GraphicsUnit.Pixel);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      this.PaintButton(e.Graphics);
    }

    protected override void OnMouseEnter(EventArgs e)
    {
      base.OnMouseEnter(e);
      if (_Checked == true)
        _ButtonState = ButtonState.SelectedHotTrack;
      else
        _ButtonState = ButtonState.NotSelectedHotTrack;
      this.Invalidate();
    }

    protected override void OnMouseLeave(EventArgs e)
    {
      base.OnMouseLeave(e);
      if (_Checked == true)
        _ButtonState = ButtonState.Selected;
      else
        _ButtonState = ButtonState.NotSelected;
      this.Invalidate();
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      base.OnMouseDown(e);
      this.Checked = true;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      if (disposing && _KnownButtons.IndexOf(this) >= 0)
        _KnownButtons.Remove(this);
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EmbeddingPicture));
      this.imageList = new System.Windows.Forms.ImageList(this.components);
      this.SuspendLayout();
      // 
      // imageList
      // 
      this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
      this.imageList.TransparentColor = System.Drawing.Color.Transparent;
      this.imageList.Images.SetKeyName(0, "SelectionEmbeddingStylesGrid.bmp");
      // 
      // EmbeddingPicture
      // 
      this.Name = "EmbeddingPicture";
      this.Size = new System.Drawing.Size(INT_Width, INT_Height);
      this.ResumeLayout(false);
    }

    private void SetChecked(bool value)
    {
      _Checked = value;
      this.SetButtonState();
      if (_Checked == true)
        foreach (EmbeddingPicture lButton in _KnownButtons)
          if (lButton != this)
            lButton.Checked = false;
    }

    private bool HotTracking
    {
      get { return (_ButtonState == CR_Embedding.ButtonState.SelectedHotTrack) || (_ButtonState == CR_Embedding.ButtonState.NotSelectedHotTrack); }
    }

    private void SetButtonState()
    {
      if (_Checked == true)
        if (this.HotTracking == true)
          _ButtonState = ButtonState.SelectedHotTrack;
        else
          _ButtonState = ButtonState.Selected;
      else
        if (this.HotTracking == true)
          _ButtonState = ButtonState.NotSelectedHotTrack;
        else
          _ButtonState = ButtonState.NotSelected;
    }

    public bool Checked
    {
      get { return _Checked; }
      set
      {
        if (_Checked == value)
          return;

        this.SetChecked(value);
        this.Invalidate();
      }
    }

    public int Index
    {
      get { return _Index; }
      set
      {
        if (_Index == value)
          return;

        _Index = value;
        this.Invalidate();
      }
    }

    public ButtonState ButtonState
    {
      get { return _ButtonState; }
      set
      {
        if (_ButtonState == value)
          return;
        _ButtonState = value;
      }
    }
  }

  public class EmbeddingPictureCollection : System.Collections.CollectionBase
  {
    public int Add(EmbeddingPicture embeddingPicture)
    {
      return List.Add(embeddingPicture);
    }

    public int IndexOf(EmbeddingPicture embeddingPicture)
    {
      for (int lIndex = 0; lIndex < List.Count; lIndex++)
        if (this[lIndex] == embeddingPicture)
          return lIndex;

      return -1;
    }

    public void Insert(int index, EmbeddingPicture embeddingPicture)
    {
      List.Insert(index, embeddingPicture);
    }

    public void Remove(EmbeddingPicture embeddingPicture)
    {
      List.Remove(embeddingPicture);
    }

    public EmbeddingPicture Find(EmbeddingPicture embeddingPicture)
    {
      foreach (EmbeddingPicture lEmbeddingPicture in this)
      {
        if (lEmbeddingPicture == embeddingPicture)
          return lEmbeddingPicture;
      }
      return null;
    }

    public bool Contains(EmbeddingPicture embeddingPicture)
    {
      return this.Find(embeddingPicture) != null;
    }

    public EmbeddingPicture this[int index]
    {
      get { return (EmbeddingPicture)List[index]; }
      set { List[index] = value; }
    }
  }
}
