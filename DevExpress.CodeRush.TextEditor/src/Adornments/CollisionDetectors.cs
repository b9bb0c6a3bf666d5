using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DevExpress.CodeRush.TextEditor;

namespace DevExpress.CodeRush.Foundation.Adornments {
	/// <summary>The places taken by adornments that reserve space, per view ("ReserveSpaceAdornment").</summary>
	class ReserveSpaceCollisionDetector : ICollisionDetector {
		readonly Dictionary<ITextView, Dictionary<TextViewAdornment, Rect>> placed = new Dictionary<ITextView, Dictionary<TextViewAdornment, Rect>>();

		public string ItemName => "ReserveSpaceAdornment";

		public IEnumerable<Rect> GetOccupiedRects(TextViewAdornment adornment) {
			Dictionary<TextViewAdornment, Rect> inView;
			if (adornment?.TextView == null || !placed.TryGetValue(adornment.TextView, out inView))
				return Enumerable.Empty<Rect>();
			return inView.Where(p => p.Key != adornment).Select(p => p.Value).ToArray();
		}
		public void OnPlaced(TextViewAdornment adornment, Rect? bounds) {
			if (adornment?.TextView == null || !(adornment.Model is IReserveSpace))
				return;
			Dictionary<TextViewAdornment, Rect> inView;
			if (!placed.TryGetValue(adornment.TextView, out inView)) {
				if (bounds == null)
					return;
				placed[adornment.TextView] = inView = new Dictionary<TextViewAdornment, Rect>();
			}
			if (bounds == null) {
				inView.Remove(adornment);
				if (inView.Count == 0)
					placed.Remove(adornment.TextView);
			} else
				inView[adornment] = bounds.Value;
		}
	}

	/// <summary>
	/// The text of the lines an adornment's span is on ("EditorText": from the first character to the
	/// line's end; "EditorTextLine": the whole width of the view).
	/// </summary>
	class EditorTextCollisionDetector : ICollisionDetector {
		readonly bool wholeLine;
		public EditorTextCollisionDetector(bool wholeLine) {
			this.wholeLine = wholeLine;
		}
		public string ItemName => wholeLine ? "EditorTextLine" : "EditorText";

		public IEnumerable<Rect> GetOccupiedRects(TextViewAdornment adornment) {
			ITextView view = adornment?.TextView;
			IAdornmentTextSpanBinding binding = adornment?.Binding;
			if (view == null || binding == null)
				yield break;
			for (int line = binding.StartLine; line >= 0 && line <= binding.EndLine; line++) {
				Rect? first = view.GetCharacterBounds(line, 0);
				if (first == null)
					continue;
				if (wholeLine) {
					yield return new Rect(0, first.Value.Top, System.Math.Max(view.Width, first.Value.Right), first.Value.Height);
					continue;
				}
				int length = view.LengthOfLine(line) ?? 0;
				Rect? last = length > 0 ? view.GetCharacterBounds(line, length - 1) : first;
				if (last != null)
					yield return Rect.Union(first.Value, last.Value);
			}
		}
		public void OnPlaced(TextViewAdornment adornment, Rect? bounds) {
		}
	}
}
