/*
 * Adapts an UndoPrimitive to the editor's ITextUndoPrimitive. Do and Undo both call the owner's
 * Execute, so the owner alone decides what each call does. With a null owner, Do and Undo do
 * nothing and CanUndo and CanRedo report false. CanMerge is always false and Merge throws
 * NotSupportedException; Parent is only stored.
 */
using System;
using Microsoft.VisualStudio.Text.Operations;
using DevExpress.CodeRush.Foundation.Undo;

namespace DevExpress.CodeRush.VisualStudio.TextEditor
{
	internal class UndoPrimitiveImpl : ITextUndoPrimitive
	{
		public UndoPrimitiveImpl(UndoPrimitive owner)
		{
			this.owner = owner;
		}
	
		private UndoPrimitive owner;
		private ITextUndoTransaction parent;
		#region ITextUndoPrimitive Members
		public bool CanRedo { get { if (owner == null) return false; return owner.CanRedo; } }
		public bool CanUndo { get { if (owner == null) return false; return owner.CanUndo; } }
		public ITextUndoTransaction Parent { get { return parent; } set { parent = value; } }
		public bool CanMerge(ITextUndoPrimitive older) { return false; }
		public void Do() { if (owner != null) owner.Execute(); }
		public ITextUndoPrimitive Merge(ITextUndoPrimitive older) { throw new NotSupportedException(); }
		public void Undo() { if (owner != null) owner.Execute(); }
		#endregion
	}
}
