/*
 * Passes an HTML file name to handlers, which may replace it through the setter.
 */
using System;

namespace DevExpress.CodeRush.Core
{
  public class GetFeatureAssistanceEventArgs : EventArgs
  {
    private string _HtmlFileName;

    public GetFeatureAssistanceEventArgs(string htmlFileName)
    {
      _HtmlFileName = htmlFileName;
    }

    public string HtmlFileName
    {
      get { return _HtmlFileName; }
      set { _HtmlFileName = value; }
    }
  }
}
