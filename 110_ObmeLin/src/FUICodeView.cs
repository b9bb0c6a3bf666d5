/*
 * Rewraps the view's text in place to fit its current pixel width, measuring with a Graphics made
 * from its window handle. WrapLines splits the text into lines and passes each to WrapLine.
 * WrapLine breaks a line at spaces by way of StartString and indents continuation pieces by the
 * line's own leading whitespace plus a tab.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.UserControls;

namespace ObmeLin
{
  class FUICodeView : CodeView
  {
    public FUICodeView()
      : base()
    {}


    public void WrapLines()
    {
      if (String.IsNullOrEmpty(Text) || this.Width <= 20)
      {
        return;
      }
      // Turning "\r\n" into "\r" first keeps a Windows line ending from splitting into an extra
      // empty line.
      string[] Lines = this.Text.Replace("\r\n", "\r").Split(new char[] { '\r', '\n' });

      int width = this.Width;
      string wrappedText = String.Empty;
      Graphics graphics = Graphics.FromHwnd(this.Handle);
      try
      {
        for (int lineIndex = 0; lineIndex < Lines.Length; lineIndex++)
        {
          // TrimStart with an empty array trims whitespace, so this is the length of the leading
          // indentation; an all-blank line gives 0.
          int firstCharIndex = Lines[lineIndex].IndexOf(Lines[lineIndex].TrimStart(new char[] {}));
          string indentLines = String.Empty;
          if (firstCharIndex > 0 && Lines[lineIndex].Length > firstCharIndex)
          {
            indentLines = Lines[lineIndex].Substring(0, firstCharIndex);
          }
          indentLines += "\t";
          WrapLine(width, ref wrappedText, graphics, Lines[lineIndex], indentLines, false);
        }
        Text = CodeRush.StrUtil.RemoveLastLineTerminator(wrappedText);
      }
      finally
      {
        graphics.Dispose();
      }
    }

    private void WrapLine(int width, ref string result, Graphics graphics, string line, string tabSpaces, bool includeTabSpaces)
    {
      if (String.IsNullOrEmpty(line) || width <= 20)
      {
        return;
      }
      string RemainedSubStr = line;
      if (MeasureText(graphics, RemainedSubStr) > width)
      {
        string TrimmedString = StartString(graphics, RemainedSubStr, width);
        if (String.IsNullOrEmpty(TrimmedString))
        {
          return;
        }
        if (includeTabSpaces)
        {
          result += tabSpaces + TrimmedString + "\n";
        }
        else
        {
          result += TrimmedString + "\n";
        }
        // The head is cut off and the rest is trimmed, so the space it broke at does not start the
        // next piece.
        RemainedSubStr = RemainedSubStr.Remove(0, TrimmedString.Length);
        RemainedSubStr = RemainedSubStr.Trim();
        int MeasureRemainedSubStr = MeasureText(graphics, RemainedSubStr);
        if (MeasureRemainedSubStr > width)
        {
          this.WrapLine(width, ref result, graphics, RemainedSubStr, tabSpaces, true);
        }
        else if (MeasureRemainedSubStr > 0)
        {
          result += tabSpaces + RemainedSubStr + "\n";
        }
      }
      else
      {
        if (includeTabSpaces)
        {
          result += tabSpaces + line + "\n";
        }
        else
        {
          result += line + "\n";
        }
      }
    }

    private string StartString(Graphics graphics, string line, int width)
    {
      if (String.IsNullOrEmpty(line))
      {
        return String.Empty;
      }
      // Cuts at the last space and, while the head is still too wide, cuts again at the space
      // before, stopping when no earlier space changes it. For example, "aa bb cc" that only fits
      // "aa" goes to "aa bb", then "aa". A line with no space past index 0 comes back whole.
      int Pos = line.LastIndexOf(" ");
      if (Pos <= 0)
      {
        return line;
      }
      string Str = line.Substring(0, Pos);
      int CurrentWidth = MeasureText(graphics, Str);
      while (CurrentWidth > width)
      {
        line = this.StartString(graphics, Str, width);
        CurrentWidth = this.MeasureText(graphics, line);
        if (line == Str) break;
        Str = line;
      }
      return Str;
    }

    private int MeasureText(Graphics graphics, string text)
    {
      if (String.IsNullOrEmpty(text))
      {
        return 0;
      }
      // Measures with a 99999-pixel layout width so the text is never wrapped while measured,
      // rounding up to whole pixels.
      return (int) Math.Ceiling(graphics.MeasureString(text, this.Font, 99999, StringFormat.GenericTypographic).Width);
    }
  }
}
