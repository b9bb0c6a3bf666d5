/*
 * Filter matching a test class whose type's full name equals the stored name; anything that is not
 * an ITestClass, such as a method's full-name string, always matches.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using Microsoft.Silverlight.Testing.UnitTesting.Metadata;

namespace CR_SlUnitTesting
{
	public class SLTypeFilter : SLFullNameFilter
	{
		public SLTypeFilter()
		{
		}

		public SLTypeFilter(string fullName)
			: base(fullName)
		{
		}

		public override bool Match(object obj)
		{
			ITestClass testClass = obj as ITestClass;
			if (testClass == null)
			{
				return true;
			}

			return testClass.Type.FullName == FullName;
		}
	}
}
