namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>Keeps members (see ElementFilters.IsMember); derived filters narrow it further.</summary>
	public class MemberFilter : ElementFilterBase
	{
		public static bool IsMember(IElement element)
		{
			return ElementFilters.IsMember(element);
		}

		public override bool Apply(IElement element)
		{
			return IsMember(element);
		}
	}

	/// <summary>Keeps methods, constructors and accessors included.</summary>
	public class MethodFilter : ElementFilterBase
	{
		public override bool Apply(IElement element)
		{
			return ElementFilters.IsMethod(element);
		}
	}

	/// <summary>Keeps constructors.</summary>
	public class ConstructorFilter : ElementFilterBase
	{
		public override bool Apply(IElement element)
		{
			return ElementFilters.IsConstructor(element);
		}
	}
}
