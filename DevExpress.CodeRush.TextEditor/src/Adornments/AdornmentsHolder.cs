using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Platform.Diagnostics;

namespace DevExpress.CodeRush.Foundation.Adornments {
	/// <summary>The adornments of one layer of a view, in the order they were added; models are told when they enter and leave.</summary>
	class AdornmentsHolder : IAdornmentsHolder {
		readonly List<TextViewAdornment> adornments = new List<TextViewAdornment>();

		public event EventHandler<TextViewAdornmentEventArgs> AdornmentAdded;
		public event EventHandler<TextViewAdornmentEventArgs> AdornmentRemoved;

		public void Add(TextViewAdornment adornment) {
			if (adornment == null || adornments.Contains(adornment))
				return;
			adornments.Add(adornment);
			try {
				(adornment.Model as IHolderAware)?.AddedToHolder();
				AdornmentAdded?.Invoke(this, new TextViewAdornmentEventArgs(adornment));
			} catch (Exception ex) {
				Log.SendException(ex);
			}
		}
		public bool Remove(TextViewAdornment adornment) {
			if (adornment == null || !adornments.Remove(adornment))
				return false;
			try {
				(adornment.Model as IHolderAware)?.RemovedFromHolder();
				AdornmentRemoved?.Invoke(this, new TextViewAdornmentEventArgs(adornment));
			} catch (Exception ex) {
				Log.SendException(ex);
			}
			return true;
		}
		public void Clear() {
			foreach (TextViewAdornment adornment in adornments.ToArray())
				Remove(adornment);
		}
		public IEnumerable<TextViewAdornment> GetAllAdornments() {
			return adornments.ToArray();
		}
	}
}
