/*
 * Registers dependency properties of type Storyboard whose coercion hands each owner instance its
 * own clone of the assigned storyboard.
 */
using System.Windows;
using System.Windows.Media.Animation;

namespace InstallerUIEngine {
    public static class StoryboardPropertyClass {
		public static DependencyProperty Register(string name, System.Type ownerType, object defaultValue) {
			return Register(name, ownerType, defaultValue, null);
		}
		public static DependencyProperty Register(string name, System.Type ownerType, object defaultValue, PropertyChangedCallback propertyChangedCallback) {
			return DependencyProperty.Register(name, typeof(Storyboard), ownerType, new PropertyMetadata(defaultValue, propertyChangedCallback, CoerceStoryboard));
		}
		private static object CoerceStoryboard(DependencyObject d, object source) {
			Storyboard storyboardSource = (Storyboard)source;
			// Null passes through unchanged; any other value is replaced by Clone(), so setting
			// one storyboard on two controls gives each control a separate copy.
			return storyboardSource == null ? null : storyboardSource.Clone();
		}
	}
}
