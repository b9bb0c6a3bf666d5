/*
 * Reverse of TextFieldCreateUnit, holding a field's recorded start, end and description. Executing
 * it changes nothing, and its own reverse is a TextFieldCreateUnit with no field.
 */
using DevExpress.CodeRush.Interop.OLE.Helpers;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;

namespace DX_TextFieldEngine.Undo
{
	public class TextFieldRestoreUnit : UndoUnit
	{
        private TextDocument m_Document;
		private SourcePoint m_StartPoint;
		private SourcePoint m_EndPoint;
		private string m_Description;
        //--------------------------------------------------------------------------------
        public TextFieldRestoreUnit(TextDocument document, SourcePoint startPoint, SourcePoint endPoint, string description)
		{
            m_Document = document;
			m_StartPoint = startPoint;
			m_EndPoint = endPoint;
			m_Description = description;
		}//c'tor
        //--------------------------------------------------------------------------------
		protected override void Execute()
		{
			// No action needed
		}//Execute
        //--------------------------------------------------------------------------------
		protected override UndoUnit ReverseUnit()
		{
			// With a null field, GetField in that unit yields null, so its Execute only resets its
			// recorded values and returns.
			return new TextFieldCreateUnit(m_Document, null);
		}//ReverseUnit
        //--------------------------------------------------------------------------------
		protected override string Description
		{
			get { return "TextField removed"; }
		}//Description
        //--------------------------------------------------------------------------------
	}//TextFieldRestoreUnit
}
