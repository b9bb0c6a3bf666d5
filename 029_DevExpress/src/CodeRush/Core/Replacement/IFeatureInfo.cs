/*
 * A feature's name, description and confirm-changes mode, hidden from editor browsing.
 */
using System.ComponentModel;

namespace DevExpress.CodeRush.Core.Replacement {
  [EditorBrowsable(EditorBrowsableState.Never)]
  public interface IFeatureInfo {
    string Name { get; }
    string Description { get; }
    ConfirmChangesMode Mode { get; }
  }
}
