using System;

namespace DevExpress.CodeRush.Core {
  /// <summary>
  /// Dispose is declared on the interface directly rather than inherited from IDisposable.
  /// </summary>
  public interface ISmartTagManager {
    void Dispose();
    void Hide();
    void Show(TextView view, SmartTagProviderBase[] providers);
    /// <summary>
    /// Takes a handler instead of a fixed array, so the providers are obtained through the handler.
    /// </summary>
    void Show(TextView view, GetSmartTagProvidersHandler providersHandler);
    bool Visible { get; }
    /// <summary>
    /// Returns true if popup menu is active.
    /// </summary>
    bool MenuActive { get; }
    /// <summary>
    /// Fires when user accepts selected tag item.
    /// </summary>
    event EventHandler Accepted;
  }

  /// <summary>
  /// Factory that creates smart-tag managers.
  /// </summary>
  public interface ISmartTagManagerProvider {
    ISmartTagManager Create();
  }
}
