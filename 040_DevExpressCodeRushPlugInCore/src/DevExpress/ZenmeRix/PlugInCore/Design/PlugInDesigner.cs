/*
 * Component document designer whose toolbox shows items filtered by the ZenmeRix and
 * ZenmeRixEvents filter strings.
 */
using System.Windows.Forms.Design;
using System.ComponentModel;

namespace DevExpress.ZenmeRix.PlugInCore.Design {
  [ToolboxItemFilter("ZenmeRix"), ToolboxItemFilter("ZenmeRixEvents")]
  public class PlugInDesigner : ComponentDocumentDesigner {
  }
}
