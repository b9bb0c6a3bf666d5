/*
 * Matches a test whose nearest TestFixture ancestor, searched from its parent upward, has exactly
 * the selected full type name, so a fixture derived from the selected type does not match.
 */
using System;

using NUnit.Framework.Internal.Filters;
using NUnit.Framework.Internal;
using NUnit.Framework.Interfaces;

using DevExpress.CodeRush.Core.Testing;

namespace CR_NUnitTesting
{
	[Serializable]
	public class TypeFilter : ValueMatchFilter
	{
		public TypeFilter(TypeTestFilter filter)
			: base(filter.TypeName)
		{ }

		protected override string ElementName
		{
			get { return "TypeFilter"; }
		}

		public override bool Match(ITest test)
		{
			ITest fixture = test.Parent;
			while (fixture != null && !(fixture is TestFixture))
				fixture = fixture.Parent;
			if (fixture == null)
				return false;

			return fixture.TypeInfo.Type.FullName == ExpectedValue;
		}
	}
}
