/*
 * Records which adornments already have a UI visual, keyed by adornment, so a layer can tell
 * whether one is already shown before creating another.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;
using Microsoft.VisualStudio.Text.Editor;
using System.Collections.Generic;
using System.Windows;

namespace DevExpress.ZenmeRix.MefComponents {
	public class AdornmentMap {
		Dictionary<AdornmentBase, UIElement> _Visuals;
		public AdornmentMap() {
			_Visuals = new Dictionary<AdornmentBase, UIElement>();
		}
		public bool HasVisual(AdornmentBase adornment) {
			return _Visuals.ContainsKey(adornment);
		}
		/// <summary>
		/// Null adornments or visuals are ignored, and adding an adornment already present replaces
		/// its visual instead of throwing.
		/// </summary>
		public void Add(AdornmentBase adornment, UIElement visual) {
			if(adornment == null || visual == null) {
				return;
			}
			_Visuals[adornment] = visual;
		}
		public void Remove(AdornmentBase adornment) {
			if(adornment == null) {
				return;
			}
			_Visuals.Remove(adornment);
		}
		public void Clear() {
			_Visuals.Clear();
		}
	}
}
