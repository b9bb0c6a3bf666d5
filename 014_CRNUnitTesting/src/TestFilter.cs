/*
 * Selects exactly the tests the host listed. A descriptor with a native key puts that key in both
 * sets, and one without contributes "TypeFullName.Name". Leaf tests match when their recomputed
 * native key, such as "Ns.Fix.M(1, a)", is listed, and any test also matches when its FullName is.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NUnit.Framework.Internal;
using NUnit.Framework.Interfaces;

using DevExpress.CodeRush.Core.Testing;

namespace CR_NUnitTesting
{
	[Serializable]
	public class TestFilter : NUnit.Framework.Internal.TestFilter
	{
		private HashSet<string> _NativeKeys = new HashSet<string>();
		private HashSet<string> _FullNames = new HashSet<string>();
		public TestFilter(TestsTestFilter filter)
		{
			foreach (NativeTestMethod test in filter.Tests)
			{
				if (string.IsNullOrEmpty(test.NativeKey))
					_FullNames.Add(string.Format("{0}.{1}", test.TypeFullName, test.Name));
				else
				{
					_FullNames.Add(test.NativeKey);
					_NativeKeys.Add(test.NativeKey);
				}
			}
		}

		public override TNode AddToXml(TNode parentNode, bool recursive)
		{
			return parentNode.AddElement("TestFilter");
		}

		public override bool Match(ITest test)
		{
			if (_NativeKeys != null && !test.IsSuite && _NativeKeys.Contains(Executor.GetNativeKey(test)))
				return true;
			return _FullNames.Contains(test.FullName);
		}
	}
}
