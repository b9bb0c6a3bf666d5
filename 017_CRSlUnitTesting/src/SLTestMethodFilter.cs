/*
 * Filter matching a test by its exact "Type.FullName.Method" string with a case-sensitive culture
 * comparison; a null, empty or non-string object always matches.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using Microsoft.Silverlight.Testing.UnitTesting.Metadata;

namespace CR_SlUnitTesting
{
	public class SLTestMethodFilter : SLFullNameFilter
	{
		public SLTestMethodFilter()
		{
		}

		public SLTestMethodFilter(string fullName)
			: base(fullName)
		{
		}

		public override bool Match(object obj)
		{
			string fullName = obj as string;
			if (string.IsNullOrEmpty(fullName))
			{
				return true;
			}

			return string.Compare(fullName, FullName) == 0;
		}
	}
}
