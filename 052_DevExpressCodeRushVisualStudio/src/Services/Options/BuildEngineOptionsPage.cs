/*
 * Options page registered under the "IDE", "Build" category that builds its WPF UI in the
 * constructor and loads its settings as a BuildEngineOptions container.
 */
using System.Windows.Controls;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.Foundation.Options;

namespace DevExpress.CodeRush.VisualStudio.Services.Options
{
  /// <summary>
  /// Interaction logic for BuildEngineOptionsPage.xaml
  /// </summary>
  [RegisterOptionsPage("IDE", "Build")]
  public partial class BuildEngineOptionsPage : OptionsPage
  {
    public BuildEngineOptionsPage()
    {
      InitializeComponent();
    }

    protected override OptionsContainer LoadOptions()
    {
      // Picks BuildEngineOptions as the concrete container type for the base class's generic
      // loader.
      return LoadOptions<BuildEngineOptions>();
    }
  }
}
