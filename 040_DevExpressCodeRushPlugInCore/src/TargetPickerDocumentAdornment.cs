/*
 * Document adornment over a start/end range that binds only to the one text view given at
 * construction. Other views of the document get no frame. Each frame it binds is drawn by a
 * TargetPickerTextViewAdornment.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.CodeRush.PlugInCore
{
	public class TargetPickerDocumentAdornment : TextDocumentAdornment
	{
		private TextView _PickerView;

		public TargetPickerDocumentAdornment(string feature, TextView pickerView, DocPoint start, DocPoint end)
			: base(feature, start, end)
		{
			_PickerView = pickerView;
		}

		protected override IElementFrame CreateBinding(TextView view, DocPoint start, DocPoint end)
		{
			// A null frame leaves this view without the marker.
			if (view != _PickerView)
				return null;
			return base.CreateBinding(view, start, end);
		}

		protected override TextViewAdornment NewAdornment(string feature, IElementFrame binding)
		{
			return new TargetPickerTextViewAdornment(feature, binding);
		}

		protected override void OnRemovedFromHolder(DocumentAdornmentsHolder holder)
		{
			// Drops the view reference before the base removal runs.
			_PickerView = null;
			base.OnRemovedFromHolder(holder);
		}
	}

}
