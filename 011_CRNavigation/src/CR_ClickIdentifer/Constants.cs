/*
 * Storage names for the options: Options is the section name, and each other constant is the key
 * of one setting that ClickWordOptions.LoadSettings reads from that section.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.CodeRush.UserControls;
namespace CR_ClickIdentifer
{
  public class Constants
  {
    public const string Options = "Options";      
    public const string OverlayColor = "OverlayColor";    
    public const string IsEnabled = "IsEnabled";
    public const string ShowHint = "ShowHint";
    public const string DropMarker = "DropMarker";
    public const string ShowMemberCode = "ShowMemberCode";
    public const string NavigateToDeclaration = "NavigateToDeclaration";
    public Constants()
    {
    }
  }
}
