/*
 * Reverse steps for the target undo units, holding the recorded location and template. Executing
 * one calls the virtual SetTarget hook, whose body is empty in both classes. The reverse is a
 * create unit with no target, and that unit's Execute still clears the matching document property
 * and sets the undo state.
 */
using DevExpress.CodeRush.Interop.OLE.Helpers;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;

namespace DX_TextFieldEngine.Undo
{
	public class TextFieldTargetRestoreUnit : UndoUnit
	{
		private SourcePoint m_Location;
		/// <summary>
		/// Protected so the final variant's ReverseUnit can pass the same document.
		/// </summary>
		protected TextDocument m_Document;
		private string m_TemplateToExpand;
        //--------------------------------------------------------------------------------
        public TextFieldTargetRestoreUnit(TextDocument document, SourcePoint location, string templateToExpand)
		{
			m_Document = document;
			m_Location = location;
			m_TemplateToExpand = templateToExpand;
		}//c'tor
        //--------------------------------------------------------------------------------
		protected override void Execute()
		{
			// The work goes through SetTarget so the final variant can supply its own version.
			SetTarget();
		}//Execute
        //--------------------------------------------------------------------------------
        protected virtual void SetTarget()
        {
        }//SetTarget
		//--------------------------------------------------------------------------------
		protected override UndoUnit ReverseUnit()
		{
			// Passing null makes the new unit skip adornment removal and record an empty location
			// and template, but it still clears TextFieldTarget.
			return new TextFieldTargetCreateUnit(m_Document, null);
		}//ReverseUnit
        //--------------------------------------------------------------------------------
		protected override string Description
		{
			get { return "TextField target removed"; }
		}//Description
	}//TextFieldTargetRestoreUnit
	//--------------------------------------------------------------------------------
	//--------------------------------------------------------------------------------
	public class FinalTextFieldTargetRestoreUnit : TextFieldTargetRestoreUnit
	{
		public FinalTextFieldTargetRestoreUnit(TextDocument document, SourcePoint location, string templateToExpand)
			:base(document, location, templateToExpand) {}
        //--------------------------------------------------------------------------------
        protected override void SetTarget()
        {
        }
		//--------------------------------------------------------------------------------
		protected override UndoUnit ReverseUnit()
		{
			// Pairing with the final create unit means that reversing this step clears
			// FinalTextFieldTarget rather than TextFieldTarget.
			return new FinalTextFieldTargetCreateUnit(m_Document, null);
		}//ReverseUnit
        //--------------------------------------------------------------------------------
		protected override string Description
		{
			get { return "TextField final target removed"; }
		}//Description
	}//FinalTextFieldTargetRestoreUnit
}
