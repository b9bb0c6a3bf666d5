namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Keeps what can be reached through a type's name without an instance: nested types, static
	/// members, constants and enumeration items. With NonPrivate set, private ones are left out.
	/// </summary>
	public class ConstStaticMembersOrTypesFilter : ElementFilterBase
	{
		bool _NonPrivate;

		public bool NonPrivate
		{
			get { return _NonPrivate; }
			set { _NonPrivate = value; }
		}

		public override bool Apply(IElement element)
		{
			IMemberElement member = element as IMemberElement;
			if (member == null)
				return false;
			if (_NonPrivate && member.Visibility == MemberVisibility.Private)
				return false;
			if (element is ITypeElement || element is IEnumElement || member.IsStatic)
				return true;
			IFieldElement field = element as IFieldElement;
			return field != null && field.IsConst;
		}
	}
}
