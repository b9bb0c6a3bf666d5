/*
 * Holds this plug-in's options in static fields read from the options page's storage. The static
 * constructor loads them on first use, and LoadSettings reloads them; the plug-in calls it again
 * when its options page changes. When nothing is stored, the feature, hint, member code and marker
 * options read as off, navigation as on, and the colour as the default highlight colour.
 */
using System.Drawing;
using DevExpress.CodeRush.Core;
namespace CR_ClickIdentifer
{
  internal class ClickWordOptions
  {
    private static bool _IsEnabled;
    private static bool _ShowHint;
    private static bool _ShowMemberCode;
    private static bool _DropMarker;
    private static bool _NavigateToDeclaration;
    private static Color _OverlayColor;
    /// <summary>
    /// The same value as the plug-in's initial underline colour.
    /// </summary>
    private static Color DefaultHighlightColor = Color.FromArgb(129, 37, 233);
    private static int _HintDelay = 0;
    static ClickWordOptions()
    {
      LoadSettings();
    }
    internal static void LoadSettings()
    {
      DecoupledStorage storage = OptClickWord.Storage;
      // Every value is read from the Options section, and the third argument gives the value used
      // when the key is absent.
      _OverlayColor = storage.ReadColor(Constants.Options, Constants.OverlayColor, DefaultHighlightColor);
      _IsEnabled = storage.ReadBoolean(Constants.Options, Constants.IsEnabled, false);
      _ShowHint = storage.ReadBoolean(Constants.Options, Constants.ShowHint, false);
      _DropMarker = storage.ReadBoolean(Constants.Options, Constants.DropMarker, false);
      _ShowMemberCode = storage.ReadBoolean(Constants.Options, Constants.ShowMemberCode, false);
      _NavigateToDeclaration = storage.ReadBoolean(Constants.Options, Constants.NavigateToDeclaration, true);
    }
    public static bool IsEnabled
    {
      get { return ClickWordOptions._IsEnabled; }
    }
    public static bool ShowHint
    {
      get { return ClickWordOptions._ShowHint; }
    }
    public static bool ShowMemberCode
    {
      // Member code is reported as shown only when the hint option is on as well.
      get { return ClickWordOptions._ShowHint && ClickWordOptions._ShowMemberCode; }
    }
    public static bool DropMarker
    {
      get { return ClickWordOptions._DropMarker; }
    }
    public static Color OverlayColor
    {
      get { return ClickWordOptions._OverlayColor; }
    }
    private static int HintDelay
    {
      get { return ClickWordOptions._HintDelay; }
    }
    public static bool NavigateToDeclaration
    {
      get { return ClickWordOptions._NavigateToDeclaration; }
    }
  }
}
