/*
 * Represents a text field as a document adornment between two EditPoints. NewAdornment and
 * CreateBinding produce a CRFieldAdornment visual and its binding for a view. The constructor
 * subscribes to the shared FieldColorInfo, and on each change the handler copies the new border
 * and fill colors into PenColor and FillColor. The handler is detached once the visual is removed.
 */
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.ZenmeRix.Adornments;

namespace DX_TextFieldEngine
{
	public class DocumentFieldAdornment : TextDocumentAdornment
	{
		private bool _IsActive;
		private EditPoint _Start;
		private EditPoint _End;
		private FieldColorInfo _ColorInfo;
        //--------------------------------------------------------------------------------
		public DocumentFieldAdornment(string feature, EditPoint start, EditPoint end, FieldColorInfo info)
            : base(feature, new DocPoint(start.Line, 0, start.Offset, 0), new DocPoint(end.Line, 0, end.Offset, 0))
		{
			_IsActive = false;
			_Start = start;
			_End = end;
            _ColorInfo = info;
            // info must not be null, because the subscription dereferences it; the handler stays
            // attached until OnRemoveVisual runs.
            _ColorInfo.Changed += new ChangedEventHandler(FieldColorInfo_Changed);
		}//c'tor
		//--------------------------------------------------------------------------------
		protected override TextViewAdornment NewAdornment(string feature, IElementFrame binding)
		{
			// The visual takes IsActive once, when it is created; the IsActive setter below only
			// stores the value and pushes nothing to visuals that already exist.
			return new CRFieldAdornment(feature, binding, _ColorInfo) { IsActive = _IsActive };
		}//NewAdornment
		//--------------------------------------------------------------------------------
		protected override IElementFrame CreateBinding(TextView view, DocPoint start, DocPoint end)
		{
            // Returns null instead of throwing when the adornment service or its binding manager
            // is absent; otherwise the binding follows the stored EditPoints and ignores the start
            // and end arguments.
            if (CodeRush.Adornments == null || CodeRush.Adornments.BindingManager == null) return null;
            return CodeRush.Adornments.BindingManager.CreateEditPointBinding(view, _Start, _End);
		}//CreateBinding
        //--------------------------------------------------------------------------------
        public override void OnRemoveVisual()
        {
            base.OnRemoveVisual();
            // A new delegate instance still removes the earlier one, because delegates compare
            // equal by target and method.
            if (_ColorInfo != null)
                _ColorInfo.Changed -= new ChangedEventHandler(FieldColorInfo_Changed);
        }//OnRemoveVisual
		//--------------------------------------------------------------------------------
		public bool IsActive
		{
			get { return _IsActive; }
			set 
			{
				_IsActive = value;
			}
		}//IsActive
		//--------------------------------------------------------------------------------
		public Color PenColor
		{
			get { return (Color)GetValue("PenColor"); }
			set { SetValue("PenColor", value); }
		}
		//--------------------------------------------------------------------------------
		public Color FillColor
		{
			get { return (Color)GetValue("FillColor"); }
			set { SetValue("FillColor", value); }
		}
        //--------------------------------------------------------------------------------
        private void FieldColorInfo_Changed(FieldColorInfo info)
        {
            // Runs inside FieldColorInfo.OnChanged, so any exception thrown here is caught and
            // logged there.
            PenColor = info.PlatformBorderColor;
            FillColor = info.PlatformFillColor;
        }//FieldColorInfo_Changed
        //--------------------------------------------------------------------------------
	}//DocumentFieldAdornment
}
