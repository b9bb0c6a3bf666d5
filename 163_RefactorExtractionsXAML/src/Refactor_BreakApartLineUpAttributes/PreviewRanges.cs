using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_BreakApartLineUpAttributes {
	/// <summary>
	/// The attribute ranges a Break Apart / Line Up preview marks: each range is highlighted, and
	/// in break-apart mode an arrow at its end shows it moving to a line of its own. Built when
	/// availability is checked; kept while the preview shows.
	/// </summary>
	public class PreviewRanges {
		readonly List<PreviewRange> _Ranges = new List<PreviewRange>();
		TextView _View;

		/// <summary>True from ShowPreview until HidePreview or Clear.</summary>
		public bool PreviewShown { get; private set; }
		public int Count { get { return _Ranges.Count; } }
		public PreviewRange this[int index] { get { return _Ranges[index]; } }

		/// <summary>Adds a range; up marks it as lined up (no arrow), else as broken apart.</summary>
		public void Add(SourceRange range, bool up) {
			_Ranges.Add(new PreviewRange(range, up));
		}

		/// <summary>Drops the ranges and the shown state.</summary>
		public void Clear() {
			_Ranges.Clear();
			PreviewShown = false;
		}
		/// <summary>Drops the ranges and remembers the view the next ones are in.</summary>
		public void Clear(TextView view) {
			Clear();
			_View = view;
		}

		public void ShowPreview(PrepareContentPreviewEventArgs ea) {
			if (ea == null)
				return;
			foreach (PreviewRange range in _Ranges) {
				ea.AddBrushStrokeHighlighter(range.Range);
				range.ShowArrow(ea);
			}
			PreviewShown = true;
		}
		public void HidePreview(DevExpress.Refactor.Core.HideRefactoringPreviewEventArgs ea) {
			PreviewShown = false;
		}
	}
}
