/*
 * Immutable value holding a piece of line text, its TextSpan and a classification type name;
 * FormattedLine looks up text run properties by that name.
 */
using System;
using System.Windows;

namespace CR_ContinuousTesting.UI.View.CodeView {
  public struct ClassifiedSpan {
    private string text;
    private string type;
    private TextSpan textSpan;

    public string Type {
      get { return type; }
    }

    public TextSpan TextSpan {
      get { return textSpan; }
    }

    public string Text {
      get { return text; }
    }

    public ClassifiedSpan(string text, TextSpan textSpan, string type) {
      this.text = text;
      this.type = type;
      this.textSpan = textSpan;
    }
  }
}
