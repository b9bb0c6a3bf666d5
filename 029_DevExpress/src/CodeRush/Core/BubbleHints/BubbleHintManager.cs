using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.CodeRush.Core.BubbleHints {
  /// <summary>
  /// The default look and timing of bubble hints (a new BubbleHintInfo or BubbleHintController
  /// starts from these), and the creation of a hint's balloon.
  /// </summary>
  public static class BubbleHintManager {
    static readonly Font _CaptionFont = new Font("Tahoma", 8.25f, FontStyle.Bold);
    static readonly Font _TextFont = new Font("Tahoma", 8.25f);

    /// <summary>
    /// A balloon for the hint whose callout points at the mouse.
    /// </summary>
    public static BubbleHintForm PointToCursor(BubbleHintInfo info) {
      return new BubbleHintForm(info, Cursor.Position);
    }

    public static Color BackColor {
      get { return SystemColors.Info; }
    }
    public static Color BorderColor {
      get { return SystemColors.WindowFrame; }
    }
    public static Color CaptionColor {
      get { return SystemColors.InfoText; }
    }
    public static Font CaptionFont {
      get { return _CaptionFont; }
    }
    /// <summary>
    /// Milliseconds the mouse rests on a control before its hint shows.
    /// </summary>
    public static int DisplayTime {
      get { return 500; }
    }
    public static bool FadeIn {
      get { return true; }
    }
    public static bool FadeOut {
      get { return true; }
    }
    public static int MaxWidth {
      get { return 300; }
    }
    /// <summary>
    /// Percent, 0 to 100.
    /// </summary>
    public static int Opacity {
      get { return 100; }
    }
    public static Color TextColor {
      get { return SystemColors.InfoText; }
    }
    public static Font TextFont {
      get { return _TextFont; }
    }
    /// <summary>
    /// Milliseconds a hint stays up.
    /// </summary>
    public static int VisibleTime {
      get { return 5000; }
    }
  }
}
