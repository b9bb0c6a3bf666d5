/*
 * Read-write appearance and timing settings for a bubble hint: back, border, caption and text
 * colors, caption and text fonts, opacity, maximum width, fade-in and fade-out switches, and
 * display and visible times.
 */
using System.Drawing;

namespace DevExpress.CodeRush.Core.BubbleHints {
  public interface IBubbleHintStyle {

    Color BackColor { get; set; }

    Color BorderColor { get; set; }

    Color CaptionColor { get; set; }

    Font CaptionFont { get; set; }

    int DisplayTime { get; set; }

    bool FadeIn { get; set; }

    bool FadeOut { get; set; }

    int MaxWidth { get; set; }

    int Opacity { get; set; }

    Color TextColor { get; set; }

    Font TextFont { get; set; }

    int VisibleTime { get; set; }

  }
}
