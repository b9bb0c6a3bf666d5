/*
 * Undo steps for creating a field target or a final field target. Executing one records the
 * target's start and template, asks the plug-in to remove the target's adornment, sets the undo
 * state and clears the target from the document. The matching restore unit receives the recorded
 * location and template. The final variant changes only which document property is cleared, which
 * reverse unit is built and the description.
 */
using System;

using DevExpress.CodeRush.Interop.OLE.Helpers;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;

namespace DX_TextFieldEngine.Undo
{
	public class TextFieldTargetCreateUnit : UndoUnit
	{
		/// <summary>
		/// Protected so the final variant can clear its own property and pass the recorded values
		/// to its own restore unit.
		/// </summary>
		protected TextDocument m_Document;
		protected SourcePoint m_Location;
		protected string m_TemplateToExpand;
		private WeakReference m_TargetRef;		// Weak reference to a FieldTarget.  Does not prevent FieldTarget from being released.
        //--------------------------------------------------------------------------------
		public TextFieldTargetCreateUnit(TextDocument document, TextFieldTarget target)
		{
			m_Document = document;
			if (target != null)
				m_TargetRef = new WeakReference(target);
		}//c'tor
        //--------------------------------------------------------------------------------
		private TextFieldTarget GetTarget()
		{
			if (m_TargetRef == null || !m_TargetRef.IsAlive) return null;
			return (m_TargetRef.Target as TextFieldTarget);
		}
		//--------------------------------------------------------------------------------
		protected override void Execute()
		{
			if (m_Document == null)
				return;
			// Reset first, so with no live target the reverse unit gets an empty location and
			// template.
			m_Location = SourcePoint.Empty;
			m_TemplateToExpand = string.Empty;

			TextFieldTarget Target = GetTarget();
			if(Target != null)
			{
				m_Location = Target.Start;
				m_TemplateToExpand = Target.Template;
				// Adornment removal is skipped when no plug-in instance exists; the values are
				// recorded either way.
				if(TextFieldEnginePlugIn.Instance != null)
					TextFieldEnginePlugIn.Instance.RemoveTargetAdornment(m_Document, Target.Start);
			}

			// Unlike TextFieldCreateUnit, the state change and the clearing happen even when the
			// target is gone or none was given.
			TextFieldEnginePlugIn.ChangeUndoState(UndoState.Undoing);
			ClearDocument();
		}//Execute
		//--------------------------------------------------------------------------------
		protected virtual void ClearDocument()
		{
			// Virtual so that each variant clears only its own document property.
			m_Document.TextFieldTarget = null;
		}//ClearDocument
        //--------------------------------------------------------------------------------
		protected override UndoUnit ReverseUnit()
		{
			return new TextFieldTargetRestoreUnit(m_Document, m_Location, m_TemplateToExpand);
		}//ReverseUnit
        //--------------------------------------------------------------------------------
		protected override string Description
		{
			get { return "TextField target created"; }
		}//Description
	}//TextFieldTargetCreateUnit
	//--------------------------------------------------------------------------------
	//--------------------------------------------------------------------------------
	public class FinalTextFieldTargetCreateUnit : TextFieldTargetCreateUnit
	{
		public FinalTextFieldTargetCreateUnit(TextDocument document, TextFieldTarget target)
			: base(document, target) {}
        //--------------------------------------------------------------------------------
		protected override void ClearDocument()
		{
			m_Document.FinalTextFieldTarget = null;
		}//ClearDocument
        //--------------------------------------------------------------------------------
		protected override UndoUnit ReverseUnit()
		{
			return new FinalTextFieldTargetRestoreUnit(m_Document, m_Location, m_TemplateToExpand);
		}//ReverseUnit
        //--------------------------------------------------------------------------------
		protected override string Description
		{
			get { return "TextField final target created"; }
		}//Description
	}//FinalTextFieldTargetCreateUnit
}
