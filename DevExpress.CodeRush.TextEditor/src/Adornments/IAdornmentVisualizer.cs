using System;
using System.Collections.Generic;
using System.Windows;
using DevExpress.CodeRush.TextEditor.Events;

namespace DevExpress.CodeRush.Foundation.Adornments {
	/// <summary>Puts the visuals of adornments on a layer of a view (the IDE integration draws them).</summary>
	public interface IAdornmentVisualizer {
		event EventHandler<TextViewEventArgs> LayoutUpdated;
		event EventHandler<AdornmentRemovedEventArgs> AdornmentRemoved;
		bool AddAdornment(TextViewAdornment adornment, UIElement visual);
		void RemoveAdornment(TextViewAdornment adornment);
		void RemoveAdornments(IEnumerable<TextViewAdornment> adornments);
		void RemoveAllAdornments();
		UIElement FindAdornment(Func<UIElement, bool> predicate);
	}
}
