// Stand-in for DevExpress.Xpf.Core, DevExpress.Xpf.Core.Native, DevExpress.Xpf.Utils and
// DevExpress.Xpf.Utils.Themes of the maker's WPF suite (not served by any registry): the window and
// image controls, theme registration, visual-tree helpers and resource keys that the parts call,
// built on plain WPF.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevExpress.Xpf.Core {
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DXToolboxBrowsableAttribute : Attribute {
        public DXToolboxBrowsableAttribute(bool browsable) { Browsable = browsable; }
        public bool Browsable { get; }
    }
    public class DXWindow : Window {
        // Device pixels to WPF's device-independent units, through the window's presentation source.
        protected Point ScreenToLogicalPixels(Point point) {
            PresentationSource source = PresentationSource.FromVisual(this);
            return source?.CompositionTarget == null ? point : source.CompositionTarget.TransformFromDevice.Transform(point);
        }
    }
    public class DXImage : Image {
    }
    // A named theme, found again by name after registration.
    public class Theme {
        static readonly List<Theme> themes = new List<Theme>();
        public Theme(string name, string fullName, string category, Uri smallGlyph, Uri largeGlyph) {
            Name = name;
            FullName = fullName;
            Category = category;
            SmallGlyph = smallGlyph;
            LargeGlyph = largeGlyph;
        }
        public string Name { get; }
        public string FullName { get; }
        public string Category { get; }
        public Uri SmallGlyph { get; }
        public Uri LargeGlyph { get; }
        public string AssemblyName { get; set; }
        public static void RegisterTheme(Theme theme) {
            lock(themes) {
                if(themes.Any(t => t.Name == theme.Name))
                    throw new ArgumentException("A theme named " + theme.Name + " is already registered.");
                themes.Add(theme);
            }
        }
        public static Theme FindTheme(string name) {
            lock(themes) return themes.FirstOrDefault(t => t.Name == name);
        }
    }
    // The theme name set on an element is inherited by its descendants.
    public static class ThemeManager {
        public static readonly DependencyProperty ThemeNameProperty = DependencyProperty.RegisterAttached(
            "ThemeName", typeof(string), typeof(ThemeManager), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));
        public static string GetThemeName(DependencyObject obj) { return (string)obj.GetValue(ThemeNameProperty); }
        public static void SetThemeName(DependencyObject obj, string value) { obj.SetValue(ThemeNameProperty, value); }
    }
}
namespace DevExpress.Xpf.Core.Native {
    public static partial class LayoutHelper {
        static DependencyObject GetParent(DependencyObject element) {
            if(element is Visual || element is System.Windows.Media.Media3D.Visual3D)
                return VisualTreeHelper.GetParent(element) ?? LogicalTreeHelper.GetParent(element);
            return LogicalTreeHelper.GetParent(element);
        }
        // The nearest ancestor (the element itself included) that satisfies the predicate.
        public static DependencyObject GetParent(DependencyObject element, Predicate<DependencyObject> predicate) {
            for(DependencyObject current = element; current != null; current = GetParent(current))
                if(predicate(current))
                    return current;
            return null;
        }
        public static T FindParentObject<T>(DependencyObject element) where T : class {
            return GetParent(element, x => x is T) as T;
        }
        // Depth-first search of the visual tree below the element for the first element of that name.
        public static FrameworkElement FindElementByName(DependencyObject root, string name) {
            if(root == null)
                return null;
            int count = root is Visual || root is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetChildrenCount(root) : 0;
            for(int i = 0; i < count; i++) {
                DependencyObject child = VisualTreeHelper.GetChild(root, i);
                if(child is FrameworkElement element && element.Name == name)
                    return element;
                FrameworkElement found = FindElementByName(child, name);
                if(found != null)
                    return found;
            }
            return null;
        }
    }
}
namespace DevExpress.Xpf.Core.Native {
    public static class ScreenHelper {
        // The horizontal scale of the screen: its dots per inch over WPF's 96.
        public static double ScaleX {
            get {
                using(var graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
                    return graphics.DpiX / 96.0;
            }
        }
    }
}
namespace DevExpress.Mvvm.UI {
    public static class LayoutTreeHelper {
        // Every visual descendant, parents before their children.
        public static IEnumerable<DependencyObject> GetVisualChildren(DependencyObject root) {
            int count = root is Visual || root is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetChildrenCount(root) : 0;
            for(int i = 0; i < count; i++) {
                DependencyObject child = VisualTreeHelper.GetChild(root, i);
                yield return child;
                foreach(DependencyObject descendant in GetVisualChildren(child))
                    yield return descendant;
            }
        }
    }
}
namespace DevExpress.Xpf.Utils {
    public static class DependencyPropertyManager {
        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata) {
            return DependencyProperty.Register(name, propertyType, ownerType, typeMetadata);
        }
    }
}
namespace DevExpress.Xpf.Utils.Themes {
    // A resource key made of a key value of type T; two keys are equal when their values are.
    public abstract class ThemeKeyExtensionBase<T> : ResourceKey {
        public T ResourceKey { get; set; }
        public override Assembly Assembly { get { return GetType().Assembly; } }
        public override bool Equals(object obj) {
            return obj is ThemeKeyExtensionBase<T> other && other.GetType() == GetType() && EqualityComparer<T>.Default.Equals(other.ResourceKey, ResourceKey);
        }
        public override int GetHashCode() {
            return GetType().GetHashCode() ^ EqualityComparer<T>.Default.GetHashCode(ResourceKey);
        }
        public override string ToString() { return GetType().Name + "." + ResourceKey; }
    }
}
