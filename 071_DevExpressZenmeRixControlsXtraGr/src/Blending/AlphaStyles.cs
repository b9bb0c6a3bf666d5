/*
 * Holds styles in a hashtable tied to a parent object, with design-time code generation handled by
 * the serializer named in the attribute. IsNeedSerializeStyle lets NeedSerializeStyle subscribers
 * decide per entry whether it is written.
 */
namespace DevExpress.ZenmeRix.Controls.XtraGrid.Blending {
	using System;
	using System.Collections;

	using System.ComponentModel.Design.Serialization;
	using System.ComponentModel.Design;

	[DesignerSerializer("DevExpress.ZenmeRix.Controls.XtraGrid.Serializers.GridAlphaStylesCodeDomSerializer, DevExpress.ZenmeRix.Controls.XtraGrid.v6.3.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	public class AlphaStyles : Hashtable {
		#region NeedSerializeStyle
		CheckSerializeEventHandler onNeedSerializeStyle;
		public event CheckSerializeEventHandler NeedSerializeStyle {
			add { onNeedSerializeStyle = (CheckSerializeEventHandler)Delegate.Combine(onNeedSerializeStyle, value); }
			remove { onNeedSerializeStyle = (CheckSerializeEventHandler)Delegate.Remove(onNeedSerializeStyle, value); }
		}
		#endregion
		/// <summary>
		/// Makes a shallow copy that shares the parent and the same key and value objects; event
		/// subscribers are not carried over.
		/// </summary>
		public override object Clone() {
			AlphaStyles res = new AlphaStyles(parent);
			foreach(DictionaryEntry e in this) {
				res.Add(e.Key, e.Value);
			}
			return res;
		}
		/// <summary>
		/// Unlike Add, which throws on a duplicate key, this replaces any existing entry.
		/// </summary>
		public void AddReplace(object key, object value) {
			if(Contains(key)) Remove(key);
			Add(key, value);
		}
		/// <summary>
		/// All handlers share one args object, so the value left by the last handler to set
		/// NeedSerialize is returned; with no handlers, every entry is serialized.
		/// </summary>
		public bool IsNeedSerializeStyle(DictionaryEntry entry) {
			if(onNeedSerializeStyle != null) {
				CheckSerializeEventArgs eArgs = new CheckSerializeEventArgs(entry);
				onNeedSerializeStyle(this, eArgs);
				return eArgs.NeedSerialize;
			}
			return true;
		}
		internal object parent;
		public AlphaStyles(object parent) {
			this.parent = parent;
		}
	}
}
