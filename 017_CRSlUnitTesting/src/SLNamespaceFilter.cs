using System.Runtime.CompilerServices;
using System.Windows;
using Microsoft.Silverlight.Testing.UnitTesting.Metadata;

namespace CR_SlUnitTesting
{
	public class SLNamespaceFilter : SLFullNameFilter
	{
		public SLNamespaceFilter()
		{
		}

		public SLNamespaceFilter(string fullName)
			: base(fullName)
		{
		}

		/// <summary>
		/// Matches the namespace and those nested in it, so "A.B" matches "A.B.C" but not "A.BC".
		/// </summary>
		public override bool Match(object obj)
		{
			ITestClass testClass = obj as ITestClass;
			if (testClass == null || testClass.Type == null)
			{
				return true;
			}

			// Classes in the global namespace never match.
			if (string.IsNullOrEmpty(testClass.Type.Namespace))
			{
				return false;
			}

			return testClass.Type.Namespace == FullName || testClass.Type.Namespace.StartsWith(FullName + ".");
		}
	}
}
