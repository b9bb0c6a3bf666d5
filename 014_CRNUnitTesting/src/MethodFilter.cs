/*
 * Selects test methods by declaring type full name plus method name, compared by the base
 * ValueMatchFilter. Only TestMethod instances match, and a method inherited from a base fixture
 * matches under the base type's name.
 */
using System;

using NUnit.Framework.Internal.Filters;
using NUnit.Framework.Internal;
using NUnit.Framework.Interfaces;

using DevExpress.CodeRush.Core.Testing;

using TestMethod = NUnit.Framework.Internal.TestMethod;

namespace CR_NUnitTesting
{
	[Serializable]
	public class MethodFilter : ValueMatchFilter
	{
		public MethodFilter(MethodTestFilter filter)
			: base(filter.FullName)
		{ }

		protected override string ElementName
		{
			get { return "MethodFilter"; }
		}

		public override bool Match(ITest test)
		{
			if (test.IsSuite && !(test is ParameterizedMethodSuite))
				return false;
			TestMethod method = test as TestMethod;
			if (method == null)
				return false;
			string name = method.Method.MethodInfo.DeclaringType.FullName + "." + method.Method.MethodInfo.Name;
			return Match(name);
		}
	}
}
