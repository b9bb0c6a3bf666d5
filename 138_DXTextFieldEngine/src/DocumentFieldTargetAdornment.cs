/*
 * Marks a single source point as a zero-width document adornment and produces
 * CRFieldTargetAdornment visuals bound to an empty range at that point. Like
 * DocumentFieldAdornment, it subscribes to the shared FieldColorInfo in the constructor and copies
 * the target-light and border colors into LightColor and DarkColor when the colors change. Unlike
 * it, this class detaches the handler when it is removed from its adornments holder.
 */
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.ZenmeRix.Adornments;

namespace DX_TextFieldEngine
{
	public class DocumentFieldTargetAdornment : TextDocumentAdornment
	{
        private SourcePoint _Point;
        private FieldColorInfo _ColorInfo;
        //--------------------------------------------------------------------------------
        public DocumentFieldTargetAdornment(string feature, SourcePoint point, FieldColorInfo info)
			: base(feature, new DocPoint(point.Line, 0, point.Offset, 0), new DocPoint(point.Line, 0, point.Offset, 0))
        {
            _Point = point;
            _ColorInfo = info;
            // info must not be null, because the subscription dereferences it.
            _ColorInfo.Changed += new ChangedEventHandler(FieldColorInfo_Changed);
        }//c'tor
		//--------------------------------------------------------------------------------
		protected override TextViewAdornment NewAdornment(string feature, IElementFrame binding)
		{
			return new CRFieldTargetAdornment(feature, binding, _ColorInfo);
		}//NewAdornment
		//--------------------------------------------------------------------------------
		protected override IElementFrame CreateBinding(TextView view, DocPoint start, DocPoint end)
		{
			// Start and end are the same point, so the binding covers no characters; the start and
			// end arguments are ignored.
			return CodeRush.Adornments.BindingManager.CreateRangeBinding(view, new SourceRange(_Point, _Point));
		}//CreateBinding
        //--------------------------------------------------------------------------------
        protected override void OnRemovedFromHolder(DocumentAdornmentsHolder holder)
        {
            base.OnRemovedFromHolder(holder);
            // Delegate equality by target and method lets this new instance remove the handler
            // added in the constructor.
            if (_ColorInfo != null)
                _ColorInfo.Changed -= new ChangedEventHandler(FieldColorInfo_Changed);
        }//OnRemovedFromHolder
		//--------------------------------------------------------------------------------
		public Color LightColor
		{
			get { return (Color)GetValue("LightColor"); }
			set { SetValue("LightColor", value); }
		}//LightColor
		//--------------------------------------------------------------------------------
		public Color DarkColor
		{
			// Uses the key "FillColor", the same key under which CRFieldTargetAdornment registers
			// its dark color.
			get { return (Color)GetValue("FillColor"); }
			set { SetValue("FillColor", value); }
		}//DarkColor
        //--------------------------------------------------------------------------------
        private void FieldColorInfo_Changed(FieldColorInfo info)
        {
            LightColor = info.PlatformTargetLightColor;
            // The dark color follows the border color, not the fill color.
            DarkColor = info.PlatformBorderColor;
        }//FieldColorInfo_Changed
        //--------------------------------------------------------------------------------
	}//DocumentFieldTargetAdornment
}
