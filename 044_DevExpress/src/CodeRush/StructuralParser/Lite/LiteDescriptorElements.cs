using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	// The members of LiteElement that the dependency property and routed event descriptors leave
	// out. A descriptor stands for a registration read off its backing field: its place, children
	// and image are the field's, and it keeps no location or child list of its own to change.

	partial class LiteDependencyPropertyElement
	{
		protected override void Accept(IElementVisitor visitor)
		{
			IElement field = Field;
			if (field != null)
				field.Accept(visitor);
		}
		public override void AddLocation(SourceFile file, TextRange range, TextRange nameRange)
		{
		}
		public override void RemoveLocation(SourceFile file)
		{
		}
		public override void RemoveLocationAt(int index)
		{
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
		}
		public override int ImageIndex { get { return Field == null ? 19 : Field.ImageIndex; } }
	}

	partial class LiteRoutedEventElement
	{
		protected override void Accept(IElementVisitor visitor)
		{
			if (Field != null)
				Field.Accept(visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (Field == null)
				yield break;
			foreach (IElement child in Field.AllChildren)
				yield return child;
		}
		public override void AddLocation(SourceFile file, TextRange range, TextRange nameRange)
		{
		}
		public override void RemoveLocation(SourceFile file)
		{
		}
		public override void RemoveLocationAt(int index)
		{
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
		}
		public override int ImageIndex { get { return Field == null ? 19 : Field.ImageIndex; } }
	}
}
