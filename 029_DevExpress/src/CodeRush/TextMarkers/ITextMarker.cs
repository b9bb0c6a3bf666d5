/*
 * A marker over a source range with a tooltip, which is shown, hidden and finally released; its
 * type is one of hint, warning, dead code, error, three code-smell levels or duplicate code.
 * Events report release, invalidation, span reload and buffer closing.
 */
using System;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.TextMarkers {

  public enum TextMarkerType {
    Hint,
    Warning,
    DeadCode,
    Error,
    LightCodeSmell,
    ModerateCodeSmell,
    SevereCodeSmell,
    DuplicateCode
  }

	public interface ITextMarker {
		void Release();
		void Show();
		void Hide();
		string GetDisplayName();

    SourceRange Range { get; set; }
    string TooltipText { get; set; }
    bool PreventToolTipShowing { get; set; }

    bool IsReleased { get; }
    object MarkerObject { get; }
    TextMarkerType TextMarkerType { get; }

    void UnregisterMarkerType();

		event EventHandler Released;
		event EventHandler Invalidated;
		event EventHandler SpanReloaded;
		event EventHandler BeforeBufferClose;
	}
}
