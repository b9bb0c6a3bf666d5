/*
 * Keeps GDI layers both by name, for single lookups, and in a list that sets the order in which
 * paint, refresh, clip-region and close calls fan out to them, so registration order is drawing
 * order.
 */
#pragma warning disable 1591

using System.Collections.Generic;
using DevExpress.CodeRush.Core;

namespace DevExpress.ZenmeRix.Gdi.TextViews {
	internal class GdiLayerManager {
		List<GdiLayerBase> _LayerList;
		Dictionary<string, GdiLayerBase> _Layers;
		public GdiLayerManager() {
			_LayerList = new List<GdiLayerBase>();
			_Layers = new Dictionary<string, GdiLayerBase>();
		}
		public void RegisterLayer(GdiLayerBase layer) {
			if (layer == null)
				return;
			// Dictionary.Add throws on a duplicate or null name before the list is touched, so the
			// two collections stay in step.
			_Layers.Add(layer.Name, layer);
			_LayerList.Add(layer);
		}
		public void UnRegisterLayer(GdiLayerBase layer) {
			if (layer == null)
				return;
			if (!_Layers.ContainsKey(layer.Name))
				return;
			_Layers.Remove(layer.Name);
			_LayerList.Remove(layer);
		}
		public void UnRegisterLayer(string name) {
			if (name == null)
				name = string.Empty;
			GdiLayerBase layer = GetLayer(name);
			UnRegisterLayer(layer);
		}

		public GdiLayerBase GetLayer(string name) {
			// A null name is looked up as the empty string, since dictionary keys can't be null;
			// an unknown name yields null.
			if (name == null)
				name = string.Empty;
			GdiLayerBase layer;
			if (_Layers.TryGetValue(name, out layer))
				return layer;
			return null;
		}
		public void Render(string layerName, EditorPaintEventArgs ea) {
			GdiLayerBase layer = GetLayer(layerName);
			if (layer != null) {
				layer.Render(ea);
			}
		}
		public void Render(EditorPaintEventArgs ea) {
			foreach (GdiLayerBase layer in _LayerList) {
				layer.Render(ea);
			}
		}
		public void RefreshVisuals() {
			foreach (GdiLayerBase layer in _LayerList) {
				layer.RefreshVisuals();
			}
		}

		public void ValidateClipRegion(EditorValidateClipRegionEventArgs validateClipRegionArgs) {
			foreach (GdiLayerBase layer in _LayerList) {
				layer.ValidateClipRegion(validateClipRegionArgs);
			}
		}

		/// <summary>
		/// Every layer is closed before both collections are emptied.
		/// </summary>
		public void Close() {
			foreach (GdiLayerBase layer in _LayerList) {
				layer.Close();
			}
			_Layers.Clear();
			_LayerList.Clear();
		}
	}
}
