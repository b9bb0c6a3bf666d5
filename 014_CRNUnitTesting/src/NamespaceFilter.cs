using System;

using NUnit.Framework.Internal.Filters;
using NUnit.Framework.Internal;
using NUnit.Framework.Interfaces;

namespace CR_NUnitTesting
{
	[Serializable]
	public class NamespaceFilter : ValueMatchFilter
	{
		public NamespaceFilter(string fullName)
			: base(fullName)
		{ }

		protected override string ElementName
		{
			get { return "NamespaceFilter"; }
		}

		/// <summary>
		/// Matches the namespace and those nested in it, so "Foo" matches "Foo.Bar" but not "FooBar".
		/// </summary>
		public override bool Match(ITest test)
		{
			ITest fixture = test.Parent;
			while (fixture != null && !(fixture is TestFixture))
				fixture = fixture.Parent;
			if (fixture == null)
				return false;

			string ns = fixture.TypeInfo.Type.Namespace ?? string.Empty;
			return ns == ExpectedValue || ns.StartsWith(ExpectedValue + ".");
		}
	}
}
