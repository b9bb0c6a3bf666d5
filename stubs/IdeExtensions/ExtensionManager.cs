// Stand-in for the IDE's extension manager (Microsoft.VisualStudio.ExtensionManager and its UI,
// package and explorer namespaces), which no registry serves. It holds the types the updaters name,
// with the members they call; the updaters reach the rest of the real manager through reflection,
// which finds nothing here, so their hooks stay off.
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Microsoft.VisualStudio.ExtensionsExplorer {
    public interface IVsExtension {
        string Id { get; }
    }

    public interface IVsExtensionsTreeNode {
        IList Extensions { get; }
    }

    public interface IVsExtensionsProvider {
    }
}

namespace Microsoft.VisualStudio.ExtensionManager {
    using Microsoft.VisualStudio.ExtensionsExplorer;

    public interface IExtensionHeader {
        string Identifier { get; }
        Version Version { get; }
    }

    public interface IExtension {
        IExtensionHeader Header { get; }
    }

    public interface IInstalledExtension : IExtension {
    }

    public interface IOnlineExtension : IExtension {
        void RefreshInstalledStatus();
    }

    public interface IVsExtensionManager {
    }

    /// <summary>
    /// Service id of the manager's update notifications.
    /// </summary>
    public interface SVsExtensionManangerUpdateNotificationProvider {
    }

    /// <summary>
    /// An extension the online gallery offers.
    /// </summary>
    public abstract class BaseOnlineExtension : IOnlineExtension, IVsExtension, INotifyPropertyChanged {
        public string Id { get { return Header == null ? null : Header.Identifier; } }
        public abstract IExtensionHeader Header { get; }
        public string VsixVersion { get; set; }
        public Version NonNullVsixVersion {
            get {
                Version version;
                return Version.TryParse(VsixVersion, out version) ? version : new Version(0, 0);
            }
        }
        public string DownloadUrl { get; set; }
        public string DownloadUpdateUrl { get; set; }
        public string ReleaseNotes { get; set; }
        public virtual void RefreshInstalledStatus() {
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName) {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public abstract class VSGalleryEntry : BaseOnlineExtension {
        void OnNotifyPropertyChanged(string propertyName) {
            OnPropertyChanged(propertyName);
        }
    }
}

namespace Microsoft.VisualStudio.ExtensionManager.UI {
    /// <summary>
    /// The manager's window.
    /// </summary>
    public class ExtensionManagerWindow : Window {
    }

    public static class ExtensionManagerWindowCommands {
        public static readonly RoutedCommand UpdateExtension = new RoutedCommand("UpdateExtension", typeof(ExtensionManagerWindow));
    }

    /// <summary>
    /// The text blocks of the manager's details pane.
    /// </summary>
    public class TextBlockControl : TextBlock {
    }
}

namespace Microsoft.VisualStudio.ExtensionManager.VSPackage {
    /// <summary>
    /// The IDE package that owns the manager's window.
    /// </summary>
    public class ExtensionManagerPackage {
    }
}
