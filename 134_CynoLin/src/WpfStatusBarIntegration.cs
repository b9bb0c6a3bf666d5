/*
 * Finds the WPF status bar inside the HwndSource behind a window handle by walking UI Automation
 * peers from the root visual and taking the first peer whose control type is StatusBar. ObtainHost
 * takes the parent DockPanel of that peer's owner, inserts a right-docked StatusBarItem wrapping a
 * new empty Grid, and returns the Grid for callers to fill. FindStatusBarInWindow starts from the
 * same owner but reads a StatusBar out of its first non-public instance field of that type through
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Win32;
using WinForms = System.Windows.Forms;

namespace CynoLin {
    public class WpfStatusBarIntegration
    {
        /// <summary>
        /// Depth-first, pre-order search of the visual tree. A matching element is yielded and its
        /// own children are still searched. Non-FrameworkElement children are skipped together with
        /// everything beneath them.
        /// </summary>
        static IEnumerable<T> FindInChildren<T>(FrameworkElement parent) where T : class, new() {
            if (parent == null)
                yield break;
            int childCount = VisualTreeHelper.GetChildrenCount(parent);
            if (childCount == 0)
                yield break;
            for (int i = 0; i < childCount; i++) {
                FrameworkElement elem = VisualTreeHelper.GetChild(parent, i) as FrameworkElement;
                if (elem == null)
                    continue;
                if (elem is T)
                    yield return elem as T;
                foreach (T found in FindInChildren<T>(elem))
                    if (found != null)
                        yield return found;
            }
        }
        /// <summary>
        /// Pre-order walk that yields each peer accepted by check, or every peer when check is
        /// null.
        /// </summary>
        static IEnumerable<UIElementAutomationPeer> EnumerateElement(UIElementAutomationPeer peer, Predicate<UIElementAutomationPeer> check) {
            if (peer == null)
                yield break;
            if (check == null || check(peer))
                yield return peer;
            List<AutomationPeer> children = peer.GetChildren();
            if (children == null)
                yield break;
            // A child that is not a UIElementAutomationPeer becomes null in the recursive call and
            // ends there, so its subtree is never visited.
            foreach (AutomationPeer child in children)
                foreach (UIElementAutomationPeer result in EnumerateElement(child as UIElementAutomationPeer, check))
                    yield return result;
        }
        static IEnumerable<UIElementAutomationPeer> EnumerateElement(FrameworkElement element, Predicate<UIElementAutomationPeer> check) {
            return EnumerateElement(UIElementAutomationPeer.CreatePeerForElement(element) as UIElementAutomationPeer, check);
        }
        static UIElementAutomationPeer GetStatusBarAutomationPeer(HwndSource source) {
            // Takes only the first StatusBar peer in pre-order, so if the window has several, the
            // outermost or earliest one wins.
            return EnumerateElement(source.RootVisual as FrameworkElement, peer => peer != null && peer.GetAutomationControlType() == AutomationControlType.StatusBar).FirstOrDefault();
        }
        static bool FindWorkThreadStatusBarContainer(HWND hwnd, out FrameworkElement candidateElement) {
            candidateElement = null;
            // A handle that is empty or has no WPF HwndSource, such as a plain Win32 window,
            // yields false with candidateElement left null.
            if (hwnd.IsEmpty)
                return false;
            HwndSource source = HwndSource.FromHwnd(hwnd);
            if (source == null || source.RootVisual == null)
                return false;
            UIElementAutomationPeer peer = GetStatusBarAutomationPeer(source);
            if (peer == null)
                return false;
            candidateElement = peer.Owner as FrameworkElement;
            return candidateElement != null;
        }
        static StatusBar FindStatusBarInWindow(HWND hwnd) {
            FrameworkElement candidateElement;
            if (!FindWorkThreadStatusBarContainer(hwnd, out candidateElement))
                return null;
            // Picks the first non-public instance field whose type is StatusBar or derives from
            // it. Field order comes from reflection, so with several such fields any one may be
            // chosen.
            FieldInfo statusBarField = candidateElement.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).FirstOrDefault(inf => typeof(StatusBar).IsAssignableFrom(inf.FieldType));
            if (statusBarField == null)
                return null;
            return statusBarField.GetValue(candidateElement) as StatusBar;
        }
        /// <summary>
        /// Returns the slot just after the child named ResizeGripControl, else 0. For example,
        /// children [A, ResizeGripControl, B] give 2, so the new item lands between the grip and B.
        /// </summary>
        static int GetInsertionIndex(DockPanel host) {
            if (host == null)
                return 0;
            for (int i = 0; i < host.Children.Count; i++) {
                if ((host.Children[i] as FrameworkElement) == null)
                    continue;
                FrameworkElement child = (FrameworkElement)host.Children[i];
                if (!string.IsNullOrEmpty(child.Name) && string.Compare(child.Name, "ResizeGripControl", StringComparison.InvariantCulture) == 0)
                    return i + 1;
            }
            return 0;
        }
        static void AddElementAtBarHost(DockPanel host, FrameworkElement element) {
            if (host == null || element == null)
                return;
            StatusBarItem container = new StatusBarItem {
                Visibility = Visibility.Visible,
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Right
            };
            // Docking right plus insertion after the grip keeps the new item beside the grip
            // rather than at the far end of the panel.
            container.SetValue(DockPanel.DockProperty, Dock.Right);
            container.Content = element;
            int index = GetInsertionIndex(host);
            // The index can equal Count when the grip is the last child, for example Count 2 with
            // the grip at 1 gives 2. That case appends.
            if (index > host.Children.Count - 1) {
                host.Children.Add(container);
                return;
            }
            host.Children.Insert(index, container);
        }
        public static Grid ObtainHost(HWND hwnd) {
            FrameworkElement candidateElement;
            if (!FindWorkThreadStatusBarContainer(hwnd, out candidateElement))
                return null;
            // Parent is the logical parent. If the owner is not directly inside a DockPanel,
            // nothing is added and the result is null.
            DockPanel barHost = candidateElement.Parent as DockPanel;
            if (barHost == null)
                return null;
            Grid host = new Grid();
            AddElementAtBarHost(barHost, host);
            return host;
        }
    }
}
