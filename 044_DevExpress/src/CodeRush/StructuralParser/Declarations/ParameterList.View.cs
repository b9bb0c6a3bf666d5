using System.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	public sealed partial class ParameterList
	{
		/// <summary>A parameter put in the place of another through the view takes its place among the owner's nodes too.</summary>
		protected override void SetElement(int index, LanguageElement value)
		{
			if (_Owner != null)
				_Owner.ReplaceDetailNode(this[index], value);
			base.SetElement(index, value);
		}

		/// <summary>
		/// Parameters put in through the view (AddRange, InsertRange) take their places among the owner's nodes too, each as
		/// Insert puts it (the list's own InsertRange filled the view alone: introduce parameter object's constructor had none).
		/// </summary>
		public override void InsertRange(int index, ICollection c)
		{
			if (c == null || _Owner == null)
			{
				base.InsertRange(index, c);
				return;
			}
			foreach (object value in new ArrayList(c))
				Insert(index++, value);
		}
	}
}
