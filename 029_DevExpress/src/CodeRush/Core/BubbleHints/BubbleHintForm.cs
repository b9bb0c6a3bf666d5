using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DevExpress.CodeRush.Core.BubbleHints {
  /// <summary>
  /// The balloon of a bubble hint: its caption and text in a rounded box whose callout points at
  /// a screen point (BubbleHintManager.PointToCursor points it at the mouse). The callout sits on
  /// the top edge, or on the bottom edge when there is no room below the point, and on the left or
  /// right so that the balloon stays on the screen. It stays up VisibleTime milliseconds, at the
  /// style's opacity.
  /// </summary>
  public class BubbleHintForm : HintWindowBase {
    const int TextMargin = 6;
    const int CalloutHeight = 12;
    const int CalloutWidth = 10;
    const int CalloutOffset = 14;
    const int Radius = 8;

    readonly BubbleHintInfo _Info;
    readonly Size _CaptionSize;
    readonly Size _TextSize;
    CalloutPosition _CalloutPosition;
    bool _Killing;
    bool _CloseWhenHidden;

    public BubbleHintForm(BubbleHintInfo info, Point target) {
      _Info = info;
      BackColor = info.BackColor;
      DisplayTime = info.VisibleTime;
      FadeIn = info.FadeIn;
      FadeOut = info.FadeOut;
      MaximumOpacity = info.Opacity / 100.0;
      int maxWidth = info.MaxWidth > 0 ? info.MaxWidth : int.MaxValue;
      _CaptionSize = String.IsNullOrEmpty(info.Caption) ? Size.Empty : TextRenderer.MeasureText(info.Caption, info.CaptionFont, new Size(maxWidth, 0), TextFormatFlags.WordBreak);
      _TextSize = String.IsNullOrEmpty(info.Text) ? Size.Empty : TextRenderer.MeasureText(info.Text, info.TextFont, new Size(maxWidth, 0), TextFormatFlags.WordBreak);
      int width = Math.Max(_CaptionSize.Width, _TextSize.Width) + 2 * TextMargin;
      int height = _CaptionSize.Height + _TextSize.Height + 2 * TextMargin + CalloutHeight;
      Size = new Size(Math.Max(width, CalloutOffset + CalloutWidth + Radius), height);
      PlaceAt(target);
      Region = new Region(GetOutline());
    }

    void PlaceAt(Point target) {
      Rectangle screen = Screen.FromPoint(target).WorkingArea;
      bool below = target.Y + Height <= screen.Bottom;
      bool right = target.X + Width - CalloutOffset <= screen.Right;
      if (below)
        _CalloutPosition = right ? CalloutPosition.TopLeft : CalloutPosition.TopRight;
      else
        _CalloutPosition = right ? CalloutPosition.BottomLeft : CalloutPosition.BottomRight;
      int x = right ? target.X - CalloutOffset : target.X - Width + CalloutOffset;
      int y = below ? target.Y : target.Y - Height;
      Location = new Point(Math.Max(screen.Left, x), Math.Max(screen.Top, y));
    }

    Rectangle Body {
      get {
        bool top = _CalloutPosition == CalloutPosition.TopLeft || _CalloutPosition == CalloutPosition.TopRight;
        return new Rectangle(0, top ? CalloutHeight : 0, Width - 1, Height - CalloutHeight - 1);
      }
    }

    GraphicsPath GetOutline() {
      Rectangle body = Body;
      GraphicsPath path = new GraphicsPath();
      int d = 2 * Radius;
      path.AddArc(body.Left, body.Top, d, d, 180, 90);
      path.AddArc(body.Right - d, body.Top, d, d, 270, 90);
      path.AddArc(body.Right - d, body.Bottom - d, d, d, 0, 90);
      path.AddArc(body.Left, body.Bottom - d, d, d, 90, 90);
      path.CloseFigure();
      bool left = _CalloutPosition == CalloutPosition.TopLeft || _CalloutPosition == CalloutPosition.BottomLeft;
      int tipX = left ? CalloutOffset : Width - 1 - CalloutOffset;
      int baseX = left ? tipX : tipX - CalloutWidth;
      if (body.Top > 0)
        path.AddPolygon(new Point[] { new Point(tipX, 0), new Point(baseX, body.Top + 1), new Point(baseX + CalloutWidth, body.Top + 1) });
      else
        path.AddPolygon(new Point[] { new Point(tipX, Height - 1), new Point(baseX, body.Bottom - 1), new Point(baseX + CalloutWidth, body.Bottom - 1) });
      path.FillMode = FillMode.Winding;
      return path;
    }

    protected override void OnPaint(PaintEventArgs e) {
      base.OnPaint(e);
      e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
      using (GraphicsPath outline = GetOutline())
      using (Pen pen = new Pen(_Info.BorderColor))
        e.Graphics.DrawPath(pen, outline);
      Rectangle body = Body;
      Rectangle caption = new Rectangle(body.Left + TextMargin, body.Top + TextMargin, body.Width - 2 * TextMargin, _CaptionSize.Height);
      TextRenderer.DrawText(e.Graphics, _Info.Caption, _Info.CaptionFont, caption, _Info.CaptionColor, TextFormatFlags.WordBreak);
      Rectangle text = new Rectangle(caption.Left, caption.Bottom, caption.Width, _TextSize.Height);
      TextRenderer.DrawText(e.Graphics, _Info.Text, _Info.TextFont, text, _Info.TextColor, TextFormatFlags.WordBreak);
    }

    /// <summary>
    /// Hides the hint (fading it out when FadeOut is set) and then closes it.
    /// </summary>
    public void HideHint() {
      _CloseWhenHidden = true;
      if (Visible)
        Hide();
      else
        Close();
    }
    protected override void OnVisibleChanged(EventArgs e) {
      base.OnVisibleChanged(e);
      if (!Visible && _CloseWhenHidden)
        Close();
    }
    /// <summary>
    /// A hint being killed (the mouse left its control) goes as soon as the mouse leaves it too.
    /// </summary>
    protected override void OnMouseLeave(EventArgs e) {
      base.OnMouseLeave(e);
      if (_Killing && !HasMouse)
        HideHint();
    }

    public bool HasMouse {
      get { return Visible && Bounds.Contains(Cursor.Position); }
    }
    public bool Killing {
      get { return _Killing; }
      set { _Killing = value; }
    }
  }
}
