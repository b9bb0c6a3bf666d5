/*
 * Declares which color component an edit changes (hue, saturation, brightness, red, green or blue)
 * and the keys a color list can be sorted by.
 */
using System.Drawing;
using System.ComponentModel.Design;
using System.Windows.Forms;

using Size = System.Drawing.Size;
using CheckBox = DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using System.Drawing.Imaging;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.CodeRush.StaticAnalysisTools;

namespace CR_ShowColor
{
  public enum ColorEditOption
  {
    Hue,
    Saturation,
    Brightness,
    Red,
    Green,
    Blue
  }
  /// <summary>
  /// Name comes first, so it is the zero value and the default of a ColorSortOption field.
  /// </summary>
  public enum ColorSortOption
  {
    Name,
    Hue,
    Brightness,
    Saturation
  }
}
