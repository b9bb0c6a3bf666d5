/*
 * Undo step for creating a text field. Executing it records the field's start, end and description
 * and then removes the field from its document; its reverse is a TextFieldRestoreUnit carrying
 * those values. The field is held only weakly, so if it has been collected or released the step
 * resets its recorded values and changes nothing.
 */
using System;
using System.Collections.Generic;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Interop.OLE.Helpers;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;

namespace DX_TextFieldEngine.Undo
{
	public class TextFieldCreateUnit : UndoUnit
	{
		private TextDocument m_Document;
		private WeakReference m_FieldRef;		// Weak reference to a Field.  Does not prevent Field from being released.
		private SourcePoint m_StartPoint;
		private SourcePoint m_EndPoint;
		private string m_Description;
        //--------------------------------------------------------------------------------
		public TextFieldCreateUnit(TextDocument document, TextField field)
		{
			m_Document = document;
			if (field != null)
				m_FieldRef = new WeakReference(field);
		}//c'tor
        //--------------------------------------------------------------------------------
		private TextField GetField()
		{
			if (m_FieldRef == null || !m_FieldRef.IsAlive) return null;
			return (m_FieldRef.Target as TextField);
		}//GetField
        //--------------------------------------------------------------------------------
		protected override void Execute()
		{
			if (m_Document == null)
				return;

			// Recorded values are cleared first, so a run that finds no usable field gives
			// ReverseUnit empty values instead of ones left from an earlier run.
			m_StartPoint = SourcePoint.Empty;
			m_EndPoint = SourcePoint.Empty;
			m_Description = string.Empty;

			TextField Field = GetField();
			if(Field == null)
				return;

			if(Field.IsReleased)
				return;

			// The undo state is switched only after the field is known to be alive and not
			// released.
			TextFieldEnginePlugIn.ChangeUndoState(UndoState.Undoing);

			m_StartPoint = Field.Start;
			m_EndPoint = Field.End;
			m_Description = Field.Description;
			m_Document.TextFields.Remove(Field);
			// Clearing LastActiveField stops the document from pointing at a field it no longer
			// lists.
			if (m_Document.LastActiveField == Field)
				m_Document.LastActiveField = null;
		}//Execute
        //--------------------------------------------------------------------------------
		protected override UndoUnit ReverseUnit()
		{
            return new TextFieldRestoreUnit(m_Document, m_StartPoint, m_EndPoint, m_Description);
		}//ReverseUnit
        //--------------------------------------------------------------------------------
		protected override string Description
		{
			get { return "TextField created"; }
		}//Description
        //--------------------------------------------------------------------------------
	}//TextFieldCreateUnit
}
