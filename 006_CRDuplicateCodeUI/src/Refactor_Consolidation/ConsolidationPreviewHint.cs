/*
 * A message hint paints a ConsolidationDocument and its inheritance path onto its own surface. The
 * one-argument constructor passes false for transparency. With true, the control style allows a
 * transparent back colour, and each appearance change resets BackColor to transparent after the
 * base applies the new appearance. SetHintDefaultProperties sets a 3000 by 2000 size, a light gray
 * border and a shadow.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;

namespace Refactor_Consolidation
{
	public class ConsolidationPreviewHint : MessageHintBase
	{
		private Refactor_Consolidation.ConsolidationHint.ConsolidationDocument _Document;
		private bool _SupportsTransparentBackColor;
		public ConsolidationPreviewHint(Refactor_Consolidation.ConsolidationHint.ConsolidationDocument document)
			: this(document, false)
		{
		}
		public ConsolidationPreviewHint(Refactor_Consolidation.ConsolidationHint.ConsolidationDocument document, bool supportsTransparentBackColor)
		{
			_Document = document;
			SetStyle(ControlStyles.SupportsTransparentBackColor, supportsTransparentBackColor);
			_SupportsTransparentBackColor = supportsTransparentBackColor;
		}
		public void SetHintDefaultProperties()
		{
			Size = new Size(3000, 2000);
			BorderColor = Color.LightGray;
			HasShadow = true;
		}
		protected override void OnHintsAppearanceChanged(HintAppearance appearance)
		{
			base.OnHintsAppearanceChanged(appearance);
			if (_SupportsTransparentBackColor)
				BackColor = Color.Transparent;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// Painting draws only the base while Document is null. A document assigned later
			// through the property is drawn on the next paint.
			if (_Document == null)
				return;
			_Document.Draw(e.Graphics);
			_Document.DrawInheritancePath(e.Graphics);
		}

		public Refactor_Consolidation.ConsolidationHint.ConsolidationDocument Document
		{
			get { return _Document; }
			set { _Document = value; }
		}
	}
}
